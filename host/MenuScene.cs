/*
 * Builds the main menu scene in code and then reports its state as text. Build creates objects in
 * a fixed order: input and lock filters first, then the cameras and GUI, the table of cards, the
 * logo and radio, and the MainMenuManager root that holds references to all of them. After the
 * root come the debug objects, the log viewer and the resources the parental lock loads. Static
 * fields keep the logo, radio, FPS counter and log viewer so that State can report them later.
 * State finds the menu through MainMenuManager.Instance and reads non-public fields by reflection,
 * writing one line per part.
 */
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// Level 1, the main menu: SimplyTouch first, the lock filters, then the MainMenuManager root with its
/// character loader (four polaroid cards on a table at z 0, a pool of thrown cards), music, camera poses,
/// GUI (overlay, stencil wipe, play/back/random buttons seen by the GUI camera, the corner ones pinned to the view's
/// corners), the logo and the debug objects; the cards and the radio move outward on a wider screen.
/// Main camera: fov 10.7 (a 2.5 wide view at 10 units, as the aspect manager expects), at the start-screen pose
/// (0, 2, -10) looking at the logo, or the character-select pose (0, 0, -10) looking at the cards.
/// </summary>
public static class MenuScene
{
	/// <summary>
	/// The length sets the number of table cards and of loaded variations. Card i and variation i
	/// both come from name i, so adding a name adds a card and a variation together.
	/// </summary>
	private static readonly string[] CharacterNames = { "Anton", "Bella", "Carlos", "Dana" };
	/// <summary>
	/// Same value as SalonScene's UILayer. The GUI camera from SalonScene.GuiCamera culls to 1
	/// &lt;&lt; 5, so only objects on this layer show through it.
	/// </summary>
	private const int UILayer = 5;

	/// <summary>
	/// Build sets these four and State reads them. They stay null until Build runs, and State
	/// checks the logo, radio, FPS counter and log viewer for null before using them.
	/// </summary>
	private static FPSCounter _fpsCounter;
	private static LogViewer _logViewer;
	private static Logo _logo;
	private static Radio _radio;

