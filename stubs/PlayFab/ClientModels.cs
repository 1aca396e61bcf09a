// Stands in for PlayFab.ClientModels (PlayFab Unity SDK 2.15x): the request and result models the game uses.
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    /// <summary>
    /// These models carry only the members listed here. The SDK's versions hold more, such as
    /// further Show flags in PlayerProfileViewConstraints.
    /// </summary>
    public class PlayerProfileViewConstraints { public bool ShowAvatarUrl, ShowDisplayName, ShowStatistics; }
    public class PlayerProfileModel { public string PlayerId, DisplayName, AvatarUrl; }
    public class PlayerLeaderboardEntry { public int Position, StatValue; public string PlayFabId, DisplayName; public PlayerProfileModel Profile; }
    public class UserFacebookInfo { public string FacebookId, FullName; }
    public class UserAccountInfo { public string PlayFabId; public UserFacebookInfo FacebookInfo; }
    public class FriendInfo { public string FriendPlayFabId, TitleDisplayName; public UserFacebookInfo FacebookInfo; }
    public class StatisticUpdate { public string StatisticName; public int Value; }
    public class EmptyResponse { }

    public class GetLeaderboardRequest { public int? MaxResultsCount; public PlayerProfileViewConstraints ProfileConstraints; public int StartPosition; public string StatisticName; }
    public class GetLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; }
    public class GetLeaderboardAroundPlayerRequest { public int? MaxResultsCount; public PlayerProfileViewConstraints ProfileConstraints; public string PlayFabId, StatisticName; }
    public class GetLeaderboardAroundPlayerResult { public List<PlayerLeaderboardEntry> Leaderboard; }
    public class GetFriendLeaderboardAroundPlayerRequest
    {
        public int? MaxResultsCount;
        public PlayerProfileViewConstraints ProfileConstraints;
        public bool? IncludeFacebookFriends, IncludeSteamFriends;
        public string PlayFabId, StatisticName;
    }
    public class GetFriendLeaderboardAroundPlayerResult { public List<PlayerLeaderboardEntry> Leaderboard; }
    public class GetFriendsListRequest { public bool? IncludeFacebookFriends, IncludeSteamFriends; }
    public class GetFriendsListResult { public List<FriendInfo> Friends; }
    public class UpdatePlayerStatisticsRequest { public List<StatisticUpdate> Statistics; }
    public class UpdatePlayerStatisticsResult { }
    public class LoginWithFacebookRequest { public string AccessToken, TitleId; public bool? CreateAccount; }
    /// <summary>
    /// The SDK's LoginResult also returns a SessionTicket.
    /// </summary>
    public class LoginResult { public string PlayFabId; public bool NewlyCreated; }
    public class LinkFacebookAccountRequest { public string AccessToken; public bool? ForceLink; }
    public class LinkFacebookAccountResult { }
    public class GetAccountInfoRequest { public string PlayFabId; }
    public class GetAccountInfoResult { public UserAccountInfo AccountInfo; }
    public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
    public class UpdateUserTitleDisplayNameResult { public string DisplayName; }
    public class UpdateAvatarUrlRequest { public string ImageUrl; }
}
