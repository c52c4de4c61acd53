using UnityEngine;

/// <summary>
/// The stage's speakers: one source each for sound effects, music and jingles.
/// </summary>
public class FPAudio : MonoBehaviour {
	public static FPAudio instance;
	// -1 when no jingle is playing.
	public static int currentJingle = -1;
	public AudioClip[] sfxList;
	[HideInInspector] public AudioSource sfx;
	[HideInInspector] public AudioSource music;
	[HideInInspector] public AudioSource jingle;
	bool musicFading;

	void Awake () {
		instance = this;
		currentJingle = -1;
		sfx = gameObject.AddComponent<AudioSource>();
		music = gameObject.AddComponent<AudioSource>();
		jingle = gameObject.AddComponent<AudioSource>();
	}

	void Update () {
		// A fade takes the music from full volume to silence in about a second.
		if (musicFading) {
			music.volume = Mathf.Max(0f, music.volume - Time.deltaTime);
		}
	}

	public static void PlaySfx (AudioClip clip) {
		instance.sfx.PlayOneShot(clip);
	}

	public static void PlaySfx (int sfxID) {
		instance.sfx.PlayOneShot(instance.sfxList[sfxID]);
	}

	public static void StopJingle () {
		instance.jingle.Stop();
		currentJingle = -1;
	}

	public static void FadeMusic () {
		instance.musicFading = true;
	}
}
