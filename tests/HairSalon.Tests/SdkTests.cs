using System;
using System.Reflection;
using AKFingerGestures;
using MelreDor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The outside-SDK stand-ins as the game uses them: analytics, the parental gate, the debug tools.</summary>
public class SdkTests
{
	// Going to the background sends the frame rates sampled so far, the lowest with the selected tool.
	[Fact]
	public void PauseSendsTheFrameRateEvents()
	{
		using (var run = HostRun.Salon())
		{
			run.Tap("ScissorsIcon");
			run.Run("drag 440 490 510 490 10", "frames 30", "pause");
			// 30 frames at the host's 30 fps give a median of 30.
			Assert.Equal(30, Controller.Instance.Analytics.Events.Find(e => e.Name == "[In App]-Performance-FPS-Median").Data["Session Median FPS"]);
			// Both events come from frames sampled after a scissors drag. The lowest value is 30
			// and carries the selected tool's name after a space.
			Assert.Equal("30 Cut", Controller.Instance.Analytics.Events.Find(e => e.Name == "[In App]-Performance-FPS-Lowest").Data["Session Lowest FPS"]);
			run.Run("resume", "frames 10");
		}
	}

	// Opens the gate, waits a little, runs the given input and returns what the gate called back with.
	private static bool? Gate(HostRun run, Func<AKFingerGestures.AKFingerGestures.SwipeDirection, string[]> input)
	{
		bool? result = null;
		// The callback only stores the answer; if the gate never calls back, the result stays
		// null.
		ParentalLock.Show(success => result = success);
		run.Frames(2);
		// The asked direction sits in a private field and the input depends on it, so it is read
		// after the gate has had two frames to come up.
		var asked = (AKFingerGestures.AKFingerGestures.SwipeDirection)typeof(ParentalLock)
			.GetField("direction", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(UnityEngine.Object.FindObjectOfType<ParentalLock>());
		run.Run(input(asked));
		run.Frames(20);
		// Whatever the answer, the gate must be closed 20 frames after the input.
		Assert.False(ParentalLock.visible);
		return result;
	}

	// A two-finger swipe of 200 pixels in the asked direction (right) or the opposite one (wrong).
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ParentalGateAnswersTheTwoFingerSwipe(bool right)
	{
		using (var run = new HostRun("menu"))
		{
			bool? result = Gate(run, asked => {
				// Any direction that is not Right, Left or Up is taken as down.
				Vector2 d = asked == AKFingerGestures.AKFingerGestures.SwipeDirection.Right ? Vector2.right
					: asked == AKFingerGestures.AKFingerGestures.SwipeDirection.Left ? Vector2.left
					: asked == AKFingerGestures.AKFingerGestures.SwipeDirection.Up ? Vector2.up : Vector2.down;
				// A negative length turns the swipe to the opposite direction, which must fail the
				// gate.
				d *= right ? 200f : -200f;
				// Two touches 100 pixels apart move together by the same offset, which makes a
				// two-finger swipe.
				return new[] {
					"touch 0 400 400", "touch 1 500 400", "frames 2",
					HostRun.Format("move 0 {0} {1}", 400 + d.x, 400 + d.y), HostRun.Format("move 1 {0} {1}", 500 + d.x, 400 + d.y), "frames 2",
					"release 0", "release 1", "frames 1"
				};
			});
			Assert.Equal(right, result);
		}
	}

	[Fact]
	public void ParentalGateClosesOnEscape()
	{
		using (var run = new HostRun("menu"))
		{
			// Escape answers false, not null: closing the gate still calls back.
			Assert.Equal(false, Gate(run, asked => new[] { "key Escape", "frames 1" }));
		}
	}

	[Fact]
	public void DebugButtonTogglesTheDebugTools()
	{
		using (var run = new HostRun("menu"))
		{
			// Kept from the start so its object can still be checked after the toggle deactivates
			// it.
			FPSCounter fps = UnityEngine.Object.FindObjectOfType<FPSCounter>();
			run.Frames(5);
			run.Tap("DebugMenuEnableButton");
			Assert.True(FPSCounter.active && VertGraphUpdater.active && ParameterTweaker.enabled);
			Assert.True(fps.gameObject.activeSelf);
			run.Frames(20);
			Assert.Equal("30", fps.uiText.text);
			run.Tap("DebugMenuEnableButton");
			Assert.False(FPSCounter.active || VertGraphUpdater.active || ParameterTweaker.enabled);
			Assert.False(fps.gameObject.activeSelf);
		}
	}

	// The debug panel's rows step the character and its hair; the Load toggle loads the salon with them.
	[Fact]
	public void DebugPanelLoadsTheSalonWithTheSteppedCharacter()
	{
		using (var run = new HostRun("menu"))
		{
			run.Frames(5);
			run.Tap("DebugMenuEnableButton");
			run.Tap("gui Tweak");
			// Rows are picked by their index among the ">" controls, found again at each step. Two
			// steps on row 0 and one on row 1 end on Carlos with CarlosBlond.
			foreach (int row in new int[] { 0, 0, 1 })
			{
				Vector2 next = EngineLoop.GuiControls.FindAll(c => c.text == ">")[row].screenPoint;
				run.Run(HostRun.Format("touch 0 {0} {1}", next.x, next.y), "frames 2", "release 0", "frames 2");
			}
			run.Tap("gui Load");
			run.Frames(120);
			Character character = Game.Instance.characterManager.characterInstance;
			Assert.Equal("Carlos(Clone)", character.name);
			Assert.Equal("CarlosBlond", character.hairVariation.name);
		}
	}

	// Bella without hair (or without animation) variations: the panel steps to her and loads her with none of that kind.
	[Theory]
	[InlineData(true, false)]
	[InlineData(false, true)]
	public void DebugPanelLoadsACharacterWithoutVariations(bool noHair, bool noAnimation)
	{
		using (var run = new HostRun("menu"))
		{
			run.Frames(5);
			CharacterVariations bella = MainMenuManager.Instance.characterLoader.characterVariationsToLoad[1].characterVariations;
			// Set before the panel opens, so the panel steps to Bella with that kind of variation
			// already missing.
			bella.hairVariations = noHair ? null : bella.hairVariations;
			bella.animationVariations = noAnimation ? null : bella.animationVariations;
			run.Tap("DebugMenuEnableButton");
			run.Tap("gui Tweak");
			run.Tap("gui >");
			run.Tap("gui Load");
			run.Frames(120);
			Character character = Game.Instance.characterManager.characterInstance;
			Assert.Equal("Bella(Clone)", character.name);
			Assert.Equal(noHair, character.hairVariation == null);
			Assert.Equal(noAnimation, character.animationVariation == null);
		}
	}

	// A message lists an entry; an error also colours it and opens the panel.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void LogViewerListsLoggedMessages(bool error)
	{
		using (var run = new HostRun("menu"))
		{
			LogViewer viewer = UnityEngine.Object.FindObjectOfType<LogViewer>();
			run.Frames(2);
			if (error)
			{
				Debug.LogError("test message");
			}
			else
			{
				Debug.Log("test message");
			}
			run.Frames(1);
			// Inactive children are included, so an entry is found even while the panel is closed.
			LogEntry entry = Array.Find(viewer.Content.GetComponentsInChildren<LogEntry>(true), e => e.text.text == "test message");
			Assert.NotNull(entry);
			Assert.Equal(error, viewer.toggleOpen.isOn);
			// A plain message keeps a white background.
			Assert.Equal(error ? entry.errorColor : Color.white, entry.background.color);
		}
	}
}
