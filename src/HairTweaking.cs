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
                

                _tweaker.PaintHeader(_character.hairVariation.name);
                _tweaker.PaintHeader(_character.voiceVariation.name);
                _tweaker.PaintHeader(_character.animationVariation.name);
                _tweaker.PaintHeader(_character.characterClothes.GetCloth().name);
                _tweaker.PaintHeader("===========================");
            }
        }
    }
}
