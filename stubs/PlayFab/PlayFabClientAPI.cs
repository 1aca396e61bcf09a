// Stands in for the PlayFab client API (the game's backend): accounts, display names, avatars and statistics live in one JSON file,
// GAME_BACKEND_FILE when set (runs with different data folders are different devices; give them one backend file to share players),
// else <data folder>/playfab.json. Leaderboards are computed from it; callbacks run at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Facebook.Unity;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId { get; set; }
    }

    /// <summary>
    /// Only the endpoint and message are filled in. The SDK's PlayFabError also carries HttpCode,
    /// an Error code and ErrorDetails, which callers cannot check against here.
    /// </summary>
    public class PlayFabError
    {
        public string ApiEndpoint;
        public string ErrorMessage;

        public string GenerateErrorReport() { return ApiEndpoint + ": " + ErrorMessage; }
    }

    public static class PlayFabClientAPI
    {
        class Player
        {
            public string PlayFabId, FacebookId, FullName, DisplayName, AvatarUrl;
            public List<string> FacebookFriends = new List<string>();
            public Dictionary<string, int> Statistics = new Dictionary<string, int>();
        }

        class Fail : Exception { public Fail(string message) : base(message) { } }

        static string session;

        static string BackendFile
        {
            get
            {
                string file = Environment.GetEnvironmentVariable("GAME_BACKEND_FILE");
                return string.IsNullOrEmpty(file) ? Application.persistentDataPath + "/playfab.json" : file;
            }
        }

        public static bool IsClientLoggedIn() { return session != null; }

        /// <summary>Loads the store, runs the call for the logged-in player (me), saves, then answers.</summary>
        static void Call<T>(string api, Action<T> resultCallback, Action<PlayFabError> errorCallback, Func<List<Player>, Player, T> body, bool needsLogin = true)
        {
            List<Player> players = File.Exists(BackendFile) ? JsonConvert.DeserializeObject<List<Player>>(File.ReadAllText(BackendFile)) : new List<Player>();
            Player me = players.Find(p => p.PlayFabId == session);
            T result;
            try
            {
                if (needsLogin && me == null) throw new Fail("Must be logged in to call this method");
                result = body(players, me);
            }
            catch (Fail e)
            {
                if (errorCallback != null) errorCallback(new PlayFabError { ApiEndpoint = "/Client/" + api, ErrorMessage = e.Message });
                return;
            }
            File.WriteAllText(BackendFile, JsonConvert.SerializeObject(players, Formatting.Indented));
            if (resultCallback != null) resultCallback(result);
        }

        static string FacebookNameOf(string token)
        {
            string name = FacebookUsers.NameOfToken(token);
            if (name == null) throw new Fail("Invalid Facebook access token");
            return name;
        }

        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            // The token is turned back into a name locally, where PlayFab checks it with Facebook.
            Call("LoginWithFacebook", resultCallback, errorCallback, (players, me) =>
            {
                if (string.IsNullOrEmpty(request.TitleId ?? PlayFabSettings.TitleId)) throw new Fail("Must have PlayFabSettings.TitleId set to call this method");
                string name = FacebookNameOf(request.AccessToken), facebookId = FacebookUsers.IdOf(name);
                Player p = players.Find(x => x.FacebookId == facebookId);
                bool created = p == null;
                if (created)
                {
                    if (request.CreateAccount != true) throw new Fail("User not found");
                    p = new Player { PlayFabId = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)), FacebookId = facebookId };
                    players.Add(p);
                }
                p.FullName = name;
                if (name == FacebookUsers.Configured) p.FacebookFriends = FacebookUsers.Friends().ConvertAll(FacebookUsers.IdOf);
                session = p.PlayFabId;
                return new LoginResult { PlayFabId = p.PlayFabId, NewlyCreated = created };
            }, false);
        }

        public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call("LinkFacebookAccount", resultCallback, errorCallback, (players, me) =>
            {
                string name = FacebookNameOf(request.AccessToken), facebookId = FacebookUsers.IdOf(name);
                Player other = players.Find(x => x.FacebookId == facebookId && x != me);
                if (other != null)
                {
                    if (request.ForceLink != true) throw new Fail("LinkedAccountAlreadyClaimed");
                    other.FacebookId = null;
                }
                me.FacebookId = facebookId;
                me.FullName = name;
                return new LinkFacebookAccountResult();
            });
        }

        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call("GetAccountInfo", resultCallback, errorCallback, (players, me) =>
            {
                Player p = request.PlayFabId == null ? me : players.Find(x => x.PlayFabId == request.PlayFabId);
                if (p == null) throw new Fail("Account not found");
                UserFacebookInfo facebook = p.FacebookId == null ? null : new UserFacebookInfo { FacebookId = p.FacebookId, FullName = p.FullName };
                return new GetAccountInfoResult { AccountInfo = new UserAccountInfo { PlayFabId = p.PlayFabId, FacebookInfo = facebook } };
            });
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call("UpdateUserTitleDisplayName", resultCallback, errorCallback, (players, me) =>
            {
                if (request.DisplayName == null || request.DisplayName.Length < 3 || request.DisplayName.Length > 25)
                    throw new Fail("Display name must be between 3 and 25 characters");
                // A name that another player already uses is accepted here, while PlayFab refuses
                // a display name already taken in the title.
                me.DisplayName = request.DisplayName;
                return new UpdateUserTitleDisplayNameResult { DisplayName = me.DisplayName };
            });
        }

        public static void UpdateAvatarUrl(UpdateAvatarUrlRequest request, Action<EmptyResponse> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call("UpdateAvatarUrl", resultCallback, errorCallback, (players, me) =>
            {
                me.AvatarUrl = request.ImageUrl;
                return new EmptyResponse();
            });
        }

        /// <summary>Keeps the last value sent, as a statistic with PlayFab's default "Last" aggregation.</summary>
        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call("UpdatePlayerStatistics", resultCallback, errorCallback, (players, me) =>
            {
                foreach (StatisticUpdate s in request.Statistics) me.Statistics[s.StatisticName] = s.Value;
                return new UpdatePlayerStatisticsResult();
            });
        }

        /// <summary>Players with a value, highest first (earlier accounts first on ties); a player asked for who has none comes last with 0.</summary>
        static List<PlayerLeaderboardEntry> Board(IEnumerable<Player> players, string statistic, PlayerProfileViewConstraints constraints, Player include)
        {
            List<Player> ranked = players.Where(p => p.Statistics.ContainsKey(statistic)).OrderByDescending(p => p.Statistics[statistic]).ToList();
            if (include != null && !ranked.Contains(include)) ranked.Add(include);
            bool avatar = constraints != null && constraints.ShowAvatarUrl;
            return ranked.Select((p, i) =>
            {
                int value;
                p.Statistics.TryGetValue(statistic, out value);
                return new PlayerLeaderboardEntry
                {
                    Position = i, PlayFabId = p.PlayFabId, DisplayName = p.DisplayName, StatValue = value,
                    Profile = new PlayerProfileModel { PlayerId = p.PlayFabId, DisplayName = p.DisplayName, AvatarUrl = avatar ? p.AvatarUrl : null }
                };
            }).ToList();
        }

        /// <summary>A window of count entries with the player as near its middle as the board allows.</summary>
        static List<PlayerLeaderboardEntry> Around(List<PlayerLeaderboardEntry> board, string playFabId, int? maxResultsCount)
        {
            int count = maxResultsCount ?? 10;
            int index = board.FindIndex(e => e.PlayFabId == playFabId);
            int start = Math.Max(0, Math.Min(index - count / 2, board.Count - count));
            return board.Skip(start).Take(count).ToList();
        }

        static List<Player> FriendsOf(List<Player> players, Player me, bool? includeFacebookFriends)
        {
            // IncludeSteamFriends is ignored and only Facebook friends are counted. PlayFab also
            // returns friends added with AddFriend and, when asked, Steam friends.
            return includeFacebookFriends == false ? new List<Player>() : players.FindAll(p => p != me && p.FacebookId != null && me.FacebookFriends.Contains(p.FacebookId));
        }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            // MaxResultsCount is not capped here, while PlayFab allows at most 100 entries per
            // leaderboard call.
            Call("GetLeaderboard", resultCallback, errorCallback, (players, me) => new GetLeaderboardResult
            {
                Leaderboard = Board(players, request.StatisticName, request.ProfileConstraints, null).Skip(request.StartPosition).Take(request.MaxResultsCount ?? 10).ToList()
            });
        }

        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call("GetLeaderboardAroundPlayer", resultCallback, errorCallback, (players, me) =>
            {
                Player p = request.PlayFabId == null ? me : players.Find(x => x.PlayFabId == request.PlayFabId);
                if (p == null) throw new Fail("Account not found");
                return new GetLeaderboardAroundPlayerResult { Leaderboard = Around(Board(players, request.StatisticName, request.ProfileConstraints, p), p.PlayFabId, request.MaxResultsCount) };
            });
        }

        public static void GetFriendLeaderboardAroundPlayer(GetFriendLeaderboardAroundPlayerRequest request, Action<GetFriendLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call("GetFriendLeaderboardAroundPlayer", resultCallback, errorCallback, (players, me) =>
            {
                Player p = request.PlayFabId == null ? me : players.Find(x => x.PlayFabId == request.PlayFabId);
                if (p == null) throw new Fail("Account not found");
                List<Player> circle = FriendsOf(players, p, request.IncludeFacebookFriends);
                circle.Insert(0, p);
                List<PlayerLeaderboardEntry> board = Board(players.Where(circle.Contains), request.StatisticName, request.ProfileConstraints, p);
                return new GetFriendLeaderboardAroundPlayerResult { Leaderboard = Around(board, p.PlayFabId, request.MaxResultsCount) };
            });
        }

        public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call("GetFriendsList", resultCallback, errorCallback, (players, me) => new GetFriendsListResult
            {
                Friends = FriendsOf(players, me, request.IncludeFacebookFriends).ConvertAll(p => new FriendInfo
                {
                    FriendPlayFabId = p.PlayFabId, TitleDisplayName = p.DisplayName,
                    FacebookInfo = new UserFacebookInfo { FacebookId = p.FacebookId, FullName = p.FullName }
                })
            });
        }
    }
}
