/*
 * Measures the main camera's visible world width and turns it into a clamped multiplier, plus a
 * 0-to-1 value based on that multiplier.
 */
using System;
using UnityEngine;
[Serializable]
public class ScreenAspectManager : SubComponent
{
	private float _leftmostCameraFrustum;
	private float _rightmostCameraFrustum;
	[NonSerialized]
	private CameraManager _cameraManager;
	
	private float _minAspectMultiplier = 1f;
	private float _maxAspectMultiplier = 1.11f;
	
	private float _minDeviceWidth = 2.496248f;
	private float _maxdeviceWidth = 3.325422f;
	
	//--------------------------------------------------------------------------
	//------------------------------------------------------------ Unity Methodz
	public override void Init()
	{
		if(!Application.isPlaying){
			return;
		}
		// Falls back to the main menu's camera manager when no Game exists.
		_cameraManager = Game.Instance == null ? MainMenuManager.Instance.cameraManager : Game.Instance.cameraManager;
		SetTotalViewportWidth ();
	}
	
	public void SetTotalViewportWidth()
	{
		Camera cam = _cameraManager.mainCamera;
		// Both points lie 10 units in front of the camera on the viewport's bottom edge, so their
		// x gap is the visible width at that depth.
		_leftmostCameraFrustum = cam.ViewportToWorldPoint (new Vector3 (0f, 0f, 10f)).x;
		_rightmostCameraFrustum = cam.ViewportToWorldPoint (new Vector3 (1f, 0f, 10f)).x;
	}
	
	public float GetTotalViewportWidthMultiplier()
	{
		// Example: a width of 2.7 gives about 1.082, which lies inside [1, 1.11]. The normalized
		// value is then (1.082 - 1) / 0.11, about 0.74.
		return Mathf.Clamp( (_rightmostCameraFrustum - _leftmostCameraFrustum) / _minDeviceWidth, _minAspectMultiplier, _maxAspectMultiplier );
	}
	
	public float GetTotalViewportWidthNormalized()
	{
		return (GetTotalViewportWidthMultiplier() - _minAspectMultiplier)/(_maxAspectMultiplier - _minAspectMultiplier);
	}
}
