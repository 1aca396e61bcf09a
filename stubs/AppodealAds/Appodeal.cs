// Stands in for the Appodeal Unity plugin (AppodealAds.Unity.Api): banners print when shown or hidden, rewarded videos play at once while the network is on.
using UnityEngine;

namespace AppodealAds.Unity.Api
{
    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoFinished(double amount, string name);
        void onRewardedVideoClosed(bool finished);
    }

    public class Appodeal
    {
        public const int BANNER = 4;
        public const int BANNER_BOTTOM = 8;
        public const int REWARDED_VIDEO = 128;
        const int Banners = BANNER | BANNER_BOTTOM;

        public enum LogLevel { None, Debug, Verbose }

        static bool bannerShown;
        static int initialized;
        static IRewardedVideoAdListener rewardedListener;

        public static void setLogLevel(LogLevel log) { }
        public static void setTesting(bool test) { }
        public static void disableNetwork(string network) { }
        public static void setAutoCache(int adTypes, bool autoCache) { }
        public static void disableLocationPermissionCheck() { }
        public static void initialize(string appKey, int adTypes) { initialized = adTypes; ConsoleEngine.Print("Ad network started (" + appKey + ")"); }
        public static void onResume() { }
        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener) { rewardedListener = listener; }

        /// <summary>Ads of the initialized types load only while the network is on.</summary>
        public static bool isLoaded(int adTypes) { return (initialized & adTypes) != 0 && ConsoleEngine.NetworkOn; }

        public static bool show(int adTypes)
        {
            if ((adTypes & REWARDED_VIDEO) != 0)
            {
                if (!isLoaded(REWARDED_VIDEO)) return false;
                ConsoleEngine.Print("Rewarded video played");
                if (rewardedListener != null)
                {
                    rewardedListener.onRewardedVideoFinished(1, "reward");
                    rewardedListener.onRewardedVideoClosed(true);
                }
                return true;
            }
            if ((adTypes & Banners) != 0 && (initialized & BANNER) != 0 && !bannerShown)
            {
                bannerShown = true;
                ConsoleEngine.Print("Ad banner shown");
            }
            return true;
        }

        public static void hide(int adTypes)
        {
            if ((adTypes & Banners) == 0 || !bannerShown) return;
            bannerShown = false;
            ConsoleEngine.Print("Ad banner hidden");
        }
    }
}
