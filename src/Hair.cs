/*
 * Simulates and renders one strand of hair as a few 2D control points in `p`, which `UpdateMesh`
 * turns into the line renderer's vertices by Lagrange interpolation. `InstallInTarget` must run
 * first: it sizes the point arrays, fetches the hair type manager that the type setters use, and
 * sets a default type. `InitialCalculations` then lays the strand out and applies its visuals.
 * Each frame `UpdateHair` runs growth, bounce or the falling-back ("go down") motion, in that
 * priority, and then `UpdatePositions`, which only sets dirty flags. `EffectsUpdate` plays the
 * cut-off and particle effects queued by other calls, and drives the pop-transition width and
 * sound set up by `StartPopTransition`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.IL2CPP.CompilerServices;
using UnityEngine;
using UnityEngine.Serialization;
using Random = System.Random;

[Serializable]
public class Hair : MonoBehaviour
{
    public CustomLineRenderer customLineRenderer;

    /// <summary>
    /// Assigned in InstallInTarget; every hair type setter calls into it, so setting a type before
    /// InstallInTarget fails on a null reference.
    /// </summary>
    private HairTypeManager _hairTypeManager;

    [NonSerialized] public Character character;

    /// <summary>
    /// Count of rendered points, copied from SharedGameState; UpdateMesh writes exactly this many
    /// renderer points.
    /// </summary>
    public int lengthOfLineRenderer;

    public int hairId;

    public float length;
    /// <summary>
    /// Captured in Start together with the two fields below, and restored by SetNaturalHair.
    /// </summary>
    private float _originalLength;
    private HairType _originalHairType;
    private float _originalHairTypeFactor;

    private HairTypeEnum _hairType;

    private HairType _hairTypeData;

    /// <summary>
    /// Receives the old value each time the hairType setter changes the type;
    /// UpdateHairTypeBasedOnCut returns to it when a braid is cut.
    /// </summary>
    private HairTypeEnum _prevHairType;

    private HairTypeEnum _targetHairType;

    private HairType _targetHairTypeData;

    public float hairTypeFactor; //0 to 1 gradually interpolates between straight to whatever, afroFactorToTransitionAt makes transition slower and to Afro prop

    private float _zpos;

    /// <summary>
    /// Clamped to 0..0.4 by UpdateColors; it darkens the root toward black and lowers vertex alpha.
    /// </summary>
    public float wetFactor;
    /// <summary>
    /// Set to 60 when a particle attaches; RemoveAllShampooMovingAwayFrom acts only while it is
    /// negative.
    /// </summary>
    public float shampooFactor;
    /// <summary>
    /// Multiplied by 8 to pick the shaved frame, so 0..1 maps to frames 0..8.
    /// </summary>
    public float shaveFactor;

    public float baseWidth;

    public float width; //width factor changes based on length

    public bool isShaved;

    public bool isPainted;


    /// <summary>
    /// Length of the current go-down animation; goDownFramesLeft counts down from it, and the ratio
    /// of the two gives animation progress.
    /// </summary>
    private int _goDownTotalFrames;

    public bool wasGrabbedLastFrame;

    public float grabbedTime;

    public bool isBackHair;

    /// <summary>
    /// Once the hair is cut shorter than this while painted, the paint is dropped.
    /// </summary>
    [NonSerialized] public float minLengthToRootPainted = float.PositiveInfinity;

    [NonSerialized]
    public int hairPointsCount = 4;

    private int _lagrangeDegree = 4;

//Particles per Hair
    public List<HairAttachedParticle> attachedParticles = new List<HairAttachedParticle>(8);
    public List<Accessory> accessories = new List<Accessory>();

    /// <summary>
    /// Negative infinity makes Game.time minus this infinite, so no pop window is active until
    /// StartPopTransition sets a real start.
    /// </summary>
    private float _popAnimationStartTime = float.NegativeInfinity;

    public float hairGrowStartAnimationTime = -1;

    /// <summary>
    /// Control points in local space with p[0] at the root; ResetHair lays them straight along +y.
    /// </summary>
    public Vector2[] p;
    public Vector2[] lerpedP;

    /// <summary>
    /// Per-point push: x acts sideways and positive y acts along the strand. GoDownStraight uses it
    /// and decays it by 0.8 per call.
    /// </summary>
    public Vector2[] deltaP;

    /// <summary>
    /// Ensures HideVerts runs only once per period of invisibility.
    /// </summary>
    private bool _hiddenHairMesh;

    public Vector2 pushDirec;

    public bool pulling;

    public NeighborInfo leftHairInfo;
    public NeighborInfo rightHairInfo;

    public bool neighbourHairUpdate;

    public HairColor hairColor;

    /// <summary>
    /// Shared by all hairs, so pops across the head rise in pitch together; lastSoundPopFrame
    /// throttles them to one sound every few frames.
    /// </summary>
    static float popCrescendoPitch = 0f;
    static int lastSoundPopFrame = 0;

    public float maxLength;

    private GameObject _particleObject;
    private GameObject _dropParticleObject;

    /// <summary>
    /// A bounce lasts 10 frames: frames 10 to 6 stretch the last segment and frames 5 to 1 shrink
    /// it back.
    /// </summary>
    private int _bounceFrame;

    /// <summary>
    /// A pending cut-off animation. It is played and cleared at the next EffectsUpdate.
    /// </summary>
    private HairCutOffInfo _hairCuttOffInfo;
    public AttachedParticleInfo particleInfo;

    /// <summary>
    /// Each UpdateHair call with frames left adds 0.005 to length.
    /// </summary>
    public int growFrame;

    public float[] distances;

    private static readonly Color32 _blackColor32 = new Color32(0, 0, 0, 255);

    public bool isBeard;

    public bool isMustache;

    public bool isInnerHair;

    public HairLocationType locationType;

    public Vector2 deltaLocalTouch;

    public int touchDownFrames;

    /// <summary>
    /// InstallInTarget draws it between 0.5 and 1, and it scales pop delays, pop width and the curl
    /// factor set after a cut.
    /// </summary>
    public float uniqueRandom01; //A unique random number, used for consistently random behaviours

    private float _popAnimationDuration;
    private AnimationCurve _popAnimationCurve;

    private bool _doPopSound;

    public float hairBandStartAnimationTime;

    public int hairBandClosestIndex;

    //Pre-allocated arrays
    public Vector2[] hairBandOriginalLocalPos;
    public Vector2[] hairBandModifiedLocalPos;

    public bool braidHair;

    public Vector3 braidTouchWorldPos;

    [NonSerialized] public float hairMovementTime;
    [NonSerialized] public bool hairIsDirty;
    [NonSerialized] public bool forceRasterisation;
    public int dirtyFrames;

    /// <summary>
    /// Converts world down into this hair's local space for the gravity terms in the go-down
    /// methods.
    /// </summary>
    public SafeTransform trans = new SafeTransform();

    public Random rand = new Random();

    /// <summary>
    /// Between 0.8 and 1; it varies how strongly each afro strand pulls back toward its root.
    /// </summary>
    private float _randGoDown;

    public EffectType effectType
    {
        get { return _hairTypeData.hairCutEffectType; }
    }

    public HairTypeEnum hairType
    {
        get { return _hairType; }
        // Looks up new type data only when the type changes or no data is cached yet, and saves
        // the old type in _prevHairType first.
        set
        {
            if (value != _hairType || _hairTypeData == null)
            {
                _prevHairType = _hairType;
                _hairType = value;
                _hairTypeData = _hairTypeManager.GetHairType(_hairType);
            }
        }
    }

    public HairTypeEnum prevHairType
    {
        get { return _prevHairType; }
        // Unlike hairType, this always overwrites the previous and current types together, so
        // afterwards both are equal.
        set
        {
            _prevHairType = value;
            _hairType = value;
            _hairTypeData = _hairTypeManager.GetHairType(value);
        }
    }

    public HairTypeEnum targetHairType
    {
        get { return _targetHairType; }
        set
        {
            // Leaving a braid for any other target type clears braidHair.
            if (value != _targetHairType || _targetHairTypeData == null)
            {
                if (braidHair && value != HairTypeEnum.Braid)
                {
                    braidHair = false;
                }

                _targetHairType = value;
                _targetHairTypeData = _hairTypeManager.GetHairType(_targetHairType);
            }
        }
    }

    public int goDownFramesLeft { get; private set; }

    public int goDownTotalFrames
    {
        get { return _goDownTotalFrames; }
        // Setting the total also restarts the countdown at the same value.
        set
        {
            goDownFramesLeft = value;
            _goDownTotalFrames = value;
        }
    }

    /// <summary>
    /// Sets up the strand: point arrays, manager, flags, width, colour, random factors and default
    /// type. The width parameter shadows the field, hence this.width.
    /// </summary>
    public void InstallInTarget(GameObject target, float _length, float width, Color32 rootColor,
        Gradient rootToTipGradient, float hairVariance, bool beard, bool mustache, bool isFacial, bool isInnerHair)
    {
        // When no point array exists yet, this allocates the arrays and lays the points out
        // straight.
        SetHairPoints(hairPointsCount);

        _hairTypeManager = HairTypeManager.Instance;

        this.isBeard = beard;
        this.isMustache = mustache;
        this.isInnerHair = isInnerHair;

        lengthOfLineRenderer = SharedGameState.numberOfPointsPerHair;

        customLineRenderer.width = width;

        customLineRenderer.hairHighlightChannelFactor = isMustache || isBeard ? 0 : 1;

        // Each stubble animation row spans 8 frames of 8/256, which is 0.25 of the texture; a
        // beard (index 1) gets offset 0.25 and a mustache (index 2) gets 0.5.
        const float frameSize = 8 / 256f;
        const float frameCount = 8;
        var animIndex = isMustache ? 2 : (isBeard ? 1 : (hairType == HairTypeEnum.Afro ? 3 : 0));

        customLineRenderer.stubbleTypeUVOffset = frameSize * frameCount * animIndex;

        length = _length;

        maxLength = length;

        hairColor = new HairColor(rootColor, rootToTipGradient, hairVariance);

        baseWidth = width;
        this.width = width;

        uniqueRandom01 = UnityEngine.Random.Range(0.5f, 1f);

        _randGoDown = UnityEngine.Random.Range(0.8f, 1f);

        // Defaults to Straight only when no type data has been cached, keeping any type assigned
        // earlier.
        if (_hairTypeData == null)
        {
            hairType = HairTypeEnum.Straight;
        }

        locationType = isMustache || isBeard ? HairLocationType.Vellus : HairLocationType.Scalp;
    }

    /// <summary>
    /// Order matters: the straight layout comes first, then segments are capped, then the dirty
    /// flags are set, and only then are curl frame and width applied from the type.
    /// </summary>
    public void InitialCalculations()
    {
        hairIsDirty = true;
        dirtyFrames = 1;
        ResetHair();
        LimitLength();
        UpdatePositions();
        UpdateVisualsBasedOnHairTypeFactor();
    }


    public void Start()
    {
        _originalLength = length;
        // When the strand starts as a braid, the type from before the braid is stored, so
        // SetNaturalHair never restores a braid.
        if (_hairTypeData.hairType == HairTypeEnum.Braid)
        {
            _originalHairType = _hairTypeManager.GetHairType(_prevHairType);
        }
        else
        {
            _originalHairType = _hairTypeData;
        }

        _originalHairTypeFactor = hairTypeFactor;
    }

    public void SetLagrangeDegree(int degreeNum)
    {
        _lagrangeDegree = degreeNum;
    }

    public void SetHairPoints(int count)
    {
        hairPointsCount = count;
        // Resamples the old points and distances onto the new count. Other per-point arrays start
        // fresh at zero.
        var prevArray = this.p;       
        var prevDistances = this.distances;

        p = new Vector2[count];
        deltaP = new Vector2[count];
        lerpedP = new Vector2[count];
        distances = new float[count];
        hairBandOriginalLocalPos = new Vector2[count];
        hairBandModifiedLocalPos = new Vector2[count];

        if (prevArray != null)
        {
            // Maps new index i to old position i*old/new. Example: 4 to 8 points gives factor 0.5,
            // and i=3 lerps halfway between old points 1 and 2. When shrinking from 8 to 4, i=3
            // takes old point 6.
            var newArrayLerpFactor = (float) prevArray.Length / hairPointsCount;
            for (int i = 0; i < hairPointsCount; i++)
            {
                float lerpFactor = newArrayLerpFactor * i % 1f;
                int nearestPrevIndex = Mathf.FloorToInt(newArrayLerpFactor * i);
                // At the last old point there is nothing past it, so that point is reused to keep
                // the index in range.
                int nextPrevIndex = nearestPrevIndex == prevArray.Length - 1 ? nearestPrevIndex : nearestPrevIndex + 1;
                p[i] = Vector2.Lerp(prevArray[nearestPrevIndex], prevArray[nextPrevIndex], lerpFactor);
                if (prevDistances != null)
                {
                    distances[i] = Mathf.Lerp(prevDistances[nearestPrevIndex], prevDistances[nextPrevIndex], lerpFactor);
                }
            }
        }
        else
        {
            // With no previous points, the strand is laid straight instead.
            ResetHair();
        }
    }

    public void UpdateAnimatedWidth(float sinusoidalFactor = 0f)
    {
        customLineRenderer.animateSinusoidalGrowFactor = sinusoidalFactor;
    }

    private void DeanimateWidthUpdate()
    {
        if (width != baseWidth)
        {
            // The step size is frames left divided by total frames, so the width approaches
            // baseWidth more slowly as the countdown ends.
            width = Mathf.MoveTowards(width, baseWidth, (float) goDownFramesLeft / goDownTotalFrames);
            customLineRenderer.width = width;
        }
    }

	#region UpdatePos
    [Il2CppSetOption(Option.NullChecks, false)]
    [Il2CppSetOption(Option.ArrayBoundsChecks, false)]    
    [Il2CppSetOption(Option.DivideByZeroChecks, false)]
    public void UpdatePositions()
    {
        if (customLineRenderer.isInvisible)
        {
            if (!_hiddenHairMesh)
            {
                _hiddenHairMesh = true;
                // Pushes the vertices to depth -42 for back hair and 42 for other hair, and
                // flattens point depth. The dirty flags are then cleared so no rebuild happens
                // while hidden.
                customLineRenderer.HideVerts(isBackHair ? -42 : 42);
                dirtyFrames = -1;
                hairIsDirty = false;
                forceRasterisation = true;
                for (int i = 0; i < customLineRenderer.points.Length; i++)
                {
                    customLineRenderer.points[i].position.z = 0;
                }
            }

            return;
        }

        _hiddenHairMesh = false;
        hairIsDirty = true;
        dirtyFrames = 3;
    }
    
    [Il2CppSetOption(Option.NullChecks, false)]
    [Il2CppSetOption(Option.ArrayBoundsChecks, false)]    
    [Il2CppSetOption(Option.DivideByZeroChecks, false)]    
    public void UpdateMesh()
    {
        var percentOfLine = 0f;
        var step = 1f / lengthOfLineRenderer;

        //Prefab and Light point at different Z direction so we move this offsetat depth as well
        var normalizedP1 = p[1].normalized;

        if (!isBackHair)
        {
            // Maps the direction of the first segment to 0..1: pointing straight down (y=-1) gives
            // 1 and pointing up gives 0. That value blends the root toward the renderer's first
            // colour.
            var baldnessFactor = (-normalizedP1.y + 1) * .5f;
            UpdateRootColor(baldnessFactor);
        }
        else
        {
            UpdateRootColor(1f);
        }

        // Shifts the whole strand back 0.04 along its first segment. Beards use half of that and
        // mustaches use none.
        Vector2 offset = normalizedP1 * .04f;
        if (isBeard)
        {
            offset *= .5f;
        }
        else if (isMustache)
        {
            offset *= 0f;
        }

        // Steps depth along the strand by 0.0011 per point, scaled by length. Shaved hair stays
        // flat.
        var offsetAtDepth = .0011f;
        if (isShaved)
        {
            offsetAtDepth = 0;

            if (isMustache)
            {
                step *= 0.5f; // for rendering RLE
            }
        }

        var point = new Vector3(0, 0, 0);
        for (int i = 0; i < lengthOfLineRenderer; i++)
        {
            point.x = 0;
            point.y = 0;

            if (i > 0)
            {
                // For unshaved hair, point 1 sits a fixed 0.04 units along the strand whatever the
                // length; later points then advance by step from there.
                if (!isShaved && i < 2)
                {
                    percentOfLine = i * .04f / length;
                }

                int HowMuchPointIMaxGonaIterate = hairPointsCount;
                float t0 = 0;
                float step2 = 1f / (HowMuchPointIMaxGonaIterate - 1f);
                float ti = step2;

                // Node 0 is skipped because its term would add nothing while it sits at the
                // origin, where ResetHair places it. Points at exactly (0,0) are skipped for the
                // same reason.
                for (int nodeIndex = 1; nodeIndex < HowMuchPointIMaxGonaIterate; nodeIndex++)
                {
                    Vector2 P = p[nodeIndex];
                    float Li = 1;

                    if (P.x != 0 || P.y != 0)
                    {
                        for (int j = 0; j < HowMuchPointIMaxGonaIterate; j++)
                        {
                            if (nodeIndex != j)
                            {
                                // t0 walks through every node's parameter, including the node's
                                // own, which is only excluded from the product.
                                Li *= (percentOfLine - t0) / (ti - t0);
                            }

                            // Once t falls on another node, this basis is zero, so the remaining
                            // factors are skipped.
                            if (Li == 0)
                            {
                                break;
                            }

                            t0 += step2;
                        }

                        t0 = 0;
                        point.x += P.x * Li;
                        point.y += P.y * Li;
                    }
                    ti += step2;
                }
            }

            point.x -= offset.x;
            point.y -= offset.y;
            point.z = i * offsetAtDepth * length;
            if (hairType == HairTypeEnum.Braid)
            {
                // Braids get up to 1.5 times the depth toward the tip; Mathf.Lerp clamps t, so the
                // first 20% of the strand keeps a factor of 1.
                point.z *= Mathf.Lerp(1, 1.5f, (i - lengthOfLineRenderer * 0.2f) / (lengthOfLineRenderer * 0.8f));
            }

            customLineRenderer.points[i].position = point;
            percentOfLine += step;
        }

        hairIsDirty = false;
    }
	#endregion
    
    public void UpdateRootColor(float factor)
    {
        if (isShaved)
            return;

        // The blend is unclamped, so a factor outside 0..1 would extrapolate; UpdateMesh passes
        // values in 0..1.
        var color = Color32.LerpUnclamped(hairColor.rootColor, customLineRenderer.hairRenderer.colors[customLineRenderer.indexOffset], factor);

        if (wetFactor > 0)
        {
            color = Color32.LerpUnclamped(color, _blackColor32, wetFactor);
        }

        customLineRenderer.SetRootColor(color);
    }

    public void UpdateHairTypeBasedOnCut()
    {
        forceRasterisation = true;
        // Only braids react to a cut: they pop out and return to the type they had before. A
        // non-straight type gets a factor of 0.55 to 0.6 from uniqueRandom01.
        if (_hairTypeData.hairType == HairTypeEnum.Braid)
        {
            StartPopTransition(false);
            hairType = _prevHairType;
            if (hairType == HairTypeEnum.Straight)
            {
                hairTypeFactor = 0;
            }
            else
            {
                hairTypeFactor = 0.5f + uniqueRandom01 * 0.1f;
            }
        }
    }

    public void UpdateVisualsBasedOnHairTypeFactor(bool updateMesh = false)
    {
        // Braids always get highlights; other beard and mustache hair gets none.
        customLineRenderer.hairHighlightChannelFactor = hairType != HairTypeEnum.Braid && (isMustache || isBeard) ? 0 : 1;
        if (isShaved)
        {
            customLineRenderer.SetShavedFrame((int) (shaveFactor * 8));
        }
        else
        {
            const int afroType = 3;
            const int braidType = 2;
            const int wavyType = 1;
            const int straightType = 0;

            var hairTypeIndex = hairType == HairTypeEnum.Afro ? afroType : (hairType == HairTypeEnum.Wavy ? wavyType : (hairType == HairTypeEnum.Braid ? braidType : straightType));
            // Each type owns a row of 64 curl frames. Example: Wavy at factor 0.5 gives 31 + 64 =
            // 95, while Straight is always frame 0.
            var curlFrame = (int) (hairTypeFactor * 63) + hairTypeIndex * 64;
            if (hairType == HairTypeEnum.Straight)
            {
                curlFrame = 0;
            }
            
            //Transition hair types
            var popTransitionedHair = _hairTypeData.popTransition;
            if (popTransitionedHair)
            {
                // Above the threshold, pop-transitioned hair shows the first frame of its own row.
                // Below it, the curl is taken from the straight row when the previous type was
                // Curly, otherwise from the wavy row.
                if (hairTypeFactor > HairType.afroFactorToTransitionAt) // animate afro last
                {
                    curlFrame = hairTypeIndex * 64;
                }
                else
                {
                    if (popTransitionedHair)//data transition between wavy and straight
                    {
                        hairTypeIndex = _prevHairType == HairTypeEnum.Curly ? straightType : wavyType;
                    }
                    else
                    {
                        hairTypeIndex = _targetHairType == HairTypeEnum.Curly ? straightType : wavyType;
                    }
                    
                    curlFrame = (int) (hairTypeFactor * 63) + hairTypeIndex * 64;
                }
            }

            customLineRenderer.SetCurlFrame(curlFrame);
        }

        UpdateHairWidthBasedOnLength(updateMesh);
    }

    public void UpdateHairWidthBasedOnLength(bool updateMesh = false)
    {
        if (isShaved)
        {
            customLineRenderer.SetWidthMultiplier(1f);
        }
        else
        {
            // Factor*4 is clamped by Lerp, so from a factor of 0.25 up the type's full width
            // limits apply, and at 0 the limits are ±10 with a multiplier of 1.
            var hairTypeWidthModifier = _hairTypeData.GetHairWidthModifier(this);
            float widthMin = Mathf.Lerp(-10f, hairTypeWidthModifier.widthMin, hairTypeFactor * 4);
            float widthMax = Mathf.Lerp(10f, hairTypeWidthModifier.widthMax, hairTypeFactor * 4);
            float widthMultiplier = Mathf.Lerp(1f, hairTypeWidthModifier.widthMultiplier, hairTypeFactor * 4);
            width = customLineRenderer.GetWidthMultiplierWithMinMaxWidthOf(widthMultiplier, widthMin, widthMax);
            // Without a Game instance, the curve is replaced by factor*2, which Lerp clamps at 1
            // from a factor of 0.5 up.
            var widthInTime = Game.Instance == null ? (hairTypeFactor * 2) : Game.Instance.curveManager.hairWidthChangeCurve.Evaluate(hairTypeFactor);

            float widthInDuration = 0;
            float time = Game.time - _popAnimationStartTime;
            // During a pop window the width gets a bonus of length/maxLength * uniqueRandom01 *
            // curve value, so longer strands swell more.
            if (_popAnimationCurve != null && time > 0 && time <= _popAnimationDuration)
            {
                widthInDuration += length / maxLength * uniqueRandom01 * _popAnimationCurve.Evaluate(time);
            }

            customLineRenderer.SetWidthMultiplier(Mathf.Lerp(1f, width, widthInTime) + widthInDuration);
        }

        if (updateMesh)
        {
            UpdatePositions();
        }
    }

    public void UpdateColors()
    {
        // Clamps wetness to 0..0.4, so alpha stays between 255 and 153.
        if (wetFactor > 0.4f)
        {
            wetFactor = 0.4f;
        }
        else if (wetFactor < 0)
        {
            wetFactor = 0f;
        }

        var alpha = (byte) (255 * (1 - wetFactor));

        for (int i = 0; i < customLineRenderer.vertexCount; i++)
        {
            // Each rendered point has two adjacent colour entries. Both get the first entry's
            // colour with the new alpha.
            int indexPos = customLineRenderer.indexOffset + i * 2;
            Color32 color = customLineRenderer.hairRenderer.colors[indexPos];
            color.a = alpha;
            customLineRenderer.hairRenderer.colors[indexPos] = color;
            customLineRenderer.hairRenderer.colors[indexPos + 1] = color;
        }

        customLineRenderer.hairRenderer.SetDirtyColors();
    }

    /// <summary>
    /// Averages each channel of color1 with color2 plus the offset, then caps at 1 only. Example:
    /// 0.2 and 0.6 with offset 0.2 gives 0.5.
    /// </summary>
    public Color32 CombineColors(Color color1, Color color2, float colorOffset, float dt)
    {
        float r = 0.5f;
        color1.r = (color1.r * (1 - r)) + ((color2.r + colorOffset) * r);
        color1.g = (color1.g * (1 - r)) + ((color2.g + colorOffset) * r);
        color1.b = (color1.b * (1 - r)) + ((color2.b + colorOffset) * r);
        if (color1.r > 1) color1.r = 1;
        if (color1.g > 1) color1.g = 1;
        if (color1.b > 1) color1.b = 1;
        return color1;
    }

    #region Curling Hair types

    public void CutOffHairFromIndex(Vector3 cutDirection = default(Vector3), int hairIndex = -1)
    {
        // Only the first cut request is kept until EffectsUpdate plays it.
        if (_hairCuttOffInfo == null)
        {
            _hairCuttOffInfo = Game.Instance.hairTypeManager.GetHairCutoffInfo(this, cutDirection, hairIndex);
        }
    }

    public void PlayHairCutOff()
    {
        _hairCuttOffInfo.Animate();
        _hairCuttOffInfo = null;
    }

    public void PlayParticle()
    {
        // The pending info is cleared even when conversion gives no particle, so a failed
        // attachment is not retried.
        var attachedParticle = particleInfo.ToAttachedParticle();
        //Remove attachment
        particleInfo = null;

        if (attachedParticle != null)
        {
            attachedParticles.Add(attachedParticle);
            shampooFactor = 60f;
        }
    }

    public void AddParticleAtIndex(int index, Vector4 uvStartEnd, HairAttachedParticleDescriptor descriptor)
    {
        if (particleInfo == null)
        {
            var typeAttachedParticlesCount = 0;
            // Converts the index into a control-point index (for example 9 with 4 points gives 2).
            // At most 4 particles of one type are allowed per point, and only one request can be
            // pending.
            var hairPointIndex = index / hairPointsCount;
            for (int i = 0; i < attachedParticles.Count; i++)
            {
                var attachedParticle = attachedParticles[i];

                if (attachedParticle.type == descriptor.particleType && attachedParticle.hairPointIndex == hairPointIndex)
                {
                    typeAttachedParticlesCount++;
                }
            }

            if (typeAttachedParticlesCount < 4)
            {
                particleInfo = Game.Instance.hairAttachedParticlesManager.GetParticleInfo(this, index, uvStartEnd, descriptor);
            }
        }
    }

	
	#region LimitLength	
    [Il2CppSetOption(Option.NullChecks, false)]
    [Il2CppSetOption(Option.ArrayBoundsChecks, false)]    
    [Il2CppSetOption(Option.DivideByZeroChecks, false)]    
    public void LimitLength(float lengthMultiplier = 1f)
    {
        var maximumDistance = length * lengthMultiplier;
        for (int i = 0; i < hairPointsCount - 1; i++)
        {
            var pointDistance = Vector2.Distance(p[i], p[i + 1]);
            if (pointDistance > .25f * maximumDistance)
            {
                p[i + 1] = p[i] + (p[i + 1] - p[i]) * (.25f * maximumDistance / pointDistance);
            }
            
            // Afro segments from the third onward are also stretched toward a fifth of the
            // maximum. lengthFactor rises from 0 at 20% of maxLength to 1 at 40%. Example:
            // maxLength 10 and length 3 gives 0.5.
            if (i >= 2 && hairType == HairTypeEnum.Afro && pointDistance < .2f * maximumDistance)
            {
                var lengthFactor = (length - maxLength * .2f) / (maxLength * .2f);
                p[i + 1] = p[i] + (p[i + 1] - p[i]) * Mathf.Lerp(1, (.2f * maximumDistance / pointDistance), lengthFactor);
            }
        }
    }
	#endregion


    public void PlayParticleSystemAtPosition(Vector3 position)
    {
    }

    /// <summary>
    /// Waits 0.8 seconds, then deactivates and destroys the particle object if it is still active.
    /// </summary>
    IEnumerator RemoveParticleSystem()
    {
        yield return new WaitForSeconds(0.8f);
        if (_particleObject != null && _particleObject.active)
        {
            _particleObject.SetActive(false);
            Destroy(_particleObject);
            _particleObject = null;
        }
    }

    #endregion

	#region EnsureMinimum
    [Il2CppSetOption(Option.NullChecks, false)]
    [Il2CppSetOption(Option.ArrayBoundsChecks, false)]    
    [Il2CppSetOption(Option.DivideByZeroChecks, false)]    
    public void EnsureMinimumLength()
    {
        for (int i = 0; i < hairPointsCount - 1; i++)
        {
            var pointDistance = Vector2.Distance(p[i], p[i + 1]);
            if (pointDistance < .25f * length)
            {
                var desiredRopePosition = p[i] + (p[i + 1] - p[i]) * (.25f * length / pointDistance);
                p[i + 1] += (desiredRopePosition - p[i + 1]) * Game.deltaTime * 10;
            }
        }		
    }
	#endregion

    public void StartPopTransition(bool usePopInCurve = true)
    {
        // Without a Game or curve manager, nothing starts and no sound is queued.
        var animationCurveManager = Game.Instance == null ? null : Game.Instance.curveManager;

        if (animationCurveManager != null)
        {
            var delayAnimationBasedOnUniqueRandom = 0f;
            _doPopSound = true;

            // Pop-in start is delayed up to 0.2 s (braids none) and pop-out up to 0.1 s, both from
            // uniqueRandom01, which spreads strands' start times.
            if (usePopInCurve) //Pop In
            {
                _popAnimationCurve = _hairTypeData.popInCurve;
                _popAnimationDuration = _hairTypeData.popInDuration;
                if (hairType != HairTypeEnum.Braid)
                {
                    delayAnimationBasedOnUniqueRandom = uniqueRandom01 * 0.2f;
                }
            }
            else //Pop out
            {
                _popAnimationCurve = _hairTypeData.popOutCurve;
                _popAnimationDuration = _hairTypeData.popOutDuration;
                delayAnimationBasedOnUniqueRandom = uniqueRandom01 * 0.1f;
            }
            _popAnimationStartTime = Game.time + delayAnimationBasedOnUniqueRandom;
        }
    }

    public void TryRemoveAccessoriesAboveIndex(int index)
    {
        if (attachedParticles.Count > 0)
        {
            for (int i = attachedParticles.Count - 1; i >= 0; i--)
            {
                // Particle point indices are compared against index * lengthOfLineRenderer.
                // Iterating backwards keeps RemoveAt from skipping entries.
                if (attachedParticles[i].pointIndex > index * lengthOfLineRenderer)
                {
                    attachedParticles[i].Remove();
                    attachedParticles.RemoveAt(i);
                }
            }
        }
        character.characterAccessories.TryRemoveAccessoriesOnHairAboveIndex(this, index);
    }

    public void RemoveAllShampooMovingAwayFrom(Vector3 worldPosition)
    {
        // Every particle is sent away from the position, then the list is cleared in one go.
        if (shampooFactor < 0 && attachedParticles.Count > 0)
        {
            for (int i = 0; i < attachedParticles.Count; i++)
            {
                attachedParticles[i].RemoveMovingAwayFrom(worldPosition);
            }
            attachedParticles.Clear();
        }
    }

    public void RemoveAttachedParticleAt(Vector3 pos, int particlesToRemoveMask = -1)
    {
        if (attachedParticles.Count > 0)
        {
            for (int i = attachedParticles.Count - 1; i >= 0; i--)
            {
                var attachedParticle = attachedParticles[i];
                // The mask is tested bitwise against the particle type, and the default -1 matches
                // every type. Distance is measured in x and y only.
                if ((particlesToRemoveMask & (int) attachedParticle.type) != 0 &&
                    Vector2.SqrMagnitude(pos - attachedParticle.position) < HairAttachedParticle.minDistToRemoveSqr)
                {
                    attachedParticles[i].Remove();
                    attachedParticles.RemoveAt(i);
                }
            }
        }
    }

    public void PlayShampooParticle()
    {
        if (attachedParticles.Count == 0 || isBackHair)
        {
            return;
        }

        // Emits one bubble, at the first shampoo particle only.
        for (int i = 0; i < attachedParticles.Count; i++)
        {
            var shampooParticle = attachedParticles[i];
            if (shampooParticle.type == HairAttachedParticleType.Shampoo)
            {
                Game.Instance.particleEffectsManager.Emit(EffectType.ShampooBubble, shampooParticle.position, 1);
                break;
            }
        }
    }

    public void UpdateWetParticle()
    {
        if (wetFactor > 0.35f && _dropParticleObject == null && !isBackHair)
        {
            int particleIndex;
            // Longer hair (over 1.5) drips from 70% along the rendered strand, for example point
            // 14 of 20; shorter hair drips from its tip.
            if (length > 1.5f)
            {
                particleIndex = (int) (lengthOfLineRenderer * 0.7f);
            }
            else
            {
                particleIndex = lengthOfLineRenderer - 1;
            }

            var particlePosition = customLineRenderer.transform.TransformPoint(customLineRenderer.points[particleIndex].position);
            Game.Instance.particleEffectsManager.Emit(EffectType.HairDripping, particlePosition, 1);
        }
    }

    public void ResetHair()
    {
        // Even spacing leaves the tip short of full length. Example: 4 points with length 2 gives
        // y = 0, 0.5, 1 and 1.5.
        for (int i = 0; i < hairPointsCount; i++)
        {
            p[i] = new Vector2(0, i * 1f / hairPointsCount * length);
        }
    }


    /// <summary>
    /// Relies on Start having captured the original length, type and factor. Colours are remapped
    /// at full rate (1), unlike the gradual rate in UpdateColorDuetoGrow.
    /// </summary>
    public void SetNaturalHair()
    {
        if (customLineRenderer != null && hairColor != null)
        {
            isPainted = false;
            minLengthToRootPainted = float.PositiveInfinity;
            customLineRenderer.RemapColorGrowthAtPercentage(length / _originalLength, hairColor.meshColors, 1f);
        }

        hairType = _originalHairType.hairType;
        hairTypeFactor = _originalHairTypeFactor;
    }

    public void UpdateColorDuetoGrow()
    {
        if (customLineRenderer != null && hairColor != null && !isPainted)
        {
            // Remaps at deltaTime*10 per call, so colours catch up over several frames as length
            // changes relative to the original.
            customLineRenderer.RemapColorGrowthAtPercentage(length / _originalLength, hairColor.meshColors, Game.deltaTime * 10);
        }
    }

    public void UpdateColorDueToCutAtPercentage(float percentage)
    {
        if (isPainted && length < minLengthToRootPainted)
        {
            isPainted = false;
            minLengthToRootPainted = float.PositiveInfinity;
        }

        customLineRenderer.RemapColorDueToCutAtPercentage(percentage);
    }

    public void UpdateShadowDueToLengthChange()
    {
        if(isBackHair)
            return;
        
        // Mustache shadow scales over the range above 0.2. Other hair reaches full shadow at 0.1
        // plus a quarter of maxLength; with maxLength 4 that is 1.1. Only the upper end is
        // clamped.
        var percentage = isMustache
            ? (length - 0.2f) / (maxLength - 0.2f)
            : (length - 0.1f) / (maxLength * 0.25f);

        percentage = Mathf.Min(percentage, 1.0f);
        customLineRenderer.UpdateShadow(percentage);
    }

    public void BounceHair()
    {
        // A bounce already running is not restarted. One update runs immediately.
        if (_bounceFrame <= 0)
        {
            _bounceFrame = 10;
        }

        UpdateHair();
    }

    public void EffectsUpdate()
    {
        if (_hairCuttOffInfo != null)
        {
            PlayHairCutOff();
        }

        if (particleInfo != null)
        {
            PlayParticle();
        }

        float time = Game.time - _popAnimationStartTime;
        // Widths are only refreshed inside the pop window, and each refresh also re-marks the mesh
        // dirty.
        if (time >= 0 && time < _popAnimationDuration)
        {
            UpdateHairWidthBasedOnLength(true);
        }

        if (_doPopSound)
        {
            bool isPopIn = _popAnimationCurve == _hairTypeData.popInCurve;
            // The sound flag is cleared once the start time passes even when throttled, so a
            // throttled strand stays silent for that pop.
            if (Game.time >= _popAnimationStartTime)
            {
                _doPopSound = false;
                if (Time.frameCount >= lastSoundPopFrame)
                {
                    // Random.Range with ints excludes the maximum, so the next pop is allowed 2 to
                    // 4 frames later.
                    lastSoundPopFrame = UnityEngine.Time.frameCount + UnityEngine.Random.Range(2, 5);
                    var sfx = isPopIn ? Game.Instance.audioManager.audioHub.popHair : Game.Instance.audioManager.audioHub.unPopHair;
                    // Pitch rises by 0.05 to 0.1 per pop and wraps below 0.5. Pop-in plays at 0.9
                    // plus that amount, pop-out at 1.4 minus it.
                    popCrescendoPitch = (popCrescendoPitch + UnityEngine.Random.Range(0.05f, 0.1f)) % 0.5f;
                    AudioManager.PlayEffect(sfx, 0, -1, 0.9f + (isPopIn ? popCrescendoPitch: 0.5f - popCrescendoPitch));
                }
            }
        }
    }

    public void UpdateHair()
    {
        // Growth takes priority over bouncing, and bouncing over going down; only one of them runs
        // per call.
        if (growFrame > 0)
        {
            length += 0.005f;
            growFrame--;
            EnsureMinimumLength();
            UpdatePositions();
        }
        else if (_bounceFrame > 0)
        {
            // This loop runs once, on the last segment. Five stretches of 3% followed by five
            // divisions by 1.03 return it to its original length.
            for (int i = hairPointsCount - 1; i > hairPointsCount - 2; i--)
            {
                var newPointDistance = p[i] - p[i - 1];
                if (_bounceFrame > 5)
                {
                    newPointDistance *= 1.03f;
                }
                else
                {
                    newPointDistance /= 1.03f;
                }

                p[i] = p[i - 1] + newPointDistance;
            }

            _bounceFrame--;
            UpdatePositions();
        }
        else
        {
            // The counter drops before GoDownUpdate, so the final step sees zero frames left and
            // progress 1.
            if (goDownFramesLeft > 0)
            {
                goDownFramesLeft--;
                GoDownUpdate();
                LimitLength();
                UpdatePositions();
            }
        }
    }

    #region GoDown

    public void GoDownUpdate()
    {
        if (hairType == HairTypeEnum.Afro)
        {
            GoDownAfro();
        }
        else
        {
            GoDownStraight();
        }
    }

    void GoDownAfro()
    {
        // Progress runs from 0 to 1 and is shaped by the type's fall-off curve.
        float goDownFactor = 1f - (float) goDownFramesLeft / _goDownTotalFrames;
        float delta = _hairTypeData.hairFallOffCurve.Evaluate(goDownFactor);
        Vector2 gravity = (Vector2) trans.InverseTransformDirection(Vector3.down * .012f);
        var percentLengthOffset = maxLength * .1f;
        // Gravity is zero at or below 10% of maxLength and full from 20% up, so short afro stubs
        // do not droop.
        gravity *= Mathf.Clamp01((length - percentLengthOffset) / (percentLengthOffset));

        for (int i = 1; i < hairPointsCount; i++)
        {
            // Each point is pulled 5% toward its predecessor, scaled by the random factor and
            // curve, so curls tighten back toward the root.
            p[i] += (p[i - 1] - p[i]) * 0.05f * _randGoDown * delta;
            if (i > 2)
            {
                p[i] += gravity;
            }
        }

        if (goDownFramesLeft == 0f)
        {
            deltaLocalTouch *= 0;
        }
    }

    void GoDownStraight()
    {
        Vector2 gravity = (Vector2) (trans.InverseTransformDirection(Vector3.down) * .04f);
        
        // Touch speed (squared move over deltaTime, divided by 10 and capped at 1) scales gravity.
        // When the touch has been held under 10 frames and is nearly still, hold time is used
        // instead.
        float deltaMag = Mathf.Min((deltaLocalTouch.sqrMagnitude / Game.deltaTime) / 10f, 1);
        float touchDownMag = touchDownFrames / 10f;
        float deltaFactor = touchDownMag < 1 && deltaMag < 0.1f ? touchDownMag : deltaMag; 

        gravity *= Mathf.Lerp(0f, 0.9f, deltaFactor);

        float delta = _hairTypeData.hairFallOffCurve.Evaluate(1f - (float) goDownFramesLeft / _goDownTotalFrames);

        float force = 1f;

        // Sideways push weakens by 0.2 per point from the root, and gravity by a factor of 0.75,
        // so points near the tip move less from either.
        for (int i = 1; i < hairPointsCount; i++)
        {
            Vector2 d = (p[i] - p[i - 1]).normalized;

            Vector2 perpTo = new Vector2(-d.y, d.x);

            // The along-strand part of the push is scaled by delta here and again in the update
            // below.
            Vector2 a = deltaP[i].x * perpTo + Mathf.Max(0, deltaP[i].y) * d * delta;
            a *= force;
            var dc = (p[i - 1] - p[i]) * 0.01f;

            p[i] = p[i] + (dc + gravity + a * 0.8f) * delta;
            force -= 0.2f;

            gravity *= 0.75f;

            deltaP[i] *= 0.8f;
        }

        if (goDownFramesLeft == 0f)
        {
            deltaLocalTouch *= 0;
        }
    }

    #endregion

    #region DEBUG

    public void DebugDraw()
    {
        // Draws only afro strands or strands shorter than 10% of maxLength, coloured red at the
        // root to green at the tip.
        if (hairType == HairTypeEnum.Afro || length < maxLength * 0.1f)
        {
            for (var i = 0; i < hairPointsCount - 1; i++)
            {
                Debug.DrawLine(transform.TransformPoint(p[i]), transform.TransformPoint(p[i + 1]), Color.Lerp(Color.red, Color.green, (float) i / (hairPointsCount - 2)));
            }
        }
    }

    #endregion

    #region Neighbour Ctor

    /// <summary>
    /// Pairs a neighbouring hair with a distances array.
    /// </summary>
    public class NeighborInfo
    {
        public Hair h;
        public float[] distances;
    }

    #endregion
}
