/*
 * Keeps the player's sound, music, vibration and graphics settings in a JSON object stored under
 * one PlayerPrefs key. Init loads it lazily and Save rewrites it whole. Every getter and
 * SetPreferences calls Init first, so settings load on first use and MasterAudio's mute flags are
 * re-applied on each call.
 */
using DarkTonic.MasterAudio;
using Newtonsoft.Json;
using rg.eco;
using UnityEngine;

/// <summary>
/// Every field defaults to true. A saved string that lacks a field keeps that field's default after
/// Newtonsoft deserializes it.
/// </summary>
public class SoundJSON
{


    public bool sound = true;
    public bool music = true;
    public bool vibro = true;
    public bool gQuality = true;
    public bool firstStart = true; //first app start
    public bool firstLaunch = true; //first app launch
    public bool ads = true; //If ads available
}

public static class Sound
{
    public static SoundJSON json;
    public static bool isInit;

    /// <summary>
    /// Loads only while json is null, so later calls just re-push the mute flags. Graphics quality
    /// is applied once, with onInit set to true so that no popup appears.
    /// </summary>
    public static void Init()
    {
        if (json == null)
        {

            if (PlayerPrefs.HasKey("SoundJSON"))
            {
                var jsonString = PlayerPrefs.GetString("SoundJSON");
                json = JsonConvert.DeserializeObject<SoundJSON>(jsonString);
            }
            else
            {
                json = new SoundJSON();
                Save();
                // Runs only when no saved key exists, so FirstLaunch is tracked once unless the
                // key is deleted.
                GameAnalytics.TrackEvent(GameAnalytics.TrackedEvent.FirstLaunch);
            }
        }

        // Runs on every call, so a MasterAudio instance created after the first load still gets
        // the mute flags on a later call.
        UpdateMasterAudio();

        if (!isInit)
        {
            UpdateGraphicsQuality(true);
        }

        isInit = true;

    }

    public static void Save()
    {
        var jsonString = JsonConvert.SerializeObject(Sound.json);
        PlayerPrefs.SetString("SoundJSON", jsonString);
        PlayerPrefs.Save();
    }

    private static void UpdateMasterAudio()
    {
        if (MasterAudio.Instance != null)
        {
            MasterAudio.MixerMuted = !json.sound;
            MasterAudio.PlaylistsMuted = !json.music;
        }
    }

    /// <summary>
    /// Unlike the SFX methods, this also checks MasterAudio.Instance and plays with MasterAudio's
    /// default volume and pitch.
    /// </summary>
    public static void PlaySound(string name)
    {
        Init();

        if (json.sound && MasterAudio.Instance != null)
        {
            MasterAudio.StopAllOfSound(name);
            MasterAudio.PlaySound(name);
        }
    }

    /// <summary>
    /// Fades the "Loop" bus to 0 over one second without stopping any sounds. Only SFX.Tornado and
    /// StopTornado's callback set the bus back to 1.
    /// </summary>
    public static void StopLoopSound()
    {
        MasterAudio.FadeBusToVolume("Loop", 0, 1);
    }

    /// <summary>
    /// Does not call Init, so json must already be loaded by an earlier call.
    /// </summary>
    public static void PlayVibro()
    {
        if (json.vibro)
        {
            Handheld.Vibrate();
        }

    }

    public static bool GetSound()
    {
        Init();
        return json.sound;
    }


    public static bool GetMusic()
    {
        Init();
        return json.music;
    }

    public static bool GetVibro()
    {
        Init();
        return json.vibro;
    }

    public static bool GetGQuality()
    {
        Init();
        return json.gQuality;
    }

    /// <summary>
    /// Saves after every call, whichever option changed.
    /// </summary>
    public static void SetPreferences(OptionsType Option, bool toggleIsOn, bool onInit = false)
    {
        Init();

        switch (Option)
        {
            case OptionsType.Sound:
                json.sound = toggleIsOn;
                UpdateMasterAudio();
                break;

            case OptionsType.Music:
                json.music = toggleIsOn;
                UpdateMasterAudio();
                break;

            case OptionsType.Vibro:
                json.vibro = toggleIsOn;
                UpdateMasterAudio();
                break;

            case OptionsType.GQuality:
                json.gQuality = toggleIsOn;
                UpdateGraphicsQuality(onInit);
                break;
        }


        Save();
    }

    private static void UpdateGraphicsQuality(bool onInit)
    {
        if (json.gQuality)
        {
            Application.targetFrameRate = 60;

            // Shows the popup only when the option is switched on later, not during the first
            // Init.
            if (!onInit)
            {
                GameManager.Instance.SystemPopup.SetSystemPopupValue(GameManager.Instance.SystemPopup.Power, TF.GetEcoText("graphicsQualityText"));
                GameManager.Instance.SystemPopup.ShowSystemPopup();
                Debug.LogFormat("Target FPS: {0}", Application.targetFrameRate);
            }
        }
        else
        {
            // -1 leaves the frame rate to the platform default.
            Application.targetFrameRate = -1;

            if (!onInit)
            {
                Debug.LogFormat("Target FPS: {0}", Application.targetFrameRate);
            }

        }
    }
}
