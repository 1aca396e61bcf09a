// Stands in for the Flurry for Unity wrapper (namespace Analytics): each logged event is printed.
using System.Collections.Generic;
using UnityEngine;

namespace Analytics
{
    public enum EventRecordStatus { Failed, Recorded }

    /// <summary>Instance is a plain object made on first use; no scene is needed.</summary>
    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>, new()
    {
        static T instance;
        public static T Instance { get { return instance ?? (instance = new T()); } }
    }

    public sealed class Flurry : MonoSingleton<Flurry>
    {
        bool sessionStarted;

        public void StartSession(string apiKeyIOS, string apiKeyAndroid) { sessionStarted = true; }

        public void LogUserID(string userID) { }

        /// <summary>Events before StartSession are not recorded, as Flurry drops them.</summary>
        public EventRecordStatus LogEvent(string eventName, Dictionary<string, string> parameters)
        {
            if (!sessionStarted) return EventRecordStatus.Failed;
            ConsoleEngine.Print(AnalyticsLine.Of(eventName, parameters) + " (Flurry)");
            return EventRecordStatus.Recorded;
        }
    }

    public static class FlurryAndroid
    {
        public static void SetLogEnabled(bool enabled) { }
    }

    static class AnalyticsLine
    {
        internal static string Of(string eventName, Dictionary<string, string> parameters)
        {
            string line = "Analytics: " + eventName;
            if (parameters != null)
                foreach (var pair in parameters) line += " " + pair.Key + "=" + pair.Value;
            return line;
        }
    }
}
