/*
 * Plays a video through a MoviePlayHelper onto this object's renderer material and shows a play,
 * busy or error icon on a separate object. VideoPlayerStart creates the helper and sets isStart.
 * From then on, each OnRenderObject call advances through three phases: it initialises the player
 * and texture and loads the video, then waits until the video is loaded and hands over the texture
 * ID, then updates or polls the state every frame. Every observed state goes through
 * HandleStateChange, which swaps the material and the icon. LoadPlayIcon has to run before
 * VideoPlayerStart, because HandleStateChange uses mIconObject without a null check.
 */
using UnityEngine;

public class ISARVideoPlayer : MonoBehaviour {

	public bool auto_play = true;
	public Texture m_playTexture;
	public Texture m_busyTexture;
	public Texture m_errorTexture;
	public Texture2D mDefaultTexture;

	//视频路径
	private string mVideoPath;
	private MoviePlayHelper mVideoPlayer;
	private bool mIsInited;
	private bool mIsPrepared;

	public bool playback;
	private bool isStart;

	/// <summary>
	/// Last state passed to HandleStateChange; mOldState keeps the state from before an application
	/// pause so that resuming can restart playback.
	/// </summary>
	private MoviePlayHelper.MediaPlayState mCurrentState = MoviePlayHelper.MediaPlayState.NOT_READY;
	public  MoviePlayHelper.MediaPlayState mOldState = MoviePlayHelper.MediaPlayState.NOT_READY;

	//视频文理
	private Texture2D mVideoTexture;
	private MoviePlayHelper.MediaPlayType mMediaType;
	
	//视频位置
	private float mSeekPosition;
	/// <summary>
	/// Selects the per-frame path: UpdateMyVideoData when the video renders into mVideoTexture,
	/// plain status polling otherwise.
	/// </summary>
	private bool isPlayableOnTexture;

	//播放图标预制件
	private GameObject mIconObject;

	private bool mIconPlaneActive;

	private bool isPlayed;
  
	public MoviePlayHelper MyVideoPlayer
	{
		get{return mVideoPlayer;}
	}

	public MoviePlayHelper.MediaPlayState CurrentState
	{
		get{return mCurrentState;}
	}

	//视频类型
	public MoviePlayHelper.MediaPlayType MediaType
	{
		get{return mMediaType;}
		set{mMediaType = value;}
	}

	//是否初始化
	public bool Isinited
	{
		get{return mIsInited;}
	}

	public string VideoURL {
		set {
			mVideoPath = value;
		}
	}
	
	public Vector2 VideoSize
	{
		// Reads the size from the helper, so it only works once VideoPlayerStart has created
		// mVideoPlayer.
		get{ return new Vector2 (mVideoPlayer.GetVideoTextureWidth(), mVideoPlayer.GetVideoTextureHeight());}
	}

	void Start () {
	}

	//加载播放图标
	public void LoadPlayIcon() {
		// The icon becomes a sibling of this object, sits 0.1 above the parent's origin, and stays
		// hidden until a state change shows it.
		mIconObject = Instantiate(Resources.Load("VideoIcon")) as GameObject;
		mIconObject.transform.parent = this.transform.parent;
		mIconObject.transform.localPosition = new Vector3(0, 0.1f, 0);
		mIconObject.GetComponent<Renderer>().enabled = false;
		
		if (mIconObject.GetComponent<MouseClick>() == null) {
			mIconObject.AddComponent<MouseClick>();
		}
	}

	//获取视频播放状态
	public MoviePlayHelper.MediaPlayState GetVideoStatus() {
		return mVideoPlayer.GetVideoStatus ();
	}

	//播放视频
	public void Play(bool fullScreen, float seekPosition) {
		mVideoPlayer.PlayVideo (fullScreen, seekPosition);
	}

	//暂停视频
	public void Pause() {
		mVideoPlayer.PauseVideo();
	}

	//获得当前播放的位置
	public float GetCurrentPlayPosition(){
		return mVideoPlayer.GetCurrentPlayPosition ();
	}

	//视频播放器启动
	public void VideoPlayerStart(string videourl){
		// A null URL reports ERROR and disables the component, but the helper is still created and
		// isStart is still set.
		mVideoPath = videourl;
		if (mVideoPath == null) {
			HandleStateChange(MoviePlayHelper.MediaPlayState.ERROR);
			mCurrentState = MoviePlayHelper.MediaPlayState.ERROR;
			this.enabled = false;
		} else {
			HandleStateChange(MoviePlayHelper.MediaPlayState.NOT_READY);
			mCurrentState = MoviePlayHelper.MediaPlayState.NOT_READY;
		}
		//启动模式更换为播放视频
		mVideoPlayer = new MoviePlayHelper ();
		mVideoPlayer.SetVideoName(mVideoPath);
		//视频播放器启动标识
		isStart = true;
	}

