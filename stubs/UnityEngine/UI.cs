// Stand-in for the Unity engine API (UnityEngine.UI): Text keeping its string, not Unity's code.
namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public virtual string text { get; set; } = "";
	}
}
