/*
 * Places each hair's root at the weighted average of up to maxBonesPerHair points attached to
 * bones. The bone, weight and local-position arrays are flat: hair n uses the slots from
 * n*maxBonesPerHair onward, keyed by Hair.hairId.
 */
using UnityEngine;
using Unity.IL2CPP.CompilerServices;

[System.Serializable]
public class CharacterHairsSkinning {
  public Transform[] boneExclusionMasks;
  [Tooltip("Applies bone weight exclusion for vertices equal and above weightExclusionThreshold.")]
  public bool useWeightExclusionThreshold = false;
  [Tooltip("Will exclude the vertices with bone weights equal and above this value when skinning the hairs.")]
  public float weightExclusionThreshold = 0.5f;
  public bool skinHairs = true;

  [HideInInspector]
  public Transform[] bones;
  [HideInInspector]
  public float[] boneWeights;
  [HideInInspector]
  public Vector3[] hairTransPositionLocalToBoneTrans;
  public static int maxBonesPerHair = 4;
  public static bool doUnitySkinning = false;

  [Il2CppSetOption(Option.ArrayBoundsChecks, false)]
  [Il2CppSetOption(Option.NullChecks, false)]
  [Il2CppSetOption(Option.DivideByZeroChecks, false)]
  public void ApplySkinningOnHairs(Hair[] hairs) {
    if (!skinHairs || bones == null || bones.Length == 0) {
      return;
    }
    for (int hairIndex = 0; hairIndex < hairs.Length; hairIndex++) {
      Hair hair = hairs[hairIndex];
      if (hair.customLineRenderer.isInvisible) {
        continue;
      }
      // With doUnitySkinning on, only hairs that carry accessories are placed here.
      if (doUnitySkinning && hair.accessories.Count == 0) {
        continue;
      }
      Vector3 pos = Vector3.zero;
      float totalWeights = 0;
      int boneStartIndex = hair.hairId * maxBonesPerHair;
      for (int i = 0; i < maxBonesPerHair; i++) {
        int boneIndex = boneStartIndex + i;
        // Zero-weight slots are skipped, and the total weight is divided out, so weights 2 and 2
        // act like 0.5 and 0.5. Each placed hair needs at least one nonzero weight, because the
        // sum is the divisor.
        if (boneWeights[boneIndex] != 0) {
          pos += boneWeights[boneIndex] * bones[boneIndex].TransformPoint(hairTransPositionLocalToBoneTrans[boneIndex]);
          totalWeights += boneWeights[boneIndex];
        }
      }
      pos /= totalWeights;
      hair.transform.position = pos;
    }
  }
}
