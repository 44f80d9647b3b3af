/*
 * Runs the player process on scripted input to check widget behaviour. This covers tap actions,
 * trigger and fixed-button animations, controls drawn by the app, and models from a zip bundle. It
 * also covers move, pinch and turn gestures on models and whole themes, long presses that lock
 * paging, and watch-image dialogs. Helpers build widget and animation JSON, touch scripts and a
 * model bundle. Tests that need tracking prepend Tracked so play mode and search come before the
 * start-and-load lines, then compare device calls and scene-dump lines with regexes.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class WidgetTests
{
	/// <summary>
	/// Play mode and search, then a pose 600 units along z. Taking only the first two leaves the
	/// theme unfound until a pose is sent.
	/// </summary>
	static readonly string[] Tracked = { "ISARCamera SetPlayMode 1", "ISARCamera StartSearch", "pose 0 0 600 0 0 0 1" };

	// A widget that shows only when triggered.
	static string Hidden(string id)
	{
		// Changes the appear group's start time to -1, which the tests expect to keep the widget
		// hidden until an animation triggers it.
		return Themes.Image(id).Replace("\"start_time\":0", "\"start_time\":-1");
	}

	// A one-second animation of widget from start to end (type 1 position, 3 rotation).
	static string Anim(string widget, int type, string start, string end)
	{
		return "{\"widget_id\":\"" + widget + "\",\"start_time\":0,\"duration\":1,\"an_types\":[{\"type\":" + type
			+ ",\"start\":[" + start + "],\"end\":[" + end + "]}]}";
	}

	/// <summary>
	/// Two fingers, 120 pixels apart, spread symmetrically to 220 apart over two moves.
	/// </summary>
	static readonly string[] Pinch = { "touch began 300 640 began 420 640", "touch moved 290 640 moved 430 640", "touch moved 250 640 moved 470 640",
		"touch ended 250 640 ended 470 640" };

	// A press at (x, 569) held for the frames given, then a swipe up.
	static string[] PressAndSwipe(int hold, int x)
	{
		// Each stationary line holds the press one more frame before the upward moves to y 869.
		// Hold 40 is used as a long press and 0 as a plain swipe.
		return Themes.Lines("touch began " + x + " 569", Enumerable.Repeat("touch stationary " + x + " 569", hold).ToArray(),
			"touch moved " + x + " 640", "touch moved " + x + " 740", "touch moved " + x + " 869", "touch ended " + x + " 869", "wait 1");
	}

	// The example image and a model bundle "model": robot (children body with a clip, skin) after another model;
	// ImgData pairs material Skin on skin with tex_a/tex_b, AniData names body.
	static string ModelFolder()
	{
		// The bundle is a zip named model, the md5 the model widget names. The model other comes
		// before robot, so the player must pick robot.fbx by name rather than take the first
		// entry.
		string folder = Themes.Folder(Themes.ImageMd5);
		using (ZipArchive zip = ZipFile.Open(Path.Combine(folder, "model"), ZipArchiveMode.Create))
		{
			zip.CreateEntryFromFile(Path.Combine(folder, Themes.ImageMd5), "tex_a.png");
			zip.CreateEntryFromFile(Path.Combine(folder, Themes.ImageMd5), "tex_b.jpg");
			// Split('=') takes the entry name and Split('=', 2) keeps any later "=" in the
			// content.
			foreach (string entry in new[] { "other.json={\"name\":\"other\",\"materials\":[\"X\"]}", "ImgData.txt=hsModel:skin;Skin:tex_a,tex_b", "AniData.txt=hsModel:body",
				"robot.json={\"name\":\"robot\",\"children\":[{\"name\":\"body\",\"animations\":[\"ani_0\"]},{\"name\":\"skin\",\"materials\":[\"Skin\"]}]}" })
				using (StreamWriter writer = new StreamWriter(zip.CreateEntry(entry.Split('=')[0]).Open())) writer.Write(entry.Split('=', 2)[1]);
		}
		return folder;
	}

	// The model on page1 with the widgets given, and a page2.
	static string Model(params string[] widgets)
	{
		// The model widget is placed first on page1 and uses media type 4.
		return Themes.Theme(Themes.Page("page1", widgets.Prepend(Themes.Widget("model1", 4, "\"md5\":\"model\",\"u3d_fbx_name\":\"robot.fbx\"")).ToArray()),
			Themes.Page("page2", Themes.Image("image2")));
	}

	[Fact]
	public void TapsSendActionsToTheAppTriggerWidgetsAndJumpPages()
	{
		// trigger1 moves hidden image2 from [0,0,0] to [100,0,0]; jump1 names page2.
		string theme = Themes.Theme(Themes.Page("page1", Themes.Image("link1", extra: "\"action\":{\"type\":1,\"url\":\"http://example.com\"}"),
			Themes.Image("trigger1", extra: "\"action\":{\"type\":11,\"triggers\":[" + Anim("image2", 1, "0,0,0", "100,0,0") + "]}"),
			Themes.Image("jump1", extra: "\"action\":{\"type\":15,\"page_index\":\"page2\"}"), Hidden("image2")), Themes.Page("page2", Themes.Image("image3")));
		// The second tap on link1, 0.1 seconds later, comes before tap trigger1.
		string output = PlayerRun.Run(Themes.Lines(Themes.Load(theme), "tap link1", "wait 0.1", "tap link1", "tap trigger1", "wait 1.5", "scene", "tap jump1", "wait 2"));
		Assert.Contains("android: ISARTouchAction({\"type\":1,\"url\":\"http://example.com\"})", output);
		// 100 units become x 31.25, consistent with the 200/640 ratio that turns 64 into 20.
		Assert.Matches(@"    image2 active pos=\(31\.25, 0\.0, 0\.0\) .*\n      ImageWidget\(Clone\) active", output);
		// Tapping link1 must leave it where it was.
		Assert.Contains("    link1 active pos=(0.0, 0.0, 0.0) scale=(1.0, 1.0, 1.0)", output);
		// The jump's page change comes right after the wait.
		Assert.Contains("> tap jump1\n> wait 2\nandroid: ISARThemeUpdatePageTo(1)", output);
	}

	[Fact]
	public void AppActionsAndFixedButtonsAnimateTheNamedWidgets()
	{
		string button = "{\"id\":\"b1\",\"action\":{\"type\":11,\"triggers\":[" + Anim("image1", 1, "0,0,0", "0,0,64") + "]}}";
		string page = Themes.Page("page1", Hidden("image1"), Hidden("image2"));
		// Dropping the page's closing brace adds fixed_buttons as another member of page1.
		string theme = Themes.Theme(page.Substring(0, page.Length - 1) + ",\"fixed_buttons\":[" + button + "]}");
		string output = PlayerRun.Run(Themes.Lines(Themes.Load(theme), "ARTheme(Clone) FloatButtonsPress b1",
			"ARTheme(Clone) TriggerAction {\"triggers\":[" + Anim("image2", 3, "0,0,0", "0,90,0") + "]}", "wait 1.5", "scene"));
		// The button is sent to the app exactly as written in the theme.
		Assert.Contains("android: ISARUIButtonsAppear([" + button + "])", output);
		// The fixed button's animation to z 64 gives z 20.0, and the app's TriggerAction turns
		// image2 to 90 degrees.
		Assert.Contains("    image1 active pos=(0.0, 0.0, 20.0) scale=(1.0, 1.0, 1.0) rot=(0.0, 0.0, 0.0)", output);
		Assert.Contains("    image2 active pos=(0.0, 0.0, 0.0) scale=(1.0, 1.0, 1.0) rot=(0.0, 90.0, 0.0)", output);
	}

	[Fact]
	public void DrawnControlsAskTheAppForTheirImageAndShowIt()
	{
		string theme = Themes.Theme(Themes.Page("page1", Themes.Widget("custom1", 5, "\"tip_text\":\"Hi\",\"action\":{\"type\":0,\"url\":\"tel:1\"}"),
			Themes.Widget("shape1", 6, "\"radius\":4"), Themes.Widget("text1", 9, "\"label\":\"Hello\",\"font_size\":20"),
			Themes.Widget("nowidgets1", 5, "\"no_animation\":1"), Themes.Widget("music1", 7, "\"md5\":\"song\",\"single_page\":1")));
		// song=x gives the music widget a file. The tap on nowidgets1 has no action in the theme,
		// yet an action is expected.
		string output = PlayerRun.Run(Themes.Lines(Themes.Load(theme, Themes.Folder(Themes.ImageMd5, "song=x")), "scene", "tap nowidgets1", "wait 1"));
		foreach (string call in new[] { "ISARCustomControlImage(320, 160, true, 0, Hi, 0,", "ISARDrawShapeControl(320, 160, 4,",
			"ISARDrawTextControl(Hello, 20, 320, 160,", "ISARDrawNoWidgets(320, 160, [1, 0.83137256, 0.3882353],", "ISARCustomMusicImage(320, 160, 160," })
			Assert.Contains("android: " + call, output);
		// The five drawn widgets each get an unnamed 320x160 texture at the usual widget scale.
		Assert.Equal(5, Regex.Matches(output, @"scale=\(-10\.0, 1\.0, -5\.0\) rot=\S+ \S+ \S+ tex=\(unnamed\) 320x160\n").Count);
		Assert.Contains("android: ISARTouchAction({\"url\": \"\", \"type\": 19})", output);
	}

	[Fact]
	public void ModelIsPlacedAndDraggedPinchedAndTurnedOnceAGesture()
	{
		string output = PlayerRun.Run(Themes.Lines(Tracked, Themes.Load(Model(), ModelFolder()), "ISARCamera ARThemeIsSupportMove true",
			"ISARCamera ARThemeIsSupportScale true", "ISARCamera ARThemeIsSupportRotate true", "scene", "touch began 100 569", "touch moved 140 569", "touch ended 140 569",
			"touch began 320 569", "touch moved 330 569", "touch moved 340 580", "touch ended 340 580", Pinch, "wait 1", "scene"));
		// In the first dump the model holder has scale 9.344, and robot sits at its origin with
		// children listed from body.
		Assert.Matches(@"    model1 active pos=\(0\.0, 0\.0, 0\.0\) scale=\(9\.344, 9\.344, 9\.344\) .*\n      robot\(Clone\) active pos=\(0\.0, 0\.0, 0\.0\) scale=\(1\.0, 1\.0, 1\.0\).*\n        body", output);
		// After the drag, turn and pinch, robot itself carries the move, scale and turn, not the
		// theme. The scale 1.529 and turn 340 match the theme test below.
		Assert.Contains("      robot(Clone) active pos=(0.933, 0.0, -0.684) scale=(1.529, 1.529, 1.529) rot=(0.0, 340.0, 0.0)", output);
	}

	[Fact]
	public void LongPressOnTheModelLocksPageSwipeWhileDragging()
	{
		string output = PlayerRun.Run(Themes.Lines(Tracked, Themes.Load(Model(), ModelFolder()), "ISARCamera SetIsSupportPaging true",
			"ISARCamera ARThemeIsSupportMove true", PressAndSwipe(40, 320), "scene", PressAndSwipe(0, 100)));
		Assert.Contains("android: ISARVibrationHandler()", output);
		// During the long press the upward drag moves the model to z -19.548 instead of turning
		// the page. The later swipe turns it, and only one page change occurs.
		Assert.Matches(@"      robot\(Clone\) active pos=\(0\.0, 0\.0, -19\.548\)(.*\n)+android: ISARThemeUpdatePageTo\(1\)", output);
		Assert.Equal(1, Regex.Matches(output, "ISARThemeUpdatePageTo").Count);
	}

	[Fact]
	public void ModelTexturesChangeByTapsInTurnAndTheAppChangesThemAndPlaysItsAnimation()
	{
		// Each tap on image1 applies the next entry of select_materials, in list order.
		string change = Themes.Image("image1", extra: "\"action\":{\"type\":17,\"widget_id\":\"model1\",\"select_materials\":[{\"Skin\":\"tex_a\"},{\"Skin\":\"tex_b\"}]}");
		string output = PlayerRun.Run(Themes.Lines(Tracked, Themes.Load(Model(change), ModelFolder()), "tap image1", "scene", "tap image1", "scene",
			"ARTheme(Clone) PlayModelActionWithTextureChange {\"widget_id\":\"model1\",\"select_material\":{\"Skin\":\"tex_a\"}}",
			"ARTheme(Clone) PlayModelActionWithAnimation {\"widget_id\":\"model1\",\"select_animation\":0,\"looptype\":1}", "wait 2", "scene"));
		// Traced: tex_a, tex_b, then tex_a from the app's texture change. Both names are the
		// zipped copies of the theme image, hence 64x32.
		Assert.Equal(new[] { "tex_a", "tex_b", "tex_a" }, Regex.Matches(output, @"        skin active .* tex=(\w+) 64x32").Select(m => m.Groups[1].Value));
		// Animation 0 is ani_0, the clip listed for body, and looptype 1 shows as Loop.
		Assert.Matches(@"        body active .* anim=ani_0 Loop", output);
	}

	[Fact]
	public void ThemeMovesScalesAndTurnsOnlyWhereAllowedAndResetsToTheCentreOnceFound()
	{
		string[] gestures = Themes.Lines("touch began 320 569", "touch moved 360 600", "touch moved 420 700", "touch ended 420 700", Pinch, "wait 1", "scene");
		// Without a pose the gestures run before they are allowed, then again after. A two-finger
		// move follows, both fingers shifting right 60 pixels with their gap kept at 120.
		string output = PlayerRun.Run(Themes.Lines(Tracked.Take(2).ToArray(), Themes.Load(Themes.Theme(Themes.Page("page1", Themes.Image("image1")))), gestures,
			"ISARCamera ARThemeIsSupportMove true", "ISARCamera ARThemeIsSupportScale true", "ISARCamera ARThemeIsSupportRotate true", gestures,
			"touch began 300 640 began 420 640", "touch moved 330 640 moved 450 640", "touch moved 360 640 moved 480 640", "touch ended 360 640 ended 480 640", "scene",
			"ISARCamera ResetARThemePosition", "pose 0 0 600 0 0 0 1", "wait 2", "scene", "ISARCamera ResetARThemePosition", "wait 1", "scene"));
		// Before the gestures are allowed, the theme stays at the origin with no scale or turn.
		Assert.Contains("ARTheme(Clone) active pos=(0.0, 0.0, 0.0) scale=(1.0, 1.0, 1.0) rot=(0.0, 0.0, 0.0)", output);
		Assert.Contains("ARTheme(Clone) active pos=(24.491, 0.0, 54.403) scale=(1.529, 1.529, 1.529) rot=(0.0, 340.0, 0.0)", output);
		// The two-finger move changes only the turn, from 340 to 220.
		Assert.Contains("ARTheme(Clone) active pos=(24.491, 0.0, 54.403) scale=(1.529, 1.529, 1.529) rot=(0.0, 220.0, 0.0)", output);
		// ResetARThemePosition is expected to clear scale and turn while the theme keeps its
		// dragged position.
		Assert.Contains("ARTheme(Clone) active pos=(24.491, 0.0, 54.403) scale=(1.0, 1.0, 1.0) rot=(0.0, 0.0, 0.0)", output);
		// Once the pose is sent, the theme is expected back near the centre.
		Assert.Contains("ARTheme(Clone) active pos=(0.0, 0.3, 0.0) scale=(1.0, 1.0, 1.0)", output);
	}

	[Fact]
	public void ThemeDraggedPastTheHorizonStaysWhereTheGroundLastMetTheFinger()
	{
		// the last pose tilts the camera so that the top of the screen looks past the horizon
		string output = PlayerRun.Run(Themes.Lines(Tracked, Themes.Load(Themes.Theme(Themes.Page("page1", Themes.Image("image1")))), "pose 0 0 600 0.5736 0 0 0.8192",
			"wait 0.2", "lost", "wait 1", "ISARCamera ARThemeIsSupportMove true", "touch began 320 569", "touch moved 320 600", "touch moved 320 700",
			"touch moved 320 1100", "touch ended 320 1100", "scene"));
		// The finger ends past the horizon, so the theme is expected to stop where the ground was
		// last under it: z -307.036.
		Assert.Contains("ARTheme(Clone) active pos=(0.0, 0.0, -307.036)", output);
	}

	[Fact]
	public void LongPressOnTheThemeOrSetMovePageStateLocksPaging()
	{
		// First a long press with the drag, then a plain swipe after SetMovePageState false, then
		// one after SetMovePageState true.
		string output = PlayerRun.Run(Themes.Lines(Themes.Load(Themes.Theme(Themes.Page("page1", Themes.Image("image1")), Themes.Page("page2", Themes.Image("image2")))),
			"ISARCamera SetIsSupportPaging true", PressAndSwipe(40, 320), "ARTheme(Clone) SetMovePageState false", PressAndSwipe(0, 320),
			"ARTheme(Clone) SetMovePageState true", PressAndSwipe(0, 320)));
		Assert.Contains("android: ISARVibrationHandler()", output);
		// The page changes only on the swipe after SetMovePageState true, and just once over all
		// three swipes.
		Assert.Matches(@"> ARTheme\(Clone\) SetMovePageState true\n(> .*\n)+android: ISARThemeUpdatePageTo\(1\)", output);
		Assert.Equal(1, Regex.Matches(output, "ISARThemeUpdatePageTo").Count);
	}

	/// <summary>
	/// The app's command carries the example image as base64 with its 64x32 size.
	/// </summary>
	static readonly string WatchImage = "ARTheme(Clone) ShowWatchImage {\"width\":64,\"height\":32,\"icon\":\""
		+ System.Convert.ToBase64String(File.ReadAllBytes(Path.Combine(PlayerRun.Example, "resources", Themes.ImageMd5))) + "\"}";

	[Fact]
	public void WatchImagesAppearInDialogsThatMoveUp()
	{
		string theme = Themes.Theme(Themes.Page("page1", Themes.Image("watch1", extra: "\"action\":{\"type\":20}")),
			Themes.Page("page2", Themes.Image("watch2", extra: "\"action\":{\"type\":20}")));
		// Two images, a move to page 2 and back, then two more, so the dialog list must survive
		// the page changes. The final tap on watch1 must be reported to the app.
		string output = PlayerRun.Run(Themes.Lines(Themes.Load(theme), WatchImage, "wait 1", WatchImage, "wait 1", "ARTheme(Clone) PlayPage 2", "wait 2",
			"ARTheme(Clone) PlayPage 1", "wait 2", WatchImage, "wait 1", WatchImage, "wait 1", "scene", "tap watch1"));
		Assert.Contains("android: ISARGetWatchComponentData()", output);
		// Two dialogs are expected active, at z 74 and 42, 32 units apart, each with a 64x32
		// image, followed by an inactive one.
		Assert.Matches(@"     active pos=\(-5\.0, 1\.0, 74\.0\) .*\n.*\n        DialogPlane active .* scale=\(20\.0, 10\.0, 1\.0\) .* 64x32\n"
			+ @"     active pos=\(-5\.0, 1\.0, 42\.0\) .*\n.*\n        DialogPlane active .* 64x32\n     inactive", output);
		Assert.Contains("android: ISARClickWatchComponent()", output);
	}

	[Fact]
	public void WatchImagesSentTogetherShowOneAfterAnotherAndEachDialogMovesUpOnlyOnceItIsIn()
	{
		string theme = Themes.Theme(Themes.Page("page1", Themes.Image("watch1", extra: "\"action\":{\"type\":20}")));
		// Three images arrive in one frame, and the wait gives them time to enter one by one.
		string output = PlayerRun.Run(Themes.Lines(Themes.Load(theme), WatchImage, WatchImage, WatchImage, "wait 3", "scene"));
		// The newest dialog is still inactive at z 106 while the earlier two have moved to 74 and
		// 42, 32 apart.
		Assert.Matches(@"     inactive pos=\(-5\.0, 1\.0, 106\.0\) .*\n.*\n.*\n     active pos=\(-5\.0, 1\.0, 74\.0\) .*\n.*\n.* 64x32\n"
			+ @"     active pos=\(-5\.0, 1\.0, 42\.0\) .*\n.*\n.* 64x32\n", output);
	}
}
