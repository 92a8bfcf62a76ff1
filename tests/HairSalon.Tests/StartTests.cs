using UnityEngine;
using Xunit;

public class StartTests
{
	// The host's salon builder starts Game: the phases run (the Character made in CharacterManager.Setup is set up
	// and later ticked), and every frame reaches the masters and the root's SubComponents. With no input the entry
	// plays: the customer walks in from the right and idles in view, SalonEnterManager shows the back button and
	// the GUI, and at 1.5 s enables the stations; the Cutting station presses its remembered icon.
	[Fact]
	public void SalonStartsThroughTheHostAndTicks()
	{
		using (HostRun run = new HostRun("salon"))
		{
			run.Frames(2);
			Game game = Game.Instance;
			Assert.Same(game, Root.root);
			Assert.Equal(6, game.stationManager.stations.Length);
			Character character = game.characterManager.characterInstance;
			Animation animation = character.characterGameObject.GetComponent<Animation>();
			Camera camera = game.cameraManager.mainCamera;
			Assert.True(character.characterHairs.hairCount > 0);
			Assert.False(game.guiManager.backButton.visible);

			run.Frames(18);
			// At frame 20 the customer is still off screen, its hair centre more than 100 pixels
			// past the right edge, and the entry animation has not started.
			Assert.True(camera.WorldToScreenPoint(character.characterHairs.hairCenter.position).x > Screen.width + 100);
			Assert.False(animation.IsPlaying("boy1_enter") || animation.IsPlaying("boy1_enter_wave"));

			run.Frames(20);
			Assert.True(animation.IsPlaying("boy1_enter") || animation.IsPlaying("boy1_enter_wave"));
			// At frame 40 the stations are not started yet, so no tool is selected.
			Assert.False(game.stationManager.station.stationStarted);
			Assert.Equal(ToolType.None, game.toolManager.selectedToolType);
			Assert.True(game.guiManager.dots.movingDot.gameObject.activeSelf);

			run.Frames(30);
			// Frames add up as 2 + 18 + 20 + 30 = 70. At 1/30 s each, that is about 2.333 s of
			// game time.
			Assert.Equal(70 / 30f, Game.time, 3);
			// SalonEnterManager.Tick (a SubComponent of the root) showed the back button
			Assert.True(game.guiManager.backButton.visible);
			// Character.LateTick walked the character in and keeps characterRootPos
			Assert.Equal(0f, character.transform.position.x, 2);
			Assert.Equal(character.transform.position, character.characterRootPos);

			run.Frames(60);
			// Between 412 and 612 means within 100 pixels of the centre of a 1024-wide screen.
			Assert.InRange(camera.WorldToScreenPoint(character.characterHairs.hairCenter.position).x, 412f, 612f);
			Assert.True(animation.IsPlaying("boy1_idle_loop"));
			Assert.Equal(CharacterLoopType.Idle, character.characterAnimation.currentLoopType);
			Assert.Equal(StationType.Cutting, game.stationManager.station.type);
			Assert.True(game.stationManager.station.stationStarted);
			Assert.Equal(ToolType.Comb, game.toolManager.selectedToolType);
			Assert.True(game.guiManager.dots.dots[0].gameObject.activeSelf);
			Assert.False(game.guiManager.overlay.IsFadedIn());
			// The camera is back at x 0, where the Cutting station sits.
			Assert.Equal(0f, camera.transform.position.x, 3);
		}
	}
}
