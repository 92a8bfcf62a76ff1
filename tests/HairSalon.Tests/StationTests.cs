using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The salon's stations and GUI through the host's salon: the entry intro, sliding between stations (StationDragging),
/// the beard flap, the colour picker, the photo background calendar, the radio, the time of day and weather, the back
/// button. Layout at frame 130: icons at y 63, the strip up to y ~170 (a drag along y 150 touches no icon), one
/// `drag 200 150 800 150 20` moves one station left; the radio at (801, 309), the back button at (51, 714).
/// </summary>
public class StationTests
{
	const string StripDrag = "drag 200 150 800 150 20";

	static Game Game
	{
		get { return Game.Instance; }
	}

	static Station Current
	{
		get { return Game.Instance.stationManager.station; }
	}

	static ToolType Selected
	{
		get { return Game.Instance.toolManager.selectedToolType; }
	}

	static float CameraX
	{
		get { return Game.Instance.cameraManager.mainCamera.transform.position.x; }
	}

	static T Field<T>(object target, string name)
	{
		// Public fields are included so the helper reads any field by name. GetField returns null
		// for an unknown name, and the next call then throws NullReferenceException.
		return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
	}

	static Color32 Tip(Hair hair)
	{
		CustomLineRenderer line = hair.customLineRenderer;
		// A strand owns vertexCount * 2 colours starting at indexOffset, and the last of them is
		// its tip; e.g. offset 40 and 10 vertices give index 59.
		return line.hairRenderer.colors[line.indexOffset + line.vertexCount * 2 - 1];
	}

	static float Distance(Color32 a, Color b)
	{
		// Color32 converts to Color channels in the range 0 to 1, so the distance is the sum of
		// three channel gaps, at most 3. Alpha is ignored.
		Color c = a;
		return Mathf.Abs(c.r - b.r) + Mathf.Abs(c.g - b.g) + Mathf.Abs(c.b - b.b);
	}

	// ---- one test per job ----

	// StationDragging: a slide along the strip moves the camera; on release the nearest station is selected and
	// started, which presses its remembered icon. A slide that starts on an icon (pressing it) slides all the same.
	[Theory]
	[InlineData(150)]   // the strip above the icons
	[InlineData(63)]    // starts on the BrushIcon
	public void Slide_SelectsTheNextStationAndItsTool(int y)
	{
		using (HostRun run = HostRun.Salon())
		{
			Station cutting = Current;
			// Moving 600 pixels right shifts one station left, from Cutting to Washing, and puts
			// the camera at x -2.
			run.Run(HostRun.Format("drag 163 {0} 763 {0} 20", y), "frames 30");

			Assert.Equal(StationType.Washing, Current.type);
			Assert.True(Current.stationStarted);
			Assert.False(cutting.stationStarted);
			Assert.Equal(ToolType.Shower, Selected);
			Assert.Equal(-2f, CameraX, 3);
		}
	}

	// A drag from an icon (the ScissorsIcon at 226 63) that rises more than it moves sideways does not slide: it carries
	// the tool out to the hair.
	[Fact]
	public void DiagonalDragFromAnIcon_ReachesTheHair()
	{
		using (HostRun run = HostRun.Salon())
		{
			float length = HostRun.Hairs[13].length;
			// The first moves rise more than they go sideways, so the touch leaves the icon as a
			// tool drag and not a slide. The last move, along y 490, crosses strand 13.
			run.Run("touch 0 226 63", "frames 2", "move 0 250 120", "frames 2", "move 0 280 200", "frames 2", "move 0 512 420", "frames 3",
				"move 0 440 490", "frames 3", "move 0 590 490", "frames 3", "release 0", "frames 5");

			Assert.Equal(0f, CameraX, 3);
			Assert.True(HostRun.Hairs[13].length < length);
		}
	}

