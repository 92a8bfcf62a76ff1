/*
 * Drives one character's legacy Animation component: it picks clips by reaction type, plays looped
 * tool and station poses, and layers procedural eye, face and head motion, chair leaning and
 * tongue resets on top. Initialize builds the distorters and calls RefreshReactions, which groups
 * the configured clips and voices into dictionaries and caches the lists and start/loop/end
 * triples that the other methods play. Public calls such as ToolReactionLoop,
 * ToolReactionExpression and the Beard, Props and PhotoFaces methods switch clips and set
 * currentLoopType. LateUpdateAfterAnimation then runs each frame and uses that state plus shared
 * timestamps to end expressions, schedule idle breakups and apply the lean and look-at-touch
 * offsets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CharacterAnimationSystem
{
	/// <summary>
	/// When true, every clip change made through the Play and CrossFade wrappers is logged;
	/// Initialize also forces it on for debug-loaded characters in the salon.
	/// </summary>
	public bool debugAnimationNames;

	public Transform root;

	public Transform leftEye;

	public Transform rightEye;

	public Transform ears;

	public Transform face;

	public Transform headTranslation;

	public List<CharacterAnimationEvent> animationEvents;

	public CharacterPhotoFaces photoFaces;

	/// <summary>
	/// Built once in Initialize and shared by RefreshReactions, SetAnimationDistortersInversion and
	/// LateUpdateAfterAnimation.
	/// </summary>
	private List<DistortAnimationPosition> _positionAnimationDistorters = new List<DistortAnimationPosition>();

	private List<DistortAnimationRotation> _rotationAnimationDistorters = new List<DistortAnimationRotation>();

	[NonSerialized]
	public Dictionary<CharacterReactionType, List<AnimationClip>> reactions;

	[NonSerialized]
	public Dictionary<CharacterReactionType, SAEffect> voiceReactions;

	private List<AnimationClip> _idleLoops;

	private List<AnimationClip> _idleBreakups;

	private List<AnimationClip> _blowdryAnimationLoops;

	private List<AnimationClip> _towelAnimationLoops;

	private List<AnimationClip> _enterAnimations;

	private List<AnimationClip> _beardReactions;

	private List<AnimationClip> _propsReactions;

	private List<AnimationClip> _characterSelectReactions;

	private AnimationLoopWithStartEnd _facesprayAnimation;

	private AnimationLoopWithStartEnd _reactionSmall;

	private AnimationLoopWithStartEnd _reactionBig;

	private AnimationLoopWithStartEnd _beardStationAnimation;

	private AnimationLoopWithStartEnd _propsStationAnimation;

	private AnimationLoopWithStartEnd _showerAnimation;

	private AnimationLoopWithStartEnd _beardGrowingAnimation;

	private AnimationLoopWithStartEnd _growAnimation;

	/// <summary>
	/// Set only when both chair-move directions have clips, which makes _leanLeft and _leanRight
	/// safe to use.
	/// </summary>
	private bool _leanHasReferences;

	private AnimationState _leanLeft;

	private AnimationState _leanRight;

	/// <summary>
	/// Starts true, so tool and expression calls are ignored until the first
	/// LateUpdateAfterAnimation works out the real entering state.
	/// </summary>
	private bool _isEntering = true;

	[NonSerialized]
	public CharacterLoopType currentLoopType;

	[NonSerialized]
	private Character _character;

	[NonSerialized]
	private Animation _animation;

	[NonSerialized]
	private GameObject _characterGameObject;

	/// <summary>
	/// Set to positive infinity in the salon until PlayEnter runs, which keeps the character
	/// counted as entering until then.
	/// </summary>
	private float _timeOfEntering;

	private float _enterAnimationLength;

	private int _selectedEnterAnimation;

	private bool _isSalon;

	/// <summary>
	/// Touch state from the previous frame, used to spot the moment a touch is released.
	/// </summary>
	private bool _hadTouch;

	private Vector3 _lookAtTouch;

	private float _lastTouchTime;

	/// <summary>
	/// How long the look target is held after release, picked again at random as 1 to 2 seconds on
	/// each release.
	/// </summary>
	private float _keepLookAtTouchTime;

	public Transform[] toungeTransforms;

	private Vector3[] _initialToungePositions;

	private float _leanTargetReachSpeed = 6f;

	private float _leanAnnihilationSpeed = 8f;

	/// <summary>
	/// Seconds left during which tongue bones are forced back to their starting local positions.
	/// </summary>
	private float _dragInToungeTime;

	private TimedSoundEffectRunner salonEntrySoundEffectsRunner;

	/// <summary>
	/// Time of the next scheduled idle breakup, kept 10 to 20 seconds ahead.
	/// </summary>
	private float _nextIdleBreakup;

	private bool _isPlayingEntrysounds;

	private float _leanAmount;

	private float _leanTargetAmount;

	private float _lastTimeExpressionSmall;

	private float _lastTimeExpressionBig;

	/// <summary>
	/// Full duration of the last expression, used for the per-size cooldowns and the cloth-reaction
	/// throttle.
	/// </summary>
	private float _lastExpressionLength;

	/// <summary>
	/// How long the small or big expression loop is held before LateUpdateAfterAnimation plays its
	/// end clip.
	/// </summary>
	private float _expressionIdleLength = 1.5f;

	/// <summary>
	/// Minimum seconds after the last reaction before a chance-based reaction or a new expression
	/// may play.
	/// </summary>
	private float _reactionPenaltyTime = 4f;

	private float _voiceVolume = 0.6f;

	private bool _inBeardMode;

	private bool _hasBeardReferences;

	private bool _hasBeardReactionReference;

	private bool _inPropsMode;

	private bool _hasPropsReferences;

	private bool _hasPropsReactionReference;

	private bool _inPhotoFacesMode;

	private bool _hasPhotofacesReferences;

	private float _photofaceTimeEnded;

	/// <summary>
	/// Seconds spent on the current photo face, reset by each switch and by PhotoFacesEnd.
	/// </summary>
	private float _photofaceTime;

	private float _photofaceSwitchTime;

	private float _photofaceNextPossibleTime;

	private AnimationClip _nextPhotofaceIdleClip;

	private float _nextPhotofaceIdleStartTime;

	private bool _userCanSwitchPhotofaces;

	private string _nextTransitionName;

	/// <summary>
	/// Shared by every reaction path; WillReact, CanPlayExpression, the cloth throttle and idle
	/// breakup spacing all measure from it.
	/// </summary>
	private float _lastTimeReacted;

	private float _lastReactionLength;

	public bool isEntering => _isEntering;

	public void Initialize(Character character)
	{
		// Having a Game instance means the salon scene; without one the code takes touches from
		// the main menu character loader.
		_isSalon = Game.Instance != null;
		_character = character;
		_characterGameObject = _character.characterGameObject;
		_animation = _characterGameObject.GetComponent<Animation>();
		// Outside play mode nothing below runs, so there are no distorters and no reaction
		// dictionaries.
		if (Application.isPlaying)
		{
			if (_isSalon && CharacterManager.IsDebugLoadingCharacter)
			{
				debugAnimationNames = true;
			}
			// Limits and amounts grow with the character's x scale; at scale 2 the eye limit
			// becomes 0.04 and the head limit 0.1.
			float scale = character.transform.localScale.x;
			float eyeLimit = 0.02f * scale;
			float faceLimit = 0.035f * scale;
			float headLimit = 0.05f * scale;
			float eyeAmount = 0.02f * scale;
			float faceAmount = 0.02f * scale;
			float headAmount = 0.03f * scale;
			float headRotationAmount = 0.03f * scale;
			// Both eyes use the Always group, while the face and head distorters below use the
			// BlowDry group.
			_positionAnimationDistorters.Add(new DistortAnimationPosition(leftEye, null, 0.4f, eyeAmount, 0.8f, AnimationGroup.kAnimationGroupAlways, eyeLimit));
			_positionAnimationDistorters.Add(new DistortAnimationPosition(rightEye, null, 0.4f, eyeAmount, 0.8f, AnimationGroup.kAnimationGroupAlways, eyeLimit));
			_positionAnimationDistorters.Add(new DistortAnimationPosition(face, null, 0.1f, faceAmount, 0.95f, AnimationGroup.kAnimationGroupBlowDry, faceLimit));
			_positionAnimationDistorters.Add(new DistortAnimationPosition(headTranslation, ears, 0.2f, headAmount, 0.95f, AnimationGroup.kAnimationGroupBlowDry, headLimit));
			_rotationAnimationDistorters.Add(new DistortAnimationRotation(headTranslation, 0.1f, headRotationAmount, 0.95f, AnimationGroup.kAnimationGroupBlowDry));
			RefreshReactions();
			// Tongue rest positions are taken here, from the pose at initialization, and restored
			// later whenever _dragInToungeTime is positive.
			_initialToungePositions = new Vector3[toungeTransforms.Length];
			for (int i = 0; i < _initialToungePositions.Length; i++)
			{
				_initialToungePositions[i] = toungeTransforms[i].localPosition;
			}
		}
	}

	public void RefreshReactions()
	{
		if (_isSalon)
		{
			// The entry sound runner exists only in the salon, the only case where
			// LateUpdateAfterAnimation can count as entering and call it.
			salonEntrySoundEffectsRunner = new TimedSoundEffectRunner(_character.voiceVariation.entrySoundEffects);
		}
		voiceReactions = new Dictionary<CharacterReactionType, SAEffect>();
		for (int i = 0; i < _character.voiceVariation.audioEvents.Length; i++)
		{
			// When several audio events share a reaction type, the first one is kept and the rest
			// are ignored.
			if (!voiceReactions.ContainsKey(_character.voiceVariation.audioEvents[i].reactionType))
			{
				voiceReactions.Add(_character.voiceVariation.audioEvents[i].reactionType, _character.voiceVariation.audioEvents[i].audio);
			}
		}
		reactions = new Dictionary<CharacterReactionType, List<AnimationClip>>();
		for (int j = 0; j < animationEvents.Count; j++)
		{
			// Events with the same reaction type are gathered into one list, so a random pick
			// later can return any of them.
			if (!reactions.ContainsKey(animationEvents[j].reactionType))
			{
				reactions.Add(animationEvents[j].reactionType, new List<AnimationClip>());
			}
			reactions[animationEvents[j].reactionType].Add(animationEvents[j].animationClip);
		}
		if (_character.animationVariation != null)
		{
			for (int k = 0; k < _character.animationVariation.animationReplacers.Length; k++)
			{
				CharacterAnimationReplacer characterAnimationReplacer = _character.animationVariation.animationReplacers[k];
				// A replacer only takes effect for reaction types that already have events, and it
				// replaces the whole list rather than adding to it.
				if (reactions.ContainsKey(characterAnimationReplacer.reactionToReplace))
				{
					reactions[characterAnimationReplacer.reactionToReplace] = characterAnimationReplacer.animationClip;
				}
			}
		}
		// TryGetValue sets each cached list to null when its type is missing, so users of these
		// fields check for null first.
		reactions.TryGetValue(CharacterReactionType.CharacterSelect, out _characterSelectReactions);
		reactions.TryGetValue(CharacterReactionType.IdleLoop, out _idleLoops);
		reactions.TryGetValue(CharacterReactionType.BlowdryLoop, out _blowdryAnimationLoops);
		reactions.TryGetValue(CharacterReactionType.TowelLoop, out _towelAnimationLoops);
		reactions.TryGetValue(CharacterReactionType.IdleBreakup, out _idleBreakups);
		reactions.TryGetValue(CharacterReactionType.ReactionBeardClipping, out _beardReactions);
		reactions.TryGetValue(CharacterReactionType.PropsPoseReaction, out _propsReactions);
		// CharacterReactionType.None is passed where no clip exists for that part, leaving that
		// part of the triple null.
		_facesprayAnimation = GenerateAnimationLoopWithStartEnd(CharacterReactionType.FacesprayStart, CharacterReactionType.FacesprayLoop, CharacterReactionType.None);
		_reactionSmall = GenerateAnimationLoopWithStartEnd(CharacterReactionType.ReactionSmallStart, CharacterReactionType.ReactionSmallIdle, CharacterReactionType.ReactionSmallEnd);
		_reactionBig = GenerateAnimationLoopWithStartEnd(CharacterReactionType.ReactionBigStart, CharacterReactionType.ReactionBigIdle, CharacterReactionType.ReactionBigEnd);
		_beardStationAnimation = GenerateAnimationLoopWithStartEnd(CharacterReactionType.BeardClippingStart, CharacterReactionType.BeardClippingLoop, CharacterReactionType.BeardClippingEnd);
		_propsStationAnimation = GenerateAnimationLoopWithStartEnd(CharacterReactionType.PropsPoseStart, CharacterReactionType.PropsPoseLoop, CharacterReactionType.PropsPoseEnd);
		_showerAnimation = GenerateAnimationLoopWithStartEnd(CharacterReactionType.ShowerStart, CharacterReactionType.ShowerLoop, CharacterReactionType.None);
		_beardGrowingAnimation = GenerateAnimationLoopWithStartEnd(CharacterReactionType.BeardGrowingStart, CharacterReactionType.BeardGrowingLoop, CharacterReactionType.None);
		_growAnimation = GenerateAnimationLoopWithStartEnd(CharacterReactionType.HairGrowingStart, CharacterReactionType.HairGrowingLoop, CharacterReactionType.None);
		// A station counts as available only when its start clip exists; the loop and end clips
		// are not checked here.
		_hasBeardReferences = _beardStationAnimation.startAnimation != null;
		_hasBeardReactionReference = _beardReactions != null && _beardReactions.Count > 0;
		_hasPropsReferences = _propsStationAnimation.startAnimation != null;
		_hasPropsReactionReference = _propsReactions != null && _propsReactions.Count > 0;
		_hasPhotofacesReferences = (photoFaces.photoFaces != null && photoFaces.photoFaces.Length > 0);
		// Voices are attached to photo faces only when both faces and pose voices exist.
		if (_hasPhotofacesReferences && _character.voiceVariation.photoPoseVoices.voices != null && _character.voiceVariation.photoPoseVoices.voices.Length > 0)
		{
			for (int l = 0; l < photoFaces.photoFaces.Length; l++)
			{
				for (int m = 0; m < _character.voiceVariation.photoPoseVoices.voices.Length; m++)
				{
					// Pose indices in the voice data count from 1, so pose 1 goes to face 0; only
					// the first matching voice is used.
					int poseIndex = _character.voiceVariation.photoPoseVoices.voices[m].poseIndex - 1;
					if (l == poseIndex)
					{
						photoFaces.photoFaces[l].voice = _character.voiceVariation.photoPoseVoices.voices[m].voice;
						break;
					}
				}
			}
		}
		reactions.TryGetValue(CharacterReactionType.ChairMoveLeft, out var leftLeanClips);
		reactions.TryGetValue(CharacterReactionType.ChairMoveRight, out var rightLeanClips);
		if (leftLeanClips != null && leftLeanClips.Count > 0 && rightLeanClips != null && rightLeanClips.Count > 0)
		{
			// Only the first clip of each direction is used. It runs on layer 10 as an additive,
			// clamped state whose time and weight LateUpdateAfterAnimation sets by hand each
			// frame.
			_leanLeft = _animation[leftLeanClips[0].name];
			_leanRight = _animation[rightLeanClips[0].name];
			_leanLeft.layer = 10;
			_leanRight.layer = 10;
			_leanLeft.blendMode = AnimationBlendMode.Additive;
			_leanRight.blendMode = AnimationBlendMode.Additive;
			_leanLeft.wrapMode = WrapMode.ClampForever;
			_leanRight.wrapMode = WrapMode.ClampForever;
			_leanLeft.enabled = true;
			_leanRight.enabled = true;
			_leanLeft.normalizedTime = 0f;
			_leanRight.normalizedTime = 0f;
			_leanLeft.weight = 1f;
			_leanRight.weight = 1f;
			_leanHasReferences = true;
		}
		reactions.TryGetValue(CharacterReactionType.Enter, out _enterAnimations);
		if (_enterAnimations != null && _enterAnimations.Count > 0)
		{
			// The enter clip is picked once here, so ReactOneShot later plays the same clip whose
			// length was stored.
			_selectedEnterAnimation = UnityEngine.Random.Range(0, _enterAnimations.Count);
			_enterAnimationLength = _enterAnimations[_selectedEnterAnimation].length;
			_timeOfEntering = Time.time;
			if (Game.Instance != null)
			{
				// In the salon the entrance waits for PlayEnter; with infinity as the start time
				// the entering check stays true until then.
				_timeOfEntering = float.PositiveInfinity;
			}
			else
			{
				// Outside the salon there is no entrance, so an idle loop starts at a random phase
				// instead.
				PlayIdleImmediately(UnityEngine.Random.value);
			}
		}
		// Moves the last release into the past so no look-at-touch hold is active after a refresh.
		_lastTouchTime = Time.time - _keepLookAtTouchTime * 1.5f;
		_hadTouch = false;
		for (int n = 0; n < _rotationAnimationDistorters.Count; n++)
		{
			_rotationAnimationDistorters[n].RestartDistort();
		}
		for (int p = 0; p < _positionAnimationDistorters.Count; p++)
		{
			_positionAnimationDistorters[p].RestartDistort();
		}
	}

	/// <summary>
	/// Salon entrance trigger: starts the entering window and puts the first idle breakup 10 to 20
	/// seconds after the enter clip ends.
	/// </summary>
	public void PlayEnter()
	{
		_timeOfEntering = Time.time;
		_nextIdleBreakup = _timeOfEntering + _enterAnimationLength + UnityEngine.Random.Range(10f, 20f);
		// Probability 1 always passes WillReact, so the enter clip always plays when clips exist.
		ReactOneShot(CharacterReactionType.Enter, 1f);
	}

	/// <summary>
	/// Builds a start/loop/end triple from the first clip of each reaction type; types that are
	/// None or have no clips leave that part null.
	/// </summary>
	private AnimationLoopWithStartEnd GenerateAnimationLoopWithStartEnd(CharacterReactionType startReactionType, CharacterReactionType loopReactionType, CharacterReactionType endReactionType)
	{
		AnimationLoopWithStartEnd result = new AnimationLoopWithStartEnd();
		List<AnimationClip> startClips = new List<AnimationClip>();
		List<AnimationClip> loopClips = new List<AnimationClip>();
		List<AnimationClip> endClips = new List<AnimationClip>();
		if (startReactionType != CharacterReactionType.None)
		{
			// TryGetValue overwrites the preset empty list with null on a miss, which the null
			// checks below cover.
			reactions.TryGetValue(startReactionType, out startClips);
		}
		if (loopReactionType != CharacterReactionType.None)
		{
			reactions.TryGetValue(loopReactionType, out loopClips);
		}
		if (endReactionType != CharacterReactionType.None)
		{
			reactions.TryGetValue(endReactionType, out endClips);
		}
		if (startClips != null && startClips.Count > 0)
		{
			result.startAnimation = startClips[0];
		}
		if (loopClips != null && loopClips.Count > 0)
		{
			result.loopAnimation = loopClips[0];
		}
		if (endClips != null && endClips.Count > 0)
		{
			result.endAnimation = endClips[0];
		}
		return result;
	}

	/// <summary>
	/// Must run after the Animation component has posed the bones, since it adds lean, tongue
	/// resets and distortion on top of that pose.
	/// </summary>
	public void LateUpdateAfterAnimation()
	{
		// Example: an enter clip of 3 s started at time 10 keeps entering true until time 13;
		// outside the salon it is always false.
		bool entering = _isSalon && Time.time < _timeOfEntering + _enterAnimationLength;
		_isEntering = entering;
		if (_leanHasReferences && _isSalon)
		{
			// During the entrance the lean is faded in; 1.5 s into a 3 s enter clip it is scaled
			// by 0.5.
			float leanFade = !entering ? 1f : Mathf.Clamp01((Time.time - _timeOfEntering) / _enterAnimationLength);
			// Eases toward the target, covering about 10 percent of the gap per frame at 60 fps,
			// since 0.0167 × 6 ≈ 0.1.
			_leanAmount = Mathf.Lerp(_leanAmount, _leanTargetAmount, Time.deltaTime * _leanTargetReachSpeed) * leanFade;
			// The target decays toward zero each frame, so Lean has to be called again and again
			// to keep the character leaning.
			_leanTargetAmount = Mathf.Lerp(_leanTargetAmount, 0f, Time.deltaTime * _leanAnnihilationSpeed);
			// Tiny or NaN results are set to exactly zero so neither lean clip stays slightly
			// applied.
			if (Mathf.Approximately(_leanAmount, 0f) || float.IsNaN(_leanAmount))
			{
				_leanAmount = 0f;
			}
			// A negative lean drives the left clip and a positive one the right; with -0.5 the
			// left clip sits at half its time with weight 0.5 and the right clip at 0.
			_leanLeft.normalizedTime = _leanAmount < 0f ? Mathf.Clamp01(-_leanAmount) : 0f;
			_leanRight.normalizedTime = _leanAmount > 0f ? Mathf.Clamp01(_leanAmount) : 0f;
			_leanLeft.weight = _leanLeft.normalizedTime;
			_leanRight.weight = _leanRight.normalizedTime;
			// The root also moves sideways by 0.4 units per full lean, for example 0.2 units at a
			// lean of 0.5.
			root.position += new Vector3(_leanAmount * 0.4f, 0f);
		}
		// While entering, only the entry sounds run; touch tracking, idle breakups, expression
		// endings and distortion are all skipped.
		if (entering && !Game.Instance.changingScene)
		{
			salonEntrySoundEffectsRunner.Run();
			return;
		}
		float smoothDeltaTime = Time.smoothDeltaTime;
		bool hasTouch = _isSalon ? Game.Instance.toolManager.HasTouch() : MainMenuManager.Instance.characterLoader.HasTouch();
		if (!entering)
		{
			// On release, the last touch point is kept as the look target for another 1 to 2
			// seconds.
			if (hasTouch != _hadTouch)
			{
				if (!hasTouch)
				{
					_keepLookAtTouchTime = 1f + UnityEngine.Random.Range(0f, 1f);
					_lastTouchTime = Time.time;
				}
				_hadTouch = hasTouch;
			}
			if (hasTouch)
			{
				// In the salon, lerp factor deltaTime × 100 passes 1 at normal frame rates, so the
				// look target snaps to the finger; the menu's 10 gives a slower follow.
				float lookSpeed = 100f;
				Vector3 touchPosition;
				if (_isSalon)
				{
					touchPosition = Game.Instance.toolManager.FirstTouch().ScreenPositionAtZ(_character.transform.position.z);
				}
				else
				{
					lookSpeed = 10f;
					touchPosition = MainMenuManager.Instance.characterLoader.FirstTouch().ScreenPositionAtZ(_character.transform.position.z);
				}
				_lookAtTouch = Vector3.Lerp(_lookAtTouch, touchPosition, Time.deltaTime * lookSpeed);
			}
			else if (Time.time - _lastTouchTime < _keepLookAtTouchTime)
			{
				// Within the hold window after release, the distorters are still told there is a
				// touch, so the eyes keep looking at the last point.
				hasTouch = true;
			}
		}
		if (_dragInToungeTime > 0f)
		{
			// Overwrites the animated tongue positions with their rest values until the 0.25 s
			// timer runs out.
			for (int i = 0; i < toungeTransforms.Length; i++)
			{
				toungeTransforms[i].localPosition = _initialToungePositions[i];
			}
			_dragInToungeTime -= Time.deltaTime;
		}
		if (currentLoopType == CharacterLoopType.Idle && Time.time > _nextIdleBreakup && _idleBreakups != null && _idleBreakups.Count > 0)
		{
			// The breakup is skipped if it would start within 5 seconds of the last reaction
			// ending, but it is rescheduled either way.
			if (_nextIdleBreakup > _lastTimeReacted + _lastReactionLength + 5f)
			{
				ReactOneShot(CharacterReactionType.IdleBreakup);
			}
			_nextIdleBreakup = Time.time + UnityEngine.Random.Range(10f, 20f);
		}
		// Ends a small or big expression loop once it has been held for _expressionIdleLength,
		// then queues an idle loop after the end clip.
		if ((currentLoopType == CharacterLoopType.ReactionExpressionSmall && Time.time > _lastTimeExpressionSmall + _expressionIdleLength) || (currentLoopType == CharacterLoopType.ReactionExpressionBig && Time.time > _lastTimeExpressionBig + _expressionIdleLength))
		{
			if (currentLoopType == CharacterLoopType.ReactionExpressionSmall)
			{
				CrossFadeQueued(_reactionSmall.endAnimation.name, 0.2f, QueueMode.PlayNow);
			}
			else
			{
				CrossFadeQueued(_reactionBig.endAnimation.name, 0.2f, QueueMode.PlayNow);
			}
			string randomAnimationName = GetRandomAnimationName(_idleLoops);
			PlayQueued(randomAnimationName, QueueMode.CompleteOthers);
			currentLoopType = CharacterLoopType.Idle;
		}
		// Distortion is skipped on frames with a smoothed delta above 0.1 s or below 0.001 s,
		// roughly under 10 fps or over 1000 fps.
		if (smoothDeltaTime > 0.1f || smoothDeltaTime < 0.001f)
		{
			return;
		}
		if (!entering)
		{
			for (int j = 0; j < _positionAnimationDistorters.Count; j++)
			{
				_positionAnimationDistorters[j].Distort(_lookAtTouch, hasTouch, smoothDeltaTime);
			}
			for (int k = 0; k < _rotationAnimationDistorters.Count; k++)
			{
				_rotationAnimationDistorters[k].Distort(_lookAtTouch, hasTouch, smoothDeltaTime);
			}
		}
	}

	/// <summary>
	/// Sets the lean target, clamped to -1 (left) to 1 (right); LateUpdateAfterAnimation eases
	/// toward it while it decays back to zero.
	/// </summary>
	public void Lean(float normalizedDirection)
	{
		_leanTargetAmount = Mathf.Clamp(normalizedDirection, -1f, 1f);
	}

	/// <summary>
	/// Any tool other than None maps to the StyleStart reaction, which then plays subject to the
	/// given probability.
	/// </summary>
	public void ToolReaction(ToolType toolType, float probabilityToReact = 1f)
	{
		CharacterReactionType toolReaction = GetToolReaction(toolType);
		ReactOneShot(toolReaction, probabilityToReact);
	}

	/// <summary>
	/// Switches the looping pose for the active tool and does nothing while entering or when the
	/// mapped loop type is already current.
	/// </summary>
	public void ToolReactionLoop(ToolType toolType)
	{
		if (_isEntering)
		{
			return;
		}
		CharacterLoopType loopType = ToolTypeToLoopType(toolType);
		if (loopType == currentLoopType)
		{
			return;
		}
		switch (toolType)
		{
		case ToolType.None:
		{
			string idleAnimationName = GetRandomAnimationName(_idleLoops);
			CrossFade(idleAnimationName, 0.3f);
			SetAnimationDistortersInversion(invert: false);
			break;
		}
		case ToolType.Blowdryier:
		{
			string blowdryAnimationName = GetRandomAnimationName(_blowdryAnimationLoops);
			// The blow-dry loop plays at double speed; the speed is set on its state before it is
			// faded in.
			_animation[blowdryAnimationName].speed = 2f;
			CrossFadeQueued(blowdryAnimationName, 0.2f, QueueMode.PlayNow);
			// Blow-drying and showering invert the distorters; every other tool turns inversion
			// off.
			SetAnimationDistortersInversion(invert: true);
			break;
		}
		case ToolType.Shower:
			// Start and loop are queued so the loop begins once the start clip completes.
			CrossFadeQueued(_showerAnimation.startAnimation.name, 0.2f, QueueMode.PlayNow);
			CrossFadeQueued(_showerAnimation.loopAnimation.name, 0.2f, QueueMode.CompleteOthers);
			SetAnimationDistortersInversion(invert: true);
			break;
		case ToolType.BeardGrowingLotion:
			CrossFadeQueued(_beardGrowingAnimation.startAnimation.name, 0.2f, QueueMode.PlayNow);
			CrossFadeQueued(_beardGrowingAnimation.loopAnimation.name, 0.2f, QueueMode.CompleteOthers);
			SetAnimationDistortersInversion(invert: false);
			break;
		case ToolType.Grow:
			CrossFadeQueued(_growAnimation.startAnimation.name, 0.2f, QueueMode.PlayNow);
			CrossFadeQueued(_growAnimation.loopAnimation.name, 0.2f, QueueMode.CompleteOthers);
			SetAnimationDistortersInversion(invert: false);
			break;
		case ToolType.Towel:
		{
			if (_towelAnimationLoops == null || _towelAnimationLoops.Count == 0)
			{
				// Without towel clips it returns before currentLoopType changes, so the previous
				// loop type stays in effect.
				return;
			}
			string randomAnimationName = GetRandomAnimationName(_towelAnimationLoops);
			CrossFadeQueued(randomAnimationName, 0.2f, QueueMode.PlayNow);
			SetAnimationDistortersInversion(invert: false);
			break;
		}
		case ToolType.Paint:
			CrossFadeQueued(_facesprayAnimation.startAnimation.name, 0.2f, QueueMode.PlayNow);
			CrossFadeQueued(_facesprayAnimation.loopAnimation.name, 0.2f, QueueMode.CompleteOthers);
			SetAnimationDistortersInversion(invert: false);
			break;
		}
		currentLoopType = loopType;
	}

	/// <summary>
	/// Tool types not listed fall back to Idle.
	/// </summary>
	private CharacterLoopType ToolTypeToLoopType(ToolType toolType)
	{
		return toolType switch
		{
			ToolType.None => CharacterLoopType.Idle, 
			ToolType.Blowdryier => CharacterLoopType.Blowdry, 
			ToolType.Paint => CharacterLoopType.FaceSpray, 
			ToolType.Shower => CharacterLoopType.Shower, 
			ToolType.BeardGrowingLotion => CharacterLoopType.BeardGrowingLotion, 
			ToolType.Grow => CharacterLoopType.Grow, 
			ToolType.Towel => CharacterLoopType.Towel, 
			_ => CharacterLoopType.Idle, 
		};
	}

	/// <summary>
	/// Plays a small or big expression if not entering, that size's cooldown has passed and
	/// WillReact allows it; in beard or props mode a station reaction plays instead.
	/// </summary>
	public void ToolReactionExpression(CharacterReactionExpression expression, float probabilityToReact = 1f, float expressionIdleLength = 1.5f)
	{
		// Cooldown example: last small expression at 10 s with a length of 3 s and the 4 s penalty
		// allows the next small one only after 17 s.
		if (!_isEntering && Time.time > ((expression == CharacterReactionExpression.Small) ? _lastTimeExpressionSmall : _lastTimeExpressionBig) + _lastExpressionLength + _reactionPenaltyTime && WillReact(probabilityToReact))
		{
			_expressionIdleLength = expressionIdleLength;
			_lastTimeReacted = Time.time;
			if (_inBeardMode && _hasBeardReactionReference)
			{
				string beardReactionName = GetRandomAnimationName(_beardReactions);
				CrossFadeQueued(beardReactionName, 0.2f, QueueMode.PlayNow);
				// After a station reaction the station loop is queued again, and currentLoopType
				// stays on the station loop.
				CrossFadeQueued(_beardStationAnimation.loopAnimation.name, 0.2f, QueueMode.CompleteOthers);
				if (expression == CharacterReactionExpression.Small)
				{
					_lastTimeExpressionSmall = _lastTimeReacted;
				}
				else if (expression == CharacterReactionExpression.Big)
				{
					_lastTimeExpressionBig = _lastTimeReacted;
				}
				_lastExpressionLength = _animation[beardReactionName].length;
				// Station reactions always use the small-reaction voice, whatever the requested
				// size.
				PlayAudioVoice(CharacterReactionType.ReactionSmallStart);
			}
			else if (_inPropsMode && _hasPropsReactionReference)
			{
				string propsReactionName = GetRandomAnimationName(_propsReactions);
				CrossFadeQueued(propsReactionName, 0.2f, QueueMode.PlayNow);
				CrossFadeQueued(_propsStationAnimation.loopAnimation.name, 0.2f, QueueMode.CompleteOthers);
				if (expression == CharacterReactionExpression.Small)
				{
					_lastTimeExpressionSmall = _lastTimeReacted;
				}
				else if (expression == CharacterReactionExpression.Big)
				{
					_lastTimeExpressionBig = _lastTimeReacted;
				}
				_lastExpressionLength = _animation[propsReactionName].length;
				PlayAudioVoice(CharacterReactionType.ReactionSmallStart);
			}
			else
			{
				switch (expression)
				{
				case CharacterReactionExpression.Small:
					CrossFadeQueued(_reactionSmall.startAnimation.name, 0.2f, QueueMode.PlayNow);
					PlayQueued(_reactionSmall.loopAnimation.name, QueueMode.CompleteOthers);
					// Setting the expression loop type lets LateUpdateAfterAnimation play the end
					// clip after the hold time.
					currentLoopType = CharacterLoopType.ReactionExpressionSmall;
					_lastTimeExpressionSmall = _lastTimeReacted;
					// The stored length covers start, hold and end; for example 0.8 + 1.5 + 0.7 =
					// 3 s.
					_lastExpressionLength = _reactionSmall.startAnimation.length + _expressionIdleLength + _reactionSmall.endAnimation.length;
					PlayAudioVoice(CharacterReactionType.ReactionSmallStart);
					break;
				case CharacterReactionExpression.Big:
					CrossFadeQueued(_reactionBig.startAnimation.name, 0.2f, QueueMode.PlayNow);
					PlayQueued(_reactionBig.loopAnimation.name, QueueMode.CompleteOthers);
					currentLoopType = CharacterLoopType.ReactionExpressionBig;
					_lastTimeExpressionBig = _lastTimeReacted;
					_lastExpressionLength = _reactionBig.startAnimation.length + _expressionIdleLength + _reactionBig.endAnimation.length;
					PlayAudioVoice(CharacterReactionType.ReactionBigStart);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Starts a random idle loop at the given normalized phase, from 0 to 1, so characters do not
	/// idle in step.
	/// </summary>
	private void PlayIdleImmediately(float timeOffset)
	{
		string randomAnimationName = GetRandomAnimationName(_idleLoops);
		Play(randomAnimationName);
		_animation[randomAnimationName].normalizedTime = timeOffset;
	}

	/// <summary>
	/// The integer Random.Range excludes the maximum, so every index is reachable; an empty list
	/// yields index 0, which is out of range, so callers check for null or empty lists first.
	/// </summary>
	private string GetRandomAnimationName(List<AnimationClip> arr)
	{
		return arr[UnityEngine.Random.Range(0, arr.Count)].name;
	}

	/// <summary>
	/// Applies the same inversion flag to all position and rotation distorters.
	/// </summary>
	private void SetAnimationDistortersInversion(bool invert)
	{
		for (int i = 0; i < _positionAnimationDistorters.Count; i++)
		{
			_positionAnimationDistorters[i].isInverted = invert;
		}
		for (int j = 0; j < _rotationAnimationDistorters.Count; j++)
		{
			_rotationAnimationDistorters[j].isInverted = invert;
		}
	}

	/// <summary>
	/// Plays a random small or big expression for cloth changes, ignoring probability and the
	/// penalty time.
	/// </summary>
	public void ClothReactionExpression()
	{
		if (_isEntering)
		{
			return;
		}
		// Throttled to a quarter of the last expression length; after a 3 s expression the next
		// one may start 0.75 s later.
		if (Time.time < _lastTimeReacted + _lastExpressionLength * 0.25f)
		{
			return;
		}
		_lastTimeReacted = Time.time;
		CharacterReactionExpression expression = (UnityEngine.Random.value > 0.5f) ? CharacterReactionExpression.Big : CharacterReactionExpression.Small;
		// The 1 s hold only feeds the stored length; the hold measured in LateUpdateAfterAnimation
		// still uses _expressionIdleLength from the last ToolReactionExpression call, or its
		// default of 1.5 s.
		float holdLength = 1f;
		switch (expression)
		{
		case CharacterReactionExpression.Small:
			CrossFadeQueued(_reactionSmall.startAnimation.name, 0.2f, QueueMode.PlayNow);
			PlayQueued(_reactionSmall.loopAnimation.name, QueueMode.CompleteOthers);
			currentLoopType = CharacterLoopType.ReactionExpressionSmall;
			_lastTimeExpressionSmall = _lastTimeReacted;
			_lastExpressionLength = _reactionSmall.startAnimation.length + holdLength + _reactionSmall.endAnimation.length;
			PlayAudioVoice(CharacterReactionType.ReactionSmallStart);
			break;
		case CharacterReactionExpression.Big:
			CrossFadeQueued(_reactionBig.startAnimation.name, 0.2f, QueueMode.PlayNow);
			PlayQueued(_reactionBig.loopAnimation.name, QueueMode.CompleteOthers);
			currentLoopType = CharacterLoopType.ReactionExpressionBig;
			_lastTimeExpressionBig = _lastTimeReacted;
			_lastExpressionLength = _reactionBig.startAnimation.length + holdLength + _reactionBig.endAnimation.length;
			PlayAudioVoice(CharacterReactionType.ReactionBigStart);
			break;
		}
	}

	/// <summary>
	/// Plays a random character-select clip and its voice, if any such clips exist.
	/// </summary>
	public void PlaySelectionAnimation()
	{
		if (_characterSelectReactions != null && _characterSelectReactions.Count != 0)
		{
			string randomAnimationName = GetRandomAnimationName(_characterSelectReactions);
			CrossFadeQueued(randomAnimationName, 0.2f, QueueMode.PlayNow);
			PlayAudioVoice(CharacterReactionType.CharacterSelect);
		}
	}

	/// <summary>
	/// Plays one random clip of the reaction type, queues a random idle after it, and records when
	/// and how long it played for cooldowns.
	/// </summary>
	private void ReactOneShot(CharacterReactionType reaction, float probabilityToReact = 1f)
	{
		bool willReact = reaction != CharacterReactionType.None && WillReact(probabilityToReact);
		if (!willReact)
		{
			return;
		}
		List<AnimationClip> clips = new List<AnimationClip>();
		reactions.TryGetValue(reaction, out clips);
		if (clips != null && clips.Count > 0)
		{
			// Enter uses the index picked in RefreshReactions so the clip matches
			// _enterAnimationLength.
			string randomAnimationName = (reaction == CharacterReactionType.Enter) ? clips[_selectedEnterAnimation].name : GetRandomAnimationName(clips);
			CrossFadeQueued(randomAnimationName, 0.2f, QueueMode.PlayNow);
			// Assumes idle loops exist, since GetRandomAnimationName indexes the list directly.
			CrossFadeQueued(GetRandomAnimationName(_idleLoops), 0.2f, QueueMode.CompleteOthers);
			// Voices for one-shot reactions are played only in the salon.
			if (Game.Instance != null)
			{
				PlayAudioVoice(reaction);
			}
			_lastTimeReacted = Time.time;
			_lastReactionLength = _animation[randomAnimationName].length;
		}
	}

	/// <summary>
	/// Looks up the first voice stored for the reaction type and plays it at _voiceVolume; types
	/// without a voice play nothing.
	/// </summary>
	private void PlayAudioVoice(CharacterReactionType reaction)
	{
		if (_character.voiceVariation != null)
		{
			voiceReactions.TryGetValue(reaction, out var effect);
			if (effect != null)
			{
				AudioManager.PlayEffect(effect, 0f, _voiceVolume, -1f);
			}
		}
	}

	/// <summary>
	/// A probability of about 1 always passes and skips the penalty; about 0 always fails;
	/// otherwise the roll must succeed and 4 s must have passed since the last reaction.
	/// </summary>
	private bool WillReact(float probabilityToReact)
	{
		if (!Mathf.Approximately(probabilityToReact, 1f))
		{
			if (!Mathf.Approximately(probabilityToReact, 0f) && UnityEngine.Random.value < probabilityToReact)
			{
				// For example, p = 0.3 passes on about 30 percent of rolls, and only when the
				// penalty time has elapsed.
				return Time.time > _lastTimeReacted + _reactionPenaltyTime;
			}
			return false;
		}
		return true;
	}

	public CharacterReactionType GetToolReaction(ToolType toolType)
	{
		if (toolType == ToolType.None)
		{
			return CharacterReactionType.None;
		}
		return CharacterReactionType.StyleStart;
	}

	/// <summary>
	/// Uses the same penalty rule as WillReact, measured against the caller's time value.
	/// </summary>
	public bool CanPlayExpression(float currentTime)
	{
		return currentTime > _lastTimeReacted + _reactionPenaltyTime;
	}

	/// <summary>
	/// Enters the beard station once: the start clip, then its loop, queued to begin when the start
	/// completes.
	/// </summary>
	public void BeardStart()
	{
		if (!_isEntering && _hasBeardReferences && !_inBeardMode)
		{
			CrossFadeQueued(_beardStationAnimation.startAnimation.name, 0.2f, QueueMode.PlayNow);
			PlayQueued(_beardStationAnimation.loopAnimation.name, QueueMode.CompleteOthers);
			currentLoopType = CharacterLoopType.BeardIdle;
			_inBeardMode = true;
		}
	}

	/// <summary>
	/// Jumps straight to the beard loop when not already there, for example after another loop
	/// replaced it, without replaying the start clip.
	/// </summary>
	public void BeardLoop()
	{
		if (!_isEntering && _hasBeardReferences && currentLoopType != CharacterLoopType.BeardIdle)
		{
			CrossFadeQueued(_beardStationAnimation.loopAnimation.name, 0.2f, QueueMode.PlayNow);
			_inBeardMode = true;
			currentLoopType = CharacterLoopType.BeardIdle;
		}
	}

	/// <summary>
	/// Plays the end clip, then fades to a random idle at a random phase; resetting
	/// _lastTimeReacted starts a new penalty window.
	/// </summary>
	public void BeardEnd()
	{
		if (!_isEntering && _hasBeardReferences && _inBeardMode)
		{
			CrossFadeQueued(_beardStationAnimation.endAnimation.name, 0.3f, QueueMode.PlayNow);
			string randomAnimationName = GetRandomAnimationName(_idleLoops);
			_animation[randomAnimationName].normalizedTime = UnityEngine.Random.value;
			CrossFade(randomAnimationName, 0.3f);
			if (debugAnimationNames)
			{
				Debug.Log("Beard end: " + _beardStationAnimation.endAnimation.name + " Idle: " + randomAnimationName);
			}
			currentLoopType = CharacterLoopType.Idle;
			_inBeardMode = false;
			_lastTimeReacted = Time.time;
		}
	}

	/// <summary>
	/// Same flow as BeardStart, using the props station clips and loop type.
	/// </summary>
	public void PropsStart()
	{
		if (!_isEntering && _hasPropsReferences && !_inPropsMode)
		{
			CrossFadeQueued(_propsStationAnimation.startAnimation.name, 0.2f, QueueMode.PlayNow);
			PlayQueued(_propsStationAnimation.loopAnimation.name, QueueMode.CompleteOthers);
			currentLoopType = CharacterLoopType.Props;
			_inPropsMode = true;
		}
	}

	/// <summary>
	/// Same flow as BeardLoop, for the props station.
	/// </summary>
	public void PropsLoop()
	{
		if (!_isEntering && _hasPropsReferences && currentLoopType != CharacterLoopType.Props)
		{
			CrossFadeQueued(_propsStationAnimation.loopAnimation.name, 0.2f, QueueMode.PlayNow);
			_inPropsMode = true;
			currentLoopType = CharacterLoopType.Props;
		}
	}

	/// <summary>
	/// Same flow as BeardEnd, for the props station.
	/// </summary>
	public void PropsEnd()
	{
		if (!_isEntering && _hasPropsReferences && _inPropsMode)
		{
			CrossFadeQueued(_propsStationAnimation.endAnimation.name, 0.3f, QueueMode.PlayNow);
			string randomAnimationName = GetRandomAnimationName(_idleLoops);
			_animation[randomAnimationName].normalizedTime = UnityEngine.Random.value;
			CrossFade(randomAnimationName, 0.3f);
			if (debugAnimationNames)
			{
				Debug.Log("Props end: " + _propsStationAnimation.endAnimation.name + " Idle: " + randomAnimationName);
			}
			currentLoopType = CharacterLoopType.Idle;
			_inPropsMode = false;
			_lastTimeReacted = Time.time;
		}
	}

	/// <summary>
	/// Called every frame while photo faces are active; it waits 0.2 s after PhotoFacesEnd before
	/// taking over again.
	/// </summary>
	public void PhotoFacesLoop(bool canSwitchFaces)
	{
		if (!_isEntering && _hasPhotofacesReferences && Time.time >= _photofaceTimeEnded + 0.2f)
		{
			if (currentLoopType != CharacterLoopType.Photofaces)
			{
				// Entering photo faces from another loop resets the tongue to its rest pose for
				// 0.25 s.
				_dragInToungeTime = 0.25f;
			}
			currentLoopType = CharacterLoopType.Photofaces;
			// Switches on first entry, and after that only once the current transition and idle
			// have run, and only when the caller allows it.
			if (canSwitchFaces && (!_inPhotoFacesMode || _photofaceTime >= _photofaceSwitchTime))
			{
				// Only the first entry crossfades from the running clip; later switches start the
				// transition directly with Play.
				PhotoFacesNext(!_inPhotoFacesMode);
				_userCanSwitchPhotofaces = true;
			}
			// After the transition length has passed, the idle for the current face is played;
			// Play is called again on each later frame.
			if (_nextPhotofaceIdleClip != null && _photofaceTime >= _nextPhotofaceIdleStartTime)
			{
				Play(_nextPhotofaceIdleClip.name);
			}
			_inPhotoFacesMode = true;
			_photofaceTime += Time.deltaTime;
		}
	}

	/// <summary>
	/// Plays the next transition from photoFaces, stores its idle and plays its voice; calls closer
	/// together than 80 percent of the last transition length are ignored.
	/// </summary>
	public void PhotoFacesNext(bool crossfade = true)
	{
		if (Time.time >= _photofaceNextPossibleTime)
		{
			AnimationClip nextTransition = photoFaces.GetNextTransition();
			AnimationClip nextIdle = photoFaces.GetNextIdle();
			SAEffect nextVoice = photoFaces.GetNextVoice();
			_nextTransitionName = nextTransition.name;
			if (crossfade)
			{
				CrossFade(nextTransition.name, 0.3f);
			}
			else
			{
				Play(nextTransition.name);
			}
			_nextPhotofaceIdleClip = nextIdle;
			_nextPhotofaceIdleStartTime = nextTransition.length;
			if (nextVoice != null)
			{
				AudioManager.PlayEffect(nextVoice, 0f, _voiceVolume, -1f);
			}
			// Example: a 1 s transition and a 2 s idle give a switch time of 2.95 s, and another
			// switch becomes possible 0.8 s after this one.
			_photofaceSwitchTime = nextTransition.length + nextIdle.length - 0.05f;
			_photofaceNextPossibleTime = Time.time + nextTransition.length * 0.8f;
			_photofaceTime = 0f;
		}
	}

	/// <summary>
	/// Leaves photo faces, resets their timers, starts a random idle at a random phase and starts
	/// the 0.2 s re-entry delay and a 0.25 s tongue reset.
	/// </summary>
	public void PhotoFacesEnd()
	{
		if (_inPhotoFacesMode)
		{
			_inPhotoFacesMode = false;
			_nextPhotofaceIdleStartTime = 0f;
			_photofaceTimeEnded = Time.time;
			_nextPhotofaceIdleClip = null;
			currentLoopType = CharacterLoopType.Idle;
			_lastTimeReacted = Time.time;
			_photofaceTime = 0f;
			string randomAnimationName = GetRandomAnimationName(_idleLoops);
			_animation[randomAnimationName].normalizedTime = UnityEngine.Random.value;
			CrossFade(randomAnimationName, 0.3f);
			_dragInToungeTime = 0.25f;
		}
	}

	/// <summary>
	/// Thin wrappers over the Animation component that log each call when debugAnimationNames is
	/// set.
	/// </summary>
	private void CrossFade(string animationName, float fadeTime, PlayMode playMode = PlayMode.StopSameLayer)
	{
		if (debugAnimationNames)
		{
			Debug.Log("CrossFade || Name: " + animationName + " Fade: " + fadeTime + " PlayMode: " + playMode);
		}
		_animation.CrossFade(animationName, fadeTime, playMode);
	}

	private void CrossFadeQueued(string animationName, float fadeTime, QueueMode queueMode)
	{
		if (debugAnimationNames)
		{
			Debug.Log("CrossFadeQueued || Name: " + animationName + " Fade: " + fadeTime + " QueueMode: " + queueMode);
		}
		_animation.CrossFadeQueued(animationName, fadeTime, queueMode);
	}

	private void PlayQueued(string animationName, QueueMode queueMode)
	{
		if (debugAnimationNames)
		{
			Debug.Log("PlayQueued || Name: " + animationName + " QueueMode: " + queueMode);
		}
		_animation.PlayQueued(animationName, queueMode);
	}

	private void Play(string animationName)
	{
		if (debugAnimationNames)
		{
			Debug.Log("Play || Name: " + animationName);
		}
		_animation.Play(animationName);
	}
}
