// Stand-in for Unity's runtime services: Time (simulated), Debug, Application, PlayerPrefs (kept in a file under
// persistentDataPath), Screen and Input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale { get; set; } = 1f;
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static int frameCount { get; internal set; }
		/// <summary>
		/// Returns simulated unscaled time in this stub, not the wall-clock time Unity reports.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		internal static float levelLoadTime;

		internal static void Clear()
		{
			timeScale = 1f;
			time = deltaTime = unscaledTime = unscaledDeltaTime = levelLoadTime = 0;
			frameCount = 0;
		}
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		public static void Log(object message) { Write(message, LogType.Log); }
		public static void LogWarning(object message) { Write(message, LogType.Warning); }
		public static void LogError(object message) { Write(message, LogType.Error); }
		public static void LogException(Exception exception) { Write(exception, LogType.Exception); }

		static void Write(object message, LogType type)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
			// The stack trace passed to listeners is always empty here, unlike Unity.
			if (Application.logMessageReceived != null) Application.logMessageReceived(text, "", type);
		}
	}

	public enum ThreadPriority { Low, BelowNormal, Normal, High }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static LogCallback logMessageReceived;
		public static ThreadPriority backgroundLoadingPriority { get; set; }
		// Settable here (the host's part): with NotReachable the ad stand-ins have no ad to show.
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		internal static bool quitRequested;

		static string dataPath = Path.Combine(Path.GetTempPath(), "Norlavia");
		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(dataPath);
				return dataPath;
			}
			set { dataPath = value; }
		}

		public static void Quit() { quitRequested = true; }
		/// <summary>
		/// Only logs the URL; nothing is opened, unlike Unity.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values != null && loadedFrom == FilePath) return values;
				values = new Dictionary<string, string>();
				loadedFrom = FilePath;
				if (File.Exists(loadedFrom))
					foreach (string line in File.ReadAllLines(loadedFrom))
					{
						string[] kv = line.Split('\t');
						if (kv.Length == 2) values[Uri.UnescapeDataString(kv[0])] = Uri.UnescapeDataString(kv[1]);
					}
				return values;
			}
		}

		static void Set(string key, string value)
		{
			Values[key] = value;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> kv in values) lines.Add(Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value));
			File.WriteAllLines(loadedFrom, lines);
		}

		static string Get(string key)
		{
			string v;
			return Values.TryGetValue(key, out v) ? v : null;
		}

		public static int GetInt(string key, int defaultValue = 0) { string v = Get(key); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
		public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static float GetFloat(string key, float defaultValue = 0) { string v = Get(key); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
		public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
		public static string GetString(string key, string defaultValue = "") { return Get(key) ?? defaultValue; }
		public static void SetString(string key, string value) { Set(key, value); }
		public static bool HasKey(string key) { return Get(key) != null; }
		/// <summary>
		/// Does nothing because each Set already rewrites the file; Unity writes on Save or quit.
		/// </summary>
		public static void Save() { }

		internal static void Clear() { values = null; }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1280 by 720 here; Unity reports the actual screen.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	public static class Input
	{
		// Set by the host (a test) to stand for the pointer.
		public static Vector3 mousePosition { get; set; }
	}
}
