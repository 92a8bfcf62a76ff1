// Stand-in for Unity's Debug: the Log* calls write to stderr (when EngineLoop.LogToConsole) and feed
// Application.logMessageReceived(Threaded); DrawRay/DrawLine draw nothing.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Write(LogType.Log, message); }
		/// <summary>
		/// The context argument is ignored here; in Unity it links the logged message to that
		/// object in the Editor console.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }

		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }

		public static void LogException(Exception exception) { LogException(exception, null); }

		public static void LogException(Exception exception, Object context)
		{
			string condition = exception.GetType().Name + ": " + exception.Message;
			if (EngineLoop.LogToConsole) Console.Error.WriteLine(exception.ToString());
			if (Application.HasLogCallbacks) Application.CallLogCallbacks(condition, exception.StackTrace ?? "", LogType.Exception);
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			if (EngineLoop.LogToConsole) {
				string prefix = type == LogType.Warning ? "Warning: " : type == LogType.Error ? "Error: " : "";
				Console.Error.WriteLine(prefix + text);
			}
			if (Application.HasLogCallbacks)
				Application.CallLogCallbacks(text, new System.Diagnostics.StackTrace(2, false).ToString(), type);
		}
	}

	/// <summary>
	/// Unity's LogType also has Assert with value 1; this enum has no Assert.
	/// </summary>
	public enum LogType
	{
		Error = 0,
		Warning = 2,
		Log = 3,
		Exception = 4
	}
}
