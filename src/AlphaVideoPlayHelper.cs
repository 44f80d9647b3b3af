/*
 * Wraps a Java-side alpha video player for Android: every public method forwards through one
 * lazily created AndroidJavaObject to a Java method of matching purpose. Callers store the colour
 * and alpha video paths with setVideosPath before LoadVideo, since loading reads those two fields.
 * InitPlayer and DeinitPlayer bracket the player's life. Status queries return raw Java ints that
 * are cast onto MediaPlayState by declaration order, and the two texture getters return native
 * pointers for use as external textures.
 */
using System;
using UnityEngine; 
 
public class AlphaVideoPlayHelper{
    

    //视频文件路径
    private String mRGBVideoPath;
    private String mAlphaVideoPath;
    /**
     * 视频状态
     * NOT_READY   视频格式或其他方面错误导致初始化失败
     * ERROR       初始化或在播放视频时发生错误
     * READY       视频已经加载
     * PLAYING     正在播放
     * PAUSED      暂停
     * STOPPED     停止
     * REACHED_END 播放结束
     */
    public enum MediaPlayState {NOT_READY, ERROR, READY, PLAYING, PAUSED, STOPPED, REACHED_END};


	//视频指针
	private IntPtr mVideoPlayerPtr = IntPtr.Zero;

	//Android 端接口
	private AndroidJavaObject javaObj;

    /// <summary>
    /// Only stores the paths; nothing reaches Java until LoadVideo sends whatever these fields hold
    /// at that moment.
    /// </summary>
    public void setVideosPath(string videoPath, string alphaVideoPath)
    {
        mRGBVideoPath = videoPath;
        mAlphaVideoPath = alphaVideoPath;
    }

    public bool InitPlayer()
    {
		bool ok = ISARVideoPlayerInit();

		return ok;
    }

    public bool DeinitPlayer()
    {
		return ISARVideoPlayerDeinit();
    }

    /// <summary>
    /// loopType is passed to the Java loader unchanged as an int.
    /// </summary>
    public bool LoadVideo(int loopType)
    {
		return ISARVideoPlayerLoad(mRGBVideoPath, mAlphaVideoPath, loopType);
    }

    public bool UnloadVideo()
    {
        return ISARVideoPlayerUnload();
    }

    public void Pause()
    {
        ISARVideoPause();
    }

	public void Play()
    {
		ISARVideoPlay();
    }
    
	public void Rewind()
    {
        ISARRewindVideo();
    }

	/// <summary>
	/// The Java int is cast by position in MediaPlayState: 0 is NOT_READY, 3 is PLAYING and 6 is
	/// REACHED_END. A value outside 0–6 still casts but matches no named state.
	/// </summary>
	public MediaPlayState GetVideoStatus()
    {
        return (MediaPlayState)ISARVideoPlayerGetStatus();
    }
	
	/// <summary>
	/// Calls the Java UpdateAlphaVideoData method and decodes its int with the same positional
	/// mapping as GetVideoStatus.
	/// </summary>
	public MediaPlayState UpdateAlphaVideoPlayerData(){
		return (MediaPlayState)ISARUpdateAlphaVideoData();
	}

	public IntPtr GetExternalTextureRGB()
    {
       return getExternalTextureRGB();
    }

	public IntPtr GetExternalTextureAlpha()
    {
        return getExternalTextureAlpha();
    }

	/// <summary>
	/// The four IDs go to the Java setter in this order: colour Y, colour UV, alpha Y, alpha UV.
	/// </summary>
	public void SetAlphaVideoTextureID(int rgbTextureID_y, int rgbTextureID_uv, int alphaTextureID_y, int alphaTextureID_uv)
	{
		ISARAlphaVideoPlayerSetAlphaVideoTextureID (rgbTextureID_y, rgbTextureID_uv, alphaTextureID_y, alphaTextureID_uv);
	}

	/*
	 * For Android
	 */
	private AndroidJavaObject GetJavaObject() {
		// The object is created on first use and reused afterwards, so every call reaches the same
		// Java instance and its state.
		if (javaObj == null) {
			javaObj = new AndroidJavaObject("com.nortavio.ar.unity.ISARAlphaVideoPlayerHelper");
		}
		return javaObj;
	}

	/// <summary>
	/// Reads the static currentActivity field of Unity's UnityPlayer class and hands it to the Java
	/// helper through setActivity.
	/// </summary>
	private void videoPlayerSetActivity() {
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		GetJavaObject ().Call ("setActivity", activity);
	}

	/// <summary>
	/// The Java init returns an int, and any nonzero value counts as success.
	/// </summary>
	private bool ISARVideoPlayerInit() {
		int retval = GetJavaObject ().Call<int> ("InitAlphaVideoPlayer");
		return retval == 0 ? false : true;
	}

	/// <summary>
	/// The stored native pointer is cleared whether or not the Java deinit succeeds.
	/// </summary>
	private bool ISARVideoPlayerDeinit() {
		bool retval = GetJavaObject ().Call<bool> ("DeinitAlphaVideoPlayer");
		mVideoPlayerPtr = IntPtr.Zero;
		return retval;
	}

	private bool ISARVideoPlayerLoad(String videoPath, String alphaVideoPath, int loopType) {
		bool retval = GetJavaObject ().Call<bool> ("LoadAlphaVideoWithURL", videoPath, alphaVideoPath, loopType);
		return retval;
	}

	private bool ISARVideoPlayerUnload() {
		bool retval = GetJavaObject ().Call<bool> ("UnloadAlphaVideoPlayer");
		return retval;
	}

	private void ISARVideoPause() {
		GetJavaObject ().Call ("PauseAlphaVideo");
	}

	private void ISARVideoPlay() {
		GetJavaObject ().Call ("PlayAlphaVideo");
	}

	private void ISARRewindVideo(){

		GetJavaObject ().Call ("RewindAlphaVideo");
		
	}

	private int ISARVideoPlayerGetStatus() {
		return GetJavaObject ().Call<int> ("GetAlphaVideoPlayStatus");
	}

	/// <summary>
	/// The pointer comes back from Java through Call&lt;IntPtr&gt;, and the alpha getter below
	/// works the same way.
	/// </summary>
	private IntPtr getExternalTextureRGB () {
		
		return GetJavaObject ().Call<IntPtr> ("GetExternalTextureRGB");
	}

	private IntPtr getExternalTextureAlpha () {
		
		return GetJavaObject ().Call<IntPtr> ("GetExternalTextureAlpha");
	}

	private void ISARAlphaVideoPlayerSetAlphaVideoTextureID(int rgbTextureID_y, int rgbTextureID_uv, int alphaTextureID_y, int alphaTextureID_uv)
	{
		
		GetJavaObject ().Call ("setAlphaVideoTextureID", rgbTextureID_y, rgbTextureID_uv, alphaTextureID_y, alphaTextureID_uv);
	}
	
	private int ISARUpdateAlphaVideoData ()
	{		
		return GetJavaObject ().Call<int> ("UpdateAlphaVideoData");
	}
}
