/*
 * Runs the main-menu character picker: characters shown on table polaroids, chosen by touch, and
 * reshuffled by throwing a fresh stack of cards over the table. Init (play mode only) shuffles
 * each character's variations, builds a pool of thrown cards and sets render queues. Setup then
 * instantiates characters and registers touch handling; Init must come first because
 * InstantiateCharacters writes into the array Init allocates. Each frame, Tick drives the press
 * scaling, the select animation and, after ThrowInCards, ThrowInCardsRoutine. Character index i
 * sits on table slot _shuffledPositionIndexes[i].
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class MainMenuCharacterLoader : SubComponent
{	
	public SAEffect polaroidsThrownInSound;
	public SAEffect polaroidInSound;
	public SAEffect polaroidOutSound;
	public SAEffect polaroidPressSound;

	public GameObject polaroidPrefab;
	public Transform polaroidOrigin;
	public PolaroidPicture[] polaroidTableTargets;	

    public AnimationCurve cardsRampFadeCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
    public AnimationCurve cardsThrowInMoveCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
    public AnimationCurve cardsThrowInRotationCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));

    public AnimationCurve pressCharacterAnimationCurve;
    public AnimationCurve selectedCharacterAnimationCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));

    public CharacterVariationObject[] characterVariationsToLoad;
    
    private STTouch _touch;    
    private float[] _animatingTimes;    
    private float _pressAnimationDuration;
    private float _selectAnimationTime;
    /// <summary>
    /// Maps each character index to a table slot. It is rebuilt on every character load, so
    /// characters land in new spots.
    /// </summary>
    private int[] _shuffledPositionIndexes;

    /// <summary>
    /// -1 means nothing is highlighted. Otherwise it is an index into characterVariationsToLoad,
    /// not a table slot.
    /// </summary>
    private int _selectedCharacterIndex = -1;
    private float _selectAnimationDuration = 0.25f;

    /// <summary>
    /// Size of the thrown-card pool. Each throw takes a consecutive run of cards from it, wrapping
    /// at this count.
    /// </summary>
    private int _thrownPolaroidPoolCount = 32;
    private float _throwInCardsTotalTime = 1.5f;
    private float _throwInCardsMovementTime = 0.55f;
    private float _throwInCardsRandomSubtractionRange = 0.22f;
    private float _throwInCardsOffsetStartRotationRange = 180f;
    /// <summary>
    /// Per-card start offsets from the throw origin, stacked 0.3, 0.2, 0.1 and 0 units upward and
    /// indexed by table slot.
    /// </summary>
    private Vector3[] _throwInOriginOffset = new Vector3[] { new Vector3(0f, 3f) / 10f, new Vector3(0, 2f) / 10f, new Vector3(0, 1f) / 10f, Vector3.zero };
    private CharacterVariation[] _currentVariations;
    private ThrownPolaroidPicture[] _thrownInPolaroidsPool;

    /// <summary>
    /// Static overlays draw first, then static frames, shadows, thrown overlays and thrown frames.
    /// SetRenderOrders raises the thrown values further for each batch.
    /// </summary>
    private int staticOverlaysRenderQueue = 3500;
    private int staticFramesRenderQueue = 3501;
    private int thrownShadowRenderQueue = 3502;
    private int thrownOverlaysRenderQueue = 3503;
    private int thrownFramesRenderQueue = 3504;
    
    private int _thrownInStartIndex;
    private bool _cardsThrownIn;
    private float _timeOfStartThrowingInCards;
    private float _timeThrowingInCardsEnds;
    private float _throwInPenaltyTime;

    private float _tintTotalTime;

    private bool _didLoadNextCharacterVariations = false;
    private bool _setNextCardRotations = false;

    private bool _cardsMoving;

    private Vector3 _characterScale = new Vector3(0.22f, 0.22f, 0.1f);
    private float _minCharacterScaleZ = 0.1f;
    private float _maxCharacterScaleZ = 0.22f;
    private float _minCharacterPosZ = 0f;
    private float _maxCharacterPosZ = 0.01f;
    private bool _hasSelected;
    private Collider _touchDownCardCollider;
    /// <summary>
    /// The card touched first in the current press. The highlight stays tied to it until release.
    /// </summary>
    private int _firstSelectedCharacterIndex = -1;

    public delegate void OnPolaroidDelegate(int targetIndex);
    [NonSerialized]
    public OnPolaroidDelegate OnThrownCardDone;
    
    public Character selectedCharacter
    {
        get
        {
            if(_selectedCharacterIndex == -1)
            {
                return null;
            }
            else
            {
                return characterVariationsToLoad[_selectedCharacterIndex].characterVariations.instantiatedCharacter;
            }
        }
    }

    public Transform selectedPolaroid
    {
        get
        {
            if(_selectedCharacterIndex == -1)
            {
                return null;
            }
            else
            {
                // Goes through the shuffle map, because the selection stores a character index
                // rather than a slot.
                return polaroidTableTargets[_shuffledPositionIndexes[_selectedCharacterIndex]].transform;
            }
        }
    }

	public override void Init()
	{
		if(Application.isPlaying)
		{
            // Must be allocated before Setup, since InstantiateCharacters stores each character's
            // picked variation here.
            _currentVariations = new CharacterVariation[characterVariationsToLoad.Length];
            for(int i=0; i<characterVariationsToLoad.Length; i++)
			{
				characterVariationsToLoad[i].characterVariations.ShuffleIndexes();
			}

            _thrownInPolaroidsPool = new ThrownPolaroidPicture[_thrownPolaroidPoolCount];
            for(int i=0; i<_thrownInPolaroidsPool.Length; i++)
            {
                _thrownInPolaroidsPool[i] = ((GameObject)UnityEngine.Object.Instantiate(polaroidPrefab, polaroidOrigin.position, polaroidOrigin.rotation)).GetComponent<ThrownPolaroidPicture>();
                _thrownInPolaroidsPool[i].Init();
            }

            for(int i=0; i< polaroidTableTargets.Length; i++)
            {
                polaroidTableTargets[i].tintOverlayRenderer.enabled = false;
            }

            // The tint phase is what remains of the throw after the cards' movement: 1.5 − 0.55 =
            // 0.95 s.
            _tintTotalTime = _throwInCardsTotalTime - _throwInCardsMovementTime;

            // Minimum gap between throws. The pool size is divided by the slot count in integers:
            // with 4 slots, 32/4 = 8, giving 1.5/8 = 0.1875 s.
            _throwInPenaltyTime = _throwInCardsTotalTime / (_thrownPolaroidPoolCount / polaroidTableTargets.Length);

            SetRenderOrders();
        }
	}

	private void SetRenderOrders()
    {
        // Materials are read through .material from the first table card and the first pool card.
        // This yields instances whose render queues are set here and then shared by every card via
        // sharedMaterial.
        Material staticFramesMaterial = polaroidTableTargets[0].frameRenderer.material;
        Material staticOverlaysMaterial = polaroidTableTargets[0].tintOverlayRenderer.material;
        Material thrownShadowsMaterial = _thrownInPolaroidsPool[0].shadowRenderer.material;
        Material thrownFramesMaterial = _thrownInPolaroidsPool[0].frameRenderer.material;
        Material thrownOverlaysMaterial = _thrownInPolaroidsPool[0].overlayRenderer.material;

        staticFramesMaterial.renderQueue = staticFramesRenderQueue;
        staticOverlaysMaterial.renderQueue = staticOverlaysRenderQueue;
        thrownShadowsMaterial.renderQueue = thrownShadowRenderQueue;
        thrownFramesMaterial.renderQueue = thrownFramesRenderQueue;
        thrownOverlaysMaterial.renderQueue = thrownOverlaysRenderQueue;

        for(int i=0; i<polaroidTableTargets.Length; i++)
        {
            polaroidTableTargets[i].frameRenderer.sharedMaterial = staticFramesMaterial;
            polaroidTableTargets[i].tintOverlayRenderer.material = staticOverlaysMaterial;

        }

        for(int i=0; i<_thrownInPolaroidsPool.Length; i++)
        {
            // Each batch of as many cards as there are table slots gets its own frame and overlay
            // copies, with queues raised by the pool length. Later batches therefore draw over
            // earlier ones. With 4 slots and 32 cards, the first batch uses frames 3536 and
            // overlays 3535, the next 3568 and 3567. The fields themselves are increased, so the
            // queues keep rising if this runs again.
            if(i % polaroidTableTargets.Length == 0)
            {
                thrownFramesMaterial = new Material(thrownFramesMaterial);
                // The thrown overlay copies the static overlay material, not the previous thrown
                // overlay.
                thrownOverlaysMaterial = new Material(staticOverlaysMaterial);
                thrownFramesRenderQueue = thrownFramesRenderQueue + _thrownInPolaroidsPool.Length;                
                thrownOverlaysRenderQueue = thrownOverlaysRenderQueue + _thrownInPolaroidsPool.Length;
                thrownFramesMaterial.renderQueue = thrownFramesRenderQueue;
                thrownOverlaysMaterial.renderQueue = thrownOverlaysRenderQueue;
            }
            _thrownInPolaroidsPool[i].shadowRenderer.sharedMaterial = thrownShadowsMaterial;
            _thrownInPolaroidsPool[i].frameRenderer.sharedMaterial = thrownFramesMaterial;
            _thrownInPolaroidsPool[i].overlayRenderer.sharedMaterial = thrownOverlaysMaterial;
        }
    }
	
	public override void Setup()
	{
        // The press animation length is the time of the curve's last key. Tick eases each card
        // toward it while the card is pressed.
        _pressAnimationDuration = pressCharacterAnimationCurve.keys[pressCharacterAnimationCurve.length - 1].time;

        InstantiateCharacters();

        SimplyTouch.Instance.AddTouchDelegate(OnTouch, STTouchPriority.gui);

        // Cards call OnThrownCardDone with their table slot when they land.
        OnThrownCardDone += OnThrownCardDoneEvent;
	}

    public override void LateSetup()
    {
        for(int i=0; i<polaroidTableTargets.Length; i++)
        {
            polaroidTableTargets[i].SetToCurrentToggleRotation();
        }
    }

    void OnDestroy()
    {
        // Drops all subscribers, so landing cards no longer call into this object.
        OnThrownCardDone = null;
    }
	public void LoadNextRandomCharacters()
	{
        InstantiateCharacters();
    }

    private void InstantiateCharacters()
    {
        // Each character gets a new random slot on every load.
        _shuffledPositionIndexes = new int[polaroidTableTargets.Length];
        for(int i=0; i<_shuffledPositionIndexes.Length; i++)
        {
            _shuffledPositionIndexes[i] = i;
        }
        Utils.ShuffleArray(_shuffledPositionIndexes);
        Vector3 characterOffset = new Vector3(0f, -2.6f/10f);

        _animatingTimes = new float[characterVariationsToLoad.Length];
        for (int i = 0; i < characterVariationsToLoad.Length; i++)
        {
            GameObject prefabGO = characterVariationsToLoad[i].characterPrefab.gameObject;
            Transform characterTarget = polaroidTableTargets[_shuffledPositionIndexes[i]].parentTransform;

            GameObject instantiatedGO = characterVariationsToLoad[i].characterVariations.instantiatedCharacterGO;
            bool wasAlreadyInstantiated = true;
            // Characters are created once and reused on later loads. Only a fresh one gets
            // SetRenderQueue components on its cloth renderers and the reduced menu scale.
            if (instantiatedGO == null)
            {
                instantiatedGO = UnityEngine.Object.Instantiate(prefabGO, characterTarget.position, characterTarget.rotation) as GameObject;
                Character c = instantiatedGO.GetComponent<Character>();

                for (int j = 0; j < c.characterClothes.clothTypeToMeshDatas.Length; j++)
                {
                    c.characterClothes.clothTypeToMeshDatas[j].meshRenderer.gameObject.AddComponent<SetRenderQueue>();
                }

                instantiatedGO.transform.localScale = Vector3.Scale(instantiatedGO.transform.localScale, _characterScale);

                wasAlreadyInstantiated = false;

            }

            characterVariationsToLoad[i].characterVariations.instantiatedCharacterGO = instantiatedGO;

            Character instantiatedCharacter = characterVariationsToLoad[i].characterVariations.instantiatedCharacterGO.GetComponent<Character>();

            Transform targetTransform = instantiatedGO.transform;
            targetTransform.position = characterTarget.position;
            targetTransform.rotation = characterTarget.rotation;
            // Parented to the slot's card, so the card scaling in Tick scales the character with
            // it. The local offset lowers it by 0.26 plus the character's own polaroid offset.
            targetTransform.parent = characterTarget;                     
            targetTransform.localPosition = characterOffset + instantiatedCharacter.polaroidOffset;
            characterVariationsToLoad[i].characterVariations.instantiatedCharacter = instantiatedCharacter;

            // Advances this character type's cycling order, so each load shows the next hair and
            // animation.
            _currentVariations[i] = characterVariationsToLoad[i].characterVariations.GetNextRandomVariation();

            instantiatedCharacter.hairVariation = _currentVariations[i].hairVariation;
            instantiatedCharacter.animationVariation = _currentVariations[i].animationVariation;
            instantiatedCharacter.voiceVariation = _currentVariations[i].voiceVariation;

            if(instantiatedCharacter.hairVariation != null)
            {
                instantiatedCharacter.hairVariation.RandomizeClothVariation();
                instantiatedCharacter.hairVariation.RandomizeAccessoriesVariation();
                // Randomizes cloth and accessories on the hair data, and colors the card
                // background from its top and bottom colors.
                polaroidTableTargets[_shuffledPositionIndexes[i]].GenerateBackgroundMesh(instantiatedCharacter.hairVariation.polaroidColorTop, instantiatedCharacter.hairVariation.polaroidColorBottom);
            }

            // A reused character already exists in the scene, so its hair and reactions are
            // reloaded to match the new picks.
            if (wasAlreadyInstantiated)
            {
                instantiatedCharacter.characterHairs.LoadHairVariation();
                instantiatedCharacter.characterAnimation.RefreshReactions();	
            }


            for (int j = 0; j < instantiatedCharacter.characterClothes.clothTypeToMeshDatas.Length; j++)
            {
                // Reapplied on every load, after the new variation has been set.
                instantiatedCharacter.characterClothes.clothTypeToMeshDatas[j].meshRenderer.gameObject.GetComponent<SetRenderQueue>().Apply();
            }            

            // Resets press progress, so no card starts out scaled.
            _animatingTimes[i] = 0f;
        }
    }

    public void SetCharacterScaleZ(float normalizedTime)
    {
        // Mathf.Lerp clamps the input. 0 gives a depth scale of 0.1 at z 0, 1 gives 0.22 at z
        // 0.01, and 0.5 gives 0.16 at 0.005.
        float scaleZ = Mathf.Lerp(_minCharacterScaleZ, _maxCharacterScaleZ, normalizedTime);
        float posZ = Mathf.Lerp(_minCharacterPosZ, _maxCharacterPosZ, normalizedTime);

        for(int i=0; i<characterVariationsToLoad.Length; i++)
        {
            Transform t = characterVariationsToLoad[i].characterVariations.instantiatedCharacter.transform;
            t.localScale = new Vector3(_characterScale.x, _characterScale.y, scaleZ);
            t.localPosition = new Vector3(t.localPosition.x, t.localPosition.y, posZ);
        }
    }

    /// <summary>
    /// Clears all press and selection state so the picker takes input again. ThrowInCards calls
    /// this before each throw.
    /// </summary>
    public void ReleaseSelectedCharacter()
    {
        _touch = null;
        _hasSelected = false;
        _firstSelectedCharacterIndex = -1;
        _selectedCharacterIndex = -1;
        _touchDownCardCollider = null;
    }

    private void OnTouch(List<STTouch> touches)
    {
        // Touches are ignored once a character is chosen, and while the main menu is transitioning
        // or on its start screen.
        if(_hasSelected || MainMenuManager.Instance.IsInTransition() || MainMenuManager.Instance.IsInStartScreen())
        {
            return;
        }
        if(_touch == null)
        {
            // Only a new press starts tracking. The collider under it is kept so the highlight can
            // be tied to the card that was first pressed.
            _touch = SimplyTouch.FilterTouch(STTouchState.Press, false);

            if (_touch != null)
            {
                Ray touchRay = _touch.ToRay();
                _touchDownCardCollider = GetPolaroidCollider(touchRay);
                OnTouchUpdate();
            }
        }
        else if (_touch.State == STTouchState.Release)
        {
            // On release, a still-highlighted card commits. The selection locks, the menu moves to
            // the salon with this character's prefab and variation, and the character plays its
            // selection animation.
            _touch = null;

            if (_selectedCharacterIndex != -1)
            {
                _hasSelected = true;
                MainMenuManager.Instance.TransitionToSalon(characterVariationsToLoad[_selectedCharacterIndex].characterPrefab, _currentVariations[_selectedCharacterIndex]);
                characterVariationsToLoad[_selectedCharacterIndex].characterVariations.instantiatedCharacter.characterAnimation.PlaySelectionAnimation();
                AudioManager.PlayEffect(polaroidPressSound);
            }
            // Cleared whether or not anything was chosen, so the next press starts fresh.
            _firstSelectedCharacterIndex = -1;
            _touchDownCardCollider = null;
        }
        else
        {
            OnTouchUpdate();
        }
    }

    private void OnTouchUpdate()
    {
        if (!_hasSelected)
        {
            Ray touchRay = _touch.ToRay();
            
            int selectionIndex = GetPolaroidColliderIndex(touchRay);

            //input is over the same touch collider as before
            if (_touchDownCardCollider == GetPolaroidCollider(touchRay))
            {
                // Only cards whose target allows resizing react. This flag is false while cards
                // are being thrown and is set true when a card lands on the slot.
                if (selectionIndex > -1 && polaroidTableTargets[_shuffledPositionIndexes[selectionIndex]].canResizeOnTouch)
                {
                    // Highlights only the first card pressed. The in sound plays when the
                    // highlight turns on, not on every frame.
                    if (_firstSelectedCharacterIndex == -1 || selectionIndex == _firstSelectedCharacterIndex)
                    {
                        if (_selectedCharacterIndex == -1)
                        {
                            AudioManager.PlayEffect(polaroidInSound, AudioManager.GetPan(_touch.Position.x));
                        }
                        _selectedCharacterIndex = selectionIndex;
                        _firstSelectedCharacterIndex = selectionIndex;
                    }
                    else if (selectionIndex != _firstSelectedCharacterIndex)
                    {
                        if (_selectedCharacterIndex != -1)
                        {
                            AudioManager.PlayEffect(polaroidOutSound, AudioManager.GetPan(_touch.Position.x));
                        }
                        _selectedCharacterIndex = -1;
                    }

                }
            }
            else
            {
                
                // Moving off the pressed card drops the highlight with the out sound. Moving back
                // re-highlights it, because the first index is kept.
                if (_selectedCharacterIndex != -1)
                {
                    AudioManager.PlayEffect(polaroidOutSound, AudioManager.GetPan(_touch.Position.x));
                }
                _selectedCharacterIndex = -1;
            }
        }
    }

    public bool HasTouch()
    {
        return _touch != null;
    }

    public STTouch FirstTouch()
    {
        if (!HasTouch())
            return null;

        return _touch;
    }

    /// <summary>
    /// Scans in character order and returns the character index (not the slot) of the first card
    /// hit within 100 units. Targets whose AlphaIsOne reports true are skipped.
    /// </summary>
    private int GetPolaroidColliderIndex(Ray touchRay)
    {
        for (int i = 0; i < polaroidTableTargets.Length; i++)
        {
            RaycastHit rayHit;
            if (polaroidTableTargets[_shuffledPositionIndexes[i]].AlphaIsOne() == false
                && polaroidTableTargets[_shuffledPositionIndexes[i]].touchCollider.Raycast(touchRay, out rayHit, 100.0f))
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// The same scan as GetPolaroidColliderIndex, but it returns the collider so it can be compared
    /// with the one pressed.
    /// </summary>
    private Collider GetPolaroidCollider(Ray touchRay)
    {
        for (int i = 0; i < polaroidTableTargets.Length; i++)
        {
            RaycastHit rayHit;
            if (polaroidTableTargets[_shuffledPositionIndexes[i]].AlphaIsOne() == false
                && polaroidTableTargets[_shuffledPositionIndexes[i]].touchCollider.Raycast(touchRay, out rayHit, 100.0f))
            {
                return polaroidTableTargets[_shuffledPositionIndexes[i]].touchCollider;
            }
        }
        return null;
    }
	
	public override void Tick()
	{
        if(_cardsThrownIn)
        {
            ThrowInCardsRoutine();
        }

        for(int i=0; i<polaroidTableTargets.Length; i++)
        {
            // The selected card eases toward the full press duration; all others ease back to
            // zero.
            float target = (i == _selectedCharacterIndex) ? _pressAnimationDuration : 0;

            if(target != _animatingTimes[i])
            {
                // Shrinking back runs twice as fast as growing.
                float lerpSpeed = (target < _animatingTimes[i]) ? 2 : 1;
                _animatingTimes[i] = Mathf.MoveTowards(_animatingTimes[i], target, Time.deltaTime * lerpSpeed);
                float scale = pressCharacterAnimationCurve.Evaluate(_animatingTimes[i]);
                Vector3 s2 = Vector3.one * scale;
                // Indexed by character through the shuffle map, as _animatingTimes is.
                polaroidTableTargets[_shuffledPositionIndexes[i]].parentTransform.localScale = s2;
                
            }
        }
        
        if (_hasSelected)
        {
            
            // Reaches 1 after _selectAnimationDuration (0.25 s) and holds there. The selected
            // curve multiplies the press scale, and the card drifts forward 0.05 units per second.
            _selectAnimationTime += Time.deltaTime / _selectAnimationDuration;
            _selectAnimationTime = Mathf.Clamp01(_selectAnimationTime);
            float scale = pressCharacterAnimationCurve.Evaluate(_animatingTimes[_selectedCharacterIndex]);
            scale *= selectedCharacterAnimationCurve.Evaluate(_selectAnimationTime);
            Vector3 s2 = Vector3.one * scale;
            Transform t = polaroidTableTargets[_shuffledPositionIndexes[_selectedCharacterIndex]].parentTransform;
            t.localScale = s2;
            t.localPosition += new Vector3(0, 0, Time.deltaTime * 0.05f);
        }
        
	}

    public override void LateTick()
    {
        // Rotations flagged by ThrowInCardsRoutine are applied here, after the frame's Tick.
        if(_setNextCardRotations)
        {
            for(int i=0; i<polaroidTableTargets.Length; i++)
            {
                polaroidTableTargets[i].SetToCurrentToggleRotation();
            }
            _setNextCardRotations = false;
        }
    }

    private void ThrowInCardsRoutine()
    {
        for(int i=0; i<_thrownInPolaroidsPool.Length; i++)
        {
            _thrownInPolaroidsPool[i].ThrowUpdate();
        }

        // Tinting
        float tintStartTime = _timeThrowingInCardsEnds - _tintTotalTime;
        // The tint starts 0.55 s after the throw, which is the end time minus 0.95 s.
        _cardsMoving = CardsMoving();
        // Runs once per throw, after every pool card has stopped. Cards get their initial
        // rotation, and the tint starts fading over 0.95 s minus up to 0.22 s. New characters load
        // while the tint still covers the cards.
        if (!_cardsMoving && Time.time >= tintStartTime && !_didLoadNextCharacterVariations)
        {
            for (int i = 0; i < polaroidTableTargets.Length; i++)
            {
                polaroidTableTargets[i].SetInitialRotation();
                polaroidTableTargets[i].StartFadeOutTint(_tintTotalTime - UnityEngine.Random.Range(0f, _throwInCardsRandomSubtractionRange));
            }

            LoadNextRandomCharacters();
                        
            _setNextCardRotations = true;
            _didLoadNextCharacterVariations = true;
        }



        // Ends the routine once the cards are still and the longest possible fade (end time plus
        // 0.22 s) has passed, then hides all overlays.
        if (!_cardsMoving && Time.time > _timeThrowingInCardsEnds + _throwInCardsRandomSubtractionRange)
        {
            for (int i = 0; i < polaroidTableTargets.Length; i++)
            {
                polaroidTableTargets[i].StopFadeOutTint();
                polaroidTableTargets[i].tintOverlayRenderer.enabled = false;
            }
            _cardsThrownIn = false;
        }
    }

    private void OnThrownCardDoneEvent(int targetIndex)
    {
        // Each landing card makes its slot touchable and covers it with a full tint until
        // ThrowInCardsRoutine fades it.
        polaroidTableTargets[targetIndex].canResizeOnTouch = true;
        polaroidTableTargets[targetIndex].StopFadeOutTint();
        polaroidTableTargets[targetIndex].SetTintOverlay(1f);
        polaroidTableTargets[targetIndex].tintOverlayRenderer.enabled = true;
        polaroidTableTargets[targetIndex].SetToCurrentToggleRotation();
    }

    private bool CardsMoving()
    {
        for (int i = 0; i < _thrownInPolaroidsPool.Length; i++)
        {
            if (_thrownInPolaroidsPool[i].IsMoving())
                return true;
        }
        return false;
    }

	public bool ThrowInCards()
	{
        // Throws that arrive within the penalty gap are rejected, and false is returned so callers
        // can tell.
        if (Time.time < _timeOfStartThrowingInCards + _throwInPenaltyTime)
        {
            return false;
        }

        ReleaseSelectedCharacter();

        Vector3 throwOrigin = polaroidOrigin.position;
        float longestDelay = 0;
        bool cardsMoving = CardsMoving();
        for (int i=0; i<polaroidTableTargets.Length; i++)
        {
            // New toggle rotations are chosen only when no earlier throw is still flying.
            if (!cardsMoving)
                polaroidTableTargets[i].SetNextToggleRotation();

            int polaroidPoolIndex = (_thrownInStartIndex + i);
            // Simplifies to the movement time minus a random amount: 0.55 s minus up to 0.22 s, so
            // 0.33–0.55 s.
            float time = _throwInCardsTotalTime - (_throwInCardsTotalTime - _throwInCardsMovementTime) - UnityEngine.Random.Range(0f, _throwInCardsRandomSubtractionRange);
            // Earlier slots wait longer. With 4 slots the delays are about 0.3, 0.225, 0.15 and
            // 0.075 s, plus up to 0.05 s of jitter.
            float delay = (1 - ((float)i / polaroidTableTargets.Length)) * 0.3f + UnityEngine.Random.Range(0f, 0.05f);
            if (delay > longestDelay)
            {
                longestDelay = delay;
            }
            Vector3 origin = throwOrigin + _throwInOriginOffset[i];
            Vector3 currentPos = polaroidTableTargets[i].parentTransform.position;
            // The start angle is the negation of a value drawn between −45 and −180.
            float startRotation = -UnityEngine.Random.Range(-45f, -_throwInCardsOffsetStartRotationRange);
            // Cards end at the slot's current rotation, which SetNextToggleRotation updated above
            // when nothing was moving.
            float endRotation = polaroidTableTargets[i].GetCurrentRotationAngle();

            polaroidTableTargets[i].canResizeOnTouch = false;
            _thrownInPolaroidsPool[polaroidPoolIndex].StartThrow(time, delay, origin, currentPos, startRotation, endRotation, i);
        }

        // Advances by the number of characters so the next throw uses fresh pool cards, wrapping
        // at the pool size. With 4 characters the start goes 0, 4, 8 … 28, 0.
        _thrownInStartIndex = (_thrownInStartIndex + characterVariationsToLoad.Length) % _thrownPolaroidPoolCount;

        _timeOfStartThrowingInCards = Time.time;
        _timeThrowingInCardsEnds = _timeOfStartThrowingInCards + _throwInCardsTotalTime;

        // Lets ThrowInCardsRoutine swap in new characters again for this throw.
        _didLoadNextCharacterVariations = false;

        AudioManager.PlayEffect(polaroidsThrownInSound);
		_cardsThrownIn = true;
        return true;
    }



}
