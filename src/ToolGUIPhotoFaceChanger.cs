/*
 * Pressing this button advances the character's photo face, then runs the normal tool press.
 */
using UnityEngine;

public class ToolGUIPhotoFaceChanger : ToolGUI {
	#region Initialization
	public override void Setup () {
		base.Setup ();
	}
	#endregion
	public override void Press(STTouch touch)
	{
		Game.Instance.characterManager.characterInstance.characterAnimation.PhotoFacesNext(true);
		base.Press(touch);
	}
	
}
