// The key between a ClothAccessory and the character's and draggable cloth meshes.
public enum ClothType
{
	Default,
	Shirt,
	Dress
}
