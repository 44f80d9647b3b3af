// Stand-in for the Unity engine API (UnityEngine): Animation with named clips played over game time, not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class AnimationClip : Object
	{
		/// <summary>
		/// Settable here and one second unless set; in Unity, length is read-only and comes from
		/// the clip's curves.
		/// </summary>
		public float length { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
	}

	public sealed class AnimationState
	{
		internal AnimationState(string name, AnimationClip clip) { this.name = name; this.clip = clip; }
		public string name { get; private set; }
		public AnimationClip clip { get; private set; }
	}

	public class Animation : Behaviour, System.Collections.IEnumerable
	{
		List<AnimationState> states = new List<AnimationState>();
		AnimationState current;
		double startTime;

		// The default clip: the first one added, as an imported model has it.
		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }

		public void AddClip(AnimationClip clip, string newName)
		{
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState(newName, clip));
			if (this.clip == null) this.clip = clip;
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = State(name);
			return s != null ? s.clip : null;
		}

		public int GetClipCount() { return states.Count; }

		public System.Collections.IEnumerator GetEnumerator() { return states.GetEnumerator(); }

		AnimationState State(string name) { return states.Find(s => s.name == name); }

		public bool Play()
		{
			if (clip == null) return false;
			AnimationState s = states.Find(st => st.clip == clip);
			return Play(s != null ? s.name : clip.name);
		}

		public bool Play(string animation)
		{
			AnimationState s = State(animation);
			if (s == null) return false;
			// Only the state and the game time it began are recorded: no curves are sampled, so
			// nothing moves as it would in Unity, and isPlaying is worked out from that start
			// time.
			current = s;
			startTime = Time.now;
			return true;
		}

		public void Stop() { current = null; }

		// Once (and Default) ends after the clip's length; the other modes keep playing.
		public bool isPlaying
		{
			get
			{
				if (current == null) return false;
				WrapMode mode = wrapMode != WrapMode.Default ? wrapMode : current.clip.wrapMode;
				if ((mode == WrapMode.Once || mode == WrapMode.Default) && Time.now - startTime >= current.clip.length) current = null;
				return current != null;
			}
		}

		public bool IsPlaying(string name) { return isPlaying && current.name == name; }

		internal override void EngineAwake()
		{
			if (playAutomatically && enabled) Play();
		}
	}
}
