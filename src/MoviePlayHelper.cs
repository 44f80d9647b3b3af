/*
 * Drives the Android video player. Each method calls a Java method on one AndroidJavaObject made
 * on first use and passes on the path set by SetVideoName. Integer statuses that come back are
 * turned into MediaPlayState.
 */
using UnityEngine;

public class MoviePlayHelper{

	//视频文件路径
	private string mVideoPath;
	/**
	 * 视频状态
	 * NOT_READY          视频格式或其他方面错误导致初始化失败
	 * ERROR              初始化或在播放视频时发生错误
	 * READY              视频已经加载
	 * PLAYING            正在播放
	 * PAUSED             暂停
	 * STOPPED            停止
	 * REACHED_END        播放结束
	 * PLAYING_FULLSCREEN 全屏播放
	 * LOADING_NORMAL     加载中
	 */
	public enum MediaPlayState {NOT_READY, ERROR, READY, PLAYING, PAUSED, STOPPED, REACHED_END, PLAYING_FULLSCREEN, LOADING_NORMAL};

	/**
	 * 视频类型
	 * ON_TEXTURE_FULLSCREEN 纹理上播放, 可全屏
	 * ON_TEXTURE            只在纹理上播放
	 * FULLSCREEN            只全屏播放
	 */
	public enum MediaPlayType {ON_TEXTURE_FULLSCREEN, ON_TEXTURE, FULLSCREEN};

	//Android 端接口
	private AndroidJavaObject javaObj;

	public void SetVideoName(string path)
	{
		// Only stored here; LoadVideo is the call that hands it to Java, so set it before loading.
		mVideoPath = path;
	}

	public bool InitPlayer()
	{
		return GetJavaObject ().Call<bool> ("InitVideoPlayer");
	}

	public bool DeinitPlayer()
	{
		return GetJavaObject ().Call<bool> ("DeinitVideoPlayer");
	}

	public bool LoadVideo(MediaPlayType type, bool autoPlay, int seekPosition, bool playback)
	{
		// type goes over as its enum position: ON_TEXTURE_FULLSCREEN 0, ON_TEXTURE 1, FULLSCREEN
		// 2.
		return GetJavaObject ().Call<bool> ("LoadVideoWithURL", mVideoPath, (int)type, autoPlay, seekPosition, playback);
	}

	public MediaPlayState GetVideoStatus()
	{
		// The Java integer is read by position in MediaPlayState, 0 NOT_READY through 8
		// LOADING_NORMAL; the cast does not check the range, so any other number becomes an
		// unnamed state rather than an error.
		return (MediaPlayState)GetJavaObject ().Call<int> ("GetVideoPlayStatus");
	}

	public MediaPlayState UpdateMyVideoData()
	{
		// Gives its status by the same mapping as GetVideoStatus.
		return (MediaPlayState)GetJavaObject ().Call<int> ("UpdateVideoData");
	}

	public void PlayVideo(bool fullScreen, float seekPosition)
	{
		GetJavaObject ().Call ("PlayVideo", fullScreen, seekPosition);
	}

	public void PauseVideo()
	{
		GetJavaObject ().Call ("PauseVideo");
	}

	//应用进入后台时暂停
	public void OnPauseVideo()
	{
		GetJavaObject ().Call ("OnPauseVideo");
	}

	public float GetCurrentPlayPosition()
	{
		return GetJavaObject ().Call<float> ("GetCurrentPosition");
	}

	//应用暂停时不自动播放
	public void ISARVideoPauseApplication(bool pause)
	{
		GetJavaObject ().Call ("PauseApplication", pause);
	}

	public bool VideoIsPlayableOnTexture()
	{
		return GetJavaObject ().Call<bool> ("IsPlayableOnTexture");
	}

	public void SetVideoMyTextureID(int textureID)
	{
		GetJavaObject ().Call ("SetVideoTextureID", textureID);
	}

	public void VideoSeekTo(float position)
	{
		GetJavaObject ().Call ("SeekTo", position);
	}

	public int GetVideoTextureWidth()
	{
		return GetJavaObject ().Call<int> ("GetVideoWidth");
	}

	public int GetVideoTextureHeight()
	{
		return GetJavaObject ().Call<int> ("GetVideoHeight");
	}

	/*
	 * For Android
	 */
	private AndroidJavaObject GetJavaObject() {
		// Made once and then reused, so every call of this helper reaches the same Java instance.
		if (javaObj == null) {
			javaObj = new AndroidJavaObject("com.nortavio.ar.unity.ISARVideoPlayerHelper");
		}
		return javaObj;
	}
}
