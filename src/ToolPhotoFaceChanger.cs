/// <summary>
/// Its Select override only clears the selected flag; nothing else is added.
/// </summary>
public class ToolPhotoFaceChanger : Tool
{
	public override void Select()
	{
		_isSelected = false;
	}
}
