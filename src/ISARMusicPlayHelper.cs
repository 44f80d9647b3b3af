using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 这个类作为帮助类, 处理 音频 播放
/// </summary>
public class ISARMusicPlayHelper
{
	public string musicURL;
	public string musicID;
	private AndroidJavaObject javaObj;

	public ISARMusicPlayHelper ()
	{
		
	}

	/// <summary>
	/// 初始化音乐播放器
	/// </summary>
	/// <returns><c>true</c>, if music player initialed, <c>false</c> otherwise.</returns>
	/// <param name="musicURLString">Music URL string.</param>
	/// <param name="autoPlay">If set to <c>true</c> auto play.</param>
	public bool ISARMusicPlayerInit(string musicURLString, string widgetID, bool autoPlay)
	{
		musicURL = musicURLString;
		musicID = widgetID;
		return ISARMusicPlayerInitImpl (musicURLString, autoPlay);
	}
	/// <summary>
	/// 加载声音文件
	/// </summary>
	/// <returns><c>true</c>, if music was loaded, <c>false</c> otherwise.</returns>
	/// <param name="repeat">If set to <c>true</c> repeat.</param>
	public bool ISARLoadMusic(bool repeat)
	{
		return ISARLoadMusicImpl (repeat);
	}

	/// <summary>
	/// 播放音频
	/// </summary>
	public void ISARPlayMusic()
	{
		ISARPlayMusicImpl ();
	}

	/// <summary>
	/// 暂停音频
	/// </summary>
	public void ISARPauseMusic()
	{
		ISARPauseMusicImpl ();
	}

	/// <summary>
	/// 销毁音频
	/// </summary>
	public void ISARDeinitMusicPlayer()
	{
		ISARDeinitMusicPlayerImpl ();
	}

	private AndroidJavaObject GetJavaObject()
	{
		if (javaObj == null) {
			javaObj = MyISARUnity.GetObjectWithURL (musicID);
			if (javaObj == null) {
				javaObj = new AndroidJavaObject ("com.nortavio.ar.unity.ISARMusicPlayer");

				Dictionary<string, AndroidJavaObject> KeyValuePairs = new Dictionary<string, AndroidJavaObject> ();
				KeyValuePairs.Add (musicID, javaObj);
				MyISARUnity.AddJavaObjectToList (KeyValuePairs);
			}
		}
		return javaObj;
	}

	/// <summary>
	/// 初始化音乐播放器
	/// </summary>
	/// <returns><c>true</c>, if music player init was started, <c>false</c> otherwise.</returns>
	/// <param name="musicURLString">Music URLS tring.</param>
	/// <param name="autoPlay">If set to <c>true</c> auto play.</param>
	private bool ISARMusicPlayerInitImpl(string musicURL, bool autoPlay)
	{
		return GetJavaObject ().Call<bool> ("MusicPlayerInit", musicURL, autoPlay);
	}

	/// <summary>
	/// 加载声音文件
	/// </summary>
	/// <returns><c>true</c>, if music was loaded, <c>false</c> otherwise.</returns>
	/// <param name="repeat">If set to <c>true</c> repeat.</param>
	private bool ISARLoadMusicImpl(bool repeat)
	{
		return GetJavaObject ().Call <bool> ("LoadMusic", repeat);
	}

	/// <summary>
	/// 播放音频
	/// </summary>
	private void ISARPlayMusicImpl() 
	{
		GetJavaObject ().Call ("PlayMusic");
	}

	/// <summary>
	/// 暂停音频
	/// </summary>
	private void ISARPauseMusicImpl()
	{
		GetJavaObject ().Call ("PauseMusic");
	}

	/// <summary>
	/// 销毁音频
	/// </summary>
	private void ISARDeinitMusicPlayerImpl()
	{
		GetJavaObject ().Call ("DeinitMusic");
		javaObj = null;
		MyISARUnity.RemoveObjectWithURL (musicID);
	}
}
