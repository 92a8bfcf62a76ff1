// The character's current animation loop; Idle is the default.
public enum CharacterLoopType
{
	Idle = 0,
	Blowdry,
	FaceSpray,
	Shower,
	BeardGrowingLotion,
	Grow,
	Towel,
	ReactionExpressionSmall,
	ReactionExpressionBig,
	BeardIdle,
	Props,
	Photofaces
}
