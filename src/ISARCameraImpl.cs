/*
 * Implements ISARCamera by forwarding each call to ISARWrapper.Instance and tracking init and
 * start state in two flags; native calls report failure as 0. Flash, focus and texture calls are
 * refused while not started. CameraIsRun reports the start flag without asking native code, and
 * CameraPlaneBehaviour relies on that flag and on zero pointers to skip frames.
 */
using System;
using UnityEngine;

public class ISARCameraImpl : ISARCamera
{
    public CameraDirection arCameraDirection;
    public bool mCameraIsInit = false;
    public bool mCameraIsStart = false;

    public override bool Init(CameraDirection cameraDirection)
    {
        // Direction and init flag are stored only on native success, and the started callback runs
        // after they are set.
        if (InitCamera((int)cameraDirection) == 0)
        {
            return false;
        }
        arCameraDirection = cameraDirection;
        mCameraIsInit = true;

        ISARDerivedManager.Instance.ARCameraStartedCallback();
        return true;
    }

    public override bool Deinit()
    {
        // Flags are cleared before the native call, so they read false even if deinit fails.
        mCameraIsStart = false;
        mCameraIsInit = false;
        if (DeinitCamera() == 0)
        {
            return false;
        }
        return true;
    }
    public override bool Start()
    {
        Debug.LogFormat("{0}  :Start", "ISARCamera");

        // Clears the colour buffer to opaque black, leaving depth untouched, before the native
        // start.
        GL.Clear(false, true, new Color(0, 0, 0, 1));
        if (StartCamera() == 0)
        {
            return false;
        }

        // Set only on success; after a failed start, the texture calls keep returning IntPtr.Zero.
        mCameraIsStart = true;
        return true;
    }
    public override bool Stop()
    {
        Debug.LogFormat("{0}  :Stop", "ISARCamera");
        // Cleared before the native stop, so a failed stop still reads as not running.
        mCameraIsStart = false;
        if (StopCamera() == 0)
        {
            return false;
        }
        return true;
    }

    public override bool SetFlashTorchMode(bool on)
    {
        if (!mCameraIsStart)
        {
            return false;
        }
        // The bool is passed to native code as 1 or 0.
        if (ISARWrapper.Instance.ARCameraSetFlashTorchMode(on ? 1 : 0) == 0)
        {
            return false;
        }
        return true;
    }

    public override bool SetFocusMode(FocusMode mode)
    {
        if (!mCameraIsStart)
        {
            return false;
        }
        if (ISARWrapper.Instance.ARCameraSetFocusMode((int)mode) == 0)
        {
            return false;
        }
        return true;
    }

    public override IntPtr UpdateTexture()
    {
        // IntPtr.Zero is the "no frame" value that callers check before uploading.
        if (!mCameraIsStart)
        {
            return IntPtr.Zero;
        }
        return ISARWrapper.Instance.ARCameraUpdateTexture();
    }

    public override IntPtr UpdateTexture_y()
    {
        if (!mCameraIsStart)
        {
            return IntPtr.Zero;
        }
        return ISARWrapper.Instance.ARCameraUpdateTexture_y();
    }

    public override IntPtr UpdateTexture_uv()
    {
        if (!mCameraIsStart)
        {
            return IntPtr.Zero;
        }
        return ISARWrapper.Instance.ARCameraUpdateTexture_uv();
    }

    public override bool CameraIsRun()
    {
        return mCameraIsStart;
    }

    private int InitCamera(int camera)
    {
        Debug.LogFormat("{0}  :InitCamera", "ISARCamera");
        return ISARWrapper.Instance.ARCameraInitCamera(camera);
    }

    private int DeinitCamera()
    {
        return ISARWrapper.Instance.ARCameraDeinitCamera();
    }

    private int StartCamera()
    {
        Debug.LogFormat("{0}  :StartCamera", "ISARCamera");
        return ISARWrapper.Instance.ARCameraStart();
    }

    private int StopCamera()
    {
        Debug.LogFormat("{0}  :StopCamera", "ISARCamera");
        return ISARWrapper.Instance.ARCameraStop();
    }
}
