/*
 * Plays the game's sound effects through MasterAudio, with one static method per effect, each tied
 * to a named sound group. Nearly every method first asks Sound.GetSound, which loads the saved
 * settings on first use, and returns silently when sound is off. To play an effect, a method stops
 * every running voice of that group and then starts a new fire-and-forget voice, so repeated calls
 * restart the effect instead of layering copies. The On/Off pairs and the tornado pair control
 * sounds that run until stopped. The tornado pair also drives the volume of the "Loop" bus and
 * shares a start counter, so that a delayed stop cannot cut off a newer start.
 */
using DarkTonic.MasterAudio;
using UnityEngine;


public static class SFX
{
    // Counts tornado starts, so a stop scheduled before a new start leaves that one playing.
    private static int tornadoStarts;

    /// <summary>
    /// The three optional arguments pass through unchanged to PlaySoundAndForget. volumePercentage
    /// scales the group's volume, with 1 meaning full, a null pitch leaves the pitch to
    /// MasterAudio, and delay postpones the start. Every method in this class takes the same three
    /// parameters with the same defaults, even the ones that only stop a sound.
    /// </summary>
    public static void CoinFalling(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        // GetSound runs Sound.Init, so whichever effect plays first may also be the call that
        // reads settings from PlayerPrefs and pushes the mute flags into MasterAudio.
        if (!Sound.GetSound())
        {
            return;
        }

        // Stopping first means a call made while coins are still falling cuts that voice off and
        // starts over, so quick repeated calls do not stack copies.
        MasterAudio.StopAllOfSound("coinsFalling");
        MasterAudio.PlaySoundAndForget("coinsFalling", volumePercentage, pitch, delay);


    }
    public static void GetAchievement(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("achievement");
        MasterAudio.PlaySoundAndForget("achievement", volumePercentage, pitch, delay);


    }

    /// <summary>
    /// The method name is plural, but it plays the "NoEcoin" group.
    /// </summary>
    public static void NoEcoins(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("NoEcoin");
        MasterAudio.PlaySoundAndForget("NoEcoin", volumePercentage, pitch, delay);


    }


    public static void MapUnlocked(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("mapUnlocked");
        MasterAudio.PlaySoundAndForget("mapUnlocked", volumePercentage, pitch, delay);


    }

    public static void RocketScore(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("rocketScore");
        MasterAudio.PlaySoundAndForget("rocketScore", volumePercentage, pitch, delay);
    }

    /// <summary>
    /// Music-like effects still go through the sound toggle, not GetMusic, so switching music off
    /// does not silence this one.
    /// </summary>
    public static void AlienMusic(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("alienMusic");
        MasterAudio.PlaySoundAndForget("alienMusic", volumePercentage, pitch, delay);
    }

    public static void NakedAlien(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("nakedAlien");
        MasterAudio.PlaySoundAndForget("nakedAlien", volumePercentage, pitch, delay);
    }

    public static void AlienHiHi(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("alienHihih");
        MasterAudio.PlaySoundAndForget("alienHihih", volumePercentage, pitch, delay);
    }


    /// <summary>
    /// Pairs with MeteoritFallingOff on the same "MeteoritFalling" group, and nothing in this class
    /// stops it otherwise.
    /// </summary>
    public static void MeteoritFallingOn(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("MeteoritFalling");
        MasterAudio.PlaySoundAndForget("MeteoritFalling", volumePercentage, pitch, delay);
    }

    /// <summary>
    /// Has no GetSound check, so it stops the group even with sound off and never triggers Init.
    /// Its three parameters are ignored.
    /// </summary>
    public static void MeteoritFallingOff(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        MasterAudio.StopAllOfSound("MeteoritFalling");
    }

    public static void MeteoritBoom(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("meteoritBoom");
        MasterAudio.PlaySoundAndForget("meteoritBoom", volumePercentage, pitch, delay);
    }

    /// <summary>
    /// Opening and closing use separate groups, so calling CloseMenu right after OpenMenu does not
    /// cut the open sound short.
    /// </summary>
    public static void OpenMenu(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("OpenMenu");
        MasterAudio.PlaySoundAndForget("OpenMenu", volumePercentage, pitch, delay);
    }

    public static void CloseMenu(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("CloseMenu");
        MasterAudio.PlaySoundAndForget("CloseMenu", volumePercentage, pitch, delay);
    }

