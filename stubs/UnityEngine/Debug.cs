// Stand-in for UnityEngine's Debug (the Unity engine is not here): plain C#, headless.
// Log and LogWarning go to stdout, LogError and LogException to stderr; UNITY_LOG=0 silences them all.
using System;

namespace UnityEngine {
	public static class Debug {
		static readonly bool silent = Environment.GetEnvironmentVariable("UNITY_LOG") == "0";

		public static void Log(object message) { Write(false, "[Log] ", message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Write(false, "[Warning] ", message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Write(true, "[Error] ", message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { Write(true, "[Exception] ", exception); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }

		static void Write(bool error, string prefix, object message) {
			if (silent) return;
			string text = prefix + (message == null ? "Null" : message.ToString());
			if (error) Console.Error.WriteLine(text);
			else Console.Out.WriteLine(text);
		}
	}
}
