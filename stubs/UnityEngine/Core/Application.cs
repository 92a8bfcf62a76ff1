// Stand-in for Unity's Application: a playing (not editor) Android player. LoadLevel/LoadLevelAsync switch
// scenes at the end of the frame through EngineLoop's registered builders; Quit is recorded
// (EngineLoop.QuitCalled); log callbacks are fed by Debug.Log*.
using System;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static int loadedLevelIndex = -1;

		public static event LogCallback logMessageReceived;
		public static event LogCallback logMessageReceivedThreaded;

		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static int targetFrameRate = -1;
		/// <summary>
		/// Fixed here; in Unity, identifier and version come from the project's Player Settings.
		/// </summary>
		public static string identifier { get { return "com.telvelix.hairsalon"; } }
		public static string version { get { return "1.0"; } }

		public static int loadedLevel { get { return loadedLevelIndex; } }

		public static void LoadLevel(int index)
		{
			EngineLoop.pendingLevel = index;
		}

		public static AsyncOperation LoadLevelAsync(int index)
		{
			AsyncOperation op = new AsyncOperation(index);
			EngineLoop.pendingAsync = op;
			return op;
		}

		public static void Quit()
		{
			EngineLoop.QuitCalled = true;
		}

		internal static void CallLogCallbacks(string condition, string stackTrace, LogType type)
		{
			LogCallback main = logMessageReceived;
			if (main != null) main(condition, stackTrace, type);
			LogCallback threaded = logMessageReceivedThreaded;
			if (threaded != null) threaded(condition, stackTrace, type);
		}

		internal static bool HasLogCallbacks { get { return logMessageReceived != null || logMessageReceivedThreaded != null; } }
	}

	// Stand-in for Unity's AsyncOperation of a scene load: progress stops at exactly 0.9f while
	// allowSceneActivation is false; isDone once the scene is loaded.
	public class AsyncOperation : YieldInstruction
	{
		internal readonly int level;
		internal float progressValue;
		internal bool done;

		internal AsyncOperation(int level)
		{
			this.level = level;
			allowSceneActivation = true;
		}

		public bool allowSceneActivation { get; set; }
		public float progress { get { return progressValue; } }
		public bool isDone { get { return done; } }
	}

	public enum RuntimePlatform
	{
		IPhonePlayer = 8,
		Android = 11
	}
}
