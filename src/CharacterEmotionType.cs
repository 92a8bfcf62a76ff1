// The mood of an animation variation, key of the voice sets.
public enum CharacterEmotionType
{
	Neutral,
	Happy,
	Grumpy
}
