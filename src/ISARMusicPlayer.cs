/*
 * A component on a theme object that plays one music track through ISARMusicPlayHelper and spins
 * its GameObject with iTween while the track plays. playStatus gates every call: Play, Pause,
 * PlayerDidPlayFinished and Stop do nothing until LoadMusic has marked the player READY. They test
 * this by enum order. Stop releases the native player, and OnDestroy calls Stop unless
 * continuePlay was set. oldPlayStatus remembers a track that was playing when the app paused, so
 * it resumes on return.
 */
using System.Collections;
using UnityEngine;

//	音频播放-组件类[这个类被多个组件使用 并且 被挂载到主题中的某个游戏对象上]
public class ISARMusicPlayer : MonoBehaviour
{
	public MusicPlayStatus playStatus = MusicPlayStatus.NOT_READY;
	public string musicURLString;
	private ISARMusicPlayHelper musicPlayHelper;

	public bool mContinuePlay = false;

	public MusicPlayStatus oldPlayStatus = MusicPlayStatus.NOT_READY;

	private void Awake()
	{
		//初始化一个音频播放辅助类
		musicPlayHelper = new ISARMusicPlayHelper ();
	}

	private void Update()
	{
	}

	public void LoadMusic(string widgetID, string musicURL, bool playback, bool autoPlay, bool continuePlay)
	{
		mContinuePlay = continuePlay;
		musicURLString = musicURL;
		musicPlayHelper.ISARMusicPlayerInit(musicURL, widgetID, autoPlay);
		musicPlayHelper.ISARLoadMusic (playback);
		// READY is set regardless of the boolean results of init and load.
		playStatus = MusicPlayStatus.READY;
		if (autoPlay)
		{
			Play ();
		}
	}

	public void Play()
	{
		if (playStatus >= MusicPlayStatus.READY)
		{
			// A repeated Play while already playing does nothing, so neither the native call nor
			// the spin is duplicated.
			if(playStatus != MusicPlayStatus.PLAYING)
			{
				playStatus = MusicPlayStatus.PLAYING;
				musicPlayHelper.ISARPlayMusic ();

				iTween anim = this.gameObject.GetComponent<iTween>();
				if(anim)
				{
					// Resumes the existing tween rather than adding a second rotation.
					iTween.Resume (this.gameObject);
				}
				else
				{
					// iTween RotateBy counts in full turns: one turn around local Y every 2 s,
					// looping indefinitely.
					Vector3 amount = new Vector3 (0, 1, 0);
					Hashtable hash = new Hashtable ();
					hash.Add("amount", amount);
					hash.Add("time", 2);
					hash.Add("delay", 0);
					hash.Add("islocal", true);
					hash.Add("easetype", iTween.EaseType.linear);
					hash.Add("looptype",iTween.LoopType.loop);
					hash.Add("repeatcount", 0);
					hash.Add("id", "0123456789");
					iTween.RotateBy(this.gameObject , hash);
				}
			}
		}
	}

	public void ResetTween()
	{
			Vector3 amount = new Vector3 (0, 1, 0);
			Hashtable hash = new Hashtable ();
			hash.Add("amount", amount);
			hash.Add("time", 2);
			hash.Add("delay", 0);
			hash.Add("islocal", true);
			hash.Add("easetype", iTween.EaseType.linear);
			hash.Add("looptype",iTween.LoopType.loop);
			hash.Add("repeatcount", 0);
			hash.Add("id", "0123456789");
			iTween.RotateBy(this.gameObject , hash);
	}

	public void Pause()
	{
		if(playStatus >= MusicPlayStatus.READY)
		{
			playStatus = MusicPlayStatus.PAUSED;
			musicPlayHelper.ISARPauseMusic();

			iTween.Pause(this.gameObject);
		}
	}
		
	/// <summary>
	/// Only the status and the spin change; the native player gets no call here.
	/// </summary>
	public void PlayerDidPlayFinished()
	{
		if(playStatus >= MusicPlayStatus.READY)
		{
			playStatus = MusicPlayStatus.PAUSED;
			iTween.Pause(this.gameObject);
		}
	}


	public void Stop()
	{
		if(playStatus >= MusicPlayStatus.READY)
		{
			playStatus = MusicPlayStatus.STOP;
			musicPlayHelper.ISARDeinitMusicPlayer();
			iTween.Stop(this.gameObject);
		}
	}

	public void OnApplicationPause(bool pause) 
	{
		if (pause)
		{
			if (playStatus == MusicPlayStatus.PLAYING)
			{
				// Records that playback was running, so the resume branch knows to restart it.
				if (oldPlayStatus != MusicPlayStatus.PLAYING) 
				{
					oldPlayStatus = playStatus;
				}
				Pause ();
			}
		} 
		else 
		{
			// 只有主题原先的状态是播放， 且是Unity未暂停， 才Play主题
			if (oldPlayStatus == MusicPlayStatus.PLAYING && !AudioListener.pause) {
				Play ();
				// Reset so a later resume does not restart a track the user has since paused.
				oldPlayStatus = MusicPlayStatus.PAUSED;
			}
		}
	}

	private void OnDestroy()
	{
		if (playStatus >= MusicPlayStatus.READY && mContinuePlay == false)
		{
			Stop ();
		}
	}
}