	// BeardStation: the default character has a beard, so the flap opens on entry and, once it idles open,
	// the scissors are selected.
	[Fact]
	public void BeardStation_OpensTheFlapForAVisibleBeard()
	{
		using (HostRun run = HostRun.Salon(3))
		{
			BeardStation beard = (BeardStation)Current;
			Assert.False(Field<bool>(beard, "_flapClosed"));
			Assert.True(beard.toolFlap.IsPlaying("openIdle"));
			Assert.Same(beard.scissorsToolGUI, beard.selectedToolGUI);
			Assert.Equal(ToolType.Cut, Selected);
		}
	}

	// ToolGUIColorPicker: sliding over the grid picks the column under the finger (without sliding the station),
	// the release selects Paint, and the paint sprays the picked gradient.
	[Fact]
	public void ColorPicker_PicksTheGradientThePaintUses()
	{
		using (HostRun run = HostRun.Salon(2))
		{
			ToolGUIColorPicker picker = UnityEngine.Object.FindObjectOfType<ToolGUIColorPicker>();
			Hair hair = Game.characterManager.characterInstance.characterHairs.hairs[9];
			Color32 before = Tip(hair);
			// Along y 100 the drag stays on the grid. The station is not slid, and column 1 ends
			// up picked.
			run.Run("drag 150 100 550 100 10", "frames 2");

			Assert.Equal(StationType.Colouring, Current.type);
			Assert.Equal(1, Field<ColorPickerStartingColor>(picker, "_startingColor").columnPos);
			Assert.Same(picker.selectedGradient, SharedGameState.Instance.activeColorGradient);
			Assert.Equal(ToolType.Paint, Selected);

			run.Run("drag 400 470 470 470 20", "frames 5");
			Color target = picker.selectedGradient.Evaluate(1f);
			// The tip must get at least 0.1 closer to the gradient's end colour than it was before
			// the spray.
			Assert.True(Distance(Tip(hair), target) < Distance(before, target) - 0.1f);
		}
	}

	// ToolGUIPhotoBackgroundSelector: each tap on the calendar shows the next backdrop, round to the first;
	// the backdrop shows only at the photo station.
	[Fact]
	public void PhotoCalendar_CyclesTheBackdrops()
	{
		using (HostRun run = HostRun.Salon(5))
		{
			ToolGUIPhotoBackgroundSelector selector = UnityEngine.Object.FindObjectOfType<ToolGUIPhotoBackgroundSelector>();
			MeshFilter onPhoto = Field<MeshFilter>(selector, "_backgroundOnPhotoMesh");
			string[] expected = { "BackgroundCity", "BackgroundSpace", "BackgroundBeach" };
			foreach (string mesh in expected)
			{
				run.Tap("BackgroundIcon");
				run.Frames(5);
				Assert.Equal(ToolType.PhotoBackgroundSelector, Selected);
				Assert.Equal(mesh, onPhoto.sharedMesh.name);
			}
			// After three taps the index is back at 0.
			Assert.Equal(0, Field<int>(selector, "_currentIndex"));
			Renderer backdrop = selector.background.meshFilters[0].GetComponent<Renderer>();
			Assert.True(backdrop.enabled);

			// A drag in the opposite direction moves one station the other way, to Accessories.
			run.Run("drag 800 150 200 150 20", "frames 5");
			Assert.Equal(StationType.Accessories, Current.type);
			Assert.False(backdrop.enabled);
		}
	}

	// GameStateLoader (HAIRSALON_DATE in the host) gives TimeOfDayManager its date: noon is day, December snows;
	// the background takes both tints.
	[Fact]
	public void TimeOfDayAndWeather_FollowTheLoaderDate()
	{
		// Month-day then hour: December 24 at 12.
		using (HostRun run = DatedSalon("12-24 12"))
		{
			Assert.Equal("Day(Clone)", UnityEngine.Object.FindObjectOfType<TimeOfDayDescriptor>().name);
			WeatherDescriptor weather = UnityEngine.Object.FindObjectOfType<WeatherDescriptor>();
			Assert.Equal("Snowy(Clone)", weather.name);
			Assert.False(TimeOfDayManager.darkDayTime);
			Assert.Equal(weather.tintColor, Game.backgroundManager.tintMaterial.color);

			// Unsetup takes the time of day and weather objects out of the salon
			GameObject timeOfDay = UnityEngine.Object.FindObjectOfType<TimeOfDayDescriptor>().gameObject;
			Game.timeOfDayManager.Unsetup();
			run.Frames(1);
			// Unity's == reports a destroyed object as null. Assert.Null would still see the
			// object reference, so the == form is used.
			Assert.True(timeOfDay == null);
			Assert.True(weather.gameObject == null);
		}
	}

