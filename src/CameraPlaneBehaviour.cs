/*
 * Shows the live camera feed on this object's mesh. Its material gets two textures: a one-channel
 * Y texture as the main texture and a two-channel UV texture as _SamplerUV. Each frame both are
 * repointed at native textures taken from ISARCamera. The textures are rebuilt, and the mesh
 * re-oriented and scaled to the image aspect, at Start and again on the first Update after a
 * config change or a resume; pausing destroys them. _isBegin stays 0 until a frame arrives with
 * both native pointers set, then turns 1, and the platform is notified once per texture set.
 */
using System;
using UnityEngine;

public class CameraPlaneBehaviour : MonoBehaviour {
    public Camera mCamera;

    private Texture2D mTexture_y;
    private Texture2D mTexture_uv;
    /// <summary>
    /// Reset whenever textures are created or destroyed, so the _isBegin switch and the platform
    /// notice happen once per texture set.
    /// </summary>
    private bool isShowCameraImg;
    public bool mEnableScanEffect = true;
    private ISARRenderer.CameraTextureInfo mTextureInfo;
    private int mViewWidth;
    private int mViewHeight;

    /// <summary>
    /// Deferred rebuild request, set by OnVideoBackgroundConfigChanged or on resume and consumed by
    /// the next Update.
    /// </summary>
    private bool mVideoBgConfigChanged;

    void Start()
    {
        UpdateCameraPlan();
        // Clears any request made before Start, since the textures were just rebuilt; otherwise
        // the first Update would rebuild them a second time.
        mVideoBgConfigChanged = false;
    }

    public void EnableScanEffect( string enable )
    {
        if ( enable != null )
        {
            // Exact, case-sensitive match: "true" enables, and any other non-null string (even
            // "True") disables. Null changes nothing.
            mEnableScanEffect = enable.Equals( "true" );
			ISARCameraEffectBehaviour.Instance.isAllowEffect = mEnableScanEffect;
        }
    }
	
    public void SetFuPianScriptEnable(string enable)
    {

        // Scan requests are ignored while the scan effect is disabled.
        if (!mEnableScanEffect)
        {
            return;
        }
        ISARCameraEffectBehaviour.Instance.SetScanEnable(enable);
    }

    private void UpdateCameraPlan()
    {
        // Old textures are destroyed before new ones are made; the fields need no nulling here
        // because they are reassigned right away.
        if (mTexture_y != null)
        {
            Destroy(mTexture_y);
        }
        if (mTexture_uv != null)
        {
            Destroy(mTexture_uv);
        }
        CreateAndSetVideoTexture();
        // Texture info must be fetched before PositionCameraMesh, which divides by its image size.
        mTextureInfo = ISARRenderer.Instance.GetVideoTextureInfo();

        PositionCameraMesh();
    }

    public void DestroyCameraTexture()
    {
        if (mTexture_y != null)
        {
            Destroy(mTexture_y);
            // Nulling matters: Update skips the upload while either texture is null.
            mTexture_y = null;
        }
        if (mTexture_uv != null)
        {
            Destroy(mTexture_uv);
            mTexture_uv = null;
        }

        this.GetComponent<Renderer>().material.mainTexture = null;
        this.GetComponent<Renderer>().material.SetTexture("_SamplerUV", null);
        this.GetComponent<Renderer>().material.SetFloat("_isBegin", 0.0f);
        isShowCameraImg = false;
    }

