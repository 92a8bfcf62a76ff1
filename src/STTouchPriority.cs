/************************************
 * Desc:	Static touch priority list.
 ***********************************/
using UnityEngine;

// ============================================

public static class STTouchPriority
{
	/// <summary>
	/// Values lie between lowestPriority at int.MinValue and highestPriority at int.MaxValue, so
	/// gui (18) ranks above station, accessory, tool and character (10).
	/// </summary>
	public static readonly int 						lowestPriority = int.MinValue;
	public static readonly int 						character = 10;
	public static readonly int 						tool = 12;
	public static readonly int 						accessory = 14;
	public static readonly int 						station = 15;
	public static readonly int 						gui = 18;
	public static readonly int 						highestPriority = int.MaxValue;
}
