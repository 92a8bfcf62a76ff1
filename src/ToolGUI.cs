/*
 * Provides an on-screen tool button. Its collider sits on the ToolGUI layer to receive touch rays,
 * and Press and Release forward to the ToolManager. Each station update compares the manager's
 * selected tool with IsSelectedTool and plays activate/idleUse or deactivate clips when that state
 * changes. A clip queued behind a ClampForever clip is held, and Tick cross-fades to it once the
 * earlier clip is 99% done.
 */
using UnityEngine;

public class ToolGUI : MasterBehaviour
{
	protected enum AnimationPlayMode
	{
		CrossFade,
		PlayQueued
	}

	public ToolType tool;

	public Collider collider;

	public Animation newToolAnimation;

	public bool decreaseSensitivityToStartDrag;

	private AnimationClip _pendingQueuedAnimation;

	private AnimationState _pendingToFinishAnimation;

	private float _animationLength;

	private WrapMode _lastPlayedAnimationWrapMode;

	protected ToolManager _toolManager;

	/// <summary>
	/// Records what the animation currently shows, so select and unselect clips play only on
	/// change.
	/// </summary>
	private bool _guiShowsSelected;

	public bool canBeRememberedAsSelectedToolGUI = true;

	/// <summary>
	/// Resolved from the layer name on the first Setup and shared by all instances; -1 means
	/// unresolved.
	/// </summary>
	public static int layer = -1;

	public override void Setup()
	{
		if (layer == -1)
		{
			layer = LayerMask.NameToLayer("ToolGUI");
		}
		collider.gameObject.layer = layer;
		_toolManager = Game.Instance.toolManager;
	}

	public override void LateSetup()
	{
	}

	public bool HasCollider(Collider collider)
	{
		return this.collider == collider;
	}

	public bool InterestedInTouchRay(Ray touchRay)
	{
		// Hits farther than 100 units along the ray are ignored.
		return collider.Raycast(touchRay, out var _, 100f);
	}

	public virtual void Press(STTouch touch = null)
	{
		_toolManager.SelectTool(tool);
	}

	public virtual void Release(STTouch touch = null)
	{
		_toolManager.ReleaseTool(tool);
	}

	protected virtual void AnimateSelectGUI()
	{
		_guiShowsSelected = true;
		PlayAnimationIfExists(newToolAnimation, "activate", AnimationPlayMode.CrossFade);
		PlayAnimationIfExists(newToolAnimation, "idleUse", AnimationPlayMode.PlayQueued);
	}

	protected virtual void AnimateUnselectGUI()
	{
		_guiShowsSelected = false;
		PlayAnimationIfExists(newToolAnimation, "deactivate", AnimationPlayMode.CrossFade);
	}

	protected bool PlayAnimationIfExists(Animation animation, string clipName, AnimationPlayMode playMode)
	{
		if (animation != null)
		{
			AnimationClip clip = animation.GetClip(clipName);
			if (clip != null)
			{
				// Any new clip found on the main animation drops a held queued clip.
				if (animation == newToolAnimation)
				{
					_pendingQueuedAnimation = null;
				}
				if (playMode == AnimationPlayMode.PlayQueued)
				{
					if (animation == newToolAnimation)
					{
						// A ClampForever clip never ends, so PlayQueued would never start; the
						// clip is stored for Tick instead.
						if (_lastPlayedAnimationWrapMode == WrapMode.ClampForever)
						{
							_pendingQueuedAnimation = clip;
						}
						else
						{
							animation.PlayQueued(clipName);
						}
					}
					else
					{
						animation.PlayQueued(clipName);
					}
				}
				else
				{
					// Cross-fades when something is already playing, otherwise starts the clip
					// directly.
					if (animation.isPlaying)
					{
						animation.CrossFade(clipName, 0.2f, PlayMode.StopAll);
					}
					else
					{
						animation.Play(clipName);
					}
					if (animation == newToolAnimation)
					{
						_lastPlayedAnimationWrapMode = clip.wrapMode;
						_pendingToFinishAnimation = newToolAnimation[clip.name];
						// Tick compares against 99% of the length, e.g. a 1 s activate clip
						// releases the held clip at 0.99 s.
						_animationLength = clip.length * 0.99f;
					}
				}
				return true;
			}
		}
		return false;
	}

	public virtual bool IsSelectedTool(ToolType type)
	{
		return tool == type;
	}

	public virtual void OnStationStart()
	{
	}

	public virtual void OnStationUpdate()
	{
		if (IsSelectedTool(_toolManager.selectedToolType))
		{
			if (!_guiShowsSelected)
			{
				AnimateSelectGUI();
			}
		}
		else if (_guiShowsSelected)
		{
			AnimateUnselectGUI();
		}
	}

	public virtual void OnStationEnd()
	{
		if (_guiShowsSelected)
		{
			AnimateUnselectGUI();
		}
	}

	public override void Tick()
	{
		// _pendingToFinishAnimation is set whenever a clip is held, because holding requires an
		// earlier cross-faded ClampForever clip on newToolAnimation.
		if (_pendingQueuedAnimation != null && _pendingToFinishAnimation.time >= _animationLength)
		{
			newToolAnimation.CrossFade(_pendingQueuedAnimation.name, 0.2f, PlayMode.StopAll);
			_pendingQueuedAnimation = null;
		}
	}

	/// <summary>
	/// Replays the select clips without touching _guiShowsSelected.
	/// </summary>
	public void PokeAnimation()
	{
		PlayAnimationIfExists(newToolAnimation, "activate", AnimationPlayMode.CrossFade);
		PlayAnimationIfExists(newToolAnimation, "idleUse", AnimationPlayMode.PlayQueued);
	}
}
