using System;
using UnityEngine;
using Xunit;

/// <summary>The main menu's jobs, through touches and keys on the host's menu scene.</summary>
public class MenuTests
{
	// The menu as it comes from the intro (level 0), on character select once its GUI is shown.
	private static HostRun CharacterSelect()
	{
		HostRun run = new HostRun("menu");
		// The play button is tapped only after the start screen's GUI is up. The 40 frames that
		// follow let character select come in.
		run.Frames(65);
		run.Tap("PlayButton");
		run.Frames(40);
		return run;
	}

	// The back button's click leaves the salon (changingScene, the station ended) for the menu's character select.
	[Fact]
	public void BackFromSalonStartsOnCharacterSelect()
	{
		using (var run = new HostRun("salon"))
		{
			run.Frames(130);
			run.Tap("Back Button");
			// Checked straight after the tap, while the scene change is still pending; level 1 is
			// only checked 60 frames later.
			Assert.True(Game.Instance.changingScene);
			Assert.False(Game.Instance.stationManager.station.stationStarted);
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
			// Polaroid1 is the card at table target 1. Its name and hair are read before the tap
			// so they can be compared with the salon's character once level 2 has loaded.
			Character card = MainMenuManager.Instance.characterLoader.polaroidTableTargets[1].parentTransform.GetComponentInChildren<Character>();
			string name = card.name;
			SerializedCharacter hair = card.hairVariation;
			run.Tap("Polaroid1");
			run.Frames(60);
			Assert.Equal(2, Application.loadedLevel);
			Character salonCharacter = Game.Instance.characterManager.characterInstance;
			Assert.Equal(name, salonCharacter.name);
			// Same, not Equal: the salon's character carries the very hair variation object the
			// card showed.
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
				// References are kept, so NotSame below shows that each card got a different
				// object, not merely different values.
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

	// From the intro, a menu whose Bella has hair and voices but no animation variations: her card gets a neutral voice.
	[Fact]
	public void CardWithoutAnimationVariationsGetsANeutralVoice()
	{
		using (var run = new HostRun("intro"))
		{
			// Registered after the run starts but before the intro loads level 1, so the menu is
			// built with Bella's animation variations already null.
			EngineLoop.RegisterScene(1, "MainMenu", () => {
				MenuScene.Build();
				UnityEngine.Object.FindObjectOfType<MainMenuManager>().characterLoader.characterVariationsToLoad[1].characterVariations.animationVariations = null;
			});
			run.Frames(130);
			Character bella = MainMenuManager.Instance.characterLoader.characterVariationsToLoad[1].characterVariations.instantiatedCharacter;
			Assert.Null(bella.animationVariation);
			Assert.Contains(bella.voiceVariation.name, new[] { "BellaVoice", "BellaVoiceCalm" });
		}
	}

	[Fact]
	public void EscapeGoesToStartScreenThenQuits()
	{
		using (var run = CharacterSelect())
		{
			// From character select, Escape only goes back to the start screen. A second Escape on
			// the start screen quits.
			run.Run("key Escape");
			run.Frames(40);
			Assert.True(MainMenuManager.Instance.IsInStartScreen());
			Assert.False(EngineLoop.QuitCalled);
			run.Run("key Escape");
			run.Frames(1);
			Assert.True(EngineLoop.QuitCalled);
		}
	}

	// A listed low-end model with an Adreno 2xx GPU (the settings the host reads): the cards wear the low-end hair and
	// cut-off, the salon still loads from a card, its spray cans get the Adreno material and its weather effect is off.
	[Fact]
	public void LowEndDeviceTakesTheLowEndBranches()
	{
		// Set before the run is built, since the host reads them as its settings. They are cleared
		// in finally so other tests see the usual device.
		Environment.SetEnvironmentVariable("HAIRSALON_DEVICE_MODEL", SalonScene.LowEndModel);
		Environment.SetEnvironmentVariable("HAIRSALON_GPU", "Adreno (TM) 205");
		try
		{
			using (var run = CharacterSelect())
			{
				Material hair = MainMenuManager.Instance.characterLoader.polaroidTableTargets[1].parentTransform.GetComponentInChildren<HairRenderer>().skinnedMesh.sharedMaterial;
				Assert.Equal("Hair Low End", hair.name);
				// Exact comparison: the low-end cut-off must be this value, not merely close to
				// it.
				Assert.Equal(0.118f, hair.GetFloat(Shader.PropertyToID("_Cutoff")));
				run.Tap("Polaroid1");
				run.Frames(60);
				Assert.Equal(2, Application.loadedLevel);
				Assert.Equal("Spray Can Adreno", UnityEngine.Object.FindObjectOfType<ToolGUIColorPicker>().canRenderers[0].sharedMaterial.name);
				Assert.Contains("device lock Weather Effect active False", run.State());
			}
		}
		finally
		{
			Environment.SetEnvironmentVariable("HAIRSALON_DEVICE_MODEL", null);
			Environment.SetEnvironmentVariable("HAIRSALON_GPU", null);
		}
	}

	/// <summary>
	/// The order matters: the wide-screen test reads these positions by index, 0 to 5.
	/// </summary>
	private static readonly string[] Anchored = { "BackButton", "RandomButton", "DebugMenuEnableButton", "Polaroid0", "Polaroid3", "Radio" };

	// Where character select shows the Anchored objects, measured from the screen's centre.
	private static Vector2[] FromCentre()
	{
		using (var run = CharacterSelect())
		{
			Vector2[] points = new Vector2[Anchored.Length];
			for (int i = 0; i < points.Length; i++)
			{
				// Integer halves of the screen size; e.g. 1366 / 2 = 683.
				points[i] = run.Point(Anchored[i]) - new Vector2(Screen.width / 2, Screen.height / 2);
			}
			return points;
		}
	}

	// A 1366x768 screen (the HAIRSALON_SCREEN setting), 171 pixels wider each side than 1024x768: the corner buttons
	// keep their place at their corners, the outer cards spread by the aspect multiplier (1.11) and the radio moves.
	[Fact]
	public void WideScreenKeepsCornerButtonsAndMovesCardsAndRadio()
	{
		Vector2[] narrow = FromCentre();
		Vector2[] wide;
		Environment.SetEnvironmentVariable("HAIRSALON_SCREEN", "1366x768");
		try
		{
			wide = FromCentre();
		}
		finally
		{
			Environment.SetEnvironmentVariable("HAIRSALON_SCREEN", null);
		}
		// (1366 - 1024) / 2 = 171. The left-corner back button moves 171 pixels further left and
		// the right-corner buttons move 171 pixels right.
		Assert.Equal(narrow[0] + new Vector2(-171f, 0f), wide[0]);
		Assert.Equal(narrow[1] + new Vector2(171f, 0f), wide[1]);
		Assert.Equal(narrow[2] + new Vector2(171f, 0f), wide[2]);
		// A one-pixel margin around 1.11 times the narrow offset; e.g. a card at -300 must land
		// between -334 and -332.
		Assert.InRange(wide[3].x, narrow[3].x * 1.11f - 1f, narrow[3].x * 1.11f + 1f);
		Assert.InRange(wide[4].x, narrow[4].x * 1.11f - 1f, narrow[4].x * 1.11f + 1f);
		// On failure, the message shows both radio positions.
		Assert.True(wide[5].x > narrow[5].x + 100f, "radio " + narrow[5] + " " + wide[5]);
	}
}
