/*
 * Base component for tools that act on a character's hair through touches. Setup must run first:
 * it builds the action record and touch list, spawns the trail and particle objects, then calls
 * Init. Each frame OnTouch ends released touches, drives one held touch through UpdateToolAction,
 * updateManager and ActionMainThread, and claims new pressed touches, calling OnTouchStart for the
 * first and OnTouchEnd when the last one is released. Subclasses override ActionStart, Action and
 * ActionEnd and request feedback by setting protected flags that ActionMainThread turns into
 * sounds, character reactions and trail and particle movement.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tool : MonoBehaviour
{
	/// <summary>
	/// Pending request for ActionMainThread: OneShot calls ToolReaction with the reaction
	/// probability, Loop calls ToolReactionLoop, Expression picks Minor or Mega from the expression
	/// meter, and None does nothing.
	/// </summary>
	public enum CharacterAnimationTriggerType
	{
		None,
		OneShot,
		Loop,
		Expression,
	}

  public ToolType type;

	#region Sounds
	[Header("Sounds")]
	public SAEffect toolActionSound;
	public SALoop toolActionLoopSound;
	public SAEffect toolSelectSound;
	/// <summary>
	/// Time of the last select sound; Select stays silent until 0.8 seconds have passed since it.
	/// </summary>
	private float _lastToolSelectSoundTime;

	protected bool _playedSelectSound;
	#endregion

  [System.NonSerialized]
  public Character character;

	#region Logic
	[EnumFlags]
	[Header("Logic")]
	public HairLocationType affectedHairLocationTypes;
	public bool applySmartAffectedHair;
	
	/// <summary>
	/// OnTouchStart sets this when smart hair is on; while it holds, each OnTouchUpdate re-derives
	/// affectedHairLocationTypes from the hair nearest the touch.
	/// </summary>
	protected bool _pendingToApplySmartHair;
	#endregion

	#region Particles
	[Header("Particles")]
	public TrailRenderer toolTrailPrefab;
	private TrailRenderer _toolTrail;
	/// <summary>
	/// False at touch start and end, so the next ActionMainThread places the trail and loop
	/// particles on the touch instead of sliding them from their old spot.
	/// </summary>
	private bool _trailPositionInitialSet;
	protected ParticleEffectsManager _particleEffectsManager;
	public ParticleSystem actionLoopParticleSystemPrefab;
	protected ToolParticleSystem _actionLoopParticleSystem;
	public ParticleSystem actionParticleSystemPrefab;
	protected ToolParticleSystem _actionParticleSystem;
	#endregion

	#region ActionManagement
	/// <summary>
	/// Setup makes a single instance, and UpdateToolAction overwrites it for each touch update with
	/// positions already converted to world space at the character's depth.
	/// </summary>
	public class ToolAction
	{
		public STTouch touch;
		public float deltaTime;
		public float time;
		public Vector3 touchWorldPos;
		public Vector3 prevTouchWorldPos;
	}
	private ToolAction _toolAction;
	private STTouch _lastUsedTouch;
	/// <summary>
	/// True from the update in which a different touch starts driving the tool until the end of the
	/// next ActionMainThread; it makes the trail clear and jump to the new touch.
	/// </summary>
	private bool _changedUsedTouch;
	private float _lastTouchStartTime;

	/// <summary>
	/// Touches this tool has claimed, in claim order; the tool counts as active while the list is
	/// non-empty.
	/// </summary>
	private List<STTouch> _toolTouches;
	#endregion

	/// <summary>
	/// Character root position when hair transforms were last cached; OnTouch re-caches once the
	/// root's x drifts more than 0.5 from it.
	/// </summary>
	private Vector3 _characterRootPosOnCachedHairTrans;
	private AnimationCurve _touchLerpCurve;

	protected float _perFrameRandom01;
	protected SimplyAudio _simplyAudio;
	protected SASource _soundSource;
	[System.NonSerialized]
	protected bool _triggerActionSound;
	[System.NonSerialized]
	protected CharacterAnimationTriggerType _triggerCharacterAnimationType = CharacterAnimationTriggerType.None;
	[System.NonSerialized]
	protected float _animationExpressionMeter = 0f;
	[System.NonSerialized]
	protected bool _didAffectHair;
	/// <summary>
	/// A one-shot action sound does not start again until this many seconds after
	/// _lastTimePlayedOneShotSound.
	/// </summary>
	[System.NonSerialized]
	protected float _oneShotSoundPenaltyTime;
	[System.NonSerialized]
	protected float _lastTimePlayedOneShotSound;
	[System.NonSerialized]
	protected float _selectSoundPan;
	[System.NonSerialized]
	protected float _soundPitch = 1f;
	[System.NonSerialized]
	protected bool _isSelected = false;
	[System.NonSerialized]
	protected float _animationReactionProbability = 1f;

	// threading logic
	private int _touchNotMultithreadedFrames = -1;   // counts the amount of frames since last touch started (+ 1 for zero index)
	/// <summary>
	/// -1 while no touch is active; OnTouchUpdate raises it to 1 on its first call and counts up,
	/// and OnTouchEnd sets it back to -1.
	/// </summary>
	private int _touchUpdateFrames = -1;

	#region PublicMethods
	/// <summary>
	/// The character has to be supplied before any touch handling, because OnTouch,
	/// ClosestHairToTouch and ScreenPosToWorldPos read it; Init runs last so overrides find the
	/// managers and character in place.
	/// </summary>
	public void Setup(Character character)
    {
		_soundSource = null;
		_toolAction = new ToolAction();
		_toolTouches = new List<STTouch>();
		_didAffectHair = false;
		_lastTimePlayedOneShotSound = 0;
		_lastToolSelectSoundTime = 0;
		_lastUsedTouch = null;
		_changedUsedTouch = false;
		_triggerActionSound = false;
		_trailPositionInitialSet = false;
		_pendingToApplySmartHair = false;
		_touchLerpCurve = Game.Instance.curveManager.touchLerpCurve;
		this.character = character;

		_simplyAudio = SimplyAudio.Instance;

		if (toolTrailPrefab != null) 
		{
			_toolTrail = Utils.InstantiateAndParent(toolTrailPrefab.gameObject, Game.Instance.transform).GetComponent<TrailRenderer>();
			_toolTrail.enabled = false;
		}

		_particleEffectsManager = Game.Instance.particleEffectsManager;
		_actionLoopParticleSystem = _particleEffectsManager.InstantiateToolParticles(actionLoopParticleSystemPrefab);
		_actionParticleSystem = _particleEffectsManager.InstantiateToolParticles(actionParticleSystemPrefab);

		Init ();
    }
	public virtual void Init () {
    	_isSelected = false;
    }
    /// <summary>
    /// Afterwards the touch list and action record are null, so Setup must run again before OnTouch
    /// or GetUsedTouch.
    /// </summary>
    public virtual void Unsetup()
    {
		if (_toolAction != null)
		{
			_toolAction.touch = null;
		}

	    _toolAction = null;
	    character = null;
	    _toolTrail = null;
	    _actionParticleSystem = null;
	    _actionLoopParticleSystem = null;
	    _toolTouches = null;
	    _simplyAudio = null;
    }

	/// <summary>
	/// Returns the touch last written by UpdateToolAction; OnTouchEnd leaves it in place, so after
	/// a release it can still be the released touch.
	/// </summary>
	public STTouch GetUsedTouch()
	{
		return _toolAction.touch;
	}

	#region TouchManagement
	public void OnTouch(List<STTouch> touches, float deltaTime)
    {
		// Lets only one held touch run the update per frame when several fingers are claimed.
		bool touchHandledThisFrame = false;

		// loop through currently added touches
		for (int i = _toolTouches.Count - 1; i >= 0; i--)
		{
			// The list is walked from the end so RemoveAt skips no entry; as a result the most
			// recently claimed held touch drives the tool.
			STTouch touch = _toolTouches[i];
			switch (touch.State)
			{
				case STTouchState.Hold:
				if (!touchHandledThisFrame)
				{
					_touchNotMultithreadedFrames++;
					touchHandledThisFrame = true;

					// Hair positions are re-cached when the character root has moved more than 0.5
					// in x since the cache was taken, e.g. from 0 to 0.6.
					if (Mathf.Abs(character.characterRootPos.x - _characterRootPosOnCachedHairTrans.x) > .5f)
					{
                        character.characterHairs.CacheHairTransforms();
						_characterRootPosOnCachedHairTrans = character.characterRootPos;
					}

					OnThreadedTouchUpdate(touch, deltaTime);
				}
				break;
				
				case STTouchState.Release:
				_toolTouches.RemoveAt(i);

				// OnTouchEnd fires only when the last claimed touch lifts; lifting one of two
				// fingers hands control to the other.
				if (_toolTouches.Count == 0) 
				{
					OnTouchEnd(touch, deltaTime);
				}
				break;
			}
		}

		// loop through touches and add new tool touches
		for (int j = 0; j < touches.Count; j++) 
		{
			STTouch touch = touches[j];
			// Each pressed, unused touch is claimed and marked used so no other tool takes it;
			// with two presses in one frame both are added, but only the first gets OnTouchStart.
			if(InterestedInMultiTouch (touch))
			{
				touch.Used = true;
				_toolTouches.Add (touch);

				if (_toolTouches.Count == 1)
                {
                    character.characterHairs.CacheHairTransforms();
					_characterRootPosOnCachedHairTrans = character.characterRootPos;
					_touchNotMultithreadedFrames = 0;
					OnTouchStart (touch, deltaTime);
				}
			}
		}

    }
	/// <summary>
	/// Takes a handed-over touch only when the tool holds none; otherwise the touch stays unclaimed
	/// and is not marked used.
	/// </summary>
	public void OnTouchPassedFromStation(STTouch touch, float deltaTime)
    {
		if (_toolTouches.Count == 0) 
		{
			touch.Used = true;
			_toolTouches.Add (touch);
            character.characterHairs.CacheHairTransforms();
			_characterRootPosOnCachedHairTrans = character.characterRootPos;
			_touchNotMultithreadedFrames = 0;
			OnTouchStart(touch, deltaTime);
		}
    }

    /// <summary>
    /// Unlike InterestedInMultiTouch, this also requires that the tool holds no touch.
    /// </summary>
    public bool InterestedInTouch(STTouch touch)
    {
        return _toolTouches.Count == 0 && !touch.Used && touch.State == STTouchState.Press;
    }
	
	public bool InterestedInMultiTouch(STTouch touch)
	{
		return !touch.Used && touch.State == STTouchState.Press;
	}

	/// <summary>
	/// Both positions are projected to the character's z; a touch that differs from the last one
	/// restarts the trail-speed clock and raises _changedUsedTouch.
	/// </summary>
	private void UpdateToolAction(STTouch touch, float deltaTime)
	{
		_perFrameRandom01 = Random.Range (0f, 1f);
		_toolAction.touchWorldPos = ScreenPosToWorldPos(touch.Position);
		_toolAction.prevTouchWorldPos = ScreenPosToWorldPos(touch.PrevPosition);
		_toolAction.deltaTime = deltaTime;
		_toolAction.time = Time.time;
		_toolAction.touch = touch;

		if (touch != _lastUsedTouch) 
		{
			_lastUsedTouch = touch;
			_lastTouchStartTime = Game.time;
			_changedUsedTouch = true;
		}
	}
	

	/// <summary>
	/// Fills the shared action record before updateManager runs, then ActionMainThread applies this
	/// frame's sound, reaction, trail and particle feedback.
	/// </summary>
	private void OnThreadedTouchUpdate (STTouch touch, float deltaTime) 
	{
		UpdateToolAction (touch, deltaTime);
		Game.Instance.updateManager.UpdateActiveTool();
		ActionMainThread (_toolAction);
	}

    public void ThreadedUpdateDelegate()
    {
        OnTouchUpdate(_toolAction);
	}

	public void OnTouchStart(STTouch touch, float deltaTime)
	{
		UpdateToolAction (touch, deltaTime);

		// Smart hair takes the location type from the hair nearest the starting point before
		// ActionStart runs, so ActionStart sees the new type.
		if (applySmartAffectedHair)
		{
			_pendingToApplySmartHair = true;
			affectedHairLocationTypes = DominantInteractedHairType(_toolAction.touchWorldPos);
		}

		_trailPositionInitialSet = false;
		if (_actionLoopParticleSystem != null)
		{
			_actionLoopParticleSystem.Play();
		}
		ActionStart(touch, deltaTime);
	}

	public void OnTouchUpdate(ToolAction toolAction)
	{
		if (_touchUpdateFrames < 0)
		{
			_touchUpdateFrames = 0;
		}
		_touchUpdateFrames++;

		// Action runs before the smart-hair refresh, so it works with the type chosen on the
		// previous update.
		Action(toolAction);

		if (applySmartAffectedHair && _pendingToApplySmartHair)
		{
			affectedHairLocationTypes = DominantInteractedHairType(toolAction.touchWorldPos);
		}
	}

    public void OnTouchEnd(STTouch touch, float deltaTime)
    {
		_trailPositionInitialSet = false;
		if (_actionLoopParticleSystem != null)
		{
			_actionLoopParticleSystem.Stop();
		}
        ActionEnd(touch, deltaTime);

		_touchUpdateFrames = -1;

		// Clears the grab flag on every hair so the next touch starts fresh.
		Hair[] hairs = character.characterHairs.hairs;
		for (int i = 0; i < hairs.Length; i++)
		{
			hairs[i].wasGrabbedLastFrame = false;
		}

		_didAffectHair = false;
		_animationExpressionMeter = 0f;
	}
	public virtual bool HasTouch () {
		return _toolTouches.Count > 0;
	}
	/// <summary>
	/// An index past the end returns null; a negative index reaches the list indexer and throws.
	/// </summary>
	public virtual STTouch GetTouch (int index) {
		if (index < _toolTouches.Count) 
		{
			return _toolTouches[index];
		}
		return null;
	}
	#endregion

	public virtual void Select()
    {
		if (_toolTrail != null)
		{
        	_toolTrail.enabled = true;
		}

		// The trail is re-enabled even when the tool is already selected; the sound and the state
		// change happen only on a real select.
		if (_isSelected)
		{ 
			return;
		}

		// Example: reselecting 0.5 seconds after a played select sound stays silent, while 0.9
		// seconds after it plays again.
		if (toolSelectSound != null && Time.time - _lastToolSelectSoundTime > 0.8f)
		{
			_lastToolSelectSoundTime = Time.time;
			_playedSelectSound = true;
			AudioManager.PlayEffect(toolSelectSound, _selectSoundPan);
		}
		_isSelected = true;
    }

    public virtual void Deselect()
    {
		if (_toolTrail != null)
		{
			_toolTrail.enabled = false;
		}

		// Ends the active touch with the first claimed touch and empties the list, so a later
		// release in OnTouch cannot call OnTouchEnd again.
		if (_toolTouches.Count > 0)
        {
            OnTouchEnd(_toolTouches[0], Time.deltaTime);
            _toolTouches.Clear();
        }

		if (_actionLoopParticleSystem != null)
		{
			_actionLoopParticleSystem.Stop();
		}
		_animationReactionProbability = 1f;
		_isSelected = false;
    }

	public virtual void Release () {}
	public virtual void ActionStart (STTouch touch, float deltaTime) {}
	public virtual void Action (STTouch touch, float deltaTime) {}
	public virtual void Action(ToolAction action) { }
	public virtual void ActionEnd (STTouch touch, float deltaTime) {}
	public virtual void Tick () {}

	public virtual void ActionMainThread(ToolAction action)
	{
		// Play sound
		if (_triggerActionSound)
		{
			// One-shot path: with no source playing, a sound starts only if the penalty has
			// elapsed, otherwise the request is dropped; once the source finishes, request and
			// source are cleared. Example: with a penalty of 0.3 and the last play at 2.0, a
			// request at 2.2 is dropped and one at 2.4 plays.
			if (toolActionSound != null)
			{
				if (_soundSource == null)
				{
					if (Time.time > _lastTimePlayedOneShotSound + _oneShotSoundPenaltyTime)
					{
						_soundSource = AudioManager.PlayEffect(toolActionSound, AudioManager.GetPan(_toolAction.touch.Position.x), -1f, _soundPitch);
						_lastTimePlayedOneShotSound = Time.time;

						if (_actionParticleSystem != null)
						{
							_actionParticleSystem.SetPosition(_particleEffectsManager.WorldPositionToParticlePlane(_toolAction.touchWorldPos));
							_actionParticleSystem.Emit(1);
						}
					}
					else
					{
						_triggerActionSound = false;
					}
				}
				else if (_soundSource.IsDone())
				{
					_triggerActionSound = false;
					_soundSource = null;
				}
			}
			else if (toolActionLoopSound != null)
			{
				if (_toolAction != null && _toolAction.touch != null)
				{
					// The loop path passes the current source back in each frame while the trigger
					// stays set; once the trigger is cleared, the else branch below drops the
					// source reference.
					_soundSource = AudioManager.PlayLoop(toolActionLoopSound, _soundSource, AudioManager.GetPan(_toolAction.touch.Position.x), 1f, _soundPitch);
				}
			}
			else
			{
				_triggerActionSound = false;
			}
		}
		else
		{
			_soundSource = null;
		}

		// Character animation reaction
		if (_triggerCharacterAnimationType != CharacterAnimationTriggerType.None)
		{
			if (_triggerCharacterAnimationType == CharacterAnimationTriggerType.OneShot)
			{
				character.characterAnimation.ToolReaction(type, _animationReactionProbability);
			}
			else if (_triggerCharacterAnimationType == CharacterAnimationTriggerType.Loop)
			{
				character.characterAnimation.ToolReactionLoop(type);
			}
			else if (_triggerCharacterAnimationType == CharacterAnimationTriggerType.Expression)
			{
				// A meter under 0.5, e.g. 0.3, gives Minor; 0.5 or more gives Mega.
				character.characterAnimation.ToolReactionExpression(_animationExpressionMeter < 0.5f ? CharacterReactionExpression.Minor : CharacterReactionExpression.Mega, 1f, 1.5f);
			}
			_triggerCharacterAnimationType = CharacterAnimationTriggerType.None;
			_animationExpressionMeter = 0f;
		}

		// Lerp tool trail
		if (_toolTrail != null)
		{
			Vector3 updatedTrailPos = _particleEffectsManager.WorldPositionToParticlePlane(action.touchWorldPos);
			// On the first frame of a touch, or on a switch to another touch, the trail is cleared
			// and placed on the touch; otherwise it slerps at a rate taken from touchLerpCurve on
			// the time since that touch started.
			if (!_trailPositionInitialSet  || _changedUsedTouch)
			{
				_toolTrail.Clear();
				_toolTrail.transform.position = updatedTrailPos;
			}
			_toolTrail.transform.position = Vector3.Slerp(_toolTrail.transform.position, updatedTrailPos, Time.deltaTime * _touchLerpCurve.Evaluate(Game.time - _lastTouchStartTime));
		}
		
		// Lerp particle system
		if (_actionLoopParticleSystem != null)
		{
			Vector3 updatedParticlesPos = _particleEffectsManager.WorldPositionToParticlePlane(action.touchWorldPos);
			// Loop particles snap only on a first frame, not on a touch switch, and otherwise
			// slerp at 40 times deltaTime.
			if (!_trailPositionInitialSet)
			{
				_actionLoopParticleSystem.SetPosition(updatedParticlesPos);
			}
			_actionLoopParticleSystem.SetPosition(Vector3.Slerp(_actionLoopParticleSystem.GetPosition(), updatedParticlesPos, Time.deltaTime * 40f));
		}

		// Both flags are cleared only after the trail and the particles have read them.
		_trailPositionInitialSet = true;
		_changedUsedTouch = false;
	}

	protected void TriggerCharacterReactionExpression(float reactionProbability = 1f, float expressionMeter = 0)
	{
		_animationReactionProbability = reactionProbability;
		_animationExpressionMeter = expressionMeter;
		_triggerCharacterAnimationType = CharacterAnimationTriggerType.Expression;
	}

	protected HairLocationType DominantInteractedHairType(Vector3 touchWorldPos)
	{
		Hair hair = ClosestHairToTouch(touchWorldPos);
		// Falls back to HeadHair when no hair is found, e.g. when every hair is shaved and the
		// tool is not a razor.
		return hair != null ? hair.locationType : HairLocationType.HeadHair;
	}

	protected Hair ClosestHairToTouch(Vector3 touchWorldPos, float closestDist = Mathf.Infinity)
	{
		// The touch point is moved one unit along z before measuring.
		touchWorldPos.z++;
		Hair closest = null;
		Hair[] hs = character.characterHairs.hairs;
		for (int i = hs.Length, j = 0; j < i; j++) 
		{
			Hair h = hs[j];
			// Razor tools also consider shaved hairs; other tools skip them.
			if ((type == ToolType.Razor || type == ToolType.ToolRazorHead) || !h.isShaved)
			{

				const bool doHairCollisions = false;
	
				if (doHairCollisions)
				{
					Vector3 localTouchPoint = h.trans.InverseTransformPoint(touchWorldPos);
					for (int k = 0; k < h.hairPointsCount - 1; k++)
					{
						Vector3 ptA_world = h.trans.TransformPoint(h.p[k + 1]);
						float hairDist = Utils.SegmentToPointDistance(h.p[k], h.p[k + 1], (Vector2)localTouchPoint);
						hairDist -= ptA_world.z;
						if (hairDist < closestDist)
						{
							closest = h;
							closestDist = hairDist;
						}
					}
				}
				else
                {
                    // Distances are squared, with each point's world z scaled by 0.1 before the
                    // touch is subtracted; closestDist is compared against these squared values,
                    // so a limit of 0.04 means 0.2 units, and null comes back when no point is
                    // under the limit.
                    CustomLineVertex[] pts = h.customLineRenderer.points;
                    for (int k = 0; k < pts.Length; k++)
                    {
                        Vector3 ptA_world = h.trans.TransformPoint(pts[k].position);
                        ptA_world.z *= .1f;
                        float hairDist = (ptA_world - touchWorldPos).sqrMagnitude;
                        if (hairDist < closestDist)
                        {
                            closest = h;
                            closestDist = hairDist;
                        }
                    }
				}
			}
		}
		return closest;
	}

	protected Vector3 ScreenPosToWorldPos (Vector3 screenPos)
	{
		return STTouch.ScreenPositionAtZ(screenPos, character.transform.position.z);
	}
	#endregion
}
