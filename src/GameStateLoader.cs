/************************************
 * Desc:	Will force the game to start at a specific moment in time.
 ***********************************/
using UnityEngine;

/// <summary>
/// Debug start component that pushes the inspector's station and date choices into the running
/// game's managers when Awake runs.
/// </summary>
public class GameStateLoader : MasterBehaviour
{
	[Header("Station")]
	public StationType 							startingStation = StationType.Cutting;
	[Header("Time of day")]
	public int 									hour = -1;
	public int 									day = -1;
	public ProbabilityTemporalModifier.CustomDate.MonthEnum month;

	// ============================================

	public void Awake()
	{
		Game.Instance.stationManager.Select(startingStation);
		// The month enum's integer value is passed shifted up by one, and None is sent as -1,
		// matching the -1 defaults of hour and day.
		Game.Instance.timeOfDayManager.SetDebugDate(hour, day, month == ProbabilityTemporalModifier.CustomDate.MonthEnum.None ? -1 : (int)month + 1);
	}
}	
