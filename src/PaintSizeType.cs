// The spray can sizes of the colour station.
public enum PaintSizeType
{
	Small,
	Big
}
