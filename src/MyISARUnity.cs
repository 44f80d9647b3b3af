/*
 * Holds state the scripts share through static fields and offers helpers around it. Resource
 * lookups try the theme folder, then saveDataPath/resources, and fall back to a URL on
 * cdn_resource or the reserve server. Sound effects go through the one AudioSource and clip list
 * given to setAudioSource, and nothing plays before that call. Android music players are kept by
 * URL in a dictionary until removed.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The scripts' shared state, the locations of theme resources, the sound effects and the Android music players.
/// </summary>
public class MyISARUnity
{
	public static ARThemeStatus arStatus = ARThemeStatus.STATUS_UNINIT;
	public static ARPlayMode arplayMode = ARPlayMode.MODE_COMMON;
	public static TrackingStatus trackingStatus = TrackingStatus.LOST;
	public static ThemeMode themeMode = ThemeMode.AR_MODE;

	public static Vector2 arThemeSize;
	public static Vector2 themeImageSize;
	public static Vector3 themeRotate;
	public static Vector3 picture_angle;
	public static bool themeImageHidden;
	public static string themeTitle;
	public static string targetName;

	public static int screenScale = 1;
	public static int androidSystemVersion;
	public static int androidDestoryType;
	public static float globalTimeLine = -1;

	public static bool isShowShadow;
	public static bool isSupportPaging;
	public static bool fingerIsCanDrag;
	public static bool fingerIsCanScale;
	public static bool fingerIsCanRotate;
	public static bool downloadResourcesError;

	public static string UDID;
	public static string serverURL;
	public static string cdn_pic;
	public static string cdn_pic_full;
	public static string cdn_resource;
	public static string reserveResourcesServerURL;
	/// <summary>
	/// Application.persistentDataPath is read once, when this class is first used.
	/// </summary>
	public static string saveDataPath = Application.persistentDataPath;
	public static string mThemeResourcesFolder;
	public static string assetBundleURLKey = "unity3d_ios_url__";

	public static ISARVideoPlayer waitFullScreenVideo;

	private static AudioSource audioSource;
	private static List<AudioClip> soundEffects;
	private static Dictionary<string, AndroidJavaObject> javaObjects = new Dictionary<string, AndroidJavaObject>();

	public static void SetTargetName(string name)
	{
		if (ISARDerivedBehaviour.Instance) {
			ISARDerivedBehaviour.Instance.SetTargetName(name);
		}
	}

	/// <summary>
	/// "ar_img_size" is the width and height of the AR image, e.g. "210*297"; a value it cannot read leaves the size.
	/// </summary>
	public static void ResolvingThemeARImageSize(string sizeType)
	{
		// Any of * x X & , separates the two numbers; a third part, as in "1*2*3", fails the
		// length check.
		string[] size = sizeType.Split(new char[] {'*', 'x', 'X', '&', ','});
		float width, height;
		if (size.Length == 2 && float.TryParse(size[0], out width) && float.TryParse(size[1], out height)) {
			// Both are divided by ten, so "210*297" becomes (21, 29.7).
			arThemeSize = new Vector2(width / 10.0f, height / 10.0f);
		}
	}

	#region Resources
	public static bool URLIsRemote(string url)
	{
		return url != null && (url.StartsWith("http://") || url.StartsWith("https://"));
	}

	/// <summary>
	/// The resource as a file:// URL when the theme folder or the save folder holds it, a remote URL as it is,
	/// else its URL on the resource server.
	/// </summary>
	public static string ResourceURLLocal(string md5)
	{
		// Theme folder first; a null path from GetResourceLocalPath only makes File.Exists false,
		// so the search moves on.
		string path = GetResourceLocalPath(md5, false);
		if (!File.Exists(path)) {
			path = GetResourceLocalPath(md5, true);
		}
		if (File.Exists(path)) {
			return "file://" + path;
		}
		if (URLIsRemote(md5)) {
			return md5;
		}
		// With mainServer set this always names cdn_resource, or gives md5 itself when
		// cdn_resource is null.
		return GetResourceURLWithMD5(md5, true);
	}

	/// <summary>
	/// The URL of md5 on the resource server, or on the reserve server for a second try.
	/// </summary>
	public static string GetResourceURLWithMD5(string md5, bool mainServer = false)
	{
		// The conditional binds last: (mainServer || no reserve set) picks cdn_resource, so with
		// mainServer false and an empty reserveResourcesServerURL the main server is still used.
		string server = mainServer || string.IsNullOrEmpty(reserveResourcesServerURL) ? cdn_resource : reserveResourcesServerURL;
		if (server == null || URLIsRemote(md5)) {
			return md5;
		}
		return server.TrimEnd('/') + "/" + md5;
	}

	/// <summary>
	/// Where md5 lies in the save folder (saved), or in the theme resource folder.
	/// </summary>
	public static string GetResourceLocalPath(string md5, bool saved)
	{
		string folder = saved ? Path.Combine(saveDataPath, "resources") : mThemeResourcesFolder;
		// mThemeResourcesFolder is null until it is set, so a theme-folder lookup gives null
		// before then.
		if (folder == null || md5 == null) {
			return null;
		}
		return Path.Combine(folder, URLIsRemote(md5) ? Path.GetFileName(new System.Uri(md5).LocalPath) : md5);
	}

	public static string GetResourceSavePath(string md5, string url)
	{
		return GetResourceLocalPath(md5 ?? url, true);
	}

	public static string ResourceNameInAssetBundleWithURL(string url)
	{
		return Path.GetFileNameWithoutExtension(url);
	}

	public static string ResourceLocalPathWithURL(string url, string extension)
	{
		return GetResourceLocalPath(ResourceNameInAssetBundleWithURL(url) + "." + extension, true);
	}

	public static string ResourceIsRemoteOrLocalWithResourceURL(string url, string extension)
	{
		string path = ResourceLocalPathWithURL(url, extension);
		return File.Exists(path) ? "file://" + path : url;
	}

	public static void WriteTextureToFile(Texture2D texture, string path)
	{
		WriteDataToFile(path, texture.EncodeToPNG());
	}

	public static void WriteDataToFile(string path, byte[] data)
	{
		// path needs a folder part: a bare file name gives an empty directory name, which
		// CreateDirectory rejects. Existing folders are left as they are.
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllBytes(path, data);
	}
	#endregion

	#region Sound effects
	public static void setAudioSource(AudioSource source, List<AudioClip> clips)
	{
		audioSource = source;
		soundEffects = clips;
	}

	public static void PlayRecognitionSound()
	{
		PlaySoundEffect(0);
	}

	public static void PlayDefaultSound()
	{
		// The second clip when there are at least two, else the recognition clip at 0.
		PlaySoundEffect(soundEffects != null && soundEffects.Count > 1 ? 1 : 0);
	}

	static void PlaySoundEffect(int index)
	{
		// With no list yet, or too few clips, nothing plays.
		if (soundEffects != null && index < soundEffects.Count) {
			PlayCustomAudio(soundEffects[index]);
		}
	}

	public static void PlayCustomAudio(AudioClip clip)
	{
		// Unity's check is false for a source never set or already destroyed, so the call is
		// skipped; a new clip cuts off the one playing.
		if (audioSource) {
			audioSource.clip = clip;
			audioSource.Play();
		}
	}

	public static void StopCustomAudio()
	{
		if (audioSource) {
			audioSource.Stop();
		}
	}
	#endregion

	#region Android music players
	public static void AddJavaObjectToList(Dictionary<string, AndroidJavaObject> objects)
	{
		foreach (KeyValuePair<string, AndroidJavaObject> pair in objects) {
			// The indexer overwrites a URL already held and keeps entries the argument lacks.
			javaObjects[pair.Key] = pair.Value;
		}
	}

	public static AndroidJavaObject GetObjectWithURL(string url)
	{
		AndroidJavaObject obj;
		javaObjects.TryGetValue(url, out obj);
		return obj;
	}

	public static void RemoveObjectWithURL(string url)
	{
		// Only forgets the object; unlike RemoveAllJavaObject it does not call DeinitMusic.
		javaObjects.Remove(url);
	}

	public static void RemoveAllJavaObject()
	{
		foreach (AndroidJavaObject obj in javaObjects.Values) {
			obj.Call("DeinitMusic");
		}
		javaObjects.Clear();
	}
	#endregion
}
