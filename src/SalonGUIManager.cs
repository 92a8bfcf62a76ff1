using System.Collections.Generic;
using UnityEngine;

// The salon's GUI (Game.guiManager): the full-screen overlay, the station dots and the back button,
// shown by SalonEnterManager. The back button fades the overlay in and goes back to the main menu.
public class SalonGUIManager : MonoBehaviour {
	public FullscreenOverlay overlay;
	public SalonDots dots;
	public GUIButton backButton;

	void Start() {
		SimplyTouch.Instance.AddTouchDelegate(OnTouch, STTouchPriority.gui);
	}

	void OnDestroy() {
		if (SimplyTouch.Instance != null) {
			SimplyTouch.Instance.RemoveTouchDelegate(OnTouch);
		}
	}

	void OnTouch(List<STTouch> touches) {
		if (backButton.UpdateTouches(touches) && !Game.Instance.changingScene) {
			Game.Instance.changingScene = true;
			Game.Instance.stationManager.ExitSalon();
			overlay.FadeIn(LoadMainMenu, true);
		}
	}

	void LoadMainMenu() {
		Application.LoadLevel(Application.loadedLevel - 1);
	}

	public void ShowMovingDot() {
		dots.ShowMovingDot();
	}

	public void ShowDots() {
		dots.Show();
	}

	public void ShowBackButton() {
		backButton.Show();
	}
}
