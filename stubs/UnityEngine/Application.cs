// Stands in for UnityEngine's Application, PlayerPrefs (a JSON file), Debug, Screen, Handheld and Unity Analytics.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { English = 10, French = 14, German = 15, Polish = 27, Russian = 30, Spanish = 34, Ukrainian = 37, Unknown = 42 }

	public static class Application
	{
		public static string persistentDataPath
		{
			get
			{
				string d = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(d)) d = Path.Combine(Directory.GetCurrentDirectory(), ".gamedata");
				Directory.CreateDirectory(d);
				return d;
			}
		}
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		public static NetworkReachability internetReachability
		{
			get { return ConsoleEngine.NetworkOn ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
		}
		/// <summary>
		/// Only Russian, Ukrainian and Polish UI cultures are told apart in this stub. Any other
		/// gives English and never Unknown, while Unity reports many more languages.
		/// </summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
				{
					case "ru": return SystemLanguage.Russian;
					case "uk": return SystemLanguage.Ukrainian;
					case "pl": return SystemLanguage.Polish;
					default: return SystemLanguage.English;
				}
			}
		}
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// Unity closes the player, but this stub only sets a flag on ConsoleEngine for the host to
		/// read.
		/// </summary>
		public static void Quit() { ConsoleEngine.QuitRequested = true; }
		public static void OpenURL(string url) { ConsoleEngine.Print("Open URL: " + url); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;
		static string loadedFrom;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, object> Prefs
		{
			get
			{
				string f = FilePath;
				if (prefs != null && loadedFrom == f) return prefs;
				prefs = new Dictionary<string, object>();
				loadedFrom = f;
				if (File.Exists(f))
					foreach (var kv in JObject.Parse(File.ReadAllText(f)))
						prefs[kv.Key] = kv.Value.Type == JTokenType.Integer ? (object)kv.Value.Value<int>() : kv.Value.Value<string>();
				return prefs;
			}
		}

		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { Prefs[key] = value; }
		public static void SetString(string key, string value) { Prefs[key] = value ?? ""; }
		public static void DeleteKey(string key) { Prefs.Remove(key); }
		public static void DeleteAll() { Prefs.Clear(); }
		public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Prefs, Formatting.Indented)); }
	}

	public static class Debug
	{
		public static void Log(object message) { ConsoleEngine.Print(Str(message)); }
		public static void LogWarning(object message) { ConsoleEngine.Print("Warning: " + Str(message)); }
		public static void LogError(object message) { ConsoleEngine.Print("Error: " + Str(message)); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		static string Str(object m) { return m == null ? "Null" : m.ToString(); }
	}

	/// <summary>
	/// This stub always gives 1080 by 1920, while Unity reports the real screen size.
	/// </summary>
	public static class Screen
	{
		public static int width { get { return 1080; } }
		public static int height { get { return 1920; } }
	}

	public static class Handheld
	{
		public static void Vibrate() { ConsoleEngine.Print("Vibrate"); }
	}
}

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

	public static class Analytics
	{
		/// <summary>
		/// This stub always returns Ok and only prints the event, while Unity sends it to the
		/// Analytics service.
		/// </summary>
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			ConsoleEngine.Print("Unity Analytics: " + customEventName + (eventData == null || eventData.Count == 0 ? "" : " " + JsonConvert.SerializeObject(eventData)));
			return AnalyticsResult.Ok;
		}
	}
}
