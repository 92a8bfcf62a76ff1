/*
 * Component that tags its GameObject with a single app content type value.
 */
using UnityEngine;
[System.Serializable]
public class AppContent : MonoBehaviour {
	public AppContentSelectorEnum contentType;
}
