/*
 * Drives a 12-column, 2-row colour picker panel and the spray-can look that follows it. Init
 * samples a starting colour from colors into selectedGradient and publishes that gradient as the
 * shared active gradient. It also gives every can renderer one shared material copy and seeds its
 * ten _Colors slots. Press only stores the touch. Tick waits until the open animation has
 * finished, then maps the clamped touch to a column, a row and a vertical fraction, rewrites the
 * gradient keys, passes the gradient to the colour manager and plays notes. While
 * _animateColorTime is positive, each Tick eases the ten slot colours toward the gradient, with
 * slot 0 leading.
 */
using UnityEngine;

public class ToolGUIColorPicker : ToolGUI {
	#region Variables and properties
	public ColorPickerGUI colors;
	public Renderer renderer;
	public Renderer[] canRenderers;

	public Animation colorPickerAnimation;
	public ColorPickerIndicator colorPickerIndicator;
	public SAEffect colorPickerUnfoldSound;
	public SAEffect colorPickerInitialTouchSound;
	public SAEffect colorPickerNoteSoundC1;
	public SAEffect colorPickerNoteSoundC2;
	public SALoop colorPickerSpecialLoopSound;
	/// <summary>
	/// Holds the source returned by AudioManager.PlayLoop and is handed back to the next call.
	/// </summary>
	SASource _colorPickerSpecialLoopSource;

	public Gradient selectedGradient;
	[System.NonSerialized] GradientColorKey[] _colorKeys;

	[System.NonSerialized] StationManager _stationManager;
	[System.NonSerialized] ColorManager _colorManager;
	[System.NonSerialized] STTouch _touch;

	[System.NonSerialized] Bounds _colorPickerBounds;
	[System.NonSerialized] Vector3 _pickerIndicatorStartingPos;
	[System.NonSerialized] ColorPickerStartingColor _startingColor;
	[System.NonSerialized] bool _colorPickerOpen = false;
	/// <summary>
	/// Starts true and stays true until the picker is open and its animation has stopped; touch
	/// picking is skipped until then.
	/// </summary>
	[System.NonSerialized] bool _colorPickerPendingToOpen = true;
	[System.NonSerialized] Vector2 _prevPickerPos;

	[System.NonSerialized] Material _material;
	[System.NonSerialized] int[] _colorIDs;
	[System.NonSerialized] Color[] _colors;
	/// <summary>
	/// Seconds of slot-colour easing left for Tick; it is set to 1 plus one frame so that the same
	/// tick's decrement leaves about one second.
	/// </summary>
	[System.NonSerialized] float _animateColorTime;

	[System.NonSerialized] AnimationCurve _colorInCanTransferenceCurve;
	[System.NonSerialized] AnimationCurve _fadeInGradientColorsAfterTouchMoveCurve;
	/// <summary>
	/// Weight from 0 to 1 that blends each slot's target between the gradient (0) and the slot
	/// above it (1); fast drags set it to 1 and the fade curve then decays it.
	/// </summary>
	[System.NonSerialized] float _movingFingerLerp;
	/// <summary>
	/// Time along the fade curve; a negative value delays the decay until it counts back up to
	/// zero.
	/// </summary>
	[System.NonSerialized] float _fadeOutMovingFingerLerp;
	#endregion

