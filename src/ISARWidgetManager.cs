/*
 * Owns one ISARWidget data object, builds its display object on first need and plays its grouped
 * iTween animations. Appear groups are started from FixedUpdate when MyISARUnity.globalTimeLine
 * enters a group's start window. Trigger groups run through the named ProcessWidgetAnimation
 * coroutine, which another widget's TriggerAction starts. Disappear groups are started together by
 * PlayDisappearAnimations. Most animation paths end in AnimationOnComplete, which checks each
 * group's isMadeAnimation flag to tell the parent page manager that appearing finished, or to call
 * DestoryWidgetObject once disappearing finished. DestoryWidgetObject either frees everything
 * (from OnDestroy) or resets the flags and reloads the object so the widget can appear again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// This class is represent Widget class, this class have same widget GameObject
/// </summary>
public abstract class ISARWidgetManager : MonoBehaviour {

    /// <summary>
    /// The widget.
    /// </summary>
    [HideInInspector]
    public ISARWidget widget;

    /// <summary>
    /// The disappear animations play status.
    /// </summary>
    public bool isDisappearAnimationsPlaying = false;

    /// <summary>
    /// The appear animations play status.
    /// </summary>
    public bool isAppearAnimationsPlaying = false;


    /// <summary>
    /// init position
    /// </summary>
    public Vector3 initLoc = Vector3.zero;
    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake() {
        // The data object gets four delegates bound to this instance; three of them point at
        // virtual hooks, so a subclass can react to widget events without touching ISARWidget.
        widget = new ISARWidget ();
		widget.iOSTextureLoadFailedHander = new ISARWidget.IOSTextureLoadFailed(IOSTextureLoadFailed);
        widget.widgetLoadedCompletedHandle = new ISARWidget.WidgetLoadedCompleted(WidgetLoadedCompleted);
        widget.destroyWidgetData = new ISARWidget.DestroyWidgetData(DestroyWidgetData);
        widget.widgetReloadCompleted = new ISARWidget.WidgetReloadCompleted(WidgetReloadCompleted);
    }

	/// <summary>
	/// The widget's gray-texture loader runs as a coroutine on this component, so it stops if this
	/// GameObject is deactivated or destroyed.
	/// </summary>
	public void IOSTextureLoadFailed(string url){
		StartCoroutine (widget.LoadGrayTexture (url));
	}

    /// <summary>
    /// Raises the fixed update event.
    /// play animations
    /// </summary>
    void FixedUpdate() {
        // A negative global timeline skips all appear work. Example: a group with startTime 2 and
        // duration 1 is eligible on any fixed step where the timeline is between 2 and 3 and the
        // group is not yet made.
        if (MyISARUnity.globalTimeLine >= 0){
            if (isAppearAnimationsPlaying)
            {
                // Every group in this step is compared against the same snapshot of the timeline.
                float currentGlobalTimeLine = MyISARUnity.globalTimeLine;
				for (int i = 0; i < widget.widgetAnimations.Count; i++) {
                    WidgetGroupAnimation oneAnimation = widget.widgetAnimations [i];                    
                    if (currentGlobalTimeLine >= oneAnimation.startTime && currentGlobalTimeLine <= (oneAnimation.startTime + oneAnimation.duration) && !oneAnimation.isMadeAnimation) {
						// The first eligible step on an uninitialized widget only starts
						// initialization, and isInitializing stops later steps from starting a
						// second one. A group then runs only if the timeline is still inside its
						// window once initialization has finished.
						if ( !widget.isInitialized && !widget.isInitializing  ) {
							StartCoroutine(initializationWidget());
						}
						else if (widget.isInitialized) {
							// makeAnimation sets isMadeAnimation, so the same group is not started
							// again on the following steps inside its window; the sound starts
							// together with the tweens.
							makeAnimation (oneAnimation);
                            PlaySoundEffect(oneAnimation);
                        }
                    }
                }
            }
        }
    }
    #region Animation ontrol
    /// <summary>
    /// Plays the appear animation.
    /// 
    /// </summary>
    public void PlayAppearAnimation() {
        // Trigger widgets ignore the timeline; they animate only when another widget's
        // TriggerAction starts their trigger groups.
        if (!widget.isTriggerWidget) {
			this.isAppearAnimationsPlaying = true;
        }
    }

    /// <summary>
    /// Plaies the disappear animations.
    /// </summary>
    public void PlayDisappearAnimations() {
        // This method does not set isDisappearAnimationsPlaying, and AnimationOnComplete tears the
        // widget down only while that flag is true, so a caller must set it before calling. With
        // no object built or no disappear groups, AnimationOnComplete is called at once so
        // teardown still happens.
        if (widget.isInitialized){
            if (widget.widgetDisappearAniamtions.Count > 0) {
                for (int i = 0; i < widget.widgetDisappearAniamtions.Count; i++)
                {
                    WidgetGroupAnimation oneAnimation = widget.widgetDisappearAniamtions[i];
                    // All disappear groups start now, and iTween's delay stands in for the
                    // timeline. Example: startTime 1.5 makes the group's tweens wait 1.5 s.
                    oneAnimation.delayTime = oneAnimation.startTime;
                    // makeAnimation must come before the coroutine: the coroutine runs up to its
                    // first yield at once and clears the flag makeAnimation just set. In the other
                    // order the flag would stay true and the first finished group could count as
                    // the last.
                    this.makeAnimation(oneAnimation);
                    StartCoroutine(DisappearAnimationOnComplete(oneAnimation));
                }
            }
            else {
                AnimationOnComplete();           
            }
        }
        else{
            AnimationOnComplete();
        }
    }
#endregion


    #region Play Audio
    /// <summary>
    /// Processes the sound effect.
    /// </summary>
    /// <param name="groupAnimation">Group animation.</param>
    private void PlaySoundEffect(WidgetGroupAnimation groupAnimation)
    {
        // A custom sound plays its cached clip, or loads, caches and then plays it; a default
        // sound plays the shared sound; any other music type stays silent.
        if (groupAnimation.musicType == MusicType.MUSICTYPE_CUSTOM)
        {
            if (groupAnimation.soundEffectClip != null)
            {
                PlayWidgetAudio(groupAnimation.soundEffectClip);
            }
            else
            {
                StartCoroutine(this.loadSoundEffect(groupAnimation));
            }
        }
        else if (groupAnimation.musicType == MusicType.MUSICTYPE_DEFAULT)
        {
            MyISARUnity.PlayDefaultSound();
        }
    }

    private void PlayWidgetAudio(AudioClip audioClip) {
        MyISARUnity.PlayCustomAudio(audioClip);
    }

    /// <summary>
    /// Makes at most two attempts. The first uses the local resource URL for the stored key; after
    /// an error, the second uses GetResourceURLWithMD5. The clip is cached on the group, so later
    /// plays of this group skip loading.
    /// </summary>
    private IEnumerator loadSoundEffect(WidgetGroupAnimation actionGroupAnimation)
    {
        if (actionGroupAnimation.musicType == MusicType.MUSICTYPE_CUSTOM)
        {
            string resourceMD5 = actionGroupAnimation.soundEffectURL;
            string resourcePath = MyISARUnity.ResourceURLLocal(resourceMD5);
            actionGroupAnimation.soundEffectURL = resourcePath;
            // Set only when a clip was obtained. A request with no error but no clip leaves
            // resourcePath unchanged, so the second attempt asks for the same URL.
            Boolean isBreak = false;
            for (int i = 0; i < 2; i++)
            {
                WWW musicRequest = new WWW(resourcePath);
                yield return musicRequest;

                if (musicRequest.error == null)
                {
                    actionGroupAnimation.soundEffectClip = musicRequest.audioClip;
                    if (actionGroupAnimation.soundEffectClip != null)
                    {
                        // A clip fetched from a remote URL has its bytes written to the local save
                        // path, and the group's URL is repointed to that file.
                        if (MyISARUnity.URLIsRemote(resourcePath))
                        {
                            string resourceLocalPath = MyISARUnity.GetResourceSavePath(resourceMD5, resourcePath);
                            MyISARUnity.WriteDataToFile(resourceLocalPath, musicRequest.bytes);
                            actionGroupAnimation.soundEffectURL = "file://" + resourceLocalPath;
                        }
                        isBreak = true;
                    }
                }
                else
                {
                    // Only an error switches the second attempt to this other URL.
                    resourcePath = MyISARUnity.GetResourceURLWithMD5(resourceMD5, false);
                }
                // Each request is disposed before the next attempt or the exit.
                if (musicRequest != null) {
                    musicRequest.Dispose();
                    musicRequest = null;
                }
                if (isBreak)
                {
                    break;
                }
            }
            // When both attempts fail, nothing is played and no error is raised.
            if (actionGroupAnimation.soundEffectClip != null)
            {
                PlayWidgetAudio(actionGroupAnimation.soundEffectClip);
            }
        }
    }
    #endregion

    /// <summary>
    /// DeteWidget to 2D / 3D .
    /// </summary>
    /// <param name="doubleTap">Whether the touch is a double tap.</param>
    public virtual void WidgetIsBeTouch(bool doubleTap)
    {
    }

    /// <summary>
    /// A double tap asks for full-screen playback from the current position. A single tap steps the
    /// player through its states: paused, stopped or ready plays, playing pauses, reached end
    /// restarts from 0, error reloads, and any other state is left alone.
    /// </summary>
    protected void VideoTouchAction(bool doubleTap) {
    	ISARVideoPlayer videoPlayer = widget.widgetObject.GetComponent<ISARVideoPlayer> ();
		if (videoPlayer) {
			MoviePlayHelper.MediaPlayState state = videoPlayer.CurrentState;
			if (doubleTap) {
                
				// When the platform refuses full screen, the player is only stored in
				// MyISARUnity.waitFullScreenVideo, and nothing is played here.
				if (UnityToPlatform.U2PISARIsVideoAllowFullScreen()) {
					// Full screen is skipped while the player is in ERROR or NOT_READY.
					if (state != MoviePlayHelper.MediaPlayState.ERROR && state != MoviePlayHelper.MediaPlayState.NOT_READY)
					{
						videoPlayer.MyVideoPlayer.PlayVideo(true, videoPlayer.MyVideoPlayer.GetCurrentPlayPosition());
					}
				}else{
					MyISARUnity.waitFullScreenVideo = videoPlayer;
				}
			}else{
				switch (state)
				{
				case MoviePlayHelper.MediaPlayState.PAUSED:
				case MoviePlayHelper.MediaPlayState.STOPPED:
				case MoviePlayHelper.MediaPlayState.READY:
					videoPlayer.MyVideoPlayer.PlayVideo(false, videoPlayer.MyVideoPlayer.GetCurrentPlayPosition());
					break;
				case MoviePlayHelper.MediaPlayState.PLAYING:
					videoPlayer.MyVideoPlayer.PauseVideo();
					break;
				case MoviePlayHelper.MediaPlayState.REACHED_END:
					videoPlayer.MyVideoPlayer.PlayVideo(false, 0);
					break;
				case MoviePlayHelper.MediaPlayState.ERROR:
					videoPlayer.ReloadVideo();
					break;
				}
			}
		}
    }

    protected void ThreeDTouchAction()
    {
    }

    /// <summary>
    /// Toggles between play and pause; any other status is left alone.
    /// </summary>
    protected void MusicTouchAction()
    {
        ISARMusicPlayer musicPlayer = widget.widgetObject.GetComponent<ISARMusicPlayer>();
        if (musicPlayer)
        {
            if (musicPlayer.playStatus == MusicPlayStatus.READY || musicPlayer.playStatus == MusicPlayStatus.PAUSED)
            {
                musicPlayer.Play();
            }
            else if (musicPlayer.playStatus == MusicPlayStatus.PLAYING)
            {
                musicPlayer.Pause();
            }
        }
    }

    /// <summary>
    /// Restarts a music widget when it is triggered. A READY player is stopped first, and a player
    /// in any other status gets LoadMusic without a prior Stop.
    /// </summary>
    protected void TriggerMusicAction()
    {
        if (widget.widgetType == Widget_Type.MUSIC)
        {
            ISARMusicPlayer musicPlayer = widget.widgetObject.GetComponent<ISARMusicPlayer>();
            if (musicPlayer)
            {
                if (musicPlayer.playStatus == MusicPlayStatus.READY)
                {
                    musicPlayer.Stop();
                }
                musicPlayer.LoadMusic(widget.widgetID, widget.resourceURL, widget.playback, widget.autoPlay, widget.continuePlay);
            }
        }
    }


    /// <summary>
    /// For each trigger entry, looks up the sibling widget with the same ID in the parent page
    /// manager's list and starts that widget's trigger groups.
    /// </summary>
    protected void TriggerAction() {
        Debug.LogFormat("{0}  :TriggerAction",this.name);
        //判断是否有设置点击触发
        if (widget.widgetTriggerArray != null && widget.widgetTriggerArray.Count > 0)
        {
            // Needs a parent GameObject; without an ISARPageManager on the parent, nothing is
            // triggered.
            ISARPageManager pageManager = (ISARPageManager)transform.parent.gameObject.GetComponent(typeof(ISARPageManager));
            if (pageManager)
            {
                for (int i = 0; i < widget.widgetTriggerArray.Count; i++)
                {
                    TriggerAction triggerAction = widget.widgetTriggerArray[i];
                    string triggerWidgetID = triggerAction.triggerWidgetID;
                    //通过组件id查找到组件GameObject
                    for (int j = 0; j < pageManager.widgetsArray.Count; j++)
                    {
                        GameObject tempWidget = pageManager.widgetsArray[j];
                        ISARWidgetManager tempWidgetManager = tempWidget.GetComponent<ISARWidgetManager>();
                        if (tempWidgetManager.widget.widgetID.Equals(triggerWidgetID))
                        {
                            if (triggerAction.widgetTriggerAnimations != null && triggerAction.widgetTriggerAnimations.Count > 0)
                            {
                                // The outer enumerator runs on this component, but the
                                // StartCoroutine calls inside it belong to the target manager.
                                // ProcessWidgetAnimation is therefore hosted by the target, where
                                // its CancelWidgetTriggerAnimation can stop it by name.
                                StartCoroutine(tempWidgetManager.MakeWidgetTriggerAnaimation(triggerAction.widgetTriggerAnimations));

                            }
                            // Only the first widget whose ID matches is used, even when the entry
                            // has no animations.
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 停止执行组建的动画
    /// </summary>
    public void CancelWidgetTriggerAnimation()
    {
        // Stopping by name only ends coroutines started by name, which here is the
        // ProcessWidgetAnimation started in MakeWidgetTriggerAnaimation. Tweens it has already
        // started keep running.
        StopCoroutine("ProcessWidgetAnimation");
    }

    /// <summary>
    /// Makes the widget trigger animation.
    /// </summary>
    /// <returns>The widget trigger anaimation.</returns>
    /// <param name="widgetGroupAnimation">Widget group animation.</param>
    public IEnumerator MakeWidgetTriggerAnaimation(List<WidgetGroupAnimation> widgetGroupAnimation) {
		// A widget that is neither built nor building is initialized first, and the reset steps
		// are skipped. While initialization is still running, the else branch runs the resets
		// without waiting for it.
		if (!widget.isInitialized  && !widget.isInitializing) {
			// Waits for the whole initialization, including its frame yields, before the groups
			// are scheduled.
			yield return StartCoroutine( initializationWidget() );
		}
		else {
			StopLoopTriggerAnimation ();
			//处理组件abplayer的动作
			TriggerMusicAction ();
			//处理组件为gif的动作
			RewindWidget ();
        }
        //start processing trigger animation
        StartCoroutine ("ProcessWidgetAnimation",widgetGroupAnimation );
    }

    /// <summary>
    /// Destroys iTween components on this root GameObject that are running, have a repeatCount of
    /// zero and loop, so a retrigger starts from a clean state. Tweens on the child display object
    /// are not checked.
    /// </summary>
    public void StopLoopTriggerAnimation(){
        //判断当前组件是否正在执行无限循环动作，如果是返回原始状态重新开始播放。
        iTween[] rotateTweenArr =  this.gameObject.GetComponents<iTween>();
        if (rotateTweenArr != null && rotateTweenArr.Length > 0) {
            for (int i = 0; i < rotateTweenArr.Length; i++) {
                iTween oneTween = rotateTweenArr[i];
                //防止偶尔spinning执行不成功的情况出现
                if (oneTween.isRunning && oneTween.repeatCount == 0 && oneTween.loopType != iTween.LoopType.none) {
                    Destroy(oneTween);
                }
            }
        }
    }

    /// <summary>
    /// Processes the widget animation.
    /// </summary>
    /// <returns>The widget animation.</returns>
    /// <param name="widgetGroupAnimation">Widget group animation.</param>
    public IEnumerator ProcessWidgetAnimation(List<WidgetGroupAnimation>  widgetGroupAnimation) {
        // The first group waits at least one frame after the call.
        yield return null;

        // Each group starts at its own start time, counted from the trigger, not from the group before it.
        float waitedTime = 0;
        for (int i = 0 ; i < widgetGroupAnimation.Count; i++)
        {
            WidgetGroupAnimation oneGroupAnimation = widgetGroupAnimation[i];
            // The wait is the start time minus the time already waited. Example: start times 0.5
            // and 2.0 give waits of 0.5 and 1.5. A start time earlier than one already reached
            // gives a wait that is not positive, so that group runs on the next frame.
            yield return new WaitForSeconds(oneGroupAnimation.startTime - waitedTime);
            waitedTime = Mathf.Max(waitedTime, oneGroupAnimation.startTime);
            // A zero delay stops the tweens from waiting the start time a second time, because the
            // loop has already waited it.
            oneGroupAnimation.delayTime = 0;
            //make animation
            this.makeAnimation(oneGroupAnimation);
            PlaySoundEffect(oneGroupAnimation);
        }
    }

    /// <summary>
    /// 组件重置，防止再次触发该组件，组件未回到最初位置
    /// </summary>
    public void RewindWidget()
    {
        // Other widget types are left as they are.
        if (widget.widgetType == Widget_Type.GIFIMAGE)
        {
            GIFPlayBehaviour gifplayer = widget.widgetObject.GetComponent<GIFPlayBehaviour>();
            if (gifplayer)
            {
                gifplayer.Rewind();
            }
        }
        else if (widget.widgetType == Widget_Type.VIDEO && widget.isAlphaVideo)
        {
            ISARAlphaVideoPlayer videoPlayer = widget.widgetObject.GetComponent<ISARAlphaVideoPlayer>();
            if (videoPlayer)
            {
                videoPlayer.RewindVideo();
            }
        }
    }
    #region Loading



    /// <summary>
    /// Loads the texture.
    /// 加载组件到内存中
    /// </summary>
    /// <returns>The texture.</returns>
    public IEnumerator LoadWidget(JsonData widgetData, AssetBundle pageAssetBundle) {
        // Only fills the data from JSON and the page asset bundle, then applies the root rotation;
        // the display object is built later by initializationWidget.
        if (widget != null) {
            yield return StartCoroutine(widget.LoadWidgetData(widgetData, pageAssetBundle));
            //设置组件GameObject的初始状态

            gameObject.transform.localEulerAngles = widget.widgetRootRotate;
        }
    }
    /// <summary>
    /// 在widget初始化的时候执行加载Delegate,rotate,localposition,scale的动作,处理3d模型动画
    /// </summary>
	/// <returns>The widget.</returns>
    private System.Collections.IEnumerator initializationWidget()
    {


        // Builds the display object and applies the start pose. isInitializing stays true after
        // success; DestoryWidgetObject and ResetWidgetDataStatus clear it.
        if (!widget.isInitializing)
        {
            //处理组件动作
            widget.isInitializing = true;

            // The object is reloaded when an earlier reset or destroy left the field null.
            if (widget.widgetObject == null) {
                yield return StartCoroutine(widget.ReloadWidgetObject());
            }
            // When no object can be obtained, nothing else runs, and isInitialized stays false
            // while isInitializing stays true, so later calls start nothing until
            // DestoryWidgetObject clears the flag.
            if (widget.widgetObject != null)
            {
				gameObject.name = widget.widgetID;

				// A music object kept alive by continue-play is reused, and only its tween is
				// reset if it is playing. Every other non-model widget is cloned, and the field
				// now points at the clone.
				if (widget.widgetType != Widget_Type.MODEL) {
					if (widget.widgetType == Widget_Type.MUSIC && widget.isInitMusic)
                    {
                        if (widget.widgetObject.GetComponent<ISARMusicPlayer>().playStatus == MusicPlayStatus.PLAYING)
                        {

                            widget.widgetObject.GetComponent<ISARMusicPlayer>().ResetTween();
                        }
                    }
                    else
                    {

                        widget.widgetObject = UnityEngine.Object.Instantiate(widget.widgetObject) as GameObject;
                    }
				} else {
					// For models the root scale is the start scale times the widget scale, passed
					// through ISARVector3.nonzero.
					MyISARUnity.isShowShadow = true;
					transform.localScale = ISARVector3.nonzero( Vector3.Scale(widget.widgetScaleStart,widget.widgetScale) );
					widget.widgetObject = UnityEngine.Object.Instantiate (widget.widgetObject) as GameObject;
					//when widget widget.widgetObject 's scale is Vector3.zero, this widget cant update
					if (widget.widgetObject.transform.localScale != Vector3.zero) {

						ModelMouseClick ms =  widget.widgetObject.GetComponent<ModelMouseClick> ();
						if ((ms != null)) {
							ms.IsModel = true;
						}
                        // Fits the clone's BoxCollider to its renderers before the clone is
                        // rescaled.
                        modelSizeHandler(ref widget.widgetObject);
                    }

                    widget.widgetObject.transform.localScale = ISARVector3.nonzero( Vector3.Scale(widget.widgetScaleStart,widget.widgetScale));
				
					gameObject.tag = "3D";
					widget.widgetObject.SetActive (false); // default show off, for zBrush get World rotation
				}
				// Yielding an ordinary object makes Unity resume on the next frame.
				yield return widget.widgetObject;
				gameObject.transform.localPosition = widget.widgetRootPosition;
                //如果widget.widgetObject是由原型克隆得来，当widget.widgetObject的父物体是widget.widgetObject的原型时，需要加上如下代码；
				widget.widgetObject.transform.parent = transform;
                //如果widget.widgetObject是由原型实例化得来，当widget.widgetObject的父物体是widget.widgetObject的原型时，需要加上如下代码；
            	widget.widgetObject.transform.localPosition = Vector3.zero;

				// Music objects are hidden before activation, so the icon does not flash.
				if (widget.widgetType == Widget_Type.MUSIC) {
					widget.widgetObject.GetComponent<Renderer> ().enabled = false;
				}
                widget.widgetObject.SetActive (true);
                yield return widget.widgetObject.transform.parent;
				// Renderers of all types except model and light start hidden; AppareWidget shows
				// them when the first animation starts.
				if (widget.widgetType != Widget_Type.MODEL && widget.widgetType != Widget_Type.LIGHT) {
					widget.widgetObject.GetComponent<Renderer> ().enabled = false;
				}
				if ( widget.widgetType == Widget_Type.IMAGE || widget.widgetType == Widget_Type.REDPACKET 	|| widget.widgetType == Widget_Type.CUSTOM || widget.widgetType == Widget_Type.TEXTCONTROL || widget.widgetType == Widget_Type.CUSTOM_SHAPE || widget.widgetType == Widget_Type.MUSIC || widget.widgetType == Widget_Type.SEQUENCE) {
					if (widget.widgetTexture != null) {
						widget.widgetObject.GetComponent<Renderer> ().material.mainTexture = widget.widgetTexture;
                        // White keeps the texture colors unchanged, and the alpha comes from the
                        // start color. Example: a start alpha of 0 lets a fade-in begin invisible.
                        Color tempColor = Color.white;
                        tempColor.a = widget.widgetStartColor.a;
                        widget.widgetObject.GetComponent<Renderer>().material.color = tempColor;

						if (widget.widgetType == Widget_Type.MUSIC) {
							widget.widgetObject.GetComponent<Renderer> ().material.mainTextureScale = new Vector2 (1.0f, 1.0f);
						}
					}
					
					// widgetScale is changed in place, so the isLoaded flag keeps the mirroring to
					// once; a second run would flip it back. Example: (1,1,1) becomes (-1,1,-1)
					// for these types.
					if (!widget.isLoaded) {
						widget.isLoaded = true;
						widget.widgetScale = new Vector3 (-widget.widgetScale.x, widget.widgetScale.y, -widget.widgetScale.z);
					}
				} else if (widget.widgetType == Widget_Type.VIDEO) {

					// Video and GIF widgets mirror only x. Example: (2,1,1) becomes (-2,1,1).
					if (!widget.isLoaded) {
						widget.isLoaded = true;
						widget.widgetScale = new Vector3 (-widget.widgetScale.x, widget.widgetScale.y, widget.widgetScale.z);
					}
				} else if (widget.widgetType == Widget_Type.GIFIMAGE) {

					if (!widget.isLoaded) {
						widget.isLoaded = true;
                        widget.widgetScale = new Vector3(-widget.widgetScale.x, widget.widgetScale.y, widget.widgetScale.z);
                    }

                }else {

					if (!widget.isLoaded) {
						widget.isLoaded = true;
					}
				}

                //setting init Rotate Scale Position
                transform.localRotation = Quaternion.Euler(widget.widgetRootRotate);
				// The root carries the rotation, and the child keeps an identity local rotation.
				widget.widgetObject.transform.localRotation = Quaternion.Euler( Vector3.zero );
                // Non-models split scale between child (widgetScale) and root (widgetScaleStart).
                // Models already got their scale above, so this branch only turns on the model
                // light and refreshes touch scaling.
                if (widget.widgetType != Widget_Type.MODEL) {
					widget.widgetObject.transform.localScale = ISARVector3.nonzero ( widget.widgetScale);
					transform.localScale = ISARVector3.nonzero( widget.widgetScaleStart);

				} else {
					// Without an ISARDerivedManager instance the model light is left unchanged.
					if (ISARDerivedManager.Instance) {
						ISARDerivedManager.Instance.EnableModelLight(widget.lightIntensity);
					}

                    ISARTouchScaleModel touchScale = widget.widgetObject.GetComponent<ISARTouchScaleModel>();
                    if (touchScale != null) {
                        touchScale.UpdateLocalScale();
                    }
				}
				// Set before the players start, so FixedUpdate can make waiting groups on its next
				// step and the teardown paths treat the object as built.
				widget.isInitialized = true;
                //如果该组件为自动播放，修改组件的播放状态
                if (widget.widgetType == Widget_Type.GIFIMAGE)
                {

                    GIFPlayBehaviour gifplayer = widget.widgetObject.GetComponent<GIFPlayBehaviour>();
                    if (gifplayer)
                    {
                        gifplayer.Load(widget.resourceURL, true);
                    }
                }
                else if (widget.widgetType == Widget_Type.VIDEO)
                {
                    if (widget.isAlphaVideo)
                    {
                        ISARAlphaVideoPlayer videoPlayer = widget.widgetObject.GetComponent<ISARAlphaVideoPlayer>();
                        if (videoPlayer)
                        {
                            videoPlayer.mVideoLoopType = widget.loopType;
                            videoPlayer.AlphaVideoPlayerStart(widget.resourceURL, widget.alphaVideoURL);
                        }
                    }
                    else {  
                        ISARVideoPlayer videoPlayer = widget.widgetObject.GetComponent<ISARVideoPlayer>();
                        if (videoPlayer)
                        {
                            videoPlayer.auto_play = widget.autoPlay;
                            videoPlayer.playback = widget.playback;
                            videoPlayer.LoadPlayIcon();
                            videoPlayer.VideoPlayerStart(widget.resourceURL);
                        }
                    }
                }
                else if (widget.widgetType == Widget_Type.MUSIC)
                {
                    ISARMusicPlayer musicPlayer = widget.widgetObject.GetComponent<ISARMusicPlayer>();
                    if (musicPlayer)
                    {
                        // The comparison relies on the declared order of MusicPlayStatus. A paused
                        // player past READY resumes, any other status past READY is left alone,
                        // and READY or lower loads the music.
                        if (musicPlayer.playStatus > MusicPlayStatus.READY)
                        {
                            if (musicPlayer.playStatus == MusicPlayStatus.PAUSED)
                            {
                                musicPlayer.Play();
                            }
                        }
                        else {
                            musicPlayer.LoadMusic(widget.widgetID, widget.resourceURL, widget.playback, widget.autoPlay, widget.continuePlay);
                        }
                    }
                }
                // Subclass hook, called after the object is positioned, scaled and its player
                // started.
                WidgetInstantiated();

                if (widget.autoPlay)
                {
                    //添加播放是的事件
                    ProcessAutoPlayWidget();
                }

                // The theme manager is used without a null check here.
                if (widget.widgetActionType == ActionType.WATCH_COMPONENT) {
                    ISARThemeDerivedManager.Instance.ShowWatchComponent(widget);
                }
            }
        }
		// Also the only step taken when a second call finds initialization already running.
		yield return null;
    }
    /// <summary>
    /// 加载组件完成，在子类执行的一些内容
    /// </summary>
    public virtual void WidgetInstantiated(){}

    /// <summary>
    /// Processes the auto play widget.
    /// </summary>
    public virtual void ProcessAutoPlayWidget()
    {
        //添加播放事件逻辑代码
        if (widget.widgetActionType == ActionType.ALBUM && widget.widgetActionData != null)
        {

            // Only album actions with action data are handled; without an "md5" key nothing is
            // added.
            System.Collections.IDictionary tempDictionary = widget.widgetActionData.EnsureDictionary();

            if (tempDictionary.Contains("md5"))
            {
                // A new PhotoLoopBehaviour is added to the current display object, which
                // initialization creates as a fresh clone each time.
                PhotoLoopBehaviour photoLoopPlayer = widget.widgetObject.AddComponent<PhotoLoopBehaviour>();

                if (photoLoopPlayer)
                {
                    photoLoopPlayer.widgetTexture = widget.widgetTexture;
                    //创建gallery数组
                    JsonData widgetArray = widget.widgetActionData["md5"];
                    // The array is sized from the entry count, and each element is cast to string,
                    // so every element must be a JSON string.
                    string[] photoArray = new string[widgetArray.Count];

                    if (widgetArray.IsArray && widgetArray.Count > 0)
                    {
                        for (int i = 0; i < widgetArray.Count; i++)
                        {
                            string photoMD5 = (string)widgetArray[i];
                            photoArray[i] = photoMD5;
                        }
                    }
                    photoLoopPlayer.mPhotoArray = photoArray;
                    //设置样式
                    if (tempDictionary.Contains("looptime"))
                    {
                        // An int looptime is used as is, and any other value is read as a double.
                        // Example: 2.5 gives 2.5f.
                        if (widget.widgetActionData["looptime"].IsInt)
                        {

                            int loopTime = (int)widget.widgetActionData["looptime"];
                            photoLoopPlayer.loopTime = loopTime;
                        }
                        else
                        {
                            double loopTime = (double)widget.widgetActionData["looptime"];
                            photoLoopPlayer.loopTime = (float)loopTime;
                        }
                    }


                    if (tempDictionary.Contains("looptype"))
                    {
                        // The looptype value must be a JSON int; it is cast straight to
                        // ImageLoopType.
                        int looptype = (int)widget.widgetActionData["looptype"];
                        photoLoopPlayer.mImageLoopType = (ImageLoopType)looptype;
                    }

                }
            }
        }
    }

    #endregion

    #region Animation
    /// <summary>
    /// Resolution action group animations..
    /// </summary>
    /// <param name="groupAnimation">Group animation.</param>
    private void makeAnimation(WidgetGroupAnimation groupAnimation) {
        // The group is marked made before any tween starts, which both FixedUpdate and
        // AnimationOnComplete depend on. NONE and unknown types start nothing.
        groupAnimation.isMadeAnimation = true;
        for (int i = 0; i < groupAnimation.widgetAnimationGroup.Count; i++) {
            WidgetBaseAnimation baseAnimation = groupAnimation.widgetAnimationGroup[i];
            switch (baseAnimation.animationType)
            {
                case AnimationType.NONE: //无需要解析
                    break;
                case AnimationType.COLOR:
                    ColorTo(groupAnimation, baseAnimation);
                    break;
                case AnimationType.POSITION:
                    PositionTo(groupAnimation, baseAnimation);
                    break;
                case AnimationType.ROTATE:
                    // Rotate and scale run as coroutines because they may wait 0.01 s for stopped
                    // tweens to clear.
                    StartCoroutine(RotateTo(groupAnimation, baseAnimation));
                    break;
                case AnimationType.SCALE:
                    StartCoroutine(ScaleTo(groupAnimation, baseAnimation));
                    break;
                case AnimationType.UV_ANIMATION_ERASE:
                    UVAnimationTo(groupAnimation,baseAnimation);
                    break;
                case AnimationType.UV_ANIMATION_CUT:
                    UVAnimationCutTo(groupAnimation,baseAnimation);
                    break;
                case AnimationType.UV_OFFSET:
                    UVAnimationOffset(groupAnimation,baseAnimation);
                    break;
                case AnimationType.UV_SCALE:
                    UVAnimationScale(groupAnimation, baseAnimation);
                    break;
                case AnimationType.PATH:
                    PathTo(groupAnimation,baseAnimation);
                    break;
                case AnimationType.SCALE_DISAPPEAR:
                    playDisapplearScaleAni(groupAnimation, baseAnimation);
                    break;
				default:
					break;
            }
        }
    }

    /// <summary>
    /// 旋转
    /// </summary>
    /// <returns>The turn.</returns>
    /// <param name="baseAnimation">Base animation.</param>
    private IEnumerator RotateTo(WidgetGroupAnimation groupAnimation, WidgetBaseAnimation baseAnimation)
    {

        // Any tween on the root leads to stopping its rotate tweens, followed by a short wait, so
        // the new rotation does not run beside an old one.
        if (iTween.HasTweens(this.gameObject))
        {
            iTween.Stop(this.gameObject, AnimationType.ROTATE.ToString().ToLower());
            //防止重复执行导致动作失效
            yield return new WaitForSeconds(0.01f);
        }
        //设置对象旋转修改为参数local修改，及修改localEulerAngles属性
        transform.localEulerAngles = (Vector3)baseAnimation.startValue;
        // RotateBy takes its amount in whole turns, so degrees are divided by 360. Example: an end
        // value of (0,90,0) gives (0,0.25,0), a quarter turn added to the start angles.
        Vector3 endValue = new Vector3(baseAnimation.endValue.x / 360, baseAnimation.endValue.y / 360, baseAnimation.endValue.z / 360);
        // The widget is shown only after the start pose is set.
        AppareWidget();

        Hashtable animationParams = new Hashtable();
        animationParams.Add("amount", endValue);
        animationParams.Add("time", groupAnimation.duration);
        animationParams.Add("delay", groupAnimation.delayTime);
        animationParams.Add("islocal", true);
        animationParams.Add("easetype", baseAnimation.easeType);
        animationParams.Add("looptype", baseAnimation.loopType);
        animationParams.Add("repeatcount", baseAnimation.repeatCount);
        // iTween sends this message to oncompletetarget, so completion comes back into
        // AnimationOnComplete on this component.
        animationParams.Add("oncomplete", "AnimationOnComplete");
        animationParams.Add("oncompletetarget", gameObject);


        iTween.RotateBy(gameObject, animationParams);
    }

    /// <summary>
    /// 图片位置
    /// </summary>
    /// <param name="baseAnimation">Base animation.</param>
    private void PositionTo(WidgetGroupAnimation groupAnimation, WidgetBaseAnimation baseAnimation)
    {
        //calculate start&end position according to scale value
        Vector2 themeImageSize = MyISARUnity.themeImageSize;
        // Theme-image pixel coordinates are converted to AR units by
        // arThemeSize*10/themeImageSize; x and y both use the width ratio, and z uses the height
        // ratio. Example: AR size (1,0.75) and image (1000,750) give 0.01 on each axis, so
        // (200,0,-100) becomes (2,0,-1).
        Vector2 arThemeSize = MyISARUnity.arThemeSize;
        Vector3 scaleValue = new Vector3(arThemeSize.x * 10 / themeImageSize.x, arThemeSize.x * 10 / themeImageSize.x, arThemeSize.y * 10 / themeImageSize.y);
        Vector3 actualStartValue = Vector3.Scale((Vector3)baseAnimation.startValue, scaleValue);
        Vector3 actualEndValue = Vector3.Scale((Vector3)baseAnimation.endValue, scaleValue);
        
        // The root jumps to the start point before being shown, so it does not appear at its old
        // place.
        gameObject.transform.localPosition = actualStartValue;
        AppareWidget();

        Hashtable animationParams = new Hashtable();
        animationParams.Add("position", actualEndValue);
        animationParams.Add("time", groupAnimation.duration);
        animationParams.Add("delay", groupAnimation.delayTime);
        animationParams.Add("islocal", true);
        animationParams.Add("easetype", baseAnimation.easeType);
        animationParams.Add("looptype", baseAnimation.loopType);
        animationParams.Add("repeatcount", baseAnimation.repeatCount);
        animationParams.Add("oncomplete", "AnimationOnComplete");
        animationParams.Add("oncompletetarget", gameObject);
       
        iTween.MoveTo(gameObject, animationParams);
    }

    /// <summary>
    /// Colors to.
    /// </summary>
    /// <param name="baseAnimation">Base animation.</param>
    private void ColorTo(WidgetGroupAnimation groupAnimation, WidgetBaseAnimation baseAnimation)
    {
        // Models and lights report completion at once without a color tween.
        if (widget.widgetType != Widget_Type.MODEL && widget.widgetType != Widget_Type.LIGHT)
        {
            //2015_0630专门处理非归位animation
            if (!isDisappearAnimationsPlaying) {
                // Colors are stored as 0–255 and cast from Vector4. Example: (255,128,0,255)
                // becomes (1,0.502,0,1). During disappearing the start color is not set, so the
                // fade begins from the current color.
                Color startColor = (Color)(baseAnimation.startValue / 255);
                widget.widgetObject.GetComponent<Renderer>().material.color = startColor;   
            }

            Color endColor = (Color)(baseAnimation.endValue / 255);
            AppareWidget();

            Hashtable animationParams = new Hashtable();
            animationParams.Add("color", endColor);
            animationParams.Add("time", groupAnimation.duration);
            animationParams.Add("delay", groupAnimation.delayTime);
            animationParams.Add("easetype", baseAnimation.easeType);
            animationParams.Add("looptype", baseAnimation.loopType);
            animationParams.Add("repeatcount", baseAnimation.repeatCount);
            animationParams.Add("oncomplete", "AnimationOnComplete");
            animationParams.Add("oncompletetarget", gameObject);
            // The color tween runs on the display object, while completion still goes to the root.
            iTween.ColorTo(widget.widgetObject, animationParams);
        }
        else
        {
            //3d model 暂时不做透明度
            AnimationOnComplete();
        }
    }

    private void playDisapplearScaleAni(WidgetGroupAnimation groupAnimation, WidgetBaseAnimation baseAnimation)
    {
        //不可见AR disappear动作display出现问题 .
        AppareWidget();
        // A zero start value counts as one. Example: widgetScale (-1,1,-1) with a zero start gives
        // a start of (-1,1,-1).
        Vector3 startScale = Vector3.Scale( baseAnimation.startValue == Vector4.zero ? Vector4.one :baseAnimation.startValue , widget.widgetScale);
        Vector3 endScale = Vector3.Scale(baseAnimation.endValue,widget.widgetScale);
        widget.widgetObject.transform.localScale = startScale;
        Hashtable animationParams = new Hashtable();
        animationParams.Add("time", groupAnimation.duration);
        animationParams.Add("delay", groupAnimation.delayTime);
        // ScaleBy multiplies the current scale, so each axis shrinks to 1%. Example: (-1,1,-1)
        // ends at (-0.01,0.01,-0.01).
        animationParams.Add("x", 0.01f);
        animationParams.Add("y", 0.01f);
        animationParams.Add("z", 0.01f);
        animationParams.Add("oncompletetarget", gameObject);
        animationParams.Add("oncomplete", "ScaleDisappearAnimationOnComplete");
        iTween.ScaleBy(widget.widgetObject, animationParams);
    }

    /// <summary>
    /// The scale is restored for the next appearance and the renderer is hidden, so the widget is
    /// out of sight at full size.
    /// </summary>
    private void ScaleDisappearAnimationOnComplete() {
        widget.widgetObject.transform.localScale = widget.widgetScale;
        widget.widgetObject.GetComponent<Renderer>().enabled = false;
        AnimationOnComplete();
    }
    /// <summary>
    /// Scales to.
    /// </summary>
    /// <param name="baseAnimation">Base animation.</param>
    private IEnumerator ScaleTo(WidgetGroupAnimation groupAnimation, WidgetBaseAnimation baseAnimation)
    {
        //防止再次触发时候执行scale组件的非第一次动作
        if (iTween.HasTweens(this.gameObject))
        {
            // Models scale the root and other types scale the display object, so the stop, the
            // start pose and the tween all act on the same target.
            if (widget.widgetType == Widget_Type.MODEL)
            {
                iTween.Stop(this.gameObject, AnimationType.SCALE.ToString().ToLower());
            }
            else
            {
                iTween.Stop(widget.widgetObject, AnimationType.SCALE.ToString().ToLower());
            }
            yield return new WaitForSeconds(0.01f);
        }

        // Multiplying by widgetScale keeps the mirroring from initialization. Example: start
        // (0.5,0.5,0.5) with widgetScale (-2,2,-2) gives (-1,1,-1).
        Vector3 startScale = ISARVector3.nonzero(Vector3.Scale(baseAnimation.startValue, widget.widgetScale));
        Vector3 endScale = ISARVector3.nonzero(Vector3.Scale(baseAnimation.endValue, widget.widgetScale));
        if (widget.widgetType == Widget_Type.MODEL)
        {
            this.transform.localScale = startScale;
        }
        else
        {
            widget.widgetObject.transform.localScale = startScale;
            
        }
        //必须方法serScale方法下面
        AppareWidget();

        Hashtable animationParams = new Hashtable();
        animationParams.Add("scale", endScale);
        animationParams.Add("time", groupAnimation.duration);
        animationParams.Add("delay", groupAnimation.delayTime);
        animationParams.Add("easetype", baseAnimation.easeType);
        animationParams.Add("looptype", baseAnimation.loopType);
        animationParams.Add("repeatcount", baseAnimation.repeatCount);
        // This tween has no oncomplete; a timer of delay plus duration calls AnimationOnComplete
        // instead. Example: delay 1 and duration 2 report after 3 s.
        StartCoroutine(AnimationScaleOnComplete(groupAnimation.delayTime + groupAnimation.duration));


        if (widget.widgetType == Widget_Type.MODEL)
        {
            iTween.ScaleTo(this.gameObject, animationParams);
        }
        else
        {
            iTween.ScaleTo(widget.widgetObject, animationParams);
        }
    }

    /// <summary>
    /// Applies the value to the same object that ScaleTo scales for the widget's type.
    /// </summary>
    public void AnimationScaleOnUpdate(Vector3 newValue)
    {
        if (widget.widgetType == Widget_Type.MODEL)
        {
            this.gameObject.transform.localScale = newValue;
        }
        else
        {
            widget.widgetObject.transform.localScale = newValue;
        }
    }

    private IEnumerator AnimationScaleOnComplete(float duration)
    {
        yield return new WaitForSeconds(duration);

        AnimationOnComplete();
    }

    /// <summary>
    /// makeAnimation marks a group made as it starts; a disappear group counts as made only once its delay
    /// and duration are over, so the first group to end does not destroy the widget while others still run.
    /// </summary>
    private IEnumerator DisappearAnimationOnComplete(WidgetGroupAnimation groupAnimation)
    {
        groupAnimation.isMadeAnimation = false;
        // In the disappear path delayTime equals the start time. Example: startTime 1 and duration
        // 0.5 mark the group done after 1.5 s.
        yield return new WaitForSeconds(groupAnimation.delayTime + groupAnimation.duration);
        groupAnimation.isMadeAnimation = true;
        AnimationOnComplete();
    }

    /// <summary>
    /// Areaclips to.
    /// </summary>
    /// <param name="baseAnimation">Base animation.</param>
    /// 	like cutting board
    private void UVAnimationCutTo(WidgetGroupAnimation groupAnimation, WidgetBaseAnimation baseAnimation)
    {

        // x and y are UV offsets and only set the direction; z and w are the visible area, and
        // only the area's y change moves the root.
        Vector2 startValue = new Vector2(baseAnimation.startValue.x, baseAnimation.startValue.y);
        Vector2 endValue = new Vector2(baseAnimation.endValue.x, baseAnimation.endValue.y);

        Vector2 startAreaValue = new Vector2(baseAnimation.startValue.z, baseAnimation.startValue.w);
        Vector2 endAreaValue = new Vector2(baseAnimation.endValue.z, baseAnimation.endValue.w);

		float offsetY = endAreaValue.y - startAreaValue.y;
        // Reached through makeAnimation only with CUT, so the direction is -1 when the start y is
        // above the end y, otherwise 1.
        int directValue = startValue.y > endValue.y ? ( baseAnimation.animationType == AnimationType.UV_ANIMATION_ERASE ? 1 : -1) : (baseAnimation.animationType == AnimationType.UV_ANIMATION_ERASE ? -1 : 1);
		float moveOffsetScale = offsetY * 10;
		
		AppareWidget();
        // Example: area y from 0.5 to 1.0, widgetScale.z 1 and equal offsets give 0.5 × 5 × 1 =
        // 2.5, so the root starts 2.5 above the root z and slides back.
        Vector3 startPosition = new Vector3(widget.widgetRootPosition.x, widget.widgetRootPosition.y, widget.widgetRootPosition.z + Mathf.Abs(widget.widgetScale.z * offsetY) * moveOffsetScale * directValue );
        transform.localPosition = startPosition;
        Vector3 endPosition = widget.widgetRootPosition;

        Hashtable animationParams = new Hashtable();
        animationParams.Add("position", endPosition);
        animationParams.Add("time", groupAnimation.duration);
        animationParams.Add("delay", groupAnimation.delayTime);
        animationParams.Add("islocal", true);
        animationParams.Add("easetype", baseAnimation.easeType);
        animationParams.Add("looptype", baseAnimation.loopType);
        animationParams.Add("repeatcount", baseAnimation.repeatCount);
        animationParams.Add("oncomplete", "AnimationOnComplete");
        animationParams.Add("oncompletetarget", gameObject);
        iTween.MoveTo(gameObject, animationParams);
    }

    /// <summary>
    /// Uvs to.
    /// </summary>
    /// <param name="baseAnimation">Base animation.</param>
    private void UVAnimationTo(WidgetGroupAnimation groupAnimation, WidgetBaseAnimation baseAnimation)
    {
		// Runs up to four tweens at once: UV offset, UV area scale, display-object scale and root
		// position. Only the last, the root move, reports completion.
		Vector2 startValue = new Vector2(baseAnimation.startValue.x, baseAnimation.startValue.y  );
		Vector2 endValue = new Vector2(baseAnimation.endValue.x, baseAnimation.endValue.y );
        
		Vector2 startAreaValue = new Vector2(baseAnimation.startValue.z,baseAnimation.startValue.w);
		Vector2 endAreaValue = new Vector2(baseAnimation.endValue.z, baseAnimation.endValue.w);

		float  offsetX = endAreaValue.x - startAreaValue.x;
		float offsetY = endAreaValue.y - startAreaValue.y;
		// The display object starts at the starting area's fraction of full scale on x and z, with
		// y unchanged, and grows to full scale.
		Vector3 startWidgetScale = ISARVector3.nonzero( new Vector3(startAreaValue.x * widget.widgetScale.x,widget.widgetScale.y,startAreaValue.y*widget.widgetScale.z));
		Vector3 endWidgetScale = ISARVector3.nonzero(widget.widgetScale);

        // Reached through makeAnimation only with ERASE, so each direction is 1 when the start
        // offset is above the end offset, otherwise -1.
        int directValueX = startValue.x > endValue.x ? (baseAnimation.animationType == AnimationType.UV_ANIMATION_ERASE ? 1 : -1) : (baseAnimation.animationType == AnimationType.UV_ANIMATION_ERASE ? -1 : 1);
        int directValueY = startValue.y > endValue.y ? (baseAnimation.animationType == AnimationType.UV_ANIMATION_ERASE ? 1 : -1) : (baseAnimation.animationType == AnimationType.UV_ANIMATION_ERASE ? -1 : 1);
		float moveOffsetXScale = offsetX * 10 / 2;
		float moveOffsetYScale = offsetY * 10 / 2;

		// Example: area x from 0.5 to 1, widgetScale.x 2 and equal offsets give |2×0.5| × 2.5 ×
		// -1, so the root starts 2.5 to the left of its root x.
		Vector3 startPosition = new Vector3(widget.widgetRootPosition.x + Mathf.Abs(widget.widgetScale.x * offsetX) * moveOffsetXScale * directValueX, widget.widgetRootPosition.y, widget.widgetRootPosition.z + Mathf.Abs(widget.widgetScale.z * offsetY) * moveOffsetYScale * directValueY );
		Vector3 endPosition = widget.widgetRootPosition;

		widget.widgetObject.transform.localScale = startWidgetScale;
		transform.localPosition = startPosition;
		
        AppareWidget();
		// The offset tween is skipped when the offsets are equal.
		if (!startValue.Equals(endValue)) {
			Hashtable UVvalueParams = new Hashtable();
			UVvalueParams.Add ("from", startValue);
			UVvalueParams.Add ("to", endValue);
			UVvalueParams.Add ("time", groupAnimation.duration);
			UVvalueParams.Add ("delay", groupAnimation.delayTime);
			UVvalueParams.Add ("easetype", baseAnimation.easeType);
			UVvalueParams.Add ("looptype", baseAnimation.loopType);
			UVvalueParams.Add ("repeatcount", baseAnimation.repeatCount);
			// iTween sends each step's value by name to these handlers, which write it into the
			// material.
			UVvalueParams.Add ("onupdate", "AnimationOnUpdate_UV_offset");
			UVvalueParams.Add ("oncompletetarget", gameObject);
			iTween.ValueTo (gameObject, UVvalueParams);
		}
		Hashtable UVareaValueParams = new Hashtable();
		UVareaValueParams.Add ("from", startAreaValue);
		UVareaValueParams.Add ("to", endAreaValue);
		UVareaValueParams.Add ("time", groupAnimation.duration);
		UVareaValueParams.Add ("delay", groupAnimation.delayTime);
		UVareaValueParams.Add ("easetype", baseAnimation.easeType);
		UVareaValueParams.Add ("looptype", baseAnimation.loopType);
		UVareaValueParams.Add ("repeatcount", baseAnimation.repeatCount);
		UVareaValueParams.Add ("onupdate", "AnimationOnUpdate_UV_scale");
		UVareaValueParams.Add ("oncompletetarget", gameObject);
		iTween.ValueTo (gameObject, UVareaValueParams);

		Hashtable widgetUVScaleParams = new Hashtable();
		widgetUVScaleParams.Add ("scale", endWidgetScale);
		widgetUVScaleParams.Add("time", groupAnimation.duration);
		widgetUVScaleParams.Add("delay", groupAnimation.delayTime);
		widgetUVScaleParams.Add("islocal", true);
		widgetUVScaleParams.Add("easetype", baseAnimation.easeType);
		widgetUVScaleParams.Add("looptype", baseAnimation.loopType);
		widgetUVScaleParams.Add("repeatcount", baseAnimation.repeatCount);
		widgetUVScaleParams.Add("oncompletetarget", gameObject);
		iTween.ScaleTo(widget.widgetObject, widgetUVScaleParams);

		Hashtable widgetUVPositionParams = new Hashtable();
		widgetUVPositionParams.Add("position", endPosition);
		widgetUVPositionParams.Add("time", groupAnimation.duration);
		widgetUVPositionParams.Add("delay", groupAnimation.delayTime);
		widgetUVPositionParams.Add("islocal", true);
		widgetUVPositionParams.Add("easetype", baseAnimation.easeType);
		widgetUVPositionParams.Add("looptype", baseAnimation.loopType);
		widgetUVPositionParams.Add("repeatcount", baseAnimation.repeatCount);
		widgetUVPositionParams.Add("oncomplete", "AnimationOnComplete");
		widgetUVPositionParams.Add("oncompletetarget", gameObject);
		iTween.MoveTo(gameObject, widgetUVPositionParams);
    }

    /// <summary>
    /// Uvs the animationoffset.
    /// </summary>
    /// <param name="baseAnimation">Base animation.</param>
    private void UVAnimationOffset(WidgetGroupAnimation groupAnimation, WidgetBaseAnimation baseAnimation)
    {
        // Only x and y of the stored vectors are used. With equal offsets no tween starts, so this
        // animation never calls AnimationOnComplete.
        Vector2 startValue = (Vector2)baseAnimation.startValue;
        Vector2 endValue = (Vector2)baseAnimation.endValue;

        AppareWidget();
        if (!startValue.Equals(endValue))
        {
            Hashtable animationParams = new Hashtable();
            animationParams.Add("from", startValue);
            animationParams.Add("to", endValue);
            animationParams.Add("time", groupAnimation.duration);
            animationParams.Add("delay", groupAnimation.delayTime);
            animationParams.Add("easetype", baseAnimation.easeType);
            animationParams.Add("looptype", baseAnimation.loopType);
            animationParams.Add("repeatcount", baseAnimation.repeatCount);
			animationParams.Add ("onupdate", "AnimationOnUpdate_UV_offset");
            animationParams.Add("oncomplete", "AnimationOnComplete");
            animationParams.Add("oncompletetarget", gameObject);
            iTween.ValueTo(gameObject, animationParams);
        }
    }

    /// <summary>
    /// Uvs the animationscale.
    /// </summary>
    /// <param name="baseAnimation">Base animation.</param>
    private void UVAnimationScale(WidgetGroupAnimation groupAnimation, WidgetBaseAnimation baseAnimation)
    {
        Vector2 startValue = (Vector2)baseAnimation.startValue;
        Vector2 endValue = (Vector2)baseAnimation.endValue;

        AppareWidget();

        Hashtable animationParams = new Hashtable();
        animationParams.Add("from", startValue);
        animationParams.Add("to", endValue);
        animationParams.Add("time", groupAnimation.duration);
        animationParams.Add("delay", groupAnimation.delayTime);
        animationParams.Add("easetype", baseAnimation.easeType);
        animationParams.Add("looptype", baseAnimation.loopType);
        animationParams.Add("repeatcount", baseAnimation.repeatCount);
		animationParams.Add ("onupdate", "AnimationOnUpdate_UV_scale");
        animationParams.Add("oncomplete", "AnimationOnComplete");
        animationParams.Add("oncompletetarget", gameObject);
        iTween.ValueTo(gameObject, animationParams);
    }

    /// <summary>
    /// Paths to.
    /// </summary>
    /// <param name="baseAnimation">Base animation.</param>
    private void PathTo(WidgetGroupAnimation groupAnimation, WidgetBaseAnimation baseAnimation)
    {
        // paths must hold at least one point, because the first point becomes the start position.
        Vector3[] tempVectorArray = new Vector3[baseAnimation.paths.Length];
        for (int i = 0; i < tempVectorArray.Length; i++) {
            Vector3 oneppoint = baseAnimation.paths[i];

            //calculate points position of path animation according to scale value
            Vector2 themeImageSize = MyISARUnity.themeImageSize;
            Vector2 arThemeSize = MyISARUnity.arThemeSize;
            // The same theme-to-AR factor as PositionTo is applied to every point.
            Vector3 scaleValue = new Vector3(arThemeSize.x * 10 / themeImageSize.x, arThemeSize.x * 10 / themeImageSize.x, arThemeSize.y * 10 / themeImageSize.y);
            // Scale multiplies the local copy in place, axis by axis.
            oneppoint.Scale(scaleValue);

            tempVectorArray[i] = oneppoint;
        }
        if (tempVectorArray != null) {
			AppareWidget ();

			this.gameObject.transform.localPosition = tempVectorArray [0];

			Hashtable animationParams = new Hashtable ();

			animationParams.Add ("path", tempVectorArray);
			animationParams.Add ("time", groupAnimation.duration);
			animationParams.Add ("delay", groupAnimation.delayTime);
			animationParams.Add ("easetype", baseAnimation.easeType);
			animationParams.Add ("looptype", baseAnimation.loopType);
			animationParams.Add ("repeatcount", baseAnimation.repeatCount);
			animationParams.Add ("islocal", true);
			animationParams.Add ("oncomplete", "AnimationOnComplete");
			animationParams.Add ("oncompletetarget", gameObject);
			iTween.MoveTo (gameObject, animationParams);
		}
    }
    #endregion

    /// <summary>
    /// 动画执行结束动作
    /// </summary>
    public void AnimationOnComplete() {
        // Both branches can run in the same call when both flags are set.
        if (isAppearAnimationsPlaying)
        {
            if (widget.widgetActionType == ActionType.ALBUM && widget.autoPlay)
            {
                PhotoLoopBehaviour photoLoopPlayer = widget.widgetObject.GetComponent<PhotoLoopBehaviour>();
                if (photoLoopPlayer)
                {
                    // Album widgets with autoplay are told to get their photo loop ready once an
                    // appear animation completes.
                    photoLoopPlayer.prepearPlay = true;
                }
            }
            bool allAnimationCompleted = true;

			// Groups are marked made when they start, so this passes once every group has started
			// and one of their animations then reports completion.
			for (int i = 0; i < widget.widgetAnimations.Count; i++) {
				WidgetGroupAnimation oneGroupAnimation = widget.widgetAnimations[i];
				if (!oneGroupAnimation.isMadeAnimation) {
					allAnimationCompleted = false;
					break;
                } 
            }
            if (allAnimationCompleted)
            {
                // Clearing the flag reports to the page manager only once per appearance.
                isAppearAnimationsPlaying = false;
                ISARPageManager pageManager = (ISARPageManager)transform.parent.gameObject.GetComponent(typeof(ISARPageManager));
                if (pageManager)
                {
                    pageManager.WidgetAppearAnimationComplete();
                }
            }
        }

        if (isDisappearAnimationsPlaying)
        {
            bool allAnimationCompleted = true;
            // An unbuilt widget counts as done, so the teardown still runs.
            if (widget.isInitialized)
            {
                for (int i = 0; i < widget.widgetDisappearAniamtions.Count; i++)
                {
                    WidgetGroupAnimation oneGroupAnimation = widget.widgetDisappearAniamtions[i];
                    if (!oneGroupAnimation.isMadeAnimation)
                    {
                        allAnimationCompleted = false;
                        break;
                    }
                }
            }
			if (allAnimationCompleted)
            {
                isDisappearAnimationsPlaying = false;
                // The partial teardown resets the widget for a later appearance.
                DestoryWidgetObject(false);
            }
        }
    }

    public void AnimationOnUpdate_UV_offset (Vector2 newValue)
    {
		// Renderer.material gives this renderer its own material instance, so other users of the
		// source material are not changed.
		widget.widgetObject.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", newValue);
    }

	public void AnimationOnUpdate_UV_scale (Vector2 newValue)
	{
		widget.widgetObject.GetComponent<Renderer>().material.SetTextureScale("_MainTex", newValue);
	}
    #region Common
    /// <summary>
    /// show wiget
    /// </summary>
    private void AppareWidget() {
        // Models and lights are never hidden by initialization, so there is nothing to show.
        if (widget.widgetType == Widget_Type.MODEL || widget.widgetType == Widget_Type.LIGHT)
        {
            return;
        }
        if (!widget.widgetObject.GetComponent<Renderer>().enabled)
        {
            widget.widgetObject.GetComponent<Renderer>().enabled = true;
        }
    }

    /// <summary>
    /// 销毁widget，
    /// </summary>
    /// <param name="destoryAll">If set to <c>true</c> destory all.</param>
    public void DestoryWidgetObject(bool destoryAll)
    {

        //判断该组件是否在执行自动播放组件动画，有的话停止执行
        CancelWidgetTriggerAnimation();

        // Stops all tweens on the root and its children before any object is destroyed.
        iTween.Stop(gameObject, true);
        // When nothing was built, the flags are cleared, the GameObject is hidden and the page is
        // told that disappearing finished, without freeing anything.
        if (!widget.isInitialized && !destoryAll)
        {
			widget.isInitializing = false;
			isAppearAnimationsPlaying = false;
			isDisappearAnimationsPlaying = false;
			gameObject.SetActive(false);
            ISARPageManager pageManager = (ISARPageManager)transform.parent.gameObject.GetComponent(typeof(ISARPageManager));
			if( pageManager )
				pageManager.WidgetDisappearAnimationCompleted();			
            return;
        }

        //free all
        switch (widget.widgetType)
        {
            case Widget_Type.MUSIC:
                ISARMusicPlayer musicPlayer = widget.widgetObject.GetComponent<ISARMusicPlayer>();
				// A full teardown clears the player's continue-play flag.
				if (musicPlayer && destoryAll) {
					musicPlayer.mContinuePlay = false;
				}
                break;
            case Widget_Type.GIFIMAGE:
                GIFPlayBehaviour gifplayer = widget.widgetObject.GetComponent<GIFPlayBehaviour>();
                if (gifplayer)
                {
                    gifplayer.DeinitGifPlayer();
                }
                break;
            case Widget_Type.MODEL:
                if (widget.modelRequest != null)
                {
                    widget.modelRequest.Dispose();
                    widget.modelRequest = null;
                }
                break;
        }

        if (destoryAll)
        {
            // A full teardown frees the textures, the display object when it was built, the model
            // object and the model asset bundle. Unloading with true also destroys objects loaded
            // from the bundle.
            widget.DestoryAllWidgetData();
            if (widget.widgetTexture != null)
            {
                if (widget.widgetType != Widget_Type.REDPACKET)         // if widget is redpacket, don't destroy the widgetTexture
                {
                    Destroy(widget.widgetTexture);
                }
                widget.widgetTexture = null;
            }
            if (widget.fastWidgetTexture != null)
            {
                Destroy(widget.fastWidgetTexture);
                widget.fastWidgetTexture = null;
            }
            if (widget.isInitialized)
            {
                Destroy(widget.widgetObject);

                widget.widgetObject = null;
            }
            //destory all model data
            if (widget.modelObject != null) {
                DestroyImmediate(widget.modelObject);
                widget.modelObject = null;
            }
            //destory all assetbundle 
            if (widget.modelAssetBundle != null) {
                widget.modelAssetBundle.Unload(true);
                widget.modelAssetBundle = null;
            }

        }
        else if (widget.isInitialized)
        {
            // Other types lose their display object. A music object with continue-play stays
            // alive: its alpha is reset to 1, it is hidden, it is added once to the theme
            // manager's list, and isInitMusic lets initialization reuse it.
            if (widget.widgetType != Widget_Type.MUSIC) {
                Destroy(widget.widgetObject);
                widget.widgetObject = null;
            }
			else{
				ISARMusicPlayer musicPlayer = widget.widgetObject.GetComponent<ISARMusicPlayer>();
				if (musicPlayer) {
					if(!musicPlayer.mContinuePlay) {
						Destroy(widget.widgetObject);
						widget.widgetObject = null;
						widget.isInitMusic = false;
					}
					else {
						Color tempColor = widget.widgetObject.GetComponent<Renderer>().material.color;
						tempColor.a = 1;
						widget.widgetObject.GetComponent<Renderer>().material.color = tempColor;
						widget.widgetObject.SetActive(false);
						widget.isInitMusic = true;
						if (ISARThemeDerivedManager.Instance.continueMusicObjects.IndexOf(widget.widgetObject) < 0)
							ISARThemeDerivedManager.Instance.continueMusicObjects.Add(widget.widgetObject);
					}
				}
			}
        }
        // Any exception from starting the reset coroutine is ignored.
        if (!destoryAll)
        {
            try
            {
                this.StartCoroutine(ResetWidgetDataStatus());
            }
            catch (Exception) { }
        }
        else
        {
            // After a full teardown the field is null even when nothing was built.
            widget.widgetObject = null;
        }

    }

    /// <summary>
    /// Reached only from the partial teardown, where isInitialized is already true, so the guarded
    /// part always runs there.
    /// </summary>
    private IEnumerator ResetWidgetDataStatus()
    {
		isAppearAnimationsPlaying = false;

		isDisappearAnimationsPlaying = false;

		// The root scale goes back to one before the next initialization applies the start scale.
		transform.localScale = Vector3.one;
        if (widget != null && widget.isInitialized) {
            widget.isInitialized = false;
			widget.isInitializing = false;
			for (int i = 0; i < widget.widgetAnimations.Count; i++) {
				WidgetGroupAnimation appearAnimation = widget.widgetAnimations[i];
				appearAnimation.isMadeAnimation = false;
			}
			for (int i = 0; i < widget.widgetDisappearAniamtions.Count; i++) {
				WidgetGroupAnimation disappearAnimation = widget.widgetDisappearAniamtions[i];
				disappearAnimation.isMadeAnimation = false;
			}
            // The reload must finish before SetActive(false), because deactivating the GameObject
            // stops this coroutine.
            yield return StartCoroutine(widget.ReloadWidgetObject());
            gameObject.SetActive(false);
            ISARPageManager pageManager = (ISARPageManager)transform.parent.gameObject.GetComponent(typeof(ISARPageManager));
			if( pageManager )
				pageManager.WidgetDisappearAnimationCompleted();
        }
    }
    /// <summary>
    /// Widgets the loaded completed.
    /// </summary>
    /// <param name="mWidget">M widget.</param>
    public virtual void WidgetLoadedCompleted(ISARWidget mWidget) { 
    }
    /// <summary>
    /// Widgets the reload completed.
    /// </summary>
    /// <param name="mWidget">M widget.</param>
    public virtual void WidgetReloadCompleted(ISARWidget mWidget) { }

    /// <summary>
    /// Raises the Destrow Widget Data event.
    /// </summary>
    public virtual void DestroyWidgetData() { }

    /// <summary>
    /// Builds a clone of the widget object under the root at the given position without running
    /// initializationWidget, and stores the position in initLoc.
    /// </summary>
    public void ShowWatchComponentDialog(Vector3 pos) 
    {
        if (widget != null)
        {
            widget.LoadWatchDialog();

            gameObject.transform.localEulerAngles = widget.widgetRootRotate;
        }
        gameObject.name = widget.widgetID;

		widget.widgetObject = UnityEngine.Object.Instantiate(widget.widgetObject) as GameObject;
		widget.widgetObject.transform.parent = transform;
		widget.isLoaded = true;

        gameObject.transform.localPosition = pos;

        initLoc = pos;
    }
    #endregion

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    void OnDestroy() {
		// Coroutines are stopped first, so no loader or reset runs during teardown; the full
		// teardown itself starts no coroutine.
		StopAllCoroutines();

        // The delegates are cleared after the teardown, so they no longer hold this component.
        DestoryWidgetObject (true);
		widget.widgetLoadedCompletedHandle = null;
		widget.iOSTextureLoadFailedHander = null;
		widget.destroyWidgetData = null;
		widget.widgetReloadCompleted = null;
		widget =null;
    }

#region Add Method

    /// <summary>
    /// modelSize assignment 
    /// </summary>
    /// <param name="obj"></param>
    void modelSizeHandler(ref GameObject obj)
    {
        // Without a BoxCollider on the model nothing is changed.
        BoxCollider _collider = obj.GetComponent<BoxCollider>();
        if (_collider == null) { return; }

        Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
        if (obj.GetComponent<Renderer>() != null)
        {
            // The object's own renderer is appended to the child renderers.
            Array.Resize(ref renderers, renderers.Length + 1);
            renderers[renderers.Length - 1] = obj.GetComponent<Renderer>();
        }
        // Rotation and position are reset for the measurement, so world bounds line up with the
        // model's axes around the origin; both are restored at the end.
        Quaternion curRotation = obj.transform.rotation;
        // Rotate bounds according to the orientation of the game object
        obj.transform.rotation = Quaternion.Euler(0, 0, 0);
        Vector3 curPos = obj.transform.position;
        obj.transform.position = Vector3.zero;
        // The extents start at 0, so the box always includes the pivot. Example: a renderer
        // spanning x 1 to 3 gives minX 0 and maxX 3.
        float maxX = 0;
        float minX = 0;
        float maxY = 0;
        float minY = 0;
        float maxZ = 0;
        float minZ = 0;

        foreach (Renderer render in renderers)
        {
            // Get local space bounding box of this object
            Vector3 max = render.bounds.max;
            Vector3 min = render.bounds.min;
            // Update our min and max using the bounds and transform position, but using local min and max
            maxX = Mathf.Max(maxX, max.x);
            maxY = Mathf.Max(maxY, max.y);
            maxZ = Mathf.Max(maxZ, max.z);
            minX = Mathf.Min(minX, min.x);
            minY = Mathf.Min(minY, min.y);
            minZ = Mathf.Min(minZ, min.z);
        }
        // Rotate the object around a pivot point from the mesh attached to the game object
        Vector3 objScale = obj.transform.localScale;
        // Dividing by the local scale turns world sizes into collider units. Example: x from 0 to
        // 3 at scale 2 gives a center of 0.75 and a size of 1.5.
        Vector3 center = new Vector3((maxX + minX) / 2, (maxY + minY) / 2, (maxZ + minZ) / 2) - obj.transform.position;
        _collider.center = new Vector3(center.x / objScale.x, center.y / objScale.y, center.z / objScale.z);
        _collider.size = new Vector3((maxX - minX) / objScale.x, (maxY - minY) / objScale.y, (maxZ - minZ) / objScale.z);
        obj.transform.rotation = curRotation;
        obj.transform.position = curPos;
    }
#endregion

}
