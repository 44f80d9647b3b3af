/*
 * Receives string commands from the native platform and drives the AR theme lifecycle: it parses
 * '&'-separated theme info into static MyISARUnity fields, instantiates the ARTheme prefab, and
 * tears it down again. Most entry points first check MyISARUnity.arStatus. When the status is past
 * STATUS_SEARCH, they destroy the current theme and reset AR and theme state before loading a new
 * one. Search either captures a half-resolution screenshot and hands its path to the platform, or,
 * in cache mode, activates local datasets and falls back to the screenshot path after one second.
 * Subclasses supply loading-animation behaviour through the two virtual hooks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine.UI;


/// <summary>
/// AR管理类.
/// </summary>
public abstract class ISARManager : MonoBehaviour {
	// AR主题对象
	private GameObject mARThemeObject = null;
	//触摸开始位置
	private Vector2 mTouchStartPos = new Vector2 (0,0);
	// 扫描动画对象
	private GameObject mScanAnimationObject = null;

	/// <summary>
	/// Hidden from the Inspector; when left unassigned, Start fills it from a child named "Light".
	/// </summary>
	[HideInInspector]
	public GameObject modelLight;

	/// <summary>
	/// If this list is non-empty, Start passes it to MyISARUnity together with this object's
	/// AudioSource.
	/// </summary>
	public List<AudioClip> soundEffectList = new List<AudioClip> ();

    /// <summary>
    /// StartThemeFromOther sets this to true. LoadARTheme reads it to start touch handling with
    /// true, whatever the tracking state.
    /// </summary>
    private bool isSearchOther = false;     //是否是其他操作类型

    // This function is called when your script should be initialied.
    // 初始化AR信息
    public void InitISARData(string dataArray)
    {
		// Expects "scale&version", e.g. "2&23" gives screenScale 2 and androidSystemVersion 23. A
		// non-numeric field makes int.Parse throw, and fewer than two fields throws an index
		// exception.
		string[] values = dataArray.Split ('&');
		int screenScale = int.Parse (values[0]);
        MyISARUnity.screenScale = screenScale;
		MyISARUnity.androidSystemVersion = int.Parse (values[1]);
    }

	/**
	 *  清空目标名字
	 */
	private void ClearTargerName()
	{
		ISARDerivedBehaviour.Instance.ClearTargerName ();
	}

	/**
	 * 向platform传递ARTheme状态
	 */
	public void SetISARThemeStatus(string status){
		// The status is the numeric value of ARThemeStatus and is cast without a range check.
		int index = int.Parse (status);
		UnityToPlatform.U2PIASRThemeStatus ((ARThemeStatus)index);
	}
	/**
	 * 是否开启开发debug
	 */
	public void EnableDebuger(string enable){
		// Any text containing "true" enables logging; the match is case-sensitive, so "True"
		// disables it.
		Debuger.EnableLog = enable.Contains("true");
	}

	/**
	 * 是否使用assetbundle方式
	 */
	public void UseAssetBundle(string use)
	{
		// The same substring test picks which asset bundle URL key MyISARUnity uses.
		MyISARUnity.assetBundleURLKey = use.Contains ("true") ? "unity3d_ios_url" : "unity3d_ios_url__";
	}

    // Use this for initialization.
    private void Start ()
    {
		// Logging stays off until the platform calls EnableDebuger.
		Debuger.EnableLog = false;

        // 关闭扫描特效
		ScanEnable(false);

		if (modelLight == null) {
			// FindChild searches only direct children. When the field is unassigned, a child named
			// "Light" must exist, or .gameObject is read from null.
			modelLight = transform.FindChild ("Light").gameObject;
			}

		if (soundEffectList.Count > 0) {
			AudioSource localSource = this.gameObject.GetComponent<AudioSource> ();
			// Reuses an existing AudioSource and adds one only if none is attached.
			if (localSource == null) {
				localSource = this.gameObject.AddComponent<AudioSource>();
			}
			MyISARUnity.setAudioSource(localSource,soundEffectList);
		}
		StartCoroutine (sleepHandler ());
    }
		
	/*
	 * 串行处理
	 */
	IEnumerator sleepHandler()
	{
		yield return new WaitForSeconds (1.0f);

		Screen.sleepTimeout = 0;

		// ios调用
		UnityToPlatform.ISARScreenWHHandler (Screen.width, Screen.height);
	}

	/*
	 * 背景camera启动回调
	 */
	public void ARCameraStartedCallback()
	{

	}

	/*
	 * 相机开启，准备完成，相机可以点击拍照（自动聚焦后）
	 */
	public void ArCameraFocusState()
	{
		UnityToPlatform.ISARCameraCanOpenHandler (true);
	}

	/*
	 * 每次识别成功后的声音播放
	 */
	public void PlayRecognitionSuccessSoundEffect()
	{
		MyISARUnity.PlayRecognitionSound ();
	}

    // Update is called once per frame.
    private void Update ()
	{
	}

	private void OnApplicationFocus(bool isFocus)
	{
	}

	private void printfAllGameObjecName()
	{
		object[] gameObjects = FindSceneObjectsOfType(typeof(Transform));
		for(int i = (gameObjects.Length - 1) ; i > -1 ; i-- ) {
			Transform go =  (Transform) gameObjects[i];
		}
	}

	/**
	 * iOS后台状态到前台
	 */
	private void OnApplicationPause(bool pause) {
		// The platform call takes an int, so the flag is sent as 1 for paused and 0 for resumed.
		int pouse = pause ? 1 : 0;
		UnityToPlatform.ActiveISARUnityPaused (pouse);
		if (pause)
		{
            //录屏暂停
            ScreenRecordBehaviour screenRecorder = GameObject.FindObjectOfType<ScreenRecordBehaviour>();
            // Screen recording is stopped only on pause; nothing is restarted on resume.
            if (screenRecorder != null)
                screenRecorder.StopScreenRecording();
		}
	}

	// 根据主题数据 加载 AR主题
	public void StartThemeFromCache(string themeInfo)
    {
		Debug.LogFormat ("{0}  :StartThemeFromCache",this.name);
		// Stopping by name only works for coroutines started by name. That is why the next line
		// uses the string overload; a repeated call cancels a pending load.
		StopCoroutine("StartThemeFromCacheAsync");
		StartCoroutine("StartThemeFromCacheAsync", themeInfo);
	}

    /// <summary>
    /// 从Cache数据中的单例开始启动
    /// </summary>
    /// <returns>The theme from cache async.</returns>
    /// <param name="themeInfo">Theme info.</param>
	private IEnumerator StartThemeFromCacheAsync(string themeInfo)
	{
		Debug.LogFormat ("{0}  :StartThemeFromCacheAsync 不跟踪",this.name);
        // ARThemeStatus is compared by order, and values above STATUS_SEARCH mean a theme is
        // present. In that case the old theme is torn down and camera state reset, then the
        // coroutine waits 0.5 s before loading. Otherwise it waits one frame.
        if (MyISARUnity.arStatus > ARThemeStatus.STATUS_SEARCH)
        {
			DestroyThemeObject();
			ResetThemeDataStatus();
			MyISARUnity.themeRotate = Vector3.zero;
			MyISARUnity.themeImageHidden = false;
            if(ISARDerivedBehaviour.Instance)
            {
                ISARDerivedBehaviour.Instance.SetFreeMode(false);
                ISARDerivedBehaviour.Instance.UpdateCameraPositionAndRotationNoAniamtion();
            }
            yield return new WaitForSeconds(0.5f);
		}
		else
		{
			yield return new WaitForEndOfFrame();
		}

		// themeInfo is "width&height&targetName". For example "120&80&cover" gives arThemeSize
		// (12, 8). InvariantCulture makes "1.5" parse the same on every device locale.
		string[] themeDic = themeInfo.Split('&');
		float sx = float.Parse(themeDic[0], CultureInfo.InvariantCulture);
		float sy = float.Parse(themeDic[1], CultureInfo.InvariantCulture);
		
		string targetName = themeDic[2];
        // In MODE_DEPEND_ON, SetTargetName is skipped and only the field below is assigned.
        if (MyISARUnity.arplayMode != ARPlayMode.MODE_DEPEND_ON)
        {
            MyISARUnity.SetTargetName(targetName);
        }
		//主题的targetname在设置之后设置
		MyISARUnity.targetName = targetName;
		MyISARUnity.arThemeSize = new Vector2(sx/10.0f, sy/10.0f);

        if(ISARDerivedBehaviour.Instance)
        {
            ISARDerivedBehaviour.Instance.UpdateCameraPositionAndRotationNoAniamtion();
        }
 
        MyISARUnity.themeMode = ThemeMode.AR_MODE;
		ScanEnable(false);
	
		// Waits for the whole load to finish before the loading animation starts;
		// StartThemeFromSearch does not wait.
		yield return StartCoroutine (LoadARTheme (targetName));
        if(MyISARUnity.arplayMode != ARPlayMode.MODE_DEPEND_ON)
        {
            LoadLoadingAnimationObject();
        }
        isSearchOther = false;
    }

    /*
	 *  根据查询结果加载
	 */
    public void StartThemeFromSearch(string themeInfo)
    {
		Debug.LogFormat ("{0}  :StartThemeFromSearch初始化主题从检索信息 跟踪",this.name);
		//添加判断,如果有主题则销毁之前的主题
		if (MyISARUnity.arStatus>ARThemeStatus.STATUS_SEARCH)
		{
			DestroyThemeObject();
			ResetARStatus();
			ResetThemeDataStatus();
		}
		
		// Same "width&height&name" format and divide-by-ten sizing as StartThemeFromCacheAsync.
		string[] themeDic = themeInfo.Split('&');
		float sx = float.Parse(themeDic[0], CultureInfo.InvariantCulture);
		float sy = float.Parse(themeDic[1], CultureInfo.InvariantCulture);
		
		string themename = themeDic[2];
        if (MyISARUnity.arplayMode != ARPlayMode.MODE_DEPEND_ON)
        {
            MyISARUnity.SetTargetName(themename);
        }
        
        //主题的targetname在设置之后设置
        MyISARUnity.targetName = themename;
		MyISARUnity.arThemeSize = new Vector2(sx/10.0f, sy/10.0f);

        if (ISARDerivedBehaviour.Instance)
        {
            ISARDerivedBehaviour.Instance.UpdateCameraPositionAndRotationNoAniamtion();
        }

        MyISARUnity.themeMode = ThemeMode.AR_MODE;
		// Not awaited. LoadARTheme yields once before reading isSearchOther, so the false assigned
		// below is the value it sees.
		StartCoroutine (LoadARTheme (themename));
		ScanEnable(false);
        //开启加载动画
        if (MyISARUnity.arplayMode != ARPlayMode.MODE_DEPEND_ON)
        {
            LoadLoadingAnimationObject();
        }
        
        isSearchOther = false;
	}

    /// <summary>
    /// 根据原生的Map数据初始化主题从其他途径   （不跟踪所有的组件&& 并且只拖动）
    /// </summary>
    /// <param name="themeInfo"></param>
	public void StartThemeFromOther(string themeInfo)
	{
		Debug.LogFormat ("{0}  :StartThemeFromOther初始化主题从随便看看等",this.name);
		//添加判断,如果有主题则销毁之前的主题
		if (MyISARUnity.arStatus>ARThemeStatus.STATUS_SEARCH)
		{
			DestroyThemeObject();
			ResetARStatus();
			ResetThemeDataStatus();
		}

		// The theme is shown without image tracking, driven by the gyro in UnAR_MODE, and AR
		// tracking is stopped further down.
		ISARDerivedBehaviour.Instance.EnableGYROInput (true);

		string[] themeDic = themeInfo.Split('&');
		float sx = float.Parse(themeDic[0], CultureInfo.InvariantCulture);
		float sy = float.Parse(themeDic[1], CultureInfo.InvariantCulture);

		string themename = themeDic[2];
		MyISARUnity.SetTargetName(themename);
		//主题的targetname在设置之后设置
		MyISARUnity.targetName = themename;
		MyISARUnity.arThemeSize = new Vector2(sx/10.0f, sy/10.0f);
		MyISARUnity.themeMode = ThemeMode.UnAR_MODE;

		if (ISARDerivedBehaviour.Instance) {
			ISARDerivedBehaviour.Instance.UpdateCameraRotateAround ();
		}

		//开启加载动画
		StartCoroutine (LoadARTheme (themename));
		ScanEnable(false);
		LoadLoadingAnimationObject ();

		ISARDerivedBehaviour.Instance.StopAR ();

		// Runs before LoadARTheme resumes from its first yield, so this theme starts touch
		// handling with true.
		isSearchOther = true;

		// Switches away from the front camera, so this mode always ends on the other camera.
		if (((ISARCameraImpl)ISARCamera.Instance).arCameraDirection == ISARCamera.CameraDirection.CAMERA_FRONT) {
			ISARDerivedBehaviour.Instance.SwitchCamera ();
		}
	}

	// 初始化 AR主题
	public void InitARTheme(string targetName)
	{
		Debug.LogFormat ("{0}  :InitARTheme",this.name);
        //添加判断,如果有主题则销毁之前的主题
        if (MyISARUnity.arStatus>ARThemeStatus.STATUS_SEARCH)
        {
            DestroyThemeObject();
            ResetARStatus();
            ResetThemeDataStatus();
        }
		// 加载AR主题
		StartCoroutine (LoadARTheme (targetName));
	}

    /// <summary>
    /// 加载ARTheme异步 该方法耗时操作为：中间控制器的PhotoRender 异步操作
    /// </summary>
    /// <returns> > The theme d async.</returns>
    /// <param name="targetName">Target name.</param>
	private IEnumerator LoadARTheme(string targetName)
	{
			
		this.mARThemeObject = (GameObject)Instantiate( Resources.Load("ARTheme") );
		// Yielding a plain object waits one frame before the status is reported and the theme
		// manager started.
		yield return this.mARThemeObject;
		
		UnityToPlatform.U2PIASRThemeStatus (ARThemeStatus.STATUS_INIT);

		ISARThemeManager themeManager = mARThemeObject.GetComponent<ISARThemeManager> ();
		if (themeManager) {
			themeManager.ISARThemeStart ();
		}

        if(isSearchOther)
        {
            ISARThemeDerivedManager.Instance.BeginTouchFinger(true);

        }else
        {
            // Touch handling starts with whether tracking is currently lost.
            bool isLost = MyISARUnity.trackingStatus == TrackingStatus.LOST ? true : false;
            if (ISARThemeDerivedManager.Instance)
            {
                ISARThemeDerivedManager.Instance.BeginTouchFinger(isLost);
            }
        }
	}
		
	/*
	 * 	控制AR主题隐藏或者显示
	 */
	public void ThemeHidden(string hidden)
	{
		GameController temp =  GameObject.FindObjectOfType<GameController>();
		// Ignored while a GameController exists but has not finished loading. With no
		// GameController the request goes ahead.
		if( temp != null && !temp.isLoadOk ){
			return;
		}
		if (this.mARThemeObject == null) {
			return;
		}
		// Substring match; SetThemeHidden below needs the exact text "true".
		if (hidden.Contains ("true")) {
			this.mARThemeObject.SetActive(false);
		}else{
			this.mARThemeObject.SetActive(true);
		}
	}

	/*
	 * 重置 当前AR状态，清空当前内存，保存缓存
	 */
	public void ResetARStatus()
	{
		Debug.LogFormat ("{0}  :ResetARStatus",this.name);

		// 重置ARManager自由模式
		if (MyISARUnity.themeMode == ThemeMode.UnAR_MODE) {
			ISARDerivedBehaviour.Instance.FreeMode = false;
		}

		if (MyISARUnity.arplayMode == ARPlayMode.MODE_COMMON) {
			// 关闭AR跟踪
			if (ISARDerivedBehaviour.Instance) {
				ISARDerivedBehaviour.Instance.StopAR ();
			}
			
			DataSetLoadBehaviour.Instance.DestroyAllDataSets(true);
		} else if (MyISARUnity.arplayMode == ARPlayMode.MODE_DEPEND_ON) {

		} else if (MyISARUnity.arplayMode == ARPlayMode.MODE_CACHE) {

			if (DataSetLoadBehaviour.Instance) {
				DataSetLoadBehaviour.Instance.ActiveCacheDatasets(false);
			}
			if (ISARDerivedBehaviour.Instance) {
				ISARDerivedBehaviour.Instance.StopAR ();
			}
			ISARDerivedBehaviour.Instance.ClearTargerName ();
		}
	}

	/*
	 * 重置 AR信息数据， 如 放缩，旋转 等
	 */
	public void ResetThemeDataStatus()
	{
        Debug.Log("ResetThemeDataStatus : 默认不跟踪");
		MyISARUnity.themeImageHidden = false;
		MyISARUnity.themeRotate = Vector3.zero;
		MyISARUnity.downloadResourcesError = false;
        if (ISARDerivedBehaviour.Instance)
        {
            ISARDerivedBehaviour.Instance.SetFreeMode(false);
            ISARDerivedBehaviour.Instance.UpdateCameraPositionAndRotationNoAniamtion();
        }

		// Reports STATUS_UNINIT to the platform after zoom, rotation and camera state are back to
		// defaults.
		UnityToPlatform.U2PIASRThemeStatus (ARThemeStatus.STATUS_UNINIT);
	}

	// 销毁 ARTheme对象
	public void DestroyThemeObject()
	{
		
		// Destroy takes effect at the end of the frame, but the field is cleared at once so later
		// calls see no theme.
		if (this.mARThemeObject != null) {
			Destroy (this.mARThemeObject);
			this.mARThemeObject = null;
			MyISARUnity.StopCustomAudio();
		}

		// Java audio objects are removed 0.5 s later, on a coroutine.
		StartCoroutine (DelayProcessAndroidAudio ());

		DisableModelLight ();

		//清空所有资源
		StartCoroutine (ClearAsset ());

		DestoryLoadingAnimationObject ();

		// Unloads now; ClearAsset unloads again after its 0.5 s delay.
		Resources.UnloadUnusedAssets ();
		System.GC.Collect ();
	}

	IEnumerator DelayProcessAndroidAudio()
	{
		yield return new WaitForSeconds (0.5f);
		MyISARUnity.RemoveAllJavaObject();
	}

	/// <summary>
	/// 根据缓存类型销毁主题
	/// </summary>
	/// <param name="type">Type.</param>
	public void DestroyARTheme(string type)
	{
		// Stored so each later destroy-complete report to the platform carries this type.
		MyISARUnity.androidDestoryType = int.Parse (type);

		DestroyARTheme ();
	}

	/*
	 * 	// 销毁当前 主题
	 */
	public void DestroyARTheme()
	{
		// With a theme present, the destroy-complete report comes from ClearAsset about 0.5 s
		// later. With status at or below STATUS_SEARCH it is sent immediately.
		if (MyISARUnity.arStatus>ARThemeStatus.STATUS_SEARCH)
		{
			DestroyThemeObject();

			ResetARStatus();
			ResetThemeDataStatus();
		}
		else if(ARThemeStatus.STATUS_SEARCH == MyISARUnity.arStatus)
		{
			ScanEnable(false);
			UnityToPlatform.ISARDestroyThemeOkHanlder(MyISARUnity.androidDestoryType);
		}else{
			UnityToPlatform.ISARDestroyThemeOkHanlder(MyISARUnity.androidDestoryType);
		}

		// 重设当前主题模式 
		MyISARUnity.themeMode = ThemeMode.AR_MODE;
	}
		
	/**
	 * 	 清空所有虚拟资源
	 *   摄像机 和 Light 不清空
	 */
	IEnumerator ClearAsset()
	{
		// Runs 0.5 s after DestroyThemeObject. Scene objects are only swept if the status is
		// STATUS_INIT at that moment.
		yield return  new WaitForSeconds(0.5f);
		//禁用所有渲染组件
		if (MyISARUnity.arStatus == ARThemeStatus.STATUS_INIT) {
			object [] gameObjects = FindSceneObjectsOfType(typeof(Transform));
			for(int i = (gameObjects.Length - 1) ; i > -1 ; i-- ) {
				Transform go =  (Transform) gameObjects[i];
				// Exact name comparison against the objects to keep; every other Transform in the
				// scene has its GameObject destroyed.
				if( !go.name.Equals("ISARCamera")&& !go.name.Equals("CameraBackground")&&!go.name.Equals("Light")&&!go.name.Equals("Plane")&&!go.name.Equals("ShadowPlane_2")&&!go.name.Equals("ShadowPlane")&&!go.name.Equals("Shadowlight")&&!go.name.Equals("ShadowPl")&&!go.name.Equals("Sphere"))
				{
					Destroy( go.gameObject );
					// Nulling the reference skips the ShadowPlane_2 check below for destroyed
					// objects.
					go = null;
				}
				if(go != null && go.name.Equals("ShadowPlane_2"))
				{
					go.gameObject.SetActive( false );
				}
			}
		}

		Resources.UnloadUnusedAssets ();
		System.GC.Collect ();
		ISARDerivedBehaviour.Instance.ShowOrHideShadowPlane (false);
		// Sent whether or not the sweep ran, using the type stored by DestroyARTheme(string).
		UnityToPlatform.ISARDestroyThemeOkHanlder(MyISARUnity.androidDestoryType);
	}

	/*
	 * 	设置当前播放模式
	 */
	public void SetPlayMode(string mode)
	{
		Debug.LogFormat ("{0}  :SetPlayMode:{1}",this.name, mode);
		// mode is the numeric value of ARPlayMode. Switching to MODE_COMMON destroys all loaded
		// datasets immediately.
		MyISARUnity.arplayMode = (ARPlayMode)(int.Parse(mode));
		if (MyISARUnity.arplayMode == ARPlayMode.MODE_COMMON) {
			DataSetLoadBehaviour.Instance.DestroyAllDataSets(true);
		}
	}

    /// <summary>
    /// 设置UDID 
    /// 因为在主题初始化的时候会设置主题想的URL 故先设置UDID
    /// </summary>
    /// <param name="udid"></param>
    public void SetUDID(string udid)
    {
        Debug.LogFormat("{0}  :SetUDID:{1}", this.name, udid);
        MyISARUnity.UDID = udid;
    }

	/*
	 * 	清空当前 识别目标数据
	 */
	public void ClearARTarger()
	{
		ISARDerivedBehaviour.Instance.ClearTargerName ();
	}

	/*
	 *	设置服务器地址
	 */
	public void SetServerURL(string url)
	{
		MyISARUnity.serverURL = url;
	}

	// 截屏分享
	private void MakeScreenCapture()
	{
		StartCoroutine(GetCaptureAndroid());
	}

	IEnumerator GetCapture()
	{
		yield return new WaitForEndOfFrame();
		int width = Screen.width;
		int height = Screen.height;
		Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		//Get Pixels from the screen, and fit them into the texture2d
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		//Apply the Pixels read to the texture
		tex.Apply();
		byte[] imageByte = tex.EncodeToJPG ();
		string imagePath = Application.persistentDataPath + "/capture.jpg";

		File.WriteAllBytes (imagePath, imageByte);
		imageByte = null;
		Destroy (tex);
		tex = null;
	}

	/*
	 * 	安卓平台 截屏
	 */
	IEnumerator GetCaptureAndroid()
	{
		// Waiting for end of frame lets ReadPixels copy the finished frame. The frame is then
		// point-sampled to half size, e.g. 1080x1920 becomes 540x960, with odd sizes rounded down.
		yield return new WaitForEndOfFrame();
		int width = Screen.width;
		int height = Screen.height;
		//Get Pixels from the screen, and fit them into the texture2d
		Texture2D tex_tmp = new Texture2D(width, height, TextureFormat.RGB24, false);
		tex_tmp.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		tex_tmp.Apply();
		tex_tmp.filterMode = FilterMode.Point;
		RenderTexture  rt = RenderTexture.GetTemporary(width /2, height /2);
		rt.filterMode = FilterMode.Point;
		RenderTexture.active = rt;

		Graphics.Blit(tex_tmp, rt);
		Texture2D newTex = new Texture2D(width /2, height /2, TextureFormat.RGB24, false);
		newTex.ReadPixels(new Rect(0, 0, width /2, height /2), 0, 0);
		newTex.Apply();
		// The active render target is cleared before the temporary texture is released.
		RenderTexture.active = null;
		RenderTexture.ReleaseTemporary(rt);

		//Apply the Pixels read to the texture
		byte[] imageByte = newTex.EncodeToJPG ();
		string imagePath = MyISARUnity.saveDataPath + "/capture.jpg";

		// Overwrites the same capture.jpg each time; CameraImageRequest sends this path.
		File.WriteAllBytes (imagePath, imageByte);
		imageByte = null;
		Destroy (tex_tmp);
		tex_tmp = null;
		Destroy (newTex);
	}

	/*
	 * 	开始识别
	 */
	public void StartSearch()
	{
		Debug.LogFormat ("{0}  :StartSearch",this.name);
		// Set before anything else so DetectLocalDataset can tell whether recognition has changed
		// the status.
		MyISARUnity.arStatus = ARThemeStatus.STATUS_SEARCH;
		ScanEnable (true);
		Debug.Log ("MyISARUnity.arplayMode:"+MyISARUnity.arplayMode);
		if (ISARDerivedBehaviour.Instance) {
			if (MyISARUnity.arplayMode == ARPlayMode.MODE_COMMON)
			{
				// Common mode skips local tracking and sends a screenshot straight to the
				// platform.
				ISARDerivedBehaviour.Instance.StopAR();
				StartCoroutine(CameraImageRequest());
			}
			else if (MyISARUnity.arplayMode == ARPlayMode.MODE_CACHE)
			{
				// 开启AR跟踪
				ISARDerivedBehaviour.Instance.StartAR();
				DataSetLoadBehaviour.Instance.ActiveCacheDatasets(true);
				// Started by name so StopSearch can cancel it by name.
				StartCoroutine("DetectLocalDataset");
			}
		}
	}

	/*
	 * 	停止识别
	 */
	public void StopSearch()
	{
		// 关闭AR跟踪
		ISARDerivedBehaviour.Instance.StopAR();
		DataSetLoadBehaviour.Instance.ActiveCacheDatasets(false);
		StopCoroutine("DetectLocalDataset");
	}

	/*
	 * 	检测本地数据集是否识别失败,调为请求图片
	 */
	IEnumerator DetectLocalDataset() {
		yield return new WaitForSeconds(1.0f);

		// If the status is still STATUS_SEARCH after one second, no cached dataset matched. The
		// code then turns off local tracking and falls back to a screenshot request.
		if (MyISARUnity.arStatus == ARThemeStatus.STATUS_SEARCH) {
			//识别失败
			// 关闭AR跟踪
			ISARDerivedBehaviour.Instance.StopAR();
			DataSetLoadBehaviour.Instance.ActiveCacheDatasets(false);
			yield return new WaitForSeconds (0.1f);

			yield return StartCoroutine(CameraImageRequest ());
		}
	}
    

	IEnumerator CameraImageRequest() {
		//截屏
		yield return StartCoroutine(GetCaptureAndroid());
		// The width and height passed match the half-size image that GetCaptureAndroid writes.
		UnityToPlatform.U2PISARCameraImageBuffer(MyISARUnity.saveDataPath + "/capture.jpg", Screen.width / 2, Screen.height / 2);
	}
		
	#region AR镜头控制
	/// <summary>
	/// 打开AR镜头
	/// </summary>
	public void StartCamera()
	{	
		Debug.LogFormat ("{0}  :StartCamera",this.name);

		//Android
		if(!ISARCamera.Instance.Start())
		{
		}
	}


	/// <summary>
	/// 关闭AR镜头
	/// </summary>
	public void StopCamera()
	{
		Debug.LogFormat ("{0}  :StopCamera",this.name);

		//Android
		if(!ISARCamera.Instance.Stop())
		{
		}

		// Clears the colour buffer to opaque black, not depth, so the last camera frame does not
		// stay on screen.
		GL.Clear(false, true, new Color(0,0,0, 1.0f));
	}
	#endregion	

	/// <summary>
	/// Empty in this class; the three theme start methods call it unless the play mode is
	/// MODE_DEPEND_ON.
	/// </summary>
	public virtual void LoadLoadingAnimationObject()
	{
	}

	public virtual void DestoryLoadingAnimationObject()
	{
	}
	/*
	 * 	启动扫描特效
	 */
	public void ScanEnable(bool enable)
	{
		Debug.LogFormat ("{0}  :ScanEnable激活扫描特效",this.name);
		ISARCameraEffectBehaviour.Instance.SetScanEnable (enable);
	}


	/*
	 * 	啊主题是在游客模式下的显示与隐藏
	 */
	public void SetThemeHidden(string hidden)
	{
		if (this.mARThemeObject == null) {
			return;
		}
		if (hidden.Equals("true")) {
			//改为平台不跟踪的时候隐藏
			this.mARThemeObject.SetActive(false);
		}else{
			this.mARThemeObject.SetActive(true);
		}
	}	


	/// <summary>
	/// 主题全局播放所有音频
	/// </summary>
	public void PlayAllAudio()
	{
		// StopAllRenderSound takes a string flag: "False" resumes all theme sounds and "True"
		// pauses them.
		ISARThemeDerivedManager.Instance.StopAllRenderSound("False");
	}

	/// <summary>
	/// 主题全局暂停所有音频
	/// </summary>
	public void PauseAllAudio()
	{
		ISARThemeDerivedManager.Instance.StopAllRenderSound("True");
	}

	/// <summary>
	/// 开启 并  设置模型上的灯 
	/// </summary>
	public void EnableModelLight(float lightIntensity)
	{
		if (this.modelLight != null) {
			this.modelLight.SetActive (true);		
			// Requires a Light component on modelLight.
			this.modelLight.GetComponent<Light> ().intensity = lightIntensity;
		}
	}

	/// <summary>
	/// 关闭 取消模型上的灯   
	/// </summary>
	public void DisableModelLight()
	{
		if (this.modelLight != null) {
			this.modelLight.SetActive (false);
		}
	}
}
