// SharedGameState.activeTool.
public enum ActiveTool
{
	/// <summary>
	/// The only tool value, so it is also the enum's default, 0.
	/// </summary>
	kComb
}
