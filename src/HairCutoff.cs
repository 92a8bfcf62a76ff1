/*
 * Turns the tip of a cut hair into a falling mesh piece. HairCutOffInfo.SetHairCutOffInfo copies
 * the vertices from the cut point to the tip out of the character's shared hair renderer arrays
 * into its own buffers and builds a triangle strip. Animate then takes a pooled HairCutoff, whose
 * StartAnimating emits particles, places the piece at the hair, uploads the buffers through
 * CopyDataToMesh and starts a fall with spin. Update moves the piece under gravity each frame
 * until it drops below y = -2. Then the info's buffers are released and the behaviour returns to
 * its pool.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class HairCutOffInfo
{
    public CustomLineRenderer lineRenderer;
    public Vector3 cutDirection;
    public Vector3 cutPosition;
    public float cutLength;
    public bool isBackHair;
    public bool isFacialHair;
    public bool isShaved;
    public float wetFactor;
    public HairTypeEnum hairType;
    public EffectType effectType;

    private Vector3[] _verts = null;
    private Color32[] _colors = null;
    private Vector2[] _uvs = null;
    private Vector2[] _uvs2 = null;

    private List<int> _tris = null;

    private int _numVertsInArray;

    [NonSerialized]
    public bool isFree = true;

    public HairCutOffInfo()
    {
        _verts = null;
        _colors = null;
        _uvs = null;
        _uvs2 = null;
        _tris = null;
    }

    public bool SetHairCutOffInfo(Hair hair, Vector3 cutDirection, int cutIndex)
    {
        this.cutDirection = cutDirection;
        this.hairType = hair.hairType;
        this.effectType = hair.effectType;
        this.lineRenderer = hair.customLineRenderer;
        this.isBackHair = hair.isBackHair;
        this.isFacialHair = hair.isBeard || hair.isMustache;
        this.wetFactor = hair.wetFactor;
        this.isShaved = hair.isShaved;

        if (lineRenderer == null)
        {
            return false;
        }

        // The cut must leave at least one segment: with vertexCount 10, any cutIndex of 9 or more
        // becomes 8.
        if (cutIndex >= lineRenderer.vertexCount - 1)
        {
            cutIndex = lineRenderer.vertexCount - 2;
        }

        int cutLineVertStart = cutIndex * 2;
        int shaftVertCount = lineRenderer.vertexCount * 2;

        if (hair.trans == null || lineRenderer.points == null || lineRenderer.hairRenderer == null)
        {
            return false;
        }

        this.cutPosition = hair.trans.TransformPoint(lineRenderer.points[cutIndex].position);

        Vector3[] rendHairVerts = lineRenderer.hairRenderer.vertices;
        Color32[] rendHairColors = lineRenderer.hairRenderer.colors;
        Vector2[] rendHairUvs = lineRenderer.hairRenderer.uvs;
        Vector2[] rendHairUvs2 = lineRenderer.hairRenderer.uvs2;

        if (rendHairColors == null || rendHairUvs == null || rendHairUvs2 == null || rendHairVerts == null)
        {
            return false;
        }

        int indexOffsetLeft = lineRenderer.indexOffset;
        // Counts the vertices from the cut line to the tip. For example, vertexCount 10 (20
        // vertices) and cutIndex 4 give start 8 and 12 tip vertices. A count of 2 or less becomes
        // 3, and a count of 20 or more becomes 19.
        int numTipVerts = shaftVertCount - cutLineVertStart;

        if (numTipVerts <= 2)
        {
            numTipVerts = 3;
        }
        else if (numTipVerts >= shaftVertCount)
        {
            numTipVerts = shaftVertCount - 1;
        }
        _numVertsInArray = numTipVerts;

        // Length scales with the share of vertices kept: 12 of 20 gives 0.6 of hair.length.
        this.cutLength = hair.length * ((float)numTipVerts / shaftVertCount);

        // Buffers are sized for a whole hair and allocated only when missing, so they are reused
        // across cuts until Destroy clears them. Only the first numTipVerts entries are filled.
        if (_verts == null)
        {
            _verts = new Vector3[shaftVertCount];
            _colors = new Color32[shaftVertCount];
            _uvs = new Vector2[shaftVertCount];
            _uvs2 = new Vector2[shaftVertCount];
            _tris = new List<int>((shaftVertCount - 2) * 3);
        }

        if (_tris == null)
        {
            return false;
        }

        _tris.Clear();

        int ii = 0;
        for (int i = 0; i < numTipVerts; i++)
        {
            int index = i + indexOffsetLeft + cutLineVertStart;
            _verts[i] = rendHairVerts[index];
            _colors[i] = rendHairColors[index];
            _uvs[i] = rendHairUvs[index];
            _uvs2[i] = rendHairUvs2[index];

            // Each vertex except the last two starts one triangle of the strip, so 12 vertices
            // give 10 triangles. Odd ones reverse the winding so every triangle faces the same
            // way.
            if (i < numTipVerts - 2)
            {
                if (i % 2 != 0)
                {
                    _tris.Add(ii + 2);
                    _tris.Add(ii + 1);
                    _tris.Add(ii);
                }
                else
                {
                    _tris.Add(ii);
                    _tris.Add(ii + 1);
                    _tris.Add(ii + 2);
                }
                ii++;
            }
        }

        if (_colors.Length > 2)
        {
            // The cut-end pair takes the colour of the third vertex.
            _colors[0] = _colors[1] = _colors[2];
        }

        return true;
    }

    public void CopyDataToMesh(Mesh _mesh)
    {
        // Reads the buffers directly, so SetHairCutOffInfo must have succeeded first. The whole
        // arrays are uploaded, but the triangles reference only the filled part.
        if (_tris.Count % 3 == 0)
        {
            _mesh.vertices = _verts;
            _mesh.colors32 = _colors;
            _mesh.uv = _uvs;
            _mesh.uv2 = _uvs2;
            _mesh.SetTriangles(_tris, 0);
        }
    }

    public Color32 GetHairColor()
    {
        // Picks one filled vertex at random; the int overload of Range excludes the upper bound.
        return _colors[UnityEngine.Random.Range(0, _numVertsInArray)];
    }

    public void Animate()
    {
        // If no piece is returned, nothing is animated.
        HairCutoff hairCutoff = Game.Instance.hairTypeManager.GetHairCutoff();
        if (hairCutoff != null)
        {
            hairCutoff.StartAnimating(this);
        }
    }

    public void Destroy()
    {
        lineRenderer = null;
        // Marks the info reusable and drops the buffers, so the next SetHairCutOffInfo allocates
        // fresh ones.
        isFree = true;
        _verts = null;
        _tris = null;
        _colors = null;
        _uvs = null;
        _uvs2 = null;
    }
}


public class HairCutoff : PoolableBehaviour<HairCutoff>
{
    public MeshRenderer rend;
    public MeshFilter meshFilter;

    /// <summary>
    /// Created in Start only when the filter has no shared mesh yet.
    /// </summary>
    private Mesh _mesh = null;

    HairCutOffInfo _hairCutOffInfo;
    AnimationCurve _fallOffCurve;

    float _animateStartTime;
    Vector3 _velocity;
    float _gravity = 20f;
    Quaternion _originalRotation;
    float _rotationAngle;
    bool _initiated;

    public void Start()
    {
        _fallOffCurve = Game.Instance.curveManager.hairCutOffFallCurve;

        if (meshFilter.sharedMesh == null)
        {
            _mesh = new Mesh();
            meshFilter.sharedMesh = _mesh;
        }

        _initiated = true;
    }

    public void StartAnimating(HairCutOffInfo hairCutOffInfo)
    {
        if (!_initiated)
        {
            // A piece taken from the pool may not have run Start yet, and the mesh and fall curve
            // come from it.
            Start();
        }

        EffectType type = hairCutOffInfo.effectType;
        Color color = hairCutOffInfo.GetHairColor();
        // Depth lies in 0 to 0.5 for facial hair and in 0.5 to 1 otherwise.
        float randomDepth = UnityEngine.Random.Range(0f, 0.5f);

        if (!hairCutOffInfo.isFacialHair)
        {
            //if hair is not facial hair then we need to make it appear right side of regular
            //hair-effects
            randomDepth += 0.5f;
        }

        // Lerp clamps cutLength to 0..1 and the int Range excludes its maximum. For example,
        // cutLength 0.6 gives floor(3.4) = 3 and a count of 1 or 2, and a floor of 1 yields 1.
        int count = UnityEngine.Random.Range(1, Mathf.FloorToInt(Mathf.Lerp(1f, 5f, hairCutOffInfo.cutLength)));
        if (!hairCutOffInfo.isShaved)
        {
            Vector3 randomOffset = new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f), 0);
            // Colour is scaled by 1 - wetFactor on every channel, alpha included, so wetter hair
            // emits darker, fainter particles.
            Game.Instance.particleEffectsManager.Emit(type, hairCutOffInfo.cutPosition + randomOffset, count, color * (1f - hairCutOffInfo.wetFactor), randomDepth);
        }

        gameObject.SetActive(true);
        _hairCutOffInfo = hairCutOffInfo;
        _animateStartTime = Time.time;

        _rotationAngle = UnityEngine.Random.value;

        // With no cut direction the spin goes either way (-0.5 to 0.5). Otherwise it turns against
        // the sign of the cut's x, and Mathf.Sign treats 0 as positive.
        if (_hairCutOffInfo.cutDirection.sqrMagnitude == 0)
        {
            _rotationAngle -= 0.5f;
        }
        else
        {
            _rotationAngle *= -Mathf.Sign(_hairCutOffInfo.cutDirection.x);
        }

        // Scaled to degrees, 60 plus 30 per unit of cut strength: value 0.5 with direction (1,0,0)
        // gives -0.5 × 90 = -45.
        _rotationAngle *= 60f + 30f * _hairCutOffInfo.cutDirection.magnitude;

        // Velocity is the cut direction limited to a length of at most 1 to 2, plus 3 to 4 upward
        // and up to 1 more along its x sign, capped at 4 overall.
        _velocity = Vector3.ClampMagnitude(_hairCutOffInfo.cutDirection, 1f + UnityEngine.Random.value);
        _velocity.y += 3f + UnityEngine.Random.value;
        _velocity.x += UnityEngine.Random.value * Mathf.Sign(_velocity.x);

        _velocity = Vector3.ClampMagnitude(_velocity, 4f);

        gameObject.transform.position = _hairCutOffInfo.lineRenderer.transform.position + Vector3.forward * (_hairCutOffInfo.isBackHair ? -0.1f : 0.1f);

        _originalRotation = _hairCutOffInfo.lineRenderer.transform.rotation;
        gameObject.transform.rotation = _originalRotation;
        _hairCutOffInfo.CopyDataToMesh(_mesh);
        // Reuses the character's hair material, the copy made in HairRenderer.Init.
        rend.material = _hairCutOffInfo.lineRenderer.hairRenderer.material;
    }

    void Update()
    {
        float time = Time.time - _animateStartTime;
        float t = _fallOffCurve.Evaluate(time);

        // A gravity of 20 units per second squared is integrated step by step each frame.
        _velocity += Vector3.down * (_gravity) * Time.deltaTime;
        Vector3 newPos = transform.position + _velocity * Time.deltaTime;

        transform.position = newPos;

        // LerpAngle clamps its factor, so the spin grows linearly over the first second and then
        // holds at _rotationAngle.
        transform.rotation = _originalRotation * Quaternion.AngleAxis(Mathf.LerpAngle(0, _rotationAngle, time), Vector3.forward);

        // Below y = -2 the piece is finished.
        if (newPos.y < -2f)
        {
            RemoveMe();
        }
    }

    void RemoveMe()
    {
        gameObject.SetActive(false);
        // Inactive objects receive no Update, so this runs once per fall.
        _hairCutOffInfo.Destroy();
        _hairCutOffInfo = null;
        Free();
    }
}
