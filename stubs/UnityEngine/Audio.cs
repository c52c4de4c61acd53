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
		// With no clip data, a clip started with Play lasts as long as an animator state does.
		int endFrame;

		public bool isPlaying { get { return PlayerLoop.frameCount < endFrame; } }

		public void PlayOneShot(AudioClip clip)
		{
			if (clip != null) System.Console.WriteLine("audio: " + clip.name);
		}

		public void Play()
		{
			if (clip == null) return;
			System.Console.WriteLine("audio: " + clip.name);
			endFrame = PlayerLoop.frameCount + Mathf.RoundToInt(Animator.clipLength / Time.deltaTime);
		}

		public void Stop() { endFrame = 0; }
	}
}
