// Stands in for the Android app's video player behind com.nortavio.ar.unity.ISARVideoPlayerHelper (called by
// MoviePlayHelper): a file it can open loads and plays as a plain clip of Duration seconds of game time, Width x Height.
using System;
using UnityEngine;

namespace com.nortavio.ar.unity
{
	public class ISARVideoPlayerHelper
	{
		// The states as MoviePlayHelper.MediaPlayState numbers them, and its MediaPlayType for full screen only.
		enum State { NOT_READY, ERROR, READY, PLAYING, PAUSED, STOPPED, REACHED_END, PLAYING_FULLSCREEN }

		const int FullScreenOnly = 2;
		const float Duration = 10f;
		const int Width = 640, Height = 360;

		State state = State.NOT_READY;
		int type;
		bool looping, applicationPaused;
		float position;

		bool Loaded { get { return state >= State.READY; } }

		public bool InitVideoPlayer()
		{
			AndroidLog.Print(nameof(InitVideoPlayer));
			state = State.NOT_READY;
			return true;
		}

		public bool DeinitVideoPlayer()
		{
			AndroidLog.Print(nameof(DeinitVideoPlayer));
			state = State.NOT_READY;
			return true;
		}

		// A missing file is an error. Autoplay waits while the application is paused.
		public bool LoadVideoWithURL(string url, int mediaType, bool autoPlay, int seekPosition, bool playback)
		{
			AndroidLog.Print(nameof(LoadVideoWithURL), url, mediaType, autoPlay, seekPosition, playback);
			type = mediaType;
			looping = playback;
			position = 0;
			state = MediaFile.CanOpen(url) ? State.READY : State.ERROR;
			if (Loaded && autoPlay && !applicationPaused)
				Play(false, seekPosition);
			return Loaded;
		}

		// Polled once a frame by the script (one or the other), so each poll moves the clip on by that frame's time.
		public int GetVideoPlayStatus()
		{
			Advance();
			AndroidLog.PrintOnChange(this, nameof(GetVideoPlayStatus), state);
			return (int)state;
		}

		public int UpdateVideoData()
		{
			Advance();
			AndroidLog.PrintOnChange(this, nameof(UpdateVideoData), state);
			return (int)state;
		}

		public void PlayVideo(bool fullScreen, float seekPosition)
		{
			AndroidLog.Print(nameof(PlayVideo), fullScreen, seekPosition);
			Play(fullScreen, seekPosition);
		}

		public void PauseVideo()
		{
			AndroidLog.Print(nameof(PauseVideo));
			Pause();
		}

		// The app goes to the background while the clip plays.
		public void OnPauseVideo()
		{
			AndroidLog.Print(nameof(OnPauseVideo));
			Pause();
			applicationPaused = true;
		}

		public void PauseApplication(bool pause)
		{
			AndroidLog.Print(nameof(PauseApplication), pause);
			applicationPaused = pause;
		}

		public float GetCurrentPosition()
		{
			AndroidLog.Print(nameof(GetCurrentPosition));
			return position;
		}

		public bool IsPlayableOnTexture()
		{
			AndroidLog.Print(nameof(IsPlayableOnTexture));
			return type != FullScreenOnly;
		}

		public void SetVideoTextureID(int textureID)
		{
			AndroidLog.Print(nameof(SetVideoTextureID), textureID);
		}

		public void SeekTo(float seekPosition)
		{
			AndroidLog.Print(nameof(SeekTo), seekPosition);
			if (Loaded) position = Math.Clamp(seekPosition, 0f, Duration);
		}

		public int GetVideoWidth()
		{
			AndroidLog.Print(nameof(GetVideoWidth));
			return Loaded ? Width : 0;
		}

		public int GetVideoHeight()
		{
			AndroidLog.Print(nameof(GetVideoHeight));
			return Loaded ? Height : 0;
		}

		// Playing again after the end starts from the beginning.
		void Play(bool fullScreen, float seekPosition)
		{
			if (!Loaded) return;
			position = seekPosition > 0 && seekPosition < Duration ? seekPosition : 0;
			state = fullScreen ? State.PLAYING_FULLSCREEN : State.PLAYING;
		}

		void Pause()
		{
			if (state == State.PLAYING || state == State.PLAYING_FULLSCREEN) state = State.PAUSED;
		}

		void Advance()
		{
			if (state != State.PLAYING && state != State.PLAYING_FULLSCREEN) return;
			position += Time.deltaTime;
			if (position < Duration) return;
			if (looping) position %= Duration;
			else
			{
				position = Duration;
				state = State.REACHED_END;
			}
		}
	}
}
