using UnityEngine;
using Xunit;

public class StartTests
{
	// The host's salon builder starts Game: the phases run (the Character made in CharacterManager.Setup is set up
	// and later ticked), and every frame reaches the masters and the root's SubComponents.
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
			Assert.True(character.characterHairs.hairCount > 0);
			Assert.False(game.guiManager.backButton.visible);

			run.Frames(68);
			Assert.Equal(70 / 30f, Game.time, 3);
			// SalonEnterManager.Tick (a SubComponent of the root) showed the back button
			Assert.True(game.guiManager.backButton.visible);
			// Character.LateTick walked the character in and keeps characterRootPos
			Assert.Equal(0f, character.transform.position.x, 2);
			Assert.Equal(character.transform.position, character.characterRootPos);
		}
	}
}
