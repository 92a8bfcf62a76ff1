using UnityEngine;
using Xunit;

/// <summary>The main menu's jobs, through touches and keys on the host's menu scene.</summary>
public class MenuTests
{
	// The menu as it comes from the intro (level 0), on character select once its GUI is shown.
	private static HostRun CharacterSelect()
	{
		HostRun run = new HostRun("menu");
		run.Frames(65);
		run.Tap("PlayButton");
		run.Frames(40);
		return run;
	}

	[Fact]
	public void FromIntroStartsOnStartScreen()
	{
		using (var run = new HostRun("intro"))
		{
			run.Frames(200);
			Assert.Equal(1, Application.loadedLevel);
			Assert.True(MainMenuManager.Instance.IsInStartScreen());
			Assert.True(MainMenuManager.Instance.guiManager.playButton.visible);
		}
	}

	[Fact]
	public void BackFromSalonStartsOnCharacterSelect()
	{
		using (var run = new HostRun("salon"))
		{
			run.Frames(130);
			run.Tap("Back Button");
			run.Frames(60);
			Assert.Equal(1, Application.loadedLevel);
			Assert.False(MainMenuManager.Instance.IsInStartScreen());
			Assert.True(MainMenuManager.Instance.guiManager.randomButton.visible);
		}
	}

	[Fact]
	public void PlayGoesToCharacterSelect()
	{
		using (var run = CharacterSelect())
		{
			MainMenuManager menu = MainMenuManager.Instance;
			Assert.False(menu.IsInStartScreen());
			Assert.Equal(menu.cameraMovement.characterSelectPose.position, menu.cameraManager.mainCamera.transform.position);
			Assert.True(menu.guiManager.backButton.visible);
		}
	}

	[Fact]
	public void CardPressAndReleaseLoadsSalonWithItsCharacter()
	{
		using (var run = CharacterSelect())
		{
			Character card = MainMenuManager.Instance.characterLoader.polaroidTableTargets[1].parentTransform.GetComponentInChildren<Character>();
			string name = card.name;
			SerializedCharacter hair = card.hairVariation;
			run.Tap("Polaroid1");
			run.Frames(60);
			Assert.Equal(2, Application.loadedLevel);
			Character salonCharacter = Game.Instance.characterManager.characterInstance;
			Assert.Equal(name, salonCharacter.name);
			Assert.Same(hair, salonCharacter.hairVariation);
		}
	}

	[Fact]
	public void RandomButtonThrowsInNewVariations()
	{
		using (var run = CharacterSelect())
		{
			CharacterVariationObject[] characters = MainMenuManager.Instance.characterLoader.characterVariationsToLoad;
			SerializedCharacter[] before = new SerializedCharacter[characters.Length];
			for (int i = 0; i < characters.Length; i++)
			{
				before[i] = characters[i].characterVariations.instantiatedCharacter.hairVariation;
			}
			run.Tap("RandomButton");
			run.Frames(70);
			for (int i = 0; i < characters.Length; i++)
			{
				Assert.NotSame(before[i], characters[i].characterVariations.instantiatedCharacter.hairVariation);
			}
		}
	}

	[Fact]
	public void EscapeGoesToStartScreenThenQuits()
	{
		using (var run = CharacterSelect())
		{
			run.Run("key Escape");
			run.Frames(40);
			Assert.True(MainMenuManager.Instance.IsInStartScreen());
			Assert.False(EngineLoop.QuitCalled);
			run.Run("key Escape");
			run.Frames(1);
			Assert.True(EngineLoop.QuitCalled);
		}
	}
}
