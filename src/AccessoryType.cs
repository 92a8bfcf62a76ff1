// Kinds of accessory; Clothing replaces the character's clothes.
public enum AccessoryType
{
	Prop,
	Clothing
}
