/*
 * Static event tracker that sends each named event to Unity Analytics, Flurry and AppsFlyer.
 * TrackEvent does nothing while GameManager reports no internet connection. Otherwise it sets up
 * the SDKs on first use and logs the event and its parameters to the console. It then forwards the
 * parameters unchanged to Unity Analytics and as strings to Flurry and AppsFlyer. The enum
 * overload sends the member's name as the event name.
 */
using Analytics;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

namespace rg.eco
{
    public static class GameAnalytics
    {
        /// <summary>
        /// Members are sent by name, for example PlayCounter as "PlayCounter", so renaming a member
        /// changes the event name that is reported.
        /// </summary>
        public enum TrackedEvent
        {
            FirstLaunch,
            PlayFromTutorial,
            ContinueCounter,
            PlayCounter,
            StoreCounter,
            SettingsMainMenu,
            SettingsGamePlay,
            ContrastCounter,
            GetCoinsCounter,
            RecommendCounter
        }



        /// <summary>
        /// Unity does not serialize static fields, so Header and SerializeField have no effect here
        /// and the keys come only from these initializers.
        /// </summary>
        [Header("Flurry Settings")]
        [SerializeField]
        static string _iosApiKey = "FLURRY_IOS_API_KEY";
        [SerializeField]
        static string _androidApiKey = "FLURRY_ANDROID_API_KEY";

        static bool inited = false;


        /// <summary>
        /// One-time setup: the AppsFlyer key, app ID and init, then a Flurry session with the
        /// platform keys and the local game-services user name as user ID. inited is set only after
        /// all these calls, so if one throws, the next event tries again.
        /// </summary>
        static void Init()
        {
            if (!inited)
            {
                AppsFlyer.setAppsFlyerKey("APPSFLYER_DEV_KEY");

                FlurryAndroid.SetLogEnabled(true);
                UnityEngine.Debug.Log("AppsFlyer.setAppID (\"APPSFLYER_APP_ID\");");
                AppsFlyer.setAppID("APPSFLYER_APP_ID");
                UnityEngine.Debug.Log("AppsFlyer.init (\"***\",\"AppsFlyerTrackerCallbacks\");");
                AppsFlyer.init("APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");

                Flurry.Instance.StartSession(_iosApiKey,_androidApiKey);
                Flurry.Instance.LogUserID(NPBinding.GameServices.LocalUser.Name);
                inited = true;
                UnityEngine.Debug.Log("GameAnalytics INIT!");
            }

        }


        public static void TrackEvent(string eventName, Dictionary<string, object> param = null)
        {
            if (GameManager.Instance.InternetConnected)
            {
                Init();
                if (param == null)
                    UnityEngine.Debug.LogWarning("<color=navy> ##GameAnalytics: EN: " + eventName + "</color>");
                else
                    UnityEngine.Debug.LogWarning("<color=navy> ##GameAnalytics: EN: " + eventName + " param: " + string.Join(";", param.Select(x => x.Key + "=" + x.Value).ToArray()) + "</color>");

                // Flurry and AppsFlyer take string values, so each parameter is converted with
                // ToString. A null value throws here, and a null param leaves the dictionary
                // empty.
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                if (param != null)
                {
                    
                    foreach (var pair in param)
                    {
                        dictionary.Add(pair.Key, pair.Value.ToString());
                    }
                }
                // Unity Analytics gets the original object values, or null when no parameters were
                // given.
                UnityEngine.Analytics.Analytics.CustomEvent(eventName, param);
                Analytics.Flurry.Instance.LogEvent(eventName, dictionary);
                UnityEngine.Debug.Log("AppsFlyer.trackRichEvent");
                AppsFlyer.trackRichEvent(eventName, dictionary);

            }
        }

        public static void TrackEvent(GameAnalytics.TrackedEvent eventName, Dictionary<string, object> param = null)
        {
            TrackEvent(eventName.ToString(), param);
        }


        /// <summary>
        /// Calls are compiled out outside the editor; in the editor a false condition logs message
        /// as an error tied to context.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        static void Assert(bool condition, string message, UnityEngine.Object context)
        {
            if (condition)
                return;

            UnityEngine.Debug.LogError(message, context);
        }

        [Conditional("UNITY_EDITOR")]
        static void AssertNotNull(object target, string message, UnityEngine.Object context)
        {
        }


    }
}
