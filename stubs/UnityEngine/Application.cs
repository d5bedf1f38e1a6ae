// Stand-in for UnityEngine's Application (the Unity engine is not here): plain C#, headless.
using System;
using System.IO;

namespace UnityEngine {
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

	public static class Application {
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return false; } }
		public static bool isConsolePlatform { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static int targetFrameRate { get; set; } = -1;

		public static string persistentDataPath {
			get {
				string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UnityGame");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void Quit() { Quit(0); }
		/// <summary>
		/// Only sets StandIn.Frames.ExitCode and QuitRequested, unlike Unity, whose Quit ends the
		/// running player.
		/// </summary>
		public static void Quit(int exitCode) {
			StandIn.Frames.ExitCode = exitCode;
			StandIn.Frames.QuitRequested = true;
		}
	}
}
