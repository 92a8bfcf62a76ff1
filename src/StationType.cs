// The salon stations (Station.type); plain 0..n values, used as bit indices by [EnumMask].
public enum StationType
{
	Cutting,
	Washing,
	Colouring,
	Beard,
	Accessories,
	Photo
}
