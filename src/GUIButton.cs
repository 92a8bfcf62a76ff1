using System.Collections.Generic;
using UnityEngine;

// A GUI button of the salon and the main menu. Its GUI manager forwards the touches each frame
// (UpdateTouches, true on a click) and calls the button's job; Show/Remove make it appear and go.
public class GUIButton : UiButton
{
	public bool UpdateTouches(List<STTouch> touches)
	{
		if (!visible)
		{
			return false;
		}
		if (touch == null)
		{
			for (int i = 0; i < touches.Count; i++)
			{
				if (!touches[i].Used && touches[i].State == STTouchState.Press && InterestedInTouch(touches[i]))
				{
					TakeTouch(touches[i]);
					touches[i].Used = true;
					Press();
					break;
				}
			}
			return false;
		}
		touch.Used = true;
		bool on = RaycastTouch(touch);
		if (touch.State != STTouchState.Release)
		{
			UpdateOnButton(on);
			return false;
		}
		if (on)
		{
			Release();
			return true;
		}
		ReleaseOutside(true);
		return false;
	}

	public override void Show()
	{
		base.Show();
		gameObject.SetActive(true);
	}

	public void Remove()
	{
		ReleaseOutside(false);
		Hide();
		gameObject.SetActive(false);
	}
}
