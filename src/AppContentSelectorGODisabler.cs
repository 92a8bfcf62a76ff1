/*
 * On Awake, deactivates its GameObject unless the current app content type shares a set bit with
 * the contentWhenEnabled mask.
 */
using UnityEngine;

public class AppContentSelectorGODisabler : MonoBehaviour {
	[EnumMask(typeof(AppContentSelectorEnum))] public int contentWhenEnabled;
	
    public void Awake() {
        AppContentSelectorEnum selector = AppContentSelector.GetAppContentType();
        if ((contentWhenEnabled & (int)selector) == 0 )
        {
                gameObject.SetActive(false);
        }
    }
}