	public override void Init() {
		base.Init();

		if (Application.isPlaying) {
			// The bounds are read only here, so the touch mapping keeps the collider's bounds as
			// they were at Init.
			_colorPickerBounds = collider.bounds;

			_stationManager = Game.Instance.stationManager;
			_colorManager = Game.Instance.colorManager;

			_colorInCanTransferenceCurve = Game.Instance.curveManager.colorInCansTransferenceCurve;
			_fadeInGradientColorsAfterTouchMoveCurve = Game.Instance.curveManager.colorInCanFadeInAfterTouchMoveCurve;

			_colorKeys = selectedGradient.colorKeys;

			colors.Init();

			// A new material instance, so the colour writes below reach only these cans and not
			// the source material.
			_material = new Material(HS3LockFilterManager.Instance.finalSprayCanMaterial);
			for(int i = 0; i < canRenderers.Length; i++) {
				canRenderers[i].sharedMaterial = _material;
			}

			_startingColor = colors.GetStartingColor();

			// Recolours each existing key at its own time from the starting cell; the key count
			// and times come from the gradient asset.
			for(int i = 0; i < _colorKeys.Length; i++) {
				_colorKeys[i].color = colors.SampleColorAt(_startingColor.columnPos, _startingColor.rowPos, _startingColor.topToBottomPercentage, _colorKeys[i].time);
			}
			selectedGradient.colorKeys = _colorKeys;
			SharedGameState.Instance.activeColorGradient = selectedGradient;

			int colorCount = 10;
			_colors = new Color[colorCount];
			_colorIDs = new int[colorCount];
			// Seeds the can from end column 0 or 11 with even odds, using row 0 from its top.
			int randPos = Random.Range(0f, 1f) > 0.5f ? 0 : 11;
			for(int i = 0; i < colorCount; i++) {
				// Spreads the ten slots from 0 to 1: slot i sits at i/9, e.g. slot 3 at 0.333.
				float topToBottomPos = (float)i / (colorCount - 1);
				_colors[i] = colors.SampleColorAt(randPos, 0, 0f, topToBottomPos);
				_colorIDs[i] = Shader.PropertyToID("_Colors" + i);
				_material.SetColor(_colorIDs[i], _colors[i]);
			}

			Vector3 minBounds = _colorPickerBounds.min;
			Vector3 maxBounds = _colorPickerBounds.max;
			// Fractions are measured from the max corner, matching Tick's mapping. E.g. column 3,
			// row 1, fraction 0.5 puts x between 3.25/12 and 3.5/12 of the width from max.x, and y
			// at 0.75 of the height from max.y.
			_pickerIndicatorStartingPos = maxBounds + (Vector3.Scale((minBounds - maxBounds), new Vector3((_startingColor.columnPos + Random.Range(0.25f, 0.5f)) / 12f, (_startingColor.rowPos + _startingColor.topToBottomPercentage) / 2f, 0f)));
		}
	}

	#region Touch update
	public override void Press (STTouch touch) {
		base.Press (touch);

		_touch = touch;
		// With a null touch the paint tool is reselected at once; otherwise the touch is marked
		// used and kept for Tick.
		if(_touch != null) {
			_touch.Used = true;
		} else {
			_toolManager.SelectTool(ToolType.Paint);
		}
	}
	#endregion

	#region Station update
	public override void OnStationStart() {
		base.OnStationStart();

		// The flag limits the open animation and unfold sound to once, until OnStationUpdate
		// closes the picker on a scene change.
		if(!_colorPickerOpen) {
			_colorPickerOpen = true;
			colorPickerAnimation.CrossFade("open");
			AudioManager.PlayEffect(colorPickerUnfoldSound);
		}
	}

	public override void OnStationUpdate() {
		base.OnStationUpdate();

		if(Game.Instance.changingScene && _colorPickerOpen) {
			_colorPickerOpen = false;
			colorPickerAnimation.CrossFade("close");
		}
	}
	#endregion

