/// <summary>
/// Provides a button for one braid style of the shared braider tool. Pressing it, or showing it as
/// selected, writes its config into the braider's active braid type. It counts as selected only
/// while the braider is the chosen tool and this config is active, and selection plays the small or
/// big sound by braid size.
/// </summary>
public class ToolGUIBraid : ToolGUI
{
	public ToolBraider.BraidTypeConfig braidType;

	private ToolBraider _toolBraid;

	public override void Setup()
	{
		base.Setup();
		_toolBraid = Game.Instance.toolManager.ToolTypeToTool(ToolType.Braider) as ToolBraider;
	}

	public override void Press(STTouch touch)
	{
		SetBraidType();
		base.Press(touch);
	}

	protected override void AnimateSelectGUI()
	{
		SetBraidType();
		AudioManager.PlayEffect((braidType.braidSizeType == ToolBraider.BraidSizeType.Small) ? _toolBraid.smallSelectSound : _toolBraid.bigSelectSound);
		base.AnimateSelectGUI();
	}

	public override bool IsSelectedTool(ToolType type)
	{
		if (type == tool)
		{
			return braidType == _toolBraid.activeBraidType;
		}
		return false;
	}

	private void SetBraidType()
	{
		_toolBraid.activeBraidType = braidType;
	}
}
