/*
 * Holds the main and GUI cameras, clears their event masks in Setup, and lets other code replace
 * the main camera or re-parent it with a reset local pose.
 */
using System;
using UnityEngine;
[Serializable]
public class CameraManager : SubComponent
{
	//--------------------------------------------------------------------------
	//------------------------------------------------------------- Public Vars
	//--------------------------------------------------------------------------
	public Camera mainCamera;
	public Camera guiCamera;
	//--------------------------------------------------------------------------
	//------------------------------------------------------------ Unity Methodz
	public override void Setup()
	{		
		// Disable all event handling on cameras
		if(guiCamera!=null){
			// An event mask of zero stops Unity sending mouse events to objects through this
			// camera.
			guiCamera.eventMask = 0;
		}
		if(mainCamera!=null){
			mainCamera.eventMask = 0;
		}
	}
	//--------------------------------------------------------------------------
	//----------------------------------------------------------- Public Methodz
	public void SetMainCamera( Camera cam )
	{
		mainCamera = cam;
	}
	
	/// <summary>
	/// Requires mainCamera to be set. The camera ends up exactly at the parent's origin, with the
	/// parent's rotation and scale.
	/// </summary>
	public void SetMainCameraParent( Transform parent )
	{
		mainCamera.transform.parent = parent;
		mainCamera.transform.localPosition = Vector3.zero;
		mainCamera.transform.localRotation = Quaternion.identity;
		mainCamera.transform.localScale = Vector3.one;
	}
}