	#region Logic update
	public override void Tick () {
		base.Tick ();

		if(_colorPickerPendingToOpen) {
			// Clears only when the picker is marked open and the open animation has stopped;
			// nothing sets it back to true.
			_colorPickerPendingToOpen = !(_colorPickerOpen && !colorPickerAnimation.isPlaying);

			// Runs on the tick the picker becomes ready, and only when no touch is held.
			if(!_colorPickerPendingToOpen && _touch == null) {
				// Move the indicator to its starting position on appear
				colorPickerIndicator.OnTouchUpdate(_pickerIndicatorStartingPos);
				_animateColorTime = 1f + Time.deltaTime;
				_fadeOutMovingFingerLerp = -Time.deltaTime; // Wait on colorgradient change 
				// Slot 0 leads the cascade in the easing loop, so it takes the gradient's start
				// colour directly.
				_colors[0] = selectedGradient.Evaluate(0f);
			}
		}

		if(_touch != null) {
			// On release the paint tool is reselected and the slots get about one more second of
			// easing toward the final gradient.
			if(_touch.State == STTouchState.Release) {
				_toolManager.SelectTool(ToolType.Paint);
				_touch = null;

				_animateColorTime = 1f + Time.deltaTime;
			} else {
				// Cancel main object dragging
				_stationManager.DisableStationDragging();

				if(!_colorPickerPendingToOpen) {
					
					// Calculate interactive color IDs
					float zRaycast = _colorPickerBounds.center.z;
					// Projects the touch onto the plane at the panel's centre depth, then clamps
					// it so that dragging past an edge keeps the edge column or row.
					Vector3 touch3dPos = _touch.ScreenPositionAtZ(zRaycast);

					float clampedX = Mathf.Clamp(touch3dPos.x, _colorPickerBounds.min.x, _colorPickerBounds.max.x);
					float clampedY = Mathf.Clamp(touch3dPos.y, _colorPickerBounds.min.y, _colorPickerBounds.max.y);

					colorPickerIndicator.OnTouchUpdate(new Vector3(clampedX, clampedY, zRaycast));

					float relativeXPos = clampedX - _colorPickerBounds.min.x;
					float relativeYPos = clampedY - _colorPickerBounds.min.y;

					// Both fractions run from the max edge: x at max.x gives 0 and x at min.x
					// gives 1.
					float leftToRightPercentage = 1f - (relativeXPos / _colorPickerBounds.size.x);
					float topToBottomPercentage = 1f - (relativeYPos / _colorPickerBounds.size.y);

					// Twelve equal columns and two rows, capped so a fraction of exactly 1 stays
					// in range. E.g. 0.3 gives column 3 (0.3 × 12 = 3.6), and a vertical 0.7 gives
					// row 1.
					int colorColumnId = Mathf.Min((int) (leftToRightPercentage / (1f / 12f)), 11);
					int rowId = Mathf.Min((int) (topToBottomPercentage / 0.5f), 1);

					bool hasColorChanged = false;
					// Tone has changed
					if(colorColumnId != _startingColor.columnPos || rowId != _startingColor.rowPos) {
						hasColorChanged = true;

					}

					// Update cached variables
					_startingColor.columnPos = colorColumnId;
					_startingColor.rowPos = rowId;

					// Position within the chosen row, rescaled to 0..1; e.g. 0.7 in row 1 gives
					// (0.7 - 0.5) / 0.5 = 0.4.
					float tempTopToBottomPercentage = Mathf.Clamp01((topToBottomPercentage - (rowId * 0.5f)) / 0.5f);
					// this top to bottom gradient trail the cursor so we ever have a blend with the new selected color
					Color gradientColor0 = colors.SampleColorAt(colorColumnId, rowId, tempTopToBottomPercentage, Mathf.Lerp(0f, 0.5f, Time.time * 1f % 1f));
					_colors[0] = gradientColor0; 
					// update the gradient used for the spray can
					for(int i = 0; i < _colorKeys.Length; i++) {
						_colorKeys[i].color = colors.SampleColorAt(colorColumnId, rowId, tempTopToBottomPercentage, _colorKeys[i].time);
					}
					selectedGradient.colorKeys = _colorKeys;
					// set the active color (to be used for the particles)
					_colorManager.SelectColor(selectedGradient);

					Vector2 newPickerPos = new Vector2(clampedX, clampedY);
					float pickerIndicatorYDragSqrMagnitude = (newPickerPos - _prevPickerPos).sqrMagnitude;
					// Squared movement since the last tick, scaled by 1.5 million; e.g. a
					// 0.003-unit move gives 0.000009 × 1,500,000 = 13.5, above the fast-drag
					// threshold of 10. _prevPickerPos keeps its value between touches.
					float relativePickerIndicatorYDragMagnitude = pickerIndicatorYDragSqrMagnitude * 1500f * 1000f;

					_prevPickerPos = newPickerPos;

					// The scaled movement is the step size, so any real drag snaps the timer to
					// about one second, while a still finger lets it run down.
					_animateColorTime = Mathf.MoveTowards(_animateColorTime, 1f + Time.deltaTime, relativePickerIndicatorYDragMagnitude);
					if(relativePickerIndicatorYDragMagnitude > 10f || _touch.State == STTouchState.Press) {
						_movingFingerLerp = 1f;

						if(hasColorChanged) {
							_fadeOutMovingFingerLerp = -Time.deltaTime - 0.1f; // Wait somee frames in order to re animate colors on spray can
						}
					}

					if(_touch.State == STTouchState.Press) {
                        AudioManager.PlayEffect(colorPickerInitialTouchSound, AudioManager.GetPan(_touch.Position.x));
					}

					// Column 11 in row 1 is the special cell: its note is doubled at column 10's
					// pitch, and it can start the loop below.
					bool isSpecialNote = (colorColumnId == 11 && rowId == 1);
					if(hasColorChanged) {
						// Play note
						float musicalPitch = AudioManager.GetMusicalPitch(colorColumnId);
						// A press uses a fixed 0.4; a drag scales with speed, e.g. a squared move
						// of 0.002 × 150 = 0.3, clamped to 0.2..0.55.
						float volume = _touch.State == STTouchState.Press ? 0.4f : Mathf.Clamp(pickerIndicatorYDragSqrMagnitude * 150f, 0.2f, 0.55f);
						if(rowId == 0) { // Lower the volume of the C1 sound
							volume *= 0.9f;
						}

						AudioManager.PlayEffect(rowId == 0 ? colorPickerNoteSoundC1 : colorPickerNoteSoundC2, AudioManager.GetPan(_touch.Position.x), volume, musicalPitch);

						if(isSpecialNote) {
							AudioManager.PlayEffect(colorPickerNoteSoundC2, AudioManager.GetPan(_touch.Position.x), volume, AudioManager.GetMusicalPitch(colorColumnId - 1));
						}
					}

					// Special note loop
					if(isSpecialNote && _touch.State == STTouchState.Hold && relativePickerIndicatorYDragMagnitude > 1f) {
                        _colorPickerSpecialLoopSource = AudioManager.PlayLoop(colorPickerSpecialLoopSound, _colorPickerSpecialLoopSource);
					}
				}
			}
		}

		_fadeOutMovingFingerLerp += Time.deltaTime;
		if(_fadeOutMovingFingerLerp >= 0f) {
			// For curve values between 0 and 1 this equals 1 minus the curve value, so the cascade
			// blend reaches 0 when the curve reaches 1.
			_movingFingerLerp = Mathf.MoveTowards(1f, 0f, _fadeInGradientColorsAfterTouchMoveCurve.Evaluate(_fadeOutMovingFingerLerp));
		}

		if(_animateColorTime > 0f) {
			_animateColorTime -= Time.deltaTime;

			// Update colors for spray can gradient
			for(int i = 0; i < _colors.Length; i++) {
				float topToBottomPos = (float)i / (_colors.Length - 1);
				if(i > 0) {
					// This smooths the gradient transition
					Color selectedGradientColor = Color.Lerp(selectedGradient.Evaluate(1f - topToBottomPos), _colors[i - 1], _movingFingerLerp);
					// Each slot moves Time.deltaTime × curve(position) of the way per tick, so the
					// curve sets how fast each depth of the can catches up.
					_colors[i] = Color.Lerp(_colors[i], selectedGradientColor, Time.deltaTime * _colorInCanTransferenceCurve.Evaluate(topToBottomPos));
				}

				// Slot 0 is written unchanged; only the touch path and the opening step alter it.
				_material.SetColor(_colorIDs[i], _colors[i]);
			}
		}
	}
	#endregion
}
