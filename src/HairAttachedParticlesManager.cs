// Keeps every foam/shampoo sprite pinned to the strands (on the Game object): hands out particle requests,
// moves the sprites with their strands after skinning, drops removed ones and, with a meshFilter, draws them
// as one world-space quad mesh (uv = the sprite's atlas rect, colour = its paint).
using System.Collections.Generic;
using UnityEngine;

public class HairAttachedParticlesManager : SingleBehaviour<HairAttachedParticlesManager>
{
	public int maxParticles = 256;
	public MeshFilter meshFilter;

	[System.NonSerialized]
	public List<HairAttachedParticle> particles = new List<HairAttachedParticle>();

	private Mesh _mesh;
	private Vector3[] _vertices;
	private Vector2[] _uvs;
	private Color32[] _colors;

	public AttachedParticleInfo GetParticleInfo(Hair hair, int lineIndex, Vector4 uvStartEnd, HairAttachedParticleDescriptor descriptor)
	{
		// The cap counts particles that are still shrinking, and callers get null when it is full.
		// This method only builds a request and adds nothing to particles.
		if (particles.Count >= maxParticles)
		{
			return null;
		}

		var info = new AttachedParticleInfo();
		info.manager = this;
		info.hair = hair;
		info.lineIndex = lineIndex;
		info.uvStartEnd = uvStartEnd;
		info.descriptor = descriptor;
		return info;
	}

	public bool PositionWillRemoveParticle(Vector3 worldPosition)
	{
		for (int i = 0; i < particles.Count; i++)
		{
			HairAttachedParticle particle = particles[i];
			// Only x and y are compared. Particles that are already removing are skipped, so a
			// position touching only those returns false.
			if (!particle.removing && Vector2.SqrMagnitude((Vector2)worldPosition - (Vector2)particle.position) < HairAttachedParticle.minDistToRemoveSqr)
			{
				return true;
			}
		}
		return false;
	}

	public void UpdatePositions()
	{
		// The loop runs backwards so that RemoveAt does not skip the element that moves into the
		// freed slot.
		for (int i = particles.Count - 1; i >= 0; i--)
		{
			if (!particles[i].UpdatePosition(Game.deltaTime))
			{
				particles.RemoveAt(i);
			}
		}

		if (meshFilter != null)
		{
			UpdateMesh();
		}
	}

	void UpdateMesh()
	{
		if (_mesh == null)
		{
			// The buffers are sized once for maxParticles quads. Quad i uses vertices 4i to 4i+3
			// (bottom-left, bottom-right, top-left, top-right) and is split into triangles (0,2,1)
			// and (1,2,3). For example, quad 2 uses vertices 8 to 11 and triangle entries 12 to
			// 17.
			_vertices = new Vector3[maxParticles * 4];
			_uvs = new Vector2[maxParticles * 4];
			_colors = new Color32[maxParticles * 4];
			var triangles = new int[maxParticles * 6];
			for (int i = 0; i < maxParticles; i++)
			{
				triangles[i * 6] = i * 4;
				triangles[i * 6 + 1] = i * 4 + 2;
				triangles[i * 6 + 2] = i * 4 + 1;
				triangles[i * 6 + 3] = i * 4 + 1;
				triangles[i * 6 + 4] = i * 4 + 2;
				triangles[i * 6 + 5] = i * 4 + 3;
			}
			_mesh = new Mesh();
			_mesh.name = "HairAttachedParticles";
			_mesh.MarkDynamic();
			// Vertices are assigned before triangles because Unity checks triangle indices against
			// the current vertex count.
			_mesh.vertices = _vertices;
			_mesh.triangles = triangles;
			meshFilter.sharedMesh = _mesh;
		}

		for (int i = 0; i < maxParticles; i++)
		{
			int v = i * 4;
			if (i >= particles.Count)
			{
				// Unused slots collapse to the origin as zero-area quads. Only their vertices are
				// reset, and their uvs and colours are left as they were.
				_vertices[v] = _vertices[v + 1] = _vertices[v + 2] = _vertices[v + 3] = Vector3.zero;
				continue;
			}

			HairAttachedParticle particle = particles[i];
			// A sprite of size 0.1 at a bounce scale of 1.3 has a half extent of 0.065.
			float half = particle.size * particle.scale * 0.5f;
			Vector4 uv = particle.uvStartEnd;
			_vertices[v] = particle.position + new Vector3(-half, -half);
			_vertices[v + 1] = particle.position + new Vector3(half, -half);
			_vertices[v + 2] = particle.position + new Vector3(-half, half);
			_vertices[v + 3] = particle.position + new Vector3(half, half);
			// uvStartEnd is read as (xMin, yMin, xMax, yMax) of the sprite's atlas rect.
			_uvs[v] = new Vector2(uv.x, uv.y);
			_uvs[v + 1] = new Vector2(uv.z, uv.y);
			_uvs[v + 2] = new Vector2(uv.x, uv.w);
			_uvs[v + 3] = new Vector2(uv.z, uv.w);
			_colors[v] = _colors[v + 1] = _colors[v + 2] = _colors[v + 3] = particle.color;
		}

		_mesh.vertices = _vertices;
		_mesh.uv = _uvs;
		_mesh.colors32 = _colors;
		// The collapsed quads at the origin also count toward the recalculated bounds.
		_mesh.RecalculateBounds();
	}
}
