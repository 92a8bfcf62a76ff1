/*
 * Property attribute holding a Min and Max bound that default to 0 and 1.
 */
using UnityEngine;
public class PercentRangeAttribute : PropertyAttribute
{
    public float Min;
    public float Max;
    public PercentRangeAttribute(float min =0, float max =1 ) {
        Min = min;
        Max = max;
    }
}
