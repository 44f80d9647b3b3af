/*
 * Bridges Unity code to the hosting Android activity. Most methods get the cached current activity
 * through GetJavaObject and call a Java method on it by name with the given arguments. The void
 * notification methods do nothing when no activity is available. The drawing methods ask Java for
 * encoded image bytes and turn them into Texture2D objects, mostly through textureWithPtrA. Shared
 * static state links this class to the rest of the program: U2PIASRThemeStatus writes
 * MyISARUnity.arStatus, and textureWithPtrA reads MyISARUnity.screenScale.
 */
using UnityEngine;

public class UnityToPlatform
{
	/// <summary>
	/// Cached handle to the Unity player's current Android activity, filled lazily by GetJavaObject
	/// and shared by every bridge call; it stays null until a lookup returns a non-null activity.
	/// </summary>
	private static AndroidJavaObject javaObj = null;

	/// <summary>
	/// Typical notification method: a null activity skips the call silently. The Java method is
	/// resolved by its name string at run time, so that string must match the Java side exactly.
	/// </summary>
	public static void ActiveISARWeatherDeviceStatusUpdate(bool horizontal)
	{
		AndroidJavaObject obj = GetJavaObject();
		if (obj != null) {
			obj.Call("ISARWeatherDeviceStatusUpdate", horizontal);
		}
	}

	public static void ActiveISARVideoRecordStarted()
	{
		AndroidJavaObject obj = GetJavaObject();
		if (obj != null) {
			obj.Call("ISARVideoRecordStarted");
		}
	}

	public static void ActiveISARVideoRecordComplete()
	{
		AndroidJavaObject obj = GetJavaObject();
		if (obj != null) {
			obj.Call("ISARVideoRecordComplete");
		}
	}

	public static void ActiveISARWeatherDataDownloadCompleted()
	{
		AndroidJavaObject obj = GetJavaObject();
		if (obj != null) {
			obj.Call("ISARWeatherDataDownloadCompleted");
		}
	}

	public static void ActiveISARWeatherMoveUI(bool isRightDirection)
	{
		AndroidJavaObject obj = GetJavaObject();
		if (obj != null) {
			obj.Call("ISARWeatherMoveUI", isRightDirection);
		}
	}

	/// <summary>
	/// Looks up UnityPlayer.currentActivity through JNI on the first call and caches it, so later
	/// calls skip the lookup; a null result is not cached and the next call tries again.
	/// </summary>
	static AndroidJavaObject GetJavaObject()
	{
		if (javaObj == null) {
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			javaObj = jc.GetStatic<AndroidJavaObject>("currentActivity");
		}
		return javaObj;
	}

	public static void ActiveISARUIButtonsAppear(string buttonsData)
	{
		AndroidJavaObject obj = GetJavaObject();
		if (obj != null) {
			obj.Call("ISARUIButtonsAppear", buttonsData);
		}

	}

	public static void U2PISARARStatus(int status)
	{
		AndroidJavaObject obj = GetJavaObject();
		if (obj != null) {
			obj.Call("ISARARStatus", status);
		}
	}

	/// <summary>
	/// Every status except STATUS_CAMERA is stored in MyISARUnity.arStatus, so a camera status
	/// reaches Java without replacing the last theme state. The enum is sent as its int value, so
	/// reordering ARThemeStatus changes the numbers Java receives.
	/// </summary>
	public static void U2PIASRThemeStatus(ARThemeStatus status)
	{
		if (status != ARThemeStatus.STATUS_CAMERA) {
			MyISARUnity.arStatus = status;
		}
		AndroidJavaObject obj = GetJavaObject();
		if (obj != null) {
			obj.Call("ISARThemeStatus", (int)status);
		}
	}


	public static void U2PIASRImageTargetChanged(string name, float width, float height)
	{
		AndroidJavaObject obj = GetJavaObject();
		if (obj != null) {
			obj.Call("ISARImageTargetChanged", name, width, height);
		}
	}

	public static void ISARPlaySoundEffect(int type, string filePath) {
		AndroidJavaObject obj = GetJavaObject();
		if (obj != null) {
			obj.Call("PlaySoundEffect", type, filePath);
		}
	}

	public static void U2PISARCameraImageBuffer(string imagePath, int bufferWidth, int bufferHeight)
	{
		AndroidJavaObject obj = GetJavaObject();
		if (obj != null) {
			obj.Call("ISARCameraImageBuffer", imagePath, bufferWidth, bufferHeight);
		}
	}