	public static void Build()
	{
		new GameObject("SimplyTouch").AddComponent<SimplyTouch>();

		// Shared with the salon scene: it builds the HS3LockFilterManager with its device filters
		// and materials.
		SalonScene.HS3LockFilters();

		new GameObject("MelreDor Controller").AddComponent<MelreDor.Controller>();
		new GameObject("SimplyAudio").AddComponent<SimplyAudio>();
		new GameObject("MixpanelEventTracking").AddComponent<MixpanelEventTracking>();

		// Cameras
		Camera mainCamera = Art.Child<Camera>(null, "Main Camera", new Vector3(0f, 2f, -10f));
		// The tag lets lookups of the main camera find this one.
		mainCamera.gameObject.tag = "MainCamera";
		// Worked through: the view height at 10 units is 2 × 10 × tan(5.35°) ≈ 1.87, and 1.87 ×
		// 4/3 ≈ 2.5 across on a 4:3 screen.
		mainCamera.fieldOfView = 10.7f;
		// Mask 1 is layer 0 alone. UI-layer objects are left out here and drawn only by the GUI
		// camera.
		mainCamera.cullingMask = 1;
		CameraMainMenuMovement cameraMovement = mainCamera.gameObject.AddComponent<CameraMainMenuMovement>();
		// This pose sits at the camera's starting position, so the first frame already shows the
		// start screen.
		cameraMovement.startScreenPose = Art.Child(null, "StartScreenPose", new Vector3(0f, 2f, -10f)).transform;
		// Two units lower than the start pose, level with the table at y 0.
		cameraMovement.characterSelectPose = Art.Child(null, "CharacterSelectPose", new Vector3(0f, 0f, -10f)).transform;

		// This is the orthographic GUI camera at y 100 with half-height 5, so the GUI objects
		// below sit between y 95 and 105.
		Camera guiCamera = SalonScene.GuiCamera();

		// GUI
		MainMenuGUIManager gui = new GameObject("MainMenuGUI").AddComponent<MainMenuGUIManager>();
		gui.guiCamera = guiCamera;
		gui.overlay = Art.Child<FullscreenOverlay>(gui.transform, "Overlay", Vector3.zero);
		gui.overlay.fadeOutSpeed = 1f;
		// Centre of the GUI camera's view, and on the UI layer so that only that camera draws it.
		GameObject stencil = Art.Child(gui.transform, "StencilOverlay", new Vector3(0f, 100f, 0f));
		stencil.layer = UILayer;
		gui.stencilOverlay = stencil.AddComponent<StencilOverlay>();
		gui.stencilOverlay.transitionAnimation = Art.Animation(stencil, Art.Clip("Transition", 1.2f));
		// Button positions lie inside the GUI view, which spans y 95 to 105, and every button
		// starts inactive.
		gui.playButton = Button(gui.transform, "PlayButton", new Vector3(0f, 97f, 0f), new Vector3(3f, 1.2f, 0.1f));
		gui.backButton = Button(gui.transform, "BackButton", new Vector3(-5.5f, 104f, 0f), new Vector3(1.2f, 1.2f, 0.1f));
		gui.randomButton = Button(gui.transform, "RandomButton", new Vector3(5.5f, 96f, 0f), new Vector3(1.2f, 1.2f, 0.1f));
		// the corner buttons keep their distance to their corners (the view at 1024x768: x -6.667..6.667, y 95..105)
		Anchor(gui.backButton, guiCamera, 0, 2, new Vector2(1.1667f, -1f));
		// From the right-bottom corner (6.667, 95), adding (-1.1667, 1) gives (5.5, 96).
		Anchor(gui.randomButton, guiCamera, 2, 0, new Vector2(-1.1667f, 1f));

		// Table with the four cards; the thrown cards fly in from below the view
		Transform table = new GameObject("Table").transform;
		PolaroidPicture[] cards = new PolaroidPicture[CharacterNames.Length];
		for (int i = 0; i < cards.Length; i++)
		{
			// Worked through: x = -0.9, -0.3, 0.3, 0.9, centred on 0. The 0.5-wide cards leave 0.1
			// gaps between them.
			cards[i] = Card(table, i, new Vector3(-0.9f + 0.6f * i, 0f, 0f));
		}
		// At y -1.3 the origin is below the character-select view, which reaches about ±0.94
		// around y 0. It is also 0.5 nearer the camera than the cards.
		Transform polaroidOrigin = Art.Child(table, "PolaroidOrigin", new Vector3(0f, -1.3f, -0.5f)).transform;

		// Logo above the table, seen from the start-screen pose
		_logo = Art.Child<Logo>(null, "Logo", new Vector3(0f, 2.1f, 0f));
		Renderer logoRenderer = Art.Renderer(_logo.gameObject, Color.white);
		_logo.transform.localScale = new Vector3(1.6f, 0.8f, 1f);
		// The shared material of the renderer built just above, so the logo object and this field
		// use one material.
		_logo.activationMaterial = logoRenderer.sharedMaterial;
		// Half-transparent black at z 0.5, which puts it behind the logo as seen from the camera
		// at z -10.
		_logo.depthOverlayRenderer = Art.Renderer(Art.Child(null, "LogoDepthOverlay", new Vector3(0f, 2f, 0.5f)), new Color(0f, 0f, 0f, 0.5f));
		_logo.animator = _logo.gameObject.AddComponent<Animator>();
		AnimationClip lightLogo = Art.Clip("LightLogo", 2f);
		lightLogo.SetCurve("", typeof(Logo), "activation", Art.Linear(0f, 1f, 2f));
		// At 1 s the logo is halfway to full activation, so the GUI's cue comes midway through the
		// 2 s fade-in.
		lightLogo.AddEvent(new AnimationEvent { time = 1f, functionName = "AppearGUI" });
		AnimationClip lightIdle = Art.Clip("LightIdle", 2f, WrapMode.Loop);
		// A flat curve at 1, looped, so the logo stays fully lit after LightLogo.
		lightIdle.SetCurve("", typeof(Logo), "activation", Art.Linear(1f, 1f, 2f));
		_logo.animator.AddState("LightLogo", lightLogo);
		_logo.animator.AddState("LightIdle", lightIdle);

		// The radio is parented to the table, so it turns with the table as the menu's rotation
		// group.
		Radio(table);

		// The root
		GameObject menuGO = new GameObject("MainMenuManager");
		MainMenuManager menu = menuGO.AddComponent<MainMenuManager>();
		menu.curveManager = Art.LinearCurves(menuGO.AddComponent<AnimationCurveManager>());
		menu.hairTypeManager = menuGO.AddComponent<HairTypeManager>();
		menu.hairTypeManager.hairTypes = CharacterPrefab.HairTypes();
		menu.accessoryManager = menuGO.AddComponent<AccessoryManager>();
		menu.hairTexture = Art.Texture("hair", 4, 4);
		// The cards, their Min/Max targets, the polaroid origin and the radio are all children of
		// this transform.
		menu.rotationGroup = table;
		menu.guiManager = gui;
		menu.cameraMovement = cameraMovement;
		menu.cameraManager = new CameraManager { mainCamera = mainCamera, guiCamera = guiCamera };
		menu.aspectManager = new ScreenAspectManager();

		menu.audioManager = new MainMenuAudioManager();
		menu.audioManager.songSource = Art.Child<AudioSource>(menuGO.transform, "Song", Vector3.zero);
		// Worked through: 60 s at the 120 bpm below is 120 beats.
		menu.audioManager.songSource.clip = Art.Sound("menu_song", 60f);
		menu.audioManager.bpm = 120f;
		// These snapshots are told apart only by name. State prints the name of the current one.
		menu.audioManager.startScreenSnapshot = new AudioMixerSnapshot { name = "StartScreen" };
		menu.audioManager.characterSelectSnapshot = new AudioMixerSnapshot { name = "CharacterSelect" };

		MainMenuCharacterLoader loader = new MainMenuCharacterLoader();
		loader.polaroidsThrownInSound = Art.Effect("polaroids_thrown_in");
		loader.polaroidInSound = Art.Effect("polaroid_in");
		loader.polaroidOutSound = Art.Effect("polaroid_out");
		loader.polaroidPressSound = Art.Effect("polaroid_press");
		loader.polaroidPrefab = ThrownPolaroidPrefab().gameObject;
		loader.polaroidOrigin = polaroidOrigin;
		// The same array as the table cards, in table order. State maps a card to its character
		// through the loader's shuffled position indexes.
		loader.polaroidTableTargets = cards;
		loader.cardsRampFadeCurve = Art.Linear();
		loader.cardsThrowInMoveCurve = Art.Linear();
		loader.cardsThrowInRotationCurve = Art.Linear();
		// Scale rises from 1 to 1.1 over 0.15 s while a card is pressed.
		loader.pressCharacterAnimationCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.15f, 1.1f));
		// Scale overshoots to 1.2 at 0.5 s, then settles at 1.15 at 1 s.
		loader.selectedCharacterAnimationCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.5f, 1.2f), new Keyframe(1f, 1.15f));
		loader.characterVariationsToLoad = new CharacterVariationObject[CharacterNames.Length];
		for (int i = 0; i < CharacterNames.Length; i++)
		{
			// Each entry pairs a built character with its variations, at the same index as its
			// name and card.
			loader.characterVariationsToLoad[i] = CharacterPrefab.Variations(CharacterPrefab.Build(CharacterNames[i]), CharacterNames[i]);
		}
		menu.characterLoader = loader;

		// Debug objects and the radio's aspect anchor (after the root: they are masters)
		BoxCollider debugBox = Art.Box(null, "DebugMenuEnableButton", new Vector3(6.2f, 104.4f, 0f), new Vector3(0.6f, 0.6f, 0.1f), UILayer);
		debugBox.gameObject.AddComponent<DebugMenuEnableButton>();
		// From the right-top corner (6.667, 105), adding (-0.4667, -0.6) gives the box's (6.2,
		// 104.4).
		Anchor(debugBox, guiCamera, 2, 2, new Vector2(-0.4667f, -0.6f));
		// Needs _radio, which Radio(table) set earlier in Build.
		RadioAspectAnchor(table);
		_fpsCounter = new GameObject("FPSCounter").AddComponent<FPSCounter>();
		// State prints this text between quotes.
		_fpsCounter.uiText = _fpsCounter.gameObject.AddComponent<Text>();
		new GameObject("VertGraphUpdater").AddComponent<VertGraphUpdater>();
		new GameObject("ParameterTweaker").AddComponent<ParameterTweaker>();
		new GameObject("CharacterDebugLoader").AddComponent<CharacterDebugLoader>();
		BuildLogViewer();
		ParentalLockResources();
	}

	// The on-screen log viewer: a Content list (ContentSizeFitter) in a closed panel, one LogEntry per message.
	private static void BuildLogViewer()
	{
		LogViewer viewer = new GameObject("LogViewer").AddComponent<LogViewer>();
		_logViewer = viewer;
		viewer.contentGroup = Art.Child(viewer.transform, "ContentGroup", Vector3.zero);
		// The group starts inactive, so the viewer opens closed.
		viewer.contentGroup.SetActive(false);
		GameObject content = Art.Child(viewer.contentGroup.transform, "Content", Vector3.zero);
		viewer.Content = content.AddComponent<RectTransform>();
		content.AddComponent<ContentSizeFitter>();
		viewer.StackTraceText = Art.Child<Text>(viewer.contentGroup.transform, "StackTrace", Vector3.zero);
		// State reports this toggle's isOn as "open".
		viewer.toggleOpen = Art.Child<Toggle>(viewer.transform, "ToggleOpen", Vector3.zero);
		viewer.Log = new Sprite { name = "log" };
		viewer.Warning = new Sprite { name = "warning" };
		viewer.Error = new Sprite { name = "error" };

		// A template entry assembled here and turned into the viewer's LogEntryPrefab below. Its
		// background Image and its Icon and Text children are the parts an entry fills in.
		LogEntry entry = new GameObject("LogEntry").AddComponent<LogEntry>();
		entry.gameObject.AddComponent<RectTransform>();
		entry.gameObject.AddComponent<Outline>();
		entry.errorColor = Color.red;
		entry.background = entry.gameObject.AddComponent<Image>();
		entry.image = Art.Child<Image>(entry.transform, "Icon", Vector3.zero);
		entry.text = Art.Child<Text>(entry.transform, "Text", Vector3.zero);
		viewer.LogEntryPrefab = Art.Prefab(entry).gameObject;
	}

	// What ParentalLock.Show loads from Resources: the gestures initializer, the gate prefab, its textures and font.
	private static void ParentalLockResources()
	{
		EngineLoop.RegisterResource("AndroidGestures/AK Finger Gestures Initializer",
			Art.Prefab(new GameObject("AK Finger Gestures Initializer").AddComponent<AKFingerGestures.AKFingerGesturesInitializer>()).gameObject);
		EngineLoop.RegisterResource("ParentalLock", Art.Prefab(new GameObject("ParentalLock").AddComponent<ParentalLock>()).gameObject);
		// Three sizes of one texture, each double the last: 256×160, 512×320, 1024×640, under the
		// plain, -hd and -hd2 names.
		EngineLoop.RegisterResource("parental_lock", Art.Texture("parental_lock", 256, 160));
		EngineLoop.RegisterResource("parental_lock-hd", Art.Texture("parental_lock-hd", 512, 320));
		EngineLoop.RegisterResource("parental_lock-hd2", Art.Texture("parental_lock-hd2", 1024, 640));
		EngineLoop.RegisterResource("Fonts/ParentalLock", new Font { name = "ParentalLock" });
	}

	// The radio above the cards, bouncing to the menu song's beat (its track rail runs along world x).
	private static void Radio(Transform table)
	{
		// At y 0.72 the radio sits above the cards, whose tops are at y 0.3.
		GameObject go = Art.Child(table, "Radio", new Vector3(0f, 0.72f, 0.1f));
		// The 90° turn about y makes the local z rail run along world x, as the method's comment
		// says.
		go.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
		go.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
		Art.Renderer(go, Color.gray);
		BoxCollider touchCollider = go.AddComponent<BoxCollider>();
		// The touch collider is left at its default centre.
		touchCollider.size = new Vector3(0.3f, 0.4f, 0.6f);
		GameObject indicator = Art.Child(go.transform, "Track Indicator", new Vector3(0f, 0.15f, 0f));
		indicator.transform.localScale = new Vector3(0.05f, 0.05f, 0.05f);
		BoxCollider rail = Art.Child<BoxCollider>(go.transform, "Track Rail", new Vector3(0f, 0.15f, -0.25f));
		// 0.5 long on local z and centred at -0.25, so the rail spans local z -0.5 to 0.
		rail.size = new Vector3(0.02f, 0.02f, 0.5f);

		// Stored for RadioAspectAnchor and State.
		_radio = Art.LinearCurves(go.AddComponent<Radio>());
		_radio.radioOnSound = Art.Effect("radio_on");
		_radio.radioOffSound = Art.Effect("radio_off");
		_radio.radioTuningSound = Art.Effect("radio_tuning");
		_radio.trackIndicatorCurve = Art.Linear(0f, 1f, 0.5f);
		// These Radio fields are non-public, so they are filled by reflection through Set.
		Set(_radio, "_touchCollider", touchCollider);
		Set(_radio, "_animation", Art.Animation(go, Art.Clip("upBeat", 0.5f), Art.Clip("downBeat", 0.5f), Art.Clip("switch", 0.4f)));
		Set(_radio, "_trackIndicatorRenderer", Art.Renderer(indicator, Color.red));
		Set(_radio, "_trackRailCollider", rail);
	}

	// On the widest screen the radio stands a little to the right and larger (a 4:3 screen keeps its pose).
	private static void RadioAspectAnchor(Transform table)
	{
		// The radio's current transform acts as the 4:3 pose, and the transform made here is the
		// widest-screen pose.
		ScreenAspectTransformAnchor anchor = _radio.gameObject.AddComponent<ScreenAspectTransformAnchor>();
		anchor.maxAspectTransform = Art.Child(table, "RadioMaxAspect", new Vector3(0.3f, 0.75f, 0.1f)).transform;
		// The rotation is copied, so only position (x 0 to 0.3, y 0.72 to 0.75) and scale (0.3 to
		// 0.36, 20% larger) change with the aspect.
		anchor.maxAspectTransform.localRotation = _radio.transform.localRotation;
		anchor.maxAspectTransform.localScale = new Vector3(0.36f, 0.36f, 0.36f);
	}

	// Pins a GUI object to a corner of the GUI camera's view (x, y: 0 left or bottom, 2 right or top), offset in world units.
	private static void Anchor(Component target, Camera guiCamera, int x, int y, Vector2 offset)
	{
		ViewportAnchor anchor = target.gameObject.AddComponent<ViewportAnchor>();
		anchor.ViewportCamera = guiCamera;
		anchor.XAnchor = x;
		anchor.YAnchor = y;
		// The offset is in world units from the chosen corner; the callers' comments give the
		// worked sums.
		anchor.Anchor = offset;
	}

	/// <summary>
	/// Looks up the field on the runtime type only, with non-public instance binding. Private
	/// fields declared in a base class are not found, and a missing name makes the SetValue call
	/// throw NullReferenceException.
	/// </summary>
	private static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
	}

	// A GUI button on the UI layer, built inactive: its GUI manager's Show activates it (it is set up then).
	private static GUIButton Button(Transform parent, string name, Vector3 position, Vector3 size)
	{
		BoxCollider box = Art.Box(parent, name, position, size, UILayer);
		GUIButton button = box.gameObject.AddComponent<GUIButton>();
		// The button is given the same box that marks its position and size.
		button.ccCollider = box;
		// Deactivated after setup, so Show finds it fully wired.
		box.gameObject.SetActive(false);
		return button;
	}

	// A table card: the root (moved by the aspect, holding the touch collider) and the Card child (rotated,
	// scaled by the press and holding the character) with frame, background and tint overlay.
	private static PolaroidPicture Card(Transform table, int index, Vector3 position)
	{
		string name = "Polaroid" + index;
		GameObject root = Art.Child(table, name, position);
		BoxCollider collider = root.AddComponent<BoxCollider>();
		// The collider has the same 0.5×0.6 size as the frame and is on the root, which the aspect
		// moves but the press does not scale.
		collider.size = new Vector3(0.5f, 0.6f, 0.05f);
		Transform parent = Art.Child(root.transform, "Card", Vector3.zero).transform;

		PolaroidPicture card = root.AddComponent<PolaroidPicture>();
		// Min is the card's 4:3 place and Max pushes x outward by 11%. Worked through: card 0 goes
		// from -0.9 to -0.999, card 3 from 0.9 to 0.999, and y and z stay the same.
		card.aspectPositions = new MinMaxTransformPosition {
			min = Art.Child(table, name + "Min", position).transform,
			max = Art.Child(table, name + "Max", new Vector3(position.x * 1.11f, position.y, position.z)).transform
		};
		card.aspectMoveTransform = root.transform;
		card.parentTransform = parent;
		card.touchCollider = collider;
		// Depth order from the camera: tint at z -0.02 in front, background at 0, frame at 0.01
		// behind.
		card.frameRenderer = Quad(parent, "Frame", new Vector3(0f, 0f, 0.01f), new Vector3(0.5f, 0.6f, 1f), Color.white);
		// The background is 0.44 square and raised 0.04, leaving the wider strip of frame at the
		// bottom.
		card.backgroundRenderer = Quad(parent, "Background", new Vector3(0f, 0.04f, 0f), new Vector3(0.44f, 0.44f, 1f), Color.white);
		card.backgroundMeshFilter = card.backgroundRenderer.GetComponent<MeshFilter>();
		card.tintOverlayRenderer = Quad(parent, "Tint", new Vector3(0f, 0f, -0.02f), new Vector3(0.5f, 0.6f, 1f), Color.white);
		// Alpha 0 makes the tint start invisible.
		card.tintOverlayRenderer.sharedMaterial.SetFloat("_Alpha", 0f);
		// Two tilts per card that alternate by index. Even cards use -6 and 4 degrees, odd cards
		// use 5 and -7.
		card.toggleRotations = new float[] { index % 2 == 0 ? -6f : 5f, index % 2 == 0 ? 4f : -7f };
		return card;
	}

	// The pool's card: Card child (frame and overlay) moved and turned by the throw, a shadow beside it.
	private static ThrownPolaroidPicture ThrownPolaroidPrefab()
	{
		GameObject root = new GameObject("ThrownPolaroid");
		ThrownPolaroidPicture thrown = root.AddComponent<ThrownPolaroidPicture>();
		thrown.parentTransform = Art.Child(root.transform, "Card", Vector3.zero).transform;
		thrown.frameRenderer = Quad(thrown.parentTransform, "Frame", Vector3.zero, new Vector3(0.5f, 0.6f, 1f), Color.white);
		thrown.overlayRenderer = Quad(thrown.parentTransform, "Overlay", new Vector3(0f, 0f, -0.02f), new Vector3(0.5f, 0.6f, 1f), Color.white);
		// Unlike the table cards' tint, this overlay starts fully opaque.
		thrown.overlayRenderer.sharedMaterial.SetFloat("_Alpha", 1f);
		// The shadow is on the root, not on Card, so it stays put while the card child moves and
		// turns. It is at z 0.02, behind the frame.
		thrown.shadowRenderer = Quad(root.transform, "Shadow", new Vector3(0f, 0f, 0.02f), new Vector3(0.5f, 0.6f, 1f), new Color(0f, 0f, 0f, 0.4f));
		return Art.Prefab(thrown);
	}

	private static MeshRenderer Quad(Transform parent, string name, Vector3 position, Vector3 scale, Color color)
	{
		GameObject go = Art.Child(parent, name, position);
		go.transform.localScale = scale;
		return Art.Renderer(go, color);
	}

	/// <summary>
	/// Writes the shared level numbers first. With no menu instance it stops after "menu: none".
	/// </summary>
	public static void State(TextWriter w)
	{
		MainMenuManager menu = MainMenuManager.Instance;
		w.WriteLine(string.Format("shared state loadedLevel {0} previousLoadedLevel {1}", SharedGameState.loadedLevel, SharedGameState.previousLoadedLevel));
		if (menu == null)
		{
			w.WriteLine("menu: none");
			return;
		}
		FullscreenOverlay overlay = menu.guiManager.overlay;
		// Invariant culture makes numbers print with a dot whatever the machine's culture.
		w.WriteLine(string.Format(CultureInfo.InvariantCulture, "menu {0} transition {1} overlay {2} fade {3:0.00}",
			menu.IsInStartScreen() ? "start screen" : "character select", Field(menu, "_transitionType"), overlay.Color, Field(overlay, "_fade")));
		Transform cam = menu.cameraManager.mainCamera.transform;
		w.WriteLine(string.Format(CultureInfo.InvariantCulture, "camera ({0:0.00}, {1:0.00}, {2:0.00})", cam.position.x, cam.position.y, cam.position.z));
		AudioSource song = menu.audioManager.songSource;
		w.WriteLine(string.Format(CultureInfo.InvariantCulture, "snapshot {0} song {1} {2} volume {3:0.00}",
			AudioMixerSnapshot.Current == null ? "none" : AudioMixerSnapshot.Current.name, song.clip.name, song.isPlaying ? "playing" : "stopped", song.volume));
		MainMenuGUIManager gui = menu.guiManager;
		w.WriteLine("buttons shown:" + Shown(gui.playButton) + Shown(gui.backButton) + Shown(gui.randomButton));
		if (_logo != null)
		{
			w.WriteLine(string.Format(CultureInfo.InvariantCulture, "logo {0} activation {1:0.00} depthOverlay {2}",
				_logo.animator.currentStateName, _logo.activation, _logo.depthOverlayRenderer.enabled ? "on" : "off"));
		}

		if (_radio != null)
		{
			// A private field of Radio, read through Field.
			Animation radioAnimation = (Animation)Field(_radio, "_animation");
			w.WriteLine(string.Format(CultureInfo.InvariantCulture, "radio bpm {0:0} beat {1:0.00} {2}", menu.audioManager.GetBPM(), menu.audioManager.GetBeat(1f),
				radioAnimation.IsPlaying("upBeat") ? "upBeat" : radioAnimation.IsPlaying("downBeat") ? "downBeat" : "still"));
		}

		MainMenuCharacterLoader loader = menu.characterLoader;
		// Counts the pooled thrown cards that are still moving.
		int flying = 0;
		foreach (ThrownPolaroidPicture thrown in (ThrownPolaroidPicture[])Field(loader, "_thrownInPolaroidsPool"))
		{
			flying += thrown.IsMoving() ? 1 : 0;
		}
		w.WriteLine(string.Format("selected character {0} hasSelected {1} cards thrown in {2} flying {3}",
			Field(loader, "_selectedCharacterIndex"), Field(loader, "_hasSelected"), Field(loader, "_cardsThrownIn"), flying));
		int[] positions = (int[])Field(loader, "_shuffledPositionIndexes");
		CharacterVariation[] variations = (CharacterVariation[])Field(loader, "_currentVariations");
		for (int p = 0; p < loader.polaroidTableTargets.Length; p++)
		{
			PolaroidPicture card = loader.polaroidTableTargets[p];
			// Positions holds, at index c, the table position of character c, so IndexOf finds the
			// character on card p. Worked through: for {2, 0, 3, 1}, card 0 gives c = 1 and card 2
			// gives c = 0. With no shuffle yet, c is -1 and the card reads "empty".
			int c = positions == null ? -1 : System.Array.IndexOf(positions, p);
			string who = "empty";
			if (c >= 0)
			{
				CharacterVariation v = variations[c];
				who = string.Format("character {0} {1} hair {2} animation {3} voice {4}", c, loader.characterVariationsToLoad[c].characterPrefab.name,
					Name(v.hairVariation), Name(v.animationVariation), Name(v.voiceVariation));
			}
			// The rotation is the world z angle of Card, so the table's own turn is included in
			// it.
			w.WriteLine(string.Format(CultureInfo.InvariantCulture, "card {0} {1} scale {2:0.00} rotation {3:0} tint {4} {5:0.00} resizable {6}",
				card.name, who, card.parentTransform.localScale.x, card.parentTransform.eulerAngles.z,
				card.tintOverlayRenderer.enabled ? "on" : "off", Field(card, "_alpha"), card.canResizeOnTouch));
		}

		w.WriteLine(string.Format("character to load {0} variation {1}",
			CharacterManager.characterToLoadPrefab == null ? "none" : CharacterManager.characterToLoadPrefab.name,
			CharacterManager.characterVariationToLoad == null ? "none" : Name(CharacterManager.characterVariationToLoad.hairVariation)
				+ " " + Name(CharacterManager.characterVariationToLoad.animationVariation) + " " + Name(CharacterManager.characterVariationToLoad.voiceVariation)));
		w.WriteLine(string.Format("debug menu {0} fps counter {1} '{2}' vert graph {3} parameter tweaker {4}",
			typeof(DebugMenuEnableButton).GetField("active", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null),
			FPSCounter.active, _fpsCounter != null && _fpsCounter.uiText != null ? _fpsCounter.uiText.text : "", VertGraphUpdater.active, ParameterTweaker.enabled));
		if (_logViewer != null)
		{
			// Passing true includes inactive children, so entries are counted while the panel is
			// closed.
			LogEntry[] entries = _logViewer.Content.GetComponentsInChildren<LogEntry>(true);
			w.WriteLine(string.Format("log viewer entries {0} open {1} last '{2}'", entries.Length, _logViewer.toggleOpen.isOn,
				entries.Length > 0 ? entries[entries.Length - 1].text.text : ""));
		}
	}

	private static string Shown(GUIButton button)
	{
		// A button counts as shown only when its object is active and its visible flag is set as
		// well.
		return button.gameObject.activeSelf && button.visible ? " " + button.name : "";
	}

	private static string Name(Object o)
	{
		return o == null ? "none" : o.name;
	}

	private static object Field(object target, string name)
	{
		// Walks up the base types because a non-public lookup on a derived type does not return
		// private fields that a base class declares. It returns null when no type in the chain has
		// the name.
		for (System.Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo field = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
			if (field != null)
			{
				return field.GetValue(target);
			}
		}
		return null;
	}
}
