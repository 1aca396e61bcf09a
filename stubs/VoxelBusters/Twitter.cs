// Stands in for CPNP Twitter (TwitterKit): sign-in of the user named by GAME_TWITTER_USER (unset: login fails), kept for the next run of that user
// in <data folder>/twitter_session.txt; tweet composers print and complete done.
using System;
using System.IO;
using UnityEngine;
using VoxelBusters.NativePlugins.Twitter;

namespace VoxelBusters.NativePlugins.Twitter
{
    public delegate void TWTRLoginCompletion(TwitterSession _session, string _error);
    public delegate void TWTRTweetCompletion(eTwitterComposerResult _result);
    public delegate void TWTRAccountDetailsCompletion(TwitterUser _user, string _error);
}

namespace VoxelBusters.NativePlugins
{
    public enum eTwitterComposerResult { CANCELLED, DONE }

    public class TwitterSession
    {
        public string UserName { get; private set; }
        public TwitterSession(string userName) { UserName = userName; }
        public override string ToString() { return "[TwitterSession: UserName=" + UserName + "]"; }
    }

    public class TwitterUser
    {
        public string Name { get; private set; }
        public TwitterUser(string name) { Name = name; }
    }

    /// <summary>The object behind NPBinding.Twitter (CPNP's class Twitter; renamed because the game
    /// imports VoxelBusters.NativePlugins.Twitter as the namespace of the TWTR delegates).</summary>
    public class TwitterService
    {
        static string SessionFile { get { return Application.persistentDataPath + "/twitter_session.txt"; } }

        string user = File.Exists(SessionFile) && File.ReadAllText(SessionFile) == Configured ? Configured : null;

        static string Configured { get { string n = Environment.GetEnvironmentVariable("GAME_TWITTER_USER"); return string.IsNullOrEmpty(n) ? null : n; } }

        public bool Initialise() { return true; }

        public bool IsLoggedIn() { return user != null; }

        public void Login(bool _requiresEmailAccess, TWTRLoginCompletion _onCompletion)
        {
            string name = Configured;
            if (name == null)
            {
                _onCompletion(null, "Login failed: no Twitter account on this device");
                return;
            }
            user = name;
            File.WriteAllText(SessionFile, name);
            _onCompletion(new TwitterSession(name), null);
        }

        public void Logout()
        {
            user = null;
            File.Delete(SessionFile);
        }

        /// <summary>
        /// The texture is ignored in this stub; the plugin attaches it to the tweet.
        /// </summary>
        public void ShowTweetComposerWithImage(string _message, Texture2D _texture, TWTRTweetCompletion _onCompletion)
        {
            ShowTweetComposerWithScreenshot(_message, _onCompletion);
        }

        /// <summary>
        /// No composer opens and the result is always DONE, whereas in the plugin the user can
        /// cancel and the result comes once the composer closes.
        /// </summary>
        public void ShowTweetComposerWithScreenshot(string _message, TWTRTweetCompletion _onCompletion)
        {
            ConsoleEngine.Print("Tweet: " + _message);
            if (_onCompletion != null) _onCompletion(eTwitterComposerResult.DONE);
        }

        public void RequestAccountDetails(TWTRAccountDetailsCompletion _onCompletion)
        {
            if (user == null) _onCompletion(null, "Not logged in");
            else _onCompletion(new TwitterUser(user), null);
        }
    }
}
