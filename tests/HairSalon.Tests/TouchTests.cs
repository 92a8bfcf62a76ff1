using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TouchTests
{
	// A press on a tool icon is taken by the station (higher priority) and selects that tool without reaching it;
	// a touch held on the hair reaches the selected tool. Each touch goes Press -> Hold -> Release and is then dropped.
	[Fact]
	public void IconTouchGoesToStationAndHairTouchToTool()
	{
		using (HostRun run = new HostRun("salon"))
		{
			run.Frames(130);
			List<string> seen = new List<string>();
			// At lowest priority this delegate runs after every other one, so Used shows whether
			// any of them took the touch.
			SimplyTouch.Instance.AddTouchDelegate(touches => {
				foreach (STTouch t in touches)
					seen.Add(t.State + " " + t.Used + " " + t.FramesDown);
			}, STTouchPriority.lowestPriority);
			ToolManager toolManager = Game.Instance.toolManager;

			Vector2 icon = run.Point("TrimmerIcon");
			run.Run(HostRun.Format("touch 0 {0} {1}", icon.x, icon.y), "frames 1");
			Assert.Equal(ToolType.Trimmer, toolManager.selectedToolType);
			// The station took the press, so the tool has no touch even with the trimmer selected.
			Assert.False(toolManager.HasTouch());
			run.Run("frames 1", "release 0", "frames 2");
			Assert.Equal(new[] { "Press True 1", "Hold True 2", "Release True 3" }, seen);

			seen.Clear();
			run.Run("touch 0 512 420", "frames 1");
			Assert.True(toolManager.HasTouch());
			run.Run("move 0 520 430", "frames 2", "release 0", "frames 1");
			Assert.False(toolManager.HasTouch());
			// Moving and then running 2 frames adds two Hold states, with FramesDown counting 2
			// and 3.
			Assert.Equal(new[] { "Press True 1", "Hold True 2", "Hold True 3", "Release True 4" }, seen);
		}
	}

	// FilterTouch skips a touch another delegate used (the card loader's call) unless asked for used ones too
	// (the radio's call, which sees a touch the tool took).
	[Fact]
	public void FilterTouchSkipsUsedTouchesUnlessAsked()
	{
		using (HostRun run = new HostRun("salon"))
		{
			run.Frames(130);
			STTouch unused = null, any = null;
			SimplyTouch.Instance.AddTouchDelegate(touches => {
				unused = SimplyTouch.FilterTouch(STTouchState.Press, false);
				any = SimplyTouch.FilterTouch(STTouchState.Press, true);
			}, STTouchPriority.lowestPriority);

			run.Run("touch 0 512 420", "frames 1");
			Assert.True(Game.Instance.toolManager.HasTouch());
			// The tool used the press, so only the call that includes used touches returns it.
			Assert.Null(unused);
			Assert.Same(Game.Instance.toolManager.FirstTouch(), any);
			run.Run("release 0", "frames 1");
		}
	}
}
