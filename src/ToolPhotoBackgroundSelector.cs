/// <summary>
/// Photo background tool holding three sounds; Select only clears the selected flag.
/// </summary>
public class ToolPhotoBackgroundSelector : Tool
{
	public SAEffect touchInSound;

	public SAEffect touchOutSound;

	public SAEffect changeBackgroundSound;

	public override void Select()
	{
		_isSelected = false;
	}
}