	/// <returns>The I S AR draw custom image.</returns>
	public static Texture2D ActiveISARDrawCustomImage(int shape, Color color, int type, int width, int height)
	{
		// Shape 1 always uses a height of 100, whatever height the caller passed, and that height
		// goes both to Java and to the texture.
		if (shape == 1) {
			height = 100;
		}
		// Only the red, green and blue channels are sent, so alpha is dropped; the returned bytes
		// go to LoadImage, which decodes PNG or JPG data.
		byte[] ptrData = GetJavaObject().Call<byte[]>("ISARDrawCustomImage", shape, color.r, color.g, color.b, 
		                                             type, width, height);

		// Unlike textureWithPtrA, this texture is RGBA32 without mipmaps; LoadImage resizes it to
		// the decoded image, so width and height are only starting sizes.
		Texture2D customImage = new Texture2D(width, height, TextureFormat.RGBA32, false);
		customImage.filterMode = FilterMode.Bilinear;
		customImage.wrapMode = TextureWrapMode.Clamp;
		customImage.LoadImage(ptrData);
		customImage.Apply();

		return customImage;
	}

	/// <summary>
	/// Draws the shape.
	/// </summary>
	public static Texture2D ActiveISARDrawShapeControl(int width, int height, 
	                                                  float cornerRadius, Color color){
		// The corner radius is truncated to an int, so 7.9 becomes 7, whereas the custom control
		// and music image calls pass it as a float.
		byte[] ptrData = GetJavaObject().Call<byte[]>("ISARDrawShapeControl", width, height, (int)cornerRadius, 
		                                              			color.r, color.g, color.b);
		return textureWithPtrA(ptrData, width, height, false);
	}
	/// <summary>
	/// Draws the circle control.
	/// </summary>
	/// <returns>The circle control.</returns>
	/// <param name="width">Width.</param>
	/// <param name="height">Height.</param>
	/// <param name="hasIcon">If set to <c>true</c> has icon.</param>
	/// <param name="type">Type.</param>
	/// <param name="text">Text.</param>
	public static Texture2D ActiveISARCustomControlImage(int width, int height, bool hasIcon, int type, string text, 
	                                                     float cornerRadius, Color color, Color textColor, int fontSize) {
		// Colors travel as r, g, b float arrays instead of separate float arguments; alpha is not
		// sent.
		float[] colorArray = {color.r, color.g, color.b};
		float[] textColorArray = {textColor.r, textColor.g, textColor.b};
		byte[] ptrData = GetJavaObject().Call<byte[]>("ISARCustomControlImage", width, height, hasIcon, type, text, 
		                               cornerRadius, colorArray, textColorArray, fontSize);
		return textureWithPtrA(ptrData, width, height, false);
	}

	public static Texture2D ActiveISARDrawTextControl(string text, int fontSize, int width, int height, Color textColor){
		byte[] ptrData = GetJavaObject().Call<byte[]>("ISARDrawTextControl", text, fontSize, width, height,textColor.r, textColor.g, textColor.b);
		// This is the only drawing call that passes scale true, so its texture starts at the size
		// multiplied by MyISARUnity.screenScale.
		return textureWithPtrA(ptrData, width, height, true);
	}

	/// <returns>The I S AR custom music image.</returns>
	/// <param name="width">Width.</param>
	/// <param name="height">Height.</param>
	/// <param name="cornerRadius">Corner radius.</param>
	/// <param name="color">Color.</param>
	public static Texture2D ActiveISARCustomMusicImage(int width, int height, float cornerRadius, Color color){
		float[] colorArray = {color.r, color.g, color.b};
		byte[] ptrData = GetJavaObject().Call<byte[]>("ISARCustomMusicImage", width, height, cornerRadius, colorArray);
		return textureWithPtrA(ptrData, width, height, false);
		}

	public static Texture2D ActiveISARProcessBlurImage(string filePath, int width, int height){
		byte[] ptrData = GetJavaObject().Call<byte[]>("ISARProcessBlurImage", filePath, width, height);
		// The Java call runs before the size check; if width or height is 0, the bytes are dropped
		// and null is returned, so callers must handle a null texture.
		if (width != 0 && height != 0)
			return textureWithPtrA(ptrData, width, height, false);
		else
			return null;
	}

	public static void ActiveISARShowLoadProgress(float progress){
		GetJavaObject().Call("ISARShowLoadProgress", progress);
	}

	/// <summary>
	/// Builds an ARGB32 texture with mipmaps, bilinear filtering and clamped wrapping, decodes the
	/// bytes into it and uploads it with Apply. With scale true the starting size is multiplied, so
	/// 100 by 40 at a screenScale of 2 gives 200 by 80; LoadImage still resizes the texture to the
	/// decoded image.
	/// </summary>
	public static Texture2D textureWithPtrA(byte[] ptrData, int width, int height, bool scale){
		Texture2D m_TexturePic = new Texture2D(scale ? width * MyISARUnity.screenScale : width, scale ? height * MyISARUnity.screenScale : height, TextureFormat.ARGB32, true);
		m_TexturePic.filterMode = FilterMode.Bilinear;
		m_TexturePic.wrapMode = TextureWrapMode.Clamp;
		m_TexturePic.LoadImage(ptrData);
		m_TexturePic.Apply();
		return m_TexturePic;
	}

