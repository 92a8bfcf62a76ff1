/*
 * Holds process-wide settings and state as a lazily created singleton plus static fields: colors,
 * current model and haircut, hair mesh detail, frame rate and device-dependent values. The
 * Instance getter creates the object and applies defaults, including frame rate and antialiasing
 * from HS3LockFilterManager. Setting activeTool raises changedActiveTool, and setting loadedLevel
 * remembers the level before it.
 */
using UnityEngine;

public class SharedGameState {
	private static SharedGameState instance;
	public static int previousLoadedLevel = -1;
	private static int _loadedLevel;
	public ActiveTool _activeTool = ActiveTool.kComb;

	public Color32 activeColor, activeTipColor, activeCenterColor1, activeCenterColor2;
	public Color activeCanColor;
	public Gradient activeColorGradient;
	public Color outdoorColor;
	public float fpsMultiplier;
	public string levelToLoad;
	public string currentBackgroundName;
	public bool didShowStartScreen;
	public static bool facialHair;
	public static int numberOfPointsPerHair = 18;				//Fluidity of the hair, number of verts used to create the hair mesh. Recommended: 18
	public static int subdivisionLevels = 2;					//Number of duplicate verts per point
	public int numberOfCutoffs = 15;							//Number of places across the hair to cut off.
	public int testModel;
	public string currentHaircut = "anton1";
	public string currentModel = "Anton";
	public string currentCharacterName = "Anton";
	private bool forceLowPolyHaircuts;
	public static float deviceAspectMultiplier;					//Multiplied by resolutions to keep textures sharp, for IPhone 4S.     
	public static float deviceAspectNormalized;                 //A normalized aspectRatio: //Iphone3GS: 0.666, iPhone4S: 0.66666; iPhoneX 0.8
	public static bool hasAndroidAdrenoProblems;

	public SharedGameState() {
		// Only the first constructed object becomes Instance; later ones stay separate and
		// unregistered.
		if (instance != null) {
			return;
		}
		instance = this;
	}

	public static SharedGameState Instance {
		get {
			if (instance == null) {
				new SharedGameState();
				instance.setDefaultValues();
			}
			return instance;
		}
	}

	public static int loadedLevel {
		get { return _loadedLevel; }
		set  {
			if (_loadedLevel != value) {
				// Previous is updated only on a real change. Setting 3 then 5 leaves previous at
				// 3, and setting 5 again keeps it at 3.
				previousLoadedLevel = _loadedLevel;
				_loadedLevel = value;
			}
		}
	}

	public ActiveTool activeTool {
		get { return _activeTool; }
		set {
			ActiveTool previousTool = _activeTool;
			_activeTool = value;
			if (changedActiveTool != null) {
				// Handlers receive the previous tool and can read the new one from activeTool. The
				// event fires even when the value is unchanged.
				changedActiveTool.Invoke(previousTool);
			}
		}
	}

	public delegate void ChangedToolEventHandler(ActiveTool tool);
	public event ChangedToolEventHandler changedActiveTool;

	private void setDefaultValues() {
		fpsMultiplier = 1;
		// With the multiplier at 1, the target is 60 fps.
		Application.targetFrameRate = (int)(60f * fpsMultiplier);
		setQualitySettings();
	}

	public void setQualitySettings() {
		QualitySettings.antiAliasing = SingleBehaviour<HS3LockFilterManager>.Instance.finalAntialiasing;
		if (shouldUseLowPolyCharacters()) {
			numberOfCutoffs = 1;
		}
		hasAndroidAdrenoProblems = SingleBehaviour<HS3LockFilterManager>.Instance.hasAdrenoProblems;
	}

	public void setCharacterName(string characterName) {
		currentCharacterName = characterName;
		if (shouldUseLowPolyCharacters()) {
			characterName += "_low";
		}
		currentModel = characterName;
	}

	public bool shouldUseLowPolyCharacters() {
		return false; 
	}

	public void forceHighFPS(bool forced) {
		if (forced) {
			// Forcing sets 60 fps without touching fpsMultiplier. Unforcing reruns the defaults,
			// which resets the multiplier to 1 and reapplies quality settings.
			Application.targetFrameRate = 60;
		} else {
			setDefaultValues();
		}
	}
}
