using System.Collections.Generic;
using UnityEngine;

// The main menu's GUI: overlay, stencil wipe, GUI camera and the buttons that call the menu's jobs
// (play: character select; back: start screen; random: throw in new cards).
public class MainMenuGUIManager : MonoBehaviour {
	public Camera guiCamera;
	public FullscreenOverlay overlay;
	public StencilOverlay stencilOverlay;
	public GUIButton playButton;
	public GUIButton backButton;
	public GUIButton randomButton;

	void Start() {
		SimplyTouch.Instance.AddTouchDelegate(OnTouch, STTouchPriority.gui);
	}

	void OnDestroy() {
		if (SimplyTouch.Instance != null) {
			SimplyTouch.Instance.RemoveTouchDelegate(OnTouch);
		}
	}

	void OnTouch(List<STTouch> touches) {
		MainMenuManager menu = MainMenuManager.Instance;
		if (playButton.UpdateTouches(touches)) {
			menu.GotoCharacterSelect();
		}
		if (backButton.UpdateTouches(touches)) {
			menu.GotoStartScreen();
		}
		if (randomButton.UpdateTouches(touches)) {
			menu.characterLoader.ThrowInCards();
		}
	}

	public void AppearStartScreenGUI() {
		playButton.Show();
	}

	public void RemoveStartScreenGUI() {
		playButton.Remove();
	}

	public void AppearCharacterSelectGUI() {
		backButton.Show();
		randomButton.Show();
	}

	public void RemoveCharacterSelectGUI() {
		backButton.Remove();
		randomButton.Remove();
	}
}
