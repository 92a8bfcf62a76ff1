/*
 * Keeps a transform at a fixed world offset from a camera's viewport corner, edge or centre, and
 * re-applies it on every render in the editor while Locked is set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ViewportAnchor : MonoBehaviour 
{
	public Vector2 Anchor;
	public Camera ViewportCamera;
	public bool PixelCorrect;
	
	[IntList(new string[] { "Left", "Center", "Right" }, new int[] { 0, 1, 2 })]
	public int XAnchor;
	[IntList(new string[] { "Bottom", "Center", "Top" }, new int[] { 0, 1, 2 })]
	public int YAnchor;
	
	public bool Locked;
	
	void Awake () 
	{
		Locked = false;
		if(ViewportCamera != null)
		{
			CorrectPosition();
		}
	}
	
	public void CorrectPosition()
	{
		// XAnchor and YAnchor values 0, 1, 2 map to viewport coordinates 0, 0.5, 1; the object's
		// own z is kept as depth.
		Vector3 cornerPos = ViewportCamera.ViewportToWorldPoint(new Vector3(XAnchor * 0.5f, YAnchor * 0.5f, transform.position.z));	
		
		Vector3 pos = transform.position;
		pos.x = cornerPos.x + Anchor.x;
		pos.y = cornerPos.y + Anchor.y;
		
		if(PixelCorrect)
		{
			// Floors the screen position to whole pixels, then converts it back to world space.
			Vector3 screenPos = ViewportCamera.WorldToScreenPoint(pos);
			screenPos.x = Mathf.Floor(screenPos.x);
			screenPos.y = Mathf.Floor(screenPos.y);
			
			pos = ViewportCamera.ScreenToWorldPoint(screenPos);
		}
		
		transform.position = pos;
	}
	
	void OnRenderObject()
	{
		if(Application.isEditor && Locked)
		{
			CorrectPosition();
		}
	}
	
	public void UpdateAnchor()
	{
		// Inverse of CorrectPosition: stores the current offset from the anchor point in Anchor.
		Vector3 cornerPos = ViewportCamera.ViewportToWorldPoint(new Vector3(XAnchor * 0.5f, YAnchor * 0.5f , 0f));	
		
		Anchor.x = transform.position.x - cornerPos.x;
		Anchor.y = transform.position.y - cornerPos.y;
	}
}
