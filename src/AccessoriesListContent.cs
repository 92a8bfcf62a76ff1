using UnityEngine;

// The accessory prefabs an accessory box hands out, for one app content type.
public class AccessoriesListContent : AppContent
{
	public Accessory[] accessories;
}
