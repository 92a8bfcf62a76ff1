/*
 * Animates one card thrown from an origin to a target, with a shadow, after a start delay. Init
 * must be called once to scale the card, cache the loader and shadow transform, and hide it.
 * StartThrow stores the path and timing. The owner then calls ThrowUpdate each frame, since this
 * class has no Update of its own. The card stays hidden until the delay passes. When it finishes,
 * the card is hidden again and the loader's OnThrownCardDone callback receives the target index.
 */
using UnityEngine;

public class ThrownPolaroidPicture : MonoBehaviour
{
	public Transform parentTransform;
	public MeshRenderer frameRenderer;
	public MeshRenderer overlayRenderer;
	public MeshRenderer shadowRenderer;

	private Transform _shadowTransform;

	private MainMenuCharacterLoader _characterLoader;

	private bool _isMoving;
	private bool _isRendering;
	private float _moveTime;
	private float _timeOfStartThrowingInCards;
	private float _timeThrowingInCardsEnds;

	private float _throwInCardTotalTime;
	private Vector3 _originPosition;
	private Vector3 _targetPosition;
	private float _startAngle;
	private float _endAngle;
	private int _targetIndex;

	private Vector3 _initShadowScale;

	public void Init()
	{
		parentTransform.localScale *= SharedGameState.deviceAspectMultiplier;

		_characterLoader = MainMenuManager.Instance.characterLoader;

		_shadowTransform = shadowRenderer.transform;
		_initShadowScale = _shadowTransform.localScale;

		Render(false);
	}

	public void StartThrow(float cardThrowTime, float startTimeWait, Vector3 originPosition, Vector3 targetPosition, float startAngle, float endAngle, int targetIndex)
	{
		_originPosition = originPosition;
		_targetPosition = targetPosition;

		_startAngle = startAngle;
		_endAngle = endAngle;

		// For example, called at time 10 with a wait of 0.2 and a throw time of 0.5, the card
		// appears at 10.2 and the throw ends at 10.7.
		_timeOfStartThrowingInCards = Time.time + startTimeWait;
		_throwInCardTotalTime = cardThrowTime;
		_timeThrowingInCardsEnds = _timeOfStartThrowingInCards + cardThrowTime;
		_targetIndex = targetIndex;

		Render(false);

		_isMoving = true;
	}

	private void StopThrow()
	{
		Render(false);
		_moveTime = 0;
		_isMoving = false;
	}

	private void OnCardDone()
	{
		// The callback is optional; with no subscriber the card simply stops.
		if(_characterLoader.OnThrownCardDone != null) {
			_characterLoader.OnThrownCardDone(_targetIndex);
		}
	}

	public void ThrowUpdate()
	{
		if(!_isMoving)
			return;

		// Renderers are switched on only once per throw, on the first frame at or after the start
		// time.
		if(!_isRendering && Time.time >= _timeOfStartThrowingInCards) {
			Render(true);
		}

		float timeDiff = Time.time - _timeOfStartThrowingInCards;
		// Before the start time the difference is negative and clamps to 0, so the hidden card is
		// held at the origin and start angle.
		_moveTime = Mathf.Clamp01(timeDiff / _throwInCardTotalTime);
		float moveAmount = _characterLoader.cardsThrowInMoveCurve.Evaluate(_moveTime);
		float rotationAmount = _characterLoader.cardsThrowInRotationCurve.Evaluate(_moveTime);

		parentTransform.position = Vector3.Lerp(_originPosition, _targetPosition, moveAmount);
		float angle = Mathf.Lerp(_startAngle, _endAngle, rotationAmount);
		parentTransform.rotation = Quaternion.AngleAxis( angle, Vector3.forward );

		// The shadow starts offset by (0.05, -0.3) from the origin, and the offset shrinks to zero
		// as the card lands. At a move amount of 0.5 the offset is (0.025, -0.15) and the shadow's
		// z is 0.15.
		Vector2 shadowBiasStart = new Vector2(0.05f, -0.3f);
		Vector2 shadowBias = Vector2.Lerp(shadowBiasStart, Vector2.zero, moveAmount);

		Vector2 shadowPosition = Vector2.Lerp((Vector2)_originPosition + shadowBias, _targetPosition, moveAmount);
		_shadowTransform.position = new Vector3(shadowPosition.x, shadowPosition.y, 0.3f * (1 - moveAmount));

		// Either the normalized time reaching 1 or the clock passing the end time finishes the
		// throw. After StopThrow resets the state, the callback fires.
		if (Mathf.Approximately(_moveTime, 1) || Time.time >= _timeThrowingInCardsEnds) {
			StopThrow();
			OnCardDone();
		}
	}

	public bool IsMoving()
	{
		return _isMoving;
	}

	/// <summary>
	/// All three renderers are toggled together, and the state is recorded so that ThrowUpdate
	/// enables them only once.
	/// </summary>
	private void Render(bool setRendering) {
		frameRenderer.enabled = setRendering;
		overlayRenderer.enabled = setRendering;
		shadowRenderer.enabled = setRendering;
		_isRendering = setRendering;
	}
}
