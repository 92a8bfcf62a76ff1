/*
 * Each frame, while the tweaker is enabled, paints the current character's hair, voice, animation
 * and cloth names as header lines in the ParameterTweaker. A missing hair, animation or cloth is
 * written as "None". The character and tweaker are captured once at Start, so the lines keep
 * describing that character.
 */
using UnityEngine;


public class HairTweaking : MonoBehaviour
{

    Character _character;
    ParameterTweaker _tweaker;

    void Start()
    {
        Game game = Game.Instance;
        _character = game.characterManager.characterInstance;
        _tweaker = ParameterTweaker.Instance;
    }

    void Update()
    {
        if (_tweaker != null)
        {
            if (ParameterTweaker.enabled)
            {
                _tweaker.PaintHeader("==========================");
                _tweaker.PaintHeader("Character Info:");
                

                _tweaker.PaintHeader(_character.hairVariation != null ? _character.hairVariation.name : "None");
                _tweaker.PaintHeader(_character.voiceVariation.name);
                _tweaker.PaintHeader(_character.animationVariation != null ? _character.animationVariation.name : "None");
                _tweaker.PaintHeader(_character.characterClothes.GetCloth() != null ? _character.characterClothes.GetCloth().name : "None");
                _tweaker.PaintHeader("===========================");
            }
        }
    }
}
