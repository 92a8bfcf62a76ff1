/*
 * Builds and drives a character's simulated hair. SetupHair runs once: it turns each configured
 * root into a Hair component, sorts the hairs, gives each one its slice of the shared mesh, and
 * loads a saved variation or computes fresh positions. After that, HairUpdate steps and rasterizes
 * the hair while the hairUpdates counter or a hair's go-down frames are positive. Update drives
 * per-hair effects and random particles. The rasterization step is static, so all instances share
 * it.
 */
#pragma warning disable 219
using System;
using System.Collections.Generic;
using UnityEngine;
using Unity.IL2CPP.CompilerServices;

[Serializable]
public class CharacterHairs {
  public HairRenderer hairRenderer;
  public int hairUpdates;
  public static float hairRasterizationDeltaTime;
  public Transform hairCenter;
  public HairRoots[] hairRoots;
  public bool canTouchBeard;
  public CharacterHairsSkinning hairSkinning = new CharacterHairsSkinning();
  [NonSerialized]
  public SafeTransform hairCenterTrans = new SafeTransform();

  private Character _character;
  private GameObject _characterGameObject;
  private List<Hair> _hairShafts = new List<Hair>();
  private int _goDownTotalFrames;
  private int _transCachedFrameCount = -1;

  public int goDownFramesLeft { get; private set; }
  public int goDownTotalFrames {
    get => _goDownTotalFrames;
    // Setting the total also restarts the frames-left countdown at the same value.
    set {
      goDownFramesLeft = value;
      _goDownTotalFrames = value;
    }
  }
  public int hairCount;
  public Hair[] hairs;

  public bool HasHairUpdates() { return hairUpdates > 0; }
  public bool HasGoDownTotalFrames() { return _goDownTotalFrames > 0; }

  /// <summary>
  /// A visible shaved hair counts 0.5, so any visible shaved beard or mustache hair makes this
  /// true. Unshaved hairs add their length, so zero-length ones alone do not.
  /// </summary>
  public bool HasVisibleBeard() {
    float beardLength = 0;
    for (int i = 0; i < hairs.Length; i++) {
      Hair h = hairs[i];
      if (h.isBeard || h.isMustache) {
        if (!h.customLineRenderer.isInvisible) {
          if (h.isShaved) {
            beardLength += 0.5f;
          } else {
            beardLength += h.length;
          }
          if (beardLength > 0) {
            return true;
          }
        }
      }
    }
    return false;
  }

  public bool WantsHairMeshUpdate() {
    return HasHairUpdates() || HasGoDownTotalFrames();
  }

  /// <summary>
  /// Runs at most once per frame, keyed on Time.frameCount, so several callers in one frame share
  /// one update.
  /// </summary>
  public void CacheHairTransforms() {
    if (_transCachedFrameCount != Time.frameCount) {
      _transCachedFrameCount = Time.frameCount;
      hairCenterTrans.Update(hairCenter);
      for (int i = 0; i < hairs.Length; i++) {
        Hair h = hairs[i];
        h.trans.Update(h.transform);
      }
    }
  }

  public void SetupHair(Character character) {
    _character = character;
    _characterGameObject = _character.characterGameObject;

    if (hairRoots != null && hairRoots.Length > 0) {
      CreateHairFromRoots();
    }
    hairCount = _hairShafts.Count;
    hairs = new Hair[hairCount];

    // Inner hairs are shifted 300 left and beard hairs 300 right before the sort by x. As long as
    // real x positions span less than 300, the order is inner hairs, then the rest, then beard
    // hairs.
    _hairShafts.Sort((a, b) => {
      Vector3 aPos = a.transform.position;
      Vector3 bPos = b.transform.position;
      aPos.x += a.isInnerHair ? -300 : a.isBeard ? 300 : 0;
      bPos.x += b.isInnerHair ? -300 : b.isBeard ? 300 : 0;
      return aPos.x.CompareTo(bPos.x);
    });

    int indexOff = 0;
    int index = 0;
    for (int i = 0; i < _hairShafts.Count; i++) {
      Hair h = _hairShafts[i];
      if (h.isInnerHair) {
        // Inner hairs link to their sorted neighbours, which can be non-inner hairs at the edge of
        // the group.
        if (i > 0) {
          h.leftHairInfo = new Hair.NeighborInfo();
          h.leftHairInfo.h = _hairShafts[i - 1];
        }
        if (i < _hairShafts.Count - 1) {
          h.rightHairInfo = new Hair.NeighborInfo();
          h.rightHairInfo.h = _hairShafts[i + 1];
        }
      }
      // Each hair owns numberOfPointsPerHair*2 consecutive mesh indices, so with 10 points per
      // hair the offsets run 0, 20, 40.
      h.customLineRenderer.indexOffset = indexOff;
      h.customLineRenderer.rootColorIndexOffset = index;
      h.character = _character;
      indexOff += (SharedGameState.numberOfPointsPerHair * 2);
      hairs[index++] = h;
    }

    hairRenderer.GenerateHairMesh(_character);
    LoadHairVariation();
    // The build list is dropped, so SetupHair cannot run a second time.
    _hairShafts = null;
  }

