/*
 * While the station is active, and starting 0.2 s after entry, plays the character's photo-face
 * loop, passing whether no photo is being taken. On exit it pushes the entry time to infinity so
 * the delay check fails until the next start, then ends the faces.
 */
using UnityEngine;

public class PhotoStation : Station {
	private Character _character;
	public ToolGUIPhoto photoGUI;
	private float _timeEnteredPhotoStation;

	public override void Setup() {
		base.Setup();
		_character = Game.Instance.characterManager.characterInstance;
	}

	public override void OnStationStart() {
		base.OnStationStart();
		_timeEnteredPhotoStation = Time.time;
	}

	public override void OnStationUpdate() {
		base.OnStationUpdate();

		if (Time.time > _timeEnteredPhotoStation + 0.2f) {
			_character.characterAnimation.PhotoFacesLoop(!photoGUI.takingPhoto);
		}
	}

	public override void OnStationEnd() {
		base.OnStationEnd();
		
		_timeEnteredPhotoStation = float.PositiveInfinity;
		_character.characterAnimation.PhotoFacesEnd();
	}
}
