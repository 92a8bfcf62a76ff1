/**
	Runs the selected tool's hair work (Tool.ThreadedUpdateDelegate) for Tool's hold frames.
	The original ran it on a worker thread; here it runs at once on the calling thread.
*/
public class UpdateManager
{
	public void UpdateActiveTool()
	{
		Game.Instance.toolManager.selectedTool.ThreadedUpdateDelegate();
	}
}
