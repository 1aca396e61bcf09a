/*
 * Drives the leaderboard popup against PlayFab for the current world's statistic. Each of the
 * three views first clears the rows, shows the loading indicator and locks the buttons. The global
 * and around-player views fetch the player's own entry for the YourRank row, then fetch a list and
 * show one page of it. The friends view fetches the friends list, then the player's entry among
 * friends, then the friends leaderboard. The fetched list is kept in resultPlayerList, and paging
 * only moves currentStartPosition over it without a new request.
 */
using System.Collections.Generic;
using UnityEngine;
using PlayFab.ClientModels;
using PlayFab;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using VoxelBusters.NativePlugins;

public class LeaderboardsController : MonoBehaviour {

    /// <summary>
    /// Set only by the first instance to wake; later instances leave it unchanged.
    /// </summary>
    public static LeaderboardsController Instance { get; private set; }
    public LeaderboardPopup LeaderboardPopup;
    public bool IsPopupShowed { get; private set; }
    /// <summary>
    /// Entries of the last list fetch, indexed from that fetch's start position; the paging methods
    /// read their pages from it.
    /// </summary>
    private List<PlayerLeaderboardEntry> resultPlayerList = new List<PlayerLeaderboardEntry>();
    public Leaderboard _curLeaderboard;

    /// <summary>
    /// Index into resultPlayerList of the first row on the shown page.
    /// </summary>
    private int currentStartPosition
    {
        get;
        set;
    }
    [SerializeField]
    private int maxResultPerPage = 0;
    [SerializeField]
    private int maxResultCount = 0;
    /// <summary>
    /// Entries on each side of the player in a player-centred fetch, which asks for 2 * delta + 1
    /// entries. Its start is rounded down to a page start, so up to a page less lies below him.
    /// </summary>
    [SerializeField]
    private int deltaResultCount = 0;
    [SerializeField]
    private Color disableColor;
    [SerializeField]
    private Color enableColor;

    private int firstRank;

    private bool _isAvailable
    {
        get { return NPBinding.GameServices.IsAvailable(); }
    }

    private bool checkNextPage
    {
        get;
        set;
    }

    private Score YourScore;
    private LeaderboardType LeaderboardType;

    /// <summary>
    /// A popup that starts active is closed through CloseLeaderboardPopup, which also clears the
    /// rows and, in GamePlay, resumes the field.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        if (LeaderboardPopup.gameObject.activeInHierarchy)
        {
            CloseLeaderboardPopup();
        }

