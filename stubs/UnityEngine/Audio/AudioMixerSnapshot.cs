// Stand-in for Unity's UnityEngine.Audio.AudioMixerSnapshot: nothing is mixed. Not Unity: Current is the
// snapshot last transitioned to (TransitionTo), for the host and tests.
namespace UnityEngine.Audio
{
	public class AudioMixerSnapshot : Object
	{
		public static AudioMixerSnapshot Current { get; private set; }

		public void TransitionTo(float timeToReach) { Current = this; }
	}
}
