using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The host: does Unity's part for the game. It registers one scene builder per level
/// (0 intro, 1 menu, 2 salon), starts the asked scene and runs a script of commands on it.
/// Usage: dotnet run --project host -- &lt;intro|menu|salon&gt; [script-file]   (stdin when no file)
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		if (args.Length < 1 || SceneLevel(args[0]) < 0)
		{
			Console.Error.WriteLine("usage: Host <intro|menu|salon> [script-file]");
			return 2;
		}
		TextReader script = args.Length > 1 ? new StreamReader(args[1]) : Console.In;
		Scenes.Register();
		EngineLoop.LoadScene(SceneLevel(args[0]));
		new ScriptRunner(Console.Out).Run(script);
		return 0;
	}

	public static int SceneLevel(string name)
	{
		switch (name)
		{
		case "intro": return 0;
		case "menu": return 1;
		case "salon": return 2;
		}
		return -1;
	}
}