    /// <summary>
    /// "alarm" and "alarmArmagedon" are separate groups, so one call does not stop the other and
    /// both can sound together.
    /// </summary>
    public static void Alarm(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("alarm");
        MasterAudio.PlaySoundAndForget("alarm", volumePercentage, pitch, delay);
    }

    public static void AlarmArmagedon(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("alarmArmagedon");
        MasterAudio.PlaySoundAndForget("alarmArmagedon", volumePercentage, pitch, delay);
    }

    /// <summary>
    /// The touch methods from here through AlienTouch each own one group. Restarting one leaves the
    /// others playing.
    /// </summary>
    public static void SunTouch(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("Sun");
        MasterAudio.PlaySoundAndForget("Sun", volumePercentage, pitch, delay);
    }

    public static void FlowerTouch(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("Flower");
        MasterAudio.PlaySoundAndForget("Flower", volumePercentage, pitch, delay);
    }

    public static void CaterpillarTouch(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("Caterpillar");
        MasterAudio.PlaySoundAndForget("Caterpillar", volumePercentage, pitch, delay);
    }

    public static void BirdTouch(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("Bird");
        MasterAudio.PlaySoundAndForget("Bird", volumePercentage, pitch, delay);
    }


    /// <summary>
    /// Uses the "Human" group, which BoyGo also stops before playing its own sound.
    /// </summary>
    public static void BoyTouch(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("Human");
        MasterAudio.PlaySoundAndForget("Human", volumePercentage, pitch, delay);
    }

    public static void AlienTouch(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("alienMove");
        MasterAudio.PlaySoundAndForget("alienMove", volumePercentage, pitch, delay);
    }

    /// <summary>
    /// Silences any "Human" touch sound still running so that the touch and go sounds never
    /// overlap, then restarts "HumanGo" the usual way.
    /// </summary>
    public static void BoyGo(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("Human");
        MasterAudio.StopAllOfSound("HumanGo");
        MasterAudio.PlaySoundAndForget("HumanGo", volumePercentage, pitch, delay);
    }

    /// <summary>
    /// This plays the "UpLevel" group, while BigBoom has a group of its own.
    /// </summary>
    public static void Boom(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("UpLevel");
        MasterAudio.PlaySoundAndForget("UpLevel", volumePercentage, pitch, delay);
    }

    public static void BigBoom(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("BigBoom");
        MasterAudio.PlaySoundAndForget("BigBoom", volumePercentage, pitch, delay);
    }

    public static void UnitMetamorf(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("unitMetamorf");
        MasterAudio.PlaySoundAndForget("unitMetamorf", volumePercentage, pitch, delay);
    }

    /// <summary>
    /// Plays the "FallingUnits" group.
    /// </summary>
    public static void MoveUnit(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("FallingUnits");
        MasterAudio.PlaySoundAndForget("FallingUnits", volumePercentage, pitch, delay);
    }

    /// <summary>
    /// Starts the looping tornado sound. The counter bump below also cancels any StopTornado
    /// callback that is still waiting.
    /// </summary>
    public static void Tornado(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        // Bumped before anything else so that a pending stop sees the change. For example,
        // StopTornado captures 3, Tornado raises the counter to 4 within the second, and the
        // callback then compares 3 with 4 and leaves the new sound alone.
        tornadoStarts++;
        // Sets the "Loop" bus back to full volume, undoing a fade that StopTornado or
        // Sound.StopLoopSound may have begun. Without this, the new tornado could start on a muted
        // bus.
        MasterAudio.SetBusVolumeByName("Loop", 1);
        MasterAudio.StopAllOfSound("Tornado");
        MasterAudio.PlaySoundAndForget("Tornado", volumePercentage, pitch, delay);
    }

    /// <summary>
    /// Uses a group separate from "Tornado", so it plays over the loop and StopTornado does not
    /// touch it.
    /// </summary>
    public static void TornadoGet(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("TornadoGet");
        MasterAudio.PlaySoundAndForget("TornadoGet", volumePercentage, pitch, delay);
    }

    public static void EarthQuake(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("quake");
        MasterAudio.PlaySoundAndForget("quake", volumePercentage, pitch, delay);
    }

