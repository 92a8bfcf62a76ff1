// Which part of the head a HairRoots group covers.
public enum HairLocationEnum
{
	Head,
	Beard,
	Mustache
}
