// Stand-in for the Unity engine (UnityEngine.dll): Application, SystemInfo, Debug, PlayerPrefs, JsonUtility and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		public static string persistentDataPath
		{
			get
			{
				var p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				// The path comes from UNITY_PERSISTENT_DATA_PATH or a shared folder under the temp
				// directory and is created on each read, unlike Unity's fixed per-app folder.
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "unity-persistent-data");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static string dataPath => Path.GetDirectoryName(Resources.Root ?? Path.Combine(Directory.GetCurrentDirectory(), "Resources"));
		public static RuntimePlatform platform { get; set; } = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer
			: RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
		public static int targetFrameRate = -1;
		public static string bundleIdentifier = "com.studio.titans", version = "1.0";
		public static bool isEditor;
		public static bool quitRequested { get; internal set; }

		// No browser or store here: the URL the device would open is printed.
		public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

		public static void Quit()
		{
			// Quit only raises OnApplicationQuit once and sets the flag; unlike a Unity player,
			// the process keeps running.
			if (quitRequested) return;
			quitRequested = true;
			PlayerLoop.SendAll("OnApplicationQuit");
		}
	}

	public static class SystemInfo
	{
		public static string deviceModel => RuntimeInformation.OSArchitecture + " PC";
		public static string operatingSystem => RuntimeInformation.OSDescription;
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public interface ILogHandler
	{
		void LogFormat(LogType logType, Object context, string format, params object[] args);
		void LogException(Exception exception, Object context);
	}

	public class Logger
	{
		public ILogHandler logHandler;
		public Logger(ILogHandler logHandler) { this.logHandler = logHandler; }
	}

	public static class Debug
	{
		class Console : ILogHandler
		{
			static bool Quiet => Environment.GetEnvironmentVariable("UNITY_LOG") == "0";
			public void LogFormat(LogType logType, Object context, string format, params object[] args)
			{
				if (!Quiet) System.Console.Error.WriteLine((logType == LogType.Log ? "" : logType + ": ") + string.Format(format, args));
			}
			public void LogException(Exception exception, Object context)
			{
				if (!Quiet) System.Console.Error.WriteLine("Exception: " + exception);
			}
		}

		public static Logger unityLogger { get; } = new Logger(new Console());
		public static Logger logger => unityLogger;
		/// <summary>
		/// Always true in this stub, whereas Unity returns false in a non-development player build.
		/// </summary>
		public static bool isDebugBuild => true;

		static void Write(LogType type, object message, Object context) => unityLogger.logHandler.LogFormat(type, context, "{0}", message ?? "Null");
		public static void Log(object message, Object context = null) => Write(LogType.Log, message, context);
		public static void LogWarning(object message, Object context = null) => Write(LogType.Warning, message, context);
		public static void LogError(object message, Object context = null) => Write(LogType.Error, message, context);
		public static void LogFormat(string format, params object[] args) => unityLogger.logHandler.LogFormat(LogType.Log, null, format, args);
		public static void LogException(Exception exception, Object context = null) => unityLogger.logHandler.LogException(exception, context);
	}

	public static class PlayerPrefs
	{
		class Store { public Dictionary<string, int> ints = new(); public Dictionary<string, float> floats = new(); public Dictionary<string, string> strings = new(); }
		static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true };
		internal static object cache;
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
		static Store Data => (Store)(cache ??= File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath), json) : new Store());

		static void Set<T>(Dictionary<string, T> d, string key, T value)
		{
			DeleteKey(key);
			d[key] = value;
			// Every change is written to disk at once, whereas Unity keeps changes in memory until
			// Save or application quit.
			Save();
		}
		public static void SetInt(string key, int value) => Set(Data.ints, key, value);
		public static void SetFloat(string key, float value) => Set(Data.floats, key, value);
		public static void SetString(string key, string value) => Set(Data.strings, key, value);
		public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out var v) ? v : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => Data.floats.TryGetValue(key, out var v) ? v : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out var v) ? v : defaultValue;
		public static bool HasKey(string key) => Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);
		public static void DeleteKey(string key)
		{
			if (Data.ints.Remove(key) | Data.floats.Remove(key) | Data.strings.Remove(key)) Save();
		}
		public static void DeleteAll() { cache = new Store(); Save(); }
		public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, json));
	}

	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
		/// <summary>
		/// System.Text.Json writes public properties and public fields but skips private
		/// [SerializeField] fields, unlike Unity's JsonUtility, which writes serialized fields and
		/// no properties.
		/// </summary>
		public static string ToJson(object obj, bool prettyPrint = false) =>
			JsonSerializer.Serialize(obj, obj.GetType(), new JsonSerializerOptions(options) { WriteIndented = prettyPrint });
		public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
	}

	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	public class HideInInspector : Attribute { }
	public class SerializeField : Attribute { }
	public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	public class SpaceAttribute : Attribute { public SpaceAttribute(float height = 8) { } }
	public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}