    /// <summary>
    /// Fades the "Loop" bus out, then stops the tornado and restores the bus once the fade is over,
    /// unless Tornado was called in between. It returns before fading when sound is off, and its
    /// parameters are unused.
    /// </summary>
    public static void StopTornado(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        // This one value times both the fade and the delayed stop, so the sound is cut only once
        // it has faded out. Changing it changes both.
        var fadeSeconds = 1f;

        // The fade lowers every sound routed to the "Loop" bus, not just the tornado.
        MasterAudio.FadeBusToVolume("Loop", 0f, fadeSeconds);
        // Takes a snapshot of the start counter at the moment of the stop request, for the
        // callback to compare against later.
        int starts = tornadoStarts;

        // The callback is scheduled on Disaster.Instance after fadeSeconds, so that object must
        // exist whenever StopTornado is called.
        Disaster.Instance.InvokeWithDelay(fadeSeconds, () =>
        {
            // A newer Tornado call has changed the counter, so this stop is stale and must not cut
            // off the sound that call started.
            if (starts != tornadoStarts) return;
            MasterAudio.StopAllOfSound("Tornado");
            // Restores full volume after stopping, so other sounds on the bus can be heard again.
            MasterAudio.SetBusVolumeByName("Loop", 1);
        });
    }

    /// <summary>
    /// This class has no method that stops the "Ufo" group.
    /// </summary>
    public static void Ufo(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("Ufo");
        MasterAudio.PlaySoundAndForget("Ufo", volumePercentage, pitch, delay);
    }

    public static void UfoGet(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        // Plays the "ufoTake" group.
        MasterAudio.StopAllOfSound("ufoTake");
        MasterAudio.PlaySoundAndForget("ufoTake", volumePercentage, pitch, delay);
    }

    /// <summary>
    /// The UFO human reactions use two groups, "humanBack" and "humanFight", separate from the
    /// "Human" touch group.
    /// </summary>
    public static void UfoHumanBack(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("humanBack");
        MasterAudio.PlaySoundAndForget("humanBack", volumePercentage, pitch, delay);
    }

    public static void UfoHumanFight(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("humanFight");
        MasterAudio.PlaySoundAndForget("humanFight", volumePercentage, pitch, delay);
    }



    /// <summary>
    /// Plays the "wrongmove" group.
    /// </summary>
    public static void WrongMove(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("wrongmove");
        MasterAudio.PlaySoundAndForget("wrongmove", volumePercentage, pitch, delay);
    }

    public static void CellRenew(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("cellRenew");
        MasterAudio.PlaySoundAndForget("cellRenew", volumePercentage, pitch, delay);
    }

