// How HairRoots rotates a root on its spline: the offset only, or the spline direction then the offset.
public enum RootModifierType
{
	kOffsetOnly,
	kSpineDirectionForward
}
