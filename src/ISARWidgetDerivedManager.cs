/*
 * Extends the widget manager with reactions for each widget type: model setup after loading, touch
 * handling, auto-play, and pausing of sound and video. When a model widget loads, its materials
 * are switched from Standard to Diffuse. Depending on the model's asset bundle name,
 * material-swapping and animation components are then attached using one shared image data
 * handler. Touches and auto-play dispatch first on widget type and then on action type. Many
 * actions are sent to the platform as JSON after a half-second coroutine delay. Texture and
 * animation actions cycle through their selected entries using the widget's triggerActionIndex.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class ISARWidgetDerivedManager : ISARWidgetManager{

	/// <summary>
	/// Shared by all model widgets handled here. It is created by the first model whose bundle name
	/// matches and kept until DestroyWidgetData.
	/// </summary>
	public ISARImgDataHandler imgDataHandler;	// 模型图片，动画存储

	public override void WidgetLoadedCompleted(ISARWidget mWidget){

		// Only model widgets with an instantiated object get material and animation setup; other
		// widget types are ignored.
		if (mWidget != null && mWidget.widgetType == Widget_Type.MODEL && mWidget.widgetObject != null) {
			LoadModelAnimationAndTexture (mWidget);
		}
	}
	
	public override void WidgetReloadCompleted(ISARWidget mWidget){
		WidgetLoadedCompleted (mWidget);
	}
	
	public override void DestroyWidgetData(){
		if (imgDataHandler != null) {
			imgDataHandler.DestoryAllData();
			// Clearing the reference lets the next model widget build a fresh handler from its own
			// bundle.
			imgDataHandler = null;
		}
	}

	private void LoadModelAnimationAndTexture(ISARWidget mWidget){
		// Shader replacement runs first, before any component that changes materials is attached.
		ChangeMatrial (mWidget.widgetObject.transform);

		string lookNearImageAssetBundle = "ImgData";
		bool isLoadAnimationOk = false;
		if (mWidget.modelAssetBundle != null) {
			if(mWidget.modelAssetBundle.Contains(lookNearImageAssetBundle) || mWidget.modelAssetBundle.Contains("AniData")){
				// The handler is built from the first matching widget's bundle only. Later widgets
				// reuse it even when their bundle name differs.
				if(imgDataHandler == null){
					imgDataHandler = new ISARImgDataHandler();
					imgDataHandler.LoadBundleHandler(mWidget.modelAssetBundle);
				}

				// Without a target image name, the material changer goes on the root object;
				// otherwise it goes on the named child, found by direct-child lookup.
				if(mWidget.modelAssetBundle.Contains(lookNearImageAssetBundle) && string.IsNullOrEmpty(imgDataHandler.ModelImgName)){
					mWidget.widgetObject.AddComponent<ISARChangeMetria>();
				} else if(mWidget.modelAssetBundle.Contains(lookNearImageAssetBundle) &&!string.IsNullOrEmpty(imgDataHandler.ModelImgName)) {
					GameObject childObject = mWidget.widgetObject.transform.FindChild(imgDataHandler.ModelImgName).gameObject;
					childObject.AddComponent<ISARChangeMetria>();
				}

				// The model's own Animation below is skipped only when a bundle animation
				// controller has been attached here.
				if(mWidget.modelAssetBundle.Contains("AniData") && !string.IsNullOrEmpty(imgDataHandler.ModelAniName)){
					isLoadAnimationOk = true;
					GameObject childObject = mWidget.widgetObject.transform.FindChild(imgDataHandler.ModelAniName).gameObject;
					childObject.AddComponent<ISARAniController>();
				}
			}
		}
		
		if (isLoadAnimationOk) {
			return;
		}

		// 加载模型自有的动画
		string _objectName = mWidget.widgetObject.name;
		// The name check ignores case, so a name such as "Robot_HSAni" matches "hsani".
		_objectName = _objectName.ToLower ();
		
		if (_objectName.IndexOf ("hsani") >= 0 )
		{
			Animation _animation = mWidget.widgetObject.GetComponent<Animation> ();
			
			if (_animation != null)
			{
				// Auto-play is switched off even when the component has no clips, so the model
				// stays still until a controller plays it.
				_animation.playAutomatically = false;
				
				if (_animation.GetClipCount() >= 1 )
				{
					mWidget.widgetObject.AddComponent<ISARAniController> ();
				}
			}
		}
	}

	// 修改模型自有材质， 将模型Standard shader 换成 Diffuse shader
	private void ChangeMatrial(Transform transform){
		IEnumerator iter = transform.GetEnumerator ();
		// Iterating a Transform yields only its direct children, so the root's own renderer is
		// left as it is. The recursive call below reaches the deeper levels.
		while (iter.MoveNext()) {
			Transform childTrans = iter.Current as Transform;
			
			MeshRenderer _meshRenderer = childTrans.GetComponent<MeshRenderer>();
			Material[] _materials = null;
			
			if (_meshRenderer == null)
			{
				// A SkinnedMeshRenderer is checked only when the same child has no MeshRenderer.
				SkinnedMeshRenderer _skinnedMeshRenderer = childTrans.GetComponent<SkinnedMeshRenderer>();
				
				if (_skinnedMeshRenderer != null)
				{
					_materials = _skinnedMeshRenderer.sharedMaterials;
				}
			}
			else
			{
				_materials = _meshRenderer.sharedMaterials;
			}
			
			if (_materials != null && _materials.Length > 0)
			{
				for ( int j = 0 ; j < _materials. Length; j++ )
				{
					Material material = _materials[j];
					
					if (material != null && material.shader.name == "Standard"){
						// sharedMaterials are the material assets themselves, so the shader change
						// also applies to every other object that uses them.
						material.shader = Shader.Find("Diffuse");
					}
				}
			}
			
			if (childTrans.childCount > 0) {
				ChangeMatrial(childTrans);
			}
		}
	}

	/// <summary>
	/// 是否暂停播放音视频
	/// </summary>
	/// <param name="isPause">If set to <c>true</c> is pause.</param>
	public void PauseSound(bool isPause){

		// For video, the current player state decides the step. Pausing a PLAYING video stores
		// PLAYING in mOldState and pauses it. Resuming a PAUSED video restarts it from the current
		// position only if mOldState is PLAYING. Pausing an already PAUSED video sets mOldState to
		// PAUSED, so the next resume leaves it paused.
		if (widget.widgetType == Widget_Type.VIDEO) {

			ISARVideoPlayer arVideo = widget.widgetObject.GetComponent<ISARVideoPlayer>();
			if(arVideo && arVideo.MyVideoPlayer != null){

				MoviePlayHelper.MediaPlayState _state = arVideo.CurrentState;
			
				if (_state == MoviePlayHelper.MediaPlayState.PAUSED){

					if (isPause){
						arVideo.mOldState = MoviePlayHelper.MediaPlayState.PAUSED;
					}else{
						if (arVideo.mOldState == MoviePlayHelper.MediaPlayState.PLAYING){
							arVideo.MyVideoPlayer.PlayVideo(false, arVideo.MyVideoPlayer.GetCurrentPlayPosition());
						}
					}

				}else if (_state == MoviePlayHelper.MediaPlayState.PLAYING){

					if (isPause){
						arVideo.mOldState = MoviePlayHelper.MediaPlayState.PLAYING;
						arVideo.MyVideoPlayer.PauseVideo();
					}
				}else if (_state == MoviePlayHelper.MediaPlayState.READY || _state == MoviePlayHelper.MediaPlayState.NOT_READY){
					
					// READY and NOT_READY players get the application pause flag. On resume, a
					// READY player with auto_play set starts from its current position.
					if (isPause){
						arVideo.MyVideoPlayer.ISARVideoPauseApplication(true);
					}else{
						arVideo.MyVideoPlayer.ISARVideoPauseApplication(false);
						if (_state == MoviePlayHelper.MediaPlayState.READY && arVideo.auto_play)
							arVideo.MyVideoPlayer.PlayVideo(false, arVideo.MyVideoPlayer.GetCurrentPlayPosition());
					}
				}
			}
		}else if (widget.widgetType == Widget_Type.MUSIC){

			ISARMusicPlayer arMusic = widget.widgetObject.GetComponent<ISARMusicPlayer>();

			if (arMusic){

				// Resume plays only music that was playing when it was paused. It then sets
				// oldPlayStatus to PAUSED, so a second resume doesn't start the music again.
				if (!isPause){
					
					if (arMusic.oldPlayStatus == MusicPlayStatus.PLAYING){
						arMusic.Play();
						arMusic.oldPlayStatus = MusicPlayStatus.PAUSED;
					}
					
				}else{
					
					if (arMusic.playStatus == MusicPlayStatus.PLAYING) {
						arMusic.oldPlayStatus = MusicPlayStatus.PLAYING;
						arMusic.Pause();
					}
				}
			}
		}
	}

	public override void WidgetIsBeTouch(bool doubleTap){
	
		// Touches are ignored while disappear animations are running.
		if (isDisappearAnimationsPlaying)
			return;

		switch (widget.widgetType){

		case Widget_Type.IMAGE:
		case Widget_Type.GIFIMAGE:
		case Widget_Type.CUSTOM:
		case Widget_Type.CUSTOM_SHAPE:
		case Widget_Type.PICTURE:
		case Widget_Type.TEXTCONTROL:
			CustomTouchAction();
			break;
			
		case Widget_Type.VIDEO:

			// Alpha videos send their action data to the platform instead of toggling playback.
			if (widget.isAlphaVideo){
	
				StartCoroutine(ActiveTouchAction(widget.widgetActionData.ToJson()));
			}else{
				// 点击视频播放/暂停
				VideoTouchAction(doubleTap);
			}
			break;

		case Widget_Type.MUSIC:
			MusicTouchAction();
			break;

		case Widget_Type.MODEL:
			CustomTouchAction();
			break;

		case Widget_Type.REDPACKET:
			GameController _gameController = widget.widgetObject.GetComponent<GameController>();
			if (_gameController == null){
				_gameController = widget.widgetObject.AddComponent<GameController>();
			}

			// Red packet data is loaded on the first touch only, because isLoadOk stops repeat
			// loads.
			if (_gameController && !_gameController.isLoadOk)
				_gameController.LoadRedPacketData(widget.widgetAllData);
			break;
		default:
			break;
		}
	}

	void CustomVideoTouchAction(bool doubleTap){

	}

	void CustomTouchAction(){

		switch(widget.widgetActionType){
		case ActionType.VIDEO:

			break;
		case ActionType.THREE_D:

			break;
		case ActionType.MUSIC:

			break;
		case ActionType.PICTURE:

			break;
		case ActionType.TEXT:

			break;
		case ActionType.TRIGGER:

			TriggerAction();

			break;
		case ActionType.GRAPH:

			break;
		case ActionType.LINE:

			break;

		case ActionType.JUMP_PAGE:

			IDictionary actionData = widget.widgetActionData.EnsureDictionary();

			// Requires a string page_index. The jump is skipped if the theme manager doesn't
			// exist.
			if (actionData.Contains("page_index")){
				string pageID = (string)widget.widgetActionData ["page_index"];
				if (ISARThemeDerivedManager.Instance != null && pageID != null){
					ISARThemeDerivedManager.Instance.JumpToPageWithPageID(pageID, false);
				}
			}

			break;

		case ActionType.CALL:
		case ActionType.LINK:
		case ActionType.GEO:
		case ActionType.EXPAND:
		case ActionType.ALBUM:
		case ActionType.APP_DOWNLOAD:
		case ActionType.VIDEO_EXT:
		{
			StartCoroutine(ActiveTouchAction(widget.widgetActionData.ToJson()));
		}
			break;

		case ActionType.TEXTURE_CHANGE:

			IDictionary _changeMatrialData = widget.widgetActionData.EnsureDictionary(); 

			if (_changeMatrialData.Contains("widget_id") && _changeMatrialData.Contains("select_materials")){
				string _action_widgetID = (string)widget.widgetActionData ["widget_id"];
				JsonData _actionSelectMaterialJsonData = widget.widgetActionData["select_materials"];

				if (_actionSelectMaterialJsonData != null && _actionSelectMaterialJsonData.IsArray && _actionSelectMaterialJsonData.Count > 0){
					
					// The modulo cycles through the list. With triggerActionIndex 3 and two
					// entries, entry 1 is applied and the index becomes 4, so the next touch picks
					// entry 0.
					JsonData _actionMaterialData = _actionSelectMaterialJsonData[widget.triggerActionIndex % _actionSelectMaterialJsonData.Count];

					if (_actionMaterialData != null && ISARThemeDerivedManager.Instance){
						ISARThemeDerivedManager.Instance.ProcessModelTextureChangeActionWith(_action_widgetID, _actionMaterialData);
						
						widget.triggerActionIndex ++;
					}

				}
			}

			break;

		case ActionType.PLAY_ANIMATION:

			IDictionary _changeAnimationData = widget.widgetActionData.EnsureDictionary(); 
			
			if (_changeAnimationData.Contains("widget_id") && _changeAnimationData.Contains("select_animations")){
				string _animation_widgetID = (string)widget.widgetActionData ["widget_id"];
				JsonData _actionSelectAnimationJsonData = widget.widgetActionData["select_animations"];

				if (_actionSelectAnimationJsonData != null && _actionSelectAnimationJsonData.IsArray && _actionSelectAnimationJsonData.Count > 0){

					// Each selected entry must be an integer animation index. It is chosen with
					// the same modulo cycling as texture change.
					int _actionAnimationIndex = (int)_actionSelectAnimationJsonData[widget.triggerActionIndex % _actionSelectAnimationJsonData.Count];
					// The loop type defaults to 0 unless looptype is present and is an integer.
					int _animationType = 0;
					if (_changeAnimationData.Contains("looptype") && widget.widgetActionData["looptype"].IsInt){
						_animationType = (int)widget.widgetActionData["looptype"];
					}

					if (_actionSelectAnimationJsonData != null && ISARThemeDerivedManager.Instance){
						ISARThemeDerivedManager.Instance.ProcessModelAnimationActionWith(_animation_widgetID, _actionAnimationIndex, _animationType);
						
						widget.triggerActionIndex ++;
					}
				}
			}

			break;
		case ActionType.NOWDIGETS_ACTION:

			int actionType = (int)ActionType.NOWDIGETS_ACTION;
			// Builds the payload here instead of using the widget's action data. It carries only
			// the type's numeric value and a url key.
			string jsonString = "{\"url\": \"\", \"type\": " + actionType + "}";
			StartCoroutine(ActiveTouchAction(jsonString));

			break;
		case ActionType.WATCH_COMPONENT:
			UnityToPlatform.ISARClickWatchComponentHandler();
			break;
		case ActionType.LOOK_NEAR:
			StartCoroutine(ActiveTouchAction(widget.widgetActionData.ToJson()));
			break;

		case ActionType.FORM_CONTENT:
			StartCoroutine(ActiveTouchAction(widget.widgetActionData.ToJson()));
			break;
		case ActionType.SHARE_ACTION:
			StartCoroutine(ActiveTouchAction(widget.widgetActionData.ToJson()));
			break;
		case ActionType.Custom_ACTION:
			StartCoroutine(ActiveTouchAction(widget.widgetActionData.ToJson()));
			break;

		default:

			break;
		}
	}

	IEnumerator ActiveTouchAction(string jsonString){

		// The platform call runs half a second after the touch. The coroutine runs on this
		// component, so it stops if the object is disabled or destroyed first.
		yield return new WaitForSeconds(0.5f);

		UnityToPlatform.ActiveISARTouchAction(jsonString);
	
	}

	public override void WidgetInstantiated(){
	}

	public override void ProcessAutoPlayWidget(){
		// 自动触发
		base.ProcessAutoPlayWidget ();

		// Unlike the touch path, auto-play loads red packet data every time. It then removes the
		// MouseClick component and the mesh collider, so physics raycasts no longer hit the
		// object.
		if (widget.widgetType == Widget_Type.REDPACKET){
			
			GameController _gameController = widget.widgetObject.GetComponent<GameController>();

			if (_gameController == null){
				_gameController = widget.widgetObject.AddComponent<GameController>();
			}

			if (_gameController){
				_gameController.LoadRedPacketData(widget.widgetAllData);
				
				MouseClick mouseClick = widget.widgetObject.GetComponent<MouseClick>();
				if (mouseClick != null){
					mouseClick.enabled = false;
					Destroy(mouseClick);
				}
				
				MeshCollider meshCollider = widget.widgetObject.GetComponent<MeshCollider>();
				if (meshCollider != null){
					Destroy(meshCollider);
				}
			}

		}else if (widget.widgetType == Widget_Type.MODEL){
			
			IDictionary _widgetData = widget.widgetAllData.EnsureDictionary(); 
			
			if (_widgetData != null){

				// 设置模型动画
				if (_widgetData.Contains("select_animation")){
					// The animation uses the widget's own loopType, not a looptype key from this
					// JSON.
					int _select_animation = (int)widget.widgetAllData["select_animation"];

					Play3DModelAnimation(_select_animation, widget.loopType);
				}
			
				// 设置模型纹理
				if (_widgetData.Contains("select_material")){
					JsonData _select_material = (JsonData)_widgetData["select_material"];
					IDictionary _select_materialDictionary = _select_material.EnsureDictionary();
					
					// select_material maps material names to image names, and each pair is applied
					// through Change3DModelTexture.
					IDictionaryEnumerator _enumerator = _select_materialDictionary.GetEnumerator();
					while (_enumerator.MoveNext())
					{
						DictionaryEntry _materialEntry = _enumerator.Entry;
						
						string _material_name = (string)_materialEntry.Key;
						string _material_img = _materialEntry.Value.ToString();
						
						Change3DModelTexture(_material_name, _material_img);
					}
				}

			}

		}
	}

	public void Play3DModelAnimation(int index, int type){
		
		// GetComponentInChildren also checks the object itself and returns the first match. If
		// there is no match, nothing happens.
		ISARAniController _controller = widget.widgetObject.transform.GetComponentInChildren<ISARAniController>();

		if (_controller) {
			_controller.PlayAni(index, type);
		}
	}

	public void Change3DModelTexture(string materialName, string textureName){		
				
		ISARChangeMetria _changMetria = widget.widgetObject.transform.GetComponentInChildren<ISARChangeMetria>();

		if (_changMetria) {
			// Passes the shared handler, which is null when no matching bundle was loaded and
			// after DestroyWidgetData.
			_changMetria.ChangeMaterialImg(materialName, textureName, imgDataHandler);
		}
	}

}
