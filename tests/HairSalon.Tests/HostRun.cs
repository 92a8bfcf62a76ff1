using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Runs a scene the way the host does (its scene builders and script commands) and keeps the
/// exceptions the engine logged, so that a test fails when a frame throws.
/// </summary>
public sealed class HostRun : IDisposable
{
	/// <summary>
	/// Script output is thrown away; only the logged exceptions matter.
	/// </summary>
	private readonly ScriptRunner _runner = new ScriptRunner(TextWriter.Null);
	public readonly List<string> exceptions = new List<string>();

	public HostRun(string scene)
	{
		EngineLoop.LogToConsole = false;
		// Dispose removes this handler, so every HostRun must be disposed; otherwise it keeps
		// collecting exceptions from later tests.
		Application.logMessageReceived += OnLog;
		// A fixed seed gives every run the same random choices, such as which enter clip plays.
		UnityEngine.Random.InitState(1);
		// The game's statics as a fresh start has them (the engine's Reset does not know them).
		SharedGameState.loadedLevel = 0;
		SharedGameState.previousLoadedLevel = -1;
		CharacterManager.characterToLoadPrefab = null;
		ParameterTweaker.enabled = false;
		// This throws if the private static field is renamed.
		typeof(DebugMenuEnableButton).GetField("active", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		Scenes.Start(Program.SceneLevel(scene));
	}

	private void OnLog(string condition, string stackTrace, LogType type)
	{
		if (type == LogType.Exception)
		{
			exceptions.Add(condition + "\n" + stackTrace);
		}
	}

	/// <summary>
	/// The salon once its entry has played, slid the given number of stations to the left
	/// (0 Cutting, 1 Washing, 2 Colouring, 3 Beard, 4 Accessories, 5 Photo).
	/// </summary>
	public static HostRun Salon(int stations = 0)
	{
		HostRun run = new HostRun("salon");
		// 130 frames let the entry play; each drag from x 200 to 800 slides one station.
		run.Frames(130);
		for (int i = 0; i < stations; i++)
		{
			run.Run("drag 200 150 800 150 20", "frames 40");
		}
		return run;
	}

	/// <summary>The salon character's strands.</summary>
	public static Hair[] Hairs
	{
		get { return Game.Instance.characterManager.characterInstance.characterHairs.hairs; }
	}

	/// <summary>Runs script commands, e.g. "frames 30", "drag 100 100 300 100 10".</summary>
	public void Run(params string[] lines)
	{
		foreach (string line in lines)
		{
			_runner.Execute(line);
		}
	}

	public void Frames(int count)
	{
		Run("frames " + count);
	}

	/// <summary>The screen point of a collider's object as `look` prints it.</summary>
	public Vector2 Point(string objectName)
	{
		StringWriter look = new StringWriter();
		StatePrinter.Look(look);
		foreach (string line in look.ToString().Split('\n'))
		{
			string[] words = line.Trim().Split(' ');
			// A line is a name followed by two numbers, and names may hold spaces, so every word
			// before the last two is the name, as in "Body 512 330". The first matching line wins.
			if (words.Length >= 3 && string.Join(" ", words, 0, words.Length - 2) == objectName)
			{
				// Invariant culture parses "512.5" the same on every locale, as Format writes it.
				return new Vector2(float.Parse(words[words.Length - 2], CultureInfo.InvariantCulture), float.Parse(words[words.Length - 1], CultureInfo.InvariantCulture));
			}
		}
		throw new Xunit.Sdk.XunitException("not in look: " + objectName + "\n" + look);
	}

	/// <summary>Touches an object where `look` shows it, holds it for a few frames and lets go.</summary>
	public void Tap(string objectName, int holdFrames = 2)
	{
		Vector2 p = Point(objectName);
		Run(Format("touch 0 {0} {1}", p.x, p.y), "frames " + holdFrames, "release 0", "frames 2");
	}

	public string State()
	{
		StringWriter state = new StringWriter();
		StatePrinter.State(state);
		return state.ToString();
	}

	public static string Format(string format, params object[] args)
	{
		return string.Format(CultureInfo.InvariantCulture, format, args);
	}

	public void Dispose()
	{
		Application.logMessageReceived -= OnLog;
		// This runs in the finally of a using block. If the test body already threw, a failure
		// here replaces that exception.
		Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
	}
}
