// Stand-in for the Unity engine API (UnityEngine): immediate drawing (GL, GUI, Graphics) that draws nothing, not Unity's code.
namespace UnityEngine
{
	public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

	public static class GL
	{
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
		public static void InvalidateState() { }
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
		public Texture2D background { get; set; }
	}

	public class GUIStyle
	{
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public TextAnchor alignment { get; set; }
		public int fontSize { get; set; }
	}

	public static class GUI
	{
		public static void DrawTexture(Rect position, Texture image) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
	}

	public static class Graphics
	{
		// Copies the source pixels into dest, scaled by nearest pixel (no shaders to run).
		public static void Blit(Texture source, RenderTexture dest)
		{
			if (source == null || dest == null || source.width == 0 || source.height == 0) return;
			for (int y = 0; y < dest.height; y++)
				for (int x = 0; x < dest.width; x++)
					System.Buffer.BlockCopy(source.pixels, ((y * source.height / dest.height) * source.width + x * source.width / dest.width) * 4, dest.pixels, (y * dest.width + x) * 4, 4);
		}
	}
}
