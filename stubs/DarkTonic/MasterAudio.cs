// Stands in for Dark Tonic Master Audio: prints the sounds and playlists that play; mixer and playlists mute as set.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class PlaySoundResult
    {
        public bool SoundPlayed;
    }

    public class MasterAudio : Object
    {
        static MasterAudio instance;
        static bool playlistsMuted;
        static string playlist;

        /// <summary>Made on first use, as if the scene held the Master Audio object.</summary>
        public static MasterAudio Instance { get { return instance ?? (instance = new MasterAudio()); } }

        public static bool MixerMuted { get; set; }

        /// <summary>Unmuting resumes the current playlist.</summary>
        public static bool PlaylistsMuted
        {
            get { return playlistsMuted; }
            set
            {
                bool resume = playlistsMuted && !value && playlist != null;
                playlistsMuted = value;
                if (resume) ConsoleEngine.Print("Music: " + playlist);
            }
        }

        public static bool PlaySoundAndForget(string sType, float volumePercentage, float? pitch, float delaySoundTime)
        {
            return PlaySound(sType).SoundPlayed;
        }

        public static PlaySoundResult PlaySound(string sType)
        {
            if (!MixerMuted) ConsoleEngine.Print("Sound: " + sType);
            return new PlaySoundResult { SoundPlayed = !MixerMuted };
        }

        public static void StopAllOfSound(string sType) { }

        public static void FadeBusToVolume(string busName, float newVolume, float fadeTime) { }

        public static void SetBusVolumeByName(string busName, float newVolume) { }

        public static void ChangePlaylistByName(string playlistName, bool playFirstClip)
        {
            playlist = playlistName;
            if (!playlistsMuted) ConsoleEngine.Print("Music: " + playlistName);
        }
    }
}
