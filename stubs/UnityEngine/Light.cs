// Stand-in for the Unity engine API (UnityEngine): Light keeping its settings, not Unity's code.
namespace UnityEngine
{
	public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }

	public class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public LightType type { get; set; } = LightType.Point;
		public Texture cookie { get; set; }
		public float intensity { get; set; } = 1f;
	}
}
