/*
 * Keeps one skinned mesh holding every hair of a character as a quad strip, two vertices per line
 * point, each hair in its own slice of the shared vertices, colors and uvs arrays. Init must run
 * first. GenerateHairMesh then sizes the arrays and creates the mesh. RasterizeHair smooths each
 * dirty hair's control points, interpolates line points through precomputed Lagrange weights and
 * widens them into vertex pairs. Changes are flagged through the SetDirty methods, and
 * UpdateHairMesh, called once per frame, uploads only flagged channels. Unsetup frees meshes and
 * material.
 */
using UnityEngine;
using System;
using Unity.IL2CPP.CompilerServices;

[RequireComponent(typeof(SkinnedMeshRenderer))]
public class HairRenderer : MasterBehaviour 
{
    public SkinnedMeshRenderer skinnedMesh;
    public Material material;
    private Material _materialInstance;
    private Character _character;
    public Color hairShadowColor;

    [System.NonSerialized]
    public Vector3[] vertices;

    [System.NonSerialized]
    public Color32[] colors;

    [System.NonSerialized]
    public Color32[] rootColors;

    [System.NonSerialized]
    public Color32[] rootColorsTmp;

    [System.NonSerialized]
    public Vector2[] uvs;

    [System.NonSerialized]
    public Vector2[] uvs2;

    private bool _meshSwitch = true;

    private int _switchedFrame = -1;

    private DoubleBufferedMesh _meshA, _meshB;

    /// <summary>
    /// Pairs a mesh with the frame stamps of its last vertex, colour and UV uploads; -1 means never
    /// uploaded.
    /// </summary>
    class DoubleBufferedMesh
    {
        public Mesh mesh;

        public int colourUpdateFrame = -1;
        public int uvsUpdateFrame = -1;
        public int verticesUpdateFrame = -1;

        public DoubleBufferedMesh(Mesh mesh)
        {
            this.mesh = mesh;
        }
    }

    /// <summary>
    /// Frame stamps of the latest flagged change per channel. They start at 0 while the mesh stamps
    /// start at -1, so the first update uploads every channel even if nothing was flagged.
    /// </summary>
    private int _verticesUpdateFrame = 0;
    private int _colorsUpdateFrame = 0;
    private int _uvsUpdateFrame = 0;
    private int _frameUpdated = 0;

    private bool _isDirtyVertices = false;
    private bool _isDirtyColors = false;
    private bool _isDirtyUvs = false;

    private DoubleBufferedMesh doubleBufferedMesh
    {
        get
        {
            return _meshA;
        }
    }

    public override void Init()
    {
        if (skinnedMesh == null)
        {
            skinnedMesh = GetComponent<SkinnedMeshRenderer>();
        }
        else
        {
            if (skinnedMesh.sharedMaterial == null && material != null)
            {
                skinnedMesh.sharedMaterial = material;
            }
        }


        if (Application.isPlaying)
        {
            // In play mode the serialized material is replaced by a copy of the shared final hair
            // material, so the per-character settings below affect only this renderer.
            material = HS3LockFilterManager.Instance.finalHairMaterial;

            material = new Material(material);

            material.SetColor("_ShadowColor", hairShadowColor);
            material.SetFloat("_CharacterScale", trans.lossyScale.x);
            // Without a Game instance the renderer is in character select, which supplies its own
            // alpha cutoff and texture.
            if (Game.Instance == null)
            {
                material.SetFloat("_Cutoff", HS3LockFilterManager.Instance.finalAlphaCutOffInCharacterSelect);
                material.mainTexture = MainMenuManager.Instance.hairTexture;
            }
            skinnedMesh.sharedMaterial = material;
            // Kept so Unsetup can destroy the copy.
            _materialInstance = material;
        }
    }

