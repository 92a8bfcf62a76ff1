/*
 * Dresses a character in a dropped cloth accessory. Init must run first, to take the character and
 * its body collider. TryPlaceCloth tests whether the cloth sits over the body. PlaceCloth shows
 * the body mesh mapped to the cloth's type, using the cloth's material, then triggers the
 * character's cloth reaction.
 */
using UnityEngine;
using System;

[Serializable]
public class CharacterClothes {
  public ClothTypeToCharacterMeshData[] clothTypeToMeshDatas;
  private Character _character;
  private Collider _bodyCollider;
  private ClothAccessory _cloth;
  private int _clothMeshIndex;

  public void Init(Character character) {
    _character = character;
    _bodyCollider = _character.characterAccessories.bodyCollider;
  }

  public bool TryPlaceCloth(ClothAccessory cloth) {
    return ClothOverDroppableArea(cloth);
  }

  public void PlaceCloth(ClothAccessory cloth) {
    Set(cloth);
    DropClothOnCharacter();
  }

  /// <summary>
  /// The cloth's depth is moved onto the body bounds' centre plane, so only x and y count. A point
  /// inside the bounds is its own closest point and always drops. A point 0.05 to the side and 0.3
  /// above also drops, because both gaps are under the limits.
  /// </summary>
  public bool ClothOverDroppableArea(ClothAccessory cloth) {
    Bounds bodyBounds = _bodyCollider.bounds;

    var pos = cloth.transform.position;
    pos.z = bodyBounds.center.z;
    var closestPoint = bodyBounds.ClosestPoint(pos);
    var dist = Vector3.Distance(closestPoint, pos);

    var drop = Mathf.Abs(closestPoint.y - pos.y) < 0.6f && Mathf.Abs(closestPoint.x - pos.x) < 0.1f;
    return drop;
  }

  public void DropClothOnCharacter() {
    _character.characterAnimation.ClothReactionExpression();
  }

  /// <summary>
  /// Every mapped body mesh is hidden first, so only this type's mesh stays active. The stored
  /// cloth uses an as cast, so it is null when the prefab is not a ClothAccessory.
  /// </summary>
  public void Set(ClothAccessory cloth) {
    _clothMeshIndex = GetBodyMeshFromClothType(cloth.clothType);
    for (int i = 0; i < clothTypeToMeshDatas.Length; i++) {
      clothTypeToMeshDatas[i].meshRenderer.gameObject.SetActive(false);
    }
    ClothTypeToCharacterMeshData current = clothTypeToMeshDatas[_clothMeshIndex];
    current.meshRenderer.sharedMaterial = cloth.clothMaterial;
    clothTypeToMeshDatas[_clothMeshIndex].meshRenderer.gameObject.SetActive(true);
    _cloth = cloth.accessoryPrefab as ClothAccessory;
  }

  private int GetBodyMeshFromClothType(ClothType clothType) {
    for (int i = 0; i < clothTypeToMeshDatas.Length; i++) {
      if (clothTypeToMeshDatas[i].clothType == clothType) {
        return i;
      }
    }
    // An unmapped type falls back to the first mesh entry.
    Debug.LogWarning(clothType + " could not be found in the cloth type datas for " + _character.name + ".");
    return 0;
  }

  public ClothAccessory GetCloth() {
    return _cloth;
  }
}

[Serializable]
public class ClothTypeToCharacterMeshData {
  public ClothType clothType;
  public SkinnedMeshRenderer meshRenderer;
}
