// One drag of an accessory; draggedAccessory becomes null when the drag ends.
public class AccessoryDragging
{
	public Accessory draggedAccessory;

	public AccessoryDragging(Accessory accessory)
	{
		draggedAccessory = accessory;
	}
}
