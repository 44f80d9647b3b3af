using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.UI;

/// <summary>
/// i -SAR for Unity 3D AR
/// ThemeDerivedBehaviours class - denote the UnityThe implement class type of the behaviour object is responsible for events that handle AR, Weather, etc.
/// </summary>
public class ISARDerivedBehaviour : ISARBehaviour
{
    private static ISARDerivedBehaviour mISARDerivedBehaviour = null;

    /// <summary>
    /// Singleton,Get the only one of this classinstance
    /// </summary>
    public static ISARDerivedBehaviour Instance
    {
        get
        {
            if (mISARDerivedBehaviour == null)
            {
                mISARDerivedBehaviour = GameObject.FindObjectOfType(typeof(ISARDerivedBehaviour)) as ISARDerivedBehaviour;
            }
            return mISARDerivedBehaviour;
        }
    }

    /*--------------Processing basic Custom method resourcesscope begin------------------*/

    protected override void initShadow()
    {
        base.initShadow();

        GyroController tGyroController = gameObject.GetComponent<GyroController>();
        if (tGyroController == null)
        {
            tGyroController = gameObject.AddComponent<GyroController>();
            tGyroController.enabled = false;
        }
    }

    /// <summary>
    /// Rotation parameter settings under Cache mode
    /// </summary>
    /// <param name="rotationString">AR Theme lower rotation degree of string "X,Y,Z"</param>
    public void SetCameraRotate(string rotationString)
    {
        string[] dArray = rotationString.Split(',');
        if (dArray != null && dArray.Length == 3)
        {
            Vector3 rotate = new Vector3(float.Parse(dArray[0], CultureInfo.InvariantCulture), float.Parse(dArray[1], CultureInfo.InvariantCulture), float.Parse(dArray[2], CultureInfo.InvariantCulture));
            MyISARUnity.themeRotate = rotate;
        }
    }

    /// <summary>
    /// If picture display , take effects
    /// </summary>
    /// <param name="hidden"></param>
    public void SetThemeImageHidden(string hidden)
    {
        int tInt = int.Parse(hidden);
        MyISARUnity.themeImageHidden = (tInt == 1);
    }

    /// <summary>
    ///  ARAfter theme is loaded completed , in the method is invoked. The method is invoked before the method
    ///  Cache mode :After this method, mode Dataset when it is loaded successfully, invoke StartThemeFromCache to Start at a specific time AR to achieve
    /// </summary>
    /// <param name="themeName">Dataset name</param>
    /// <param name="size">Dataset size</param>
    public override void ARThemeChanged(string themeName, Vector2 size)
    {
        if (MyISARUnity.arplayMode == ARPlayMode.MODE_CACHE && MyISARUnity.arStatus >= ARThemeStatus.STATUS_SEARCH)
        {
            string tInfomation = size.x + "&" + size.y + "&" + themeName;
            ISARDerivedManager.Instance.StartThemeFromCache(tInfomation);
            DataSetLoadBehaviour.Instance.DeactiveDatasetsExceptName(themeName);
        }
    }

    public void ResetGyroController()
    {
        if (MyISARUnity.trackingStatus == TrackingStatus.TRACKING && Instance.isSupportFreeMode)
        {
            GyroController tGyroController = gameObject.GetComponent<GyroController>();
            if (tGyroController)
            {
                tGyroController.EnableGyro = true;
            }

            if (MyISARUnity.isShowShadow && ISARThemeDerivedManager.Instance)
            {
                ISARThemeDerivedManager.Instance.EnableModelShadow(true);
            }

            UpdateCameraPositionAndRotationAniamtion();
        }
    }

    public override void UpdateTrackingStatus(TrackingStatus status)
    {
        base.UpdateTrackingStatus(status);
        if (status == TrackingStatus.TRACKING)
        {
            UpdateCameraPositionAndRotationAniamtion();

            if (Instance.isSupportFreeMode)
            {
                gameObject.GetComponent<GyroController>().enabled = true;
            }

            if (MyISARUnity.isShowShadow && ISARThemeDerivedManager.Instance != null)
            {
                ISARThemeDerivedManager.Instance.EnableModelShadow(false);
            }

            ThemeImageAppear(false);
            PauseRedPacketWhenLost(false);
        }
        else
        {
            gameObject.GetComponent<GyroController>().EnableGyro = false;

            if (ISARThemeDerivedManager.Instance != null)
            {
                ISARThemeDerivedManager.Instance.ResetInitPoint();
            }

            if (ISARThemeDerivedManager.Instance)
            {
                ISARThemeDerivedManager.Instance.EnableModelShadow(false);
            }

            StopCoroutine("UpdateCameraPositionAndRotationAniamtionCompleted");

            ThemeImageAppear(true);
            PauseRedPacketWhenLost(true);

            if (MyISARUnity.arplayMode == ARPlayMode.MODE_DEPEND_ON)
            {
                UnityToPlatform.U2PIASRThemeStatus(ARThemeStatus.STATUS_WAITTING_INFOMATION);
                if (ISARDerivedManager.Instance)
                {
                    ISARDerivedManager.Instance.LoadLoadingAnimationObject();
                }
            }
        }

        // TrackingStatus Call the interface will follow the change , Will be outside of incoming word
        UnityToPlatform.U2PISARARStatus((int)status);

        if (ISARThemeDerivedManager.Instance)
        {
            ISARThemeDerivedManager.Instance.BeginTouchFinger(status == TrackingStatus.LOST);
        }
        Debug.Log("UpdateTrackingStatus : " + status);
    }

