/*
 * Drives the scene's ISARCapture, found once in Start and dropped if inactive, so later calls then
 * do nothing. Platform notifications go out only when capture actually starts or stops, and
 * destroying this component also destroys the capture.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenRecordBehaviour : MonoBehaviour {
	
	bool isRecording = false;
	bool isPaused = false;
	bool isRecordingFinished = false;
	ISARCapture capture;

	void Start() {
		capture = FindObjectOfType<ISARCapture>();
		if (capture != null && !capture.isActiveAndEnabled)
			capture = null;
	}

	public void ResetRecorder()
	{
	}

	public void StartScreenRecording()
	{
		if (capture != null)
		{
			// Initializes lazily on the first start.
			if (!capture.isInit)
			{
				capture.init();
			}

			if (!capture.isRunning)
			{
				capture.StartCapturing();
				UnityToPlatform.ActiveISARVideoRecordStarted ();
			}
		}
	}

	public void StopScreenRecording()
	{
		if (capture !=  null && capture.isRunning)
		{
			capture.StopCapturing();
			UnityToPlatform.ActiveISARVideoRecordComplete ();
		}
	}

	void OnDestroy()
	{
		if (capture != null)
		{
			Destroy(capture);
			capture = null;
		}
	}
}
