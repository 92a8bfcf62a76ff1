/*
 * Component that holds one app content type value chosen in the inspector.
 */
using UnityEngine;
public class EditorContentSelector : MonoBehaviour {
	public AppContentSelectorEnum appType;
}