	public void GenerateHairMesh(Character character)
	{
        _character = character;

		int numHairs = character.characterHairs.hairCount;

		int pointsPerHair = SharedGameState.numberOfPointsPerHair;
		// Each line point becomes a left and a right vertex: 100 hairs of 10 points give 2000
		// vertices.
		int pointsPerShaft = pointsPerHair * 2;
		int hairMeshVertexCount = character.characterHairs.hairCount * pointsPerShaft;
		// Three indices per vertex, which covers the two triangles (six indices) written per
		// point.
		int numTrisInHair = hairMeshVertexCount * 3;

		this.vertices = new Vector3[hairMeshVertexCount];
		this.uvs = new Vector2[hairMeshVertexCount];
		this.uvs2 = new Vector2[hairMeshVertexCount];

		this.colors = new Color32[hairMeshVertexCount];
		this.rootColors = new Color32[numHairs];
		this.rootColorsTmp = new Color32[numHairs];

		bool unitySkinning = CharacterHairsSkinning.doUnitySkinning;
		int bonesPerHair = unitySkinning ? 4 : 1;

		int[] tris = new int[numTrisInHair];
		Vector3[] normals = new Vector3[hairMeshVertexCount];
		Transform[] bones = new Transform[numHairs * bonesPerHair];
		Matrix4x4[] bindposes = new Matrix4x4[numHairs * bonesPerHair];
		BoneWeight[] boneWeights = new BoneWeight[hairMeshVertexCount];
		// One BoneWeight value is reused: it is reset for each hair and copied into every vertex
		// of that hair.
		BoneWeight boneWeight = new BoneWeight();
		int meshPointId = 0;

		for (int h = 0; h < numHairs; h++)
		{
			//Make sure Last left and last right is top of hair
			int leftIndex = h * pointsPerHair - 1;
			int rightIndex = h * pointsPerHair - 1;

			Transform globalTransform = character.characterHairs.hairs[h].transform;

			Vector2 hairWorldPosition = globalTransform.position;

			boneWeight.weight0 = 1;
			boneWeight.weight1 = 0;
			boneWeight.weight2 = 0;
			boneWeight.weight3 = 0;

			//hair bone == hair id
			boneWeight.boneIndex0 = h;
			boneWeight.boneIndex1 = 0;
			boneWeight.boneIndex2 = 0;
			boneWeight.boneIndex3 = 0;

			// With Unity skinning each hair is bound to four skinning bones starting at hairId ×
			// 4, weighted from the skinning weight table. Each bind pose maps the hair's local
			// space into that bone's space.
			if (unitySkinning)
			{
				float[] boneWeights01 = character.characterHairs.hairSkinning.boneWeights;
				int boneID = character.characterHairs.hairs[h].hairId * 4;

				boneWeight.weight0 = boneWeights01[boneID];
				boneWeight.weight1 = boneWeights01[boneID + 1];
				boneWeight.weight2 = boneWeights01[boneID + 2];
				boneWeight.weight3 = boneWeights01[boneID + 3];
				boneWeight.boneIndex0 = boneID;
				boneWeight.boneIndex1 = boneID + 1;
				boneWeight.boneIndex2 = boneID + 2;
				boneWeight.boneIndex3 = boneID + 3;

				for (int i = 0; i < 4; i++)
				{
					bindposes[boneID + i] =
							character.characterHairs.hairSkinning.bones[boneID + i].worldToLocalMatrix *
							globalTransform.localToWorldMatrix;
				}

			}
			int hairVertId = 0;
			for (int i = 0; i < pointsPerHair; i++)
			{
				// meshPointId counts points across all hairs, so vertId is this point's left
				// vertex in the whole mesh.
				int vertId = meshPointId * 2;
				if (i < pointsPerShaft - 1)
				{
					// From the second point on, two triangles join the previous pair to this one;
					// for example, point 1 of hair 0 has vertId 2 and writes (0,1,2) and (2,1,3)
					// at indices 3 to 8. The first point of each hair writes nothing, so its six
					// slots stay 0. They form empty triangles, and hairs stay unconnected.
					if (i > 0)
					{
						int index = (vertId - 1) * 3;

						tris[index] = vertId - 2;
						tris[index + 1] = vertId - 1;
						tris[index + 2] = vertId;

						tris[index + 3] = vertId;
						tris[index + 4] = vertId - 1;
						tris[index + 5] = vertId + 1;
					}

					// uv.x runs from 0 at the root to 1 at the tip, and uv.y is 0 on the left
					// vertex and 1 on the right. uv2.y divides by pointsPerHair, so with 10 points
					// the tip gets 0.9.
					uvs[vertId] = uvs[vertId + 1] = new Vector2(hairVertId / (float)(pointsPerHair - 1), 0f);
					uvs2[vertId] = uvs2[vertId + 1] = new Vector2(0f, hairVertId / (float)pointsPerHair);
					uvs[vertId + 1].y = 1f;
					boneWeights[vertId] = boneWeights[vertId + 1] = boneWeight;
					// Initial colours come from the hair's line points, the same value on both
					// vertices of a pair.
					colors[vertId] = colors[vertId + 1] = character.characterHairs.hairs[h].customLineRenderer.points[hairVertId].color;
					hairVertId++;
				}
				meshPointId++;
			}
            if (!unitySkinning)
            {
                // Without Unity skinning each hair is its own bone. Its bind pose is its inverse
                // times its own matrix, which is the identity, so vertices are in the hair's local
                // space.
                bones[h * bonesPerHair] = globalTransform;
                bindposes[h * bonesPerHair] = globalTransform.worldToLocalMatrix * globalTransform.localToWorldMatrix;
            }
		}

		Mesh mesh = new Mesh();

        mesh.name = gameObject.name;

		mesh.vertices = vertices;
		mesh.boneWeights = boneWeights;
		mesh.uv = uvs;
		mesh.uv2 = uvs2;
		mesh.triangles = tris;
		mesh.bindposes = bindposes;
		mesh.colors32 = colors;
        // Flags the mesh for frequent updates, since vertices are re-uploaded while hairs move.
        mesh.MarkDynamic();
        
		mesh.RecalculateBounds();
		mesh.RecalculateNormals();
		mesh.OptimizeIndexBuffers();

        _meshA = new DoubleBufferedMesh(mesh);

		skinnedMesh.sharedMesh = mesh;
		skinnedMesh.updateWhenOffscreen = true;
		// bonesPerHair is 1 or 4 here, giving Bone1 or Bone4.
		skinnedMesh.quality = (bonesPerHair == 1)
                    ? SkinQuality.Bone1
                    : (bonesPerHair == 2) ? SkinQuality.Bone2 : SkinQuality.Bone4;
        skinnedMesh.bones = unitySkinning ? character.characterHairs.hairSkinning.bones : bones;

		skinnedMesh.receiveShadows = false;
		skinnedMesh.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

		// Hair dirtying system requires _lagrangeFactors. Populate it.
		InitializeLagrange();
	}

