/*
 * Keeps the accessories on one character together with a parallel list of layer orders at the same
 * indexes. A layer order comes from the character's layered renderer when the accessory supports
 * layering; otherwise the entry is null. Attaching parents an accessory to the character (strand)
 * or to the body collider and adds both entries. Removal gives the layer order back and unhooks
 * the accessory from the strand's own list. UpdatePositions then puts strand accessories on their
 * line point and sets the z of layered ones. Init must run first, since it creates both lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The accessories worn by a character: each follows a line point of a strand, or sits on the body.
[Serializable]
public class CharacterAccessories {
  // Body area: accessories and cloths dropped on it stay on the character.
  public Collider bodyCollider;

  /// <summary>
  /// Index-aligned with _layerOrders; entries are added and removed only through Add and RemoveAt,
  /// which change both lists together.
  /// </summary>
  [NonSerialized]
  public List<Accessory> accessories;
  [NonSerialized]
  private List<LayerOrder> _layerOrders;
  [NonSerialized]
  private Character _character;

  public int accessoriesCount {
    get { return accessories.Count; }
  }

  public void Init(Character character) {
    _character = character;
    accessories = new List<Accessory>();
    _layerOrders = new List<LayerOrder>();
  }

  // Strand accessories sit under the character; positionOffset is in the strand's line space.
  public void AttachToHair(Accessory accessory, Hair hair, int pointIndex, Vector3 positionOffset, float angle) {
    accessory.transform.parent = _character.transform;
    accessory.hairObjectToFollow = hair;
    accessory.pointIndex = pointIndex;
    accessory.positionOffset = positionOffset;
    accessory.angle = angle;
    hair.accessories.Add(accessory);
    Add(accessory);
  }

  // Body accessories sit under the body collider's transform; positionOffset is their local position.
  public void AttachToBody(Accessory accessory, Vector3 positionOffset, float angle) {
    accessory.transform.parent = bodyCollider.transform;
    accessory.hairObjectToFollow = null;
    accessory.positionOffset = positionOffset;
    accessory.angle = angle;
    accessory.transform.localPosition = positionOffset;
    accessory.transform.localRotation = Quaternion.Euler(0f, 0f, angle);
    Add(accessory);
  }

  private void Add(Accessory accessory) {
    accessories.Add(accessory);
    // A layer order is taken only for accessories that support layering; RemoveAt frees it again.
    _layerOrders.Add(accessory.SupportsLayering() ? _character.layeredRenderer.GetLayerOrder() : null);
    accessory.insideBox = false;
    accessory.placed = true;
  }

  private void RemoveAt(int i) {
    Accessory accessory = accessories[i];
    if (accessory.hairObjectToFollow != null) {
      accessory.hairObjectToFollow.accessories.Remove(accessory);
    }
    if (_layerOrders[i] != null) {
      _character.layeredRenderer.FreeLayerOrder(_layerOrders[i]);
    }
    accessory.hairObjectToFollow = null;
    accessories.RemoveAt(i);
    _layerOrders.RemoveAt(i);
  }

  public void AddLoadedAccessory(SerializedAccessory serializedAccessory) {
    Accessory accessory = AccessoryManager.Instance.InstantiateAccessory(serializedAccessory.accessoryPrefab);
    // A non-negative hair id attaches to the strand with that id, if there is one. A negative hair
    // id means a body accessory only when the transform id is 0; any other combination leaves the
    // accessory unattached.
    if (serializedAccessory.hairObjectToFollowID >= 0) {
      Hair[] hairs = _character.characterHairs.hairs;
      for (int i = 0; i < hairs.Length; i++) {
        if (hairs[i].hairId == serializedAccessory.hairObjectToFollowID) {
          AttachToHair(accessory, hairs[i], serializedAccessory.pointIndex, serializedAccessory.positionOffset, serializedAccessory.angle);
          break;
        }
      }
    } else if (serializedAccessory.transformToFollowID == 0) {
      AttachToBody(accessory, serializedAccessory.positionOffset, serializedAccessory.angle);
    }

    // Add is what sets placed, so an accessory that found neither a strand nor the body is logged
    // and destroyed rather than left loose.
    if (!accessory.placed) {
      Debug.LogWarning("Saved accessory " + accessory.name + " has nothing to follow on " + _character.name + ".");
      UnityEngine.Object.Destroy(accessory.gameObject);
      return;
    }
    accessory.transform.localScale = Vector3.one * serializedAccessory.scale;
    serializedAccessory.Set(accessory);
  }

  // 0 is the body collider's transform, the only transform accessories attach to; -1 for any other.
  public int AttachmentTransformToID(Transform attachmentTransform) {
    return attachmentTransform != null && bodyCollider != null && attachmentTransform == bodyCollider.transform ? 0 : -1;
  }

  public void DestroyExistingAccessories() {
    // The loop walks backward so that RemoveAt doesn't shift indexes still to be visited. The
    // accessory is read before removal because RemoveAt drops it from the list.
    for (int i = accessories.Count - 1; i >= 0; i--) {
      Accessory accessory = accessories[i];
      RemoveAt(i);
      if (accessory != null) {
        UnityEngine.Object.Destroy(accessory.gameObject);
      }
    }
  }

  // A cut at line point index drops the accessories the strand held above it.
  public void TryRemoveAccessoriesOnHairAboveIndex(Hair hair, int index) {
    for (int i = accessories.Count - 1; i >= 0; i--) {
      Accessory accessory = accessories[i];
      // Only points strictly above the cut drop: a cut at index 3 frees accessories on points 4
      // and up, while one on point 3 stays. Removal comes before Fall, so the fallen accessory no
      // longer follows the strand.
      if (accessory.hairObjectToFollow == hair && accessory.pointIndex > index) {
        RemoveAt(i);
        AccessoryManager.Instance.Fall(accessory);
      }
    }
  }

  public void UpdatePositions() {
    for (int i = 0; i < accessories.Count; i++) {
      Accessory accessory = accessories[i];
      Transform accessoryTransform = accessory.transform;
      Hair hair = accessory.hairObjectToFollow;
      if (hair != null) {
        CustomLineRenderer line = hair.customLineRenderer;
        // The point index is clamped to the line's current length, so an index past the end of a
        // shortened line uses the last point.
        int point = Mathf.Clamp(accessory.pointIndex, 0, line.points.Length - 1);
        accessoryTransform.position = line.transform.TransformPoint(line.points[point].position + accessory.positionOffset);
        accessoryTransform.localRotation = Quaternion.Euler(0f, 0f, accessory.angle);
      }
      if (_layerOrders[i] != null) {
        Vector3 position = accessoryTransform.position;
        // Only z is overridden, after the strand placement, so the layer order sets draw depth
        // while x and y still follow the strand or the body.
        position.z = _layerOrders[i].renderZOffset;
        accessoryTransform.position = position;
      }
    }
  }

  /// <summary>
  /// Destroys the accessory objects as well, not just the list entries.
  /// </summary>
  public void OnDestroy() {
    DestroyExistingAccessories();
  }
}
