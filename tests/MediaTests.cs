/*
 * Drives the player process through PlayerRun with scripted input lines to check media widgets:
 * music and video players, transparent video, GIF and image-sequence textures, an album, the red
 * packet game and weather bundles. Each test builds theme JSON with Themes, makes a resource
 * folder of small files, and sends a list of input lines. It then checks the printed device calls
 * ("android: ..."), audio lines and scene dumps with string and regex matches. Calls narrows the
 * output to the named device calls, so a whole call sequence can be compared as one string.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class MediaTests
{
	// The calls to the device whose names match pattern, in order, as "Name(args)" joined by spaces.
	static string Calls(string output, string pattern)
	{
		// The pattern matches a whole call line up to its closing parenthesis and newline.
		// Substring(9) drops the nine-character "android: " prefix and Trim removes the newline,
		// so "android: PlayMusic()\n" becomes "PlayMusic()". The alternation is wrapped in (?:...)
		// so that a pattern like "A|B" still needs the prefix before either name.
		return string.Join(" ", Regex.Matches(output, @"android: (?:" + pattern + @")\(.*?\)\n").Select(m => m.Value.Substring(9).Trim()));
	}

	// A resource folder with the theme image and the files given (Themes.Folder).
	static string Folder(params string[] files)
	{
		// The theme image is added because Themes.Theme names it as the topic picture. Names with
		// "=" become small text files, so "song=music" gives a file song holding the text music.
		return Themes.Folder(files.Append(Themes.ImageMd5).ToArray());
	}

	static string[] Run(string folder, string[] pages, params string[] more)
	{
		// A null folder makes Themes.Load point at the example resources folder.
		return Themes.Lines(Themes.Load(Themes.Theme(pages), folder), more);
	}

	static string Video(string url)
	{
		// Media type 3 with auto_play and repeat both 0. url is the file name that the expected
		// calls show resolved against the folder.
		return Themes.Widget("video1", 3, "\"url\":\"" + url + "\",\"auto_play\":0,\"repeat\":0");
	}

	static string Music(int singlePage, int autoPlay)
	{
		return Themes.Widget("music1", 7, "\"md5\":\"song\",\"single_page\":" + singlePage + ",\"auto_play\":" + autoPlay);
	}

	[Fact]
	public void MusicWidgetPlaysAndPausesOnTapsAndTheAppsAudioCalls()
	{
		string folder = Folder("song=music");
		// The four taps and the app's pause and resume lines run in order. The finish notice names
		// the same file URL that MusicPlayerInit got.
		string output = PlayerRun.Run(Run(folder, new[] { Themes.Page("p1", Music(1, 0)) }, "tap music1", "tap music1", "tap music1",
			"ISARCamera PauseAllAudio", "ISARCamera PlayAllAudio", "ARTheme(Clone) AudioPlayerDidFinish file://" + folder + "/song", "tap music1"));
		// Traced: the taps give play, pause, play; PauseAllAudio pauses and PlayAllAudio plays.
		// After AudioPlayerDidFinish, the next tap gives PlayMusic rather than PauseMusic, so the
		// list ends with two PlayMusic calls.
		Assert.Equal("MusicPlayerInit(file://" + folder + "/song, false) LoadMusic(false) PlayMusic() PauseMusic() PlayMusic() PauseMusic() PlayMusic() PlayMusic()",
			Calls(output, @"MusicPlayerInit|\w+Music"));
	}

	[Theory]
	[InlineData(0, "LoadMusic(false) PlayMusic() PauseMusic() PlayMusic()")]
	[InlineData(1, "LoadMusic(false) PlayMusic() DeinitMusic()")]
	public void MusicPlaysOnAcrossPagesUnlessSinglePage(int singlePage, string calls)
	{
		string output = PlayerRun.Run(Run(Folder("song=music"), new[] { Themes.Page("p1", Music(singlePage, 1)), Themes.Page("p2", Themes.Image("image2")) },
			"ARTheme(Clone) PlayPage 2", "wait 2", "ISARCamera PauseAllAudio", "ISARCamera PlayAllAudio"));
		Assert.Contains("android: ISARThemeUpdatePageTo(1)", output);
		// With single_page 0 the music goes on after the page change, so the app's pause and
		// resume still reach it. With 1 it is deinitialised, and the later app calls add no music
		// call.
		Assert.Equal(calls, Calls(output, @"\w*Music"));
	}

	[Fact]
	public void VideoWidgetShowsPlayIconPlaysPausesAndAsksForFullScreen()
	{
		// The taps are spaced by wait 0.6 except the last two, which follow each other at once.
		string output = PlayerRun.Run(Run(Folder("video0001=video"), new[] { Themes.Page("p1", Video("video0001")) }, "scene",
			"tap video1", "wait 0.6", "tap video1", "wait 0.6", "tap video1", "wait 0.6", "ISARCamera PauseAllAudio", "ISARCamera PlayAllAudio",
			"tap video1", "tap video1", "wait 0.1"));
		Assert.Matches(@"android: InitVideoPlayer\(\)\nandroid: LoadVideoWithURL\(file://.*/video0001, 0, false, 0, false\)", output);
		Assert.Matches(@"      VideoIcon\(Clone\) active .* tex=play 64x64\n", output);
		// Traced: three spaced taps give play, pause, play; the app's pause and resume give pause
		// and a play from a position, hence [\d.]+. The two quick taps give the full-screen
		// question and then PlayVideo(true, ...), with no pause between.
		Assert.Matches(@"^PlayVideo\(false, 0\) PauseVideo\(\) PlayVideo\(false, [\d.]+\) PauseVideo\(\) PlayVideo\(false, [\d.]+\) "
			+ @"ISARIsVideoAllowFullScreen\(\) PlayVideo\(true, [\d.]+\)$", Calls(output, "PlayVideo|PauseVideo|ISARIsVideoAllowFullScreen"));
	}

	[Fact]
	public void WithVideosOnTwoPagesTheAppsAudioCallsPauseAndPlayTheShownOne()
	{
		string playing = "\"auto_play\":1,\"repeat\":1";
		// Both videos auto-play and repeat. One pause-and-play pair is expected on page 1 and one
		// after PlayPage 2, and no more, so the page left behind gets no call.
		string output = PlayerRun.Run(Run(Folder("clip1=video", "clip2=video"), new[] {
			Themes.Page("p1", Themes.Widget("video1", 3, "\"url\":\"clip1\"," + playing)), Themes.Page("p2", Themes.Widget("video2", 3, "\"url\":\"clip2\"," + playing)) },
			"ISARCamera PauseAllAudio", "ISARCamera PlayAllAudio", "ARTheme(Clone) PlayPage 2", "wait 2", "ISARCamera PauseAllAudio", "ISARCamera PlayAllAudio"));
		Assert.DoesNotContain("exception:", output);
		Assert.Matches(@"^PauseVideo\(\) PlayVideo\(false, [\d.]+\) PauseVideo\(\) PlayVideo\(false, [\d.]+\)$", Calls(output, "PlayVideo|PauseVideo"));
	}

	[Fact]
	public void AVideoTheUserPausedStaysPausedWhenTheAppComesBack()
	{
		string output = PlayerRun.Run(Run(Folder("video0001=video"), new[] { Themes.Page("p1", Video("video0001")) },
			"tap video1", "wait 0.6", "pause", "resume", "wait 0.6", "tap video1", "wait 0.6", "pause", "resume", "wait 0.1"));
		// After a resume comes a PlayVideo and then a PauseVideo. The lookahead forbids any later
		// PlayVideo, so the second resume must not restart the video the user paused.
		Assert.Matches(@"> resume\n(.*\n)*android: PlayVideo\(false, [\d.]+\)\n(.*\n)*android: PauseVideo\(\)\n(?![\s\S]*PlayVideo)", output);
	}

	[Fact]
	public void MissingVideoFileShowsTheErrorIcon()
	{
		string output = PlayerRun.Run(Run(null, new[] { Themes.Page("p1", Video("video0001")) }, "scene"));
		Assert.Contains("android: LoadVideoWithURL(video0001, 0, false, 0, false)", output);
		Assert.Matches(@"      VideoIcon\(Clone\) active .* tex=error 64x64\n", output);
	}

	[Fact]
	public void FullScreenAskedWhileRecordingPlaysOnEndRecorderAndPlayFullScreenVideo()
	{
		string output = PlayerRun.Run(Run(Folder("video0001=video"), new[] { Themes.Page("p1", Video("video0001")) },
			"CameraBackground StartScreenRecording", "tap video1", "tap video1", "CameraBackground StopScreenRecording",
			"ARTheme(Clone) EndRecorderAndPlayFullScreenVideo true"));
		// The full-screen question is the last output before StopScreenRecording, so no
		// full-screen play happens while recording.
		Assert.Contains("android: ISARIsVideoAllowFullScreen()\n> CameraBackground StopScreenRecording", output);
		// PlayVideo(true, 0) may come only after the app's EndRecorderAndPlayFullScreenVideo, with
		// at most one line between.
		Assert.Matches(@"> ARTheme\(Clone\) EndRecorderAndPlayFullScreenVideo true\n(.*\n)?android: PlayVideo\(true, 0\)", output);
	}

	[Fact]
	public void TransparentVideoPlaysOnItsTexturesAndTapsSendItsAction()
	{
		string output = PlayerRun.Run(Run(Folder("rgb=video", "alpha=video"), new[] { Themes.Page("p1",
			Themes.Widget("alpha1", 3, "\"url\":\"rgb\",\"alpha_url\":\"alpha\",\"looptype\":1,\"action\":{\"type\":1,\"url\":\"http://a.example\"}")) },
			"tap alpha1", "wait 1.3"));
		Assert.Matches(@"LoadAlphaVideoWithURL\(file://.*/rgb, file://.*/alpha, 1\)\n.*\nandroid: setAlphaVideoTextureID\(", output);
		Assert.Contains("android: ISARTouchAction({\"type\":1,\"url\":\"http://a.example\"})", output);
	}

	[Fact]
	public void GifAndSequenceWidgetsShowTheirTexturesAndTheGifStopsWhenThePageGoes()
	{
		string output = PlayerRun.Run(Run(Folder("anim=GIF89a", "seq1"), new[] { Themes.Page("p1", Themes.Widget("gif1", 2, "\"md5\":\"anim\""), Themes.Widget("seq1", 10, "\"md5\":\"seq1\"")),
			Themes.Page("p2", Themes.Image("image2")) }, "scene", "ARTheme(Clone) PlayPage 2", "wait 2"));
		// The GIF is loaded by file URL, started, its texture fetched, and stopped once PlayPage 2
		// leaves page 1. The ^ and $ anchors allow no other matching call.
		Assert.Matches(@"^LoadGifDataWithPath\(file://.*/anim\) StartPlay\(\) GetExternalTexture\(\) StopPlay\(\)$", Calls(output, @"\w*Gif\w*|\w*Play|GetExternalTexture"));
		Assert.Matches(@"      GifWidget\(Clone\) active .* tex=\(unnamed\) 2x2\n", output);
		// anim holds only the text GIF89a and shows an unnamed 2x2 texture, while seq1 is a copy
		// of the theme image and keeps its 64x32 size.
		Assert.Matches(@"      SequenceWidget\(Clone\) active .*scale=\(-10\.0, 1\.0, -5\.0\).* tex=seq1 64x32\n", output);
	}

	[Fact]
	public void AlbumWidgetCyclesItsImages()
	{
		string album = Themes.Image("album1", "img1", "\"auto_play\":1,\"action\":{\"type\":7,\"md5\":[\"img1\",\"img2\"],\"looptime\":1}");
		string output = PlayerRun.Run(Run(Folder("img1", "img2"), new[] { Themes.Page("p1", album) }, "wait 0.6", "scene", "wait 1", "scene", "wait 1", "scene"));
		// Loading already waited 2 seconds. The first scene comes 0.6 seconds later and then one
		// each second, and with looptime 1 they are expected to alternate, starting from img2.
		Assert.Equal(new[] { "img2", "img1", "img2" }, Regex.Matches(output, @"ImageWidget\(Clone\) active .* tex=(\w+)").Select(m => m.Groups[1].Value));
	}

	[Fact]
	public void RedPacketGameRunsFromTapToItsEnd()
	{
		string output = PlayerRun.Run(Run(null, new[] { Themes.Page("p1", Themes.Widget("rp1", 13, "\"auto_play\":0")) }, "tap rp1", "wait 31"));
		// The tap first sends an authorization request with the widget id, then the start notice.
		Assert.Matches(@"android: ISARRedPacketAuthorizationRequest\(\{""id"":""rp1"".*\}\)\nandroid: ISARRedPacketStarted\(\)\n", output);
		Assert.Contains("android: ISARRedPacketTimeUpdate(29)", output);
		// A catch reports an index from 0 to 2 and a number, followed at once by a sound whose
		// name ends in Catch.
		Assert.Matches(@"android: ISARRedPacketCatchedSomething\([012], [\d.]+\)\naudio: play \w+Catch", output);
		Assert.Matches(@"android: ISARRedPacketEnded\(\)\n(?![\s\S]*TimeUpdate)", output);
	}

	[Fact]
	public void LostTrackingPausesTheRedPacketCountdown()
	{
		string[] lines = Run(null, new[] { Themes.Page("p1", Themes.Widget("rp1", 13, "\"auto_play\":0")) },
			"pose 0 0 500 0 0 0 1", "tap rp1", "wait 1.5", "lost", "wait 3", "pose 0 0 500 0 0 0 1", "wait 1");
		// Play mode and search go before the start-and-load lines, so they are prepended here
		// instead of passed to Run.
		string output = PlayerRun.Run(Themes.Lines(new[] { "ISARCamera SetPlayMode 1", "ISARCamera StartSearch" }, lines));
		// No TimeUpdate may appear between lost and the next pose, and the first one after it is
		// 28, so the three seconds without tracking are not counted.
		Assert.Matches(@"TimeUpdate\(29\)\n> lost\n(?:(?!TimeUpdate).*\n)*> pose.*\n(?:(?!TimeUpdate).*\n)*android: ISARRedPacketTimeUpdate\(28\)", output);
	}

	[Fact]
	public void WeatherBundleEffectsShowHideSoundAndTiltNotices()
	{
		string bundle = Path.Combine(Themes.Folder(), "weather.unity3d");
		// The bundle is a zip in a new empty folder, with one JSON entry per effect naming its
		// sound.
		using (ZipArchive zip = ZipFile.Open(bundle, ZipArchiveMode.Create))
			foreach (string name in new[] { "vfx_Sunny", "vfx_RainLight", "vfx_HazeLight", "vfx_HazeMedium" })
				using (StreamWriter entry = new StreamWriter(zip.CreateEntry(name + ".json").Open()))
					entry.Write("{\"name\":\"" + name + "\",\"audio\":\"" + name + "Sound\"}");
		string output = PlayerRun.Run("ISARCamera InitWeather file://" + bundle + "*2", "wait 0.2", "scene", "ISARCamera SwitchWeather 3",
			"ISARCamera ShowHazeEffect 1", "ISARCamera ShowHazeEffect 2", "ISARCamera PlayWeatherSound true*false", "ISARCamera ShowOrHideWeather false", "scene",
			"ISARCamera ShowHazeEffect 3", "gyro 0.5 0.3 0 0.812", "ISARCamera DestroyWeather", "wait 0.1", "scene",
			"ISARCamera InitWeather file://" + bundle + "*1*vfx_Sunny,vfx_RainLight", "wait 0.2", "ISARCamera ShowHazeEffect 1", "ISARCamera InitWeather file://" + bundle, "wait 0.2");
		// There are three InitWeather lines in the script, and each must finish its download.
		Assert.Equal(3, Regex.Matches(output, @"android: ISARWeatherDataDownloadCompleted\(\)").Count);
		Assert.Contains("vfx_Sunny(Clone) active pos=(0.0, 0.0, 0.0) scale=(1.0, 1.0, 1.0) rot=(0.0, 180.0, 0.0)", output);
		Assert.Contains("audio: play vfx_RainLightSound", output);
		Assert.Matches(@"vfx_RainLight\(Clone\) inactive .*\nvfx_HazeMedium\(Clone\) inactive ", output);
		Assert.Contains("android: ISARWeatherDeviceStatusUpdate(true)", output);
		Assert.Contains("android: ISARWeatherMoveUI(false)", output);
		// No effect clone may appear in any scene dump after DestroyWeather.
		Assert.DoesNotMatch(@"> ISARCamera DestroyWeather\n(.*\n)*vfx_\w+\(Clone\)", output);
		Assert.DoesNotContain("exception", output);
	}
}
