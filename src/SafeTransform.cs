using UnityEngine;

/**
	A snapshot of a Transform, taken on the main thread by Update, so the tool and hair code
	can do the transform's maths without touching the Transform.
	Update(null) keeps the previous snapshot (identity at first).
*/
public class SafeTransform
{
	public Vector3 position;
	public Matrix4x4 localToWorldMatrix = Matrix4x4.identity;

	private Matrix4x4 _worldToLocalMatrix = Matrix4x4.identity;
	private Quaternion _rotation = Quaternion.identity;

	public void Update(Transform transform)
	{
		if (transform == null)
		{
			return;
		}

		position = transform.position;
		localToWorldMatrix = transform.localToWorldMatrix;
		_worldToLocalMatrix = transform.worldToLocalMatrix;
		_rotation = transform.rotation;
	}

	public Vector3 TransformPoint(Vector3 point)
	{
		return localToWorldMatrix.MultiplyPoint3x4(point);
	}

	public Vector3 InverseTransformPoint(Vector3 point)
	{
		return _worldToLocalMatrix.MultiplyPoint3x4(point);
	}

	// Rotation only, as Transform.InverseTransformDirection.
	public Vector3 InverseTransformDirection(Vector3 direction)
	{
		return Quaternion.Inverse(_rotation) * direction;
	}
}
