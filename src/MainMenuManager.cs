using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main menu manager:
/// Controls all components of the main menu.
/// --------------------------------
/// Manages state and movement of characters in the main menu.
/// Controls view switching.
/// Does initial setup and manages quit quests.
/// </summary>
public class MainMenuManager : RootBehaviour<MainMenuManager>
{
	#region Public Variables

	public MainMenuCharacterLoader characterLoader;
	public MainMenuAudioManager audioManager;
	public MainMenuGUIManager guiManager;
	public CameraManager cameraManager;
	public ScreenAspectManager aspectManager;
	public CameraMainMenuMovement cameraMovement;
	public HairTypeManager hairTypeManager;
	public AnimationCurveManager curveManager;
	public AccessoryManager accessoryManager;

	public Texture2D hairTexture;
    
	public Transform rotationGroup;

	#endregion

	#region Private Variables

	// Transition durations
	private float _transitionDuration = 1f;
	private float _timeCalledForTransition;
	private float _timeStartingTransitionToSalon;

	// Transition bools
	private bool _transitionDone = true;
	private bool _isTransitioningToSalon;
	private float _waitForStartingTransitionToSalon = 0.1f;
	private bool _pendingToChangeSnapshot;
	private float _waitForSnapshotChangeTime = 0.5f;

	// Location types
	enum LocationType { StartScreen, CharacterSelect };
	private LocationType _locationType = LocationType.CharacterSelect;

	enum TransitionType { None, StartScreen, CharacterSelect, Salon };
	private TransitionType _transitionType;

	#endregion

	#region Overrides

	/// <summary>
	/// The aspect manager is initialised first because its multipliers are read into
	/// SharedGameState below.
	/// </summary>
	public override void Init ()
	{
		// Setup screen responsive view stuff
		InitSubComponent(ref aspectManager);

		// Only do this if the game is running
		if(Application.isPlaying) {
			// Make sure character is at correct rotation
			rotationGroup.rotation = Quaternion.identity;

			SharedGameState gs = SharedGameState.Instance;

			// Set current loaded level
			SharedGameState.loadedLevel = Application.loadedLevel;

			// Assign aspect values from aspect manager
			SharedGameState.deviceAspectMultiplier = aspectManager.GetTotalViewportWidthMultiplier();
			SharedGameState.deviceAspectNormalized = aspectManager.GetTotalViewportWidthNormalized();

			// Do not cover everything when starting from Unity, which can happen
			// when testing the transition from the start screen or the character select screen
			if(SharedGameState.previousLoadedLevel < Application.loadedLevel) {
				// Cover everything and fade out
				guiManager.overlay.SetColor(Color.white);
			} else {
				guiManager.overlay.SetColor(Color.black);
			}
		}

		// Sets the global fixed timestep to one second. It is set even when the application is not
		// playing.
		Time.fixedDeltaTime = 1;

		// Setup main menu character
		InitSubComponent(ref characterLoader);

		// Fire up the music
		InitSubComponent(ref audioManager);
    	}

	public override void LateSetup ()
	{
		// Same test as in Init. Forward entry opens on the start screen, and a return opens on
		// character select.
		if(SharedGameState.previousLoadedLevel < Application.loadedLevel) {
			SetAsStartScreen();
		} else {
			SetAsCharacterSelect();
		}

		guiManager.overlay.FadeOut(null);
	}

	// Process the android back button behaviour for the main menu
	private void ProcessAndroidBackButton() {
		if(Input.GetKeyDown(KeyCode.Escape)) {
			// The back button is ignored while the overlay is covering the screen.
			if(!guiManager.overlay.IsFadedIn()) {
				if(_locationType == LocationType.CharacterSelect) {
					GotoStartScreen();
				} else if(_locationType == LocationType.StartScreen) {
					Application.Quit();
				}
			}
		}
	}

