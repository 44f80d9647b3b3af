// Stand-in for the Unity engine API (UnityEngine): ParticleSystem, only named by the scripts, not Unity's code.
namespace UnityEngine
{
	public class ParticleSystem : Component { }
}
