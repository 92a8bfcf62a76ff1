/*
 * Drives the on-screen shower handle: while a touch holds it, the handle eases toward the touch
 * and the shower particles emit. Once released, a damped spring hanging from a fixed point above
 * swings the handle back. Setup must run first, since it caches the particle emission rates and
 * the spring anchor. Tick runs every frame: it reports grab state and handle position to the
 * matching ToolShower, calls ShowerUpdate while the handle is touched, and otherwise calls
 * ShowerEnd and then UpdateWire for up to five seconds after the last drag. Three wire points
 * follow the handle with different lags and set its tilt.
 */
using UnityEngine;

public class ToolGUIShower : ToolGUI
{
	public ParticleSystem[] showeringParticles;

	/// <summary>
	/// Emission rates are read from the particle systems in Setup and restored by ShowerStart after
	/// ShowerEnd zeroes them.
	/// </summary>
	private float[] _showeringEmissionRates;

	public Transform showerHandleHead;

	private bool _showerEnabled;

	/// <summary>
	/// UpdateWire adds the full acceleration to this once per call and moves the position with a
	/// fixed 1/60 s step.
	/// </summary>
	private Vector3 _velocity;

	/// <summary>
	/// Spring anchor: the handle's x at Setup and y = 5. The spring's rest length is R.
	/// </summary>
	private Vector3 _springFixedPosition;

	private Vector3 _originalShowerLocalPosition;

	public float mass = 0.32f;

	public float k = 2.26f;

	public float b = 0.03f;

	public float R = 1.13f;

	/// <summary>
	/// Wire points: index 0 follows the handle top, while 1 and 2 drift toward the handle's x or
	/// the anchor's x. UpdateAngle tilts the handle along the line from point 0 to point 1.
	/// </summary>
	private Vector2[] _linePoints = new Vector2[3];

	private float _accelerationTime;

	private float _showerZ;

	private bool _updateWire;

	/// <summary>
	/// Seconds of spring simulation left after release. ShowerUpdate refills it to 5.
	/// </summary>
	private float _updateWireTimeLeft;

	private STTouch _touch;

	private STTouch _lastInteractedTouch;

	private ToolShower _showerTool;

	/// <summary>
	/// Cleared while dragging. UpdateWire sets it when acceleration drops below 0.1, and ShowerEnd
	/// plays the release sound only when it is false.
	/// </summary>
	private bool _isResting = true;

	private Vector3 _initialShowerHeadPosition;

	public override void Setup()
	{
		base.Setup();
		_showerTool = (Game.Instance.toolManager.ToolTypeToTool(tool) as ToolShower);
		_springFixedPosition = Vector3.up * 5f;
		_springFixedPosition.x = transform.position.x;
		_showerZ = transform.position.z;
		_originalShowerLocalPosition = showerHandleHead.parent.localPosition;
		_initialShowerHeadPosition = transform.position;
		// All three points start at the anchor, and point 1 is raised 1.5 to y = 6.5, so the
		// starting tilt angle is zero.
		_linePoints[2] = _linePoints[1] = _linePoints[0] = _springFixedPosition;
		_linePoints[2].y = _springFixedPosition.y;
		_linePoints[1].y += 1.5f;
		_velocity = Vector3.zero;
		_showeringEmissionRates = new float[showeringParticles.Length];
		for (int i = 0; i < showeringParticles.Length; i++)
		{
			_showeringEmissionRates[i] = showeringParticles[i].emissionRate;
		}
		// The spring runs for five seconds after Setup, so the handle settles from its placed
		// position.
		_updateWireTimeLeft = 5f;
		_updateWire = true;
	}

	public override void Press(STTouch touch)
	{
		base.Press(touch);
		if (touch != null)
		{
			_touch = touch;
			ShowerStart();
		}
	}

	protected override void AnimateUnselectGUI()
	{
		base.AnimateUnselectGUI();
		_touch = null;
	}

	public override void Tick()
	{
		base.Tick();
		_showerTool.showerHandleGrabbed = (_touch != null);
		_showerTool.showerHandlePosition = showerHandleHead.position;
		if (_touch != null)
		{
			// A released touch only deselects the tool here; the shower itself ends on a later
			// Tick, once _touch is null.
			if (_touch.State == STTouchState.Release)
			{
				_touch = null;
				Game.Instance.toolManager.SelectTool(ToolType.None);
			}
			else
			{
				ShowerUpdate();
			}
		}
		else
		{
			if (_showerEnabled)
			{
				ShowerEnd();
			}
			if (_updateWire)
			{
				_updateWireTimeLeft -= Time.deltaTime;
				UpdateWire();
				if (_updateWireTimeLeft <= 0f)
				{
					_updateWire = false;
				}
			}
		}
	}

	private void ShowerStart()
	{
		Vector3 touchPosition = _touch.ScreenPositionAtZ(_showerZ);
		for (int i = 0; i < showeringParticles.Length; i++)
		{
			showeringParticles[i].emissionRate = _showeringEmissionRates[i];
		}
		_lastInteractedTouch = null;
		_accelerationTime = 0f;
		_showerEnabled = true;
	}

