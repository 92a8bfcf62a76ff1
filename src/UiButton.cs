/************************************
 * 
 * Desc:	Button logic, should be extended by each button for own purposes
 * 
 ***********************************/

 using UnityEngine;

// ============================================

public class UiButton : MasterBehaviour
{
	/// <summary>
	/// hideOnStart deactivates the object in Setup and sets visible to false. UpdateOnButton
	/// returns the inverse of visible.
	/// </summary>
	public bool hideOnStart;
	public bool visible;
	[System.NonSerialized]
	public bool onButton;

	public Collider ccCollider; //use this instead of collider
    public Animation ccAnimation;
    [HideInInspector]
    public GameObject ccGameObject;
    public Renderer ccRenderer;
	[HideInInspector]
	public Transform graphicsTransform;

    [System.NonSerialized]
	public bool isPressed;
	/// <summary>
	/// Decides whether OnIn and OnOut play the press and release-outside clips as the touch moves
	/// on and off the button. The overloads that take a named clip turn it off.
	/// </summary>
	private bool _animationsPlayOnLogicChange;

	public float fadeLength = 0.2f;

	/// <summary>
	/// Default clip names, played only when the Animation component has a clip with that name.
	/// </summary>
	private static readonly string _pressAnimation = "ButtonPressAnimation";
	private static readonly string _releaseAnimation = "ButtonReleaseAnimation";
	private static readonly string _releaseOutsideAnimation = "ButtonReleaseOutsideAnimation";

	/// <summary>
	/// The touch this button currently owns, or null when it owns none.
	/// </summary>
	public STTouch touch;

	// ============================================

	public override void Setup()
    {
        // Missing references are filled from this object first, then Animation and Renderer from
        // children. The collider is only looked up on this object.
        ccGameObject = gameObject;

        if (ccCollider == null)
        {
			ccCollider = GetComponent<Collider>();
        }
        if (ccAnimation == null)
        {
            ccAnimation = GetComponent<Animation>();
        }
        if (ccRenderer == null)
        {
            ccRenderer = GetComponent<Renderer>();
        }
        if (ccAnimation == null)
        {
            ccAnimation = GetComponentInChildren<Animation>();
        }
        if (ccRenderer == null)
        {
            ccRenderer = GetComponentInChildren<Renderer>();
        }
		// The first child is used as the graphics root, falling back to this transform.
		if (transform.childCount > 0)
		{
			graphicsTransform = transform.GetChild(0);
		}
		else
		{
			graphicsTransform = transform;
		}

        if (hideOnStart)
        {
            ccGameObject.SetActive(false);
        }

		visible = !hideOnStart;
	}
	
	// ============================================
	
	public virtual void Press(string animationClipName, STTouch touch)
	{
		isPressed = true;
		onButton = true;
		
		_animationsPlayOnLogicChange = false;
		// Plays the clip directly rather than crossfading. Unlike PlayAnimation there is no null
		// check, so an Animation component is required.
		ccAnimation.Play(animationClipName);
    }

	// ============================================

	public virtual void Press(bool playAnimation = true, bool activate = true)
	{
		isPressed = true;
		onButton = true;

		// Slide feedback follows playAnimation, so a press without an animation also stays silent
		// in OnIn and OnOut.
		_animationsPlayOnLogicChange = playAnimation;

		if (playAnimation)
		{
			PlayAnimation(_pressAnimation);
		}
	}

	// ============================================

	protected void PlayAnimation(string animationName)
	{
		// A missing component or clip is ignored; otherwise the clip crossfades over fadeLength
		// seconds (0.2 by default).
		if (ccAnimation != null && ccAnimation[animationName] != null)
		{
			ccAnimation.CrossFade(animationName, fadeLength);
		}
	}

	// ============================================

	public virtual void Release(bool playAnimation = true)
	{
		isPressed = false;
		onButton = false;
		
		// This overload enables slide animations even when playAnimation is false.
		_animationsPlayOnLogicChange = true;

		if (playAnimation)
		{
			PlayAnimation(_releaseAnimation);
		}

		ReleaseTouch();
	}