	public static void ActiveISARTouchAction(string actionDic){
		AndroidJavaObject obj = GetJavaObject();
		if (obj != null) {
			obj.Call("ISARTouchAction", actionDic);
		}
	}

	public static void ActiveISARThemeUpdatePageTo(int pageIndex){
		AndroidJavaObject obj = GetJavaObject();
		if (obj != null) {
			obj.Call("ISARThemeUpdatePageTo", pageIndex);
		}
	}

	public static void ActiveISARShowPageView(int pageCount){
		AndroidJavaObject obj = GetJavaObject();
		if (obj != null) {
			obj.Call("ISARShowPageView", pageCount);
		}
	}

	public static void ActiveISARUnityPaused(int pause){
		AndroidJavaObject obj = GetJavaObject();
		if (obj != null) {
			obj.Call("ISARUnityPaused", pause);
		}
	}

	public static void ISARPlayFullScreenMovie(string fileName){
		AndroidJavaObject obj = GetJavaObject();
		if (obj != null) {
			obj.Call("PlayFullScreenMovie", fileName);
		}
	}

	public static void ISARVideoRECIsAvailable() {
		AndroidJavaObject obj = GetJavaObject();
		if (obj != null) {
			obj.Call("DeviceNotSupportREC");
		}
	}

	public static void ISARVideoRECStarted(){
		AndroidJavaObject obj = GetJavaObject();
		if (obj != null) {
			obj.Call("VideoRECStarted");
		}
	}

	public static void ISARVideoRECStoped(){
		AndroidJavaObject obj = GetJavaObject();
		if (obj != null) {
			obj.Call("VideoRECStoped");
		}
	}

	public static void ActiveISARVibrationHandler(){
		AndroidJavaObject obj = GetJavaObject();
		if (obj != null) {
			obj.Call("ISARVibrationHandler");
		}
	}

	public static void ISARdoStartARSearchHandler(){
		AndroidJavaObject obj = GetJavaObject();
		if (obj != null) {
			obj.Call("ISARDoStartARSearch");
		}
	}

	public static void ISARCameraCanOpenHandler(bool isOpen){
		AndroidJavaObject obj = GetJavaObject();
		if (obj != null) {
			obj.Call("ISARCameraCanOpen", isOpen);
		}
	}

	public static Texture2D ActiveISARDrawNoWidgets (int width, int height, Color colorStart, Color colorEnd, string text){
		// The start and end colors go to Java as two separate r, g, b arrays along with the text.
		float[] colorArrayStart = {colorStart.r, colorStart.g, colorStart.b};
		float[] colorArrayEnd = {colorEnd.r, colorEnd.g, colorEnd.b};
		byte[] ptrData = GetJavaObject().Call<byte[]>("ISARDrawNoWidgets", width, height, colorArrayStart, colorArrayEnd, text);

		return textureWithPtrA (ptrData, width, height, false);
	}

	public static void ISARGetWatchComponentDataHandler()
	{
		AndroidJavaObject obj = GetJavaObject();
		if (obj != null) {
			obj.Call("ISARGetWatchComponentData");
		}
	}

	public static void ISARClickWatchComponentHandler()
	{
		AndroidJavaObject obj = GetJavaObject();
		if (obj != null) {
			obj.Call("ISARClickWatchComponent");
		}
	}

	public static void ISARScreenWHHandler(int w, int h)
	{
		AndroidJavaObject obj = GetJavaObject();
		if (obj != null) {
			obj.Call("ISARScreenWH", w, h);
		}
	}

	public static void ISARDestroyThemeOkHanlder(int type)
	{
		AndroidJavaObject obj = GetJavaObject();
		if (obj != null) {
			obj.Call("ISARDestroyThemeOk", type);
		}
	}

	public static bool U2PISARIsVideoAllowFullScreen()
	{
		AndroidJavaObject obj = GetJavaObject();
		if (obj != null) {
			return obj.Call<bool>("ISARIsVideoAllowFullScreen");
		}

		// With no activity available this returns true, so full-screen video counts as allowed.
		return true;
	}

	public static void ISARLoadTimeOutHandler(int type)
	{
		AndroidJavaObject obj = GetJavaObject();
		if (obj != null) {
			obj.Call("ISARLoadTimeOut", type);
		}
	}

	public static void ActiveISARCameraIsChanged(){
		AndroidJavaObject obj = GetJavaObject();
		if (obj != null) {
			obj.Call("ISARCameraIsChanged");
		}
	}

	public static Texture2D ActiveIARPoiu7283hd39442hdh() {
		//获取java数据
		byte[] ptrData = GetJavaObject().Call<byte[]>("IARPoiu7283hd39442hdh");  
		// An empty byte array yields null; otherwise the texture starts at 128 by 64 and LoadImage
		// resizes it to the decoded image.
		if (ptrData.Length > 0){
			Texture2D m_TexturePic = textureWithPtrA (ptrData, 128, 64, false);
			return m_TexturePic;
		}
		return null;
	}

}
