/*
 * Declares the abstract camera interface: lifecycle calls, flash and focus control, and per-frame
 * native texture pointers. Instance creates the single ISARCameraImpl lazily on first access.
 */
using System;
using UnityEngine;

public abstract class ISARCamera
{
    /// <summary>
    /// ISARCameraImpl.Init passes these to native code as their int values (0, 1, 2), so member
    /// order matters.
    /// </summary>
    public enum CameraDirection
    {
        CAMERA_DEFAULT,
        CAMERA_BACK,
        CAMERA_FRONT,
    }

    public enum FocusMode
    {
        FOCUS_MODE_NORMAL,
        FOCUS_MODE_TRIGGERAUTO,
        FOCUS_MODE_CONTINUOUSAUTO,
        FOCUS_MODE_INFINITY,
        FOCUS_MODE_MACRO
    }

    public struct CameraData
    {
        public int width;
        public int height;
        public float frameRate;
    }

	private static ISARCamera mInstance = null;
	public static ISARCamera Instance
	{
		get{
			// Double-checked lock on the type object, so that concurrent first callers create only
			// one instance.
			if (mInstance == null)
			{
				lock (typeof(ISARCamera))
				{
					if (mInstance == null)
					{
                        mInstance = new ISARCameraImpl();
                    }
				}
			}
			return mInstance;
		}
	}

    public WebCamTexture webCamera;
    public abstract bool Init(CameraDirection cameraDirection);
    public abstract bool Deinit();
    public abstract bool Start();
    public abstract bool Stop();
    public abstract bool SetFlashTorchMode(bool on);
    public abstract bool SetFocusMode(FocusMode mode);
    public abstract IntPtr UpdateTexture();
    public abstract IntPtr UpdateTexture_y();
    public abstract IntPtr UpdateTexture_uv();
    public abstract bool CameraIsRun();
}
