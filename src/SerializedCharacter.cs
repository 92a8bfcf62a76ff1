using UnityEngine;

using System;
using System.Collections.Generic;

/// <summary>
/// Serialized character gathers and stores all the information about a character in an asset. The hairs, the accessories etc.
/// This is quite convenient to use in cases when players can pick different avatars as one character.
/// </summary>
public class SerializedCharacter : ScriptableObject
{
    /// <summary>
    /// All the hairs stored in this serialized character.
    /// </summary>
    public SerializedHairStrand[] hairs;
    public SerializedCharacterAccessories[] accessories; 
    public ClothAccessory[] cloth;

    /// <summary>
    /// -1 means there is no cloth array. Load treats -1 as "pick one now".
    /// </summary>
    public void RandomizeClothVariation()
    {
	    if (cloth != null)
	    {
		    _clothVariationLoaded = UnityEngine.Random.Range(0, cloth.Length);
	    }
	    else
	    {
		    _clothVariationLoaded = -1;
	    }
    }
    
    public void RandomizeAccessoriesVariation()
    {
	    if (accessories != null && accessories.Length > 0)
	    {
		    // Accessories are on roughly 60% of the time.
		    bool hasAnyAccessories = UnityEngine.Random.Range(0f, 1f) > 0.4f;
		    
		    if (hasAnyAccessories)
		    {
			    _accessoryVariationLoaded = UnityEngine.Random.Range(0, accessories.Length);	
		    }
		    else
		    {
			    _accessoryVariationLoaded = -1;
		    }

		    // Picking a set also re-rolls which items inside it are switched on.
		    // SerializedCharacterAccessories.Set depends on this having run.
		    if (_accessoryVariationLoaded != -1 && accessories[_accessoryVariationLoaded] != null)
		    {
			    accessories[_accessoryVariationLoaded].RandomizeAccessoryVariation();
		    }
	    }
	    else
	    {
		    _accessoryVariationLoaded = -1;
	    }

	     
    }
    
    //To stop same combo always spawning
    [NonSerialized] private int _accessoryVariationLoaded = -1;
    /// <summary>
    /// These are not written to the asset, so they start again at -1 when the asset is loaded.
    /// </summary>
    [NonSerialized] private int _clothVariationLoaded = -1;

    #region Polaroid

    public Color32 polaroidColorTop = new Color32(255, 20, 147, 255);
    public Color32 polaroidColorBottom = new Color32(255, 20, 147, 255);

    #endregion

    public SerializedCharacter()
    {
        // blank constructor for new creation
    }

    /// <summary>
    /// Creates a new serialized character from an existing character as a constructor.
    /// </summary>
    /// <param name="character">The character.</param>
    public SerializedCharacter(Character character)
    {
        Save(character);
    }

    /// <summary>
    /// Stores the character using the serialized character asset.
    /// </summary>
    /// <param name="character">The character.</param>
    public void Save(Character character)
    {
        // The hair array is rebuilt to match this character. Load refuses a character whose hair
        // count differs, because strands are matched by index.
        hairs = new SerializedHairStrand[character.characterHairs.hairs.Length];
        for (int i = 0; i < character.characterHairs.hairs.Length; i++)
        {
            hairs[i] = new SerializedHairStrand(character.characterHairs.hairs[i]);
        }

        // Cloth is only captured when none is set, so variations already in the asset are kept.
        // The active cloth becomes the single variation.
        if (cloth == null || cloth.Length == 0)
        {
            ClothAccessory activeCloth = character.characterClothes.GetCloth();
            if (activeCloth != null)
            {
                cloth = new ClothAccessory[1];
                cloth[0] = character.characterClothes.GetCloth();
            }   
        }
    }

