// Stands in for the AppsFlyer Unity plugin (v4, global class): each tracked event is printed.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
    static string devKey;

    public static void setAppsFlyerKey(string key) { devKey = key; }
    public static void setAppID(string appleAppId) { }
    public static void init(string devKey, string callbackObject) { AppsFlyer.devKey = devKey; }

    /// <summary>Nothing is tracked before a dev key is set.</summary>
    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        if (string.IsNullOrEmpty(devKey)) return;
        ConsoleEngine.Print(Analytics.AnalyticsLine.Of(eventName, eventValues) + " (AppsFlyer)");
    }
}
