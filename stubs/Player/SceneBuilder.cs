// Stands in for the Unity project's scene and Resources folder: builds the scene objects and the prefabs the scripts
// load, with the components and fields the scripts read. Art is blank: planes with a material and no texture.
using UnityEngine;

/// <summary>
/// Build creates the prefab prototypes before the scene objects. BuildPrefabs sets
/// Host.CreatingAssets while it assembles the widget, theme, page, load-effect, scan, video-icon
/// and dialog prototypes. It clears the flag before registering them under the resource paths the
/// scripts load. The red-packet prototype comes from RedPacketPrototype and goes on the theme
/// manager's RedPacketWidgetObject rather than into the registered resources.
/// </summary>
static class SceneBuilder
{
	public static void Build()
	{
		BuildPrefabs();
		BuildScene();
	}

	static void BuildPrefabs()
	{
		Host.CreatingAssets = true;

		GameObject imageWidget = Widget("ImageWidget");
		GameObject gifWidget = Widget("GifWidget");
		gifWidget.AddComponent<GIFPlayBehaviour>();
		GameObject videoWidget = Widget("VideoWidget");
		ISARVideoPlayer videoPlayer = videoWidget.AddComponent<ISARVideoPlayer>();
		videoPlayer.m_playTexture = Blank("play", 64, 64);
		videoPlayer.m_busyTexture = Blank("busy", 64, 64);
		videoPlayer.m_errorTexture = Blank("error", 64, 64);
		GameObject transparentVideoWidget = Widget("TransparentVideoWidget");
		transparentVideoWidget.AddComponent<ISARAlphaVideoPlayer>();
		GameObject musicWidget = Widget("MusicWidget");
		musicWidget.AddComponent<ISARMusicPlayer>();

		GameObject theme = new GameObject("ARTheme");
		ISARThemeDerivedManager themeManager = theme.AddComponent<ISARThemeDerivedManager>();
		themeManager.mImageWidgetObject = imageWidget;
		themeManager.GifWidgetObject = gifWidget;
		themeManager.VideoWidgetObject = videoWidget;
		themeManager.TransparentVideoObject = transparentVideoWidget;
		themeManager.MusicWidgetObject = musicWidget;
		AddCollider(Plane("ImageWidget", theme.transform));

		GameObject widget = new GameObject("ARWidget");
		widget.AddComponent<ISARWidgetDerivedManager>();
		GameObject page = new GameObject("ARPage");
		page.AddComponent<ISARPageDerivedManager>().widgetRObject = widget;

		GameObject loadEffect = new GameObject("LoadEffect");
		ISARLoadEffectShow loadEffectShow = loadEffect.AddComponent<ISARLoadEffectShow>();
		GameObject progressStage = Plane("LoadEffectProgress");
		GameObject percent = new GameObject("Percent");
		percent.transform.parent = progressStage.transform;
		percent.AddComponent<TextMesh>();
		progressStage.AddComponent<ISARPercentVal>().wbObject = percent;
		loadEffectShow.effectList.Add(Plane("LoadEffectBegin"));
		loadEffectShow.effectList.Add(progressStage);
		loadEffectShow.effectList.Add(Plane("LoadEffectEnd"));

		GameObject scanEffect = Plane("ScanEffect");
		scanEffect.AddComponent<ScanEffect>();
		GameObject videoIcon = AddCollider(Plane("VideoIcon"));
		GameObject sequenceWidget = Widget("SequenceWidget");
		GameObject dialog = new GameObject("DialogPrefad");
		dialog.AddComponent<ISARDialogPrefadComponent>().planeObj = Plane("DialogPlane", dialog.transform);
		themeManager.RedPacketWidgetObject = RedPacketPrototype.Create();

		Host.CreatingAssets = false;

		Host.RegisterResource("ARTheme", theme);
		Host.RegisterResource("ARPage", page);
		Host.RegisterResource("ARWidget", widget);
		Host.RegisterResource("ImageWidget", imageWidget);
		Host.RegisterResource("Prefad/LoadEffect", loadEffect);
		Host.RegisterResource("ScanEffect", scanEffect);
		Host.RegisterResource("VideoIcon", videoIcon);
		Host.RegisterResource("SequenceWidget", sequenceWidget);
		Host.RegisterResource("DialogPrefad", dialog);
		Host.RegisterResource("RedPacketImage", Blank("RedPacketImage", 128, 128));
	}

	// ISARDerivedBehaviour and ISARDerivedManager on the AR camera; the background camera with the camera image plane.
	static void BuildScene()
	{
		GameObject arCamera = new GameObject("ISARCamera");
		arCamera.tag = "MainCamera";
		Camera camera = arCamera.AddComponent<Camera>();
		camera.nearClipPlane = 0.3f;
		camera.farClipPlane = 1000f;
		GameObject light = new GameObject("Light");
		light.transform.parent = arCamera.transform;
		light.AddComponent<Light>().type = LightType.Directional;
		arCamera.AddComponent<ISARDerivedBehaviour>();
		ISARDerivedManager manager = arCamera.AddComponent<ISARDerivedManager>();
		manager.soundEffectList.Add(AudioClip.Create("RecognitionSound", 1, 1, 44100, false));
		manager.soundEffectList.Add(AudioClip.Create("DefaultSound", 1, 1, 44100, false));

		GameObject background = new GameObject("CameraBackground");
		Camera backgroundCamera = background.AddComponent<Camera>();
		background.AddComponent<DataSetLoadBehaviour>();
		background.AddComponent<ScreenRecordBehaviour>();
		background.AddComponent<ISARCapture>();
		GameObject plane = Plane("Plane", background.transform);
		plane.transform.localPosition = new Vector3(0, 0, 10);
		plane.AddComponent<CameraPlaneBehaviour>().mCamera = backgroundCamera;
		plane.AddComponent<ISARCameraEffectBehaviour>();
	}

	// A plane (Unity's 10x10 plane mesh) whose renderer has a material of its own and no texture.
	internal static GameObject Plane(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture")) { name = name };
		return go;
	}

	static GameObject AddCollider(GameObject plane)
	{
		plane.AddComponent<BoxCollider>().size = new Vector3(10, 0, 10);
		return plane;
	}

	// A widget prototype: a plane that can be touched.
	static GameObject Widget(string name)
	{
		GameObject go = AddCollider(Plane(name));
		go.AddComponent<MouseClick>();
		return go;
	}

	static Texture2D Blank(string name, int width, int height)
	{
		return new Texture2D(width, height, TextureFormat.RGBA32, false) { name = name };
	}
}
