using UnityEngine;

/// <summary>
/// Links a character prefab to its variation settings.
/// </summary>
public class CharacterVariationObject : ScriptableObject {
  public Character characterPrefab;
  public CharacterVariations characterVariations;
}