    /// <summary>
    ///  Show or hide shadows
    /// </summary>
    /// <param name="isShow"></param>
    public void ShowOrHideShadowPlane(bool isShow = false)
    {
        if (ISARThemeDerivedManager.Instance)
        {
            ISARThemeDerivedManager.Instance.EnableModelShadow(isShow);
        }
    }

    /// <summary> Start AR interface </summary>
    public override void StartAR()
    {
        base.StartAR();
    }

    /// <summary>Stop AR interface </summary>
    public override void StopAR()
    {
       
        base.StopAR();
    }

    /*--------------Processing basic Custom method resourcesscope begin------------------*/

    /*--------------------Physical behaviorCallback scopingbegin-----------------------*/
    /// <summary>
    /// Check whether the current theme in the screen display  , Otherwise, restartThe theme is displayed in the center of the screen .
    /// </summary>
    public override void CheckThemeIsInScreen()
    {
        if (ISARThemeDerivedManager.Instance)
        {
            bool isIn = false;
            RaycastHit hit = new RaycastHit();
            foreach (Vector2 item in CheckPoints)
            {
                Ray ray = Camera.main.ScreenPointToRay(item);
                if (ISARThemeDerivedManager.Instance.themePlane.GetComponent<Collider>().Raycast(ray, out hit, 1000f))
                {
                    isIn = true;
                    break;
                }
                else
                {
                    GameObject[] tObjects = GameObject.FindGameObjectsWithTag("3D");
                    foreach (var drop in tObjects)
                    {
                        Collider tCollider = drop.GetComponent<Collider>();
                        if (tCollider != null && tCollider.Raycast(ray, out hit, 1000f))
                        {
                            isIn = true;
                            break;
                        }
                    }
                }
            }

            if (!isIn)  // If not click on the theme plane , Will be reset gyroscope again and reappear
            {
                ResetGyroPosition();
            }
        }
    }

    /// <summary>
    ///  Hide or show the theme picture
    /// </summary>
    private void ThemeImageAppear(bool appear)
    {
        if (ISARThemeDerivedManager.Instance)
        {
            ISARThemeDerivedManager.Instance.SetThemeAppear(appear);
        }
    }

    /// <summary>
    ///  Pause or resume the redPacket game
    /// </summary>
    /// <param name="pause"></param>
    private void PauseRedPacketWhenLost(bool pause)
    {
        GameObject tRedPacket = GameObject.FindWithTag("RedPacket");
        if (tRedPacket != null)
        {
            GameController tGameController = tRedPacket.GetComponent<GameController>();
            if (tGameController != null)
            {
                tGameController.PauseGame(pause);
            }
        }
    }

    /// <summary>
    ///  Change the angle of the camera , To achieve a multi-angle theme
    /// </summary>
    public void UpdateCameraRotateAround()
    {
        UpdateCameraPositionAndRotationNoAniamtion();

        if ((MyISARUnity.themeMode == ThemeMode.UnAR_MODE) && (MyISARUnity.arStatus > ARThemeStatus.STATUS_INIT))
        {
            Vector3 Rot = MyISARUnity.themeRotate;

            if (Rot.x != 0)
            {
                transform.RotateAround(Vector3.zero, Vector3.right, Rot.x);
            }

            if (Rot.y != 0)
            {
                transform.RotateAround(Vector3.zero, Vector3.up, Rot.y);
            }

            if (Rot.z != 0)
            {
                transform.RotateAround(Vector3.zero, Vector3.forward, Rot.z);
            }
        }
    }

