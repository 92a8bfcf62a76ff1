// Where a strand grows, as flags (Tool.affectedHairLocationTypes is a mask). HeadHair is the Scalp bit.
[System.Flags]
public enum HairLocationType
{
	None = 0,
	Scalp = 1 << 0,
	Vellus = 1 << 1,
	HeadHair = Scalp
}