    /// <summary>
    /// Loads hairs from this serialized character asset onto the given character.
    /// </summary>
    /// <param name="character">The character.</param>
    public bool Load(Character character)
    {
        // Both early returns leave the character untouched and report failure.
        if (hairs == null || hairs.Length == 0)
        {
            Debug.LogError("The assigned serialized character variation doesn't have any hair stored.",
                character.gameObject);
            return false;
        }

        if (hairs.Length != character.characterHairs.hairs.Length)
        {
            Debug.LogError("The number of hairs (" + character.characterHairs.hairs.Length + ") on the character" +
                           character.name + " differs from the amount of serialized hairs (" + hairs.Length + ").",
                character.gameObject);
            return false;
        }

        for (int i = 0; i < hairs.Length; i++)
        {
            hairs[i].Set(character.characterHairs.hairs[i]);
        }

        // Existing accessories are removed first, so a previous variation never stays on. When no
        // set was chosen, the character ends up with none.
        character.characterAccessories.DestroyExistingAccessories();

        if (accessories != null && accessories.Length > 0 && _accessoryVariationLoaded >= 0 &&
            accessories[_accessoryVariationLoaded] != null)
        {
            accessories[_accessoryVariationLoaded].Set(character.characterAccessories);
        }

        if (cloth != null && cloth.Length > 0)
        {
            // If no variation was rolled, pick one here and keep it, so later Loads reuse the same
            // cloth.
            if (_clothVariationLoaded == -1)
            {
                _clothVariationLoaded = UnityEngine.Random.Range(0, cloth.Length);
            }

            ClothAccessory activeCloth = cloth[_clothVariationLoaded];
            
            // A null entry leaves the character's current cloth in place.
            if (activeCloth != null)
            {
                activeCloth.Set(character);
            }
        }
        else
        {
            Debug.Log("Serialized character " + name + " for character " + character.name + "doesn't have any cloth items set.", this);
        }

       

        return true;
    }
}

/// <summary>
/// Represents only serializable variables of a single hair. Values not saved here are default and hair will be created fresh
/// </summary>
[Serializable]
public class SerializedHairStrand
{
    // serialized data
    public Vector2[] pointPositions;
    public HairColor hairColor;
    public float length;

    public float hairTypeFactor;

    public HairTypeEnum hairType;
    public HairTypeEnum prevHairType;

    public float wetFactor; //how wet is the hair 0 - dry 1 - wet
    public float shaveFactor; //how shaved is the hair 0 - not shaved 1 - fully shaved

    public bool isShaved; //shaving is an abnormal form because it has a different sprite for damageFactor
    public bool isInvisible;

    /// <summary>
    /// Sets all the values by storing references to all relevant hair values. This doesn't save all, only what is important as in length, points, color and hairtype.
    /// </summary>
    /// <param name="hair">The hair.</param>
    public SerializedHairStrand(Hair hair)
    {
        // Vector2 is a struct, so cloning the array copies every point. Later edits to the hair do
        // not change the saved strand.
        pointPositions = (Vector2[]) hair.p.Clone();

        hairColor = hair.hairColor.Clone(hair, true);

        length = hair.length;

        hairType = hair.hairType;
        prevHairType = hair.prevHairType;

        hairTypeFactor = hair.hairTypeFactor;

        wetFactor = hair.wetFactor;
        shaveFactor = hair.shaveFactor;
        isShaved = hair.isShaved;
        isInvisible = hair.customLineRenderer.isInvisible;

    }

