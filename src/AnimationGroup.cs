// Groups of the character's animation distorters.
public enum AnimationGroup
{
	kAnimationGroupAlways,
	kAnimationGroupBlowDry
}
