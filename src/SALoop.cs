/*
 * SABase variant adding a resume flag and fall-in and fall-off times for loops.
 */
using UnityEngine;

public class SALoop : SABase
{
    public bool ContinueFromLastPosition;

    [Range(0.001f, 10)]
    public float LoopFallOff = 0.2f;

    [Range(0.001f, 10)]
    public float LoopFallIn = 0.2f;


}
