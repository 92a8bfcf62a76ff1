/**
	Runs the selected tool's hair work (Tool.ThreadedUpdateDelegate) for Tool's hold frames,
	at once on the calling thread.
*/
public class UpdateManager
{
	public void UpdateActiveTool()
	{
		Game.Instance.toolManager.selectedTool.ThreadedUpdateDelegate();
	}
}
