/*
 * Builds the intro scene's objects and prints the intro loader's live state. Build creates the
 * controller and IntroManager objects, then the loader: its two fade clips write float fields on
 * the loader itself, and its scissors start their loop on their own. State finds the loader at run
 * time and reads its private state field by reflection.
 */
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Level 0, the intro: the SDK controller, the IntroManager, then the IntroLoader whose "FadeIn"/"FadeOut" clips
/// animate its fade and scissorFade fields, the scissors' loop/end animation, the fade quad and scissor renderers.
/// </summary>
public static class IntroScene
{
	public static void Build()
	{
		new GameObject("MelreDor Controller").AddComponent<MelreDor.Controller>();
		new GameObject("IntroManager").AddComponent<IntroManager>();

		GameObject loaderGO = new GameObject("IntroLoader");
		// The clips use an empty path, so they animate the IntroLoader on this same object. FadeIn
		// keeps fade at 0 and raises scissorFade from 0 to 1 over 1 s. FadeOut raises fade from 0
		// to 1 and lowers scissorFade from 1 to 0 over 0.5 s.
		Animation loaderAnimation = Art.Animation(loaderGO,
			FadeClip("FadeIn", 1f, Art.Linear(0f, 0f, 1f), Art.Linear(0f, 1f, 1f)),
			FadeClip("FadeOut", 0.5f, Art.Linear(0f, 1f, 0.5f), Art.Linear(1f, 0f, 0.5f)));
		IntroLoader loader = loaderGO.AddComponent<IntroLoader>();
		loader.loaderAnimation = loaderAnimation;
		loader.fadeQuadRenderer = Art.Renderer(Art.Child(loaderGO.transform, "FadeQuad", new Vector3(0f, 0f, -1f)), Color.white);

		GameObject scissors = Art.Child(loaderGO.transform, "Scissors", Vector3.zero);
		AnimationClip loop = Art.Clip("loader_scissors_loop", 1f, WrapMode.Loop);
		loader.scissorAnimation = Art.Animation(scissors, loop, Art.Clip("loader_scissors_end", 0.5f));
		// The loop is made the default clip and playAutomatically is turned back on, so the
		// scissors loop from the start. The end clip waits until it is played by name.
		loader.scissorAnimation.clip = loop;
		loader.scissorAnimation.playAutomatically = true;
		loader.scissorRenderers = new Renderer[] {
			Art.Renderer(Art.Child(scissors.transform, "ScissorBladeLeft", new Vector3(-0.1f, 0f, 0f)), Color.white),
			Art.Renderer(Art.Child(scissors.transform, "ScissorBladeRight", new Vector3(0.1f, 0f, 0f)), Color.white)
		};
	}

	// A loader clip writing IntroLoader.fade and IntroLoader.scissorFade.
	private static AnimationClip FadeClip(string name, float length, AnimationCurve fade, AnimationCurve scissorFade)
	{
		AnimationClip clip = Art.Clip(name, length);
		clip.SetCurve("", typeof(IntroLoader), "fade", fade);
		clip.SetCurve("", typeof(IntroLoader), "scissorFade", scissorFade);
		return clip;
	}

	public static void State(TextWriter w)
	{
		// With no loader in the scene, State prints a single "none" line.
		IntroLoader loader = Object.FindObjectOfType<IntroLoader>();
		if (loader == null)
		{
			w.WriteLine("intro loader: none");
			return;
		}
		object state = typeof(IntroLoader).GetField("state", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(loader);
		MaterialPropertyBlock block = new MaterialPropertyBlock();
		loader.fadeQuadRenderer.GetPropertyBlock(block);
		// Alphas come from _Color in each renderer's property block; the first scissor blade
		// stands for both.
		float quadAlpha = block.GetColor("_Color").a;
		loader.scissorRenderers[0].GetPropertyBlock(block);
		float scissorAlpha = block.GetColor("_Color").a;
		string scissorClip = "none";
		// When several scissor states are enabled, the last one enumerated is printed.
		foreach (AnimationState s in loader.scissorAnimation)
		{
			if (s.enabled)
			{
				scissorClip = s.name;
			}
		}
		// Prints "not started" when there is no IntroManager instance or no operation. Otherwise
		// it prints the progress and whether activation is on or held.
		AsyncOperation loading = IntroManager.Instance != null ? IntroManager.Instance.loadingOperation : null;
		w.WriteLine(string.Format(CultureInfo.InvariantCulture,
			"intro state {0} fade {1:0.00} scissorFade {2:0.00} fadeQuadAlpha {3:0.00} scissorAlpha {4:0.00} scissors {5} loading {6}",
			state, loader.fade, loader.scissorFade, quadAlpha, scissorAlpha, scissorClip,
			loading == null ? "not started" : loading.progress.ToString("0.00", CultureInfo.InvariantCulture) + (loading.allowSceneActivation ? " activating" : " held")));
	}
}
