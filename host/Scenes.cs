using UnityEngine;

/// <summary>
/// Registers the game's three scenes with the engine stand-in (levels as in the build:
/// 0 intro, 1 main menu, 2 salon), so Application.LoadLevel in the game's code moves between them.
/// </summary>
public static class Scenes
{
	public static void Register()
	{
		EngineLoop.RegisterScene(0, "Intro", IntroScene.Build);
		EngineLoop.RegisterScene(1, "MainMenu", MenuScene.Build);
		EngineLoop.RegisterScene(2, "Salon", SalonScene.Build);
	}

	/// <summary>Fresh engine with the scenes registered, and the asked level loaded (for tests).</summary>
	public static void Start(int level)
	{
		EngineLoop.Reset();
		Register();
		EngineLoop.LoadScene(level);
	}
}
