// Stand-in for the Unity engine API (UnityEngine): Screen, Time, Application, Debug, Resources and attributes, not Unity's code.
using System;

namespace UnityEngine
{
	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}

	public sealed class Screen
	{
		static int w = 1080, h = 1920;
		static Resolution native = new Resolution { width = 1080, height = 1920, refreshRate = 60 };

		/// <summary>
		/// SetResolution changes width and height at once here, while Unity applies a new
		/// resolution only when the current frame ends.
		/// </summary>
		public static int width { get { return w; } }
		public static int height { get { return h; } }
		public static float dpi { get { return 480f; } }
		public static int sleepTimeout { get; set; }
		public static Resolution currentResolution { get { return native; } }

		// On a phone the display keeps its native resolution; the rendered size changes.
		public static void SetResolution(int width, int height, bool fullscreen) { Set(width, height, false); }

		internal static void Set(int width, int height, bool display)
		{
			w = width;
			h = height;
			if (display) native = new Resolution { width = width, height = height, refreshRate = 60 };
		}
	}

	public sealed class Time
	{
		internal static double now;
		static int frames;
		static float delta = Host.FrameTime;

		public static float deltaTime { get { return delta; } }
		public static float time { get { return (float)now; } }
		/// <summary>
		/// Simulated time here, not the wall clock as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)now; } }
		public static int frameCount { get { return frames; } }

		internal static void Advance(float deltaTime)
		{
			delta = deltaTime;
			now += deltaTime;
			frames++;
		}
	}

	public enum UserAuthorization { WebCam = 1, Microphone = 2 }

	public sealed class Application
	{
		public static string persistentDataPath { get { return Host.PersistentDataPath; } }
		public static bool isPlaying { get { return true; } }
		public static AsyncOperation RequestUserAuthorization(UserAuthorization mode) { return new AsyncOperation(); }
		/// <summary>
		/// Always true here, with no prompt; Unity reports whether the user granted it.
		/// </summary>
		public static bool HasUserAuthorization(UserAuthorization mode) { return true; }
	}

	public sealed class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine("log: " + (message ?? "Null")); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Log(message); }
		public static void LogError(object message) { Log(message); }
	}

	public sealed class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset;
			return Host.resources.TryGetValue(path, out asset) && asset != null && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
		}

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
	}
}
