using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Keeps the achievement list under the PlayerPrefs key "AchievementJSON", shows each one earned
/// in the system popup and reports it to the game services.
/// </summary>
public static class Achievements
{
    public static AchievementJSON json;
    public static Action ActionOnCloseAchievement { get; set; }

    private const string namePrefs = "AchievementJSON";
    private const float windowTime = 3f;
    private static readonly string[] ids =
    {
        "FirstRocket", "Explorer", "MasterExplorer", "Scientist", "MasterScientist", "ExpertScientist",
        "ScholarEcologist", "MasterEcologist", "ExpertEcologist", "MasterBreeder", "DrEvil",
        "Survivor", "Radical", "Recommendation", "PartyAnimal"
    };
    // Registrations needed to complete; the others complete at the first.
    private static readonly Dictionary<string, int> goals = new Dictionary<string, int>
    {
        { "ScholarEcologist", 1 }, { "MasterEcologist", 5 }, { "ExpertEcologist", 20 }, { "Survivor", 10 }
    };
    // Counts the windows shown, so only the timer of the latest one closes the popup.
    private static int windows;

    public static void Init()
    {
        if (json != null) return;
        if (PlayerPrefs.HasKey(namePrefs)) json = JsonConvert.DeserializeObject<AchievementJSON>(PlayerPrefs.GetString(namePrefs));
        if (json != null) return;
        json = new AchievementJSON();
        foreach (string id in ids) json.achiev.Add(new AchievementJSON.Achieve { id = id });
        Save();
    }

    /// <summary>
    /// Counts one step of a known id. Completing it shows the window, and the close action runs
    /// when the window closes; for every other id (unknown, already complete, progress only) the
    /// close action runs at once.
    /// </summary>
    public static void RegisterAchievement(string id)
    {
        Init();
        AchievementJSON.Achieve achieve = json.achiev.Find(a => a.id == id);
        bool earned = false;
        if (achieve != null && !achieve.complete)
        {
            int goal;
            achieve.progress++;
            earned = achieve.complete = achieve.progress >= (goals.TryGetValue(id, out goal) ? goal : 1);
            Save();
        }
        if (!earned)
        {
            RunCloseAction();
            return;
        }
        NPBinding.GameServices.ReportProgressWithGlobalID(id, 100, (ok, error) =>
        {
            if (!ok) Debug.Log("Achievement not reported: " + error);
        });
        SystemPopup popup = GameManager.Instance.SystemPopup;
        popup.SetSystemPopupValue(null, achieve.title);
        popup.ShowSystemPopup();
        SFX.GetAchievement();
        int window = ++windows;
        GameManager.Instance.InvokeWithDelay(windowTime, () =>
        {
            if (window != windows) return;
            popup.HideSystemPanel();
            RunCloseAction();
        });
    }

    public static void ShowStore()
    {
        IAPController.Instance.StorePopup.gameObject.SetActive(true);
        IAPController.Instance.StorePopup.UpdateBalanceValue();
    }

    public static void LogInGameService(Action onSuccess, Action onError)
    {
        NPBinding.GameServices.LocalUser.Authenticate((ok, error) => Done(ok, error, onSuccess, onError));
    }

    public static void LogOutGameService(Action onSuccess, Action onError)
    {
        NPBinding.GameServices.LocalUser.SignOut((ok, error) => Done(ok, error, onSuccess, onError));
    }

    public static void CaptureScreenShot()
    {
        ScreenCapture.CaptureScreenshot("Achievements.png");
    }

    public static void Reset()
    {
        json = null;
        PlayerPrefs.DeleteKey(namePrefs);
        Init();
    }

    private static void Done(bool ok, string error, Action onSuccess, Action onError)
    {
        if (!ok) Debug.Log("Game services: " + error);
        Action action = ok ? onSuccess : onError;
        if (action != null) action();
    }

    private static void RunCloseAction()
    {
        Action action = ActionOnCloseAchievement;
        ActionOnCloseAchievement = null;
        if (action != null) action();
    }

    private static void Save()
    {
        PlayerPrefs.SetString(namePrefs, JsonConvert.SerializeObject(json));
        PlayerPrefs.Save();
    }
}
