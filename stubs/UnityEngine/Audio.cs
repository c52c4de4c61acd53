// Stand-in for the engine: the speaker prints one line per sound started.
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool isPlaying { get; private set; }

		public void PlayOneShot(AudioClip clip)
		{
			if (clip != null) System.Console.WriteLine("audio: " + clip.name);
		}

		public void Play()
		{
			if (clip == null) return;
			System.Console.WriteLine("audio: " + clip.name);
			isPlaying = true;
		}

		public void Stop() { isPlaying = false; }
	}
}
