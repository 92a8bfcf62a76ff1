/*
 * Photo tool whose Select leaves it unselected. CapturePhoto renders a 1024 by 1024 image from the
 * given camera, can stamp a watermark on it, and saves it as a PNG unless saving is turned off in
 * player preferences.
 */
using Telvelix.Camera;
using UnityEngine;

public class ToolPhoto : Tool
{
	private const int ScreenshotWidth = 1024;

	private const int ScreenshotHeight = 1024;

	public int LogoBorderX = 42;

	public int LogoBorderY = 6;

	public SAEffect touchInSound;

	public SAEffect touchOutSound;

	public SAEffect takePhotoSound;

	public SAEffect printPolaroidSound;

	public SAEffect polaroidBigAppearSound;

	public SAEffect polaroidBigRemoveSound;

	private Texture2D _screenshot;

	public Texture2D Screenshot
	{
		get
		{
			return _screenshot;
		}
	}

	public static bool PhotoSavingEnabled()
	{
		// Saving is on unless the key exists and equals 0.
		bool savingDisabled = PlayerPrefs.HasKey("save_snapshots_enabled") && PlayerPrefs.GetInt("save_snapshots_enabled") == 0;
		return !savingDisabled;
	}

	public override void Init()
	{
		base.Init();
		_screenshot = new Texture2D(ScreenshotWidth, ScreenshotHeight, TextureFormat.RGB24, false);
	}

	public override void Select()
	{
		_isSelected = false;
	}

	public void CapturePhoto(UnityEngine.Camera captureCamera, Texture2D watermarkTexture)
	{
		MixpanelEventTracking.LogPhotoTaken();
		// Temporary render texture at screenshot size, released at the end of the capture.
		RenderTexture captureTexture = RenderTexture.GetTemporary(ScreenshotWidth, ScreenshotHeight, 32);
		captureCamera.targetTexture = captureTexture;
		captureCamera.Render();
		RenderTexture.active = captureTexture;
		_screenshot.ReadPixels(new Rect(0f, 0f, captureTexture.width, captureTexture.height), 0, 0);
		_screenshot.Apply();
		if (watermarkTexture != null)
		{
			// The watermark sits LogoBorderX from the right edge and LogoBorderY from the bottom;
			// a mark 200 wide lands at x = 1024 - 200 - 42 = 782.
			_screenshot = TextureBlitter.Blit(_screenshot, watermarkTexture, _screenshot.width - watermarkTexture.width - LogoBorderX, LogoBorderY, true);
		}
		if (PhotoSavingEnabled())
		{
			byte[] bytes = _screenshot.EncodeToPNG();
			ImageSaver.SavePngToAlbum(bytes, "Telvelix Hair Salon 3");
		}
		RenderTexture.ReleaseTemporary(captureTexture);
	}
}
