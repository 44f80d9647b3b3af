// Stands in for the device's camera and tracker behind com.nortavio.ar.unity.ISARCamera (called by ISARNativeWrapper):
// the camera calls succeed, the tracker reports what the player's last `pose` / `lost` line said.
using System;
using System.IO;
using UnityEngine;

namespace com.nortavio.ar.unity
{
	public class ISARCamera
	{
		public static ISARCamera sISARCamera = new ISARCamera();

		const float VerticalFieldOfView = 60f;

		bool started, arStarted;
		int status;
		float[] position = { 0f, 0f, 0f };
		float[] orientation = { 0f, 0f, 0f, 1f };

		// The tracker finds the target at this pose (the player's `pose` line) or loses it (`lost`).
		public void Track(float[] targetPosition, float[] targetOrientation)
		{
			status = 1;
			position = targetPosition;
			orientation = targetOrientation;
		}

		public void Lose()
		{
			status = 0;
		}

		public int arcameraInitCamera(int direction)
		{
			AndroidLog.Print(nameof(arcameraInitCamera), direction);
			return 1;
		}

		public int arcameraDeinitCamera()
		{
			AndroidLog.Print(nameof(arcameraDeinitCamera));
			started = false;
			return 1;
		}

		public int arcameraStart()
		{
			AndroidLog.Print(nameof(arcameraStart));
			started = true;
			return 1;
		}

		public int arcameraStop()
		{
			AndroidLog.Print(nameof(arcameraStop));
			started = false;
			return 1;
		}

		public int arcameraSetFlashTorchMode(int on)
		{
			AndroidLog.Print(nameof(arcameraSetFlashTorchMode), on);
			return 1;
		}

		public int arcameraSetFocusMode(int focusMode)
		{
			AndroidLog.Print(nameof(arcameraSetFocusMode), focusMode);
			return 1;
		}

		// The camera image textures: a texture id while the camera runs, 0 while it gives no frames.
		public int arcameraUpdateCameraTexture_y()
		{
			int texture = started ? 1 : 0;
			AndroidLog.PrintOnChange(this, nameof(arcameraUpdateCameraTexture_y), texture);
			return texture;
		}

		public int arcameraUpdateCameraTexture_uv()
		{
			int texture = started ? 2 : 0;
			AndroidLog.PrintOnChange(this, nameof(arcameraUpdateCameraTexture_uv), texture);
			return texture;
		}

		// The tracker reports a found target only while AR tracking is started.
		public int getStatus()
		{
			int answer = arStarted ? status : 0;
			AndroidLog.PrintOnChange(this, nameof(getStatus), answer);
			return answer;
		}

		public float[] getPosition()
		{
			AndroidLog.PrintOnChange(this, nameof(getPosition), position);
			return position;
		}

		public float[] getOrientation()
		{
			AndroidLog.PrintOnChange(this, nameof(getOrientation), orientation);
			return orientation;
		}

		// A perspective projection for these clip planes and the screen's aspect, as 16 values in column-major order.
		public float[] getProjectionMatrix(float nearClip, float farClip, int screenOrientation)
		{
			AndroidLog.Print(nameof(getProjectionMatrix), nearClip, farClip, screenOrientation);
			float f = 1f / (float)Math.Tan(VerticalFieldOfView * Math.PI / 360.0);
			float aspect = (float)Screen.width / Screen.height;
			float[] m = new float[16];
			m[0] = f / aspect;
			m[5] = f;
			m[10] = -(farClip + nearClip) / (farClip - nearClip);
			m[11] = -1f;
			m[14] = -2f * farClip * nearClip / (farClip - nearClip);
			return m;
		}

		public bool loadARTemplate(string filePath)
		{
			AndroidLog.Print(nameof(loadARTemplate), filePath);
			return File.Exists(filePath);
		}

		public void startAR(bool isStart)
		{
			AndroidLog.Print(nameof(startAR), isStart);
			arStarted = isStart;
		}
	}
}
