/*
 * Forwards camera control, tracking start and stop, template loading, and pose and projection
 * queries to one Java object reached through the Unity Android bridge. Each public method hands
 * off to a private helper, which fetches that object lazily and calls a Java method by its string
 * name. The names, argument counts and argument types must therefore match the Java side exactly.
 * Tracking state is mirrored in a local flag kept by StartAR and StopAR, and ISARIsRun reports
 * that flag without asking Java.
 */
using UnityEngine;

public class ISARNativeWrapper : IISARWrapper
{
    /// <summary>
    /// Set only after the Java start call returns and cleared before the stop call, so a start call
    /// that throws leaves it false.
    /// </summary>
    private bool isStartAR;

    /// <summary>
    /// Cached Java instance, filled on first use by GetJavaObject.
    /// </summary>
    private AndroidJavaObject javaObj;

    /// <summary>
    /// 相机部分 
    /// </summary>
    /// <param name="camera"></param>
    public int ARCameraInitCamera(int camera)
    {
        // Index values below 2, including negatives, send direction 0, and anything from 2 up
        // sends 1; for example, 1 gives 0 and 3 gives 1.
        int direction = camera < 2 ? 0 : 1;
        return arcameraInitCamera(direction);
    }

    public int ARCameraDeinitCamera()
    {
        return arcameraDeinitCamera();
    }

    public int ARCameraStart()
    {
        return arcameraStart();
    }

    public int ARCameraStop()
    {
        return arcameraStop();
    }

    public int ARCameraSetFlashTorchMode(int on)
    {
        return arcameraSetFlashTorchMode(on);
    }

    public int ARCameraSetFocusMode(int focusMode)
    {
        return arcameraSetFocusMode(focusMode);
    }

    public System.IntPtr ARCameraUpdateTexture()
    {
        return arcameraUpdateCameraTexture();
    }

    public System.IntPtr ARCameraUpdateTexture_y()
    {
        return arcameraUpdateCameraTexture_y();
    }

    public System.IntPtr ARCameraUpdateTexture_uv()
    {
        return arcameraUpdateCameraTexture_uv();
    }
    /// <summary>
    /// AR部分 
    /// </summary>
    /// <param name="poseData"></param>
    public void ISARUpdateCameraPose(ref PoseData poseData)
    {
        updateCameraPose(ref poseData);
    }

    public float[] GetProjectionMatrixForAndroid(float nearClip, float farClip, int screenOrientation)
    {
        return getProjectionMatrix(nearClip, farClip, screenOrientation);
    }

    public void ISARGetTempSize(ref TempSize tempSize)
    {
        getARTempSize(ref tempSize);
    }

    public void StartAR()
    {
        startAR(true);
        isStartAR = true;
    }

    public void StopAR()
    {
        isStartAR = false;
        startAR(false);
    }

    public bool ISARIsRun()
    {
        return isStartAR;
    }

    public bool ISARLoadTempLate(string filePath)
    {
        return loadARTemplate(filePath);
    }

    private AndroidJavaObject GetJavaObject()
    {
        // The static field of the Java class is read only while nothing is cached, so a null
        // result is fetched again on the next call.
        if(javaObj== null)
        {
            AndroidJavaClass aj = new AndroidJavaClass("com.nortavio.ar.unity.ISARCamera");
            javaObj = aj.GetStatic<AndroidJavaObject>("sISARCamera");
        }
        return javaObj;
    }

    private int arcameraInitCamera(int camera)
    {
        return this.GetJavaObject().Call<int>("arcameraInitCamera", new object[]
        {
            camera
        });
    }

    private int arcameraDeinitCamera()
    {
        return this.GetJavaObject().Call<int>("arcameraDeinitCamera", new object[0]);
    }

    private int arcameraStart()
    {
        return this.GetJavaObject().Call<int>("arcameraStart", new object[0]);
    }

    private int arcameraStop()
    {
        return this.GetJavaObject().Call<int>("arcameraStop", new object[0]);
    }

    private int arcameraSetFlashTorchMode(int on)
    {
        return this.GetJavaObject().Call<int>("arcameraSetFlashTorchMode", new object[]
        {
            on
        });
    }

    private int arcameraSetFocusMode(int focusMode)
    {
        return this.GetJavaObject().Call<int>("arcameraSetFocusMode", new object[]
        {
            focusMode
        });
    }

    private System.IntPtr arcameraUpdateCameraTexture()
    {
        return System.IntPtr.Zero;
    }

    private System.IntPtr arcameraUpdateCameraTexture_y()
    {
        // The Java side returns an int, which is converted to IntPtr for the caller.
        return (System.IntPtr)this.GetJavaObject().Call<int>("arcameraUpdateCameraTexture_y", new object[0]);
    }

    private System.IntPtr arcameraUpdateCameraTexture_uv()
    {
        return (System.IntPtr)this.GetJavaObject().Call<int>("arcameraUpdateCameraTexture_uv", new object[0]);
    }
    /// <summary>
    /// AR部分 
    /// </summary>
    /// <param name="poseData"></param>
    private void updateCameraPose(ref PoseData poseData)
    {
        // Fills the caller's struct in place using three separate Java calls; the arrays are
        // stored as returned, and Update later reads three position values and four orientation
        // values from them.
        int status = this.GetJavaObject().Call<int>("getStatus", new object[0]);
        float[] position = this.GetJavaObject().Call<float[]>("getPosition", new object[0]);
        float[] orientation = this.GetJavaObject().Call<float[]>("getOrientation", new object[0]);
        poseData.status = status;
        poseData.position = position;
        poseData.orientation = orientation;
    }

    private float[] getProjectionMatrix(float nearClip, float farClip, int screenOrientation)
    {
        // Arguments are boxed in this order, so the Java method must take two floats followed by
        // an int.
        return this.GetJavaObject().Call<float[]>("getProjectionMatrix", new object[]
        {
            nearClip,
            farClip,
            screenOrientation
        });
    }

    private bool loadARTemplate(string filePath)
    {
        return this.GetJavaObject().Call<bool>("loadARTemplate", new object[]
        {
            filePath
        });
    }

    private void getARTempSize(ref TempSize tempSize)
    {
    }

    private void startAR(bool isStart)
    {
        // Call without a type argument invokes a Java method that returns nothing.
        this.GetJavaObject().Call("startAR", new object[]
        {
            isStart
        });
    }
}
