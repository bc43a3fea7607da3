// Stand-in for Unity's Application, Debug, Time, Screen, SystemInfo and QualitySettings (UnityEngine).
using System;
using System.IO;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
	public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		internal static void RaiseLog(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }

		public static bool isPlaying { get { return !UnityHost.QuitRequested; } }
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static string temporaryCachePath { get { return Folder("cache"); } }
		static string Folder(string sub)
		{
			string p = Path.Combine(UnityHost.DataFolder, sub);
			Directory.CreateDirectory(p);
			return p;
		}
		/// <summary>
		/// This only logs the URL, whereas Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		public static void Quit() { UnityHost.Quit(); }
	}


	public static class Debug
	{
		public static bool isDebugBuild { get; set; } = true;
		public static void Log(object message) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			string trace = message is Exception ex ? ex.StackTrace ?? string.Empty : string.Empty;
			TextWriter w = type == LogType.Log ? Console.Out : Console.Error;
			w.WriteLine(type == LogType.Log ? text : type + ": " + text);
			Application.RaiseLog(message is Exception e ? e.GetType().Name + ": " + e.Message : text, trace, type);
		}
	}

	public static class Time
	{
		internal static float s_LevelLoadTime;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float realtimeSinceStartup { get { return (float)UnityHost.s_Clock.Elapsed.TotalSeconds; } }
		public static int frameCount { get; internal set; }
		internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = s_LevelLoadTime = 0f; frameCount = 0; timeScale = 1f; }
		internal static void Advance(float unscaled)
		{
			unscaledDeltaTime = unscaled;
			unscaledTime += unscaled;
			deltaTime = unscaled * timeScale;
			time += deltaTime;
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}


	public static class Screen
	{
		/// <summary>
		/// These are settable with fixed defaults here, whereas in Unity they are read-only and
		/// give the window size.
		/// </summary>
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "stand-in"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static string deviceUniqueIdentifier { get; set; } = Environment.MachineName + "-" + Environment.UserName;
		/// <summary>
		/// These memory and texture values are fixed here, whereas Unity reports the device's own.
		/// </summary>
		public static int graphicsMemorySize { get { return 1024; } }
		public static int maxTextureSize { get { return 4096; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static int systemMemorySize { get { return 4096; } }
	}

	public enum QualityLevel { Fastest = 0, Fast = 1, Simple = 2, Good = 3, Beautiful = 4, Fantastic = 5 }

	public static class QualitySettings
	{
		public static QualityLevel currentLevel { get; set; } = QualityLevel.Good;
		public static int vSyncCount { get; set; }
	}
}