	public void UpdateHairMesh()
	{
		// A second call in one frame is only logged; the update still runs.
		if (_frameUpdated == Time.frameCount)
		{
			Debug.Log("The UpdateHairMesh in HairRenderer should never be set more than once each frame.", gameObject);
		}

		UpdateHairVertices();
		UpdateHairColors();
		UpdateHairUvs();
		_frameUpdated = Time.frameCount;
	}

    public void SetDirtyVertices()
    {
        _isDirtyVertices = true;
    }

	public void SetDirtyColors()
	{
		_isDirtyColors = true;
	}

    public void SetDirtyUvs()
    {
        _isDirtyUvs = true;
    }

    private void UpdateHairVertices()
    {
        if (_isDirtyVertices)
        {
            _verticesUpdateFrame = Time.frameCount;
            _isDirtyVertices = false;
        }

        // Uploads when the stamp differs from the mesh's, that is once for each frame in which
        // vertices were flagged.
        if (doubleBufferedMesh.verticesUpdateFrame != _verticesUpdateFrame)
        {
            doubleBufferedMesh.mesh.vertices = vertices;
            doubleBufferedMesh.verticesUpdateFrame = _verticesUpdateFrame;
            skinnedMesh.sharedMesh = doubleBufferedMesh.mesh;
        }
    }

    private void UpdateHairColors()
	{
		if (_isDirtyColors)
		{
			_colorsUpdateFrame = Time.frameCount;
			_isDirtyColors = false;
		}

		if (doubleBufferedMesh.colourUpdateFrame != _colorsUpdateFrame)
		{
			// factor is the vertex count per hair; 10 points give 20, so hair 3's root pair is at
			// 60 and 61.
			int factor = (colors.Length / rootColorsTmp.Length);
			// Root colours go into each hair's first vertex pair only for the upload and are
			// restored afterwards. The shared colors array keeps the line colours while the mesh
			// shows rootColors.
			for (int i = 0; i < rootColors.Length; i++)
			{
				int index = factor * i;
				rootColorsTmp[i] = colors[index];
				colors[index] = colors[index + 1] = rootColors[i];
			}

			doubleBufferedMesh.mesh.colors32 = colors;

			doubleBufferedMesh.colourUpdateFrame = _colorsUpdateFrame;
			skinnedMesh.sharedMesh = doubleBufferedMesh.mesh;

			for (int i = 0; i < rootColors.Length; i++)
			{
				int index = factor * i;
				// Both entries of the pair get the saved value of the first.
				colors[index] = colors[index + 1] = rootColorsTmp[i];
			}
		}
	}