	// ---- rules ----

	// StationDragging.OnTouchEnd snaps to the nearest station: a short slide comes back (no station change), and a
	// slide past the last station stops there (the camera's range is clamped).
	[Theory]
	[InlineData("drag 200 150 350 150 10", true)]
	[InlineData("drag 800 150 200 150 20", false)]
	public void Slide_StaysWhenTheNearestStationIsTheSame(string drag, bool moved)
	{
		using (HostRun run = HostRun.Salon())
		{
			run.Run(drag);
			// Checked before any frame runs: the camera has already followed the drag. The 0.01
			// margin separates moved from not moved.
			Assert.Equal(moved, CameraX < -0.01f);
			run.Frames(30);

			Assert.Equal(StationType.Cutting, Current.type);
			Assert.True(Current.stationStarted);
			Assert.Equal(0f, CameraX, 3);
		}
	}

	// A touch held on the colour picker stops the strip from sliding (DisableStationDragging); the next touch can slide.
	[Fact]
	public void ColorPicker_BlocksTheSlideOfItsTouchOnly()
	{
		using (HostRun run = HostRun.Salon(2))
		{
			// This drag starts on the picker and is held on it, so it does not slide the strip
			// even though it crosses the screen.
			run.Run("drag 550 100 150 100 20", "frames 20");
			Assert.Equal(StationType.Colouring, Current.type);

			// A fresh touch on the strip slides again, one station left to Beard.
			run.Run(StripDrag, "frames 30");
			Assert.Equal(StationType.Beard, Current.type);
		}
	}

	// BeardStation with no visible beard (the character's blond variation, as the menu hands it over): the flap stays
	// shut, the lotion is selected and a flap tool only pokes it; once the lotion grows a visible beard, the flap opens.
	[Fact]
	public void BeardStation_KeepsTheFlapShutUntilABeardShows()
	{
		using (HostRun run = new HostRun("salon"))
		{
			// Registered before LoadScene(2), so the salon is built by BlondSalon instead of the
			// host's default build.
			EngineLoop.RegisterScene(2, "Salon", BlondSalon);
			EngineLoop.LoadScene(2);
			run.Frames(130);
			// Three slides from Cutting bring the beard station into view.
			for (int i = 0; i < 3; i++)
			{
				run.Run(StripDrag, "frames 30");
			}
			BeardStation beard = (BeardStation)Current;
			Assert.True(Field<bool>(beard, "_flapClosed"));
			Assert.Equal(ToolType.BeardGrowingLotion, Selected);
			Assert.False(beard.growLotionToolGUI.newToolAnimation.IsPlaying("activate"));

			run.Tap("BeardTrimmerIcon");
			// The trimmer's icon does not change the tool while the flap is shut; the lotion's
			// icon plays "activate" instead.
			Assert.Equal(ToolType.BeardGrowingLotion, Selected);
			Assert.True(beard.growLotionToolGUI.newToolAnimation.IsPlaying("activate"));

			run.Run("drag 470 335 560 335 20", "frames 20");
			Assert.True(Game.characterManager.characterInstance.characterHairs.HasVisibleBeard());
			Assert.False(Field<bool>(beard, "_flapClosed"));
			Assert.True(beard.toolFlap.IsPlaying("openIdle"));
		}
		// This static is set by BlondSalon and cleared here, so later salons load the default
		// variation.
		CharacterManager.characterVariationToLoad = null;
	}

