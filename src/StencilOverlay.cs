using UnityEngine;

// The stencil wipe over the main menu on the way to the salon: plays its "Transition" clip.
public class StencilOverlay : MonoBehaviour {
	public Animation transitionAnimation;

	public void Transition() {
		transitionAnimation.Play("Transition");
	}
}
