// Stand-in for the engine: an animator with no clip data; every state lasts half a second.
namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
	}

	public struct AnimatorStateInfo
	{
		readonly string stateName;

		public float normalizedTime { get; }

		internal AnimatorStateInfo(string stateName, float normalizedTime)
		{
			this.stateName = stateName;
			this.normalizedTime = normalizedTime;
		}

		public bool IsName(string name) { return stateName == name; }
	}

	public class Animator : Behaviour
	{
		// How long every state lasts, in seconds.
		internal const float clipLength = 0.5f;

		string state;
		float time;

		public float speed { get; set; } = 1f;
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		// Keeps the time when that state is already playing.
		public void Play(string stateName)
		{
			if (state != stateName) {
				state = stateName;
				time = 0f;
			}
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
			state = stateName;
			time = normalizedTime;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return new AnimatorStateInfo(state, time); }

		// Called by PlayerLoop once a frame.
		internal void Advance()
		{
			if (state != null) time += Time.deltaTime * speed / clipLength;
		}
	}
}