	// The salon with the default character in its second (blond, beardless) hair variation, as MainMenuManager.TransitionToSalon sets it.
	static void BlondSalon()
	{
		SalonScene.Build();
		Character prefab = UnityEngine.Object.FindObjectOfType<Game>().characterManager.defaultCharacterToLoad;
		CharacterVariations variations = CharacterPrefab.Variations(prefab, "Anton").characterVariations;
		CharacterManager.characterToLoadPrefab = prefab;
		// Hair variation 1 is the blond, beardless one. The animation is the first one and the
		// voice is the prefab's own.
		CharacterManager.characterVariationToLoad = new CharacterVariation { hairVariation = variations.hairVariations[1], animationVariation = variations.animationVariations[0], voiceVariation = prefab.voiceVariation };
	}

	// TimeOfDayManager.Setup picks the last time of day starting at or before the hour (before the first one, the
	// last of the day); a weather whose date modifier is 0 is never picked.
	[Theory]
	[InlineData("6-15 3", "Night(Clone)")]     // before the first start time
	[InlineData("6-15 22", "Night(Clone)")]    // after the last
	public void TimeOfDay_PicksByTheHour(string date, string timeOfDay)
	{
		using (HostRun run = DatedSalon(date))
		{
			Assert.Equal(timeOfDay, UnityEngine.Object.FindObjectOfType<TimeOfDayDescriptor>().name);
			Assert.NotEqual("Snowy(Clone)", UnityEngine.Object.FindObjectOfType<WeatherDescriptor>().name);
		}
	}

	// A weather's date modifier covers every day from its start date to its end date, across months.
	[Theory]
	[InlineData(11, 20, true)]
	[InlineData(12, 5, true)]
	[InlineData(11, 10, false)]
	[InlineData(12, 20, false)]
	public void WeatherModifier_SpansMonths(int month, int day, bool contained)
	{
		// November 15 to December 10: November 20 and December 5 fall inside, November 10 and
		// December 20 outside.
		ProbabilityTemporalModifier modifier = new ProbabilityTemporalModifier();
		modifier.startDate = new ProbabilityTemporalModifier.CustomDate();
		modifier.startDate.month = ProbabilityTemporalModifier.CustomDate.MonthEnum.November;
		modifier.startDate.day = 15;
		modifier.endDate = new ProbabilityTemporalModifier.CustomDate();
		modifier.endDate.month = ProbabilityTemporalModifier.CustomDate.MonthEnum.December;
		modifier.endDate.day = 10;
		Assert.Equal(contained, modifier.ContainsDate(month, day));
	}

	// GUIButton: a press on the back button that slides off before the release leaves the player in the salon.
	[Fact]
	public void BackButton_LeavesOnlyWhenReleasedOnIt()
	{
		using (HostRun run = HostRun.Salon())
		{
			// The press starts on the back button at (51, 714) and is released at (300, 600), off
			// the button.
			run.Run("touch 0 51 714", "frames 2", "move 0 300 600", "frames 2", "release 0", "frames 40");
			Assert.Equal(2, Application.loadedLevel);
			Assert.False(Game.changingScene);
		}
	}

	// Radio: only a tap changes the track; a press held longer than the tap time does not.
	[Fact]
	public void Radio_IgnoresALongPress()
	{
		using (HostRun run = HostRun.Salon())
		{
			// Held for 20 frames, longer than a tap, so the track stays at 0.
			run.Tap("Radio", 20);
			Assert.Equal(0, Game.musicManager.GetCurrentTrack());
		}
	}

	// A salon started with HAIRSALON_DATE, its weather chosen afresh (OnPause, as after the app was paused, clears the 30 s weather cache).
	static HostRun DatedSalon(string date)
	{
		// Read only while the run is built, so it is cleared in finally once construction is done,
		// whether or not it succeeded.
		Environment.SetEnvironmentVariable("HAIRSALON_DATE", date);
		try
		{
			HostRun run = new HostRun("salon");
			// OnPause(true) drops the cached weather. The two frames let the weather for the new
			// date be picked and shown.
			Game.timeOfDayManager.OnPause(true);
			run.Frames(2);
			return run;
		}
		finally
		{
			Environment.SetEnvironmentVariable("HAIRSALON_DATE", null);
		}
	}
}
