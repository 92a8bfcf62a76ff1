// Particle effects; the value is the index into ParticleEffectsManager.particleFx.
public enum EffectType
{
	HairCut,
	HairDripping,
	ShampooBubble,
	PoofSmoke
}
