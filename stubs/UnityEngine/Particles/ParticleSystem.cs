// Stand-in for Unity's ParticleSystem (UnityEngine): play state and settings kept, no particles simulated.
using System;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float emissionRate = 10f;
		public Color startColor = Color.white;
		public float startSize = 1f;
		[NonSerialized] bool playing;

		public bool isPlaying { get { return playing; } }

		public void Play() { playing = true; }

		public void Stop() { playing = false; }

		public void Emit(int count) { }

		public void Emit(EmitParams emitParams, int count) { }

		public struct EmitParams
		{
		}
	}
}