	// Update is called once per frame
	public override void Tick () {
		// The back button is handled only when no transition is pending. This includes the whole
		// salon fade, because _transitionType stays Salon.
		if(!IsInTransition()) {
			ProcessAndroidBackButton();
		}

		// Check if transition to salon needs to fire
		if(_transitionType == TransitionType.Salon) {
			// Fires once, 0.1 s after TransitionToSalon. _isTransitioningToSalon stops it from
			// repeating on later frames.
			if (Time.time > _timeStartingTransitionToSalon + _waitForStartingTransitionToSalon && !_isTransitioningToSalon) {
				guiManager.overlay.SetColor(Color.black);
				guiManager.overlay.fadeInSpeed = 1/1.2f;
				guiManager.overlay.FadeIn(LoadSalon, true);
				guiManager.stencilOverlay.Transition();
				_isTransitioningToSalon = true;
			}
		}

		// Character transition glide
		if(!_transitionDone) {
			// The audio snapshot switches 0.5 s into the 1 s glide.
			if(_pendingToChangeSnapshot && (Time.time > (_timeCalledForTransition + _waitForSnapshotChangeTime))) {
				_pendingToChangeSnapshot = false;

				if(_transitionType == TransitionType.CharacterSelect) {
					audioManager.characterSelectSnapshot.TransitionTo(0.5f);
				} else {
					audioManager.startScreenSnapshot.TransitionTo(0.5f);
				}
			}

			// After _transitionDuration the location is committed. Any type other than StartScreen
			// resolves to CharacterSelect.
			if (Time.time > _timeCalledForTransition + _transitionDuration) {
				if(_transitionType == TransitionType.StartScreen) {
					_locationType = LocationType.StartScreen;
				} else {
					_locationType = LocationType.CharacterSelect;
				}

				_transitionType = TransitionType.None;

				if(_locationType == LocationType.StartScreen) {
					guiManager.AppearStartScreenGUI();
				} else {
					guiManager.AppearCharacterSelectGUI();
				}

				_transitionDone = true;
			}
		}
	}

	#endregion

	#region Public Methods
	public void SetAsStartScreen() {
		_locationType = LocationType.StartScreen;
		cameraMovement.SetToStartScreen();
		// A duration of zero switches the mix instantly on scene entry.
		audioManager.startScreenSnapshot.TransitionTo(0.0f);
	}

	public void SetAsCharacterSelect() {
		_locationType = LocationType.CharacterSelect;
		cameraMovement.SetToCharacterSelect();
		guiManager.AppearCharacterSelectGUI();
		audioManager.characterSelectSnapshot.TransitionTo(0.0f);
	}

	public void ShowStartScreenGUI() {
		guiManager.AppearStartScreenGUI();
	}

	public void GotoStartScreen(bool hideBackButton = true) {
		// Clear current variables
		characterLoader.ReleaseSelectedCharacter();
		SimplyTouch.Instance.ReleaseAll();

		cameraMovement.GotoStartScreen();

		if(hideBackButton) {
			guiManager.backButton.Remove();
		}
		guiManager.randomButton.Remove();

		_transitionType = TransitionType.StartScreen;
		_timeCalledForTransition = Time.time;
		_transitionDone = false;
		// Arms both the snapshot switch and the completion step in Tick.
		_pendingToChangeSnapshot = true;
	}

	public void GotoCharacterSelect() {
		cameraMovement.GotoCharacterSelect();
		
		_transitionType = TransitionType.CharacterSelect;
		_timeCalledForTransition = Time.time;
		_transitionDone = false;
		_pendingToChangeSnapshot = true;

		guiManager.RemoveStartScreenGUI();
	}

	public void TransitionToSalon(Character characterToLoad, CharacterVariation characterVariationToLoad) {
		_transitionType = TransitionType.Salon;
		_timeStartingTransitionToSalon = Time.time;

		// Touch input is shut off for the rest of the fade so no selection can happen mid-load.
		SimplyTouch.Instance.Deactivate();
		// hide character select gui immediately
		guiManager.RemoveCharacterSelectGUI();

		// Statics outlive the level load. CharacterManager.Setup reads them in the salon scene.
		CharacterManager.characterToLoadPrefab = characterToLoad;
		CharacterManager.characterVariationToLoad = characterVariationToLoad;

		MixpanelEventTracking.LogCharacterSelected();

		// Stop song
		audioManager.StopSong(1f);
	}

	public bool IsInTransition() {
		return _transitionType != TransitionType.None;
	}

	public bool IsInStartScreen() {
		return _locationType == LocationType.StartScreen;
	}

	#endregion

	#region Transition Events
	private void LoadSalon() {
		// The salon must be the next scene index after this one.
		if(HS3LockFilterManager.Instance.loadLevelSynchronously)
			Application.LoadLevel(Application.loadedLevel + 1);
		else
			Application.LoadLevelAsync(Application.loadedLevel + 1);
	}
	#endregion

	#region
	void OnApplicationPause(bool pauseStatus) {
		audioManager.OnPause(pauseStatus);
	}
	#endregion
}
