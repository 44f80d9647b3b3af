/*
 * Loads one page of an AR scene from a JSON object, instantiates one widget per entry of its
 * "widgets" array from a prototype object, and drives the page's appear and disappear animations.
 * LoadPageFromJsonData reads the page settings, the page-level exit animations and the floating
 * buttons. It then either downloads an asset bundle and continues into LoadPageWidgets, or starts
 * LoadPageWidgets at once. PlayPage resets the shared MyISARUnity.globalTimeLine and shows the
 * widgets, and FixedUpdate advances that timeline while isPlaying. DisappearPage starts the page
 * and widget exit animations; whichever of AnimationOnComplete or
 * WidgetDisappearAnimationCompleted finishes last resets and deactivates the page.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using LitJson;

public abstract class ISARPageManager : MonoBehaviour {
	/// <summary>
	/// Set from the length of the "widgets" array. LoadPageWidgets uses it as the loop bound and as
	/// the divisor for load progress.
	/// </summary>
	[HideInInspector]
	public int widgetCount;	
	/// <summary>
	/// Index 0 marks the first page, which also loads the theme image and always reports load
	/// progress.
	/// </summary>
	[HideInInspector]
	public int pageIndex;
	/// <summary>
	/// LoadPageWidgets fills this in order and starts at its current Count, so a second run
	/// continues after the widgets already created.
	/// </summary>
	[HideInInspector]		// 页面包含widget数组
	public List<GameObject> widgetsArray;	
	public string pageID;	// 页面ID
	/// <summary>
	/// Set only from an integer auto_paging value: 1 gives true, any other integer gives false, and
	/// a non-integer leaves the value unchanged.
	/// </summary>
	public bool autoPaging;		// 是否自动翻页标志，1：自动翻页；0：手动点击翻页	
	
	public GameObject widgetRObject;	// widget资源对象，实例化新的widget之前的原型
	/// <summary>
	/// Keeps 1.0 when paging_time is absent or is not a double, integer or string.
	/// </summary>
	public float pagingTime = 1.0f;		// 自动翻页时间，在JSON配置中设置
	
	private AssetBundle	pageAssetBundle;		// 从外部下载的AssetBundle, 每一页一个
	
	private JsonData pageData;					// 页面属性JSON数据
	private WWW assetBundleRequest;  // 每一页下载一次pageAssetBundle
	private float timeLine;
	/// <summary>
	/// Gates FixedUpdate's timeline advance; PausePage clears it without resetting the timeline.
	/// </summary>
	public bool isPlaying;
	
	/// <summary>
	/// One FloatButton per fixed_buttons entry read at load time.
	/// </summary>
	[HideInInspector]
	public List<FloatButton> floatButtonsList = new List<FloatButton>();
	public bool isAppearAnimationPlaying;		// page相关动画播放状态		
	
	public List<WidgetGroupAnimation> pageDisappearAnimations = new List<WidgetGroupAnimation>();		// 本页从当前场景消失所有的动画,不受isTriggerWidget控制
	/// <summary>
	/// Starting true means a page with no configured exit animation counts as finished.
	/// MakePageDisappearAnaimation clears it only when it is given at least one group.
	/// </summary>
	private bool pageDisappearAnimationComplate = true;		// 判断page本身的退出动画是否完成,独立于widget之外,否则widgetDisappearAnimationComplate和pageDisappearAnimationComplate会循环调用
	
	// 该标志是为了判断wget的退出动画是否完成,widget退出动画结束---page调用DisappearAnimationCompleted()
	private bool widgetDisappearAnimationComplate;
	
	/// <summary>
	/// Guards DisappearPage against re-entry. AppearPage, AnimationOnComplete and
	/// WidgetDisappearAnimationCompleted clear it.
	/// </summary>
	private bool pageIsDisappearing;	// 页面在执行DisappearPage()的时候设为true,执行DestoryPage()的时候设为false
	
	public bool allWidgetLoaded;	// 所有的Widget都加载完成，通知ThemeDerivedManager隐藏LoadingPage标志
	public bool downloadBeInterrupt;		// 检测下载是否中断, 在page加载过程中和LoadAssetBundleManager.Instance.cancelDownload()操作中被修改
	
	/// <summary>
	/// Invoked at the end of LoadPageWidgets, and only when no download error was flagged.
	/// </summary>
	public delegate void PageLoadCompleted(ISARPageManager	pageManager);
	
	/// <summary>
	/// Invoked once both the page and widget exit animations are done, before the transform reset
	/// and deactivation.
	/// </summary>
	public delegate void PageDisappearAnimationComplated(ISARPageManager	pageManager);
	
	public PageLoadCompleted pageLoadCompletedHander;
	
	public PageDisappearAnimationComplated pageDisappearAnimationComplatedHandle;

	void Start () {
		
	}
	
	void Update () {
		
	}
	
	/// <summary>
	/// The timeline runs only while it is non-negative. StopPage sets it to -1, which freezes it
	/// until PlayPage sets it back to 0. Inside FixedUpdate, Time.deltaTime gives the fixed step,
	/// so the timeline grows by one physics step per tick.
	/// </summary>
	void FixedUpdate(){
		if(MyISARUnity.globalTimeLine >= 0 && isPlaying){
			MyISARUnity.globalTimeLine += Time.deltaTime;
		}
	}
	
	void LateUpdate(){
		
	}
	
	/// <summary>
	/// The numeric order matters: LoadPageFromJsonData compares these values with &lt; and only
	/// ever raises moveType.
	/// </summary>
	public enum MoveType {
		MOVE_DISTANCE = 0,	//普通的移动特效
		MOVE_SCALE = 1,		//类似放大变小的特效
		MOVE_ROTATE_SCALE = 2	//类似旋转放大变小的特效
		
	}
	public MoveType moveType = MoveType.MOVE_DISTANCE;	//默认使用普通的移动特效
	
	/*
     * 执行当前页面动画
     */
	public void PlayPage(){
		
		// If AppearPage finds no widgets, it calls StopPage. That sets the timeline back to -1 and
		// isPlaying to false, so an empty page never advances the timeline.
		MyISARUnity.globalTimeLine = 0f;
		isPlaying = true;
		
		isAppearAnimationPlaying = true;
		AppearPage();
		
		// pageData is set only by LoadPageFromJsonData, so PlayPage must follow a load with
		// non-null data.
		IDictionary pageDict = pageData.EnsureDictionary();
		if(pageDict.Contains("fixed_buttons")){
			//获取悬停按钮
			JsonData buttons = (JsonData)pageDict["fixed_buttons"];
			// The raw fixed_buttons JSON goes to the platform side on every play, separately from
			// the floatButtonsList parsed at load.
			UnityToPlatform.ActiveISARUIButtonsAppear(buttons.ToJson());
		}
	}
	
	/*
     * 停止当前页面动画
     */
	public void StopPage(){
		MyISARUnity.globalTimeLine = -1;
		isPlaying = false;
		
		isAppearAnimationPlaying = false;
	}
	
	/*
     * 暂停当前页面动画
     */
	public void PausePage(){
		isPlaying = false;
	}
	
	public void MakePageDisappearAnaimation(List<WidgetGroupAnimation> widgetGroupAnimation){
		
		// Each group is delayed by its own start time and animates the page's own GameObject. The
		// page's half is then marked unfinished until AnimationOnComplete runs.
		for(int i = 0; i < widgetGroupAnimation.Count; i++){
			WidgetGroupAnimation groupAnimation = widgetGroupAnimation[i];
			groupAnimation.delayTime = groupAnimation.startTime;
			ISARAnimation.MakeAnimation(gameObject, groupAnimation);	
			
			pageDisappearAnimationComplate = false;
		}
	}
	
	/*满足以下条件时触发AnimationOnComplete()
	 * 1、page中所有的widget退出动画时
	 * 2、page配置的退出动画(pageDisappearAnimations不为空)
	 * 3、点击的时候，不播放页面退出动画
	 */
	public void AnimationOnComplete(){
		// Always records that the page's own exit is done. The page is hidden here only if the
		// widget exits finished first; otherwise WidgetDisappearAnimationCompleted hides it later.
		pageDisappearAnimationComplate = true;
		
		//当page中所有的widget退出动画完成并且已经退出AR，显示UI界面的时候再调用AnimationOnComplete()
		if(widgetDisappearAnimationComplate){
			pageIsDisappearing = false;
			if(pageDisappearAnimationComplatedHandle != null){
				pageDisappearAnimationComplatedHandle(this);
			}
			// Any running tween is stopped before the transform is reset, so it cannot write over
			// the identity values the next showing starts from.
			iTween.Stop(gameObject);
			transform.localPosition = Vector3.zero;
			transform.localScale = Vector3.one;
			transform.localRotation = Quaternion.Euler(Vector3.zero);
			
			gameObject.SetActive(false);
		}
	}

	public void LoadPageFromJsonData(JsonData pageJsonData){
		
		// A null argument leaves every field from any earlier load unchanged.
		if(pageJsonData == null ){ return; }
		
		UtilDebug.Log("LoadPageFromJsonData::" + pageJsonData.ToJson());
		
		pageData = pageJsonData;
		IDictionary pageDict = pageData.EnsureDictionary();
		JsonData widgets = pageData["widgets"];
		widgetCount = widgets.Count;
		widgetsArray = new List<GameObject>();
		
		if(pageDict.Contains("page_id")){
			pageID = (string)pageData["page_id"];
		}
		
		// Example: auto_paging 1 gives true, 0 or 2 gives false, and the string "1" changes
		// nothing.
		if(pageDict.Contains("auto_paging") && pageData["auto_paging"].IsInt){
			autoPaging = (int)pageData["auto_paging"] == 1;
		}
		
		// Example: the double 2.5 gives 2.5f, the integer 3 gives 3f, and the string "2.5" is
		// parsed with the invariant culture. The dot is then the decimal separator on any device
		// locale, and an unparseable string throws FormatException.
		if(pageDict.Contains("paging_time")){
			//若pageData["paging_time"]的值带小数点如2.5时，pageData["paging_time"].IsInt仍然为true
			if(pageData["paging_time"].IsDouble){
				pagingTime = (float)(double)pageData["paging_time"];
			}else if(pageData["paging_time"].IsInt){
				pagingTime = (int)pageData["paging_time"];
			}else if(pageData["paging_time"].IsString){
				string paging_time = (string)pageData["paging_time"];
				pagingTime = float.Parse(paging_time, CultureInfo.InvariantCulture);//转换为float,如果要求长度很高用decimal
			}
		}
		
		// page的退出动画
		if(pageDict.Contains("disappears")){
			JsonData pageDisappears = pageData["disappears"];
			if(pageDisappears.IsArray){
				// Each entry becomes a WidgetGroupAnimation appended to pageDisappearAnimations,
				// which DisappearPage plays on the page itself.
				for(int i = 0; i < pageDisappears.Count; i++){
					JsonData disppearData = pageDisappears[i];
					WidgetGroupAnimation groupAnimation = new WidgetGroupAnimation();
					groupAnimation.LoadGroupAnimation(disppearData);
					pageDisappearAnimations.Add(groupAnimation);
					
					// moveType only rises. Example: a SCALE step lifts MOVE_DISTANCE to
					// MOVE_SCALE, and a ROTATE step lifts it to MOVE_ROTATE_SCALE. A SCALE step
					// after a ROTATE step leaves MOVE_ROTATE_SCALE in place.
					for(int j = 0;j < groupAnimation.widgetAnimationGroup.Count; j++){
						WidgetBaseAnimation widgetBaseAnimation = groupAnimation.widgetAnimationGroup[j];
						if(widgetBaseAnimation.animationType == AnimationType.SCALE){
							if(moveType < MoveType.MOVE_SCALE){
								moveType = MoveType.MOVE_SCALE;
							}
						}else if(widgetBaseAnimation.animationType == AnimationType.ROTATE){
							if(moveType < MoveType.MOVE_ROTATE_SCALE){
								moveType = MoveType.MOVE_ROTATE_SCALE;
							}
						}
					}
				}
			}
		}
		
		if(pageDict.Contains("fixed_buttons")){
			//获取悬停按钮
			JsonData buttons = (JsonData)pageDict["fixed_buttons"];
			if(buttons != null && buttons.IsArray){
				for(int i = 0; i < buttons.Count; i++){
					JsonData json = buttons[i];
					FloatButton floatButton = new FloatButton();
					floatButton.LoadButtonData(json);
					floatButtonsList.Add(floatButton);
				}
			}
		}
		
		// 下载AssetBundle
		if(pageDict.Contains(MyISARUnity.assetBundleURLKey)){
			string assetBundleURL = (string)pageData[MyISARUnity.assetBundleURLKey];
			StartCoroutine(DownloadAssetBundleWithURLString(assetBundleURL)); 
		}else{	
			// pageIndex = 0的时候,加载Theme的label,第一次加载Theme
			if(pageIndex == 0 && ISARThemeDerivedManager.Instance){
				ISARThemeDerivedManager.Instance.LoadThemeImageWithAssetBundle(null);
			}
			StartCoroutine(LoadPageWidgets());
		}
		
	}
	
	private IEnumerator DownloadAssetBundleWithURLString(string assetBundleURL){
		// Unity中WWW类提供了内置的下载和缓存Asset Bundles资源的机制，
		// 函数原型：public static WWW LoadFromCacheOrDownload(url:String, version:int, size:int, crc:uint) : WWW 
		// version：每一个Asset Bundle都有一个指定的版本号，这个版本号每次在当前文件被下载或者被更新的时候必须增加。如果没有版本号，新的文件将被生成一个新的文件路径，定义在WWW类的参数中。在Caching类决定一个文件是应该下载或者从本地缓存中获取的时候，这个版本号将与文件路径名称比较。	
		// size：这个可选参数仅用于Web Player中防止存储空间超出时的“容量检查”。“容量检查”可以让你指定用于存储压缩文件的缓存大小。LoadFromCacheOrDownload方法仅会下载LoadFromCacheOrDownload方法仅会下载比当前缓存中可用空间小的文件。
		// crc：内容校验。如果这个值不为0，使用WWW类下载后的Asset Bundle内容会与此校验值比较，如果不同，将会产生一个错误信息。
		
		assetBundleRequest = WWW.LoadFromCacheOrDownload (assetBundleURL, 1); // version = 1
		yield return assetBundleRequest;
		// On an error or a null bundle, pageAssetBundle keeps its earlier value, which may be
		// null, and widget loading still starts below.
		if (string.IsNullOrEmpty(assetBundleRequest.error) && assetBundleRequest.assetBundle != null){
			// 如果以前页面已经下载了AssetBundle，先unload
			if(pageAssetBundle != null){
				// pageAssetBundle.Unload()的作用：当现存的Assets通过 LoadAsset 都unloaded了时, Asset Bundle 对象将被销毁。
				// 但是，被实例化的对象还是是存活的，这种情况下Asset Bundle仍然留在内存中用于理清依赖关系。
				// 如果传了一个参数true (Unload(true))意味着Asset Bundle对象自己销毁的同时Assets被加载也就立即释放，被实例化的对象会变成一个纹理缺失的资源。
				
				pageAssetBundle.Unload(false);  
				pageAssetBundle = null;
			}			
			
			// 即便取消下载了，但是AssetBundle依然运行在后台
			
			pageAssetBundle = assetBundleRequest.assetBundle;
		}
		
		// pageIndex = 0的时候,加载Theme的label
		if(pageIndex == 0 && ISARThemeDerivedManager.Instance){
			ISARThemeDerivedManager.Instance.LoadThemeImageWithAssetBundle(pageAssetBundle);
		}
		StartCoroutine(LoadPageWidgets());
		// The request is disposed after widget loading has started; the bundle itself stays
		// referenced in pageAssetBundle.
		assetBundleRequest.Dispose();
		assetBundleRequest = null;
	}
	
	/// <summary>
	/// For each missing widget, this clones widgetRObject, parents it under the page and waits for
	/// its ISARWidgetManager to load the matching JSON entry. It then checks the global
	/// download-error flag before keeping the widget.
	/// </summary>
	public IEnumerator LoadPageWidgets(){		
		JsonData widgetsData = pageData["widgets"];		
		
		if(!widgetsData.IsArray){
			yield break;
		}

		allWidgetLoaded = false;

		// Model lighting is set to 0.4 before any widget is created.
		ISARDerivedManager.Instance.EnableModelLight(0.4f);
		//加载一页中所有的widget
		if(widgetCount > 0){
			int i = widgetsArray.Count;
			while(i < widgetCount){
				
				GameObject	widgetObject = (GameObject)Instantiate(widgetRObject); // 需要判断widgetsArray中是否实例化了所有的widget，防止loading过程中按返回的时候，改变状态
				
				// Yielding a plain object waits one frame before the clone is configured.
				yield return widgetObject;
				widgetObject.transform.parent = transform;
				ISARWidgetManager widgetManager = widgetObject.GetComponent<ISARWidgetManager>();
				if(widgetManager){
					JsonData widgetData = widgetsData[i];
					yield return StartCoroutine(widgetManager.LoadWidget(widgetData, pageAssetBundle));
				}
				
				// On a download error, the widget just made is destroyed and not kept, and the
				// loop stops. Widgets created earlier stay in widgetsArray.
				if(MyISARUnity.downloadResourcesError){
					Destroy(widgetObject);
					widgetObject = null;
					downloadBeInterrupt = true;		
					break;	
				}
				widgetsArray.Add(widgetObject);
				//fix for SAR-1030
				if(pageIndex == 0){
					// Example: with widgetCount 4, finishing index 1 reports 2/4 = 0.5. Progress
					// is reported for the first page, or for the page whose ID matches
					// WillShowPageId.
					float temp = (float)(i+1)*1.0f;//强制转换为浮点型,若不进行此操作则计算结果不准确,floatTemp永远为0
					float floatTemp = temp/(widgetCount*1.0f);  
					UpdatePageLoadProgress(floatTemp);
				}else{
					if(this.pageID == ISARThemeDerivedManager.Instance.WillShowPageId){
						float temp = (float)(i+1)*1.0f;//强制转换为浮点型,若不进行此操作则计算结果不准确,floatTemp永远为0
						float floatTemp = temp/(widgetCount*1.0f);  
						UpdatePageLoadProgress(floatTemp);
					}
				}
				
				i++;
			}
		}else{
			// An empty page reports full progress only when it is the first page.
			if(pageIndex == 0){
				UpdatePageLoadProgress(1);
			}
		}
		
		if(!MyISARUnity.downloadResourcesError){
			// 所有的 widget 都加载完成之后才 unlaod AssetBundle
			// Bug修复：当实例化View的时候，有延迟，导致前面的物体正常显示，这句话让工作过早完成，没有等完全放入场景，就被释放了
			if(pageAssetBundle != null){
				// Runs only after every widget has loaded from the bundle. Unload(false) keeps the
				// assets already loaded from it.
				pageAssetBundle.Unload(false);
			}
			
			if(pageLoadCompletedHander != null){
				pageLoadCompletedHander(this);
			}
			
			allWidgetLoaded = true;
		}else{
			// On the error path, allWidgetLoaded stays false and the load handler is not called;
			// the global flag is reset here for the next load.
			MyISARUnity.downloadResourcesError = false;	//只有此处变为false,只要用户可操作,没有下载中断,快速切换页面时、转场页就无法通过MyISARUnity.downloadResourcesError是否等于true来判断(不会显示"资源下载失败")
		}
		
	}
	
	/// <summary>
	/// Same steps as one iteration of LoadPageWidgets, but it clones the "ARWidget" prefab from
	/// Resources instead of widgetRObject and does no error or progress handling.
	/// </summary>
	private IEnumerator initWidgetObject(JsonData widgetData){
		GameObject widgetObject = (GameObject)Instantiate(Resources.Load("ARWidget")); 
		yield return widgetObject;
		
		widgetObject.transform.parent = transform;
		ISARWidgetManager widgetManager = widgetObject.GetComponent<ISARWidgetManager>();
		if(widgetManager){			
			yield return StartCoroutine(widgetManager.LoadWidget(widgetData, pageAssetBundle));
		}
		widgetsArray.Add(widgetObject);
	}
	
	// 销毁page中实例化的对象,退回到ThemeConfigJSON页面或退回到上一页时用
	public void DestoryPage(){
		StopCoroutine (SetAnimationDisable());		// 取消外面定义的协程，防止上一页的协程影响下一页动画
		// Widgets are destroyed and the page stopped only when at least one widget exists;
		// downloadBeInterrupt is cleared on the same condition.
		if(widgetsArray != null && widgetsArray.Count > 0){
			downloadBeInterrupt = false;
			
			StopPage();
			
			for(int i = 0; i < widgetsArray.Count;i++){					
				GameObject widget = widgetsArray[i];
				if(widget != null){
					Destroy(widget);
					widget = null;
				}
			}
		}
	}
	
	// 加载JSON之后,实例化所有widget,但是未Active.AppearPage()执行加载好的widget,边出边显示
	public void AppearPage(){
		// 清除状态,此标志是判断转场的时候AR相机显示出来为true,修改之前一直是黑色
		pageIsDisappearing = false;
		 
		MyISARUnity.isShowShadow = false;		// AR设备支持Shadow下，打开了sade平面
		
		// Widgets created during loading are activated, then each starts its appear animation.
		if(widgetsArray != null && widgetsArray.Count > 0){
			for(int i = 0; i < widgetsArray.Count;i++){				
				GameObject widget = widgetsArray[i];
				
				if(widget != null){
					if(!widget.activeInHierarchy){
						widget.SetActive(true);
					}
					
					ISARWidgetManager widgetManager = widget.GetComponent<ISARWidgetManager>();
					if(widgetManager){
						widgetManager.PlayAppearAnimation();
					}
				}
			}
			
		}else{
			
			//页面中没有widget,直接执行WidgetAppearAnimationComplete()  
			WidgetAppearAnimationComplete();
			// With no widgets, the appear-complete check passes at once, and this stop undoes the
			// timeline start made in PlayPage.
			StopPage();		// 如果没有动画会直接播放下一页
		}	
	}
	
	// 10s后仍然没有调用CompleteAppear()就认为动画已经播放完毕  
	private IEnumerator SetAnimationDisable(){
		// Ten seconds after starting, this clears isAppearAnimationPlaying whether or not the
		// appear animations reported completion.
		yield return new WaitForSeconds (10.0f);	// 此代码的问题是,当切换页面立马想要点击时就点击不了
		isAppearAnimationPlaying = false;
	}
	
	
	// isTouch参数判断当进入AR后再按返回键使page退出时不播放page退出动画,动画直接播SAR原有的退出动画(ISARThemeDerivedManager中的DisappearAnimationsManager())
	public void DisappearPage(bool isTouch){
		if(pageIsDisappearing){	//退出时点击屏幕时返回true
			return;
		}
		// The page's own exit runs only when it is configured and isTouch is false; otherwise the
		// page half is marked done at once.
		if(pageDisappearAnimations.Count > 0 && !isTouch){
			MakePageDisappearAnaimation(pageDisappearAnimations);
		}else{
			pageDisappearAnimationComplate = true;
		}
		
		if(widgetsArray != null && widgetsArray.Count > 0){
			
			// Every widget is marked as exiting in a separate pass before any exit starts. If an
			// early widget's completion reaches WidgetDisappearAnimationCompleted during the
			// second loop, it still sees later widgets as busy and does not finish the page early.
			widgetDisappearAnimationComplate = false;
			pageIsDisappearing = true;
			StopPage();
			
			for(int i = 0; i < widgetsArray.Count;i++){				
				GameObject widget = widgetsArray[i];
				
				if(widget != null){
					ISARWidgetManager widgetManager = widget.GetComponent<ISARWidgetManager>();
					if(widgetManager){
						widgetManager.isDisappearAnimationsPlaying = true;
					}
				}
			}
			
			for(int i = 0; i < widgetsArray.Count;i++){				
				GameObject widget = widgetsArray[i];
				
				if(widget != null){
					ISARWidgetManager widgetManager = widget.GetComponent<ISARWidgetManager>();
					if(widgetManager){
						widgetManager.PlayDisappearAnimations();
					}
				}
			}
			
		}else{
			// With no widgets, the widget half completes immediately and may hide the page at
			// once.
			WidgetDisappearAnimationCompleted();	//page中没有widget,直接执行CompleteDisappear()
		}
	}
	
	/// <summary>
	/// Trigger widgets are ignored. A single non-trigger widget still playing its appear animation
	/// keeps isAppearAnimationPlaying true.
	/// </summary>
	public void WidgetAppearAnimationComplete(){
		bool appearAnimationComplete = true;
		
		for(int i = 0; i < widgetsArray.Count; i++){
			GameObject groupWidget = widgetsArray[i];
			if(groupWidget != null){
				ISARWidgetManager widgetManager = groupWidget.GetComponent<ISARWidgetManager>();
				if(widgetManager && !widgetManager.widget.isTriggerWidget && widgetManager.isAppearAnimationsPlaying){	//不是trigger的,慢慢显示(和isAppearAnimationsPlaying配合)
					appearAnimationComplete = false;
					break;
				}
			}
		}
		
		if(appearAnimationComplete){	//isTriggerWidget = true时,每一页都会调用这个函数,每一页的widget全部退出动画结束(if(!widgetManager.isDisappearAnimationsPlaying)及退出时的排除条件)时再调用=true
			isAppearAnimationPlaying = false;
		}
	}
	
	// page tigger 执行，从当前场景退出时，由widgets退出动画结束时调用
	public void WidgetDisappearAnimationCompleted(){
		bool disappearAnimationComplete = true;
		
		for(int i = 0; i < widgetsArray.Count; i++){
			GameObject groupWidget = widgetsArray[i];
			if(groupWidget != null){
				ISARWidgetManager widgetManager = groupWidget.GetComponent<ISARWidgetManager>();
				// Only initialized widgets that are still exiting block completion.
				if(widgetManager && widgetManager.widget.isInitialized && widgetManager.isDisappearAnimationsPlaying){//有Initialized的去排除,保证是自己的widget							
					disappearAnimationComplete = false;
					break;
				}				
			}
		}
		
		//触发调用DestoryPage()(删除page,刷新目标跳转页),此时pageManager还保存在当前widget中的一级目录button  widgetManager.widget.buttons.button_link.target_page_id
		//界面上既有前一页面的button,也有正在跳转到的页面的button至此标志解决
		if(disappearAnimationComplete){
			// Tells the theme manager the page has stopped playing, even when the page's own exit
			// animation is still running.
			ISARThemeDerivedManager.Instance.isPlayingPage = false;
			widgetDisappearAnimationComplate = true;
			pageIsDisappearing = false;
			
			// pageDisappearAnimationComplate = false; 为false("当一个page配置了退出动画，但第二页没有配置退出动画的时候，就一直是false，直接退出AR了，就会出问题")
			// 未配置page退出动画,不会一直调用，因为pageDisappearAnimationComplate = true;
			if(pageDisappearAnimationComplate){
				if(pageDisappearAnimationComplatedHandle != null){
					pageDisappearAnimationComplatedHandle(this);
				}
				
				iTween.Stop(gameObject);
				transform.localPosition = Vector3.zero;
				transform.localScale = Vector3.one;
				transform.localRotation = Quaternion.Euler(Vector3.zero);
				
				gameObject.SetActive(false);
			}
			
			// Runs whenever the widget exits are all done, even when hiding waits for the page's
			// own exit.
			clearWatchComponent();
		}
	}	
	
	public bool PageDisappearAniCom {
		get {
			return pageDisappearAnimationComplate;
		}
	}
	/// <summary>
	/// Subclass hook; called when the widget exits finish and on destroy.
	/// </summary>
	protected virtual void clearWatchComponent () {
	}
	/// <summary>
	/// Subclass hook; progress lies in (0, 1] as computed in LoadPageWidgets.
	/// </summary>
	public virtual void UpdatePageLoadProgress(float progress){
		
	}
	
	void OnDestroy(){
		// Returns the transition style to plain movement and stops the page before the lists and
		// handlers are released.
		moveType = MoveType.MOVE_DISTANCE;
		
		clearWatchComponent();
		
		StopPage();
		
		//widgetsArray.Clear() 方法可以释放List中的所有对象，但这些对象变成了没用的引用，因为所有对象都被设为了null。
		//widgetsArray = null: 方法可以释放List中的所有对象，并且List完全被销毁
		widgetsArray.Clear();
		widgetsArray = null;
		
		floatButtonsList.Clear();
		floatButtonsList = null;
		
		pageLoadCompletedHander = null;
		pageDisappearAnimationComplatedHandle = null;	
		
		downloadBeInterrupt = false;
	}

}
