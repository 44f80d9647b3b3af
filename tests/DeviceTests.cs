/*
 * Each test hands a script of commands to PlayerRun.Run and checks the log it returns, made of the
 * "android:" calls the player makes to the app and of scene dumps. Themes builds the temporary
 * folders, themes and command lists the scripts need. Expected call sequences are written joined
 * with "\n", so those calls must appear on consecutive lines in exactly that order.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class DeviceTests
{
	/// <summary>
	/// The camera's dump line after the tracking test's second pose; counting it twice requires the
	/// dump taken after "lost" to show the same pose.
	/// </summary>
	const string Camera = "ISARCamera active pos=(0.0, -2.0, -1.0) scale=(1.0, 1.0, 1.0) rot=(270.0, 270.0, 0.0)";

	// The camera image handed to the app: a JPEG at the path printed, half the screen's size.
	static void AssertImageHandedOver(string output)
	{
		// 320 and 569 are half of the 640x1138 screen reported by ISARScreenWH (1138 / 2 = 569);
		// 0xFF 0xD8 is the JPEG start-of-image marker.
		Match image = Regex.Match(output, @"android: ISARCameraImageBuffer\((.*), 320, 569\)");
		Assert.True(image.Success, output);
		Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(image.Groups[1].Value).Take(2));
	}

	[Fact]
	public void StartingThePlayerInitialisesAndStartsTheCamera()
	{
		string output = PlayerRun.Run("wait 1.1");
		Assert.Contains("android: arcameraInitCamera(0)\nandroid: arcameraStart()\nandroid: getProjectionMatrix(0.3, 1000, 0)", output);
		Assert.Contains("android: ISARThemeStatus(-1)", output);
		Assert.Contains("android: ISARScreenWH(640, 1138)", output);
	}

	[Fact]
	public void SwitchCameraReopensTheOtherCameraMirrored()
	{
		// The "wait 0.2" gives the switch time to finish; the plane's negative z scale is what the
		// test name calls mirrored.
		string output = PlayerRun.Run("ISARCamera SwitchCamera", "wait 0.2", "scene");
		Assert.Contains("android: arcameraStop()\nandroid: arcameraDeinitCamera()\nandroid: arcameraInitCamera(1)\nandroid: arcameraStart()", output);
		Assert.Contains("android: ISARCameraIsChanged()", output);
		Assert.Contains("  Plane active pos=(0.0, 0.0, 10.0) scale=(1.0, 1.0, -0.75)", output);
	}

	[Fact]
	public void SearchInCommonModeShowsTheScanEffectAndHandsOverTheCameraImage()
	{
		string output = PlayerRun.Run("ISARCamera SetPlayMode 0", "ISARCamera StartSearch", "wait 0.5", "scene");
		// Any y from 300 up to just under 400 is accepted, so the exact number of frames run in
		// 0.5 seconds does not matter.
		Assert.Matches(@"ScanEffect\(Clone\) active pos=\(0\.0, 3\d\d\.\d+, 0\.0\)", output);
		AssertImageHandedOver(output);
	}

	[Fact]
	public void ScanEffectStaysOffWhenTheAppDisallowsIt()
	{
		// The scan effect is disallowed before the search starts, and the scene is dumped after
		// everything else has run.
		string output = PlayerRun.Run("Plane EnableScanEffect false", "ISARCamera StartSearch", "Plane SetFuPianScriptEnable true", "scene");
		Assert.DoesNotContain("ScanEffect(Clone)", output);
	}

	[Fact]
	public void SearchInCacheModeLoadsTheCachedTemplatesFallsBackAndTrimsTheOldest()
	{
		// Thirteen template files exist but the cache list names only t0 to t11, so t12 is loaded
		// afterwards by name.
		string[] names = Enumerable.Range(0, 13).Select(i => "t" + i + ".dat").ToArray();
		string folder = Themes.Folder(names.Select(n => n + "=x").Append("cachedDatasets.txt=" + string.Join("\n", names.Take(12))).ToArray());
		string output = PlayerRun.Run("CameraBackground SetAddExternalSearchDir " + folder, "ISARCamera SetPlayMode 1",
			"ISARCamera StartSearch", "wait 1.1", "CameraBackground LoadTemplate t12.dat");
		// startAR(true) must be followed at once by loading the first cached template.
		Assert.Contains("android: startAR(true)\nandroid: loadARTemplate(" + folder + "/t0.dat)", output);
		Assert.Contains("android: loadARTemplate(" + folder + "/t11.dat)", output);
		Assert.Contains("android: startAR(false)", output);
		AssertImageHandedOver(output);
		// After t12 is loaded the list keeps ten entries, t3 to t12; the three oldest, t0 to t2,
		// lose both their entry and their file.
		Assert.Equal(names.Skip(3), File.ReadAllLines(Path.Combine(folder, "cachedDatasets.txt")));
		// Sorting by length and then by name puts t3 to t9 before t10 to t12, matching the order
		// of names, and puts cachedDatasets.txt last as the longest name.
		Assert.Equal(names.Skip(3).Append("cachedDatasets.txt"), Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n.Length).ThenBy(n => n));
	}

	[Fact]
	public void StopSearchCancelsTheImageRequest()
	{
		// The 1.2-second wait runs past the 1.1 seconds after which a cache-mode search hands over
		// an image in the test above, so an absent buffer means the request was cancelled.
		string output = PlayerRun.Run("ISARCamera SetPlayMode 1", "ISARCamera StartSearch", "wait 0.2", "ISARCamera StopSearch", "wait 1.2");
		Assert.DoesNotContain("ISARCameraImageBuffer", output);
	}

	[Fact]
	public void TrackingMovesTheCameraWithTheTargetAndReportsEachChange()
	{
		string output = PlayerRun.Run("ISARCamera SetPlayMode 1", "ISARCamera StartSearch", "pose 0 0 1 0 0 0 1", "wait 0.6",
			"pose 1 0 2 0 0 0.7071068 0.7071068", "gyro 0 0.7071068 0 0.7071068", "scene", "lost", "wait 0.1", "scene");
		// Any number of "android: get" lines may come between the pose and the status report.
		Assert.Matches(@"> pose 0 0 1 0 0 0 1\n(android: get.*\n)*android: ISARARStatus\(1\)", output);
		Assert.Matches(@"> lost\n(android: get.*\n)*android: ISARARStatus\(0\)", output);
		Assert.Equal(2, Regex.Matches(output, Regex.Escape(Camera)).Count);
	}

	[Fact]
	public void ThemeImageShowsWhileTheTargetIsLostAndHidesWhileItIsFound()
	{
		// The app may give the picture's size as whole numbers.
		string theme = Themes.Theme().Replace("\"width\":640.0,\"height\":480.0", "\"width\":640,\"height\":480,\"no_animation\":0");
		string output = PlayerRun.Run(Themes.Lines("ISARCamera SetPlayMode 1", "ISARCamera StartSearch", Themes.Load(theme),
			"scene", "pose 0 0 1 0 0 0 1", "scene", "lost", "scene"));
		// Three dumps: before any pose, after the pose is found, and after it is lost.
		Assert.Equal(new[] { "active", "inactive", "active" },
			Regex.Matches(output, @"
  ImageWidget (\w+) .* tex=" + Themes.ImageMd5).Select(m => m.Groups[1].Value));
	}

	[Fact]
	public void CachedTemplatesAreLoadedAndKeptToTen()
	{
		// Eleven names, a to k, one more than the ten kept.
		string[] names = "abcdefghijk".Select(c => c + ".dat").ToArray();
		string folder = Themes.Folder(names.Select(n => n + "=x").ToArray());
		string[] loads = names.Select(n => "CameraBackground LoadTemplate " + n).ToArray();
		// Switching to mode 0 and back between the batches must not lose the first five loads,
		// since b to e still appear in the final list.
		string output = PlayerRun.Run(Themes.Lines("CameraBackground SetAddExternalSearchDir " + folder, "ISARCamera SetPlayMode 1",
			loads.Take(5).ToArray(), "ISARCamera SetPlayMode 0", "ISARCamera SetPlayMode 1", loads.Skip(5).ToArray()));
		Assert.Contains("android: loadARTemplate(" + folder + "/k.dat)", output);
		Assert.Equal(names.Skip(1), File.ReadAllLines(Path.Combine(folder, "cachedDatasets.txt")));
		Assert.False(File.Exists(Path.Combine(folder, "a.dat")));
	}

	[Fact]
	public void FreeModeTurnsTheCameraWithTheDeviceWhileTheTargetIsFound()
	{
		string output = PlayerRun.Run(Themes.Lines("ISARCamera ARThemeIsSupportFreeMode true", "ISARCamera SetPlayMode 1", "ISARCamera StartSearch",
			"pose 0 0 1 0 0 0 1", Themes.Load(Themes.Theme(Themes.Page("page1", Themes.Image("image1")))),
			"gyro 0 0.7071068 0 0.7071068", "scene", "lost", "wait 0.1", "gyro 0 0 0 1", "scene"));
		// Both dumps must show the same turned camera, so after "lost" the later gyro reading to
		// identity no longer moves it.
		Assert.Equal(2, Regex.Matches(output, @"ISARCamera active pos=\(0\.0, -1\.0, -?0\.0\) .* rot=\(0\.0, 270\.0, 90\.0\)").Count);
	}

	[Fact]
	public void ScreenRecordingSavesNumberedFramesAndRecordsAgain()
	{
		string folder = Themes.Folder();
		string output = PlayerRun.Run("ISARCamera SetSaveDataPath " + folder, "CameraBackground StartScreenRecording", "wait 1",
			"CameraBackground StopScreenRecording", "CameraBackground StartScreenRecording", "wait 0.1", "CameraBackground StopScreenRecording");
		// The lazy match pairs each start with the nearest completion, so the count of 2 needs
		// both recording sessions to finish.
		Assert.Equal(2, Regex.Matches(output, @"android: ISARVideoRecordStarted\(\)\n(.*\n)*?.*android: ISARVideoRecordComplete\(\)").Count);
		// One second of recording must produce a frame saved with the five-digit number 00005.
		string frame = Path.Combine(folder, "ScreenRecord", "00005.jpg");
		Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(frame).Take(2));
	}

	[Fact]
	public void PauseReleasesTheCameraStopsRecordingAndPausesMusicAndResumeReopensThem()
	{
		string music = Themes.Widget("music1", 7, "\"md5\":\"song.mp3\",\"single_page\":1,\"auto_play\":1");
		string output = PlayerRun.Run(Themes.Lines(Themes.Load(Themes.Theme(Themes.Page("page1", music)), Themes.Folder("song.mp3=mp3")),
			"ISARCamera SwitchCamera", "wait 0.2", "CameraBackground StartScreenRecording", "pause", "wait 1", "resume", "wait 0.1"));
		// Resume reopens camera 1 because SwitchCamera made it the current camera before the
		// pause.
		Assert.Contains("> pause\nandroid: arcameraDeinitCamera()\nandroid: ISARUnityPaused(1)\nandroid: ISARVideoRecordComplete()\nandroid: PauseMusic()\n> wait 1\n> resume\n"
			+ "android: arcameraInitCamera(1)\nandroid: arcameraStart()\nandroid: ISARUnityPaused(0)\nandroid: PlayMusic()\nandroid: ISARThemeStatus(-1)", output);
	}

	[Fact]
	public void CameraQualityMarkIsFetchedFromTheAppOnce()
	{
		// The quality is set twice; the app call must still appear only once.
		string output = PlayerRun.Run("ISARCamera SetISARCameraQuality 1", "ISARCamera SetISARCameraQuality 1");
		Assert.Single(Regex.Matches(output, @"android: IARPoiu7283hd39442hdh\(\)"));
	}
}