    /// <summary>
    /// Sets the hair values. This both cloned reference values as in positions and colors and it also updates shadows (ShadowDueToLength) and visuals (VisualsBasedOnHairTypeFactor) etc..
    /// </summary>
    /// <param name="hair">The hair.</param>
    public void Set(Hair hair)
    {
        // The cloned array keeps the character from sharing the stored positions, so one Load
        // cannot alter the asset for the next.
        hair.p = (Vector2[]) pointPositions.Clone();

        hair.hairColor = hairColor.Clone(hair, false);

        hair.hairColor.meshColors = hairColor.meshColors;

        hair.length = length;

        hair.hairTypeFactor = hairTypeFactor;
        hair.prevHairType = prevHairType;
        hair.hairType = hairType;

        hair.wetFactor = wetFactor;
        hair.shaveFactor = shaveFactor;
        hair.isShaved = isShaved;

        hair.customLineRenderer.isInvisible = isInvisible;

        // The shaved frame is reset only for shaved hair. The curl frame is always reset.
        if (isShaved)
        {
            hair.customLineRenderer.SetShavedFrame(0);
        }

        hair.customLineRenderer.SetCurlFrame(0);


        // These refreshes run after every field is assigned, so they see the restored values.
        // Positions are updated last.
        hair.UpdateShadowDueToLengthChange();
        hair.UpdateColors();
        hair.UpdateVisualsBasedOnHairTypeFactor(false);

        hair.UpdatePositions();
    }
}

public class SerializedCharacterAccessories : ScriptableObject
{
    public SerializedAccessory[] accessories;

    [Tooltip("If set to true it will allways spawn all items in the set")]
    public bool forceAllAccessoriesWhenRandomising;
    
	//Stored in array as an int rather than a bool so that in future could have a range from 0-3 for example
	[NonSerialized] private int[] _accessoryLoaded; 
    
    public SerializedCharacterAccessories(Character character)
    {
        CharacterAccessories characterAccessories = character.characterAccessories;
        accessories = new SerializedAccessory[characterAccessories.accessoriesCount];

        List<Accessory> acces = characterAccessories.accessories;

        // Accessories are stored in list order, so each index matches the character's accessory at
        // that position.
        for (int i = 0; i < acces.Count; i++)
        {
            accessories[i] = new SerializedAccessory(characterAccessories, acces[i]);
        }
    }

    public void RandomizeAccessoryVariation()
    {
        // The per-item flags are created on first use, sized to the accessory list. They are not
        // serialized, so they are rebuilt after a reload. Set needs this method to have run first.
        if(_accessoryLoaded == null)
            _accessoryLoaded = new int[accessories.Length];
        
        //If 30% chance then force all on
        bool forcedToAllBeOn = UnityEngine.Random.Range(0f, 1f) > 0.7f;
        
        for (int i = 0; i < _accessoryLoaded.Length; i++)
        {
            // Each item is otherwise on with about a 50% chance. The inspector flag switches every
            // item on.
            int val = forceAllAccessoriesWhenRandomising || forcedToAllBeOn || UnityEngine.Random.Range(0f, 1f) > 0.5f
                ? 1
                : 0;
        
            _accessoryLoaded[i] = val;
        }
    }

    public void Set(CharacterAccessories characterAccessories)
    {
        for (int i = 0; i < accessories.Length; i++)
        {
            if (_accessoryLoaded[i] > 0)
                characterAccessories.AddLoadedAccessory(accessories[i]);
        }
    }
}


[Serializable]
public class SerializedAccessory
{
    public Accessory accessoryPrefab;

    public int hairObjectToFollowID;
    public int transformToFollowID;

    public Vector3 positionOffset;
    public int pointIndex;
    public float angle;

    public float scale;

    public SerializedAccessory(CharacterAccessories characterAccessories, Accessory accessory)
    {
        accessoryPrefab = accessory.accessoryPrefab;


        // An accessory follows either a hair, by hairId, or an attachment transform. The unused ID
        // is -1.
        if (accessory.hairObjectToFollow != null)
        {
            hairObjectToFollowID = accessory.hairObjectToFollow.hairId;
            transformToFollowID = -1;
        }
        else 
        {
            hairObjectToFollowID = -1;
            transformToFollowID = characterAccessories.AttachmentTransformToID(accessory.transform.parent);
        } 
       
        positionOffset = accessory.positionOffset;
        pointIndex = accessory.pointIndex;
        angle = accessory.angle;

        // Only the x component is kept, so a non-uniform scale is not captured.
        scale = accessory.transform.localScale.x;
    }


    public void Set(Accessory accessory)
    {
    }
}
