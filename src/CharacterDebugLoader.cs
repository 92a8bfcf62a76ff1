/*
 * Builds a debug panel in ParameterTweaker where a tester picks a character prefab from the main
 * menu loader's list, then picks hair, animation and voice variations for it, and sends that
 * combination to the salon. SetIndexes runs whenever the character changes: it resets the hair,
 * animation and voice indexes and recomputes their upper limits from that character's arrays.
 * While the tweaker is showing, Update paints one control per index each frame. The voice set
 * comes from the emotion of the current animation variation, so picking another animation also
 * resets the voice index. SimplyTouch is paused while the panel is open and resumed when it
 * closes.
 */
using UnityEngine;
using MelreDor;

public class CharacterDebugLoader : MonoBehaviour
{
    /// <summary>
    /// Index into characterVariationsToLoad; the hair, animation and voice indexes below all
    /// address arrays belonging to this character.
    /// </summary>
    int _characterIndex;
    int _characterVariationIndex;
    int _characterAnimationIndex;

    /// <summary>
    /// Selects a set in voiceVariations.voiceSets; it is derived from an emotion type through
    /// EmotionToVoiceIndex rather than chosen in the panel.
    /// </summary>
    int _voiceEmotionTypeIndex = 0;
    int _voiceVariationIndex = 0;

    /// <summary>
    /// Upper limits passed to PaintParameter with each index; each is set to the length of the
    /// array that the matching index addresses.
    /// </summary>
    int _characterIndexMax;
    int _characterVariationIndexMax;
    int _characterAnimationIndexMax;
    int _voiceVariationIndexMax;

    /// <summary>
    /// Last value of the Load toggle; the salon transition fires on any change, so flipping it
    /// either way starts a load.
    /// </summary>
    bool _loadSalon;

    MainMenuManager _mainMenuManager;
    MainMenuCharacterLoader _mainMenuCharacterLoader;

    void Start()
    {
        // MainMenuManager.Instance must already exist here, because SetIndexes reads the character
        // loader straight away.
        _mainMenuManager = MainMenuManager.Instance;
        _mainMenuCharacterLoader = _mainMenuManager.characterLoader;

        SetIndexes(_characterIndex);
    }

