// Stand-in for the Unity engine API (UnityEngine): Input (touches, mouse, gyroscope) fed by the host, not Unity's code.
namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public sealed class Gyroscope
	{
		Quaternion att = Quaternion.identity;
		Vector3 rate;

		public bool enabled { get; set; }
		public Quaternion attitude { get { return att; } }
		public Vector3 rotationRateUnbiased { get { return rate; } }

		// The rotation from the last attitude to this one, in the device's frame, over one frame (radians a second); it lasts one frame.
		internal void SetAttitude(Quaternion q)
		{
			Quaternion d = Quaternion.Inverse(att) * q;
			if (d.w < 0f) d = new Quaternion(-d.x, -d.y, -d.z, -d.w);
			float angle = 2f * Mathf.Acos(Mathf.Clamp(d.w, -1f, 1f));
			float s = Mathf.Sqrt(Mathf.Max(0f, 1f - d.w * d.w));
			rate = s < 1e-6f ? Vector3.zero : new Vector3(d.x, d.y, d.z) / s * (angle / Host.FrameTime);
			att = q;
		}

		internal void EndFrame() { rate = Vector3.zero; }
	}

	public sealed class Input
	{
		internal static Touch[] touchList = new Touch[0];
		internal static Vector3 mouse;
		static readonly Gyroscope gyroscope = new Gyroscope();

		public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
		public static int touchCount { get { return touchList.Length; } }
		public static Touch GetTouch(int index) { return touchList[index]; }
		public static Vector3 mousePosition { get { return mouse; } }
		public static Gyroscope gyro { get { return gyroscope; } }

		internal static void EndFrame()
		{
			touchList = new Touch[0];
			gyroscope.EndFrame();
		}
	}
}
