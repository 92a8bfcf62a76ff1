/*
 * Builds the salon level in code and reports its state as text. Build adds a Game object and fills
 * its managers through helpers that each return what they built. It then adds the cameras,
 * character spawn, backgrounds, radio and service objects, has SalonStations add the stations, and
 * lays out the GUI last, because the GUI needs the station list. Time-of-day and weather
 * descriptors are registered as resources under "TimeOfDays/" and referred to by name.
 * HS3LockFilters and GuiCamera are public and also used by the menu scene. State reads
 * Game.Instance and reaches private fields through Get.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The salon (level 2) built in code: SimplyTouch, the Game object with its managers, the cameras, the
/// character spawn, the radio, the time-of-day and weather prefabs, the salon GUI, the singletons and the
/// stations (SalonStations). Placeholder art only. State prints what the salon's jobs change.
/// </summary>
public static class SalonScene
{
	/// <summary>
	/// Same value as MenuScene's UILayer. GuiCamera culls to this layer.
	/// </summary>
	private const int UILayer = 5;

	// The character's depth: Tool.ClosestHairToTouch (Tool.cs:489) weighs a strand point's z by 0.1 against the touch's
	// z + 1, which meet where the character stands at z = -1/0.9.
	public const float CharacterZ = -10f / 9f;

	// The device model the low-end lists name (the setting HAIRSALON_DEVICE_MODEL picks the running one).
	public const string LowEndModel = "Low-End Phone";

	/// <summary>
	/// Set in Build and printed by State.
	/// </summary>
	private static GameObject _weatherEffect;

	public static void Build()
	{
		// SimplyTouch updates before the root; the lock filters before anything reads SharedGameState.Instance
		new GameObject("SimplyTouch").AddComponent<SimplyTouch>();
		HS3LockFilters();

		GameObject gameObject = new GameObject("Game");
		Game game = gameObject.AddComponent<Game>();
		DebugDate();
		// The curve setup is in Curves below. The dates come first, right after Game is added.
		game.curveManager = Curves(gameObject.AddComponent<AnimationCurveManager>());
		game.particleEffectsManager = gameObject.AddComponent<ParticleEffectsManager>();
		game.particleEffectsManager.particleFx = CharacterPrefab.ParticleEffects();
		game.clothManager = Cloth(gameObject);
		game.hairTypeManager = gameObject.AddComponent<HairTypeManager>();
		game.hairTypeManager.hairTypes = CharacterPrefab.HairTypes();
		// Hair types come from the same CharacterPrefab source the menu uses. This scene also gets
		// a cut-off prefab.
		game.hairTypeManager.hairCutOffPrefab = CharacterPrefab.HairCutOff();
		game.timeOfDayManager = TimeOfDays(gameObject);
		game.audioManager = Audio(gameObject);
		game.musicManager = Music(gameObject);
		game.accessoryManager = Accessories(gameObject);
		game.hairAttachedParticlesManager = gameObject.AddComponent<HairAttachedParticlesManager>();
		game.hairAttachedParticlesManager.meshFilter = Art.Child<MeshFilter>(gameObject.transform, "Hair Attached Particles", Vector3.zero);
		// The particles mesh gets a renderer with its own white material, so it is visible.
		game.hairAttachedParticlesManager.meshFilter.gameObject.AddComponent<MeshRenderer>().sharedMaterial = Art.Material("Hair Attached Particles", Color.white);
		game.guiManager = gameObject.AddComponent<SalonGUIManager>();

		game.cameraManager = new CameraManager();
		game.cameraManager.mainCamera = MainCamera();
		game.cameraManager.guiCamera = GuiCamera();

		game.characterManager = new CharacterManager();
		game.characterManager.defaultCharacterToLoad = CharacterPrefab.Build("Anton");
		// Spawns at CharacterZ, which puts the strands where the touch depth test expects them.
		game.characterManager.characterSpawnTransform = Art.Child<Chair>(null, "CharacterSpawn", new Vector3(0f, 0f, CharacterZ)).transform;

		game.toolManager = new ToolManager();
		game.stationManager = new StationManager();
		game.stationManager.stationDragging = new StationDragging();
		// A drag ends up outside the dragging area when it crosses screen y 200, in pixels.
		game.stationManager.stationDragging.minScreenYForOutOfDraggingArea = 200f;

		game.colorManager = new ColorManager();
		game.colorManager.colorPaints = new ColorManager.ColorPaint[] {
			Paint("Red", new Color(0.8f, 0.1f, 0.1f), new Color(1f, 0.5f, 0.3f)),
			Paint("Blue", new Color(0.1f, 0.2f, 0.8f), new Color(0.4f, 0.8f, 1f)),
			Paint("Green", new Color(0.1f, 0.6f, 0.2f), new Color(0.7f, 1f, 0.4f)),
		};

		game.backgroundManager = new BackgroundManager();
		game.backgroundManager.tintMaterial = Art.Material("Background Tint", Color.white);
		game.backgroundManager.skyTintMaterial = Art.Material("Sky Tint", Color.white);
		// The sky is at z 8, behind the background at z 4. Both are 30 units wide, and the main
		// camera is at z -5.
		GameObject sky = Art.Child(null, "Sky", new Vector3(0f, 3f, 8f));
		sky.transform.localScale = new Vector3(30f, 15f, 1f);
		game.backgroundManager.skyMeshFilter = sky.AddComponent<MeshFilter>();
		// The sky and the background share the manager's tint materials rather than getting their
		// own.
		sky.AddComponent<MeshRenderer>().sharedMaterial = game.backgroundManager.skyTintMaterial;
		GameObject background = Art.Child(null, "Background", new Vector3(0f, 1.5f, 4f));
		background.transform.localScale = new Vector3(30f, 8f, 1f);
		Art.Renderer(background, Color.white).sharedMaterial = game.backgroundManager.tintMaterial;
		// Weather particles over the sky, kept on tablets only: low-end devices go without them
		_weatherEffect = Art.Child<ParticleSystem>(sky.transform, "Weather Effect", Vector3.zero).gameObject;
		_weatherEffect.AddComponent<DeviceLock>().LockFilter = Devices("Tablet");

		game.lightManager = new LightManager();
		game.lightManager.lightTrans = Art.Child(null, "Light", new Vector3(0f, 4f, -3f)).transform;
		game.salonEnterManager = new SalonEnterManager();
		game.deviceLockFilterManager = new DeviceLockFilterManager();
		// A filter with no device models set.
		game.deviceLockFilterManager.hairSway = new DeviceLockFilter();

		Radio();
		new GameObject("SimplyAudio").AddComponent<SimplyAudio>();
		new GameObject("MelreDor Controller").AddComponent<MelreDor.Controller>();
		new GameObject("MixpanelEventTracking").AddComponent<MixpanelEventTracking>();
		new GameObject("GlobalAppContent").AddComponent<GlobalAppContent>().contentType = AppContentSelectorEnum.Default;

		// Must come before Gui, which copies game.stationManager.stations to lay out one dot per
		// station.
		SalonStations.Build(game);
		Gui(game);

		// Debug panel: shown when the main menu's debug button turned it on
		new GameObject("ParameterTweaker").AddComponent<ParameterTweaker>();
		new GameObject("HairTweaking").AddComponent<HairTweaking>();
	}

	// ---- Game object parts ----

	private static AnimationCurveManager Curves(AnimationCurveManager curves)
	{
		// Both keys have flat tangents, so the pan eases in and out from 0 to 1 over 2 s.
		curves.enterSalonCameraPan = new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(2f, 1f, 0f, 0f));
		// light curves take the camera's offset in stations (-1..1) and give -1..1
		curves.lightOffset = AnimationCurve.Linear(-1f, -1f, 1f, 1f);
		curves.hairHighlightOffset = AnimationCurve.Linear(-1f, -1f, 1f, 1f);
		// strongest at the spray's centre, none at its edge
		curves.sprayColorAffectanceCurve = Art.Linear(2f, 0f);
		// as the menu's fallback (hairTypeFactor * 2)
		curves.hairWidthChangeCurve = Art.Linear(0f, 2f);
		curves.touchLerpCurve = Art.Linear(10f, 30f, 0.5f);
		curves.clothOnCharacterScaleCurve = Art.Linear(0f, 0.2f, 0.5f);
		// One comb curve, named Default.
		curves.combHairCurves = new AnimationCurveManager.CombHairCurve[] { new AnimationCurveManager.CombHairCurve() };
		curves.combHairCurves[0].name = "Default";
		curves.combHairCurves[0].curve = Art.Linear();
		return Art.LinearCurves(curves);
	}

	private static ClothManager Cloth(GameObject gameObject)
	{
		ClothManager clothManager = gameObject.AddComponent<ClothManager>();
		clothManager.wooblyClothMaterial = Art.Material("Woobly Cloth", Color.white);

		DraggableCloth cloth = new GameObject("DraggableCloth").AddComponent<DraggableCloth>();
		// One mesh per ClothType value, in enum order. Every mesh starts inactive, so none shows
		// until one is turned on.
		ClothType[] types = (ClothType[])Enum.GetValues(typeof(ClothType));
		cloth.clothTypeToMeshData = new ClothTypeToMeshData[types.Length];
		for (int i = 0; i < types.Length; i++)
		{
			GameObject mesh = Art.Child(cloth.transform, "Cloth " + types[i], Vector3.zero);
			cloth.clothTypeToMeshData[i] = new ClothTypeToMeshData();
			cloth.clothTypeToMeshData[i].clothType = types[i];
			cloth.clothTypeToMeshData[i].meshRenderer = new MeshRenderer[] { Art.Renderer(mesh, Color.white) };
			mesh.SetActive(false);
		}
		GameObject jiggleBone = Art.Child(cloth.transform, "JiggleBone", Vector3.zero);
		jiggleBone.AddComponent<JiggleBone>();
		jiggleBone.SetActive(false);
		cloth.jiggleBone = jiggleBone.transform;
		// The cloth built here is only a template, turned into the manager's prefab.
		clothManager.draggableClothPrefab = Art.Prefab(cloth);
		return clothManager;
	}

	private static TimeOfDayManager TimeOfDays(GameObject gameObject)
	{
		TimeOfDayManager manager = gameObject.AddComponent<TimeOfDayManager>();
		// Start hours are 6, 10, 17 and 21. Only Night is dark.
		manager.timeOfDays = new TimeOfDayContent[] {
			TimeOfDay("Morning", 6f, new Color(1f, 0.9f, 0.8f), false),
			TimeOfDay("Day", 10f, Color.white, false),
			TimeOfDay("Evening", 17f, new Color(1f, 0.7f, 0.5f), false),
			TimeOfDay("Night", 21f, new Color(0.3f, 0.3f, 0.5f), true),
		};
		// Base chances are 1, 0.5, 0.25 and 0. Rainy is the only dark weather.
		manager.weathers = new WeatherContent[] {
			Weather("Sunny", 1f, Color.white, false),
			Weather("Cloudy", 0.5f, new Color(0.8f, 0.8f, 0.85f), false),
			Weather("Rainy", 0.25f, new Color(0.6f, 0.6f, 0.7f), true),
			Weather("Snowy", 0f, new Color(0.9f, 0.95f, 1f), false),
		};
		// December snows: the others have no chance then, and snow none at other times
		for (int i = 0; i < manager.weathers.Length; i++)
		{
			// The December chance goes to whatever entry is last: i == 3 picks Snowy. Reordering
			// the array moves December snow to another weather.
			manager.weathers[i].probabilityModifiers = new ProbabilityTemporalModifier[] { December(i == manager.weathers.Length - 1 ? 1f : 0f) };
		}
		return manager;
	}

	private static ProbabilityTemporalModifier December(float probability)
	{
		ProbabilityTemporalModifier modifier = new ProbabilityTemporalModifier();
		modifier.probability = probability;
		modifier.startDate = new ProbabilityTemporalModifier.CustomDate();
		// Both ends are set in December, days 1 and 31.
		modifier.startDate.month = ProbabilityTemporalModifier.CustomDate.MonthEnum.December;
		modifier.startDate.day = 1;
		modifier.endDate = new ProbabilityTemporalModifier.CustomDate();
		modifier.endDate.month = ProbabilityTemporalModifier.CustomDate.MonthEnum.December;
		modifier.endDate.day = 31;
		return modifier;
	}

	// The optional GameStateLoader (its Awake must follow Game's), when the setting HAIRSALON_DATE (environment
	// variable) gives a debug date "month-day hour", e.g. "12-24 21"; without it the device clock decides.
	private static void DebugDate()
	{
		string date = Environment.GetEnvironmentVariable("HAIRSALON_DATE");
		if (string.IsNullOrEmpty(date))
		{
			return;
		}
		// Worked through: "12-24 21" splits on '-' and space into {"12", "24", "21"}. Empty pieces
		// from doubled separators are dropped. Fewer than three parts throw on indexing, and
		// non-numbers throw in int.Parse after the loader object already exists.
		string[] parts = date.Split(new char[] { '-', ' ' }, StringSplitOptions.RemoveEmptyEntries);
		GameStateLoader loader = new GameObject("GameStateLoader").AddComponent<GameStateLoader>();
		// The month is given 1-based, so its enum value is one less: "12" becomes 11.
		loader.month = (ProbabilityTemporalModifier.CustomDate.MonthEnum)(int.Parse(parts[0], CultureInfo.InvariantCulture) - 1);
		loader.day = int.Parse(parts[1], CultureInfo.InvariantCulture);
		loader.hour = int.Parse(parts[2], CultureInfo.InvariantCulture);
	}

	private static TimeOfDayContent TimeOfDay(string name, float startTime, Color tint, bool dark)
	{
		TimeOfDayDescriptor descriptor = new GameObject(name).AddComponent<TimeOfDayDescriptor>();
		descriptor.backgroundMesh = Art.Quad(name + " Sky");
		descriptor.tintColor = tint;
		descriptor.dark = dark;
		// The descriptor is registered as a resource. The content entry carries only the name,
		// which matches the last part of the resource key.
		EngineLoop.MakeAsset(descriptor.gameObject);
		EngineLoop.RegisterResource("TimeOfDays/" + name, descriptor);
		TimeOfDayContent content = new TimeOfDayContent();
		content.name = name;
		content.startTime = startTime;
		return content;
	}

	private static WeatherContent Weather(string name, float probability, Color tint, bool dark)
	{
		WeatherDescriptor descriptor = new GameObject(name).AddComponent<WeatherDescriptor>();
		descriptor.tintColor = tint;
		descriptor.dark = dark;
		EngineLoop.MakeAsset(descriptor.gameObject);
		// Weathers share the "TimeOfDays/" prefix with times of day, so a weather named like a
		// time of day would take the same key.
		EngineLoop.RegisterResource("TimeOfDays/" + name, descriptor);
		WeatherContent content = new WeatherContent();
		content.name = name;
		content.probability = probability;
		return content;
	}

	private static AudioManager Audio(GameObject gameObject)
	{
		AudioManager audioManager = gameObject.AddComponent<AudioManager>();
		// The hub already exists on the new AudioManager, so it is filled here rather than
		// created.
		AudioHub hub = audioManager.audioHub;
		hub.footstepSounds = Art.Effect("footstep", 0.2f);
		hub.jumpSound = Art.Effect("jump");
		hub.landingSound = Art.Effect("landing");
		hub.sitSound = Art.Effect("sit");
		hub.popHair = Art.Effect("pop_hair", 0.2f);
		hub.unPopHair = Art.Effect("unpop_hair", 0.2f);
		return audioManager;
	}

	private static MusicManager Music(GameObject gameObject)
	{
		MusicManager musicManager = gameObject.AddComponent<MusicManager>();
		musicManager.tracks = new MusicManager.Track[] { new MusicManager.Track(), new MusicManager.Track() };
		// Worked through: 64 s at 120 bpm is 128 beats, and 72 s at 100 bpm (track 1) is 120
		// beats.
		musicManager.tracks[0].clip = Art.Sound("salon_music_1", 64f);
		musicManager.tracks[0].bpm = 120f;
		musicManager.tracks[1].clip = Art.Sound("salon_music_2", 72f);
		musicManager.tracks[1].bpm = 100f;
		return musicManager;
	}

	private static AccessoryManager Accessories(GameObject gameObject)
	{
		AccessoryManager accessoryManager = gameObject.AddComponent<AccessoryManager>();
		accessoryManager.accessorySounds = new AccessoryManager.AccessorySound[] {
			AccessorySound(AccessoryType.Clothing, "cloth"),
			AccessorySound(AccessoryType.Prop, "prop"),
		};
		return accessoryManager;
	}

	private static AccessoryManager.AccessorySound AccessorySound(AccessoryType type, string name)
	{
		AccessoryManager.AccessorySound sound = new AccessoryManager.AccessorySound();
		sound.soundType = type;
		// The effect names are the given name plus "_in" and "_out", for example "cloth_in" and
		// "prop_out".
		sound.inSound = Art.Effect(name + "_in");
		sound.outSound = Art.Effect(name + "_out");
		return sound;
	}

	private static ColorManager.ColorPaint Paint(string name, Color root, Color tip)
	{
		ColorManager.ColorPaint paint = new ColorManager.ColorPaint();
		paint.name = name;
		paint.rootToTipGradient = Art.Gradient(root, tip);
		return paint;
	}

	// ---- scene objects ----

	private static Camera MainCamera()
	{
		Camera camera = Art.Child<Camera>(null, "Main Camera", new Vector3(0f, 1.5f, -5f));
		camera.gameObject.tag = "MainCamera";
		// A perspective view from (0, 1.5, -5), unlike the menu's narrow 10.7° lens.
		camera.fieldOfView = 60f;
		// Draws the Default layer and the ToolGUI layer, but not the UI layer that GuiCamera
		// shows.
		camera.cullingMask = (1 << 0) | (1 << LayerMask.NameToLayer("ToolGUI"));
		return camera;
	}

	public static Camera GuiCamera()
	{
		Camera camera = Art.Child<Camera>(null, "GUI Camera", new Vector3(0f, 100f, -10f));
		camera.orthographic = true;
		// Half-height 5 around y 100 gives a view from y 95 to 105. At 4:3 it is ±6.667 wide.
		camera.orthographicSize = 5f;
		camera.cullingMask = 1 << UILayer;
		camera.depth = 1f;
		// Clearing only depth keeps the main camera's picture under the GUI, which is drawn later
		// because of its higher depth.
		camera.clearFlags = CameraClearFlags.Depth;
		return camera;
	}

	// Right of the character, above the stations strip, in the main camera's view.
	private static void Radio()
	{
		// Unlike the menu's radio, this one has no parent and keeps scale 1.
		GameObject go = Art.Child(null, "Radio", new Vector3(2.3f, 0.9f, 0.3f));
		// turned so its local z rail (the track indicator's slide) runs along world x
		go.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
		Art.Renderer(go, Color.gray);
		BoxCollider touchCollider = go.AddComponent<BoxCollider>();
		touchCollider.size = new Vector3(0.3f, 0.4f, 0.6f);
		Animation animation = Art.Animation(go, Art.Clip("upBeat", 0.5f), Art.Clip("downBeat", 0.5f), Art.Clip("switch", 0.4f));

		GameObject indicator = Art.Child(go.transform, "Track Indicator", new Vector3(0f, 0.15f, 0f));
		indicator.transform.localScale = new Vector3(0.05f, 0.05f, 0.05f);
		Renderer indicatorRenderer = Art.Renderer(indicator, Color.red);
		// The indicator and the rail are both at local y 0.15. The rail spans local z -0.5 to 0.
		BoxCollider rail = Art.Child<BoxCollider>(go.transform, "Track Rail", new Vector3(0f, 0.15f, -0.25f));
		rail.size = new Vector3(0.02f, 0.02f, 0.5f);

		Radio radio = go.AddComponent<Radio>();
		radio.radioOnSound = Art.Effect("radio_on");
		radio.radioOffSound = Art.Effect("radio_off");
		radio.radioTuningSound = Art.Effect("radio_tuning");
		radio.trackIndicatorCurve = Art.Linear(0f, 1f, 0.5f);
		Set(radio, "_touchCollider", touchCollider);
		Set(radio, "_animation", animation);
		Set(radio, "_trackIndicatorRenderer", indicatorRenderer);
		Set(radio, "_trackRailCollider", rail);
	}

	// The device-lock filters (the low-end model, the Adreno 2xx and Tegra 3 GPUs; the settings HAIRSALON_DEVICE_MODEL
	// and HAIRSALON_GPU name the running device) and the materials they choose between.
	public static void HS3LockFilters()
	{
		HS3LockFilterManager filters = new GameObject("HS3LockFilterManager").AddComponent<HS3LockFilterManager>();
		// Each filter is a separate object from Devices, even though the three name the same
		// model.
		filters.lowEndHairFilter = Devices(LowEndModel);
		filters.antialiasingFilter = Devices(LowEndModel);
		filters.loadLevelSynchronouslyFilter = Devices(LowEndModel);
		filters.adrenoFilter = new DeviceLockFilterAndroidGraphicsDevice();
		filters.adrenoFilter.graphicsDevices = new string[] { "Adreno (TM) 2" };
		filters.tegraFilter = new DeviceLockFilterAndroidGraphicsDevice();
		filters.tegraFilter.graphicsDevices = new string[] { "Tegra 3" };
		filters.hairMaterial = Art.Material("Hair", Color.white);
		filters.hairMaterialLowEnd = Art.Material("Hair Low End", Color.white);
		filters.sprayCanMaterial = Art.Material("Spray Can", Color.white);
		filters.sprayCanMaterialAdreno = Art.Material("Spray Can Adreno", Color.white);
		// 4× antialiasing normally, none on low-end devices.
		filters.antialiasing = 4;
		filters.antialiasingLowEnd = 0;
	}

	private static DeviceLockFilter Devices(string model)
	{
		// Each call returns a new filter that lists a single model.
		DeviceLockFilter filter = new DeviceLockFilter();
		filter.deviceModels = new string[] { model };
		return filter;
	}

	// The overlay, one dot per station (ordered as StationManager sorts them: descending x) and the back
	// button, on the UI layer in the GUI camera's view.
	private static void Gui(Game game)
	{
		SalonGUIManager gui = game.guiManager;
		// At y 100 the root is at the centre of the GUI camera's view.
		Transform root = Art.Child(null, "Salon GUI", new Vector3(0f, 100f, 0f)).transform;
		root.gameObject.layer = UILayer;

		gui.overlay = Art.Child<FullscreenOverlay>(root, "Overlay", Vector3.zero);
		gui.overlay.gameObject.layer = UILayer;
		gui.overlay.Color = Color.black;
		gui.overlay.fadeOutSpeed = 1f;

		// The list is cloned, so sorting does not reorder the station manager's own array.
		Station[] stations = (Station[])game.stationManager.stations.Clone();
		Array.Sort(stations, (a, b) => b.transform.position.x.CompareTo(a.transform.position.x));
		SalonDots dots = Art.Child<SalonDots>(root, "Dots", new Vector3(0f, 4.4f, 0f));
		dots.gameObject.layer = UILayer;
		gui.dots = dots;
		dots.dots = new Transform[stations.Length];
		// Worked through for 4 stations: left = 0.75, and the dots go at 0.75, 0.25, -0.25, -0.75,
		// centred on 0 and 0.5 apart. The first and largest-x station is on the right.
		float left = (stations.Length - 1) * 0.25f;
		for (int i = 0; i < stations.Length; i++)
		{
			dots.dots[i] = GuiQuad(dots.transform, "Dot " + stations[i].type, new Vector3(left - 0.5f * i, 0f, 0f), 0.2f, Color.gray);
		}
		// The moving dot starts over the first dot, 0.1 nearer the camera so it covers it.
		dots.movingDot = GuiQuad(dots.transform, "Moving Dot", new Vector3(left, 0f, -0.1f), 0.25f, Color.white);

		// In world terms (-6, 104.3), near the GUI view's top-left corner.
		Transform back = GuiQuad(root, "Back Button", new Vector3(-6f, 4.3f, 0f), 0.8f, Color.white);
		back.gameObject.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.2f);
		// The three clips are named for the button's press, release and release outside.
		Art.Animation(back.gameObject, Art.Clip("ButtonPressAnimation", 0.2f), Art.Clip("ButtonReleaseAnimation", 0.2f), Art.Clip("ButtonReleaseOutsideAnimation", 0.2f));
		gui.backButton = back.gameObject.AddComponent<GUIButton>();
		// Flagged to hide when the GUI starts.
		gui.backButton.hideOnStart = true;
	}

	private static Transform GuiQuad(Transform parent, string name, Vector3 localPosition, float size, Color color)
	{
		GameObject go = Art.Child(parent, name, localPosition);
		go.layer = UILayer;
		go.transform.localScale = new Vector3(size, size, 1f);
		Art.Renderer(go, color);
		return go.transform;
	}

	private static void Set(object target, string field, object value)
	{
		// Binding is on the runtime type only: public and non-public instance fields, but not
		// private fields of base classes. A wrong name makes the call throw
		// NullReferenceException.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	private static object Get(object target, string field)
	{
		// Same lookup as Set. The boxed value is cast by the caller.
		return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
	}

	// ---- state ----

	public static void State(TextWriter w)
	{
		Game game = Game.Instance;
		// Without a Game instance only "no game" is written.
		if (game == null)
		{
			w.WriteLine("no game");
			return;
		}
		Station station = game.stationManager.station;
		w.WriteLine("station " + (station != null ? station.type + " started " + station.stationStarted : "none"));
		w.WriteLine("tool " + (game.toolManager.selectedTool != null ? game.toolManager.selectedToolType.ToString() : "none")
			+ " icon " + (station != null && station.selectedToolGUI != null ? station.selectedToolGUI.name : "none")
			+ " touch " + game.toolManager.HasTouch());
		w.WriteLine(Format("camera {0:0.00} {1:0.00} {2:0.00}", game.cameraManager.mainCamera.transform.position));
		if (game.salonEnterManager != null)
		{
			// Both are private fields of SalonEnterManager. The printed t is the time elapsed
			// since the intro animation started.
			bool animating = (bool)Get(game.salonEnterManager, "_animatingEnter");
			float start = (float)Get(game.salonEnterManager, "_introAnimationTime");
			w.WriteLine(Format("salon enter {0} t {1:0.00}", animating ? "playing" : "done", Time.time - start));
		}

		MusicManager music = game.musicManager;
		// The clip name is printed only when the current track is not the silent one.
		w.WriteLine("music track " + music.GetCurrentTrack() + "/" + music.GetTrackCount()
			+ (music.IsSilentTrack() ? " silent" : " " + music.tracks[music.GetCurrentTrack()].clip.name)
			+ " playing " + music.IsMusicPlaying());
		if (SimplyAudio.Instance != null)
		{
			// Lists only sources that are playing and have a clip.
			foreach (SASource source in SimplyAudio.Instance.GetComponentsInChildren<SASource>())
			{
				if (source.Source != null && source.Source.isPlaying && source.Source.clip != null)
				{
					w.WriteLine("sound " + source.Source.clip.name + (source.PlayingLoop ? " loop" : " effect"));
				}
			}
		}

		// Each lookup returns a single descriptor, so one name each is printed.
		TimeOfDayDescriptor timeOfDay = UnityEngine.Object.FindObjectOfType<TimeOfDayDescriptor>();
		WeatherDescriptor weather = UnityEngine.Object.FindObjectOfType<WeatherDescriptor>();
		w.WriteLine("time of day " + (timeOfDay != null ? timeOfDay.name : "none") + " weather " + (weather != null ? weather.name : "none")
			+ " dark " + TimeOfDayManager.darkDayTime);
		// Reports whether the device lock left the weather effect active.
		w.WriteLine("device lock " + _weatherEffect.name + " active " + _weatherEffect.activeSelf);

		SalonGUIManager gui = game.guiManager;
		w.WriteLine(Format("back button {0} overlay {1:0.00} changing scene {2}",
			gui.backButton.visible && gui.backButton.gameObject.activeSelf ? "shown" : "hidden", Get(gui.overlay, "_fade"), game.changingScene));

		Character character = game.characterManager.characterInstance;
		if (character != null)
		{
			// Character details come only once a character is spawned.
			CharacterPrefab.State(character, w);
		}
		SalonStations.State(w);
	}

	private static string Format(string format, params object[] args)
	{
		return string.Format(CultureInfo.InvariantCulture, format, args);
	}

	private static string Format(string format, Vector3 v)
	{
		// With a single Vector3 argument, this overload wins over the params version and prints x,
		// y and z as three values.
		return string.Format(CultureInfo.InvariantCulture, format, v.x, v.y, v.z);
	}
}
