// The hair types (HairType.hairType); Straight is the default.
public enum HairTypeEnum
{
	Straight,
	Wavy,
	Curly,
	Afro,
	Braid
}
