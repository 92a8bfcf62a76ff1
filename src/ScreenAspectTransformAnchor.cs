/*
 * At play time, blends this transform between its own pose and the pose of maxAspectTransform by
 * the normalised viewport width from the aspect manager. For example, a coverage of 0.5 gives the
 * midpoint. It then destroys the helper object and this component, so the blend happens once.
 * Re-parenting the helper first puts both local scales in the same parent space.
 */
using UnityEngine;

public class ScreenAspectTransformAnchor : MasterBehaviour
{
    public Transform maxAspectTransform;

    public override void Init()
    {
        if (Application.isPlaying)
        {
            float normViewWidthCoverage = MainMenuManager.Instance.aspectManager.GetTotalViewportWidthNormalized();

            maxAspectTransform.parent = transform.parent;

            Vector3 newPos = Vector3.Lerp(transform.position, maxAspectTransform.position, normViewWidthCoverage);
            Quaternion newRot = Quaternion.Lerp(transform.rotation, maxAspectTransform.rotation, normViewWidthCoverage);
            Vector3 newScale = Vector3.Lerp(transform.localScale, maxAspectTransform.localScale, normViewWidthCoverage);

            transform.position = newPos;
            transform.rotation = newRot;
            transform.localScale = newScale;

            Destroy(maxAspectTransform.gameObject);
            Destroy(this);
        }
    }
}
