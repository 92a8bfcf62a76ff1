// A foam or shampoo sprite pinned to one line point of a strand (world position kept by
// HairAttachedParticlesManager.UpdatePositions). Removed ones shrink (and fly off) before the manager drops them.
using UnityEngine;

public class HairAttachedParticle
{
	/// <summary>
	/// Compared with the squared 2D distance in
	/// HairAttachedParticlesManager.PositionWillRemoveParticle, so a radius of 0.15 is stored as
	/// 0.0225.
	/// </summary>
	public static float minDistToRemoveSqr = 0.15f * 0.15f;

	const float bounceDuration = 0.3f;
	const float removeDuration = 0.25f;
	const float moveAwaySpeed = 2f;

	public HairAttachedParticleType type;
	public Hair hair;
	public int pointIndex;
	public int hairPointIndex;
	public Vector3 position;
	public Vector4 uvStartEnd;
	public Color32 color = new Color32(255, 255, 255, 255);
	public float size;
	public float scale = 1f;
	public bool removing;

	private Vector3 _velocity;
	private float _bounceTime = -1f;

	public HairAttachedParticle(Hair hair, int pointIndex, Vector4 uvStartEnd, HairAttachedParticleDescriptor descriptor)
	{
		this.hair = hair;
		// pointIndex is clamped to the strand's last line point, so 40 on a 30-point line becomes
		// 29; hairPointIndex on the next line is computed from the argument before clamping.
		this.pointIndex = Mathf.Clamp(pointIndex, 0, hair.customLineRenderer.vertexCount - 1);
		hairPointIndex = pointIndex / hair.hairPointsCount;
		this.uvStartEnd = uvStartEnd;
		type = descriptor.particleType;
		size = descriptor.size;
		// Sets position right away, so the sprite is placed before its first UpdatePosition.
		FollowHair();
	}

	public void Bounce()
	{
		_bounceTime = 0f;
	}

	public void Paint(Color32 paintColor)
	{
		// Only the rgb changes; the sprite keeps its current alpha.
		paintColor.a = color.a;
		color = paintColor;
	}

	public void Remove()
	{
		removing = true;
	}

	public void RemoveMovingAwayFrom(Vector3 worldPosition)
	{
		removing = true;
		Vector3 away = position - worldPosition;
		// z is zeroed so the sprite drifts in the xy plane at moveAwaySpeed; if the sprite sits
		// exactly on worldPosition, normalized gives zero and it only shrinks.
		away.z = 0f;
		_velocity = away.normalized * moveAwaySpeed;
	}

	// Returns false once the particle is gone.
	public bool UpdatePosition(float deltaTime)
	{
		// A particle with no hair is treated as removed. Scale falls by deltaTime/0.25 each call,
		// so from 1 it reaches 0 after 0.25 s, and false tells the manager to drop it.
		if (removing || hair == null)
		{
			removing = true;
			position += _velocity * deltaTime;
			scale = Mathf.MoveTowards(scale, 0f, deltaTime / removeDuration);
			return scale > 0f;
		}

		FollowHair();
		if (_bounceTime >= 0f)
		{
			_bounceTime += deltaTime;
			// Scale follows a half sine wave that peaks at 1.3 at 0.15 s and returns to 1 at 0.3
			// s. After that, -1 turns the bounce off.
			scale = _bounceTime < bounceDuration ? 1f + 0.3f * Mathf.Sin(_bounceTime / bounceDuration * Mathf.PI) : 1f;
			if (_bounceTime >= bounceDuration)
			{
				_bounceTime = -1f;
			}
		}
		return true;
	}

	void FollowHair()
	{
		CustomLineRenderer line = hair.customLineRenderer;
		// line.points are in the strand's local space, so the point is carried into world space
		// through the line's transform.
		position = line.transform.TransformPoint(line.points[pointIndex].position);
	}
}
