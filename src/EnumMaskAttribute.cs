/*
 * Property attribute that stores an enum's member names, with static helpers that find a member's
 * declaration index by name (-1 if absent) and test an index against a bit mask.
 */
using System;
using UnityEngine;
 
public class EnumMaskAttribute : PropertyAttribute {
	
	public string[] names;

	public EnumMaskAttribute(Type enumType)
	{
		names = Enum.GetNames(enumType);
	}

	public static int GetEnumIndex(string enumAsString, Type enumType)
	{
		int index = 0;
		foreach (string name in Enum.GetNames(enumType))
		{
			if (name.CompareTo(enumAsString) == 0)
				return index;
			index++;
		}
		return -1;
	}

	public static bool EnumInMaskedAttribute(int enumValue, int maskedAttribute)
	{
		// Shift binds tighter than &, so index 2 tests the mask bit worth 4.
		return ((1 << enumValue & maskedAttribute) != 0);
	}
}