    /// <summary>
    /// Pairs with CellInFireOff. Both methods check GetSound, so an Off call made while sound is
    /// off returns before stopping anything, unlike MeteoritFallingOff.
    /// </summary>
    public static void CellInFire(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }
        MasterAudio.StopAllOfSound("cellInFire");
        MasterAudio.PlaySoundAndForget("cellInFire", volumePercentage, pitch, delay);
    }

    /// <summary>
    /// Its parameters are ignored, since it only stops the group.
    /// </summary>
    public static void CellInFireOff(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }
        MasterAudio.StopAllOfSound("cellInFire");
    }

    /// <summary>
    /// Pairs with ScoreMachineOff on the "scoreMachine" group, and the same GetSound check sits on
    /// both.
    /// </summary>
    public static void ScoreMachineOn(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("scoreMachine");
        MasterAudio.PlaySoundAndForget("scoreMachine", volumePercentage, pitch, delay);
    }
    
    public static void ScoreMachineOff(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("scoreMachine");
    }

    /// <summary>
    /// Each rocket-fail sound has its own group, so calling one does not stop another, and a
    /// sequence of them can overlap.
    /// </summary>
    public static void RocketFailOoo(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("RocketFailOoo");
        MasterAudio.PlaySoundAndForget("RocketFailOoo", volumePercentage, pitch, delay);
    }

    public static void RocketFailStart1(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("rocketFailStart1");
        MasterAudio.PlaySoundAndForget("rocketFailStart1", volumePercentage, pitch, delay);
    }

    public static void RocketFailStart2(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("rocketFailStart2");
        MasterAudio.PlaySoundAndForget("rocketFailStart2", volumePercentage, pitch, delay);
    }

    public static void RocketFailStart_Psh(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("rocketFailStart_psh");
        MasterAudio.PlaySoundAndForget("rocketFailStart_psh", volumePercentage, pitch, delay);
    }


    public static void RocketFailCellPsshh(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("psshh");
        MasterAudio.PlaySoundAndForget("psshh", volumePercentage, pitch, delay);
    }

    public static void RocketStartNormal(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("rocketStartNormal");
        MasterAudio.PlaySoundAndForget("rocketStartNormal", volumePercentage, pitch, delay);
    }

    /// <summary>
    /// Plays "RocketWOw". These group names are plain strings and must match the configured
    /// MasterAudio groups exactly as written.
    /// </summary>
    public static void RocketStartUhoo(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("RocketWOw");
        MasterAudio.PlaySoundAndForget("RocketWOw", volumePercentage, pitch, delay);
    }

    /// <summary>
    /// TargetClick and ClickMenu use different groups, so a target click does not cut off a menu
    /// click.
    /// </summary>
    public static void TargetClick(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("targetClick");
        MasterAudio.PlaySoundAndForget("targetClick", volumePercentage, pitch, delay);
    }

    public static void ClickMenu(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("ClickMenu");
        MasterAudio.PlaySoundAndForget("ClickMenu", volumePercentage, pitch, delay);
    }

    /// <summary>
    /// Plays the "snake" group.
    /// </summary>
    public static void Snake(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("snake");
        MasterAudio.PlaySoundAndForget("snake", volumePercentage, pitch, delay);
    }


    //action abilities

    public static void MagicScore(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        // MagicScore plays the "scoreCorner" group.
        MasterAudio.StopAllOfSound("scoreCorner");
        MasterAudio.PlaySoundAndForget("scoreCorner", volumePercentage, pitch, delay);
    }

    /// <summary>
    /// Each ability's Select and Push methods use two different groups, so a push does not cut off
    /// a select sound that is still playing. The same holds for Hunter, Virus, FS and Swap below.
    /// </summary>
    public static void ScientistSelect(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("scanerSelect");
        MasterAudio.PlaySoundAndForget("scanerSelect", volumePercentage, pitch, delay);
    }

    public static void ScientistPush(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("scanerPush");
        MasterAudio.PlaySoundAndForget("scanerPush", volumePercentage, pitch, delay);
    }


    /// <summary>
    /// The hunter pair plays "hunter_reload" on select and "hunter_shot" on push.
    /// </summary>
    public static void HunterSelect(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("hunter_reload");
        MasterAudio.PlaySoundAndForget("hunter_reload", volumePercentage, pitch, delay);
    }

    public static void HunterPush(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("hunter_shot");
        MasterAudio.PlaySoundAndForget("hunter_shot", volumePercentage, pitch, delay);
    }


    public static void VirusSelect(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("virusSelect");
        MasterAudio.PlaySoundAndForget("virusSelect", volumePercentage, pitch, delay);
    }

    public static void VirusPush(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("virusShot");
        MasterAudio.PlaySoundAndForget("virusShot", volumePercentage, pitch, delay);
    }


    /// <summary>
    /// Plays "fs_select", with FSPush playing "fs_push".
    /// </summary>
    public static void FSSelect(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("fs_select");
        MasterAudio.PlaySoundAndForget("fs_select", volumePercentage, pitch, delay);
    }

    public static void FSPush(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("fs_push");
        MasterAudio.PlaySoundAndForget("fs_push", volumePercentage, pitch, delay);
    }

    public static void SwapSelect(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("swapSelect");
        MasterAudio.PlaySoundAndForget("swapSelect", volumePercentage, pitch, delay);
    }

    /// <summary>
    /// A swap uses three groups: "swapSelect", "swapUnitSelect" and "swapPush".
    /// </summary>
    public static void SwapUnitSelect(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("swapUnitSelect");
        MasterAudio.PlaySoundAndForget("swapUnitSelect", volumePercentage, pitch, delay);
    }

    /// <summary>
    /// Plays "swapPush", the last of the three swap groups.
    /// </summary>
    public static void SwapPush(float volumePercentage = 1f, float? pitch = null, float delay = 0f)
    {
        if (!Sound.GetSound())
        {
            return;
        }

        MasterAudio.StopAllOfSound("swapPush");
        MasterAudio.PlaySoundAndForget("swapPush", volumePercentage, pitch, delay);
    }
}
