/*
 * Drives a running AR theme from string commands: paging, sound pause, page-move locks, model
 * animation and material changes, float buttons, watch-image dialogs and full-screen video resume.
 * Model commands locate their target among active objects tagged "3D" whose name equals the widget
 * id, and they act on the first match. A one-finger long press is detected in FixedUpdate. Once
 * the press is recognised, it sets isDraging and stops page moves through SetMovePageFinger until
 * reset runs. BeginTouchFinger must run before any path reaches reset, because it creates the
 * touch components that reset uses. The singleton is cached in a static field, and DestroyStatic
 * clears it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 运行时AR主题Manager
/// </summary>
public class ISARThemeDerivedManager : ISARThemeManager
{
	bool isTouchBegin = false;
	ISARTouchEvent touchEvent;
	ISARTouchScaleModel touchScaleModel;

	ISARWidget watchWidget ; 

	Vector2 mOldTouchtPos;
	Vector3 mOldTouchTwoPos;
	Vector3 startTouchPosition,startObjectPosition;
	Vector3 startTouchWorldPosition;

	public GameObject shadowPlaneObject;
	GameObject mShadowLight;

	/// <summary>
	/// Cached result of FindObjectOfType; DestroyStatic sets it to null so the next Instance access
	/// searches again.
	/// </summary>
	static ISARThemeDerivedManager mISARThemeManager = null;
	
	bool isRotate;
	bool isTransversely;

	/// <summary>
	/// Master page-move switch set by SetMovePageState. While it is false, SetMovePageFinger cannot
	/// turn page moves back on.
	/// </summary>
	bool isCanMovePage = true;
	
	public static ISARThemeDerivedManager Instance
	{
		get
		{
			if(!mISARThemeManager)
			{
				mISARThemeManager = FindObjectOfType(typeof(ISARThemeDerivedManager)) as ISARThemeDerivedManager;
			}
			return mISARThemeManager;
		}
	}
	
	#region AR主题表情的变化处理
	
	#region AR主题运行时的方法
	
	public void EnableModelShadow(bool enabled)
	{
		if (shadowPlaneObject != null) 
		{
			shadowPlaneObject.SetActive (enabled);
		}
	}
	
	/// <summary>
	/// Unity pause callback. It forwards the pause state to every music widget on every page, then
	/// logs the theme rotation.
	/// </summary>
	void OnApplicationPause( bool pause )
	{

		for (int i = 0; i < pagesArray.Count; i ++ ){

			GameObject obj = pagesArray[i];
			
			List<GameObject> widgets = obj.GetComponent< ISARPageManager >().widgetsArray;
			
			for (int j = 0; j < widgets.Count; j++) {

				ISARWidgetManager widget = widgets[j].GetComponent<ISARWidgetManager>();

				if( widget.widget.widgetObject != null )
				{

					if( widget.widget.widgetType == Widget_Type.MUSIC )
					{

						ISARMusicPlayer music = widget.widget.widgetObject.GetComponent<ISARMusicPlayer>();

						if( music != null )
						{
							music.OnApplicationPause( pause );
						}
					}
				}
			}
		}

		if (pause) {
			
			Debug.Log ("theme eulerAngles 0="
			             + gameObject.transform.localRotation.eulerAngles.ToString ("f4"));
			
		} else {
			
			Debug.Log ("theme eulerAngles 1="
			             + gameObject.transform.localRotation.eulerAngles.ToString ("f4"));
			
		}
	}

	
	/// <summary>
	/// pageDir is parsed as an int: 2 or more pages forward, 0 does nothing, and any other value
	/// pages back. For example, "3" on the last of five pages jumps to page 0 only when pagingLoop
	/// is set; otherwise nothing happens.
	/// </summary>
	public void PlayPage(string pageDir)
	{
		if (MyISARUnity.arStatus < ARThemeStatus.STATUS_LOAD_FINISHED)
			return;
		
		int movedir = int.Parse(pageDir);
		
		if (movedir == 0)
		{
			return;
		}
		
		if (pageCount <= 1 )
			return;
		
		if (!isMovePage)
			return;
		
		// Any non-negative moveTime returns early, and so does a current page whose disappear
		// animation has not completed.
		if (moveTime >= 0 )
			return;
		
		if (currentPageGameObject != null) {
			
			bool isCanPlayNextPage = currentPageGameObject.GetComponent< ISARPageManager >().PageDisappearAniCom;

			if( !isCanPlayNextPage ){
				return;
			}
		}

		bool play = false;
		if (movedir >= 2)
			play = true;
		
		if (play)
		{
			if (currentPage < pageCount -1)
			{
				TryToPlayPage(play);
			}
			else if (pagingLoop)
			{
				string pageID = GetPageIDWithPageIndex(0);
				
				JumpToPageWithPageID(pageID , false );
			}
		}
		else
		{
			if (currentPage > 0)
			{
				TryToPlayPage(play);
			}
			else if (pagingLoop)
			{
				string pageID = GetPageIDWithPageIndex(pageCount -1);
				
				JumpToPageWithPageID(pageID, false);
			}
			
		}
	}
	
	public void StopAllRenderSound(string isStop)
	{
		// bool.Parse accepts "true" or "false" in any letter case and throws on anything else.
		bool isStopAllRenderSound = bool.Parse (isStop);

		// Pauses or resumes all Unity audio. The loops then also pause or resume music and video
		// widgets on every page.
		UnityEngine.AudioListener.pause = isStopAllRenderSound;

		// 停止或者播放 3D对象的视频 和 音乐
		for (int i = 0; i < pagesArray.Count; i ++ ){
			
			GameObject obj = pagesArray[i];
			
			List<GameObject> widgets = obj.GetComponent< ISARPageManager >().widgetsArray;
			
			for (int j = 0; j < widgets.Count; j++) {
				
				ISARWidgetDerivedManager widget = widgets[j].GetComponent<ISARWidgetDerivedManager>();
				
				if( widget.widget.widgetObject != null )
				{
					if( widget.widget.widgetType == Widget_Type.MUSIC 
					   || widget.widget.widgetType == Widget_Type.VIDEO )
					{
						widget.PauseSound(isStopAllRenderSound);
					}
				}
			}
		}
		
		// Continuing music objects that are inactive in the hierarchy are handled through
		// oldPlayStatus. A pause records PLAYING before pausing. A resume plays only those
		// recorded as PLAYING, then marks them PAUSED so a second resume does not replay them.
		for (int i = 0; i < continueMusicObjects.Count; i ++) {
			
			ISARMusicPlayer music = continueMusicObjects[i].GetComponent< ISARMusicPlayer >();
			
			if( ! music.gameObject.activeInHierarchy ){
				
				if( isStopAllRenderSound == false ){
					// play
					if( music.oldPlayStatus == MusicPlayStatus.PLAYING ){
						music.Play();

						music.oldPlayStatus = MusicPlayStatus.PAUSED;
					}
					
				}else { // pause sound 
					if( music.playStatus == MusicPlayStatus.PLAYING ){
						music.oldPlayStatus = MusicPlayStatus.PLAYING;
						music.Pause();
					}
				}
			}
		}

	}

	/// <summary>
	/// Audios the player did finish.
	/// </summary>
	/// <param name="url">URL.</param>
	public void AudioPlayerDidFinish(string url)
	{
		// Only the first player whose musicURLString equals url is notified.
		ISARMusicPlayer[] musicPlayers = GameObject.FindObjectsOfType(typeof(ISARMusicPlayer)) as ISARMusicPlayer[];
		if (musicPlayers != null && musicPlayers.Length > 0) {
			for (int i = 0; i < musicPlayers.Length; i++) {
				ISARMusicPlayer musicPlayer = musicPlayers [i];
				if (musicPlayer && musicPlayer.musicURLString.Equals (url)) {

					musicPlayer.PlayerDidPlayFinished ();
					return ;
				}
			}
		}

	}

	public override void DestroyStatic() {

		mISARThemeManager = null;
		
		continueMusicObjects.Clear();

		continueMusicObjects = new List<GameObject>();
	}

	public void SetMovePageState( string isMove ){
		
		// Contains is case-sensitive, so "True" counts as false. Both the master switch and the
		// current move state change together.
		bool canMove = isMove.Contains ("true") ? true : false;
		
		isCanMovePage = canMove;
		IsMovePage = canMove;
	}

	public void SetMovePageFinger( string isMove ){

		// Finger-driven changes apply only while the master switch from SetMovePageState allows
		// page moves.
		if ( isCanMovePage ) {

			bool canMove = isMove.Contains ("true") ? true : false;
			IsMovePage = canMove;
		}

	}

	#region model actions
	/// <summary>
	/// Plays the model action with animation.
	/// </summary>
	/// <param name="actionString">Action string.</param>
	public void PlayModelActionWithAnimation(string actionString)
	{
		if (null == actionString || actionString.Length == 0)
		{
			return;
		}
		
		// Expects an object with "widget_id" and "select_animation", and optionally "looptype";
		// see ProcessModelAnimationAction.
		JsonData actionJD = JsonMapper.ToObject(actionString);
		
		if (actionJD != null)
		{
			ProcessModelAnimationAction(actionJD);
		}

	}

	public void FloatButtonsPress(string floatButtonID)
	{
		if(currentPageGameObject != null)
		{
			ISARPageManager manager = currentPageGameObject.GetComponent<ISARPageManager>();
			// Only the first button on the current page whose buttonID matches is run.
			if (manager != null && manager.floatButtonsList.Count > 0)
			{
				for (int i = 0; i < manager.floatButtonsList.Count; i++) 
				{
					FloatButton button = manager.floatButtonsList[i];
					if(button.buttonID.Equals(floatButtonID))
					{
						FloatButtonAction(button);
						break;
					}
				}
			}
		}
	}

	private void FloatButtonAction(FloatButton floatButton)
	{
		if( floatButton != null)
		{
			switch (floatButton.actionType) 
			{
				case ActionType.TEXTURE_CHANGE:
				{
					IDictionary buttonActionDic = floatButton.buttonActionData.EnsureDictionary();
					if (buttonActionDic.Contains("select_materials"))
					{
						JsonData materialsJsonD = floatButton.buttonActionData["select_materials"];
						if (materialsJsonD != null && materialsJsonD.IsArray && materialsJsonD.Count > 0)
						{
							// actionIndex modulo the list length cycles through the choices on
							// each press. For example, with three materials and actionIndex 4,
							// entry 1 is used, and the index becomes 5.
							JsonData materialJsonD = materialsJsonD[floatButton.actionIndex%materialsJsonD.Count];
							if (materialJsonD != null)
							{
								ProcessModelTextureChangeActionWith(floatButton.trgggerWidgetID, materialJsonD);
								floatButton.actionIndex ++;
							}
						}
					}
				}
					break;
				case ActionType.PLAY_ANIMATION:
				{
					IDictionary buttonActionDic = floatButton.buttonActionData.EnsureDictionary();
					if (buttonActionDic.Contains("select_animations"))
					{
						JsonData animationsJsonD = floatButton.buttonActionData["select_animations"];
						if (animationsJsonD != null && animationsJsonD.IsArray && animationsJsonD.Count > 0)
						{
							int index = (int)animationsJsonD[floatButton.actionIndex%animationsJsonD.Count];
							int loopType = 0;
							// looptype is used only when it is a JSON integer; otherwise the loop
							// type stays 0.
							if (buttonActionDic.Contains("looptype") && floatButton.buttonActionData["looptype"].IsInt)
							{
								loopType = (int)floatButton.buttonActionData["looptype"];
							}
							ProcessModelAnimationActionWith(floatButton.trgggerWidgetID, index, loopType);
							floatButton.actionIndex ++;
							
						}
					}
				}
					break;
				case ActionType.TRIGGER:
				{
					if (floatButton.buttonTriggerArray != null && floatButton.buttonTriggerArray.Count > 0)
					{
						ISARPageManager manager = currentPageGameObject.GetComponent<ISARPageManager>();
						
						for (int i = 0; i < floatButton.buttonTriggerArray.Count ; i++) 
						{
							
							TriggerAction triggerAction = floatButton.buttonTriggerArray[i];
							string triggerWidgetID = triggerAction.triggerWidgetID;
							
							// Each trigger action starts animations on the first widget of the
							// current page with a matching id. A match with no animations is still
							// counted as found.
							for (int j = 0; j < manager.widgetsArray.Count; j++) 
							{
								
								GameObject widgetTrigger = manager.widgetsArray[j];
								
								ISARWidgetManager widgetTriggerManager = widgetTrigger.GetComponent<ISARWidgetManager>();
								if (widgetTriggerManager.widget.widgetID.Equals(triggerWidgetID))
								{
									if (triggerAction.widgetTriggerAnimations != null && triggerAction.widgetTriggerAnimations.Count > 0)
									{
										StartCoroutine(widgetTriggerManager.MakeWidgetTriggerAnaimation(triggerAction.widgetTriggerAnimations));
										
									}
									
									break;
								}
								
							}
						}
						
					}
				}
					break;
			}
		}

	}

	/// <summary>
	/// Plays the model action with texture change.
	/// </summary>
	/// <param name="actionString">Action string.</param>
	public void PlayModelActionWithTextureChange(string actionString)
	{
		if (null == actionString || actionString.Length == 0)
		{
			return;
		}
		
		JsonData actionJD = JsonMapper.ToObject(actionString);
		
		if (actionJD != null)
		{
			ProcessModelTextureChangeAction(actionJD);
		}
	}

	public void ProcessModelTextureChangeAction(JsonData actionData)
	{
		IDictionary actionDic = actionData.EnsureDictionary();
		
		if (actionDic.Contains("widget_id") && actionDic.Contains("select_material")) 
		{
			// "select_material" maps mesh names to material strings. Each pair is applied in turn
			// to the first active "3D" object named widgetID.
			string widgetID = (string)actionData["widget_id"];
			JsonData materialsJsonD = actionData["select_material"];
			
			if(materialsJsonD != null)
			{
				GameObject[] widgets = GameObject.FindGameObjectsWithTag("3D");
				if (widgets != null && widgets.Length > 0) 
				{
					for (int i = 0; i < widgets.Length; i++) 
					{
						GameObject widget = widgets[i];
						
						if (widget!=null && widget.activeInHierarchy && widget.name.Equals(widgetID))
						{
							ISARWidgetDerivedManager watchWidgetManager = widget.GetComponent<ISARWidgetDerivedManager>();
							IDictionary materialsDic = materialsJsonD.EnsureDictionary();
							IDictionaryEnumerator typeEnu = materialsDic.GetEnumerator();
							while (typeEnu.MoveNext())
							{
								DictionaryEntry entry = typeEnu.Entry;
								string meshName = (string)entry.Key;
								string material = entry.Value.ToString();
								
								watchWidgetManager.Change3DModelTexture(meshName,material);
							}
							break;
						}
					}
				}
			}
		}
	}

	public void ProcessModelAnimationAction(JsonData actionData)
	{
		IDictionary actionDic = actionData.EnsureDictionary();
		if (actionDic.Contains("widget_id") && actionDic.Contains("select_animation"))
		{
			string widgetID = (string)actionData["widget_id"];
			// Parsing the ToString form accepts either a JSON number or a numeric string.
			int selectedAnimationIndex = int.Parse(actionData["select_animation"].ToString());
			
			int loopType = 0;
			if (actionDic.Contains ("looptype") && actionData ["looptype"].IsInt) {
				loopType = (int)actionData["looptype"];
				
			}
			GameObject[] widgets = GameObject.FindGameObjectsWithTag("3D");
			if (widgets != null && widgets.Length > 0) 
			{
				for (int i = 0; i < widgets.Length; i++) 
				{
					GameObject widget = widgets[i];
					if (widget!=null && widget.activeInHierarchy && widget.name.Equals(widgetID))
					{
						ISARWidgetDerivedManager modelManager = widget.GetComponent<ISARWidgetDerivedManager>();
						
						// If the matching object has no ISARWidgetDerivedManager, nothing plays,
						// but the search still stops at that object.
						if (modelManager)
						{
							modelManager.Play3DModelAnimation(selectedAnimationIndex, loopType);
						}

						break;
					}
				}
			}
		}
	}

	private void ProcessModelTextureChange(JsonData actionData, ISARWidgetDerivedManager widgetManager)
	{
		//"select_material":{"_Plane":"Materials/plane-rice2","_body":"Materials/body-rice1"}
		IDictionary actionDic = actionData.EnsureDictionary();
		// Each key is a mesh name and each value is the material passed to Change3DModelTexture.
		IDictionaryEnumerator typeEnu = actionDic.GetEnumerator();
		while (typeEnu.MoveNext())
		{
			DictionaryEntry entry = typeEnu.Entry;
			string meshName = (string)entry.Key;
			string material = entry.Value.ToString();
			widgetManager.Change3DModelTexture(meshName, material);
		}
	}

	/// <summary>
	/// Used by float buttons, with the material map already chosen from select_materials.
	/// </summary>
	public void ProcessModelTextureChangeActionWith(string widgetID, JsonData materialsJsonD)
	{
		GameObject[] widgets = GameObject.FindGameObjectsWithTag("3D");
		
		if (widgets != null && widgets.Length > 0) 
		{
			for (int i = 0; i < widgets.Length; i++) 
			{
				GameObject widget = widgets[i];
				if (widget != null && widget.activeInHierarchy && widget.name.Equals(widgetID))
				{
					ISARWidgetDerivedManager modelManager = widget.GetComponent<ISARWidgetDerivedManager>();
					
					if (modelManager != null)
					{
						ProcessModelTextureChange(materialsJsonD, modelManager);
					}
					
					break;
				}
			}
		}
	}

	public void ProcessModelAnimationActionWith(string widgetID, int animationIndex, int loopType) 
	{

		GameObject[] widgets = GameObject.FindGameObjectsWithTag ("3D");
		if (widgets != null && widgets.Length > 0) 
		{

			for (int i = 0; i < widgets.Length; i++) 
			{
				GameObject widget = widgets [i];

				if (widget!=null && widget.activeInHierarchy && widget.name.Equals(widgetID)) 
				{
					ISARWidgetDerivedManager modelManager = widget.GetComponent<ISARWidgetDerivedManager>();

					if (modelManager) 
					{
						modelManager.Play3DModelAnimation (animationIndex, loopType);
					}

					break;
				}
			}
		}
	}


	#endregion

	#endregion
	
	public void BeginTouchFinger ( bool isBegin ){
		
		// The touch components are fetched or added only once. They are then enabled or disabled
		// along with touch handling.
		if( touchEvent == null )
		{
			touchEvent = gameObject.GetComponent<ISARTouchEvent>();
			if( touchEvent == null ){
				touchEvent = gameObject.AddComponent<ISARTouchEvent>();
				touchEvent.type = TouchType.Theme;//object、model、theme、page、widget
			}
		}

		if (touchScaleModel == null) {
			touchScaleModel = gameObject.GetComponent<ISARTouchScaleModel>();
			if( touchScaleModel == null ){
				touchScaleModel = gameObject.AddComponent<ISARTouchScaleModel>();
			}
		}

		isTouchBegin = isBegin;
		touchEvent.enabled = isBegin;
		touchScaleModel.enabled = isBegin;

		// Ending touch calls reset(false), which also restores the theme's scale and rotation.
		if (!isTouchBegin) {
			
			reset (false);
		}
	}
	
	public void ResetPoint()
	{	
		RaycastHit hitInfo = new RaycastHit();
		// Puts the theme 600 units along the ray through the screen centre. The position is
		// tweened there only while tracking.
		Ray ray  = Camera.main.ScreenPointToRay( new Vector2( Screen.width / 2, Screen.height / 2 ) );

		Vector3 newPos = Vector3.zero;
		float raycastLength = 600.0f;
		newPos = ray.GetPoint (Mathf.Abs (raycastLength));

		transform.localScale = new Vector3 (1, 1, 1);
		transform.localEulerAngles = new Vector3(0 , 0 ,0);
		
		GameObject visible = ISARDerivedBehaviour.Instance.gameObject ;
		
		if (MyISARUnity.trackingStatus == TrackingStatus.TRACKING ) {
			#region using_iTween
			iTween.MoveTo(gameObject, iTween.Hash("position", newPos, "easeType", "easeOutQuad" , "time" , 0.5f)); 
			#endregion
		}
	}
	
	// 先复位
	// 再设置初始位置
	public void ResetInitPoint(){

		// Stops any running tween on the theme first so it cannot overwrite the reset transform.
		iTween.Stop (this.gameObject);

		gameObject.transform.localScale = new Vector3 (1, 1, 1);
		gameObject.transform.localEulerAngles = new Vector3 (0, 0, 0);		
		gameObject.transform.localPosition = new Vector3 (0, 0, 0);
	}

	public void ResetThemeFingerData(){

		reset (false);
	}

	/// <summary>
	/// isMouseUp true, on finger lift, keeps the current scale and rotation; false restores both.
	/// Either way, the drag ends and page moves are allowed again through SetMovePageFinger.
	/// </summary>
	private void reset( bool isMouseUp ){

		willTouchFinger = false;

		downTime = 0;
		// end drag page
		touchEvent.IsStartTouch = false;
		Instance.SetMovePageFinger ("true");

		
		if ( !isMouseUp ) {
			
			this.transform.localScale = new Vector3 (1, 1, 1);
			this.transform.localEulerAngles = new Vector3 (0, 0, 0);

		}

		isDraging = false;
	}

	/// <summary>
	/// True from a recognised long press until reset. AddWatchComponentShow queues dialog textures
	/// while it is set.
	/// </summary>
	public bool isDraging = false;


	/// <summary>
	/// Armed when a single touch begins and no touch drag is active; FixedUpdate then times the
	/// press.
	/// </summary>
	bool willTouchFinger = false;
	float downTime = 0;

	bool isTest = false;

	float moveVal = 0;

	private void FixedUpdate () {

		if (!isTouchBegin) {
			return;
		}

		// 修复 单指触控原主题切换之后，拖主题卡一半的问题
		// 当Input.touchCount = 1；而且我们没有监听touch begin时，
		// 来判断，当前的手指 是属 touch begin，否则 重置 单指触控检测
		if (!touchEvent.IsStartTouch && Input.touchCount == 1 ) {

			// Arms long-press detection on a new single touch and clears moveVal.
			if( !willTouchFinger ){

				Touch initTouch = Input.touches [0];
				if (initTouch.phase == TouchPhase.Began ) {

					willTouchFinger = true;
					
					moveVal = 0;

				}
			}
		}

		if (Input.touchCount == 1) {
			Touch touch = Input.touches [0];
			
			// Lifting or cancelling the single finger calls reset(true), which ends any drag but
			// keeps the transform.
			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
				
				reset (true);
			}
		}

		if (willTouchFinger) {

			if (!touchEvent.IsStartTouch && Input.touchCount == 1) {

				bool val = false;
				if (Input.GetTouch (0).phase == TouchPhase.Stationary ||
				    Input.GetTouch (0).phase == TouchPhase.Began) {
				
					val = true;
					mOldTouchtPos = Input.touches [0].position;

				} else if (Input.GetTouch (0).phase == TouchPhase.Moved) {
				
					Vector2 dis = mOldTouchtPos - Input.touches [0].position;
					mOldTouchtPos = Input.touches [0].position;

					// Largest axis movement since the previous step. Less than 10 pixels still
					// counts as holding; more disarms detection until the next touch begins.
					float moveVal = Mathf.Max (Mathf.Abs (dis.x), Mathf.Abs (dis.y));

					if( moveVal < 10 ){
						val = true;
					}else {
						val = false;

						willTouchFinger = false;
					}

				}


				if( val ){
					// Accumulates Time.deltaTime while the finger holds still.
					downTime += Time.deltaTime;
				}else {
					downTime = 0 ;
				}

				// After 0.6 s of holding, the theme enters drag mode, touchEvent starts its touch
				// handling, and page moves are blocked. Detection is disarmed so this runs once
				// per press.
				if (downTime >= 0.6f) {

					isDraging = true;
					touchEvent.IsStartTouch = true;	
					Instance.SetMovePageFinger ("false");

					willTouchFinger = false;
				}

			} else {
				// A second finger, or a touch already owned by touchEvent, restarts the timer.
				downTime = 0;
			}
		}

	}
	
	public void ShowWatchComponent( ISARWidget widget )
	{
		watchWidget = widget;
		UnityToPlatform.ISARGetWatchComponentDataHandler();

		float val = 1;

		// Scales the dialog layout to screen height: 1920 pixels gives 1, and 1080 gives 0.5625.
		val = Screen.height / 1920f;

		currentPageGameObject.GetComponent< ISARPageDerivedManager >().AddWatchComponent( val , widget );
	}

	private IEnumerator DelayLoadShowWatchComponent( ISARWidget widget ){

		// Same as ShowWatchComponent, but runs after a 0.5 s delay.
		yield return new WaitForSeconds(0.5f);

		watchWidget = widget;
		UnityToPlatform.ISARGetWatchComponentDataHandler();
		
		float val = 1;

		val = Screen.height / 1920f;

		currentPageGameObject.GetComponent< ISARPageDerivedManager >().AddWatchComponent( val , widget );

	}

	public void ShowWatchImage( string data ){

		if( currentPageGameObject == null )
			return;

		
		int width = 0 ;
		int height = 0 ;
		byte[] icon = null;
		
		// Expects JSON with optional "width", "height" and base64 "icon". Missing fields leave 0
		// or null before the texture is built.
		JsonData dataJD = JsonMapper.ToObject (data);
		
		IDictionary actionDic = dataJD.EnsureDictionary ();
		
		if (actionDic.Contains ("width")) {
			width = int.Parse (dataJD["width"].ToString ());
		}
		
		if (actionDic.Contains ("height")) {
			height = int.Parse (dataJD ["height"].ToString ());
		}
		
		if (actionDic.Contains ("icon")) {

			icon = System.Convert.FromBase64String( dataJD ["icon"].ToString () );
		}

		Texture2D textrue = UnityToPlatform.textureWithPtrA ( icon , width , height , false );

		// AddWatchComponentShow returns without effect when the texture is null.
		currentPageGameObject.GetComponent< ISARPageDerivedManager >().AddWatchComponentShow( textrue );
	}
	
	public void ReloadPageData()
	{
		// Clears the download-error flag before reloading the current page's widgets.
		MyISARUnity.downloadResourcesError = false;
		
		if (pagesArray.Count > 0)
		{
			GameObject currentPageObject = pagesArray[currentPage];
			ISARPageManager pageManager = currentPageObject.GetComponent<ISARPageManager>();
			if (pageManager)
			{
				StartCoroutine (pageManager.LoadPageWidgets());
			}
		}
	}
	
	
	#region fullScreenAction processing
	public void EndRecorderAndPlayFullScreenVideo(string play)
	{
		bool isPlay = false;
		try
		{
			// Any string other than "true" or "false" in some letter case is treated as false.
			isPlay = bool.Parse(play);
		}
		catch(System.FormatException)
		{
			
		}
		
		if (isPlay && MyISARUnity.waitFullScreenVideo)
		{
			ISARVideoPlayer watiFVView = MyISARUnity.waitFullScreenVideo;
			MoviePlayHelper.MediaPlayState currentState = watiFVView.CurrentState;
			// Resumes at the current position only when the waiting video is neither in error nor
			// not ready.
			if(currentState != MoviePlayHelper.MediaPlayState.ERROR && currentState != MoviePlayHelper.MediaPlayState.NOT_READY)
			{
				watiFVView.MyVideoPlayer.PlayVideo(true, watiFVView.MyVideoPlayer.GetCurrentPlayPosition());
			}
			
		}
	}
	#endregion
	private Vector3 getWorldPos ( Vector2 vec2 )
	{
		Ray ray = Camera.main.ScreenPointToRay( vec2 );
		
		// Intersects the screen ray with the plane y = 0. For example, a ray origin at y = 10 with
		// direction y = -0.5 gives a distance of 20.
		float distance = -ray.origin.y / ray.direction.y;

		return ray.GetPoint(distance);
	}

	#endregion
    
}
