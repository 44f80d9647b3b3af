// Stands in for the Android host app: Unity's com.unity3d.player.UnityPlayer and the app's activity that
// UnityToPlatform and RedPacketPlugin call. Each call prints one line; the drawing calls answer with a blank PNG.
using System.IO;
using StbImageWriteSharp;

namespace com.unity3d.player
{
	public class UnityPlayer
	{
		/// <summary>
		/// In Unity this static field holds the Android activity that runs the player; here it is
		/// one plain C# object, made when the class is first used, so every call sent through it
		/// reaches the methods below.
		/// </summary>
		public static UnityPlayerActivity currentActivity = new UnityPlayerActivity();
	}

	public class UnityPlayerActivity
	{
		// What the app's drawing methods answer: a transparent PNG of the size asked for (none for an empty size).
		static byte[] BlankPng(int width, int height)
		{
			if (width <= 0 || height <= 0) return new byte[0];
			using (MemoryStream stream = new MemoryStream())
			{
				new ImageWriter().WritePng(new byte[width * height * 4], width, height, ColorComponents.RedGreenBlueAlpha, stream);
				return stream.ToArray();
			}
		}

		public void ISARWeatherDeviceStatusUpdate(bool horizontal) { AndroidLog.Print(nameof(ISARWeatherDeviceStatusUpdate), horizontal); }
		// The app lets no video play full screen while the screen is recorded.
		bool recording;

		public void ISARVideoRecordStarted() { AndroidLog.Print(nameof(ISARVideoRecordStarted)); recording = true; }
		public void ISARVideoRecordComplete() { AndroidLog.Print(nameof(ISARVideoRecordComplete)); recording = false; }
		public void ISARWeatherDataDownloadCompleted() { AndroidLog.Print(nameof(ISARWeatherDataDownloadCompleted)); }
		public void ISARWeatherMoveUI(bool isRightDirection) { AndroidLog.Print(nameof(ISARWeatherMoveUI), isRightDirection); }
		public void ISARUIButtonsAppear(string buttonsData) { AndroidLog.Print(nameof(ISARUIButtonsAppear), buttonsData); }
		public void ISARARStatus(int status) { AndroidLog.Print(nameof(ISARARStatus), status); }
		public void ISARThemeStatus(int status) { AndroidLog.Print(nameof(ISARThemeStatus), status); }
		public void ISARImageTargetChanged(string name, float width, float height) { AndroidLog.Print(nameof(ISARImageTargetChanged), name, width, height); }
		public void PlaySoundEffect(int type, string filePath) { AndroidLog.Print(nameof(PlaySoundEffect), type, filePath); }
		public void ISARCameraImageBuffer(string imagePath, int width, int height) { AndroidLog.Print(nameof(ISARCameraImageBuffer), imagePath, width, height); }
		public void ISARShowLoadProgress(float progress) { AndroidLog.Print(nameof(ISARShowLoadProgress), progress); }
		public void ISARTouchAction(string actionDic) { AndroidLog.Print(nameof(ISARTouchAction), actionDic); }
		public void ISARThemeUpdatePageTo(int pageIndex) { AndroidLog.Print(nameof(ISARThemeUpdatePageTo), pageIndex); }
		public void ISARShowPageView(int pageCount) { AndroidLog.Print(nameof(ISARShowPageView), pageCount); }
		public void ISARUnityPaused(int pause) { AndroidLog.Print(nameof(ISARUnityPaused), pause); }
		public void PlayFullScreenMovie(string fileName) { AndroidLog.Print(nameof(PlayFullScreenMovie), fileName); }
		public void DeviceNotSupportREC() { AndroidLog.Print(nameof(DeviceNotSupportREC)); }
		public void VideoRECStarted() { AndroidLog.Print(nameof(VideoRECStarted)); }
		public void VideoRECStoped() { AndroidLog.Print(nameof(VideoRECStoped)); }
		public void ISARVibrationHandler() { AndroidLog.Print(nameof(ISARVibrationHandler)); }
		public void ISARDoStartARSearch() { AndroidLog.Print(nameof(ISARDoStartARSearch)); }
		public void ISARCameraCanOpen(bool isOpen) { AndroidLog.Print(nameof(ISARCameraCanOpen), isOpen); }
		public void ISARGetWatchComponentData() { AndroidLog.Print(nameof(ISARGetWatchComponentData)); }
		public void ISARClickWatchComponent() { AndroidLog.Print(nameof(ISARClickWatchComponent)); }
		public void ISARScreenWH(int width, int height) { AndroidLog.Print(nameof(ISARScreenWH), width, height); }
		public void ISARDestroyThemeOk(int type) { AndroidLog.Print(nameof(ISARDestroyThemeOk), type); }
		public void ISARLoadTimeOut(int type) { AndroidLog.Print(nameof(ISARLoadTimeOut), type); }
		public void ISARCameraIsChanged() { AndroidLog.Print(nameof(ISARCameraIsChanged)); }

