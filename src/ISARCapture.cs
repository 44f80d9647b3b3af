/*
 * Records the screen as numbered JPG files. init must come first, since it makes the screen-sized
 * texture. StartCapturing empties ScreenRecord under MyISARUnity.saveDataPath and starts a
 * coroutine that copies each rendered frame into that texture and writes it out until
 * StopCapturing.
 */
using UnityEngine;
using System.Collections;
using System.IO;

/// <summary>
/// 录屏: 录制时逐帧截取屏幕, 按编号保存为JPG图片
/// </summary>
public class ISARCapture : MonoBehaviour {

	public bool isInit = false;
	public bool isRunning = false;

	//帧图片文件夹
	private string mRecordPath;
	private int mFrameIndex;
	private Texture2D mFrameTexture;

	public void init()
	{
		mFrameTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		isInit = true;
	}

	public void StartCapturing()
	{
		mRecordPath = MyISARUnity.saveDataPath + "/ScreenRecord";
		if (Directory.Exists(mRecordPath))
		{
			// Deleting first keeps a new recording from mixing with the frames of the last one.
			Directory.Delete(mRecordPath, true);
		}
		Directory.CreateDirectory(mRecordPath);
		mFrameIndex = 0;
		isRunning = true;
		StartCoroutine("CaptureFrames");
	}

	public void StopCapturing()
	{
		StopCoroutine("CaptureFrames");
		isRunning = false;
	}

	IEnumerator CaptureFrames()
	{
		while (true)
		{
			yield return new WaitForEndOfFrame();
			mFrameTexture.ReadPixels(new Rect(0, 0, mFrameTexture.width, mFrameTexture.height), 0, 0);
			mFrameTexture.Apply();
			// D5 pads to five digits, so frame 42 is written as 00042.jpg and the names sort in
			// frame order.
			File.WriteAllBytes(mRecordPath + "/" + mFrameIndex.ToString("D5") + ".jpg", mFrameTexture.EncodeToJPG());
			mFrameIndex++;
		}
	}
}
