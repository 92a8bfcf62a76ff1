/*
 * Menu logo component. It plays the lit intro animation when arriving from a lower-indexed level,
 * otherwise the idle one. Each frame it pushes the activation value to its material and switches
 * the depth overlay from the main menu's screen and transition state.
 */
using UnityEngine;
/************************************
 * Desc:	All of the logic happening in the menu Logo.
 ***********************************/

public class Logo : MonoBehaviour
{
	public Animator 						animator;
	public float							activation;
	public Renderer 						depthOverlayRenderer;
	public Material 						activationMaterial;

	private MainMenuManager					_mainMenuManager;

	private int								_activationID;

	// ============================================

	private void Start()
	{
		if (SharedGameState.previousLoadedLevel < Application.loadedLevel)
		{
			animator.Play("LightLogo");
		}
		else
		{
			animator.Play("LightIdle");
		}
		_activationID = Shader.PropertyToID("_activation");
		_mainMenuManager = MainMenuManager.Instance;
	}

	// ============================================

	private void Update()
	{
		activationMaterial.SetFloat(_activationID, activation);

		// During a transition the overlay is only turned on, and only when not on the start
		// screen. Outside transitions it is shown exactly while the start screen is shown.
		if (_mainMenuManager.IsInTransition())
		{
			if (!_mainMenuManager.IsInStartScreen())
			{
				depthOverlayRenderer.enabled = true;
			}
		}
		else
		{
			depthOverlayRenderer.enabled = _mainMenuManager.IsInStartScreen();
		}
	}

	// ============================================

	public void AppearGUI()
	{
		_mainMenuManager.ShowStartScreenGUI();
	}
}