  public void LoadHairVariation() {
    // A loaded variation only marks the hairs dirty for one frame. Otherwise, positions, curl and
    // initial values are computed now. Either way, the mesh is rasterized with a step of 1 and
    // uploaded.
    if (_character.hairVariation != null && _character.hairVariation.Load(_character)) {
      for (int i = 0; i < hairCount; i++) {
        hairs[i].hairIsDirty = true;
        hairs[i].dirtyFrames = 1;
      }
    } else {
      for (int i = 0; i < hairCount; i++) {
        hairs[i].UpdatePositions();
        hairs[i].customLineRenderer.SetCurlFrame(0);
        hairs[i].InitialCalculations();
      }
    }
    hairRenderer.RasterizeHair(1);
    hairRenderer.UpdateHairMesh();
  }

  public void UpdateHairMeshData() {
    hairRenderer.UpdateHairMesh();
  }

  private void CreateHairFromRoots() {
    int index = 0;
    for (var j = 0; j < hairRoots.Length; j++) {
      HairRoots hairRootContainer = hairRoots[j];
      bool beard = hairRootContainer.hairLocation == HairLocationEnum.Beard;
      bool mustache = hairRootContainer.hairLocation == HairLocationEnum.Mustache;
      var c = hairRootContainer.rootColor;
      c.a = 255;
      for (var i = 0; i < hairRootContainer.hairRoots.Length; i++) {
        HairInfo info = hairRoots[j].hairRoots[i];
        GameObject hairShaftMesh = info.thisGameObject;
        // The mesh object's x scale becomes the hair's thickness factor, times 1.3, before the
        // scale is reset to 1 below.
        var randomScale = hairShaftMesh.transform.localScale.x;
        Hair hairHandle = hairShaftMesh.AddComponent<Hair>();
        hairHandle.customLineRenderer = hairShaftMesh.AddComponent<CustomLineRenderer>();
        hairHandle.customLineRenderer.hairRenderer = hairRenderer;
        hairHandle.InstallInTarget(hairShaftMesh, hairRootContainer.maxLength, randomScale * 1.3f, c, info.rootToTipGradient, info.hairVariance / 255f, beard, mustache, false, info.isInnerHair);
        hairHandle.isBackHair = info.isBackHair;
        // hairId is the creation order across all root containers and is set before sorting.
        // Skinning uses it to find this hair's bone slots.
        hairHandle.hairId = index;
        _hairShafts.Add(hairHandle);
        info.thisRenderer.enabled = false;
        hairShaftMesh.transform.localScale = new Vector3(1f, 1f, 1f);
        index++;
      }
    }
  }

  [Il2CppSetOption(Option.ArrayBoundsChecks, false)]
  [Il2CppSetOption(Option.NullChecks, false)]
  [Il2CppSetOption(Option.DivideByZeroChecks, false)]
  public void HairUpdate() {
    // While the tool manager reports a touch, nothing is simulated or rasterized and the counter
    // is not spent.
    bool touch = Game.Instance.toolManager.HasTouch();
    for (int i = 0; i < hairCount; i++) {
      Hair h = hairs[i];
      if (!touch && (hairUpdates > 0 || h.goDownFramesLeft > 0)) {
        h.UpdateHair();
      }
    }
    if (!touch) {
      hairRenderer.RasterizeHair(hairRasterizationDeltaTime);
    }
    if (!touch && hairUpdates > 0) {
      hairUpdates--;
    }
  }

  public void Update() {
    // At 60 fps this is about 0.0167 × 25 ≈ 0.42. Because the field is static, the value from the
    // last character updated applies to all of them.
    hairRasterizationDeltaTime = Time.smoothDeltaTime * 25f;

    for (int i = 0; i < hairs.Length; i++) {
      Hair h = hairs[i];
      h.EffectsUpdate();
    }
    // Roughly one frame in five, a random hair gets a wet particle, and roughly one in ten, a
    // shampoo particle.
    if (hairCount > 0 && UnityEngine.Random.value > 0.8f) {
      var shineHairIndex = (int)(UnityEngine.Random.value * (hairCount - 1));
      hairs[shineHairIndex].UpdateWetParticle();
    }
    if (hairCount > 0 && UnityEngine.Random.value > 0.9f) {
      var shampooHairIndex = (int)(UnityEngine.Random.value * (hairCount - 1));
      hairs[shampooHairIndex].PlayShampooParticle();
    }
  }

  public void ApplyHairSkinning() {
    if (hairSkinning != null) {
      hairSkinning.ApplySkinningOnHairs(hairs);
    }
  }

  public void OnDrawGizmos() {
  }
}