	private bool playerIsInit;
	private bool isTextureSeted;

	void OnRenderObject () {
		
		if (isStart) {
			// Set before InitPlayer runs, so OnDestroy deinitialises the player even when
			// initialisation fails partway.
			if (!mIsInited) // - - - - 初始化 - - - - //
			{
				playerIsInit = true;
				//初始化视频
				if (mVideoPlayer.InitPlayer () == false) {
					HandleStateChange (MoviePlayHelper.MediaPlayState.ERROR);
					this.enabled = false;
					return;
				}
				//初始化视频文理
				InitVideoTexture ();
				//加载视频
				if (mVideoPlayer.LoadVideo (mMediaType, auto_play, 0, playback) == false) {
					HandleStateChange (MoviePlayHelper.MediaPlayState.ERROR);
					this.enabled = false;
					return;
				}
				mIsInited = true;
				
				// If audio was already paused when loading finished, the helper is told the
				// application is paused.
				if (AudioListener.pause) {
					mVideoPlayer.ISARVideoPauseApplication (true);
				}
			} else if (!mIsPrepared) // - - - - 加载中 - - - - //
			{
				MoviePlayHelper.MediaPlayState state = mVideoPlayer.GetVideoStatus();
				if (state == MoviePlayHelper.MediaPlayState.ERROR) {
					HandleStateChange (MoviePlayHelper.MediaPlayState.ERROR);
					this.enabled = false;
				} else if (state == MoviePlayHelper.MediaPlayState.NOT_READY) {
					HandleStateChange (state);
				} else if (state < MoviePlayHelper.MediaPlayState.LOADING_NORMAL) {
					HandleStateChange (state);
					mCurrentState = state;
					// Overrides the flag that HandleStateChange just set, using the helper's own
					// answer.
					isPlayableOnTexture = mVideoPlayer.VideoIsPlayableOnTexture ();
					if (isPlayableOnTexture) {
						//得到纹理ID
						int id = mVideoTexture.GetNativeTextureID ();
						mVideoPlayer.SetVideoMyTextureID (id);
						if (mSeekPosition > 0) {
							mVideoPlayer.VideoSeekTo (mSeekPosition);
						}
					} else {
						state = mVideoPlayer.GetVideoStatus ();
						HandleStateChange (state);
						mCurrentState = state;
					}
					mIsPrepared = true;
				}
			} else //- - - -播放中- - - - //
			{
				if (isPlayableOnTexture) {
					// Updates the texture contents and returns the current state in one call.
					MoviePlayHelper.MediaPlayState state = mVideoPlayer.UpdateMyVideoData ();
					if (state != mCurrentState) {
						HandleStateChange (state);
						mCurrentState = state;
					}

					// NOT_READY is passed again every frame so that the busy icon keeps rotating
					// while the video loads.
					if (state == MoviePlayHelper.MediaPlayState.NOT_READY) {
						HandleStateChange (state);
					} else if (state == MoviePlayHelper.MediaPlayState.PLAYING) {
						// Resets Unity's cached GL render state after the helper has drawn outside
						// of Unity.
						GL.InvalidateState();
					}
				} else {
					MoviePlayHelper.MediaPlayState state = mVideoPlayer.GetVideoStatus ();
					if (state != mCurrentState) {
						HandleStateChange (state);
						mCurrentState = state;
					}
				}
			}
		}
	}

	/// <summary>
	/// Loads again with the same parameters; mIsInited and mIsPrepared keep their values, so
	/// OnRenderObject stays in the playing phase.
	/// </summary>
	public void ReloadVideo() {
		this.enabled = true;
		mVideoPlayer.LoadVideo(mMediaType, auto_play, 0, playback);
	}

	public void OnApplicationPause(bool pause) {

		if (!mIsInited) return;
		// mOldState is not overwritten when it already holds PLAYING and audio is paused, so an
		// earlier PLAYING survives a repeated pause.
		if(pause) {
			if(mOldState != MoviePlayHelper.MediaPlayState.PLAYING || !AudioListener.pause)
				mOldState = mCurrentState;
			if(mCurrentState == MoviePlayHelper.MediaPlayState.PLAYING)
			{
				mVideoPlayer.OnPauseVideo();
				mCurrentState = MoviePlayHelper.MediaPlayState.PAUSED;
				HandleStateChange(mCurrentState);
			}
			else
			{
				mVideoPlayer.ISARVideoPauseApplication(true);
			}
		} else {
			// Playback restarts from the current position only if the video was playing before the
			// pause and audio is not paused. mCurrentState is still PAUSED at this point, so the
			// resume notice below is sent as well.
			if(mOldState == MoviePlayHelper.MediaPlayState.PLAYING && !AudioListener.pause)
			{
				mVideoPlayer.PlayVideo(false, mVideoPlayer.GetCurrentPlayPosition());
			}

			if (mCurrentState != MoviePlayHelper.MediaPlayState.PLAYING)
			{
				mVideoPlayer.ISARVideoPauseApplication(false);
			}
		}
	}