	private void ShowerUpdate()
	{
		if (_touch != null)
		{
			for (int i = 0; i < showeringParticles.Length; i++)
			{
				ParticleSystem particleSystem = showeringParticles[i];
				if (!particleSystem.isPlaying)
				{
					particleSystem.Play();
				}
			}
			Vector3 position = transform.position;
			STTouch usedTouch = _showerTool.GetUsedTouch();
			if (usedTouch == null)
			{
				usedTouch = _touch;
			}
			if (usedTouch != _lastInteractedTouch)
			{
				// Resetting the acceleration time when the driving touch changes makes the handle
				// ramp its speed up again along the acceleration curve.
				_accelerationTime = 0f;
				_lastInteractedTouch = usedTouch;
			}
			Vector3 touchPosition = usedTouch.ScreenPositionAtZ(_showerZ);
			_accelerationTime += Game.deltaTime;
			// Each step is capped at deltaTime times the curve value for the time held, so the
			// handle catches up gradually rather than jumping to the touch.
			position = Vector3.MoveTowards(position, touchPosition, Game.deltaTime * _showerTool.showerHandleAccelerationCurve.Evaluate(_accelerationTime));
			transform.position = position;
			_linePoints[0].x = position.x;
			_linePoints[0].y = position.y + 0.16f;
			float x = position.x;
			// Each frame, point 1 closes 10% and point 2 closes 7% of its x gap to the handle, so
			// the wire trails behind. For example, point 1 at 0 with the handle at 1 moves to 0.1.
			_linePoints[1].x = _linePoints[1].x * 0.9f + x * 0.1f;
			_linePoints[2].x = _linePoints[2].x * 0.93f + x * 0.07f;
			_isResting = false;
			UpdateAngle();
			// Refilling the timer gives the spring five more seconds once the touch ends.
			_updateWire = true;
			_updateWireTimeLeft = 5f;
		}
	}

	private void ShowerEnd()
	{
		for (int i = 0; i < showeringParticles.Length; i++)
		{
			// Emission is zeroed instead of stopping the systems; ShowerUpdate keeps them playing.
			showeringParticles[i].emissionRate = 0f;
		}
		_showerEnabled = false;
		_lastInteractedTouch = null;
		if (!_isResting)
		{
			// The release sound's value is half the distance from the handle's Setup position.
			_showerTool.PlayReleaseSound(Vector3.Distance(transform.position, _initialShowerHeadPosition) * 0.5f);
		}
	}

	private void UpdateWire()
	{
		Vector3 position = trans.position;
		_linePoints[2].y = _springFixedPosition.y;
		// Between drags, the lower wire points drift back toward the anchor's x.
		_linePoints[2].x = _linePoints[2].x * 0.9f + _springFixedPosition.x * 0.1f;
		_linePoints[1].x = _linePoints[1].x * 0.96f + _springFixedPosition.x * 0.04f;
		// The spring uses the 2D distance to the anchor. With R = 1.13 and the handle 2 below the
		// anchor, stretch is 0.87, and with zero velocity acceleration.y = -9.82 + 7.0625 * 0.87 ≈
		// -3.68.
		float springLength = Vector2.Distance(_springFixedPosition, position);
		float stretch = springLength - R;
		// A zero length gives no spring direction, which avoids dividing by zero.
		float dirX = springLength == 0f ? 0f : (position.x - _springFixedPosition.x) / springLength;
		float dirY = springLength == 0f ? 0f : (position.y - _springFixedPosition.y) / springLength;
		Vector3 acceleration = Vector3.zero;
		acceleration.x = -k / mass * stretch * dirX - b / mass * _velocity.x;
		acceleration.y = -9.82f - k / mass * stretch * dirY - b / mass * _velocity.y;
		_velocity += acceleration;
		if (acceleration.magnitude < 0.1f)
		{
			_isResting = true;
		}
		else
		{
			_isResting = false;
		}
		// The new position uses velocity that already includes this call's acceleration.
		transform.position = position + _velocity * 0.016666668f;
		_linePoints[0].x = position.x;
		_linePoints[0].y = position.y + 0.16f;
		// Point 1 also leans by half a frame of velocity, so a swinging handle bends the wire.
		_linePoints[1].x = _linePoints[1].x * 0.95f + _springFixedPosition.x * 0.05f + _velocity.x * 0.008333334f;
		_linePoints[2].x = _linePoints[2].x * 0.98f + _springFixedPosition.x * 0.02f;
		UpdateAngle();
	}

	private void UpdateAngle()
	{
		// 57.2958 converts radians to degrees, and subtracting 90 makes a wire pointing straight
		// up give an angle of 0.
		float angle = Mathf.Atan2(_linePoints[1].y - _linePoints[0].y, _linePoints[1].x - _linePoints[0].x) * 57.2958f - 90f;
		// The tilt changes by at most 40.1 degrees per call.
		transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.AngleAxis(angle, Vector3.forward), 40.1f);
		// The head's parent shifts with the angle: 20 degrees moves it 0.2 in x and 0.5 in z.
		showerHandleHead.parent.localPosition = _originalShowerLocalPosition + new Vector3(angle * 0.01f, 0f, angle * 0.025f);
	}

	/// <summary>
	/// Quadratic Lagrange interpolation through the three wire points placed at t = 0, 0.5 and 1,
	/// so t = 0 returns point 0, t = 0.5 returns point 1 and t = 1 returns point 2.
	/// </summary>
	private Vector2 LagrangeStep(float t)
	{
		float[] knots = new float[4]
		{
			0f,
			0.5f,
			1f,
			1f
		};
		float[] weights = new float[4];
		for (int i = 0; i < 3; i++)
		{
			float weight = 1f;
			for (int j = 0; j < 3; j++)
			{
				if (i != j)
				{
					// Each weight is the product over the other knots, which makes it 1 at its own
					// knot and 0 at the others.
					weight = weight * (t - knots[j]) / (knots[i] - knots[j]);
				}
			}
			weights[i] = weight;
		}
		Vector2 point = Vector2.zero;
		for (int k = 0; k < 3; k++)
		{
			point += _linePoints[k] * weights[k];
		}
		return point;
	}
}
