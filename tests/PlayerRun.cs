using System.Diagnostics;
using System.IO;
using System.Linq;

/// <summary>
/// Runs the player program with the given input lines, as the Android app and the device send them,
/// and gives back what it printed.
/// </summary>
static class PlayerRun
{
	public static string Example => Path.Combine(Root, "stubs", "Player", "example");

	static string Root
	{
		get
		{
			string dir = Path.GetDirectoryName(typeof(PlayerRun).Assembly.Location);
			while (!File.Exists(Path.Combine(dir, "ISAR.slnx"))) dir = Path.GetDirectoryName(dir);
			return dir;
		}
	}

	public static string Run(params string[] lines)
	{
		string player = Path.Combine(Path.GetDirectoryName(typeof(PlayerRun).Assembly.Location), "Player.dll");
		var info = new ProcessStartInfo("dotnet", "\"" + player + "\"")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			WorkingDirectory = Root,
		};
		using (Process process = Process.Start(info))
		{
			var output = process.StandardOutput.ReadToEndAsync();
			foreach (string line in lines) process.StandardInput.WriteLine(line);
			process.StandardInput.Close();
			process.WaitForExit();
			return string.Join("\n", output.Result.Split('\n').Where(l => !l.StartsWith("log:")));
		}
	}
}