    void Update()
    {
        // While the panel shows, touch is deactivated so input meant for the panel does not reach
        // the scene; once it is hidden, touch is reactivated and nothing is painted.
        if (ParameterTweaker.Instance.showing)
        {
            if (SimplyTouch.Instance.IsRunning)
            {
                SimplyTouch.Instance.Deactivate();
            }
        }
        else
        {
            if (SimplyTouch.Instance.IsRunning == false)
            {
                SimplyTouch.Instance.Reactivate();
            }

            return;
        }


        ParameterTweaker.Instance.PaintHeader("Debug Load Character");

        int newCharIndex = ParameterTweaker.Instance.PaintParameter("Character",
                           "Char: "+_characterIndex.ToString()+" "+_mainMenuCharacterLoader.characterVariationsToLoad[_characterIndex].characterPrefab.name, 
                           _characterIndex, _characterIndexMax);

        // A new character makes the other indexes meaningless, so they are reset and painting
        // stops for this frame; the next frame paints controls that match the new character's
        // arrays.
        if (newCharIndex != _characterIndex)
        {
            SetIndexes(newCharIndex);
            return;
        }

        // Hair and animation controls appear only for characters that have those variations, while
        // the voice control below is painted for every character.
        if (_mainMenuCharacterLoader.characterVariationsToLoad[_characterIndex].
            characterVariations.HasHairVariations())
        {
            _characterVariationIndex = ParameterTweaker.Instance.PaintParameter("HairVariation",
                "Hair: " + _characterVariationIndex.ToString() + " " +
                _mainMenuCharacterLoader.characterVariationsToLoad[_characterIndex].
                characterVariations.hairVariations[_characterVariationIndex].name, _characterVariationIndex, _characterVariationIndexMax);
        }

        if (_mainMenuCharacterLoader.characterVariationsToLoad[_characterIndex].
            characterVariations.HasAnimationVariations())
        {
            int newAnimationIndex = ParameterTweaker.Instance.PaintParameter("AnimationVariation",
                "Anim: " + _characterAnimationIndex.ToString() + " " + 
                _mainMenuCharacterLoader.characterVariationsToLoad[_characterIndex].
                characterVariations.animationVariations[_characterAnimationIndex].name,
                _characterAnimationIndex, _characterAnimationIndexMax);

            //if we must load a new voice variation
            if (newAnimationIndex != _characterAnimationIndex)
            {
                // The new animation may carry another emotion, so the voice set is looked up again
                // and the voice index returns to 0 before the voice control reads
                // voices[_voiceVariationIndex]; if the new emotion maps to set 2, the control then
                // shows voice 0 of set 2.
                _characterAnimationIndex = newAnimationIndex;
                CharacterEmotionType emotionType =
                    _mainMenuCharacterLoader.characterVariationsToLoad[_characterIndex].
                    characterVariations.animationVariations[_characterAnimationIndex].characterEmotionType;

                _voiceEmotionTypeIndex =
                    _mainMenuCharacterLoader.characterVariationsToLoad[_characterIndex].
                    characterVariations.voiceVariations.EmotionToVoiceIndex(emotionType);
                _voiceVariationIndex = 0;
                _voiceVariationIndexMax = _mainMenuCharacterLoader.characterVariationsToLoad[_characterIndex].
                    characterVariations.voiceVariations.voiceSets[_voiceEmotionTypeIndex].voices.Length;
            }
        }

        _voiceVariationIndex = ParameterTweaker.Instance.PaintParameter("VoiceVariation",
                "Voice: " + _voiceVariationIndex.ToString() + " " +
                _mainMenuCharacterLoader.characterVariationsToLoad[_characterIndex].
                characterVariations.voiceVariations.voiceSets[_voiceEmotionTypeIndex].voices[_voiceVariationIndex].name,
                _voiceVariationIndex, _voiceVariationIndexMax);




        // This overload takes and returns a bool and acts as the Load toggle.
        bool load = ParameterTweaker.Instance.PaintParameter("Load", _loadSalon);


        if (load != _loadSalon)
        {
            Facade.HideGUI(false);
            _loadSalon = load;

            // Hair and animation stay unset on the variation when the character has none; the
            // voice is taken from the current voice set and index.
            CharacterVariation variation = new CharacterVariation();
            if (_mainMenuCharacterLoader.characterVariationsToLoad[_characterIndex].characterVariations.HasAnimationVariations())
            {
                variation.animationVariation = _mainMenuCharacterLoader.characterVariationsToLoad[_characterIndex].characterVariations.animationVariations[_characterAnimationIndex];
            }
            if (_mainMenuCharacterLoader.characterVariationsToLoad[_characterIndex].characterVariations.HasHairVariations())
            {
                variation.hairVariation = _mainMenuCharacterLoader.characterVariationsToLoad[_characterIndex].characterVariations.hairVariations[_characterVariationIndex];
            }
            variation.voiceVariation = _mainMenuCharacterLoader.characterVariationsToLoad[_characterIndex].characterVariations.voiceVariations.voiceSets[_voiceEmotionTypeIndex].voices[_voiceVariationIndex];


            _mainMenuManager.TransitionToSalon(_mainMenuCharacterLoader.characterVariationsToLoad[_characterIndex].characterPrefab,
                variation);
        }


    }

    void SetIndexes(int newCharacterIndex)
    {
        // The tweaker's parameters are cleared before the indexes change, so the next paint starts
        // from the new character's controls.
        ParameterTweaker.Instance.ClearParameters();

        _characterIndex = newCharacterIndex;
        _characterIndexMax = _mainMenuCharacterLoader.characterVariationsToLoad.Length;

        _characterVariationIndex = 0;
        if (_mainMenuCharacterLoader.characterVariationsToLoad[_characterIndex].characterVariations.HasHairVariations())
        {
            _characterVariationIndexMax = _mainMenuCharacterLoader.
                characterVariationsToLoad[_characterIndex].characterVariations.hairVariations.Length;
        }

        _characterAnimationIndex = 0;
        if (_mainMenuCharacterLoader.characterVariationsToLoad[_characterIndex].characterVariations.HasAnimationVariations())
        {
            _characterAnimationIndexMax = _mainMenuCharacterLoader.
                characterVariationsToLoad[_characterIndex].characterVariations.animationVariations.Length;
        }

              
        // Neutral chooses the voice set when the character has no animation variations; otherwise
        // the emotion of animation 0 is used, matching the animation index reset above.
        CharacterEmotionType emotionType = CharacterEmotionType.Neutral;
        if (_mainMenuCharacterLoader.characterVariationsToLoad[_characterIndex].characterVariations.HasAnimationVariations())
        {
            emotionType = _mainMenuCharacterLoader.characterVariationsToLoad[_characterIndex].
                characterVariations.animationVariations[_characterAnimationIndex].characterEmotionType;
        }

        _voiceEmotionTypeIndex =
            _mainMenuCharacterLoader.characterVariationsToLoad[_characterIndex].
            characterVariations.voiceVariations.EmotionToVoiceIndex(emotionType);

        _voiceVariationIndex = 0;


        // Voice limit comes from the set just chosen, so it always matches _voiceEmotionTypeIndex.
        _voiceVariationIndexMax = _mainMenuCharacterLoader.characterVariationsToLoad[_characterIndex].
            characterVariations.voiceVariations.voiceSets[_voiceEmotionTypeIndex].voices.Length;

        

        
    }

}