        IsPopupShowed = false;
    }

    void Start () {
		
	}

    public void Init()
    {
        if (!PlayFabLogin.Instance.isLoggedIn)
            return;
    }

    /// <summary>
    /// Reset to the top of the board before the request, because the non-centred callback keeps
    /// currentStartPosition and passes it to GetLeaderboard as the page start.
    /// </summary>
    public void GetGlobalScore()
    {
        LightButtonText(LeaderboardType.Global);
        WaitRateLoading(true);
        currentStartPosition = 0;
        GetLeaderboardPlayerPosition(true);
    }

    /// <summary>
    /// currentStartPosition is not reset here; the player-centred callback replaces it with the
    /// start of the player's page.
    /// </summary>
    public void GetAroundPlayerScore()
    {
        LightButtonText(LeaderboardType.ArroundYou);
        WaitRateLoading();
        GetLeaderboardPlayerPosition(true, true);    
    }

    /// <summary>
    /// Chain of requests: the friends list, then the player's place among friends, then the friends
    /// leaderboard.
    /// </summary>
    public void GetFriendsScore()
    {
        LightButtonText(LeaderboardType.Friends);
        WaitRateLoading();
        GetFriendsList(); 
    }

    /// <summary>
    /// Gives the selected type's button label enableColor and the other two labels disableColor.
    /// </summary>
    private void LightButtonText(LeaderboardType lt)
    {
        switch(lt)
        {

            case LeaderboardType.ArroundYou:
                {
                    LeaderboardPopup.YourRateButton.GetComponentInChildren<Text>().color = enableColor;
                    LeaderboardPopup.FriendsRateButton.GetComponentInChildren<Text>().color = disableColor;
                    LeaderboardPopup.GlobalRateBuuton.GetComponentInChildren<Text>().color = disableColor;
                    break;
                }
            case LeaderboardType.Friends:
                {
                    LeaderboardPopup.YourRateButton.GetComponentInChildren<Text>().color = disableColor;
                    LeaderboardPopup.FriendsRateButton.GetComponentInChildren<Text>().color = enableColor;
                    LeaderboardPopup.GlobalRateBuuton.GetComponentInChildren<Text>().color = disableColor;
                    break;
                }
            case LeaderboardType.Global:
                {
                    LeaderboardPopup.YourRateButton.GetComponentInChildren<Text>().color = disableColor;
                    LeaderboardPopup.FriendsRateButton.GetComponentInChildren<Text>().color = disableColor;
                    LeaderboardPopup.GlobalRateBuuton.GetComponentInChildren<Text>().color = enableColor;
                    break;
                }
        }
    }

    /// <summary>
    /// Clears the rows and locks the type and paging buttons. ShowPageValue re-enables the type
    /// buttons, and SetRankCounter re-enables the paging ones. With eraseYourScore false, as on
    /// page turns, the YourRank row and the page counter are kept.
    /// </summary>
    private void WaitRateLoading(bool eraseYourScore  = true)
    {
        SFX.OpenMenu();
        ClearLeaderboardUsersValue(eraseYourScore);
        if (eraseYourScore)
        {
            LeaderboardPopup.SetRankCounter(true);
        }
        LeaderboardPopup.DisableNextButtons();
        LeaderboardPopup.DisablePreviousButtons();
        LeaderboardPopup.StartLoading();
        LeaderboardPopup.DisableRateButtons();
    }

    /// <summary>
    /// Paging only moves within resultPlayerList; no request is made.
    /// </summary>
    public void GetNextPage()
    {
        Debug.Log("Get Next page");
        currentStartPosition += maxResultPerPage;
        ShowPageValue(resultPlayerList, currentStartPosition, GetResultCountOnCurrentPage());

    }

    public void GetEndPage()
    {
        Debug.Log("Get End page");
        // Start of the last page from the last computed page count: with pageCount 3 and 10 per
        // page, 3 * 10 - 10 = 20.
        currentStartPosition = (this.LeaderboardPopup.pageCount * maxResultPerPage) - maxResultPerPage;
        ShowPageValue(resultPlayerList, currentStartPosition, GetResultCountOnCurrentPage());
    }

    public void GetPreviousPage()
    {
        Debug.Log("Get Previos page");
        currentStartPosition -= maxResultPerPage;
        ShowPageValue(resultPlayerList, currentStartPosition, GetResultCountOnCurrentPage());
    }

    public void GetStartPage()
    {
        Debug.Log("Get First page");
        currentStartPosition = 0;
        ShowPageValue(resultPlayerList, currentStartPosition, GetResultCountOnCurrentPage());
    }

    /// <summary>
    /// Besides returning the row count, it clears the rows and recomputes the counter and buttons
    /// for currentStartPosition. The paging methods pass it as the last argument to ShowPageValue,
    /// so all of this runs before the rows are filled.
    /// </summary>
    private int GetResultCountOnCurrentPage()
    {
        WaitRateLoading(false);
        LeaderboardPopup.SetRankCounter(false, maxResultPerPage, currentStartPosition, resultPlayerList.Count);
        // Rows on the page. With 25 entries and 10 per page, page 3 gives 25 - 30 = -5, so -5 + 10
        // = 5 rows. With 20 entries, page 2 gives 0, so 10 rows, and earlier pages give a positive
        // remainder and a full page.
        var resultCount = resultPlayerList.Count - (this.LeaderboardPopup.currentPage * maxResultPerPage);
        var count = resultCount <= 0 ? resultCount + maxResultPerPage : maxResultPerPage;
        return count;
    }

    /// <summary>
    /// Fetches one list for the global or player-centred view. startPosition is the start of the
    /// page to show, in board positions, and playerPosition is the player's 0-based position.
    /// </summary>
    private void GetLeaderboard(int startPosition = 0, int playerPosition = 0 , bool playerCentred = false)
    {
        var request = new GetLeaderboardRequest();
        request.MaxResultsCount = !playerCentred ? maxResultCount : deltaResultCount * 2 + 1;
        request.ProfileConstraints = new PlayerProfileViewConstraints();
        request.ProfileConstraints.ShowAvatarUrl = true;
        request.ProfileConstraints.ShowDisplayName = true;
        request.ProfileConstraints.ShowStatistics = true;
        // Example with 10 per page and delta 15, player at 47: the start is 47 - 15 = 32, rounded
        // to 30, and 31 entries are asked for. With startPosition 40 the shown page starts at list
        // index 40 - 30 = 10.
        request.StartPosition = (playerCentred) && (playerPosition - deltaResultCount > 0) ? playerPosition - deltaResultCount : 0;
        // Rounded down to a page start, so the player's page is also a page of the fetched list.
        request.StartPosition -= request.StartPosition % maxResultPerPage;
        request.StatisticName = GameManager.Instance.GetCurrentWorldName();

        PlayFabClientAPI.GetLeaderboard(request, result =>
        {
            // Set inside the callback from the argument, so the request's start position overrides
            // any paging done while it was pending. The list begins at the fetch's start position,
            // so the page start is counted from there.
            currentStartPosition = startPosition - request.StartPosition;
            resultPlayerList.Clear();
            resultPlayerList = result.Leaderboard;
            Debug.LogFormat("Complete. Leaderboard result count: {0}", resultPlayerList.Count);
            Debug.LogFormat("Current start position on GetLeaderboard: {0}", currentStartPosition);
            // Same row count as GetResultCountOnCurrentPage, but without clearing again, since the
            // rows were cleared when the view was chosen.
            LeaderboardPopup.SetRankCounter(false, maxResultPerPage, currentStartPosition, resultPlayerList.Count);
            var resultCount = resultPlayerList.Count - (this.LeaderboardPopup.currentPage * maxResultPerPage);
            var count = resultCount <= 0 ? resultCount + maxResultPerPage : maxResultPerPage;
            ShowPageValue(resultPlayerList, currentStartPosition, count);
        }, error => {
            Debug.Log(error.GenerateErrorReport());
            // With no list, ShowPageValue fills nothing; it only unlocks the type buttons and
            // hides the indicator.
            ShowPageValue(null, currentStartPosition, 0);
        });
    }

    /// <summary>
    /// With forYou true it asks for one entry, the player's own, shows it in YourRank and then
    /// fetches the list. With playerCentred, the page start becomes the start of the player's page:
    /// position 47 with 10 per page gives 40.
    /// </summary>
    private void GetLeaderboardPlayerPosition(bool forYou = false, bool playerCentred = false)
    {
        var request = new GetLeaderboardAroundPlayerRequest();
        request.MaxResultsCount = !forYou ? maxResultCount : 1;
        request.ProfileConstraints = new PlayerProfileViewConstraints();
        request.ProfileConstraints.ShowAvatarUrl = true;
        request.ProfileConstraints.ShowDisplayName = true;
        request.ProfileConstraints.ShowStatistics = true;
        request.StatisticName = GameManager.Instance.GetCurrentWorldName();

        PlayFabClientAPI.GetLeaderboardAroundPlayer(request, result => {
            if (forYou)
            {
                Debug.LogFormat("Complete. Player position : {0}", result.Leaderboard[0].Position + 1);
                currentStartPosition = !playerCentred ? currentStartPosition : result.Leaderboard[0].Position - (result.Leaderboard[0].Position % maxResultPerPage);
                if (currentStartPosition < 0)
                    currentStartPosition = 0;
                Debug.LogFormat("Current start position: {0}", currentStartPosition);
                // yourPositionView true sets only YourRank and leaves the loading state on for the
                // list fetch that follows.
                ShowPageValue(result.Leaderboard, currentStartPosition, 1 , forYou);
                GetLeaderboard(currentStartPosition, result.Leaderboard[0].Position, playerCentred);
            }
            else
            {
                ShowPageValue(result.Leaderboard, currentStartPosition, maxResultPerPage, forYou);
            }
        }, error => {
            Debug.Log(error.GenerateErrorReport());
            ShowPageValue(null, currentStartPosition, 0);
        });
    }

    /// <summary>
    /// Runs twice. With forYou true it gets the player's single entry among friends, shows it in
    /// YourRank and calls itself with the start of his page. The second call fetches up to
    /// maxResultCount friends around the player and shows the page at curPosition in that list.
    /// </summary>
    private void GetFriendLeaderboard(int curPosition ,bool forYou = false)
    {
        var request = new GetFriendLeaderboardAroundPlayerRequest();
        request.MaxResultsCount = !forYou ? maxResultCount : 1;
        request.ProfileConstraints = new PlayerProfileViewConstraints();
        request.ProfileConstraints.ShowAvatarUrl = true;
        request.ProfileConstraints.ShowDisplayName = true;
        request.ProfileConstraints.ShowStatistics = true;
        request.IncludeFacebookFriends = true;
        request.IncludeSteamFriends = false;
        request.PlayFabId = PlayFabLogin.Instance.PlayFabID;
        request.StatisticName = GameManager.Instance.GetCurrentWorldName();

        PlayFabClientAPI.GetFriendLeaderboardAroundPlayer(request, result =>
        {
            Debug.LogFormat("Get friends list complete. Fiends count: {0}", result.Leaderboard.Count);
            if (forYou)
            {
                currentStartPosition = result.Leaderboard[0].Position - (result.Leaderboard[0].Position % maxResultPerPage);
                if (currentStartPosition < 0)
                    currentStartPosition = 0;
                Debug.LogFormat("Current position: {0}", currentStartPosition);
                ShowPageValue(result.Leaderboard, 0, 1, forYou);
                GetFriendLeaderboard(currentStartPosition);
            }
            else
            {
                resultPlayerList.Clear();
                resultPlayerList = result.Leaderboard;
                LeaderboardPopup.SetRankCounter(false, maxResultPerPage, curPosition, result.Leaderboard.Count);
                // Entries left from the page start, capped at a page. With 19 friends and 10 per
                // page, page 2 gives 19 - 20 + 10 = 9 rows, and page 1 gives 19, capped to 10.
                var resultCount = resultPlayerList.Count - (this.LeaderboardPopup.currentPage * maxResultPerPage) + maxResultPerPage;
                var count = resultCount >= maxResultPerPage ? maxResultPerPage : resultCount;
                ShowPageValue(resultPlayerList, curPosition, count, forYou);
            }
        }, error => {
            Debug.Log(error.GenerateErrorReport());
            ShowPageValue(null, curPosition, 0);
        });
    }

    /// <summary>
    /// The returned friends are only logged before the friends leaderboard chain starts; a failure
    /// unlocks the buttons with empty rows.
    /// </summary>
    private void GetFriendsList()
    {
        var request = new GetFriendsListRequest();
        request.IncludeFacebookFriends = true;
        request.IncludeSteamFriends = false;

        PlayFabClientAPI.GetFriendsList(request, result =>
        {
            Debug.LogFormat("Friends list count: {0}", result.Friends.Count);
            foreach (var item in result.Friends)
            {
                Debug.LogFormat("Complete. FBName: {0}, PlayFabID: {1}", item.FacebookInfo.FullName, item.FriendPlayFabId);
            }
            GetFriendLeaderboard(0, true);
        }, error => {
            Debug.LogWarning(error.GenerateErrorReport());
            ShowPageValue(null, 0, 0);
        });
    }

    /// <summary>
    /// Fills ScoreList row i - currentStartPosition from entry i, for countOnPage entries: start 10
    /// with count 5 fills rows 0 to 4 from entries 10 to 14. The parameter hides the property of
    /// the same name, which is not changed here. Rows are filled only while the popup is active,
    /// but the buttons are unlocked either way. In the YourRank view only entry 0 is used, and the
    /// loading state stays on.
    /// </summary>
    private void ShowPageValue(List<PlayerLeaderboardEntry> playerLeaderboardDataList, int currentStartPosition, int countOnPage, bool yourPositionView = false)
    {
        if (!yourPositionView)
        {
            if (playerLeaderboardDataList != null && playerLeaderboardDataList.Count > 0)
            {
                for (int i = currentStartPosition; i < (currentStartPosition + countOnPage); i++)
                {
                    LBUser userInfo = LeaderboardPopup.ScoreList[i - currentStartPosition];
                    if (LeaderboardPopup.gameObject.activeInHierarchy)
                        SetLeaderboardUserValue(userInfo, playerLeaderboardDataList[i]);
                }

            }

            LeaderboardPopup.EnableRateButtons();
            LeaderboardPopup.StopLoading();
        }
        else
        {
            if (LeaderboardPopup.gameObject.activeInHierarchy)
                SetLeaderboardUserValue(LeaderboardPopup.YourRank, playerLeaderboardDataList[0]);
        }
    }

    private void SetLeaderboardUserValue(LBUser lbUser, PlayerLeaderboardEntry playerLeaderboardData)
    {
        // Board positions are 0-based and shown 1-based; the avatar request stops any download
        // still running for this row.
        lbUser.rankField.text = (playerLeaderboardData.Position + 1).ToString();
        lbUser.nameField.text = playerLeaderboardData.DisplayName;
        lbUser.scoreField.text = playerLeaderboardData.StatValue.ToString();

        Debug.LogFormat("Rank: {0}", playerLeaderboardData.Position + 1);
        Debug.LogFormat("Name: {0}", playerLeaderboardData.DisplayName);
        Debug.LogFormat("ID: {0}", playerLeaderboardData.PlayFabId);
        Debug.LogFormat("Avatar url: {0}", playerLeaderboardData.Profile.AvatarUrl);
        lbUser.GetAwatar(playerLeaderboardData.Profile.AvatarUrl);
    }

    /// <summary>
    /// ScoreList rows are cleared every time; YourRank only when eraseYour is true.
    /// </summary>
    private void ClearLeaderboardUsersValue(bool eraseYour = true)
    {
        foreach (LBUser userInfo in LeaderboardPopup.ScoreList)
        {
            ClearLeaderboardUserValue(userInfo);
        }

        if (eraseYour)
            ClearLeaderboardUserValue(LeaderboardPopup.YourRank);
    }

    private void ClearLeaderboardUserValue(LBUser lbUser)
    {
        lbUser.rankField.text = string.Empty;
        lbUser.nameField.text = string.Empty;
        lbUser.scoreField.text = string.Empty;
        lbUser.AvatarImage.texture = lbUser.ClearTexture;
    }

    public void OpenLeaderboardsPopup()
    {
        SFX.ClickMenu();
        // Hands GameManager.CheckOpenPopup the login state and two callbacks: one opens the popup,
        // the other shows the system popup with the Facebook login sprite and error text.
        GameManager.Instance.CheckOpenPopup(SocialType.Facebook, PlayFabLogin.Instance.isLoggedIn, false, () => OpenPopup(),
        () =>
        {
            GameManager.Instance.SystemPopup.SetSystemPopupValue(GameManager.Instance.SystemPopup.LoginFacebookSprite, GameManager.Instance.SystemPopup.errorString);
            GameManager.Instance.SystemPopup.ShowSystemPopup();
        });
    }

    private void OpenPopup()
    {
        currentStartPosition = 0;
        IsPopupShowed = true;
        GameManager.Instance.UpdateADS();
        LeaderboardPopup.PlanetNameText.text = GameManager.Instance.GetPanelHeaderText();
        // In GamePlay the best score is submitted first, so the player's entry includes it. The
        // field is paused and the popup opens only on success, and the fetch waits
        // GameManager.wait_1. If the player is offline, logged out or the update fails, OnSuccess
        // never runs, the popup stays closed and play goes on.
        if (SceneManager.GetActiveScene().name == "GamePlay")
        {
            RegisterScoreOnLeaderboard(FieldData.Instance.gameJSON.LeaderboardName(),
                World.GetMaxScore(FieldData.Instance.gameJSON.world, FieldData.Instance.gameJSON.map), () =>
                {
                    Field.Instance.activeGame = false;
                    LeaderboardPopup.gameObject.SetActive(true);
                    GameManager.Instance.InvokeWithDelay(GameManager.wait_1, () => GetAroundPlayerScore());
                });
        }
        else
        {
            LeaderboardPopup.gameObject.SetActive(true);
            GetAroundPlayerScore();
       }
    }

    /// <summary>
    /// Resumes the field that OpenPopup paused in GamePlay, and clears all rows including YourRank.
    /// </summary>
    public void CloseLeaderboardPopup()
    {
        LeaderboardPopup.gameObject.SetActive(false);
        if (SceneManager.GetActiveScene().name == "GamePlay")
        {
            Field.Instance.activeGame = true;
        }
        currentStartPosition = 0;
        IsPopupShowed = false;
        ClearLeaderboardUsersValue();
        GameManager.Instance.UpdateADS();
    }


    /// <summary>
    /// Posts score as the value of the statistic boardName. It returns without a request when
    /// offline or logged out, and failures are only logged, so OnSuccess runs only after a
    /// successful update.
    /// </summary>
    public void RegisterScoreOnLeaderboard(string boardName, int score, System.Action OnSuccess = null)
    {
        if (!GameManager.Instance.InternetConnected || !PlayFabLogin.Instance.isLoggedIn)
            return;
        PlayFab.ClientModels.UpdatePlayerStatisticsRequest req = new PlayFab.ClientModels.UpdatePlayerStatisticsRequest
        {
            Statistics = new List<PlayFab.ClientModels.StatisticUpdate> {
                    new PlayFab.ClientModels.StatisticUpdate {StatisticName = boardName, Value = score} }
        };
        PlayFabClientAPI.UpdatePlayerStatistics(req, result =>
        {
            Debug.Log("Complete register score");
            if (OnSuccess != null)
            {
                OnSuccess();
            }
        }, error =>
        {
            Debug.Log(error.GenerateErrorReport());
        });
    }

}
