/*
 * Stores a min and max as a Vector2; UseFloat records whether the float or the int constructor
 * built it.
 */
using UnityEngine;
 
public class MinMaxRangeAttribute : PropertyAttribute {
	
	public Vector2 MinMax;
	public bool UseFloat;
	
	public MinMaxRangeAttribute( int min, int max )
	{
		UseFloat = false;
		MinMax = new Vector2( min, max );
	}
	
	public MinMaxRangeAttribute( float min, float max )
	{
		UseFloat = true;
		MinMax = new Vector2( min, max );
	}
}
