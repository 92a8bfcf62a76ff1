// How HairRoots scatters roots off the spline: alternating sides, or random.
public enum RootScatterType
{
	kAlternate,
	kRandom
}
