/*
 * Base class for a salon station and its child ToolGUIs. Setup gathers them and defaults the
 * selection to the first one. Touch rays on the ToolGUI layer select or release whichever ToolGUI
 * owns the hit collider, and subclasses override SelectToolGUI to filter choices. Start, update
 * and end are forwarded to every ToolGUI, and the intro sound plays on the first visit only.
 */
using System.Collections.Generic;
using UnityEngine;

public class Station : MasterBehaviour {
	public bool stationStarted { get; private set; }
	public StationType type;
	[System.NonSerialized]
	public int arrayIndex = -1;
	public BoxCollider collider;
	public ToolGUI selectedToolGUI; 
	public bool toolSelectionOnStationEntry = true;
	public SAEffect stationIntroSound;
	private ToolGUI[] _toolGUIs;
	private StationDragging _stationDragging;
	private bool _stationVisited;

	public override void Setup() {
		stationStarted = false;
		// Setup must run before the touch methods. When nothing is preassigned, at least one child
		// ToolGUI is required because index 0 is read.
		_toolGUIs = GetComponentsInChildren<ToolGUI>();
		_stationDragging = Game.Instance.stationManager.stationDragging;

		if (selectedToolGUI == null) {
			selectedToolGUI = _toolGUIs[0];
		}
	}

	public bool SelectToolFromTouchRay(Ray touchRay, STTouch touch, out bool decreaseSensitivityToStartDrag) {

		RaycastHit hitInfo;
		// The mask limits hits to the ToolGUI layer within 100 units.
		if (Physics.Raycast(touchRay, out hitInfo, 100.0f, 1 << ToolGUI.layer)) {
			
			Collider hitCollider = hitInfo.collider;

			for (int i = 0; i < _toolGUIs.Length; i++) {
				ToolGUI toolGUI = _toolGUIs[i];
				if (toolGUI.HasCollider(hitCollider)) {
					SelectToolGUI(toolGUI, touch);
					// Reports the hit tool's drag sensitivity flag so the caller can adjust drag
					// start.
					decreaseSensitivityToStartDrag = toolGUI.decreaseSensitivityToStartDrag;
					return true;
				}
			}
		}
		decreaseSensitivityToStartDrag = false;
		return false;
	}
	
	public void ReleaseToolFromTouchRay(Ray touchRay, STTouch touch) {
		RaycastHit hitInfo;
		if (Physics.Raycast(touchRay, out hitInfo, 100.0f, 1 << ToolGUI.layer)) {
			
			Collider hitCollider = hitInfo.collider;

			for (int i = 0; i < _toolGUIs.Length; i++) {
				ToolGUI toolGUI = _toolGUIs[i];
				if (toolGUI.HasCollider(hitCollider)) {
					ReleaseToolGUI(toolGUI, touch);
					break;
				}
			}
		}
	}

	public virtual void OnStationStart() {
		stationStarted = true;
		// Entering a station presses the remembered tool again.
		if (toolSelectionOnStationEntry && (selectedToolGUI != null)) {
			selectedToolGUI.Press();
		}

		for (int i = 0; i < _toolGUIs.Length; i++) {
			_toolGUIs[i].OnStationStart();
		}
		if(!_stationVisited && stationIntroSound != null) AudioManager.PlayEffect(stationIntroSound);
		_stationVisited = true;
	}	

	public virtual void OnStationUpdate() {
		for (int i = 0; i < _toolGUIs.Length; i++) {
			_toolGUIs[i].OnStationUpdate();
		}
	}

	public virtual void OnStationEnd() {
		// The guard keeps a repeated end from ending the tools twice.
		if (stationStarted) {
			stationStarted = false;
			for (int i = 0; i < _toolGUIs.Length; i++) {
				_toolGUIs[i].OnStationEnd();
			}
		}
	}

	protected virtual void SelectToolGUI(ToolGUI selectedToolGUI, STTouch touch = null) {
		
		// Tools that cannot be remembered clear the selection, so they are not pressed again on
		// the next entry.
		if (selectedToolGUI.canBeRememberedAsSelectedToolGUI) {
			this.selectedToolGUI = selectedToolGUI;
		} else {
			this.selectedToolGUI = null;
		}

		selectedToolGUI.Press(touch);
	}

	protected virtual void ReleaseToolGUI(ToolGUI releasedToolGUI, STTouch touch = null) {
		// A release reaches the tool only when no drag is active and it is the current selection.
		// A tool that cleared the selection therefore never gets Release here.
		if (!_stationDragging.IsDragging() && selectedToolGUI == releasedToolGUI) {
			releasedToolGUI.Release(touch);
		}
	}

	public List<ToolGUI> GetToolGUIsWithToolTypeInArray(List<ToolType> toolTypes) {
		List<ToolGUI> list = new List<ToolGUI>();
		if (_toolGUIs != null) {
			for (int i = 0; i < _toolGUIs.Length; i++) {
				// The list follows child order and is empty if Setup has not run.
				if (toolTypes.Contains(_toolGUIs[i].tool)) {
					list.Add(_toolGUIs[i]);
				}
			}
		}
		return list;
	}
}
