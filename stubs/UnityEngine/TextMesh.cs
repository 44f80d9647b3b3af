// Stand-in for the Unity engine API (UnityEngine): TextMesh keeping its text, drawing nothing, not Unity's code.
namespace UnityEngine
{
	public class TextMesh : Component
	{
		public string text { get; set; } = "";
	}
}
