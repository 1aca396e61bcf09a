using System;
using AppodealAds.Unity.Api;

/// <summary>
/// Rewarded videos: the reward action waits in GameManager.postAdsAction until the video has
/// finished.
/// </summary>
public static class VideoADS
{
    private static readonly Listener listener = new Listener();

    public static void ShowVideo(Action onRewarded)
    {
        GameManager.Instance.postAdsAction = onRewarded;
        if (Appodeal.isLoaded(Appodeal.REWARDED_VIDEO))
        {
            Appodeal.setRewardedVideoCallbacks(listener);
            Appodeal.show(Appodeal.REWARDED_VIDEO);
        }
        else
        {
            GameManager.Instance.postAdsAction = null;
            SystemPopup popup = GameManager.Instance.SystemPopup;
            popup.SetSystemPopupValue(popup.AdsNA, TF.GetEcoText("AdsNA"));
            popup.ShowSystemPopup();
        }
    }

    private class Listener : IRewardedVideoAdListener
    {
        public void onRewardedVideoFinished(double amount, string name)
        {
            Action action = GameManager.Instance.postAdsAction;
            GameManager.Instance.postAdsAction = null;
            if (action != null) action();
        }

        public void onRewardedVideoClosed(bool finished)
        {
            // Closed before the end: no reward.
            if (!finished) GameManager.Instance.postAdsAction = null;
        }
    }
}
