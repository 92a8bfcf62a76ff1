// Stand-in for PlaygroundSplines.PlaygroundSpline (Polyfied's Particle Playground spline): a chain of cubic Bézier
// segments. points holds the control points in the object's local space, 3 per segment plus 1
// (node, handle, handle, node, ...). UpdateSpline caches them in world space (the plug-in evaluates from a cache so
// that worker threads need no Transform); GetPoint and GetVelocity evaluate that cache at t in 0..1 over the whole
// spline, filling it first if it is empty.
using UnityEngine;

namespace PlaygroundSplines
{
	public class PlaygroundSpline : MonoBehaviour
	{
		public Vector3[] points = new Vector3[] { new Vector3(1f, 0f, 0f), new Vector3(2f, 0f, 0f), new Vector3(3f, 0f, 0f), new Vector3(4f, 0f, 0f) };

		[System.NonSerialized]
		Vector3[] _worldPoints;

		// The flag of the plug-in's call is accepted; the cache is always rebuilt.
		public void UpdateSpline(bool force)
		{
			_worldPoints = new Vector3[points.Length];
			for (int i = 0; i < points.Length; i++)
			{
				_worldPoints[i] = transform.TransformPoint(points[i]);
			}
		}

		public Vector3 GetPoint(float t)
		{
			int i = Segment(ref t);
			float u = 1f - t;
			return u * u * u * _worldPoints[i] + 3f * u * u * t * _worldPoints[i + 1] + 3f * u * t * t * _worldPoints[i + 2] + t * t * t * _worldPoints[i + 3];
		}

		// The derivative d/dt within the segment (world units per unit of segment time).
		public Vector3 GetVelocity(float t)
		{
			int i = Segment(ref t);
			float u = 1f - t;
			return 3f * u * u * (_worldPoints[i + 1] - _worldPoints[i]) + 6f * u * t * (_worldPoints[i + 2] - _worldPoints[i + 1]) + 3f * t * t * (_worldPoints[i + 3] - _worldPoints[i + 2]);
		}

		// Index of the first control point of t's segment; t becomes the time within that segment.
		int Segment(ref float t)
		{
			if (_worldPoints == null || _worldPoints.Length != points.Length)
			{
				UpdateSpline(true);
			}
			int segments = (_worldPoints.Length - 1) / 3;
			if (t >= 1f)
			{
				t = 1f;
				return (segments - 1) * 3;
			}
			t = Mathf.Clamp01(t) * segments;
			int i = (int)t;
			t -= i;
			return i * 3;
		}
	}
}
