// Stand-in for the Unity engine's Application, Debug, Input, Screen and SystemInfo.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WindowsEditor = 7, IPhonePlayer = 8, Android = 11
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, Unknown
	}

	public static class Application
	{
		internal static string persistentDataPathValue = System.IO.Path.GetTempPath();
		internal static string loadedLevelNameValue = "";
		internal static int loadedLevelValue = -1;

		/// The desktop player this runs on: Unity 3 knows Windows and Mac OS players, so any other desktop is the Windows player.
		public static RuntimePlatform platform
		{
			get { return RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.WindowsPlayer; }
		}

		/// <summary>
		/// Fixed at false here, unlike Unity, which gives true when running in the editor.
		/// </summary>
		public static bool isEditor { get { return false; } }

		public static string persistentDataPath { get { return persistentDataPathValue; } }

		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

		public static string loadedLevelName { get { return loadedLevelNameValue; } }

		public static bool isLoadingLevel { get { return Player.IsLoadingLevel; } }

		/// <summary>
		/// Always English here, unlike Unity, which reports the operating system's language.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

		public static void LoadLevel(string name) { Player.LoadLevel(name); }

		public static void Quit() { Player.Quit(); }

		/// <summary>
		/// Unity opens the URL in the browser; this stub only records it in Player.OpenedURLs and
		/// logs it.
		/// </summary>
		public static void OpenURL(string url)
		{
			Player.OpenedURLs.Add(url);
			Debug.Log("OpenURL: " + url);
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }

		public static void LogException(Exception e)
		{
			Player.Errors.Add(e);
			Console.WriteLine("Exception: " + e);
		}

		/// <summary>
		/// The DrawLine overloads do nothing here; Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15, Menu = 319
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public float deltaTime;
		public TouchPhase phase;
	}

	public static class Input
	{
		private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		/// Stand-in only: the touches, mouse position, acceleration and orientation the host or a test sets.
		public static Touch[] touchesValue = new Touch[0];
		public static Vector3 mousePositionValue;
		public static Vector3 accelerationValue = new Vector3(0, -1, 0);
		public static DeviceOrientation deviceOrientationValue = DeviceOrientation.Portrait;

		/// Stand-in only: presses a key for the next frame's GetKeyDown.
		public static void PressKey(KeyCode key) { keysDown.Add(key); }


		internal static void Reset()
		{
			keysDown.Clear();
			touchesValue = new Touch[0];
			mousePositionValue = Vector3.zero;
			accelerationValue = new Vector3(0, -1, 0);
			deviceOrientationValue = DeviceOrientation.Portrait;
		}

		internal static void EndFrame() { keysDown.Clear(); }

		public static Touch[] touches { get { return (Touch[])touchesValue.Clone(); } }
		public static int touchCount { get { return touchesValue.Length; } }
		public static Touch GetTouch(int index) { return touchesValue[index]; }
		public static Vector3 mousePosition { get { return mousePositionValue; } }
		public static Vector3 acceleration { get { return accelerationValue; } }
		public static DeviceOrientation deviceOrientation { get { return deviceOrientationValue; } }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
	}

	public static class Screen
	{
		/// <summary>
		/// Settable here and 320 by 480 until set, unlike Unity, where width and height are
		/// read-only and report the real resolution.
		/// </summary>
		public static int width { get; set; } = 320;
		public static int height { get; set; } = 480;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Desktop"; } }
		public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
	}
}
