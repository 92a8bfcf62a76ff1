/*
 * Property attribute holding an array of names and an array of integer values, stored as passed.
 */
using UnityEngine;

public class IntListAttribute : PropertyAttribute {

    public string[] Names;
    public int[] Values;

    public IntListAttribute(string[] names, int[] values)
    {
        Names = names;
        Values = values;

    }
}