    /// <summary>
    ///  Adjust the camera position and angle , Directly sit location , No animation
    /// </summary>
    public void UpdateCameraPositionAndRotationNoAniamtion()
    {
        isMakeAnimation = false;
        Camera tCamera = cameraObject;

        Vector2 themeSize = MyISARUnity.arThemeSize;
        float tCameraY = tCamera.projectionMatrix.m00 * themeSize.x * 5.0f / 0.765625f;

        gameObject.transform.position = new Vector3(0, tCameraY, 0);  // The camera height distance AR Topic is on the vertical Height*2 At this time the theme is full screen
        gameObject.transform.rotation = Quaternion.Euler(new Vector3(90, 0, 0));

        if ((ISARCamera.Instance as ISARCameraImpl).arCameraDirection == ISARCamera.CameraDirection.CAMERA_FRONT)
        {
            gameObject.transform.position = new Vector3(0, -tCameraY, 0);  // The camera height distance AR Topic is on the vertical Height*2 At this time the theme is full screen
            gameObject.transform.rotation = Quaternion.Euler(new Vector3(90, 180, 0));
            Debug.Log("change111  UpdateCameraPositionAndRotationNoAniamtion");
        }
        else
        {
            gameObject.transform.position = new Vector3(0, tCameraY, 0);  // The camera height distance AR Topic is on the vertical Height*2 At this time the theme is full screen
            gameObject.transform.rotation = Quaternion.Euler(new Vector3(90, 0, 0));
        }
    }

    /// <summary>
    ///  Adjust the camera position and angle , With animation
    /// </summary>
    public void UpdateCameraPositionAndRotationAniamtion()
    {
        isMakeAnimation = false; // Disable the execution of a target switching animation

        Camera tCamera = cameraObject;
        Vector2 themeSize = MyISARUnity.arThemeSize;
        float tCameraY = tCamera.projectionMatrix.m00 * themeSize.x * 5.0f / 0.765625f;

        Vector3 tSpecialDataRotate = MyISARUnity.picture_angle;  //Special case data added lower rotation 

        if (ISARThemeDerivedManager.Instance)
        {
            GameObject tObject = ISARThemeDerivedManager.Instance.gameObject;
            tObject.transform.Rotate(tSpecialDataRotate, Space.Self);
        }

        if ((ISARCamera.Instance as ISARCameraImpl).arCameraDirection == ISARCamera.CameraDirection.CAMERA_FRONT)
        {
            iTween.RotateTo(gameObject, iTween.Hash(
                                            "rotation", new Vector3(90, 180, 0),
                                            "easeType", "easeOutQuad",
                                            "time", 0.5f
                                        ));

            iTween.MoveTo(gameObject, iTween.Hash(
                                            "position", new Vector3(0, -tCameraY, 0),
                                            "easeType", "easeOutQuad",
                                            "oncomplete", "UpdateCameraPositionAndRotationAniamtionCompleted",
                                            "oncompletetarget", gameObject,
                                            "time", 0.5f
                                        ));
            Debug.Log("change111  UpdateCameraPositionAndRotationAniamtion");
        }
        else
        {
            if (!MyISARUnity.isShowShadow)
            {
                iTween.RotateTo(gameObject, iTween.Hash(
                            "rotation", new Vector3(90, 0, 0),
                            "easeType", "easeOutQuad",
                            "time", 0.5f
                        ));

                iTween.MoveTo(gameObject, iTween.Hash(
                                "position", new Vector3(0, tCameraY, 0),
                                "easeType", "easeOutQuad",
                                "time", 0.5f
                            ));
            }
            else
            {
                gameObject.transform.localPosition = new Vector3(0, tCameraY, 0);
                gameObject.transform.localEulerAngles = new Vector3(90, 0, 0);
            }

            if (Instance.isSupportFreeMode)
            {
                StartCoroutine("UpdateCameraPositionAndRotationAniamtionCompleted");
            }
        }
    }

    public IEnumerator UpdateCameraPositionAndRotationAniamtionCompleted()
    {
        yield return null;
        if (!MyISARUnity.isShowShadow) // Without shadows 
        {
            yield return new WaitForSeconds(0.6f);
        }

        if (MyISARUnity.trackingStatus == TrackingStatus.TRACKING)
        {
            if (gameObject.GetComponent<GyroController>() != null)
            {
                gameObject.GetComponent<GyroController>().EnableGyro = true;
            }
            yield return new WaitForSeconds(1.0f);

            if (MyISARUnity.isShowShadow && MyISARUnity.trackingStatus == TrackingStatus.TRACKING)
            {
                ISARThemeDerivedManager.Instance.ResetPoint();
            }

            yield return new WaitForSeconds(0.6f);

            if (MyISARUnity.trackingStatus != TrackingStatus.TRACKING)
            {
                ISARThemeDerivedManager.Instance.ResetInitPoint();
            }
            else if (ISARThemeDerivedManager.Instance != null)
            {
                ISARThemeDerivedManager.Instance.EnableModelShadow(true);
            }
        }
    }