	void OnDestroy () {
		if (playerIsInit) {
			playerIsInit = false;
			//销毁视频播放器
			mVideoPlayer.DeinitPlayer ();
		}
		if (mIconObject != null) {
			GameObject.Destroy (mIconObject);
			mIconObject = null;
		}
		mIsInited = false;
		isStart = false;
		if (mVideoTexture != null) {
			GameObject.Destroy (mVideoTexture);
			mVideoTexture = null;
		}

	}

	public void DeinitVideoPlayer(){

	}

	public void ShowBusyIcon(){
		mIconObject.GetComponent<Renderer>().material.mainTexture = m_busyTexture;
	}

	private void InitVideoTexture(){
		//设置视频纹理的大小
		mVideoTexture = new Texture2D(0, 0, TextureFormat.BGRA32, false);
		//设置视频进行缩小时的取样方式
		mVideoTexture.filterMode = FilterMode.Bilinear;
		//设置视频的外部样式
		mVideoTexture.wrapMode = TextureWrapMode.Clamp;
	}

	// State changes handling
	private void HandleStateChange(MoviePlayHelper.MediaPlayState newState) {
		mCurrentState = newState;
		// The video texture goes onto the material only once frames exist, in PLAYING or PAUSED.
		if (newState == MoviePlayHelper.MediaPlayState.PLAYING || newState == MoviePlayHelper.MediaPlayState.PAUSED) {
			//设置对象渲染器的材质设置为视频纹理
			Material mtex = GetComponent<Renderer>().material;
			mtex.mainTexture = mVideoTexture;
			mtex.mainTextureScale = new Vector2(1,1);
		}

	
		switch (newState) {
			case MoviePlayHelper.MediaPlayState.READY:
				// isPlayed limits the first-time icon setup to the first READY or PLAYING state.
				if(!isPlayed)
				{
					isPlayed = true;
					mIconObject.transform.localRotation = Quaternion.identity;
					mIconObject.GetComponent<Renderer>().material.mainTexture = m_playTexture;
					mIconPlaneActive = true;
				}
				break;
			case MoviePlayHelper.MediaPlayState.PLAYING:
				if(!isPlayed)
				{
					isPlayed = true;
					mIconObject.transform.localRotation = Quaternion.Euler(new Vector3(0,0,0));
					mIconObject.GetComponent<Renderer>().material.mainTexture = m_playTexture;
				}
				mIconPlaneActive = false;
				break;

			case MoviePlayHelper.MediaPlayState.REACHED_END:
			case MoviePlayHelper.MediaPlayState.PAUSED:
			case MoviePlayHelper.MediaPlayState.STOPPED:
				mIconObject.transform.localRotation = Quaternion.identity;
				mIconObject.GetComponent<Renderer>().material.mainTexture = m_playTexture;
				mIconPlaneActive = true;
				break;
			case MoviePlayHelper.MediaPlayState.NOT_READY:
			case MoviePlayHelper.MediaPlayState.PLAYING_FULLSCREEN:
                mIconObject.GetComponent<Renderer>().material.mainTexture = m_busyTexture;
                // Scaling by deltaTime gives about 100 degrees per second around the world up
                // axis, e.g. 1.67 degrees per frame at 60 fps.
                float rotateSpeed = Time.deltaTime * 100;
                mIconObject.transform.Rotate(Vector3.up * rotateSpeed, UnityEngine.Space.World);
                mIconPlaneActive = true;
                break;

			case MoviePlayHelper.MediaPlayState.ERROR:
				mIconObject.GetComponent<Renderer>().material.mainTexture = m_errorTexture;
				mIconPlaneActive = true;
				break;
			default:
				mIconPlaneActive = false ;
				break;
		}

		// Each case above sets mIconPlaneActive, and that value decides whether the icon is
		// visible.
		mIconObject.GetComponent<Renderer>().enabled = mIconPlaneActive;

		// Every state except PLAYING_FULLSCREEN switches back to the texture update path.
		if (newState == MoviePlayHelper.MediaPlayState.PLAYING_FULLSCREEN)
			isPlayableOnTexture = false;
		else if (!isPlayableOnTexture)
			isPlayableOnTexture = true;
	}
}
