/*
 * Inspector-set colour, gradient, variance and placement data for one hair location, plus cached
 * object and renderer references.
 */
using UnityEngine;

public class HairInfo : MonoBehaviour
{
    public HairLocationEnum hairLocation;

    public Color32 rootColor;

    public Gradient rootToTipGradient;

    public int hairVariance;
    public bool isBackHair, isInnerHair;

    [HideInInspector]
    public GameObject thisGameObject;

    [HideInInspector]
    public Renderer thisRenderer;
}