		public bool ISARIsVideoAllowFullScreen()
		{
			AndroidLog.Print(nameof(ISARIsVideoAllowFullScreen));
			return !recording;
		}

		public byte[] ISARDrawCustomImage(int shape, float r, float g, float b, int type, int width, int height)
		{
			AndroidLog.Print(nameof(ISARDrawCustomImage), shape, r, g, b, type, width, height);
			return BlankPng(width, height);
		}

		public byte[] ISARDrawShapeControl(int width, int height, int cornerRadius, float r, float g, float b)
		{
			AndroidLog.Print(nameof(ISARDrawShapeControl), width, height, cornerRadius, r, g, b);
			return BlankPng(width, height);
		}

		public byte[] ISARCustomControlImage(int width, int height, bool hasIcon, int type, string text, float cornerRadius,
			float[] color, float[] textColor, int fontSize)
		{
			AndroidLog.Print(nameof(ISARCustomControlImage), width, height, hasIcon, type, text, cornerRadius, color, textColor, fontSize);
			return BlankPng(width, height);
		}

		public byte[] ISARDrawTextControl(string text, int fontSize, int width, int height, float r, float g, float b)
		{
			AndroidLog.Print(nameof(ISARDrawTextControl), text, fontSize, width, height, r, g, b);
			return BlankPng(width, height);
		}

		public byte[] ISARCustomMusicImage(int width, int height, float cornerRadius, float[] color)
		{
			AndroidLog.Print(nameof(ISARCustomMusicImage), width, height, cornerRadius, color);
			return BlankPng(width, height);
		}

		public byte[] ISARProcessBlurImage(string filePath, int width, int height)
		{
			AndroidLog.Print(nameof(ISARProcessBlurImage), filePath, width, height);
			return BlankPng(width, height);
		}

		public byte[] ISARDrawNoWidgets(int width, int height, float[] colorStart, float[] colorEnd, string text)
		{
			AndroidLog.Print(nameof(ISARDrawNoWidgets), width, height, colorStart, colorEnd, text);
			return BlankPng(width, height);
		}

		// Asked without a size; UnityToPlatform reads the answer as a 128x64 image.
		public byte[] IARPoiu7283hd39442hdh()
		{
			AndroidLog.Print(nameof(IARPoiu7283hd39442hdh));
			return BlankPng(128, 64);
		}

		public void ISARRedPacketAuthorizationRequest(string redPacketData) { AndroidLog.Print(nameof(ISARRedPacketAuthorizationRequest), redPacketData); }
		public void ISARRedPacketStarted() { AndroidLog.Print(nameof(ISARRedPacketStarted)); }
		public void ISARRedPacketEnded() { AndroidLog.Print(nameof(ISARRedPacketEnded)); }
		public void ISARRedPacketTimeUpdate(int time) { AndroidLog.Print(nameof(ISARRedPacketTimeUpdate), time); }
		public void ISARRedPacketCatchedSomething(int type, float amount) { AndroidLog.Print(nameof(ISARRedPacketCatchedSomething), type, amount); }
		public void ISARRedPacketLastThreeTimes(int times) { AndroidLog.Print(nameof(ISARRedPacketLastThreeTimes), times); }
		public void ISARRedPacketCatchStatus(int status) { AndroidLog.Print(nameof(ISARRedPacketCatchStatus), status); }
	}
}
