/*
 * Curl tool variant whose Init targets the afro transition hair factor.
 */
using UnityEngine;

public class ToolAfro : ToolCurlStraightenFrizz
{
    public override void Init()
    {
        base.Init();
		hairFactorTarget = HairType.afroFactorToTransitionAt;
    }
}
