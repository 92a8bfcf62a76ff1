/*
 * Tool whose Init only caches the accessory manager; StartPlacing forwards an accessory and touch
 * to it and returns its dragging object.
 */
using UnityEngine;

// Manages all placing of accessories
public class ToolAccessoryPlacer : Tool
{
	private AccessoryManager _accessoryManager;

	public override void Init () 
	{
		_accessoryManager = Game.Instance.accessoryManager;
	}

	public AccessoryDragging StartPlacing(Accessory accessory, STTouch touch)
	{
		return _accessoryManager.StartPlacing(accessory, touch);
	}
}