    void Update()
    {
        if (mVideoBgConfigChanged)
        {
            UpdateCameraPlan();
            mVideoBgConfigChanged = false;
        }
        if (ISARCamera.Instance.CameraIsRun() && mTexture_y != null && mTexture_uv != null)
        {
            IntPtr native_ptr = ISARCamera.Instance.UpdateTexture_y();
            IntPtr native_ptr_uv = ISARCamera.Instance.UpdateTexture_uv();

            // First usable frame: _isBegin goes to 1 and the platform gets STATUS_CAMERA, and
            // isShowCameraImg keeps this from repeating.
            if(!isShowCameraImg && native_ptr != IntPtr.Zero && native_ptr_uv != IntPtr.Zero)
            {
                this.GetComponent<Renderer>().material.SetFloat("_isBegin", 1.0f);
                isShowCameraImg = true;
                UnityToPlatform.U2PIASRThemeStatus(ARThemeStatus.STATUS_CAMERA);
            }

            // A zero pointer, which ISARCameraImpl returns while not started, means there is no
            // frame, so the textures keep their last contents.
            if (native_ptr != IntPtr.Zero && native_ptr_uv != IntPtr.Zero)
            {
                mTexture_y.UpdateExternalTexture(native_ptr);
                mTexture_uv.UpdateExternalTexture(native_ptr_uv);
            }
        }
    }

    public void CancelDelayDrawCameraTexture()
    {
        DestroyCameraTexture();
    }

    private void PositionCameraMesh()
    {
        // Local rotation is 270° about X, then 90° about the already rotated Y axis.
        gameObject.transform.localRotation = Quaternion.AngleAxis(270.0f, Vector3.right);
        gameObject.transform.localRotation *= Quaternion.AngleAxis(90.0f, Vector3.up);

        // The cast holds because ISARCamera.Instance only ever creates ISARCameraImpl.
        if (((ISARCameraImpl)ISARCamera.Instance).arCameraDirection == ISARCamera.CameraDirection.CAMERA_FRONT)
        {
            // The front camera negates Z and the back camera negates X, mirroring the plane on
            // different axes. Z is image y/x: an imageSize of (640, 480) gives 1.0f * 480 / 640 =
            // 0.75, so -0.75 for front and 0.75 for back. Multiplying by 1.0f first keeps the
            // division in floating point.
            gameObject.transform.localScale = new Vector3(1, 1, -1.0f * mTextureInfo.imageSize.y / mTextureInfo.imageSize.x);
        }
        else
        {
            gameObject.transform.localScale = new Vector3(-1, 1, 1.0f * mTextureInfo.imageSize.y / mTextureInfo.imageSize.x);
        }

        mCamera.orthographic = true;

        // An orthographic size of 5 makes the view 10 world units tall.
        float orthographicSize = 5;
        mCamera.orthographicSize = orthographicSize;
    }

    private bool ShouldFitWidth()
    {
        float screenAspect = (float)Screen.width / (float)Screen.height;
        float imageAspect = (float)mTextureInfo.imageSize.y / (float)mTextureInfo.imageSize.x;

        // Compares screen width/height with image y/x: a 1080x1920 screen (0.5625) against a
        // 640x480 image (0.75) returns false.
        return screenAspect >= imageAspect;
    }

    private void CreateAndSetVideoTexture()
    {
        // Zero-size placeholders that UpdateExternalTexture later points at native textures.
        // RFloat holds one channel for Y, and RGFloat holds two for UV.
        mTexture_y = new Texture2D(0, 0, TextureFormat.RFloat, true);
        mTexture_y.filterMode = FilterMode.Bilinear;
        mTexture_y.wrapMode = TextureWrapMode.Clamp;

        mTexture_uv = new Texture2D(0, 0, TextureFormat.RGFloat, true);
        mTexture_uv.filterMode = FilterMode.Bilinear;
        mTexture_uv.wrapMode = TextureWrapMode.Clamp;

        this.GetComponent<Renderer>().material.mainTexture = mTexture_y;
        this.GetComponent<Renderer>().material.SetTexture("_SamplerUV", mTexture_uv);
        this.GetComponent<Renderer>().material.SetFloat("_isBegin", 0.0f);
        isShowCameraImg = false;
    }


    public void OnVideoBackgroundConfigChanged()
    {
        mVideoBgConfigChanged = true;
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // Textures are dropped on pause; resume only sets the flag, so the rebuild happens in
            // the next Update.
            DestroyCameraTexture();
        }
        else
        {
            mVideoBgConfigChanged = true;
        }
    }
}
