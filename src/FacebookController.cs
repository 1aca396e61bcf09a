/*
 * Wraps the Facebook SDK in a singleton that persists across scenes: it initializes the SDK, logs
 * the user in, keeps the access token, loads the user's name, id and friend list, and downloads
 * friends' pictures. Awake keeps the first instance and, once GameManager exists, runs Init after
 * a delay; InitCallback then refreshes the token and fetches the profile, or opens a login. Login,
 * AuthCallback and RefreshTokenCallback share the stored success and failure callbacks and the
 * static FacebookToken, which is also kept in PlayerPrefs and passed to PlayFabLogin.
 * ProfileResult fills Friends or starts a retry loop, and FacebookFriend caches each friend's
 * picture as a PNG on disk.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;
using Facebook.Unity;
using Facebook.MiniJSON;
using System.Runtime.Serialization;
using FullSerializer;
using System.IO;

public class FacebookController : MonoBehaviour
{
    /// <summary>
    /// Caps the number of friends requested. It is read only when profileQuery is built, so
    /// changing it later has no effect on an existing instance.
    /// </summary>
    static int maxFriends = 10;

    static List<float?> pendingIncrements = new List<float?>();

    private static FacebookController instance;

    /// <summary>
    /// Both callbacks are set by Login and cleared right after they run, so each fires at most once
    /// per Login call. Only AuthCallback ever runs the failure callback.
    /// </summary>
    private Action loginSuccessCallback;
    private Action loginFailedCallback;


    /// <summary>
    /// Seconds left before the next profile retry. A value of zero or less means no retry loop is
    /// running, and ProfileResult checks this before starting one.
    /// </summary>
    private float retryCounter;
    /// <summary>
    /// Set when a profile query succeeds, which ends the retry loop. Nothing in this class resets
    /// it, Logout included.
    /// </summary>
    private bool fetchedProfile = false;

    /// <summary>
    /// Graph query for the user's id and names plus up to maxFriends friends with 128x128 pictures;
    /// ProfileResult parses exactly these fields.
    /// </summary>
    private string profileQuery = "/me?fields=id,first_name,last_name,friends.limit(" + maxFriends + ").fields(id,first_name,picture.width(128).height(128))";

    public static FacebookController Instance { get { return instance; } }
    public static bool IsLogged { get { return FB.IsLoggedIn; } }
    public static bool IsInitialized { get { return FB.IsInitialized; } }

    /// <summary>
    /// Pending app requests, authorized by the stored token; used by GetGifts.
    /// </summary>
    string requestQuery { get { return "/me/apprequests?accessToken=" + FacebookToken; } }

    static bool waitingForInit = false;
    public List<FacebookFriend> Friends { get; private set; }

    /// <summary>
    /// UserName and UserFbId are set only by ProfileResult. The coupon code uses UserFbId, with the
    /// prefix FB_, as the customer identity and UserName as the customer name.
    /// </summary>
    public static string UserName { get; private set; }
    public static string UserFbId { get; private set; }
    public static string FacebookToken { get; private set; }

    private void Awake()
    {
        // A later duplicate destroys its own GameObject. Init is scheduled only when the SDK is
        // not initialized yet.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);

            if (!FB.IsInitialized)
                StartCoroutine(WaitForGameManagerInit());
        }
        else if (instance != this)
            Destroy(gameObject);
    }

    /// <summary>
    /// Polls every frame until GameManager exists, because the delayed Init call goes through
    /// GameManager.Instance.InvokeWithDelay.
    /// </summary>
    private IEnumerator WaitForGameManagerInit()
    {
        while (GameManager.Instance == null)
            yield return null;

        GameManager.Instance.InvokeWithDelay(GameManager.wait_1_5, () =>
        {
            Init();
        });
    }

    private void Init()
    {
        // Friends is created before any SDK callback can add to it. If the SDK is already up,
        // InitCallback is called directly instead of through FB.Init.
        if (Friends == null)
            Friends = new List<FacebookFriend>();

        if (!FB.IsInitialized)
            FB.Init(InitCallback, OnHideUnity);
        else
            InitCallback();
    }

    /// <summary>
    /// When already logged in, only the token is refreshed, and RefreshTokenCallback runs the
    /// success callback. Otherwise the read-permission login opens and AuthCallback decides which
    /// callback runs.
    /// </summary>
    public void Login(Action onLoginSuccess = null, Action onLoginFailed = null)
    {
        loginSuccessCallback = onLoginSuccess;
        loginFailedCallback = onLoginFailed;

        if (FB.IsLoggedIn)
        {
            FB.Mobile.RefreshCurrentAccessToken(RefreshTokenCallback);
            Debug.LogFormat("FB client token is null or empty: {0}", string.IsNullOrEmpty(FB.ClientToken));
        }
        else
            FB.LogInWithReadPermissions(new string[] { "public_profile", "email", "user_friends" }, AuthCallback);
    }

    /// <summary>
    /// OnSuccess is deferred until FB.IsLoggedIn reads false, which is checked once per frame.
    /// Friends is emptied right away.
    /// </summary>
    public void Logout(Action OnSuccess = null)
    {
        FB.LogOut();
        Friends.Clear();
        StartCoroutine(WaitForLogout(OnSuccess));
    }

    private IEnumerator WaitForLogout(Action postAction = null)
    {
        while (FB.IsLoggedIn)
            yield return null;

        if (postAction != null)
            postAction();

        Debug.Log("Logout from Facebook");
    }

    /// <summary>
    /// While logged in and still without a profile, counts 60 seconds of frame time and then
    /// requests the profile again, resetting the counter each time. Example: at 60 fps it subtracts
    /// about 1/60 per frame and sends the next request after roughly 3600 frames. On exit the
    /// counter is left at 0, so ProfileResult may start a new loop later.
    /// </summary>
    IEnumerator RetryCoroutine()
    {
        retryCounter = 60;

        while (!fetchedProfile && (FB.IsLoggedIn && retryCounter > 0))
        {
            yield return new WaitForEndOfFrame();
            retryCounter -= Time.deltaTime;

            if (retryCounter <= 0)
            {
                retryCounter = 60;

                FB.API(profileQuery, HttpMethod.GET, ProfileResult);
            }
        }

        retryCounter = 0;
    }

    void AuthCallback(ILoginResult result)
    {
        // On success the token is saved, refreshed and used to fetch the profile. Clearing the
        // success callback after it runs stops RefreshTokenCallback from calling it again when the
        // refresh completes.
        if (FB.IsLoggedIn)
        {
            FacebookToken = AccessToken.CurrentAccessToken.TokenString;
            PlayerPrefs.SetString("FacebookToken", FacebookToken);
            PlayerPrefs.Save();

            FB.Mobile.RefreshCurrentAccessToken(RefreshTokenCallback);
            
            FB.API(profileQuery, HttpMethod.GET, ProfileResult);

            if (loginSuccessCallback != null)
            {
                loginSuccessCallback();
                loginSuccessCallback = null;
            }
        }
        else if (loginFailedCallback != null)
        {
            loginFailedCallback();
            loginFailedCallback = null;
        }

        Debug.Log("FB Login result:" + result.RawResult);
    }

    void RefreshTokenCallback(IAccessTokenRefreshResult result)
    {
        // The new token is read from AccessToken.CurrentAccessToken rather than from the result;
        // the result only decides whether to save it.
        if (!result.Cancelled && result.AccessToken != null && !string.IsNullOrEmpty(result.AccessToken.TokenString))
        {
            FacebookToken = AccessToken.CurrentAccessToken.TokenString;
            PlayerPrefs.SetString("FacebookToken", FacebookToken);
            PlayerPrefs.Save();
        }

        // Reloads whatever token is saved, so after a cancelled or failed refresh the last saved
        // token is still passed to PlayFabLogin.
        if (PlayerPrefs.HasKey("FacebookToken"))
        {
            FacebookToken = PlayerPrefs.GetString("FacebookToken");
        }

        Debug.LogFormat("Refresh token result: {0}", result.RawResult);
        Debug.LogFormat("FacebookToken is null or empty - {0}", string.IsNullOrEmpty(FacebookToken));

        // PlayFabLogin.Instance.Login runs on every refresh callback that ends with a non-empty
        // token.
        if (!string.IsNullOrEmpty(FacebookToken))
        {
            PlayFabLogin.Instance.Login(FacebookToken);
        }
        
        // Login's caller goes on once the token is refreshed, also when the user was already
        // logged in.
        if (FB.IsLoggedIn && loginSuccessCallback != null)
        {
            loginSuccessCallback();
            loginSuccessCallback = null;
        }
    }

    /// <summary>
    /// When logged in, the token is always refreshed, but the profile is fetched only while no
    /// friends are loaded. When not logged in, a login opens only if FacebookToken already holds a
    /// value.
    /// </summary>
    void InitCallback()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();

            if (FB.IsLoggedIn)
            {
                FB.Mobile.RefreshCurrentAccessToken(RefreshTokenCallback);

                if (Friends == null || Friends.Count == 0)
                {
                    Friends = new List<FacebookFriend>();
                    FB.API(profileQuery, HttpMethod.GET, ProfileResult);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(FacebookToken))
                    FB.LogInWithReadPermissions(new string[] { "public_profile", "email", "user_friends" }, AuthCallback);
            }
        }
    }

    /// <summary>
    /// Fetches one user's first name and picture URL. Both the picture and the name are applied
    /// only to a friend already in Friends, so this never adds an entry.
    /// </summary>
    void GetProfile(string facebookId)
    {
        FB.API("/" + facebookId + "?fields=first_name,picture.width(128).height(128)", HttpMethod.GET, result =>
        {
            if (result.Cancelled || !string.IsNullOrEmpty(result.Error) || string.IsNullOrEmpty(result.RawResult))
                return;

            object pictureData;
            if (result.ResultDictionary.TryGetValue("picture", out pictureData) && pictureData != null)
            {
                Dictionary<string, object> picture = (Dictionary<string, object>)pictureData;
                object dataData;
                if (picture.TryGetValue("data", out dataData) && dataData != null)
                {
                    Dictionary<string, object> data = (Dictionary<string, object>)dataData;
                    object urlData;
                    if (data.TryGetValue("url", out urlData) && urlData != null)
                    {
                        StartCoroutine(SetPicture(facebookId, urlData.ToString()));
                    }
                }
            }

            object name;
            if (result.ResultDictionary.TryGetValue("first_name", out name) && name != null)
            {
                FacebookFriend friend = Friends.Find(f =>
                {
                    return f.FacebookID == facebookId;
                });
                if (friend != null)
                    friend.Name = name.ToString();
            }
        });
    }

    /// <summary>
    /// A null result, an error or an empty body counts as a failure, and starts a retry loop only
    /// if none is running.
    /// </summary>
    void ProfileResult(IGraphResult apiResult)
    {
        if (apiResult != null && string.IsNullOrEmpty(apiResult.Error) && !string.IsNullOrEmpty(apiResult.RawResult))
        {
            fetchedProfile = true;

            Dictionary<string, object> graphResults = Facebook.MiniJSON.Json.Deserialize(apiResult.RawResult) as Dictionary<string, object>;
            List<object> newFriends = new List<object>();

            object friends;
            // Friends arrive as a list of dictionaries under friends.data.
            if (graphResults.TryGetValue("friends", out friends))
            {
                newFriends.AddRange((List<object>)((Dictionary<string, object>)friends)["data"]);
            }

            object name;
            // UserName is the first name, with a space and the last name appended when the reply
            // has one. Example: "Ann" and "Lee" give "Ann Lee".
            if (graphResults.TryGetValue("first_name", out name))
            {
                UserName = name.ToString();
            }
            if (graphResults.TryGetValue("last_name", out name))
            {
                UserName = UserName + " " + name.ToString();
            }
            if (graphResults.TryGetValue("id", out name))
            {
                UserFbId = name.ToString();
            }

            if (Friends == null)
                Friends = new List<FacebookFriend>();

            foreach (Dictionary<string, object> friend in newFriends)
            {
                string facebookId = (string)friend["id"];
                // Friends already in the list are not added again, so repeated fetches do not
                // duplicate them. The names of friends already known are not updated here.
                if (!Friends.Any(f => f.FacebookID == facebookId))
                {
                    string firstName = (string)friend["first_name"];
                    Friends.Add(new FacebookFriend(facebookId, firstName, null));
                }

                FacebookFriend currentFriend = Friends.Find(f =>
                {
                    return f.FacebookID == facebookId;
                });

                // A picture is downloaded only when no cached PNG exists on disk for that friend
                // id.
                if (currentFriend != null && !currentFriend.HasTextureData)
                {
                    object pictureData;
                    if (friend.TryGetValue("picture", out pictureData))
                    {
                        Dictionary<string, object> picture = (Dictionary<string, object>)((Dictionary<string, object>)pictureData)["data"];
                        object urlData;
                        if (picture.TryGetValue("url", out urlData) && urlData != null)
                        {
                            StartCoroutine(SetPicture(facebookId, urlData.ToString()));
                        }
                    }
                }
            }
        }
        else if (retryCounter <= 0)
        {
            // A running retry loop asks again by itself, so only one is started.
            StartCoroutine(RetryCoroutine());
        }
    }

    public string GetFacebookName(string facebookId)
    {
        FacebookFriend friend = Friends.Find(f =>
        {
            return f.FacebookID == facebookId;
        });
        return friend != null ? friend.Name : null;
    }

    public Texture2D GetFacebookPicture(string facebookId)
    {
        FacebookFriend friend = Friends.Find(f =>
        {
            return f.FacebookID == facebookId;
        });
        return friend != null ? friend.Texture : null;
    }

    /// <summary>
    /// Assigning Texture both keeps the downloaded texture and writes it as a PNG, which is the
    /// file HasTextureData finds on later runs.
    /// </summary>
    IEnumerator SetPicture(string friendId, string picURL)
    {
        if (!string.IsNullOrEmpty(picURL))
        {
            WWW www = new WWW(picURL);
            yield return www;

            if (string.IsNullOrEmpty(www.error) && www.texture != null)
            {
                FacebookFriend friend = Friends.Find(f =>
                {
                    return f.FacebookID == friendId;
                });
                if (friend != null)
                    friend.Texture = www.texture;
            }
        }
    }

    /// <summary>
    /// Each request carries the data value "EnergyGift", which is the value GetGifts filters on.
    /// </summary>
    public void SendGift(List<string> ids, Facebook.Unity.FacebookDelegate<IAppRequestResult> callback = null, string message = "Surprise Gift", string title = "Surprise Gift!")
    {
        FB.AppRequest(message: message,
                      to: ids,
                      data: "EnergyGift",
                      title: title,
                      callback: callback);
    }

    /// <summary>
    /// Collects the ids of pending "EnergyGift" requests and passes them to ProcessPendingGifts,
    /// which deletes each one. An error or empty reply gives an empty list, so nothing is deleted.
    /// </summary>
    public void GetGifts()
    {
        FB.API(requestQuery, HttpMethod.GET, result =>
        {
            List<string> finalIds = new List<string>();
            if (string.IsNullOrEmpty(result.Error) && !string.IsNullOrEmpty(result.RawResult))
            {
                List<object> requestIds;

                if (Utilities.TryGetValue(result.ResultDictionary, "data", out requestIds))
                {
                    foreach (Dictionary<string, object> request in requestIds)
                    {
                        object dataObject;
                        if (request.TryGetValue("data", out dataObject) && (string)dataObject == "EnergyGift")
                        {
                            string id = request["id"].ToString();
                            string senderID = ((Dictionary<string, object>)request["from"])["id"].ToString();
                            finalIds.Add(id);
                        }
                    }
                }
            }
            ProcessPendingGifts(finalIds);
        });
    }

    /// <summary>
    /// Counts as success only when the reply has a non-empty body whose "success" entry is true;
    /// every other case is logged as a failure.
    /// </summary>
    public void ClearGift(string requestId)
    {
        FB.API("/" + requestId, HttpMethod.DELETE, result =>
        {
            if (result == null || !string.IsNullOrEmpty(result.Error))
            {
                Debug.Log("Gift request " + requestId + " clear failed");
            }
            else if (!string.IsNullOrEmpty(result.RawResult) && (bool)result.ResultDictionary["success"])
            {
                Debug.Log("Gift request " + requestId + " clear success");
            }
            else
            {
                Debug.Log("Gift request " + requestId + " clear failed");
            }
        });
    }

    void ProcessPendingGifts(List<string> ids)
    {
        foreach (string id in ids)
        {
            ClearGift(id);
        }
    }

    public void Invite()
    {
        FB.Mobile.AppInvite(new Uri("https://fb.me/YOUR_APP_LINK_ID"));
    }

    private IEnumerator WaitForInit()
    {
        waitingForInit = true;
        while (!FB.IsInitialized)
            yield return new WaitForEndOfFrame();
        waitingForInit = false;
    }

    /// <summary>
    /// Sets timeScale to 0 while the SDK hides the game and to 1 when it is shown again, so any
    /// other time scale set before is not restored.
    /// </summary>
    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
            Time.timeScale = 0;
        else
            Time.timeScale = 1;
    }

    public string GetTypeString()
    {
        return "FacebookController";
    }
}

/// <summary>
/// Only Name and FacebookID are serialized. The texture and sprite are rebuilt from the PNG at
/// TexturePath.
/// </summary>
[DataContract]
public class FacebookFriend
{
    [fsIgnore]
    Texture2D tex;

    Sprite avatar;

    [DataMember]
    public string Name;

    [DataMember]
    public string FacebookID;

    public FacebookFriend() { }
    public FacebookFriend(string id, string name, Texture2D tex)
    {
        Texture = tex;
        FacebookID = id;
        Name = name;
    }

    /// <summary>
    /// The getter loads the cached PNG the first time it is needed and builds the avatar sprite
    /// with a fixed 128x128 rect and a centred pivot. A UnityException during loading is only
    /// logged, and tex is returned as it stands.
    /// </summary>
    public Texture2D Texture
    {
        get
        {
            if (tex == null && HasTextureData)
            {
                try
                {
                    tex = new Texture2D(128, 128);
                    tex.LoadImage(File.ReadAllBytes(TexturePath));
                    avatar = Sprite.Create(tex, new Rect(0.0f, 0.0f, 128, 128), new Vector2(0.5f, 0.5f));
                }
                catch (UnityException e)
                {
                    Debug.Log("Restore texture data problem: " + e.Message);
                }
            }

            return tex;
        }

        // A non-null texture rebuilds the avatar and overwrites the PNG. Assigning null clears
        // only tex, so the next read loads the file again if it exists.
        set
        {
            tex = value;

            if (tex != null)
            {
                try
                {
                    avatar = Sprite.Create(tex, new Rect(0.0f, 0.0f, 128, 128), new Vector2(0.5f, 0.5f));
                    File.WriteAllBytes(TexturePath, tex.EncodeToPNG());
                }
                catch
                {
                    Debug.Log("Save texture data problem");
                }
            }
        }
    }

    /// <summary>
    /// Returns the cached sprite when there is one. Otherwise it reads Texture, which may load from
    /// disk, and builds and keeps a sprite from it.
    /// </summary>
    public Sprite Avatar
    {
        get
        {
            if (avatar != null)
                return avatar;

            Texture2D tex = Texture;

            if (tex == null)
                return null;

            avatar = Sprite.Create(tex, new Rect(0.0f, 0.0f, 128, 128), new Vector2(0.5f, 0.5f));

            return avatar;
        }
    }

    [fsIgnore]
    private string TexturePath { get { return Application.persistentDataPath + "/" + FacebookID + ".png"; } }

    [fsIgnore]
    public bool HasTextureData
    {
        get
        {
            return System.IO.File.Exists(TexturePath);
        }
    }
}
