/*
 * Runs the player process on scripted input to check how themes start, load and play. The tests
 * cover status reports, resource lookup in a folder, on main and reserve servers or in saved
 * copies, and load timeouts. They also cover appear and disappear animations, paging by swipe,
 * jump, auto-paging and looping, and destroying or hiding a theme. Theme JSON comes from Themes;
 * Pages and Topic inject extra members into pages and topic_picture by string editing. Serve
 * starts a local HTTP server whose request log the download tests compare against the expected
 * order of server tries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

public class ThemeTests
{
	/// <summary>
	/// The one-second fade-in that Themes.Widget puts in every widget. Tests replace this exact
	/// text to swap or extend the appear animations, so it must match Themes.Widget character for
	/// character.
	/// </summary>
	const string Fade = "{\"type\":4,\"start\":[255,255,255,0],\"end\":[255,255,255,255]}";
	const string Paging = "ISARCamera SetIsSupportPaging true";

	[Fact]
	public void ThemeLoadsFromTheLocalFolderWithItsStatusesAndImageWidget()
	{
		string output = PlayerRun.Run(Themes.Lines(Themes.Load(Themes.Theme(Themes.Page("page1", Themes.Image("image1")))), "scene"));
		// Statuses 2 and 3 must be adjacent, and 5 must be followed at once by ShowPageView(1).
		Assert.Contains("android: ISARThemeStatus(2)\nandroid: ISARThemeStatus(3)", output);
		Assert.Contains("android: ISARThemeStatus(4)", output);
		Assert.Contains("android: ISARThemeStatus(5)\nandroid: ISARShowPageView(1)", output);
		// (-10.0, 1.0, -5.0) is the widget scale expected for a 320x160 widget in a theme started
		// with 200&150.
		Assert.Matches(@"    image1 active .*\n      ImageWidget\(Clone\) active .*scale=\(-10\.0, 1\.0, -5\.0\).* tex=" + Themes.ImageMd5 + " 64x32", output);
	}

	[Fact]
	public void WhenThePageBundleCannotBeHadItsWidgetsLoadFromTheFolder()
	{
		// The page member points the page bundle at a file that does not exist, and it ends with a
		// comma as Pages requires. The widget is still expected to come from the folder.
		string output = PlayerRun.Run(Themes.Lines("ISARCamera UseAssetBundle true", Themes.Load(Pages(1, "", "\"unity3d_ios_url\":\"file:///missing.unity3d\",")), "scene"));
		Assert.Contains("android: ISARThemeStatus(5)", output);
		Assert.Matches(@"    w1 active .*\n      ImageWidget\(Clone\) active .* tex=" + Themes.ImageMd5 + " 64x32", output);
	}

	[Fact]
	public void WithoutAFolderTheThemeDownloadsItsResourcesTriesTheReserveServerAndLoadsTheSavedCopiesNextTime()
	{
		var requests = new List<string>();
		using (HttpListener server = Serve(requests, path => path == "/main/" + Themes.ImageMd5 || path == "/reserve/second"))
		{
			// An empty folder, not null, so Load does not fall back to the example folder and
			// every resource must come from a server.
			string[] load = Themes.Load(Themes.Theme(Themes.Page("page1", Themes.Image("image1"), Themes.Image("image2", "second"))), "");
			// The same load runs twice in one process: first after the server line, then again
			// without it. The second load must find the copies saved by the first.
			string output = PlayerRun.Run(Themes.Lines(Themes.Lines(new[] { Servers(server) }, load), Themes.Lines(load, "wait 2", "scene")));
			// Traced: the image is found on main; second gets 404 on main and 200 on reserve. The
			// second load adds no request at all.
			Assert.Equal(new[] { "/main/" + Themes.ImageMd5, "/main/second", "/reserve/second" }, requests);
			Assert.Equal(2, Regex.Matches(output, @"ISARThemeStatus\(5\)").Count);
			Assert.Matches(@"      ImageWidget\(Clone\) active .* tex=second 64x32", output);
			Assert.Contains("LoadEffect(Clone) inactive", output);
		}
	}

	[Fact]
	public void AMissingResourceEndsInLoadTimeOutWhileTheLoadingEffectShowsTheProgressAndReloadPageDataLoadsItLater()
	{
		var requests = new List<string>();
		// found runs after the path is logged. Traced: /main/late is request 1 (404),
		// /reserve/late is request 2 (404), and /main/late after ReloadPageData is request 3,
		// which gets the image.
		using (HttpListener server = Serve(requests, path => requests.Count > 2))
		{
			string theme = Themes.Theme(Themes.Page("page1", Themes.Image("image1"), Themes.Image("image2", "late")));
			// output[0] holds everything before ReloadPageData, and output[1] everything after it.
			string[] output = PlayerRun.Run(Themes.Lines(Themes.Lines(new[] { Servers(server) }, Themes.Load(theme)), "scene", "ARTheme(Clone) ReloadPageData", "wait 3"))
				.Split("> ARTheme(Clone) ReloadPageData");
			Assert.Contains("android: ISARLoadTimeOut(0)", output[0]);
			Assert.DoesNotContain("ISARThemeStatus(5)", output[0]);
			// A percentage in the fifties is expected while image1 has loaded and late is still
			// missing.
			Assert.Matches("LoadEffectProgress\\(Clone\\) active .*\n  Percent active .* text=\"5\\d%\"", output[0]);
			Assert.Contains("ISARThemeStatus(5)", output[1]);
			Assert.Equal(new[] { "/main/late", "/reserve/late", "/main/late" }, requests);
		}
	}

	[Theory]
	[InlineData("")]
	[InlineData("ISARCamera SetResourcesServerURL a[&]b[&]http://127.0.0.1:1/[&]http://127.0.0.1:1/")]
	public void AResourceMissingFromTheFoldersOrARefusedConnectionEndsInLoadTimeOutOne(string servers)
	{
		string output = PlayerRun.Run(Themes.Lines(servers, Themes.Load(Themes.Theme(Themes.Page("page1", Themes.Image("image1", "missing"))))));
		Assert.Contains("android: ISARLoadTimeOut(1)", output);
	}

	[Fact]
	public void InitARThemeTakesTheThemeSizeFromArImgSize()
	{
		string theme = Topic(Themes.Theme(Themes.Page("page1", Themes.Image("image1"))), ",\"ar_img_size\":\"400*300\"");
		// The start line is swapped for InitARTheme with no size, so the size must come from
		// ar_img_size. 400*300 is twice 200&150, and the expected scale doubles from (-10, 1, -5)
		// to (-20, 1, -10).
		string output = PlayerRun.Run(Themes.Lines(Themes.Load(theme).Select(l => l.Replace("StartThemeFromSearch 200&150&", "InitARTheme ")).ToArray(), "scene"));
		Assert.Matches(@"image1 active .*\n      ImageWidget\(Clone\) active .*scale=\(-20\.0, 1\.0, -10\.0\)", output);
	}

	[Fact]
	public void StartThemeFromOtherStopsTrackingAndTheLastStartThemeFromCacheReplacesItsTheme()
	{
		string theme = Themes.Theme(Themes.Page("page1", Themes.Image("image1")));
		// Two StartThemeFromCache lines follow the start from another source; the theme data
		// arrives after both.
		string output = PlayerRun.Run(Themes.Lines(Themes.Load(theme).Select(l => l.Replace("FromSearch", "FromOther")).ToArray(),
			"ISARCamera StartThemeFromCache 200&150&first", "ISARCamera StartThemeFromCache 400&300&example", "wait 1", "ARTheme(Clone) LoadThemeData " + theme, "wait 2", "scene"));
		Assert.Contains("StartThemeFromOther 200&150&example\nandroid: startAR(false)", output);
		// (?s) lets .* cross lines, so the three statuses need only come in this order after the
		// cache start.
		Assert.Matches(@"(?s)StartThemeFromCache.*ISARThemeStatus\(0\).*ISARThemeStatus\(2\).*ISARThemeStatus\(5\)", output);
		// Only the final scene dump prints the root, so one match means one theme object exists.
		Assert.Single(Regex.Matches(output, "^ARTheme\\(Clone\\)", RegexOptions.Multiline));
		// The doubled scale shows that the later start, with 400&300, gives the size.
		Assert.Matches(@"ImageWidget\(Clone\) active .*scale=\(-20\.0, 1\.0, -10\.0\)", output);
	}

	[Fact]
	public void ALightWidgetWithAWholeNumberIntensityLoadsAndAppears()
	{
		// A position animation to [64,0,0] is added after the fade. intensity 1 is a whole number,
		// which the test name singles out.
		string output = Run(Themes.Theme(Themes.Page("page1", Themes.Widget("light1", 11, "\"light_type\":1,\"intensity\":1").Replace(Fade, Fade + ",{\"type\":1,\"start\":[0,0,0],\"end\":[64,0,0]}"))), "scene");
		// 64 units of animation become x 20.0 in the scene. This matches a factor of 200/640, the
		// start width over the topic_picture width, which also turns 48 into 15 in the next test.
		Assert.Matches(@"    light1 active pos=\(20\.0, 0\.0, 0\.0\) .*\n      New Game Object\(Clone\) active ", output);
		Assert.DoesNotContain("exception", output);
	}

	[Fact]
	public void AppearAnimationsMoveTurnAndScaleTheWidget()
	{
		// The fade is replaced by a move to [64,0,48], a turn to 90 degrees about y, and a scale
		// from [0.5,1,0.5] to [2,1,2].
		string widget = Themes.Image("image1").Replace(Fade, "{\"type\":1,\"start\":[0,0,0],\"end\":[64,0,48]},"
			+ "{\"type\":3,\"start\":[0,0,0],\"end\":[0,90,0]},{\"type\":2,\"start\":[0.5,1,0.5],\"end\":[2,1,2]}");
		string output = Run(Themes.Theme(Themes.Page("page1", widget)), "scene");
		// The end scale of 2 doubles the widget's usual (-10, 1, -5) to (-20, 1, -10).
		Assert.Matches(@"image1 active pos=\(20\.0, 0\.0, 15\.0\) .*rot=\(0\.0, 90\.0, 0\.0\)\n      ImageWidget\(Clone\) active .*scale=\(-20\.0, 1\.0, -10\.0\)", output);
	}

	[Fact]
	public void SoundEffectsPlayACustomResourceAndTheDefaultClipWhenTheirGroupsStart()
	{
		// The custom sound starts at time 1 from the click.wav file, written as a text file
		// beginning RIFF. The standard sound starts at 0.
		string custom = Themes.Image("image1").Replace("\"start_time\":0,", "\"start_time\":1,\"music_type\":2,\"md5\":\"click.wav\",");
		string standard = Themes.Image("image2").Replace("\"start_time\":0,", "\"start_time\":0,\"music_type\":1,");
		string output = PlayerRun.Run(Themes.Load(Themes.Theme(Themes.Page("page1", custom, standard)), Themes.Folder(Themes.ImageMd5, "click.wav=RIFF")));
		// Start time 0 comes before 1, so the default clip must play first; the audio line names
		// the file without its extension.
		Assert.Matches(@"(?s)audio: play DefaultSound\n.*audio: play click\n", output);
	}

	[Fact]
	public void DisappearAnimationsPlayBeforeTheNextPageShows()
	{
		string leaving = Themes.Image("w1", extra: "\"disappears\":[{\"start_time\":0,\"duration\":1,\"an_types\":[{\"type\":1,\"start\":[0,0,0],\"end\":[64,0,0]}]}]");
		string output = Run(Themes.Theme(Themes.Page("p1", leaving), Themes.Page("p2", Themes.Image("w2"))), "ARTheme(Clone) PlayPage 2", "wait 0.5", "scene", "wait 1", "scene");
		// Half a second into a one-second move, w1 must be partway, with x from 1 to 99. [^>]*
		// allows no input line between the dump and "> wait 1", and the page change must follow
		// that wait at once.
		Assert.Matches(@"w1 active pos=\([1-9]\d?\.\d+, 0\.0, 0\.0\)[^>]*> wait 1\nandroid: ISARThemeUpdatePageTo\(1\)", output);
		Assert.Contains("w1 inactive pos=(20.0, 0.0, 0.0)", output);
	}

	[Fact]
	public void AWidgetLeavesOnlyWhenItsLongestDisappearGroupIsOver()
	{
		// Two disappear groups lasting 0.5 and 2 seconds; the page may change only after the
		// longer one.
		string leaving = Themes.Image("w1", extra: "\"disappears\":[{\"start_time\":0,\"duration\":0.5,\"an_types\":[" + Fade + "]},"
			+ "{\"start_time\":0,\"duration\":2,\"an_types\":[{\"type\":1,\"start\":[0,0,0],\"end\":[64,0,0]}]}]");
		string output = Run(Themes.Theme(Themes.Page("p1", leaving), Themes.Page("p2", Themes.Image("w2"))), "ARTheme(Clone) PlayPage 2", "wait 1", "scene", "wait 1.5", "scene");
		// At 1 second w1 is still moving. The page change is printed right after the following
		// wait 1.5, once the 2-second group is over.
		Assert.Matches(@"w1 active pos=\([1-9]\d?\.\d+, 0\.0, 0\.0\)[^>]*> wait 1\.5\nandroid: ISARThemeUpdatePageTo\(1\)", output);
		Assert.Contains("w1 inactive pos=(20.0, 0.0, 0.0)", output);
	}

	[Fact]
	public void APathDisappearOnAMovedThemeWaitsAtItsFirstPointInThePage()
	{
		// The path animation starts only at time 1, so half a second in, w1 must still be at its
		// first point, [0,0,0].
		string leaving = Themes.Image("w1", extra: "\"disappears\":[{\"start_time\":1,\"duration\":1,\"an_types\":[{\"type\":9,\"points\":[[0,0,0],[64,0,0]]}]}]");
		string output = Run(Themes.Theme(Themes.Page("p1", leaving), Themes.Page("p2", Themes.Image("w2"))), "ISARCamera ARThemeIsSupportMove true",
			"touch began 320 569", "touch moved 360 600", "touch moved 420 700", "touch ended 420 700", "ARTheme(Clone) PlayPage 2", "wait 0.5", "scene");
		// The drag moves the theme to the same point as the drag in WidgetTests.
		Assert.Contains("ARTheme(Clone) active pos=(24.491, 0.0, 54.403)", output);
		Assert.Contains("    w1 active pos=(0.0, 0.0, 0.0)", output);
	}

	[Fact]
	public void ASwipeUpShowsTheNextPage()
	{
		// Paging support must be on before the drag from y 300 to y 700 can change the page.
		string output = PlayerRun.Run(Themes.Lines(Themes.Lines(new[] { Paging }, Themes.Load(Pages(2))),
			"touch began 360 300", "touch moved 360 500", "touch moved 360 700", "touch ended 360 700", "wait 2", "scene"));
		Assert.Contains("android: ISARThemeUpdatePageTo(1)", output);
		// After the swipe, w1 is inactive and the next page is active with w2.
		Assert.Matches(@"    w1 inactive .*\n  ARPage\(Clone\) active .*\n    w2 active ", output);
	}

	[Fact]
	public void JumpToPageAndPlayPageGoRoundWhenPagingLoops()
	{
		// Two pages with paging_loop 1 in topic_picture.
		string output = Run(Pages(2, ",\"paging_loop\":1"), "ARTheme(Clone) JumpToPage {\"page_index\":\"p2\"}", "wait 2",
			"ARTheme(Clone) PlayPage 2", "wait 2", "ARTheme(Clone) PlayPage 1", "wait 2");
		// Traced: JumpToPage p2 reaches index 1; PlayPage 2 from the last page wraps to 0;
		// PlayPage 1 from the first wraps back to 1.
		Assert.Matches(@"(?s)JumpToPage.*UpdatePageTo\(1\).*PlayPage 2\n.*UpdatePageTo\(0\).*PlayPage 1\n.*UpdatePageTo\(1\)", output);
	}

	[Fact]
	public void APageWhoseExitAnimationHasSeveralTweensShowsAgainAfterTheLoopAndPagingGoesOn()
	{
		// Every page gets a 0.5-second move and a 1-second turn as its exit. The trailing comma
		// fits Pages, which puts this text at the front of each page.
		string exit = "\"disappears\":[{\"start_time\":0,\"duration\":0.5,\"an_types\":[{\"type\":1,\"start\":[0,0,0],\"end\":[0,0,50]}]},"
			+ "{\"start_time\":0,\"duration\":1,\"an_types\":[{\"type\":3,\"start\":[0,0,0],\"end\":[0,90,0]}]}],";
		string output = PlayerRun.Run(Themes.Lines(Themes.Lines(new[] { Paging }, Themes.Load(Pages(3, ",\"paging_loop\":1", exit))),
			"ARTheme(Clone) JumpToPage {\"page_index\":\"p2\"}", "wait 2", "ARTheme(Clone) PlayPage 2", "wait 2", "ARTheme(Clone) PlayPage 2", "wait 2", "scene",
			"ARTheme(Clone) PlayPage 2", "wait 2"));
		// Traced over three looping pages: the jump reaches index 1 and PlayPage 2 reaches 2. The
		// next PlayPage 2 wraps to 0, and the scene must show page 1 with w1 active again.
		Assert.Matches(@"UpdatePageTo\(0\)\n> scene\n(.*\n)*?  ARPage\(Clone\) active .*\n    w1 active ", output);
		// Paging still works after the loop: the output must end with the move to index 1.
		Assert.EndsWith("> ARTheme(Clone) PlayPage 2\n> wait 2\nandroid: ISARThemeUpdatePageTo(1)\n", output);
	}

	[Fact]
	public void ThePageJumpedToShowsWithoutTheLoadingEffectWhenItLoadsWithinTheEffectsDelay()
	{
		// The action names p3, the third page, so the page index sent is 2.
		string jump = Themes.Image("jump1", extra: "\"action\":{\"type\":15,\"page_index\":\"p3\"}");
		string output = Run(Themes.Theme(Themes.Page("p1", jump), Themes.Page("p2", Themes.Image("w2")), Themes.Page("p3", Themes.Image("w3"))),
			"tap jump1", "wait 2", "scene").Split("> tap jump1")[1];
		Assert.Contains("android: ISARThemeUpdatePageTo(2)", output);
		// w3 is shown and the loading effect stays inactive.
		Assert.Matches(@"    w3 active (.*\n)*LoadEffect\(Clone\) inactive ", output);
	}

	[Fact]
	public void AutoPagingWaitsThePageTimeFromTheLastTurnAndStopsAtTheLastPageWithoutLoop()
	{
		// auto_paging with a paging_time of 3 seconds per page.
		string output = PlayerRun.Run(Themes.Lines(Themes.Lines(new[] { Paging }, Themes.Load(Pages(3, "", "\"auto_paging\":1,\"paging_time\":3,"))),
			"ARTheme(Clone) PlayPage 2", "wait 2", "wait 8"));
		// Traced: PlayPage 2 moves to index 1. Within the next 8 seconds auto-paging moves to 2,
		// and since paging does not loop it never returns to 0.
		Assert.Matches(@"(?s)PlayPage 2\n> wait 2\nandroid: ISARThemeUpdatePageTo\(1\)\n> wait 8\n.*UpdatePageTo\(2\)", output);
		Assert.DoesNotContain("UpdatePageTo(0)", output);
	}

	[Fact]
	public void DestroyARThemeRemovesTheThemeAndAnswersWithItsType()
	{
		string output = Run(Pages(1), "ISARCamera DestroyARTheme 3", "wait 1", "scene");
		// startAR(false) and status 0 come right away, and DestroyThemeOk repeats the given 3 only
		// after the wait.
		Assert.Contains("DestroyARTheme 3\nandroid: startAR(false)\nandroid: ISARThemeStatus(0)\n> wait 1\nandroid: ISARDestroyThemeOk(3)\n", output);
		// Only the last scene dump is searched, so earlier dumps that still show the theme do not
		// count.
		Assert.DoesNotContain("ARTheme(Clone)", output.Substring(output.LastIndexOf("> scene")));
	}

	[Fact]
	public void ThemeHiddenAndSetThemeHiddenHideAndShowTheTheme()
	{
		// output[0] covers ThemeHidden and its scene; output[1] covers SetThemeHidden false and
		// its scene.
		string[] output = Run(Pages(1), "ISARCamera ThemeHidden true", "scene", "ISARCamera SetThemeHidden false", "scene").Split("> ISARCamera SetThemeHidden");
		Assert.Contains("\nARTheme(Clone) inactive", output[0]);
		Assert.Contains("\nARTheme(Clone) active", output[1]);
	}

	[Fact]
	public void DestroyARThemeWhileSearchingStopsTheScanAndAnswersAtOnce()
	{
		// No theme is loaded; the camera is only searching.
		string output = PlayerRun.Run("ISARCamera StartCamera", "ISARCamera StartSearch", "wait 0.5", "ISARCamera DestroyARTheme 2", "scene");
		// While searching, the answer must follow the command at once, with no wait.
		Assert.Contains("DestroyARTheme 2\nandroid: ISARDestroyThemeOk(2)\n", output);
		Assert.Contains("ScanEffect(Clone) inactive", output);
	}

	static string Run(string theme, params string[] more)
	{
		return PlayerRun.Run(Themes.Lines(Themes.Load(theme), more));
	}

	// Pages p1.. with one image widget each, w1..; topic and page are more members of topic_picture and of each page.
	static string Pages(int count, string topic = "", string page = "")
	{
		// Pages are p1..pcount with widgets w1..wcount. Substring(1) drops each page's opening
		// brace so page can go right after it; a non-empty page must therefore end with a comma.
		// For example, Pages(2) gives pages p1 with w1 and p2 with w2.
		return Topic(Themes.Theme(Enumerable.Range(1, count).Select(i => "{" + page + Themes.Page("p" + i, Themes.Image("w" + i)).Substring(1)).ToArray()), topic);
	}

	static string Topic(string theme, string members)
	{
		// "\"height\":480.0}" appears only at the end of topic_picture, since widgets use height
		// 160.0. members lands inside topic_picture and must start with a comma.
		return theme.Replace("\"height\":480.0}", "\"height\":480.0" + members + "}");
	}

	static string Servers(HttpListener server)
	{
		// The prefix ends with "/". Four entries are joined by [&]; the third and fourth are the
		// main and reserve paths that the request logs expect.
		string url = server.Prefixes.First();
		return "ISARCamera SetResourcesServerURL a[&]b[&]" + url + "main/[&]" + url + "reserve/";
	}

	// Serves the example image at a free port on 127.0.0.1 for the paths found, until disposed; requests gets each path.
	static HttpListener Serve(List<string> requests, Func<string, bool> found)
	{
		// Every path that found accepts is answered with the same example image bytes.
		byte[] image = File.ReadAllBytes(Path.Combine(PlayerRun.Example, "resources", Themes.ImageMd5));
		// Binding to port 0 lets the system pick a free port, which is read and then released for
		// the HTTP listener to take.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		var server = new HttpListener();
		server.Prefixes.Add("http://127.0.0.1:" + port + "/");
		server.Start();
		// The handler loop runs on a pool task, so the test can start the player while the server
		// answers.
		Task.Run(() => {
			try {
				while (true) {
					// Once the listener is disposed, GetContext throws, and the empty catch ends
					// the loop.
					HttpListenerContext context = server.GetContext();
					string path = context.Request.Url.AbsolutePath;
					// The log list is shared with the test thread.
					lock (requests) requests.Add(path);
					if (found(path)) context.Response.OutputStream.Write(image);
					else context.Response.StatusCode = 404;
					context.Response.Close();
				}
			} catch (Exception) { }
		});
		return server;
	}
}
