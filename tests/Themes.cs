using System.IO;
using System.Linq;

/// <summary>
/// Theme JSON as the app sends it, and the player lines that start a theme from search and load it.
/// </summary>
static class Themes
{
	public const string ImageMd5 = "3e91a3eafc36627a67c31b2da10df143";

	/// <summary>
	/// A widget with the fields every widget needs and a one-second fade-in; extra is more JSON members.
	/// </summary>
	public static string Widget(string id, int mediaType, string extra = "")
	{
		return "{\"id\":\"" + id + "\",\"media_type\":" + mediaType + ",\"offset_x\":0.0,\"offset_y\":0.0,\"offset_z\":0.0,"
			+ "\"width\":320.0,\"height\":160.0,\"rotate_x\":0,\"rotate_y\":0,\"rotate_z\":0,"
			+ "\"appears\":[{\"start_time\":0,\"duration\":1,\"an_types\":[{\"type\":4,\"start\":[255,255,255,0],\"end\":[255,255,255,255]}]}]"
			+ (extra.Length > 0 ? "," + extra : "") + "}";
	}

	public static string Image(string id, string md5 = ImageMd5, string extra = "")
	{
		return Widget(id, 1, "\"md5\":\"" + md5 + "\"" + (extra.Length > 0 ? "," + extra : ""));
	}

	public static string Page(string id, params string[] widgets)
	{
		return "{\"page_id\":\"" + id + "\",\"widgets\":[" + string.Join(",", widgets) + "]}";
	}

	public static string Theme(params string[] pages)
	{
		return "{\"topic_picture\":{\"md5\":\"" + ImageMd5 + "\",\"width\":640.0,\"height\":480.0},\"pages\":["
			+ string.Join(",", pages) + "]}";
	}

	/// <summary>
	/// Start the camera, start a theme from search with its resources in folder, load the theme and let it play.
	/// </summary>
	public static string[] Load(string theme, string folder = null)
	{
		return new[] {
			"ISARCamera StartCamera",
			"ISARCamera SetThemeResourceFolder " + (folder ?? Path.Combine(PlayerRun.Example, "resources")),
			"ISARCamera StartThemeFromSearch 200&150&example",
			"wait 0.5",
			"ARTheme(Clone) LoadThemeData " + theme,
			"wait 2",
		};
	}

	/// <summary>
	/// Player lines from lines and arrays of lines, in order.
	/// </summary>
	public static string[] Lines(params object[] parts)
	{
		return parts.SelectMany(p => p as string[] ?? new[] { (string)p }).ToArray();
	}

	/// <summary>
	/// A new folder holding the example image under each name given, and the files given as name=text.
	/// </summary>
	public static string Folder(params string[] files)
	{
		string folder = Directory.CreateTempSubdirectory("isar-test-").FullName;
		byte[] image = File.ReadAllBytes(Path.Combine(PlayerRun.Example, "resources", ImageMd5));
		foreach (string file in files)
		{
			int eq = file.IndexOf('=');
			if (eq < 0) File.WriteAllBytes(Path.Combine(folder, file), image);
			else File.WriteAllText(Path.Combine(folder, file.Substring(0, eq)), file.Substring(eq + 1));
		}
		return folder;
	}
}