	private void UpdateHairUvs()
	{
        if (_isDirtyUvs)
        {
            _uvsUpdateFrame = Time.frameCount;
            _isDirtyUvs = false;
        }

	    if (doubleBufferedMesh.uvsUpdateFrame != _uvsUpdateFrame)
        {
            doubleBufferedMesh.mesh.uv2 = uvs2;
            doubleBufferedMesh.mesh.uv = uvs;
            doubleBufferedMesh.uvsUpdateFrame = _uvsUpdateFrame;
            skinnedMesh.sharedMesh = doubleBufferedMesh.mesh;
        }

    }

    private float[,] _lagrangeFactors;
    private float[,] _lagrangeMustache;
    public void InitializeLagrange()
    {
        // Precomputes cubic Lagrange basis weights for nodes 0, 0.33, 0.66 and 1, one row per line
        // point at x = i / pointsPerHair, so each point is a weighted sum of the control points.
        // Mustache rows use half the step and so cover x from 0 to just under 0.5. At x = 0 the
        // weights are 1, 0, 0, 0.
        int pointsPerHair = SharedGameState.numberOfPointsPerHair;
        _lagrangeFactors = new float[pointsPerHair, 4];
        _lagrangeMustache = new float[pointsPerHair, 4];
        float[] xvals = new float[4];
        xvals[0] = 0f;
        xvals[1] = 0.33f;
        xvals[2] = 0.66f;
        xvals[3] = 1f;
        float x = 0, dx = 1f / pointsPerHair;
        float xMustache = 0, dxMustache = dx * 0.5f;
        float sum;
        for (int i = 0; i < pointsPerHair; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                sum = 1f;
                float sumMustache = 1f;
                for (int k = 0; k < 4; k++)
                {
                    // Basis product: the factor (x - x_k) / (x_j - x_k) for every other node k.
                    if (j != k) sum = sum * (x - xvals[k]) / (xvals[j] - xvals[k]);
                    if (j != k) sumMustache = sumMustache * (xMustache - xvals[k]) / (xvals[j] - xvals[k]);
                }
                _lagrangeFactors[i, j] = sum;
                _lagrangeMustache[i, j] = sumMustache;
            }
            x += dx;
            xMustache += dxMustache;
        }
    }

    /// <summary>
    /// In IL2CPP builds these options drop divide-by-zero, null and bounds checks here.
    /// lengthOfLineRenderer must not exceed numberOfPointsPerHair, hairPointsCount must not exceed
    /// 4, and each hair's indexOffset slice must lie inside vertices.
    /// </summary>
    [Il2CppSetOption(Option.DivideByZeroChecks, false)]
    [Il2CppSetOption(Option.NullChecks, false)]
    [Il2CppSetOption(Option.ArrayBoundsChecks, false)]
    public void RasterizeHair(float deltaTime)
    {
        Hair[] hairs = _character.characterHairs.hairs;
        int len = hairs.Length;
        // Clamped to 0..1 because it is used as a lerp factor.
        float frameDeltaTime = Mathf.Clamp01(deltaTime);
        for (int i = 0; i < len; i++)
        {
            Hair hair = hairs[i];
            // Forced hairs always run; dirty ones run only while visible.
            if (hair.forceRasterisation || (hair.hairIsDirty && !hair.customLineRenderer.isInvisible))
            {
                deltaTime = frameDeltaTime;
                // A factor of 1 snaps the smoothed points straight to their targets.
                if (hair.isShaved || hair.forceRasterisation)
                {
                    deltaTime = 1f;
                }
                hair.forceRasterisation = false;

                #region Smooth
                for (int j = 0; j < hair.lerpedP.Length; ++j)
                {
                    hair.lerpedP[j] = Vector2.LerpUnclamped(hair.lerpedP[j], hair.p[j], deltaTime);
                }
                #endregion

                #region Change root color on the fly
                // The first control point's direction sets the factor passed to UpdateRootColor:
                // pointing up (y = 1) gives 0, sideways 0.5, straight down 1. Back hair always
                // gets 1.
                Vector2 hairDir = hair.lerpedP[1].normalized;
                if (!hair.isBackHair)
                {
                    float baldnessFactor = (-hairDir.y + 1) * 0.5f;
                    
                    hair.UpdateRootColor(baldnessFactor);
                }
                else
                {
                    hair.UpdateRootColor(1f);
                }
                #endregion

                #region Calculate
                Vector3 pCur = new Vector3(0, 0, 0);
                bool braid = (hair.hairType == HairTypeEnum.Braid);
                Vector2 v1 = Vector2.zero;
                Vector2 v0 = Vector2.zero;
                float[,] lagrange = hair.isMustache ? _lagrangeMustache : _lagrangeFactors;
                for (int j = 0; j < hair.lengthOfLineRenderer; ++j)	// render through only the points we want
                {
                    pCur.x = 0; pCur.y = 0;
                    // The root point stays at the origin, and control point 0 never contributes;
                    // later points sum points 1 onward with their basis weights.
                    if (j > 0)
                    {
                        int hairPointsCount = hair.hairPointsCount;
                        for (int k = 1; k < hairPointsCount; ++k)
                        {
                            float multiplier = lagrange[j, k];
                            pCur.x += hair.lerpedP[k].x * multiplier;
                            pCur.y += hair.lerpedP[k].y * multiplier;
                        }
                    }

                    // Every point shifts back along the hair's direction by 0.04, halved for
                    // beards, not at all for mustaches, and 1.1 times for afros.
                    Vector2 randomSpread = hairDir * 0.04f;
                    if (hair.isBeard) { randomSpread *= 0.5f; }
                    else if (hair.isMustache) { randomSpread *= 0f; }
                    if (hair.hairType == HairTypeEnum.Afro) randomSpread *= 1.1f;
                    float growthFactor = 0.0011f;
                    if (hair.isShaved) { growthFactor = 0f; }
                    pCur.x -= randomSpread.x;
                    pCur.y -= randomSpread.y;

                    //Store length data in 3rd component.
                    pCur.z = j * growthFactor * hair.length;
                    // Braids get extra depth past the first 20% of points, up to 1.5 times at the
                    // tip. With 10 points, j = 6 gives (6 - 2) / 8 = 0.5 and a multiplier of 1.25.
                    if (braid)
                    {
                        float braidDepthFactor = 0f;
                        if (j > hair.lengthOfLineRenderer * 0.2f)
                        {
                            braidDepthFactor = (j - hair.lengthOfLineRenderer * 0.2f) / (hair.lengthOfLineRenderer*0.8f);
                        }
                        pCur.z *= Mathf.Lerp(1f, 1.5f, braidDepthFactor);
                    }
                    // v1 is set at point 1 and moves that point to 0.01 from the origin along the
                    // root-to-point direction. The same offset is added to every later point, so
                    // the strand starts right beside its root. Shaved hair keeps v1 at zero.
                    if (j == 0) { v0.x = pCur.x; v0.y = pCur.y; }
                    else if (j == 1 && !hair.isShaved)
                    {
                        v1.x = pCur.x - v0.x;
                        v1.y = pCur.y - v0.y;
                        v1.Normalize();
                        v1 *= 0.01f;
                        v1.x = v1.x - pCur.x;
                        v1.y = v1.y - pCur.y;
                    }
                    pCur.x += v1.x;
                    pCur.y += v1.y;

                    //Finalize
                    hair.customLineRenderer.points[j].position = pCur;
                }
                #endregion

                CustomLineRenderer lineRenderer = hair.customLineRenderer;
                Vector3[] rendHairVerts = lineRenderer.hairRenderer.vertices;
                CustomLineVertex[] _points = lineRenderer.points;

                #region Render
                Vector3 prevNormal = Vector3.zero;
                Vector3 line = Vector3.zero;
                Vector3 normal = Vector3.zero;
                int pointCount = lineRenderer.vertexCount;
                int indexOffsetLeft = lineRenderer.indexOffset;
                float widthBake = lineRenderer.width * lineRenderer.widthMultiplier;
                Vector3 gradient2D = Vector3.zero;

                // Each point gets a left and a right vertex, offset along the sum of the previous
                // and current segment normals rescaled to length widthBake. The first point has no
                // previous normal and uses its own segment's.
                for (int j = 0; j < pointCount - 1; j++)
                {
                    line.x = _points[j + 1].position.x - _points[j].position.x;
                    line.y = _points[j + 1].position.y - _points[j].position.y;

                    // Normals are not normalized before summing, so the longer neighbouring
                    // segment weighs more in the bend direction.
                    normal.x = line.y;
                    normal.y = -line.x;

                    gradient2D.x = prevNormal.x + normal.x;
                    gradient2D.y = prevNormal.y + normal.y;

                    float distBetweenVert = Mathf.Sqrt(gradient2D.x * gradient2D.x + gradient2D.y * gradient2D.y);
                    float independentHairWidth = widthBake / distBetweenVert;

                    // While the grow factor is positive, width pulses along the hair with a sine
                    // over time, scaled between 0.8 and 0.8 + factor. The factor decays by one
                    // unit per second, and after that the width is unscaled.
                    if (lineRenderer.animateSinusoidalGrowFactor > 0f)
                    {
                        float blend = (1f + Mathf.Sin(Game.time * 12 + hair.length * (lineRenderer.randomWidthGrow01 + 1f) - j)) * 0.5f;
                        independentHairWidth *= 0.8f + blend * lineRenderer.animateSinusoidalGrowFactor;
                    }
                    gradient2D.x *= independentHairWidth;
                    gradient2D.y *= independentHairWidth;

                    int index = indexOffsetLeft + j * 2;

                    rendHairVerts[index].x = _points[j].position.x - gradient2D.x;
                    rendHairVerts[index].y = _points[j].position.y - gradient2D.y;
                    rendHairVerts[index].z = _points[j].position.z;

                    rendHairVerts[index + 1].x = _points[j].position.x + gradient2D.x;
                    rendHairVerts[index + 1].y = _points[j].position.y + gradient2D.y;
                    rendHairVerts[index + 1].z = _points[j].position.z;

                    prevNormal.x = normal.x;
                    prevNormal.y = normal.y;
                }
                lineRenderer.animateSinusoidalGrowFactor = Mathf.MoveTowards(lineRenderer.animateSinusoidalGrowFactor, 0, Game.deltaTime);
                int lastIndex = pointCount - 2;

                // The tip has no next segment, so it reuses the last segment's normal, normalized
                // to widthBake. Its pair sits at indexOffset + 2 × (pointCount - 1).
                normal.x = line.y;
                normal.y = -line.x;

                float invertDist = 1f / Mathf.Sqrt(normal.x * normal.x + normal.y * normal.y);
                normal.x *= invertDist * widthBake;
                normal.y *= invertDist * widthBake;

                int lastIndex2 = (pointCount - 2) * 2 + 2 + indexOffsetLeft;
                int point = pointCount - 1;

                rendHairVerts[lastIndex2].x = _points[point].position.x - normal.x;
                rendHairVerts[lastIndex2].y = _points[point].position.y - normal.y;
                rendHairVerts[lastIndex2].z = _points[point].position.z;
                lastIndex2++;
                rendHairVerts[lastIndex2].x = _points[point].position.x + normal.x;
                rendHairVerts[lastIndex2].y = _points[point].position.y + normal.y;
                rendHairVerts[lastIndex2].z = _points[point].position.z;
                #endregion

                // Colours are not flagged here.
                lineRenderer.hairRenderer.SetDirtyVertices();
                lineRenderer.hairRenderer.SetDirtyUvs();

            #region Dirty Control
            // dirtyFrames lets a hair keep smoothing for several frames. A snapped hair (factor 1,
            // which includes any frame of one second or more) is finished at once.
            --hair.dirtyFrames;
                if (hair.dirtyFrames <= 0 || deltaTime == 1f)
                {
                    hair.dirtyFrames = 0;
                    hair.hairIsDirty = false;
                }
                #endregion
            }
        }
    }

    public override void Unsetup()
	{
        // Only in play mode: releases the shared arrays and destroys the buffered meshes, the mesh
        // on the renderer and the material copy made in Init.
        if (Application.isPlaying)
        {
            vertices = null;
            colors = null;
            uvs = null;
            uvs2 = null;
            rootColors = null;
            rootColorsTmp = null;

            if (_meshA != null)
            {
                Destroy(_meshA.mesh);
                _meshA.mesh = null;
            }

            if (_meshB != null)
            {
                Destroy(_meshB.mesh);
                _meshB.mesh = null;
            }

            Destroy(skinnedMesh.sharedMesh);
            if (_materialInstance != null) { Destroy(_materialInstance); }
            _materialInstance = null;
            material = null;
        }
	}
}