    /// <summary>
    ///  The camera back to the original position , Reset to the original angle 
    /// </summary>
    /// <param name="isAnimation"></param>
    public void ResetCameraPosition(bool isAnimation)
    {

        isMakeAnimation = false; // Turn off execution, a target switching animation

        Camera tCamera = cameraObject;

        Vector2 themeSize = MyISARUnity.arThemeSize;
        float tCameraY = tCamera.projectionMatrix.m00 * themeSize.x * 5.0f / 0.765625f;
        if (isAnimation)
        {
            iTween.MoveTo(gameObject, iTween.Hash(
                                                    "position", new Vector3(0, tCameraY, 0),
                                                    "easeType", "easeOutQuad",
                                                    "time", 0.5f
                                                ));
        }
        else
        {
            gameObject.transform.position = new Vector3(0, tCameraY, 0);
        }
    }

    // 配置 Is free mode
    public void SetFreeMode(bool freeMode)
    {
        FreeMode = freeMode;
    }

    /// <summary>
    /// Reset theme to the center position
    /// </summary>
    public void ResetScreenCenter()
    {
        ISARThemeDerivedManager.Instance.ResetPoint();
    }

    /// <summary>
    ///  Screen judgment to appear within the range of the set of points 
    /// </summary>
    public Vector2[] CheckPoints
    {
        get
        {
            if (checkPoints == null)
            {
                checkPoints = new Vector2[25];
                checkPoints[0] = new Vector2(Screen.width / 2, Screen.height / 2);
                checkPoints[1] = new Vector2(Screen.width / 4, Screen.height / 4);
                checkPoints[2] = new Vector2(3 * Screen.width / 4, Screen.height / 4);
                checkPoints[3] = new Vector2(3 * Screen.width / 4, 3 * Screen.height / 4);
                checkPoints[4] = new Vector2(Screen.width / 4, 3 * Screen.height / 4);
                checkPoints[5] = new Vector2(Screen.width / 2, Screen.height / 4);
                checkPoints[6] = new Vector2(3 * Screen.width / 4, Screen.height / 2);
                checkPoints[7] = new Vector2(Screen.width / 2, 3 * Screen.height / 4);
                checkPoints[8] = new Vector2(Screen.width / 4, Screen.height / 2);
                checkPoints[9] = new Vector2(Screen.width / 4, 0);
                checkPoints[10] = new Vector2(3 * Screen.width / 4, 0);
                checkPoints[11] = new Vector2(Screen.width, Screen.height / 4);
                checkPoints[12] = new Vector2(Screen.width, 3 * Screen.height / 4);
                checkPoints[13] = new Vector2(3 * Screen.width / 4, Screen.height);
                checkPoints[14] = new Vector2(Screen.width / 4, Screen.height);
                checkPoints[15] = new Vector2(0, 3 * Screen.height / 4);
                checkPoints[16] = new Vector2(0, Screen.height / 4);
                checkPoints[17] = new Vector2(Screen.width / 2, 0);
                checkPoints[18] = new Vector2(Screen.width, Screen.height / 2);
                checkPoints[19] = new Vector2(Screen.width / 2, Screen.height);
                checkPoints[20] = new Vector2(0, Screen.height / 2);
                checkPoints[21] = new Vector2(0, 0);
                checkPoints[22] = new Vector2(Screen.width, 0);
                checkPoints[23] = new Vector2(Screen.width, Screen.height);
                checkPoints[24] = new Vector2(0, Screen.height);
            }

            return checkPoints;
        }
    }

    /// <summary>
    /// The transfer lead of quality
    /// </summary>
    /// <param name="quality"></param>
    public void SetISARCameraQuality(string quality)
    {
        if (bgBook == null)
        {
            bgBook = UnityToPlatform.ActiveIARPoiu7283hd39442hdh();
            if (bgBook != null)
            {
                ssyab183 = true;
            }
        }
    }

    void OnGUI()
    {
        if (ssyab183 && bgBook != null)
        {
            GUI.DrawTexture(new Rect(0, Screen.height - bgBook.height, bgBook.width, bgBook.height), bgBook);
        }
    }


    private Vector2[] checkPoints;

    private Texture2D bgBook;

    private bool ssyab183;
    /*--------------------Physical behaviorCallback scopingend-----------------------*/
}
