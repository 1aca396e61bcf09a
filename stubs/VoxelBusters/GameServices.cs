// Stands in for CPNP game services: sign-in of the user named by GAME_GOOGLE_USER (unset: refused, as a cancel) and achievement reports.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public class Leaderboard { }

    public class GameServices
    {
        readonly LocalUser localUser = new LocalUser();

        public LocalUser LocalUser { get { return localUser; } }

        /// <summary>
        /// Fixed at true in this stub, whereas the plugin asks the platform.
        /// </summary>
        public bool IsAvailable() { return true; }

        public void ReportProgressWithGlobalID(string id, double progress, Action<bool, string> onCompletion)
        {
            if (!localUser.IsAuthenticated)
            {
                if (onCompletion != null) onCompletion(false, "User not authenticated");
                return;
            }
            // Nothing is sent here: the stub prints and succeeds at once, where the plugin waits
            // for the service's reply.
            ConsoleEngine.Print("Achievement reported: " + id);
            if (onCompletion != null) onCompletion(true, null);
        }
    }

    public class LocalUser
    {
        public bool IsAuthenticated { get; private set; }
        public string Identifier { get; private set; }
        public string Name { get; private set; }

        public void Authenticate(Action<bool, string> onCompletion)
        {
            string user = Environment.GetEnvironmentVariable("GAME_GOOGLE_USER");
            if (string.IsNullOrEmpty(user))
            {
                if (onCompletion != null) onCompletion(false, "Sign-in cancelled");
                return;
            }
            Name = user;
            Identifier = "g" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(user))).Substring(0, 20);
            IsAuthenticated = true;
            if (onCompletion != null) onCompletion(true, null);
        }

        public void SignOut(Action<bool, string> onCompletion)
        {
            IsAuthenticated = false;
            Identifier = null;
            Name = null;
            if (onCompletion != null) onCompletion(true, null);
        }
    }
}
