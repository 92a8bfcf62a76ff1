/*
 * Runs a station whose tool flap opens only once the character has a visible beard. Until then the
 * station selects the beard-growing lotion and refuses tools kept in the flap. When a beard
 * appears, OnStationUpdate opens the flap, and a pending selection picks the scissors once the
 * flap reaches its open idle animation. Leaving the station closes the flap again if the beard is
 * gone.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class BeardStation : Station {
	public Animation toolFlap;
	public SAEffect beardStationIntroSound;
	public ToolGUI growLotionToolGUI;
	public ToolGUI scissorsToolGUI;
	public List<ToolGUI> toolsInFlap;
	private Character _character;
	private float _timeEnteredBeardStation;
	private bool _pendingToSelectTool;
	private bool _flapClosed = true;
	
	public override void Setup() {
		base.Setup();
		_character = Game.Instance.characterManager.characterInstance;
		if (_character.characterHairs.HasVisibleBeard()) {
			selectedToolGUI = null;
			// With a beard already present, clearing the selection and flagging it as pending
			// defers picking the scissors until the flap has finished opening.
			_pendingToSelectTool = true;
		}
	}

	public override void OnStationStart() {
		base.OnStationStart();
		_timeEnteredBeardStation = Time.time;

		if (_flapClosed) {
			// The flap stays closed only when there is no beard; an existing beard opens it at
			// once.
			_flapClosed = !_character.characterHairs.HasVisibleBeard();
			if (_flapClosed) {
				Game.Instance.toolManager.SelectTool(ToolType.BeardGrowingLotion);
			} else {
				OpenFlap();
			}
		}
	}

	public override void OnStationUpdate() {
		base.OnStationUpdate();

		if (_flapClosed && _character.characterHairs.HasVisibleBeard()) {
			OpenFlap();
		}

		// Once half a second has passed since entry, BeardStart is called on every update.
		if (Time.time > _timeEnteredBeardStation + 0.5f) {
			_character.characterAnimation.BeardStart();
		}

		if (_pendingToSelectTool) {
			if (selectedToolGUI != null) {
				_pendingToSelectTool = false;
			} else if (!_flapClosed && toolFlap.IsPlaying("openIdle")) {
				selectedToolGUI = scissorsToolGUI;
				Game.Instance.toolManager.SelectTool(selectedToolGUI.tool);
				_pendingToSelectTool = false;
			}
		}
	}

	public override void OnStationEnd() {
		base.OnStationEnd();
		
		if (!_flapClosed && !_character.characterHairs.HasVisibleBeard()) {
			toolFlap.CrossFade("close");
			toolFlap.PlayQueued("closeIdle");
			_flapClosed = true;
		}
		
		_character.characterAnimation.BeardEnd();
	}

	protected override void SelectToolGUI(ToolGUI selectedToolGUI, STTouch touch = null) {
		if (_flapClosed) {
			// While the flap is closed, touching a flap tool selects nothing; if the lotion is
			// current, its GUI is poked instead.
			if (toolsInFlap.Contains(selectedToolGUI)) {
				if (this.selectedToolGUI != null && this.selectedToolGUI.tool == ToolType.BeardGrowingLotion) {
					growLotionToolGUI.PokeAnimation();
				}
			} else {
				base.SelectToolGUI(selectedToolGUI, touch);
			}
		} else {
			base.SelectToolGUI(selectedToolGUI, touch);
		}
	}

	private void OpenFlap() {
		_flapClosed = false;
		toolFlap.CrossFade("open");
		toolFlap.PlayQueued("openIdle");
		AudioManager.PlayEffect(beardStationIntroSound);
	}
}