	// ============================================

	public virtual void Release(string animationClipName)
	{
		isPressed = false;
		onButton = false;
		
		_animationsPlayOnLogicChange = false;
		PlayAnimation(animationClipName);
		ReleaseTouch();
	}

	// ============================================
	
	public virtual void ReleaseOutside(string animationClipName)
	{
		isPressed = false;
		onButton = false;
		
		_animationsPlayOnLogicChange = false;

		PlayAnimation(animationClipName);
		ReleaseTouch();
	}

	// ============================================

	public virtual void ReleaseOutside(bool playAnimation = false)
	{
		isPressed = false;
		onButton = false;

		_animationsPlayOnLogicChange = playAnimation;

		if (playAnimation) 
		{
			PlayAnimation(_releaseOutsideAnimation);
		}
		ReleaseTouch ();
	}

	// ============================================
	
	public virtual bool IsPressed()
	{
		return isPressed;
	}

	// ============================================

	public virtual void SetAnimation(string animationName, float animationTime)
    {
        // Jumps the clip to animationTime seconds and plays it. The indexer result is used
        // directly, so a missing clip throws.
        ccAnimation[animationName].time = animationTime;
        ccAnimation.Play(animationName);
    }

	// ============================================

	public virtual bool RaycastTouch(STTouch touch, Camera camera = null)
	{
		// Tests for a hit even when this button already owns a touch.
		return InterestedInTouch(touch, false, camera);
	}

	// ============================================

	public virtual bool InterestedInTouch(STTouch touch, bool ignoreIfHasOne = true, Camera camera = null)
	{
		// With ignoreIfHasOne true, a button that owns a touch rejects new ones. Without a
		// collider nothing can hit.
		if ((!ignoreIfHasOne || this.touch == null) && ccCollider != null)
		{
			// The camera is taken in order from the argument, the game's GUI camera, then the main
			// menu's GUI camera. Hits beyond 100 units are ignored.
			Ray ray = touch.ToRay (camera != null ? camera : (Game.Instance != null ? Game.Instance.cameraManager.guiCamera : MainMenuManager.Instance.guiManager.guiCamera));
			RaycastHit hitInfo;

			// Check if ray hits collider.
			return ccCollider.Raycast(ray, out hitInfo, 100f);
		}

		return false;
	}

	// ============================================

	public virtual void UpdateTouch()
	{ 
		// Ownership ends by itself once the owned touch reaches the Release state.
		if (touch != null && touch.State == STTouchState.Release)
		{
			touch = null;
		}
	}

	// ============================================

	public virtual void TakeTouch(STTouch touch)
	{
		this.touch = touch;
	}

	// ============================================

	public virtual void ReleaseTouch()
	{
		touch = null;
	}

	// ============================================

	public virtual bool Compare(Collider other)
	{
		return (other == ccCollider);
	}

	// ============================================

	public virtual void Show()
	{
		// Show and Hide only set visible; the GameObject's active state is not changed.
		visible = true;
	}

	// ============================================

	public virtual void Hide()
	{
		visible = false;
	}

	// ============================================

	public virtual void OnOut ()
	{
		onButton = false;

		// Plays only if the last press or release left slide animations enabled.
		if (_animationsPlayOnLogicChange)
		{
			PlayAnimation (_releaseOutsideAnimation);
		}
	}
	
	// ============================================
	
	public virtual void OnIn()
	{
		onButton = true;

		if (_animationsPlayOnLogicChange)
		{
			PlayAnimation(_pressAnimation);
		}
	}

	// ============================================

	public virtual bool UpdateOnButton (bool onButton)
	{
		// Just send info to button and visually update press/release states.
		if (!this.onButton && onButton)
		{
			// Only a change of state triggers OnIn or OnOut; passing the same value again does
			// nothing.
			OnIn();
		}
		else if (this.onButton && !onButton)
		{
			OnOut();
		}

		// Returns true when the button is hidden.
		return !visible;
	}
}
