/*
 * Plays the red-packet game's sound effects: clip n of soundList on the AudioSource beside it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Sound : MonoBehaviour {

	public static Sound Single;
	public List<AudioClip> soundList = new List<AudioClip> ();
	AudioSource audioSource;

	void Awake () {
		Single = this;
		audioSource = GetComponent<AudioSource> ();
	}

	public void PlaySound (int index) {
		audioSource.clip = soundList [index];
		audioSource.Play ();
	}
}
