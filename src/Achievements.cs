using System;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Keeps the achievement list under the PlayerPrefs key "AchievementJSON".
/// </summary>
public static class Achievements
{
    public static AchievementJSON json;
    public static Action ActionOnCloseAchievement { get; set; }

    private const string namePrefs = "AchievementJSON";
    private static readonly string[] ids =
    {
        "FirstRocket", "Explorer", "MasterExplorer", "Scientist", "MasterScientist", "ExpertScientist",
        "ScholarEcologist", "MasterEcologist", "ExpertEcologist", "MasterBreeder", "DrEvil",
        "Survivor", "Radical", "Recommendation", "PartyAnimal"
    };

    public static void Init()
    {
        if (json != null) return;
        json = PlayerPrefs.HasKey(namePrefs) ? JsonConvert.DeserializeObject<AchievementJSON>(PlayerPrefs.GetString(namePrefs)) : null;
        if (json == null) json = new AchievementJSON();
        foreach (string id in ids)
        {
            if (json.achiev.Find(a => a.id == id) == null) json.achiev.Add(new AchievementJSON.Achieve { id = id });
        }
        Save();
    }

    /// <summary>
    /// Completes a known id once; the close action runs and is cleared for every id, empty or
    /// unknown ones too.
    /// </summary>
    public static void RegisterAchievement(string id)
    {
        Init();
        AchievementJSON.Achieve achieve = json.achiev.Find(a => a.id == id);
        if (achieve != null && !achieve.complete)
        {
            achieve.complete = true;
            Save();
            SFX.GetAchievement();
            Debug.Log("Achievement: " + achieve.title);
        }
        Action action = ActionOnCloseAchievement;
        ActionOnCloseAchievement = null;
        if (action != null) action();
    }

    public static void ShowStore()
    {
        IAPController.Instance.StorePopup.gameObject.SetActive(true);
        IAPController.Instance.StorePopup.UpdateBalanceValue();
    }

    public static void LogInGameService(Action onSuccess, Action onError)
    {
        Action done = NPBinding.GameServices.LocalUser.IsAuthenticated ? onSuccess : onError;
        if (done != null) done();
    }

    public static void LogOutGameService(Action onSuccess, Action onError)
    {
        if (onError != null) onError();
    }

    public static void CaptureScreenShot()
    {
        Debug.Log("Screenshot");
    }

    public static void Reset()
    {
        json = null;
        PlayerPrefs.DeleteKey(namePrefs);
        Init();
    }

    private static void Save()
    {
        PlayerPrefs.SetString(namePrefs, JsonConvert.SerializeObject(json));
        PlayerPrefs.Save();
    }
}
