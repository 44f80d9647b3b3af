/*
 * Runs a paged theme described by JSON. It reads the topic picture settings, creates one ARPage
 * object per page under this object, plays one page at a time, and changes pages on vertical
 * swipes or on a timed auto-paging coroutine. Setup calls ISARThemeStart, then LoadThemeData,
 * which reads the picture info and loads page 0; PlayPage then loads the following page, so pages
 * arrive one after another. A page change goes through JumpToPageWithPageID, which records
 * willPlayPageID and asks the current page to disappear; PageDisappearAnimationComplated or
 * PageLoadCompleted then plays the target once it has loaded. currentPage, willPlayPageID,
 * isPlayingPage and pagesArray are shared by the touch, auto-paging and callback paths.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class ISARThemeManager : MonoBehaviour
{
    public GameObject mImageWidgetObject;
    public GameObject GifWidgetObject;
    public GameObject VideoWidgetObject;
    public GameObject TransparentVideoObject;
    public GameObject MusicWidgetObject;
    public GameObject RedPacketWidgetObject;

    string animationInfoString = null;
    /// <summary>
    /// Current candidate location of the theme image; LoadThemeImageAndSetTexture rewrites it to
    /// the fallback URL after a failed request and to the local save path after a remote download.
    /// </summary>
    string themeImageURL;
    /// <summary>
    /// Texture shown on themePlane; OnDestroy destroys it.
    /// </summary>
    Texture2D themeTexture;
    FastTexture2D fastWidgetTexture;

    /// <summary>
    /// Child named "ImageWidget", found in ISARThemeStart; SetThemeImageTexture shows it only while
    /// tracking is lost.
    /// </summary>
    public GameObject themePlane;
    /// <summary>
    /// In UnAR mode this first holds the loaded prefab. SetBlurBackgroundTexture then replaces it
    /// with the instance it creates.
    /// </summary>
    GameObject blurImagePlan;
    /// <summary>
    /// Set from the length of the JSON "pages" array on every LoadPage call, and zero until the
    /// first call.
    /// </summary>
    protected int pageCount;
    /// <summary>
    /// Index of the playing page. PageDisappearAnimationComplated also moves it to a jump target
    /// that is still loading, so CurrentPageManager and CurrentPageObject then return that target.
    /// </summary>
    public int currentPage;
    public JsonData themeData;

    /// <summary>
    /// mTouchStartPos is the screen position where the current touch began. isMoved is set once a
    /// drag moves while more than one page exists, and resetIsMove clears it 0.1 s after release.
    /// </summary>
    Vector2 mTouchStartPos;
    bool isMoved = false;
    bool isMoveJump = false;
    bool isShowedPage = false;		//第一页已显示

    /// <summary>
    /// Write-only switch for touch and auto paging. Turning it off during a drag snaps the current
    /// page back to its rest position, scale and angle.
    /// </summary>
    public bool IsMovePage
    {
        set {
            if (!value && isMoved) {
                if (currentPageGameObject != null) {
                    currentPageGameObject.transform.localPosition = Vector3.zero;
                    currentPageGameObject.transform.localScale = Vector3.one;
                    currentPageGameObject.transform.localEulerAngles = Vector3.zero;
                }
                isMoved = false;
            }
            isMovePage = value;
        }
    }

    /// <summary>
    /// Stays false until a texture reaches SetThemeImageTexture; SetThemeAppear does nothing before
    /// then.
    /// </summary>
    bool mThemeImageIsLoad = false;
    /// <summary>
    /// Copied from the playing page's manager in PlayPage.
    /// </summary>
    bool autoPaging = false;		//当前页面是否自动翻页
	protected bool pagingLoop = false;		//是否页面循环
    /// <summary>
    /// One-shot request set by PlayPage and consumed at the end of Update, which then starts
    /// SetUpAutoPaging.
    /// </summary>
    bool isPreparePaging = false;	//准备自动翻页

    /// <summary>
    /// Seconds SetUpAutoPaging waits before turning the page. It defaults to 10 and is replaced by
    /// the playing page's pagingTime when that page auto-pages.
    /// </summary>
    float pagingTime = 10f;			//自动翻页翻页时间间隔

    /// <summary>
    /// Page position and angle captured when a touch begins; drag offsets are applied relative to
    /// them.
    /// </summary>
    Vector3 pagePos = Vector3.zero;
    Vector3 pageAngle = Vector3.zero;
    /// <summary>
    /// When false, Update ignores touches, JumpToPageWithPageID returns at once and SetUpAutoPaging
    /// does not turn the page.
    /// </summary>
    protected bool isMovePage = true;

    int[] pagingTimes;				//保存各个page的翻页时间

    /// <summary>
    /// Its y position is used as the depth for ScreenToWorldPoint while dragging.
    /// </summary>
    public GameObject cameraObject;
    /// <summary>
    /// resetPosition marks that the first Moved event of a drag has been seen. scrollOffset holds
    /// that event's world z, so the drag offset starts at 0.
    /// </summary>
    bool resetPosition;
    float scrollOffset;

    /// <summary>
    /// Page IDs in page-index order, built once from the JSON on the first LoadPage call.
    /// </summary>
    string[] pageIDsArray;
    /// <summary>
    /// Instantiated page objects in load order. Jumps can load pages out of order, so lookups match
    /// on pageIndex or pageID rather than on list position.
    /// </summary>
    protected List<GameObject> pagesArray = new List<GameObject>();
    protected GameObject currentPageGameObject;

    /// <summary>
    /// ID of the page a pending jump should play; PageDisappearAnimationComplated clears it once
    /// that page plays.
    /// </summary>
    string willPlayPageID;
    /// <summary>
    /// PlayPage returns immediately while this is true.
    /// </summary>
    public bool isPlayingPage;
    /// <summary>
    /// Index of a page requested by a jump that first had to be loaded.
    /// </summary>
    public int wantToPageIndex = -1;
    /// <summary>
    /// Set when a jump target exists but its widgets are still loading; cleared when a page other
    /// than page 0 plays.
    /// </summary>
    protected string willShowPageId = string.Empty;
    /// <summary>
    /// -1 means idle. A jump sets it to 0, and Update then adds frame time and ignores touches
    /// until 0.8 s have passed (about 48 frames at 60 fps).
    /// </summary>
    protected float moveTime = -1f;

    /// <summary>
    /// Finds the AR camera by name; drag handling in Update reads its position.
    /// </summary>
    void Start()
    {
        cameraObject = GameObject.Find("ISARCamera");
        if (cameraObject == null) {
            return;
        }
    }


    /// <summary>
    /// The order of the gates matters. The isMovePage check, the jump cooldown, the paging-support
    /// check and the wait for the disappear animation all return before the auto-paging block at
    /// the end. A pending isPreparePaging request is therefore only acted on in a frame that
    /// reaches the end.
    /// </summary>
    void Update()
    {
        if (!isMovePage) return;
        if (moveTime >= 0) {
            moveTime += Time.deltaTime;
            if (moveTime >= 0.8f) {
                moveTime = -1f;
            }
            return;
        }


        if (!MyISARUnity.isSupportPaging) return;
        if (Input.touchCount == 1
                && MyISARUnity.arStatus == ARThemeStatus.STATUS_LOAD_FINISHED) {
            if (currentPageGameObject != null) {
                // A drag is accepted only after the current page reports that its disappear
                // animation is complete.
                bool canMovePage = currentPageGameObject.GetComponent<ISARPageManager>().PageDisappearAniCom;
                if (!canMovePage)
                    return;
            }

            Touch touch = Input.touches[0];
            switch (touch.phase)
            {
                // A new touch clears the drag state and captures the page transform that later
                // offsets are relative to.
                case TouchPhase.Began:
                    resetPosition = false;
                    scrollOffset = 0;

                    isMoved = false;
                    isMoveJump = false;
                    mTouchStartPos = touch.position;
                    if (currentPageGameObject != null) {
                        pagePos = currentPageGameObject.transform.position;
                        pageAngle = currentPageGameObject.transform.localEulerAngles;
                    }
                    break;
                case TouchPhase.Moved:
                    UtilDebug.Log("moved" + pageCount + ",," + isMoved);
                    // isMoved only becomes true when more than one page exists, so a single-page
                    // theme never moves under a drag.
                    if (!isMoved && pageCount > 1) {
                        isMoved = true;
                    }
                    if (!isMoveJump && currentPageGameObject != null) {
                        // Projects the finger at the camera's height, so the drag distance is
                        // measured along world z.
                        Vector3 screenMoveWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y, cameraObject.transform.position.y));
                        // The first Moved event records the baseline z, which makes xchange 0 on
                        // that frame.
                        if (!resetPosition) {
                            resetPosition = true;
                            scrollOffset = screenMoveWorldPos.z;
                        }
                        Vector2 touchPosition = touch.position;
                        float offsetY = Mathf.Abs(touchPosition.y - mTouchStartPos.y);
                        // The direction is taken each frame from the touch start, not from the
                        // previous frame.
                        bool isUp = (touchPosition.y - mTouchStartPos.y > 0);

                        ISARPageManager.MoveType t = currentPageGameObject.GetComponent<ISARPageManager>().moveType;

                        if (isMoved) {
                            // World z offset since the drag began; the page's z becomes pagePos.z
                            // + xchange. Example: a baseline of 2.0 and a current z of 1.4 give
                            // xchange -0.6.
                            float xchange = screenMoveWorldPos.z - scrollOffset;
                            bool canMove = false;
                            // A downward drag moves the page unless it is on the first page, and
                            // an upward drag unless it is on the last page. Looping lets the last
                            // page move upward, but the first page still does not move on a
                            // downward drag, even though release then wraps to the last page.
                            if (!isUp && currentPage > 0) {//往下滚动
                                currentPageGameObject.transform.position = new Vector3(currentPageGameObject.transform.position.x, currentPageGameObject.transform.position.y, pagePos.z + xchange);
                                canMove = true;
                            }
                            else if (isUp && currentPage < pageCount - 1) {
                                currentPageGameObject.transform.position = new Vector3(currentPageGameObject.transform.position.x, currentPageGameObject.transform.position.y, pagePos.z + xchange);
                                canMove = true;
                            }
                            else if (isUp && currentPage == pageCount - 1 && pagingLoop) {//如果是最后一页，但是可以循环播放的话
                                currentPageGameObject.transform.position = new Vector3(currentPageGameObject.transform.position.x, currentPageGameObject.transform.position.y, pagePos.z + xchange);
                                canMove = true;
                            }
                            // MOVE_SCALE and any move type ordered after it get the shrink effect.
                            if (t >= ISARPageManager.MoveType.MOVE_SCALE) { //需要支持shrink滚动动画
                                if (canMove) {
                                    // Example: xchange 0.5 gives 0.95, while xchange 2 gives 0.8,
                                    // which is clamped to 0.9. The factor never exceeds 1 and is
                                    // applied again on every Moved event. Shrinking therefore
                                    // compounds during the drag and stops once the x scale is no
                                    // longer above 0.2. Release restores the scale.
                                    float scaleValue = 1 - Mathf.Abs(xchange) / 10;
                                    scaleValue = Mathf.Max(scaleValue, 0.9f);
                                    if (currentPageGameObject.transform.localScale.x > 0.2f) {
                                        currentPageGameObject.transform.localScale *= scaleValue;
                                    }
                                    if (t == ISARPageManager.MoveType.MOVE_ROTATE_SCALE) {
                                        // Rotates about y by xchange degrees relative to the angle
                                        // captured when the touch began.
                                        currentPageGameObject.transform.localEulerAngles = new Vector3(currentPageGameObject.transform.localEulerAngles.x, pageAngle.y + xchange, currentPageGameObject.transform.localEulerAngles.z);
                                    }
                                }
                            }
                        }
                    }
                    break;
                // A swipe counts when the horizontal offset is at most half the screen width and
                // the total distance is at least a fifth of the screen height, using integer
                // division. On a 1080x1920 screen that means offsetX ≤ 540 and distance ≥ 384.
                case TouchPhase.Ended:
                    if (isMoved && !isMoveJump) {
                        Vector2 touchPosition = touch.position;
                        float deltaDis = Vector2.Distance(touchPosition, mTouchStartPos);
                        float offsetX = Mathf.Abs(touchPosition.x - mTouchStartPos.x);
                        bool isUp = (touchPosition.y - mTouchStartPos.y > 0);

                        if (offsetX <= Screen.width / 2 && deltaDis >= Screen.height / 5 && pageCount > 1) {
                            // A normal step to the next or previous page; the step past either end
                            // is handled by the looping branches below.
                            if ((isUp && currentPage != pageCount - 1) || (!isUp && currentPage != 0)) {
                                TryToPlayPage(isUp,true);
                            } else if (isUp && currentPage == pageCount - 1 && pagingLoop) {
                                string page_id = GetPageIDWithPageIndex(0);
                                JumpToPageWithPageID(page_id, true);
                            }
                            else if (!isUp && currentPage == 0 && pagingLoop) {
                                string page_id = GetPageIDWithPageIndex(pageCount - 1);
                                JumpToPageWithPageID(page_id, true);
                            } else {
                                if (currentPageGameObject != null) {
                                    currentPageGameObject.transform.localPosition = Vector3.zero;
                                    currentPageGameObject.transform.localScale = Vector3.one;
                                    currentPageGameObject.transform.localEulerAngles = Vector3.zero;
                                }
                            }
                        } else {
                            if (currentPageGameObject != null) {
                                currentPageGameObject.transform.localPosition = Vector3.zero;
                                currentPageGameObject.transform.localScale = Vector3.one;
                                currentPageGameObject.transform.localEulerAngles = Vector3.zero;
                            }
                        }
                        // isMoved stays set for 0.1 s after release, so setting IsMovePage to
                        // false in that window still resets the page.
                        StartCoroutine(resetIsMove());
                    }
                    break;
                default:
                    break;
            }
        }

        // Started by name so that StopCoroutine("SetUpAutoPaging") in DismissCurrentPage, PlayPage
        // and OnDestroy can cancel it.
        if (isPreparePaging) {	//自动翻页
            isPreparePaging = false;
            StartCoroutine("SetUpAutoPaging");
        }
    }


    IEnumerator resetIsMove()
    {
        yield return new WaitForSeconds(0.1f);
        isMoved = false;
    }


    /// <summary>
    /// Must run before any texture is set, because SetThemeImageTexture uses themePlane. The
    /// waiting status is reported unless the play mode is MODE_DEPEND_ON in AR mode. In UnAR mode
    /// it loads the blur prefab that SetBlurBackgroundTexture instantiates later.
    /// </summary>
    public void ISARThemeStart()
    {
        Debug.LogFormat("{0}  :ISARThemeStart", name);
        themePlane = transform.Find("ImageWidget").gameObject;
        themePlane.SetActive(false);

        if (MyISARUnity.arplayMode != ARPlayMode.MODE_DEPEND_ON || MyISARUnity.themeMode == ThemeMode.UnAR_MODE) {
            UnityToPlatform.U2PIASRThemeStatus(ARThemeStatus.STATUS_WAITTING_INFOMATION);
        }
        if (MyISARUnity.themeMode == ThemeMode.UnAR_MODE) {
            blurImagePlan = Resources.Load("ImageWidget") as GameObject;
        }
    }


    /// <summary>
    /// A null string is ignored. Otherwise it parses the JSON, applies the picture settings and
    /// starts loading page 0; the rest of the pages follow from PlayPage.
    /// </summary>
    public void LoadThemeData(string animationInfomationString)
    {
        Debug.LogFormat("{0}  :LoadThemeData : {1}", name, animationInfomationString);
        if (animationInfomationString != null) {
            UnityToPlatform.U2PIASRThemeStatus(ARThemeStatus.STATUS_LOAD_INFOMATION);
            themeData = JsonMapper.ToObject(animationInfomationString);
            LoadPageInfo();
            LoadPage(0);
        }
    }


    //解析主题图片信息
    public void LoadPageInfo()
    {
        // Every key under "topic_picture" is optional. Missing keys leave the matching MyISARUnity
        // values and pagingLoop unchanged.
        JsonData themePictureData = themeData["topic_picture"];
        IDictionary pictureDataDic = themePictureData.EnsureDictionary();
        if (pictureDataDic.Contains("resource_tag_title")) {
            MyISARUnity.themeTitle = (string)themePictureData["resource_tag_title"];
        }
        if (pictureDataDic.Contains("paging_loop")) {
            if (themePictureData["paging_loop"].IsInt) {
                // Looping is on only when paging_loop is an integer equal to 1.
                pagingLoop = (int)themePictureData["paging_loop"] == 1;
            }
        }
        if (pictureDataDic.Contains("ar_img_size") && themePictureData["ar_img_size"].IsString) {
            string sizeType = (string)themePictureData["ar_img_size"];
            MyISARUnity.ResolvingThemeARImageSize(sizeType);
        }

        if (pictureDataDic.Contains("picture_angle")) {
            JsonData anglePictureData = themePictureData["picture_angle"];
            IDictionary dataDic = anglePictureData.EnsureDictionary();
            int rotate_x = 0;
            int rotate_y = 0;
            int rotate_z = 0;
            if (dataDic.Contains("rotate_x")) {
                rotate_x = (int)anglePictureData["rotate_x"];
            }
            if (dataDic.Contains("rotate_y")) {
                rotate_y = (int)anglePictureData["rotate_y"];
            }
            if (dataDic.Contains("rotate_z")) {
                rotate_z = (int)anglePictureData["rotate_z"];
            }
            MyISARUnity.picture_angle = new Vector3(rotate_x, rotate_y, rotate_z);
        }

        if (pictureDataDic.Contains("show_resource_picture")) {
            int hidden = (int)themePictureData["show_resource_picture"];
            // show_resource_picture 0 hides the theme image; any other integer shows it.
            MyISARUnity.themeImageHidden = (hidden == 0);
        }

        //设置角度
        if (MyISARUnity.trackingStatus == TrackingStatus.TRACKING) {
            // The rotation is applied only if tracking is active at parse time. It uses Rotate, so
            // each further call adds to the existing rotation.
            gameObject.transform.Rotate(MyISARUnity.picture_angle, Space.Self);
        }
    }


    /// <summary>
    /// Waits pagingTime seconds and then checks autoPaging and isMovePage again, since either may
    /// have changed during the wait. On the last page it wraps to page 0 only when looping;
    /// otherwise it steps forward with isTouch false.
    /// </summary>
    IEnumerator SetUpAutoPaging()
    {
        yield return new WaitForSeconds(pagingTime);
        if (autoPaging && isMovePage) {
            if (currentPage == pageCount - 1) {//如果到最后一页会在播放完动画后再回到第一页
                if (pagingLoop) {
                    string page_id = GetPageIDWithPageIndex(0);
                    JumpToPageWithPageID(page_id,false);
                }
            }
            else {
                TryToPlayPage(true,false);
            }
        }
    }


    /// <summary>
    /// pageCount is refreshed on every call. The page manager receives its callbacks and its index
    /// before LoadPageFromJsonData, and the object is then parented here at local origin. With an
    /// empty or non-array "pages", only a request for page 0 does anything: it loads the theme
    /// image without an asset bundle and removes the loading animation.
    /// </summary>
    public void LoadPage(int pageIndex)
    {
        //加载单个页面
        JsonData themePageArrays = themeData["pages"];
        Debug.LogFormat("{0}  :LoadPage : {1}", name, themePageArrays.ToString());
        if (themePageArrays.IsArray && themePageArrays.Count > 0) {
            pageCount = themePageArrays.Count;

            //页面ids
            if (pageIDsArray == null) {
                pageIDsArray = new string[pageCount];
                for (int i = 0; i < pageCount; i++) {
                    JsonData singlePageData = themePageArrays[i];
                    string _page_id = (string)singlePageData["page_id"];
                    pageIDsArray[i] = _page_id;
                }
            }

            JsonData singlePageJsonData = themePageArrays[pageIndex];
            GameObject singlePageObject = (GameObject)Instantiate(Resources.Load("ARPage"));

            ISARPageManager singlePageManager = singlePageObject.GetComponent<ISARPageManager>();
            if (singlePageManager) {
                singlePageManager.pageLoadCompletedHander = PageLoadCompleted;
                singlePageManager.pageDisappearAnimationComplatedHandle = PageDisappearAnimationComplated;

                singlePageManager.pageIndex = pageIndex;
                singlePageManager.LoadPageFromJsonData(singlePageJsonData);
            }
            singlePageObject.transform.parent = transform;
            singlePageObject.transform.localPosition = Vector3.zero;
            singlePageObject.transform.localEulerAngles = Vector3.zero;
            pagesArray.Add(singlePageObject);
        }
        else {

            if (pageIndex == 0) {
                StartCoroutine(LoadThemeImageAndSetTexture(null));
                LoadLoadingAniamtion(false);
            }
        }

    }

    /// <summary>
    /// Waits until the end of the frame, then records the picture size whether it is stored as an
    /// int or a double. The image itself is loaded only when no_animation is present and equal to 0
    /// and the image is not hidden. An asset bundle holding an asset named by the md5 is used
    /// first.
    /// </summary>
    IEnumerator LoadThemeImageAndSetTexture(AssetBundle assetBundle)
    {
        yield return new WaitForEndOfFrame();

        JsonData themePictureData = themeData["topic_picture"];
        double pictureWidth = themePictureData["width"].IsInt ? (int)themePictureData["width"] : (double)themePictureData["width"];
        double pictureHeight = themePictureData["height"].IsInt ? (int)themePictureData["height"] : (double)themePictureData["height"];
        MyISARUnity.themeImageSize = new Vector2((float)pictureWidth, (float)pictureHeight);

        string resourceMD5 = (string)themePictureData["md5"];
        themeImageURL = MyISARUnity.ResourceURLLocal(resourceMD5);

        IDictionary dataDic = themePictureData.EnsureDictionary();
        bool containsAnimation = dataDic.Contains("no_animation") && ((int)themePictureData["no_animation"] == 0);
        if (containsAnimation && !MyISARUnity.themeImageHidden)
        {
            bool needDownload = true;
            if (assetBundle != null && assetBundle.Contains(resourceMD5))
            {
                needDownload = false;
                AssetBundleRequest abRequest = assetBundle.LoadAssetAsync(resourceMD5, typeof(Texture2D));
                yield return abRequest;
                Texture2D tempTexture = (Texture2D)abRequest.asset;
                String imagePath = MyISARUnity.GetResourceLocalPath(resourceMD5, true);
                // A bundled texture is also written to a local file when the resource URL is
                // remote.
                if (MyISARUnity.URLIsRemote(themeImageURL))
                {
                    imagePath = MyISARUnity.GetResourceLocalPath(resourceMD5, true);
                    MyISARUnity.WriteTextureToFile(tempTexture, imagePath);
                }
                SetThemeImageTexture(tempTexture);
            }

            if (needDownload)
            {
                themeImageURL = MyISARUnity.ResourceURLLocal(resourceMD5);
                bool isBreak = false;
                // At most two requests are made. The first uses ResourceURLLocal; after an error
                // the second uses GetResourceURLWithMD5. If both fail, no texture is set and
                // mThemeImageIsLoad stays false.
                for (int i = 0; i < 2; i++)
                {
                    WWW imageRequest = new WWW(themeImageURL);
                    yield return imageRequest;

                    if (imageRequest.error == null)
                    {
                        isBreak = true;
                        if (MyISARUnity.URLIsRemote(themeImageURL))
                        {
                            // A successful remote download is saved locally, and themeImageURL
                            // then points at the saved path.
                            themeImageURL = MyISARUnity.GetResourceSavePath(resourceMD5, themeImageURL);
                            MyISARUnity.WriteTextureToFile(imageRequest.texture, themeImageURL);
                        }
                        SetThemeImageTexture(imageRequest.texture);
                    }
                    else
                    {
                        //下载失败从网络下载
                        themeImageURL = MyISARUnity.GetResourceURLWithMD5(resourceMD5, false);
                    }
                    imageRequest.Dispose();
                    imageRequest = null;

                    if (isBreak)
                    {
                        break;
                    }
                }

            }
        }
    }


    //设置主题图片
    void SetThemeImageTexture(Texture2D imageTexture)
    {
        // Tints the texture white at half alpha. The x and z scales are negated from arThemeSize,
        // the plane sits one unit below, and it is shown only when tracking is lost. Setting
        // mThemeImageIsLoad lets SetThemeAppear take effect.
        themeTexture = imageTexture;

        themePlane.GetComponent<Renderer>().material.mainTexture = themeTexture;
        themePlane.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 0.5f);

        themePlane.transform.localScale = new Vector3(-MyISARUnity.arThemeSize.x, 1, -MyISARUnity.arThemeSize.y);
        themePlane.transform.localPosition = new Vector3(0, -1, 0);

        themePlane.SetActive(MyISARUnity.trackingStatus == TrackingStatus.LOST);
        mThemeImageIsLoad = true;
    }


    //翻转主题图片
    public void FlipTheme(bool isFlip)
    {
        // Forces the sign of the x and z scale, negative when flipped and positive otherwise, and
        // resets y to 1.
        Vector3 scale = transform.localScale;

        if (isFlip) {
            transform.localScale = new Vector3(-Mathf.Abs(scale.x), 1, -Mathf.Abs(scale.z));
        }
        else {
            transform.localScale = new Vector3(Mathf.Abs(scale.x), 1, Mathf.Abs(scale.z));
        }
    }

    /// <summary>
    /// Does nothing when the platform returns no blurred texture. The plane sits 1.5 units below
    /// and is scaled to fill the screen around the theme, which is enlarged by 1/0.75.
    /// </summary>
    public void SetBlurBackgroundTexture(string imagePath, int width, int height)
    {
        Texture2D backGroundTexture = UnityToPlatform.ActiveISARProcessBlurImage(imagePath, width, height);

        if (backGroundTexture != null) {
            blurImagePlan = (GameObject)Instantiate(blurImagePlan);
            if (blurImagePlan != null) {
                blurImagePlan.transform.parent = transform;
                blurImagePlan.GetComponent<Renderer>().material.mainTexture = backGroundTexture;
                blurImagePlan.transform.localPosition = new Vector3(0, -1.5f, 0);

                // Landscape example: arThemeSize (4,3) on a 1080x1920 screen gives bsx 5.33, bsy
                // 9.48 and an x scale of 5.33·9.48/3 ≈ 16.86.
                if (MyISARUnity.arThemeSize.x > MyISARUnity.arThemeSize.y) {//横板的ar
                    float bsx = MyISARUnity.arThemeSize.x / 0.75f;
                    float bsy = bsx * Screen.height / Screen.width;
                    float xxScale = bsx * bsy / MyISARUnity.arThemeSize.y;
                    blurImagePlan.transform.localScale = new Vector3(-xxScale, 1, bsy);
                }
                else {//计算tempsize，与屏幕比较分别处理
                    float xsize = MyISARUnity.arThemeSize.x / 0.75f;
                    float ysize = MyISARUnity.arThemeSize.y / 0.75f;
                    // Positive when the enlarged theme is wider, relative to its height, than the
                    // screen. Example: (3,4) on 1080x1920 gives 0.75 - 0.5625 > 0, so sy =
                    // 4·1920/1080 ≈ 7.11 and the x scale is 4·7.11/5.33 ≈ 5.33.
                    float tempsize = xsize / ysize - (float)Screen.width / Screen.height;

                    if (tempsize > 0) {
                        float sy = xsize * Screen.height / Screen.width;
                        float xxScale = xsize * sy / ysize;
                        blurImagePlan.transform.localScale = new Vector3(-xxScale, 1, sy);
                    }
                    else {
                        float sx = ysize * Screen.width / Screen.height;
                        float syScale = ysize * sx / xsize;
                        blurImagePlan.transform.localScale = new Vector3(-sx, 1, syScale);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Applies the native texture wrapped by a FastTexture2D.
    /// </summary>
    public void ThemeImageAsyncLoadTextureFinished(FastTexture2D t)
    {
        SetThemeImageTexture(t.NativeTexture);
    }


    /// <summary>
    /// Entry point for loading the theme image from an asset bundle; the loading runs as a
    /// coroutine.
    /// </summary>
    public void LoadThemeImageWithAssetBundle(AssetBundle assetBundle)
    {
        StartCoroutine(LoadThemeImageAndSetTexture(assetBundle));
    }

    //单个页面加载成功
    public void PageLoadedWithPageIndex(int pageIndex)
    {
        if (pageIndex < pageCount - 1) {
            LoadPage(pageIndex + 1);
        }
    }

    /// <summary>
    /// Shows (true) or removes the loading animation; it is a no-op when no ISARDerivedManager
    /// instance exists.
    /// </summary>
    void LoadLoadingAniamtion(bool loading)
    {
        if (ISARDerivedManager.Instance) {
            if (loading) {
                ISARDerivedManager.Instance.LoadLoadingAnimationObject();
            }
            else {
                ISARDerivedManager.Instance.DestoryLoadingAnimationObject();
            }
        }
    }

    //尝试播放页面
    protected void TryToPlayPage(bool nextPage, bool isTouch = true)
    {
        int tryToPlayPageIndex = nextPage ? currentPage + 1 : currentPage - 1;
        if (tryToPlayPageIndex < 0 || tryToPlayPageIndex >= pageCount) { return; }


        string pageID = GetPageIDWithPageIndex(tryToPlayPageIndex);
        JumpToPageWithPageID(pageID, isTouch);
    }

    //跳转到指定页面
    public void JumpToPageWithPageID(string pageID, bool isTouch = true)
    {
        if (!isMovePage) return;
        moveTime = 0f;
        ISARPageManager pageManager = GetPageManagerWithPageID(pageID);
        if (pageManager != null) {
            //already have page mananger,play page
            JumpToPage2(pageID, isTouch);
        }
        else {//need load page
            int page_index = GetPageIndexWithPageID(pageID);
            if (page_index != -1) {
                JumpToPage2(pageID, isTouch);
                wantToPageIndex = page_index;
                LoadPage(page_index);
            }
        }
    }




    /// <summary>
    /// A null ID keeps the previously recorded target.
    /// </summary>
    void JumpToPage2(string pageID, bool isTouch)
    {
        if (pageID != null) {
            willPlayPageID = pageID;
        }
        DismissCurrentPage(isTouch);
    }


    //关闭当前页面
    void DismissCurrentPage(bool isTouch)
    {
        GameObject currentPageObject = CurrentPageObject();

        if (currentPageObject != null) {
            ISARPageManager currentPageManager = currentPageObject.GetComponent<ISARPageManager>();
            if (currentPageManager != null) {
                if (currentPageManager.allWidgetLoaded && currentPageObject.activeInHierarchy) {
                    currentPageManager.DisappearPage(isTouch);

                    StopCoroutine("SetUpAutoPaging");
                }
                else {
                    if (currentPageManager.pageIndex != 0 && !currentPageManager.allWidgetLoaded) {
                        PageDisappearAnimationComplated(currentPageManager);
                    }
                }
            }
        }
    }



    //显示一个页面
    public void PlayPage(ISARPageManager pageManager)
    {
        if (pageManager && !isPlayingPage) {
            isPlayingPage = true;

            MyISARUnity.StopCustomAudio();

            pageManager.gameObject.SetActive(true);
            currentPageGameObject = pageManager.gameObject;
            currentPage = pageManager.pageIndex;
            pageManager.PlayPage();


            autoPaging = pageManager.autoPaging;
            if (autoPaging) {
                pagingTime = pageManager.pagingTime;
                // The last page without looping never schedules an automatic turn.
                if (currentPage == pageCount - 1 && !pagingLoop) {//到了最后一页
                    isPreparePaging = false;
                }
                else {
                    isPreparePaging = true;
                }
            }
            else {
                isPreparePaging = false;
                StopCoroutine("SetUpAutoPaging");
            }

            if (pageManager.pageIndex == 0) {	//初次播放第一页
                if (!isShowedPage) {
                    isShowedPage = true;
                    UnityToPlatform.U2PIASRThemeStatus(ARThemeStatus.STATUS_LOAD_FINISHED);
                    UnityToPlatform.ActiveISARShowPageView(pageCount);
                    if (MyISARUnity.themeMode == ThemeMode.UnAR_MODE) {
                        ISARDerivedBehaviour.Instance.FreeMode = true;
                    }
                }
            }
            else if (pageManager.pageIndex != 0) {
                LoadLoadingAniamtion(false);
                willShowPageId = string.Empty;
            }

            // Keeps loading ahead one page at a time until every page has been instantiated.
            if (pageManager.pageIndex + 1 < pageCount && pagesArray.Count < pageCount) {
                LoadPage(pageManager.pageIndex + 1);
            }
        }
    }



    /// <summary>
    /// Only the exact string "true" shows the image; any other value hides it.
    /// </summary>
    public void SetThemeAppear(string appear)
    {
        SetThemeAppear(appear.Equals("true"));
    }

    /// <summary>
    /// Ignored until the theme image has loaded, and while the image is marked hidden.
    /// </summary>
    public void SetThemeAppear(bool appear)
    {
        if (mThemeImageIsLoad && themePlane != null && !MyISARUnity.themeImageHidden) {
            themePlane.SetActive(appear);
        }
    }


    //播放指定页面
    public void JumpToPage(string actionString)
    {
        JsonData actionData = JsonMapper.ToObject(actionString);

        if (actionData != null) {
            IDictionary dataDic = actionData.EnsureDictionary();
            if (dataDic.Contains("page_index")) {
                string pageID = (string)actionData["page_index"];

                string currentPlayPageID = currentPageGameObject.GetComponent<ISARPageManager>().pageID;

                if (pageID != null && willPlayPageID != pageID && currentPlayPageID != pageID) {
                    JumpToPageWithPageID(pageID, false);
                }
            }
        }
    }



    //播放指定页面上的控件
    public void TriggerAction(string actionString)
    {
        JsonData actionData = JsonMapper.ToObject(actionString);
        IDictionary dataDic = actionData.EnsureDictionary();

        if (dataDic.Contains("triggers")) {
            List<TriggerAction> triggerActions = null;

            JsonData triggersData = actionData["triggers"];
            if (triggersData.IsArray && triggersData.Count > 0) {
                triggerActions = new List<TriggerAction>();
                for (int i = 0; i < triggersData.Count; i++) {
                    JsonData singleActionData = triggersData[i];

                    if (singleActionData != null) {
                        TriggerAction singleAction = new TriggerAction();
                        IDictionary singleActionDic = singleActionData.EnsureDictionary();

                        if (singleActionDic.Contains("widget_id")) {
                            string widget_id = (string)singleActionData["widget_id"];
                            singleAction.triggerWidgetID = widget_id;
                        }
                        WidgetGroupAnimation widgetAnimation = new WidgetGroupAnimation();
                        widgetAnimation.LoadGroupAnimation(singleActionData);
                        singleAction.widgetTriggerAnimations.Add(widgetAnimation);
                        triggerActions.Add(singleAction);
                    }
                }
            }
            if (triggerActions != null && triggerActions.Count > 0) {
                ISARPageManager currentPageManager = CurrentPageManager();
                if (currentPageManager) {

                    for (int i = 0; i < triggerActions.Count; i++) {
                        TriggerAction singleAction = triggerActions[i];
                        string _widget_id = singleAction.triggerWidgetID;
                        for (int j = 0; j < currentPageManager.widgetsArray.Count; j++) {
                            GameObject widgetObject = currentPageManager.widgetsArray[j];
                            ISARWidgetManager widgetManager = widgetObject.GetComponent<ISARWidgetManager>();
                            if (widgetManager.widget.widgetID.Equals(_widget_id)) {
                                if (singleAction.widgetTriggerAnimations != null && singleAction.widgetTriggerAnimations.Count > 0) {
                                    StartCoroutine(widgetManager.MakeWidgetTriggerAnaimation(singleAction.widgetTriggerAnimations));
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }
    }



    /// <summary>
    /// Linear search over the page IDs; returns -1 when the ID is absent.
    /// </summary>
    int GetPageIndexWithPageID(string page_id)
    {
        int indexNumber = -1;
        for (int i = 0; i < pageIDsArray.Length; i++) {
            string p_id = pageIDsArray[i];
            if (p_id.Equals(page_id)) {
                indexNumber = i;
                break;
            }
        }
        return indexNumber;
    }

    /// <summary>
    /// Returns null for an index past the end of the ID list.
    /// </summary>
    protected string GetPageIDWithPageIndex(int page_index)
    {
        if (page_index >= pageIDsArray.Length) { return null; }
        string page_id = pageIDsArray[page_index];
        return page_id;
    }


    /// <summary>
    /// Searches only pages already instantiated, so null means the page is not loaded yet.
    /// </summary>
    ISARPageManager GetPageManagerWithPageID(string page_id)
    {

        for (int i = 0; i < pagesArray.Count; i++) {
            GameObject singlePageObject = pagesArray[i];
            ISARPageManager singlePageManager = singlePageObject.GetComponent<ISARPageManager>();
            if (singlePageManager && singlePageManager.pageID.Equals(page_id)) {
                return singlePageManager;
            }
        }
        return null;
    }


    /// <summary>
    /// Both lookups match pageIndex to currentPage, which can point at a jump target that is still
    /// loading.
    /// </summary>
    ISARPageManager CurrentPageManager()
    {
        for (int i = 0; i < pagesArray.Count; i++) {
            GameObject singlePageObject = pagesArray[i];
            ISARPageManager singlePageManager = singlePageObject.GetComponent<ISARPageManager>();
            if (singlePageManager && singlePageManager.pageIndex == currentPage) {
                return singlePageManager;
            }
        }

        return null;
    }

    GameObject CurrentPageObject()
    {
        for (int i = 0; i < pagesArray.Count; i++) {
            GameObject singlePageObject = pagesArray[i];
            ISARPageManager singlePageManager = singlePageObject.GetComponent<ISARPageManager>();
            if (singlePageManager && singlePageManager.pageIndex == currentPage) {
                return singlePageObject;
            }
        }
        return null;
    }


    /// <summary>
    /// Called by each page manager when it finishes loading. Page 0 plays if nothing is playing.
    /// Another page plays only if it is the pending jump target; otherwise it is deactivated until
    /// jumped to.
    /// </summary>
    public void PageLoadCompleted(ISARPageManager pageManager)
    {
        if (pageManager.pageIndex == 0) {//第一页要显示
            if (!isPlayingPage) {
                PlayPage(pageManager);
            }
        }
        else {
            if (willPlayPageID != null && willPlayPageID.Equals(pageManager.pageID)) {
                if (!isPlayingPage) {
                    PlayPage(pageManager);
                }
            }
            else {
                pageManager.gameObject.SetActive(false);
            }
        }

        // In tracking mode with free mode supported, the gyro controller is reset 0.5 s after page
        // 0 loads.
        if (pageManager.pageIndex == 0 && MyISARUnity.trackingStatus == TrackingStatus.TRACKING && ISARDerivedBehaviour.Instance.isSupportFreeMode) {
            StartCoroutine(checkModelHave());
        }
    }

    IEnumerator checkModelHave()
    {
        yield return new WaitForSeconds(0.5f);
        ISARDerivedBehaviour.Instance.ResetGyroController();
    }


    /// <summary>
    /// Called when the old page's disappear animation ends, or directly from DismissCurrentPage. A
    /// fully loaded target plays and the pending ID is cleared. A target still loading widgets
    /// shows the loading animation, becomes currentPage and restarts an interrupted download. A
    /// target not yet instantiated keeps willPlayPageID, so PageLoadCompleted plays it on arrival.
    /// </summary>
    public void PageDisappearAnimationComplated(ISARPageManager pageManager)
    {
        if (willPlayPageID != null) {
            ISARPageManager willPlayPageManager = GetPageManagerWithPageID(willPlayPageID);
            if (willPlayPageManager != null && willPlayPageManager.allWidgetLoaded) {
                UnityToPlatform.ActiveISARThemeUpdatePageTo(willPlayPageManager.pageIndex);
                LoadLoadingAniamtion(false);
                if (!isPlayingPage) {
                    PlayPage(willPlayPageManager);
                }
                willPlayPageID = null;
            }
            else {
                if (willPlayPageManager != null && !willPlayPageManager.allWidgetLoaded) {
                    UnityToPlatform.ActiveISARThemeUpdatePageTo(willPlayPageManager.pageIndex);
                    LoadLoadingAniamtion(true);
                    currentPage = willPlayPageManager.pageIndex;
                    willShowPageId = willPlayPageID;
                    if (willPlayPageManager.downloadBeInterrupt) {
                        willPlayPageManager.downloadBeInterrupt = false;
                        StartCoroutine(willPlayPageManager.LoadPageWidgets());
                    }
                }
            }
        }
    }

    public string WillShowPageId {
        get {
            return willShowPageId;
        }
    }

    /// <summary>
    /// Cancels auto-paging and runs the subclass DestroyStatic hook, then destroys the textures
    /// this object holds and drops the page list and JSON.
    /// </summary>
    private void OnDestroy()
    {
        StopCoroutine("SetUpAutoPaging");

        DestroyStatic();

        if (themePlane != null) {
            themePlane = null;
        }

        if (fastWidgetTexture != null) {
            Destroy(fastWidgetTexture);
            fastWidgetTexture = null;
        }

        if (themeTexture != null) {
            Destroy(themeTexture);
        }
        pageCount = 0;
        pagesArray.Clear();
        pagesArray = null;
        themeData = null;
    }


    /// <summary>
    /// Empty hook that OnDestroy calls, for subclasses to release their own static state.
    /// </summary>
    public virtual void DestroyStatic()
    {

    }

    public List<GameObject> continueMusicObjects = new List<GameObject>();

}
