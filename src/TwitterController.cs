/*
 * A persistent singleton that wraps the native plugin's Twitter API. Start initialises the plugin
 * and exposes the result through IsInitialised. Login and Logout make the plugin call, then poll
 * its login state every frame in a coroutine. Only after that do they store or clear the user name
 * in PlayerPrefs and invoke the caller's callback. UserName reads the stored name. The tweet and
 * account-detail methods only open the composer or make the request, then log the result.
 */
using System.Collections;
using UnityEngine;
using VoxelBusters.NativePlugins;
using VoxelBusters.NativePlugins.Twitter;

public class TwitterController : MonoBehaviour
{
	public string tweetText = "Play EcoBalane";

	public bool requiresEmailAccess;

	public Texture2D tweetTexture;

	/// <summary>
	/// Set by Login and read when the plugin answers, so only the most recent Login call's callback
	/// is run.
	/// </summary>
	private System.Action OnLoginSuccess;

	private System.Action OnLogoutSucces;

	public static TwitterController Instance
	{
		get;
		private set;
	}

	public static string UserName
	{
		get
		{
			if (PlayerPrefs.HasKey("TwitterUserName"))
			{
				return PlayerPrefs.GetString("TwitterUserName");
			}
			return string.Empty;
		}
	}

	public static bool IsInitialised
	{
		get;
		private set;
	}

	/// <summary>
	/// The first instance survives scene loads, and any later copy destroys itself, so Instance
	/// keeps pointing at the first one.
	/// </summary>
	private void Awake()
	{
		// Instance创建和单例模式管理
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

	private void Start()
	{
		// 初始化Twitter服务
		IsInitialised = NPBinding.Twitter.Initialise();
	}

	public void Login(System.Action OnSuccess)
	{
		// Returns without invoking OnSuccess when offline or already logged in, so the caller's
		// refresh does not run in those cases.
		if (!GameManager.Instance.InternetConnected || NPBinding.Twitter.IsLoggedIn())
		{
			return;
		}
		OnLoginSuccess = OnSuccess;
		NPBinding.Twitter.Login(requiresEmailAccess, (_session, _error) => OnLoginCompleet(_session, _error));
	}

	private void OnLoginCompleet(TwitterSession _session, string _error)
	{
		// A null error means success; on an error, the stored callback is never invoked.
		if (_error == null)
		{
			Debug.LogFormat("Login to Tweeter detail: {0}", _session);
			StartCoroutine(WaitForLogin(_session, OnLoginSuccess));
		}
		else
		{
			Debug.LogFormat("Login to tweeter error: {0}", _error);
		}
	}

	private IEnumerator WaitForLogin(TwitterSession _session, System.Action postAction = null)
	{
		// Waits until the plugin reports logged in, so IsLoggedIn and UserName agree by the time
		// postAction runs.
		while (!NPBinding.Twitter.IsLoggedIn())
		{
			yield return null;
		}
		PlayerPrefs.SetString("TwitterUserName", _session.UserName);
		PlayerPrefs.Save();
		if (postAction != null)
		{
			postAction();
		}
		Debug.LogFormat("Login to Tweeter!");
		OnLogoutSucces = null;
	}

	public void Logout(System.Action onSuccess)
	{
		// Unlike Login, there is no internet check here; the plugin logout is requested
		// unconditionally.
		OnLogoutSucces = onSuccess;
		NPBinding.Twitter.Logout();
		StartCoroutine(WaitForLogout(OnLogoutSucces));
	}

	private IEnumerator WaitForLogout(System.Action postAction = null)
	{
		while (NPBinding.Twitter.IsLoggedIn())
		{
			yield return null;
		}
		// The key is emptied rather than deleted, and UserName returns an empty string in both
		// cases.
		PlayerPrefs.SetString("TwitterUserName", string.Empty);
		if (postAction != null)
		{
			postAction();
		}
		Debug.Log("Logout from Tweeter");
		OnLogoutSucces = null;
	}

	public void TweetWithImage()
	{
		NPBinding.Twitter.ShowTweetComposerWithImage(tweetText, tweetTexture, (_result) => OnTweetCompleet(_result));
	}

	private void OnTweetCompleet(eTwitterComposerResult _result)
	{
		Debug.LogFormat("Result onTweetCompleet= {0}", _result);
	}

	public void TweetWithScreenshot()
	{
		NPBinding.Twitter.ShowTweetComposerWithScreenshot(tweetText, delegate (eTwitterComposerResult _result)
		{
			Debug.Log("Closed tweet composer");
			Debug.Log("Result=" + _result);
		});
	}

	public void GetAccountDetail()
	{
		NPBinding.Twitter.RequestAccountDetails(new TWTRAccountDetailsCompletion(OnRequestTwitterAccountDetailComplete));
	}

	private void OnRequestTwitterAccountDetailComplete(TwitterUser _user, string _error)
	{
		if (_error == null)
		{
			Debug.LogFormat("Twitter UserName: {0}", _user.Name);
		}
		else
		{
			Debug.LogFormat("Error twitter account detail request. ERROR: {0}", _error);
		}
	}
}
