// Particles pinned to strands; powers of two, used as bit masks.
public enum HairAttachedParticleType
{
	Shampoo = 1 << 0,
	ShavingFoam = 1 << 1
}
