using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class IntroTests
{
	// The intro fades in, loads the menu behind it, ends the scissors, fades out with the quad's alpha following
	// `fade`, and lets the menu in on its start screen, whose play button then shows.
	[Fact]
	public void IntroRunsItsStatesAndOpensTheMenu()
	{
		using (HostRun run = new HostRun("intro"))
		{
			FieldInfo stateField = typeof(IntroLoader).GetField("state", BindingFlags.NonPublic | BindingFlags.Instance);
			List<string> states = new List<string>();
			MaterialPropertyBlock block = new MaterialPropertyBlock();
			// The loop ends after 120 frames or once level 0 is left, and stops early if the
			// loader has gone with the scene.
			for (int frame = 0; frame < 120 && Application.loadedLevel == 0; frame++)
			{
				run.Frames(1);
				IntroLoader loader = Object.FindObjectOfType<IntroLoader>();
				if (loader == null)
					break;
				string state = stateField.GetValue(loader).ToString();
				// Only changes are recorded, so a state held for many frames appears once in the
				// expected list.
				if (states.Count == 0 || states[states.Count - 1] != state)
					states.Add(state);
				if (state == "FadeOut")
				{
					loader.fadeQuadRenderer.GetPropertyBlock(block);
					// Checked on every FadeOut frame, to four decimals: the quad's alpha follows
					// `fade` all the way down, not just at the end.
					Assert.Equal(loader.fade, block.GetColor("_Color").a, 4);
				}
			}
			Assert.Equal(new[] { "FadeIn", "LoadingScene", "ScissorEnd", "FadeOut" }, states);

			// Two more frames let level 1 come up before the menu is checked.
			run.Frames(2);
			Assert.Equal(1, Application.loadedLevel);
			Assert.True(MainMenuManager.Instance.IsInStartScreen());
			run.Frames(60);
			Assert.True(MainMenuManager.Instance.guiManager.playButton.visible);
		}
	}
}
