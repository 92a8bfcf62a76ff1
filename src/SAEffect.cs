/*
 * SABase variant that adds a Delay value and a DontOverride flag.
 */
using UnityEngine;

public class SAEffect : SABase
{
    public float Delay;

    public bool DontOverride;
}
