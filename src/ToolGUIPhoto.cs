using UnityEngine;

// The camera button of the photo station: a touch on it takes the photo through ToolPhoto.CapturePhoto
// with captureCamera (its own camera: CapturePhoto leaves it rendering to a texture);
// takingPhoto stays on for photoDuration (PhotoStation stops the faces meanwhile).
public class ToolGUIPhoto : ToolGUI {
	public Camera captureCamera;
	public Texture2D watermarkTexture;
	public float photoDuration = 1f;
	[System.NonSerialized]
	public bool takingPhoto;
	private float _photoTime;

	public override void Press(STTouch touch) {
		base.Press(touch);
		// the press on station entry has no touch: no photo then
		if (touch == null || takingPhoto) {
			return;
		}
		takingPhoto = true;
		_photoTime = Time.time;
		ToolPhoto toolPhoto = _toolManager.ToolTypeToTool(tool) as ToolPhoto;
		AudioManager.PlayEffect(toolPhoto.takePhotoSound);
		toolPhoto.CapturePhoto(captureCamera, watermarkTexture);
	}

	public override void Tick() {
		base.Tick();
		if (takingPhoto && Time.time > _photoTime + photoDuration) {
			takingPhoto = false;
		}
	}
}
