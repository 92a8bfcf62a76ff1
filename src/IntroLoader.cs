/*
 * Runs the intro loading screen as a state machine in LateUpdate. It fades in, asks IntroManager
 * to load the next level, and waits until the load progress equals 0.9. Then it plays the scissor
 * end clip, fades out and calls IntroManager to finish. The public fade and scissorFade values are
 * copied as alpha into a shared MaterialPropertyBlock for the fade quad and scissor renderers.
 * Awake relies on IntroManager.Instance already existing.
 */
using UnityEngine;
/************************************
 * Desc:	All of the logic happening in the intro loader.
 ***********************************/

public class IntroLoader : MonoBehaviour
{
	public Animation 						loaderAnimation;
	public Animation 						scissorAnimation;
	public Renderer 						fadeQuadRenderer;
	public Renderer[]						scissorRenderers;

	[HideInInspector]
	public float 							fade;
	[HideInInspector]
	public float 							scissorFade;

	private IntroManager					_introManager;
	private MaterialPropertyBlock 			_materialBlock;
	private int 							_colorID;
	private Color							_fadeColor;
	private Color							_scissorFadeColor;
	/// <summary>
	/// Awake switches this to FadeIn. FinishLoadingScene has no case in the switch, so LateUpdate
	/// does nothing once that state is reached.
	/// </summary>
	private IntroStates						state = IntroStates.LoadingScene;

	// ============================================

	public void Awake()
	{
		_introManager = IntroManager.Instance;

		_colorID = Shader.PropertyToID("_Color");

		_materialBlock = new MaterialPropertyBlock();

		// Base colors come from the shared materials, and only alpha changes per renderer through
		// the property block, so the materials themselves are left untouched.
		_fadeColor = fadeQuadRenderer.sharedMaterial.GetColor(_colorID);
		_fadeColor.a = fade;

		// Every scissor renderer gets the first renderer's color, so the array must not be empty.
		_scissorFadeColor = scissorRenderers[0].sharedMaterial.GetColor(_colorID);

		_materialBlock.SetColor(_colorID, _fadeColor);
		fadeQuadRenderer.SetPropertyBlock(_materialBlock);

		state = IntroStates.FadeIn;
		loaderAnimation.Play("FadeIn");

		UpdateScissorFade();
	}

	// ============================================

	public void LateUpdate()
	{
		switch(state)
		{
		case IntroStates.FadeIn:
			UpdateScissorFade();
			if (!loaderAnimation.isPlaying)
			{
				_introManager.LoadNextLevel();
				state = IntroStates.LoadingScene;
			}
			break;
		case IntroStates.LoadingScene:
			// Waits for progress to equal exactly 0.9, the value Unity reports when an async load
			// is done but scene activation is still pending.
			if (_introManager.loadingOperation != null && _introManager.loadingOperation.progress == 0.9f)
			{
				AnimationState animationState = scissorAnimation["loader_scissors_end"];
				// The end clip starts at the loop's position within its current cycle (a loop
				// normalized time of 2.4 starts it at 0.4) and plays at double speed.
				animationState.normalizedTime = scissorAnimation["loader_scissors_loop"].normalizedTime % 1;
				animationState.speed = 2;
				scissorAnimation.Play(animationState.name);
				state = IntroStates.ScissorEnd;
			}
			break;
		case IntroStates.ScissorEnd:
			if (!scissorAnimation.isPlaying)
			{
				loaderAnimation.Play("FadeOut");
				state = IntroStates.FadeOut;
			}
			break;
		case IntroStates.FadeOut:
			UpdateScissorFade();
			_fadeColor.a = fade;
			_materialBlock.SetColor(_colorID, _fadeColor);
			fadeQuadRenderer.SetPropertyBlock(_materialBlock);

			if (!loaderAnimation.isPlaying)
			{
				_introManager.FinishLoadingScene();
				state = IntroStates.FinishLoadingScene;
			}
			break;
		}
	}

	// ============================================

	private void UpdateScissorFade()
	{
		_scissorFadeColor.a = scissorFade;
		// One property block is shared with the fade quad, so the color is set again right before
		// each SetPropertyBlock call.
		_materialBlock.SetColor(_colorID, _scissorFadeColor);
		for (int i = 0; i < scissorRenderers.Length; i++)
		{
			scissorRenderers[i].SetPropertyBlock(_materialBlock);
		}
	}

	// ============================================
	
	private enum IntroStates
	{
		FadeIn,
		LoadingScene,
		ScissorEnd,
		FadeOut,
		FinishLoadingScene
	}
}
