// A particle asked for this frame (Hair.AddParticleAtIndex); Hair.EffectsUpdate turns it into a pinned particle.
using UnityEngine;

public class AttachedParticleInfo
{
	public HairAttachedParticlesManager manager;
	public Hair hair;
	public int lineIndex;
	public Vector4 uvStartEnd;
	public HairAttachedParticleDescriptor descriptor;

	public HairAttachedParticle ToAttachedParticle()
	{
		if (manager == null || hair == null || hair.customLineRenderer.isInvisible || manager.particles.Count >= manager.maxParticles)
		{
			return null;
		}

		var particle = new HairAttachedParticle(hair, lineIndex, uvStartEnd, descriptor);
		manager.particles.Add(particle);
		return particle;
	}
}
