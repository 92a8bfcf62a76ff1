// App content flavours; values are 1 << index (used as a mask by [EnumMask]).
public enum AppContentSelectorEnum
{
	Default = 1 << 0,
	Kids = 1 << 1
}
