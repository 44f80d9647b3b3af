/*
 * Base camera behaviour for AR scenes: Awake requests webcam permission, initialises and starts
 * the device camera, and sets the Unity camera's projection from the native matrix. Each frame,
 * while camera and tracking both run, it reads the tracked pose and publishes status changes to
 * MyISARUnity.trackingStatus. It then moves this transform to the inverse of the target's pose, so
 * the target appears fixed. It also switches cameras by tearing down and then reinitialising after
 * a delay, sets flash and focus, lowers the screen resolution, releases the camera on pause, and
 * keeps gyroscope state for free mode.
 */
using System.Collections;

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class ISARBehaviour : MonoBehaviour
{
   
    private string currentTargteName = "NotFound";
    private int trackingStatus = -1;

    private bool mFreeMode;
    private bool isMoveThemeToScreen;
    private float checkThemeInScreenTimer;

    private Quaternion moveToQuaternion;
    /// <summary>
    /// Taken from Input.gyro on the first EnableGYROInput call and null before it; StartFreeModel
    /// and ResetGyroPosition read its attitude.
    /// </summary>
    private Gyroscope gyro;
    private Quaternion rotFix;
    private Quaternion initialRotation;
    private Quaternion gyroInitialRotation;
    private Quaternion initialTransfrom;
    bool isReset;
    [HideInInspector]
    [SerializeField]
    public int trackerNum;


    [SerializeField]
    [HideInInspector]
    public bool isSupportFreeMode;

    [HideInInspector]
    [SerializeField]
    public Camera cameraObject;

    [HideInInspector]
    [SerializeField]
    public bool isMakeAnimation = false;
    public bool FreeMode {
        get { return mFreeMode; }
        // Start or stop runs before the flag is stored; both return early when free mode is
        // unsupported, yet the flag still takes the new value.
        set {
            if (value)
            {
                StartFreeModel();
            }
            else
            {
                StopFreeModel();
            }
            mFreeMode = value;
        }
    }

    public string CurrentTargteName
    {
        get { return currentTargteName; }
        set
        {
            if (value != null)
            {

                currentTargteName = value;
            }
        }
    }
    private Vector3 mTrackingPosition;
    private Quaternion mTrackingOrientation;
    // Use this for initialization
    void Awake()
    {
        // Cached here before the coroutine starts, because UpdateProjection at the coroutine's end
        // reads this camera's clip planes.
        cameraObject = gameObject.GetComponent<Camera>();
        StartCoroutine(RequestAndInitCamera());

    }
    void Start()
    {
        //自适应屏幕
        ResetScreenSize();
        initShadow();
    }

    protected virtual void initShadow()
    {

    }

    IEnumerator RequestAndInitCamera()
    {
        Debug.LogFormat("{0}  :RequestAndInitCamera", name);
        yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
        if (Application.HasUserAuthorization(UserAuthorization.WebCam))
        {
            Debug.Log("Camera Has User Authorization");

            // A failed Init disables this component, so Update stops running; the projection below
            // is still updated whenever permission is granted.
            if (!ISARCamera.Instance.Init(ISARCamera.CameraDirection.CAMERA_DEFAULT))
            {
                this.enabled = false;
            }
            else if (ISARCamera.Instance.Start())
            {
                CameraPlaneBehaviour cp = FindObjectOfType<CameraPlaneBehaviour>();
                if (cp != null)
                {
                    cp.OnVideoBackgroundConfigChanged();
                }
            }

            UpdateProjection();
        }
        else
        {
            Debug.Log("Camera Has not User Authorization");
        }
    }

    public void SwitchCamera()
    {
        Debug.LogFormat("{0}  :SwitchCamera", name);
        // Teardown order: drop the background texture, stop tracking, then stop and deinit the
        // camera; Init for the other camera runs in the coroutine.
        CameraPlaneBehaviour cp = FindObjectOfType<CameraPlaneBehaviour>();
        if (cp != null)
        {
            cp.DestroyCameraTexture();
        }
        ISARDerivedBehaviour.Instance.StopAR();
        ISARCamera.Instance.Stop();
        ISARCamera.Instance.Deinit();

        StartCoroutine(DelayFlipCamera());
    }


    /// <summary>
    /// 第一次初始化之后，我们绑定了一个SurfaceTexture，当再次初始化时候，我们就需要先解绑了。
    /// 第二次再开启相机的时候出禅黑屏，我们加了一个延时操作之后就可以了，在调用StartCoroutine
    /// </summary>
    /// <returns>The flip camera.</returns>
    IEnumerator DelayFlipCamera()
    {
        yield return new WaitForEndOfFrame();
        // Picks the opposite camera: front becomes back, and back or default becomes front; the
        // cast needs the instance to be an ISARCameraImpl.
        if (!ISARCamera.Instance.Init(
            ((ISARCameraImpl)ISARCamera.Instance).arCameraDirection == ISARCamera.CameraDirection.CAMERA_FRONT
            ? ISARCamera.CameraDirection.CAMERA_BACK
            : ISARCamera.CameraDirection.CAMERA_FRONT))
        {
            // Ending here on failure skips the projection update, the background plane reset and
            // the platform notification below.
            yield break;
        }
        if (!ISARCamera.Instance.Start())
        {
            yield break;
        }

        UpdateProjection();

        CameraPlaneBehaviour cp = FindObjectOfType<CameraPlaneBehaviour>();
        if (cp != null)
        {
            cp.OnVideoBackgroundConfigChanged();
        }
        yield return new WaitForSeconds(0.1f);
        UnityToPlatform.ActiveISARCameraIsChanged();
    }

    /// <summary>
    /// 打开闪光灯
    /// </summary>
    public void OpenFlashTorch()
    {
        ISARCamera.Instance.SetFlashTorchMode(true);
    }

    /// <summary>
    /// 关闭闪光灯
    /// </summary>
    public void CloseFlashTorch()
    {
        ISARCamera.Instance.SetFlashTorchMode(false);
    }

    //设置相机聚焦模式
    public void SetCameraFocusMode()
    {
        ISARCamera.Instance.SetFocusMode(ISARCamera.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
    }
    /// <summary>
    /// 修正之前的调用到的屏幕分辨率不正确带来的相机画幅问题
    /// </summary>
    public void ResetScreenSize() {
        Debug.LogFormat("{0}  :ResetScreenSize", name);
        // Example: a 1080x1920 screen gives 1920 * 640 / 1080 = 1137 in integer division, which is
        // odd and becomes 1138, so the resolution is set to 640x1138; screens 640 wide or less are
        // left alone.
        int preferScreenWith = 640;
        int currentScreenWith = Screen.currentResolution.width;
        if (currentScreenWith > preferScreenWith)
        {
            int currentScreenHeight = Screen.currentResolution.height;
            int preferScreenHeight = Mathf.FloorToInt(currentScreenHeight * preferScreenWith / currentScreenWith);
            if (preferScreenHeight % 2 != 0)
            {
                preferScreenHeight++;
            }
            Screen.SetResolution(preferScreenWith, preferScreenHeight, true);
        }
    }

    public void ClearTargerName()
    {
             currentTargteName = "NotFound";
    }

    public void SetTargetName(string name)
    {
        currentTargteName = name;
    }
    void Update()
    {
        // Poses are read only while the camera runs and the wrapper's start flag is set, so StopAR
        // freezes this transform at its last pose.
        if (ISARCamera.Instance.CameraIsRun() && ISARWrapper.Instance.ISARIsRun())
        {
            PoseData poseData;
            poseData = new PoseData();
            ISARWrapper.Instance.ISARUpdateCameraPose(ref poseData);
            // 通知UI更新对应的状态
          TrackingStatus newTrackingStatus = poseData.status == 0 ? TrackingStatus.LOST : TrackingStatus.TRACKING;
            // Status 0 means not found and any other value means tracking; UpdateTrackingStatus is
            // called only on a change, so overrides see transitions rather than every frame.
            if(MyISARUnity.trackingStatus!=newTrackingStatus)
                UpdateTrackingStatus(newTrackingStatus);
            if (newTrackingStatus == TrackingStatus.TRACKING) {
                Debug.Log("TrackingStatus.TRACKING");
                if ( !isMakeAnimation)
                {

                    // Expects at least three position values and four orientation values (x, y, z,
                    // w) from the native pose.
                    mTrackingPosition = new Vector3(poseData.position[0], poseData.position[1], poseData.position[2]);
                    mTrackingOrientation = new Quaternion(poseData.orientation[0], poseData.orientation[1], poseData.orientation[2], poseData.orientation[3]);

                    // Inverts the target's pose and then turns 90 degrees about -X; with identity
                    // orientation and the target at (0, 0, 1), the camera lands at local (0, -1,
                    // 0).
                    transform.localPosition = Quaternion.AngleAxis(90.0f, Vector3.left) * Quaternion.Inverse(mTrackingOrientation) * -mTrackingPosition;
                    transform.rotation = Quaternion.AngleAxis(90.0f, Vector3.left) * Quaternion.Inverse(mTrackingOrientation);
                }


            }


        }
        if (MyISARUnity.trackingStatus == TrackingStatus.TRACKING )
        {
            if (mFreeMode) {
                Debug.Log("TrackingStatus.LOST");
            }
        }


    }
    public void cameraAnimationCompleted(){
        isMakeAnimation = false;
    }
    /// <summary>
    /// Updates the projection.
    /// </summary>
    private void UpdateProjection()
    {
        Debug.LogFormat("{0}  :UpdateProjection", name);
        Matrix4x4 projectionMat = Matrix4x4.identity;

        // Screen orientation 0 is always passed; the native array must hold 16 values, copied in
        // order through Unity's column-major indexer, so fArray[4] lands in row 0, column 1.
        float[] fArray = ISARWrapper.Instance.GetProjectionMatrixForAndroid(cameraObject.nearClipPlane, cameraObject.farClipPlane, 0);

        for (int i = 0; i < 16; ++i)
        {
            projectionMat[i] = fArray[i];
        }

        // Apply the correct background video mesh scaling, based on the reported
        // video size:
        ISARRenderer.CameraTextureInfo textureInfo = ISARRenderer.Instance.GetVideoTextureInfo();

        // The calulate pass expression have problem
        // Because the video image size is oppsite to the screen size.
        // Such as the video image size = (640 , 480)
        //         the screen size = (480 * 2 , 640 * 2) = (960 , 1280)
        // We need to make it right
        // So the 640 -> 480  and 480 -> 960.

        // The default rotation is 90 , so we swich the image size   

        float bgPlaneAR_X = textureInfo.imageSize.y * Screen.height / textureInfo.imageSize.x;
        float bgPlaneAR_Y = Screen.height;
        // bgPlaneAR_X is integer math on the fixed 640x480 image: a 720x1280 screen gives 480 *
        // 1280 / 640 = 960, so element 0 (horizontal scale) is multiplied by 960 / 720 = 1.333.
        if (bgPlaneAR_X != Screen.width)
        {
            float sizeScale = bgPlaneAR_X / Screen.width;

            projectionMat[0] *= sizeScale;
        }

        if (bgPlaneAR_Y != Screen.height)
        {
            float sizeScale = bgPlaneAR_Y / Screen.height;

            projectionMat[5] *= sizeScale;
        }

        
        cameraObject.projectionMatrix = projectionMat;
    }

    public virtual void StartAR()
    {
        Debug.LogFormat("{0}  :StartAR", name);

        // Sets the wrapper's start flag and native tracking; Update begins reading poses on the
        // next frame if the camera runs.
        ISARWrapper.Instance.StartAR();
    }

    public virtual void StopAR()
    {
        Debug.LogFormat("{0}  :StopAR", name);

        ISARWrapper.Instance.StopAR();
    }

    public void LoadTemplate(string filePath)
    {
        ISARWrapper.Instance.ISARLoadTempLate(filePath);
    }

    public virtual void UpdateTrackingStatus(TrackingStatus status)
    {
        MyISARUnity.trackingStatus = status;
    }

    public virtual void ARThemeChanged(string themeName , Vector2 size)
    {

    }

    ///////////////////////////////////////自由模式/////////////////////////////////////////////
    public void StartFreeModel() {
        Debug.LogFormat("{0}  :StartFreeModel", name);
        // Free mode is gated on the flag of ISARDerivedBehaviour.Instance, not on this object's
        // own isSupportFreeMode.
        if (!ISARDerivedBehaviour.Instance.isSupportFreeMode) return;
        if (gyro == null || (gyro != null && !gyro.enabled))
            EnableGYROInput(true);
        initialRotation = transform.localRotation * Quaternion.Euler(0, 0, 180);

        checkThemeInScreenTimer = 0;

        isMoveThemeToScreen = false;

        // Requires gyro, which the EnableGYROInput call above ensures; the inverse attitude serves
        // as both the starting and the target rotation.
        gyroInitialRotation = Quaternion.Inverse(gyro.attitude);

        moveToQuaternion = gyroInitialRotation;

        isReset = false;
    }
    public void StopFreeModel() {
        if (!ISARDerivedBehaviour.Instance.isSupportFreeMode) return;
        EnableGYROInput(false);
        checkThemeInScreenTimer = 0;
        isMoveThemeToScreen = false;
    }
    /// <summary>
    /// 设置自由模式开关
    /// </summary>
    /// <param name="enabled"></param>
    public void EnableGYROInput(bool enabled) {
        Debug.LogFormat("{0}  :EnableGYROInput", name);
        if (!ISARDerivedBehaviour.Instance.isSupportFreeMode) return;
        if (gyro == null)
        {
            gyro = Input.gyro;
            rotFix = new Quaternion(0, 0, -1, 0);
        }

        gyro.enabled = enabled;
        Debug.Log("EnableGYROInput = " + (enabled ? "true" : "false"));
    }

    public virtual void CheckThemeIsInScreen() { }
    /// <summary>
    /// 复位陀螺仪
    /// </summary>
    protected void ResetGyroPosition() {
        Debug.LogFormat("{0}  :ResetGyroPosition", name);
        if (!ISARDerivedBehaviour.Instance.isSupportFreeMode) return;

        if (!isReset)
        {
            isReset = true;
        }

        // The target becomes the inverse of the current attitude, and the base rotation becomes a
        // fixed Euler (90, 0, 180), independent of the current transform.
        moveToQuaternion = Quaternion.Inverse(gyro.attitude);

        initialRotation = Quaternion.Euler(90, 0, 180);

        isMoveThemeToScreen = true;
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // On pause, the camera is deinitialised only if it is running, and the gyroscope is
            // disabled; native tracking is not stopped here.
            if (ISARCamera.Instance.CameraIsRun())
            {
                ISARCamera.Instance.Deinit();
            }        
            if (gyro != null)
            {
                gyro.enabled = false;
            }
            Debug.Log("eulerAngles 0=" + gameObject.transform.localRotation.eulerAngles.ToString("f4"));
            //返回后台关闭摄像头
        }
        else
        {
            // On resume, the camera is reopened only if not initialised: front stays front and any
            // other direction reopens as back; the gyroscope stays off until it is re-enabled.
            if(!((ISARCameraImpl)ISARCamera.Instance).mCameraIsInit)
            {
                ISARCamera.CameraDirection cameraDirection =   ((ISARCameraImpl)ISARCamera.Instance).arCameraDirection == ISARCamera.CameraDirection.CAMERA_FRONT ? ISARCamera.CameraDirection.CAMERA_FRONT : ISARCamera.CameraDirection.CAMERA_BACK;
                ISARCamera.Instance.Init(cameraDirection);
                ISARCamera.Instance.Start();
            }

            StartCoroutine(logeulerAngles());
        }
    }

    IEnumerator logeulerAngles()
    {
        yield return new WaitForSeconds(2f);
        Debug.Log("eulerAngles 1=" + gameObject.transform.localRotation.eulerAngles.ToString("f4"));
    }
}
