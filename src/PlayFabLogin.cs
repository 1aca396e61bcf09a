/*
 * Signs the player in to PlayFab with a Facebook access token. On success it links the Facebook
 * account, fetches the account info, and copies the Facebook full name and profile picture into
 * the PlayFab display name and avatar. Each step runs in the callback of the one before, so a
 * failed call stops every later step. One instance is kept across scene loads and reached through
 * Instance; Start sets the title id that Login then reads.
 */
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

public class PlayFabLogin : MonoBehaviour
{
    public static PlayFabLogin Instance;

    /// <summary>
    /// Asks the PlayFab client on every read instead of caching a flag, so it always matches the
    /// SDK's own login state.
    /// </summary>
    public bool isLoggedIn
    {
        get { return PlayFabClientAPI.IsClientLoggedIn(); }
    }

    public string PlayFabID { get; private set; }

    void Awake()
    {
        // The first instance becomes the shared one and survives scene changes; any later copy
        // destroys its whole GameObject.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    public void Start()
    {
        PlayFabSettings.TitleId = "YOUR_PLAYFAB_TITLE_ID";
    }

    public void Login(string FBAccessToken)
    {
        // CreateAccount makes a new PlayFab account when this token has none, so a first login
        // succeeds instead of failing.
        var requestFB = new LoginWithFacebookRequest
        {
            AccessToken = FBAccessToken,
            CreateAccount = true,
            TitleId = PlayFabSettings.TitleId
        };

        PlayFabClientAPI.LoginWithFacebook(requestFB, OnLoginSuccess, OnLoginFailure);
    }

    private void OnLoginSuccess(LoginResult result)
    {
        PlayFabID = result.PlayFabId;

        Debug.LogFormat("PlayFab. Login with Facebook is complete successful! PlayFabID: {0}", PlayFabID);

        var request = new LinkFacebookAccountRequest();
        // The link uses the token stored by FacebookController, not the one passed to Login;
        // ForceLink moves the link away from any other PlayFab account that holds it.
        request.AccessToken = FacebookController.FacebookToken;
        request.ForceLink = true;

        PlayFabClientAPI.LinkFacebookAccount(request,
            onSuccess =>
            {
                var infoRequest = new GetAccountInfoRequest();
                infoRequest.PlayFabId = PlayFabID;

                PlayFabClientAPI.GetAccountInfo(infoRequest, reqResult =>
                    {
                        SetAdditionalAccountInformation(reqResult);
                    },
                    reqError =>
                    {
                        Debug.Log("PlayFab. Can`t get account information!");
                    }
                );

                // This logs as soon as the info request is sent, before its result arrives.
                Debug.Log("FB account is linked to PlayFab");
            },
            onError => { Debug.Log("FB account is linked"); });
    }

    private void OnLoginFailure(PlayFabError error)
    {
        Debug.LogWarning("PlayFab. LoginFailure: " + error.ErrorMessage);
        Debug.LogWarning(error.GenerateErrorReport());
    }

    void SetAdditionalAccountInformation(GetAccountInfoResult result)
    {
        Debug.Log("Updating some additional Facebook-specific information!");

        var request = new UpdateUserTitleDisplayNameRequest();

        string fullName = result.AccountInfo.FacebookInfo.FullName;
        // Names longer than 25 characters are cut to their first 24: a 30-character name keeps 24
        // characters, while a 25-character name stays whole.
        if (fullName.Length > 25)
        {
            fullName = fullName.Remove(24);
        }

        Debug.LogFormat("Facebook FullName: {0}", fullName);
        Debug.LogFormat("Facebook FacebookId: {0}", result.AccountInfo.FacebookInfo.FacebookId);

        request.DisplayName = fullName;

        PlayFabClientAPI.UpdateUserTitleDisplayName(request,
            onSuccess => { Debug.Log("PlayFab. Success Updat UserName"); },
            onError => { Debug.LogWarning("PlayFab. Error Update UserName. {0}: " + onError.ErrorMessage); });

        var urlRequest = new UpdateAvatarUrlRequest();
        // The avatar points at the Graph API picture for the Facebook id, requested at 150 by 150.
        string avatarUrl =
            $"https://graph.facebook.com/{result.AccountInfo.FacebookInfo.FacebookId}/picture?type=large&width=150&height=150";

        urlRequest.ImageUrl = avatarUrl;
        
        Debug.LogFormat("Facebook AvatarUrl: {0}", avatarUrl);
        PlayFabClientAPI.UpdateAvatarUrl(urlRequest, onSuccess =>
        {
            Debug.Log("PlayFab. Success Update Avatar");
            
        }, onError =>
        {
            Debug.Log("PlayFab. Error Update Avatar");
        });
    }
}
