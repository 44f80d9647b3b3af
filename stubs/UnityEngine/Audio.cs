// Stand-in for the Unity engine API (UnityEngine): audio without a speaker (playing prints a line), not Unity's code.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		internal AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip(name, (float)lengthSamples / frequency);
		}

		public float length { get; private set; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		/// <summary>
		/// Nothing turns isPlaying off when a non-looping clip ends, unlike Unity, where a finished
		/// clip stops playing.
		/// </summary>
		public bool isPlaying { get; private set; }

		public void Play()
		{
			if (clip == null) return;
			isPlaying = true;
			Announce(clip);
		}

		public void PlayOneShot(AudioClip clip)
		{
			if (clip != null) Announce(clip);
		}

		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }

		static void Announce(AudioClip clip) { Console.Out.WriteLine("audio: play " + clip.name); }
	}

	public class AudioListener : Behaviour
	{
		public static bool pause { get; set; }
	}
}
