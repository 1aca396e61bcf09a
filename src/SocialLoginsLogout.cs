/*
 * Drives a panel of Facebook, Google game-services and Twitter buttons, keeping each button's
 * label, sprite and user-name text in step with that provider's login state. On enable, the Google
 * and Twitter labels refresh at once, while Facebook's refresh waits in a coroutine until
 * GameManager.Instance exists. The three LoginLogout methods toggle a session and refresh the
 * matching label from the completion callback. After a successful login, CheckAllSocialConnected
 * writes a PlayerPrefs flag once all three providers are connected. When the panel closes in the
 * GamePlay scene and that flag exists, an achievement is registered.
 */
using Facebook.Unity;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SocialLoginsLogout : MonoBehaviour
{
	public PageType PageType;

	[SerializeField]
	private Text FacebookLoginText;

	[SerializeField]
	private Text GoogleLoginText;

	[SerializeField]
	private Text TwitterLoginText;

	[SerializeField]
	private Image FacebookLoginImage;

	[SerializeField]
	private Image GoogleLoginImage;

	[SerializeField]
	private Image TwitterLoginImage;

	[SerializeField]
	private Text FacebookUserName;

	[SerializeField]
	private Text GoogleUserName;

	[SerializeField]
	private Text TwitterUserName;

	/// <summary>
	/// Handle to the running wait coroutine, so that enabling the panel again stops the earlier
	/// wait before starting a new one.
	/// </summary>
	private Coroutine WaitForGameManager;

	private void OnEnable()
	{
		// Only an assigned Facebook label starts the wait coroutine, and the login text set here
		// is provisional until ChangeFacebookText runs.
		if (FacebookLoginText != null)
		{
			FacebookLoginText.text = TF.GetEcoText("LoginToFacebook");
			if (WaitForGameManager != null)
			{
				StopCoroutine(WaitForGameManager);
			}
			WaitForGameManager = StartCoroutine(WaitForGameManagerInitCoroutine());
		}
		if (GoogleLoginText != null)
		{
			ChangeGoogleText();
		}
		if (TwitterLoginText != null)
		{
			ChangeTwitterText();
		}
	}

	private void OnDisable()
	{
		if (WaitForGameManager != null)
		{
			StopCoroutine(WaitForGameManager);
		}
		// The flag written by CheckAllSocialConnected only turns into the achievement when the
		// panel closes during the GamePlay scene.
		if (SceneManager.GetActiveScene().name != "GamePlay")
		{
			return;
		}
		if (PlayerPrefs.HasKey("isAllSocialConnected"))
		{
			Achievements.RegisterAchievement("PartyAnimal");
		}
	}

	private IEnumerator WaitForGameManagerInitCoroutine()
	{
		// Polls once per frame, because ChangeFacebookText reads GameManager.Instance and would
		// fail before it exists.
		while (GameManager.Instance == null)
		{
			yield return null;
		}

		// On the main lobby, the refresh is postponed by GameManager.wait_4 through
		// InvokeWithDelay instead of running at once.
		if (PageType == PageType.MainLobby)
		{
			GameManager.Instance.InvokeWithDelay(GameManager.wait_4, () => ChangeFacebookText());
			yield break;
		}

		ChangeFacebookText();
	}

	public void LoginLogoutFacebook()
	{
		// Returns silently in this state; ChangeFacebookText already shows the not-available text
		// here.
		if (!FB.IsInitialized || !GameManager.Instance.InternetConnected)
		{
			return;
		}
		if (FB.IsLoggedIn)
		{
			FacebookController.Instance.Logout(delegate
			{
				ChangeFacebookText();
			});
		}
		else
		{
			// Login starts after the wait_03 delay. On success, the label is refreshed after a
			// further wait_1_5 delay and the all-connected check runs; on failure, the label is
			// left unchanged.
			GameManager.Instance.InvokeWithDelay(GameManager.wait_03, delegate
			{
				FacebookController.Instance.Login(
					delegate
					{
						GameManager.Instance.InvokeWithDelay(GameManager.wait_1_5
						, delegate
						{
							ChangeFacebookText();
							CheckAllSocialConnected();
						});
						Debug.Log("Facebook login success");
					},
					delegate
					{
						Debug.Log("Facebook login faild");
					}
				);
			});
		}
	}

	public void LoginLogoutGoogle()
	{
		if (!NPBinding.GameServices.IsAvailable() || !GameManager.Instance.InternetConnected)
		{
			return;
		}
		if (NPBinding.GameServices.LocalUser.IsAuthenticated)
		{
			// Logout only refreshes the label; it never clears the all-connected flag.
			Achievements.LogOutGameService(delegate
			{
				ChangeGoogleText();
			}, null);
		}
		else
		{
			GameManager.Instance.InvokeWithDelay(GameManager.wait_03, delegate
			{
				Achievements.LogInGameService(delegate
				{
					ChangeGoogleText();
					CheckAllSocialConnected();
				}, null);
			});
		}
	}

	public void LoginLogoutTwitter()
	{
		if (!GameManager.Instance.InternetConnected)
		{
			return;
		}
		if (NPBinding.Twitter.IsLoggedIn())
		{
			TwitterController.Instance.Logout(delegate
			{
				ChangeTwitterText();
			});
		}
		else
		{
			GameManager.Instance.InvokeWithDelay(GameManager.wait_03, delegate
			{
				TwitterController.Instance.Login(delegate
				{
					ChangeTwitterText();
					CheckAllSocialConnected();
				});
			});
		}
	}

	/// <summary>
	/// Once set, the flag short-circuits every later call. All three providers must be connected at
	/// the same moment: for example, Facebook and Google logged in with Twitter logged out sets
	/// nothing.
	/// </summary>
	public void CheckAllSocialConnected()
	{
		if (PlayerPrefs.HasKey("isAllSocialConnected"))
		{
			return;
		}
		if (FB.IsLoggedIn && NPBinding.GameServices.LocalUser.IsAuthenticated && NPBinding.Twitter.IsLoggedIn())
		{
			PlayerPrefs.SetInt("isAllSocialConnected", 1);
		}
	}

	/// <summary>
	/// The label has three states: not-available (which overrides login state), logout when logged
	/// in, and login otherwise. The Login sprite appears only when logged in and available. The
	/// name text is visible only when logged in with a non-empty name.
	/// </summary>
	public void ChangeFacebookText()
	{
		bool unavailable = !FB.IsInitialized || !GameManager.Instance.InternetConnected;
		bool isLoggedIn = FB.IsLoggedIn;
		string notAvailableText = string.Format(TF.GetEcoText("NotAvailable"), TF.GetEcoText("CheckInternet"));
		if (FacebookLoginText != null)
		{
			FacebookLoginText.text = (unavailable ? notAvailableText : (isLoggedIn ? TF.GetEcoText("LogoutFromFacebook") : TF.GetEcoText("LoginToFacebook")));
		}
		if (FacebookLoginImage != null)
		{
			FacebookLoginImage.sprite = ((unavailable || !isLoggedIn) ? GameManager.Instance.SystemPopup.LogoutFacebookSprite : GameManager.Instance.SystemPopup.LoginFacebookSprite);
		}
		if (FacebookUserName != null)
		{
			FacebookUserName.text = (isLoggedIn ? FacebookController.UserName : string.Empty);
		}
		if (FacebookUserName != null)
		{
			FacebookUserName.gameObject.SetActive(isLoggedIn && !string.IsNullOrEmpty(FacebookController.UserName));
		}
	}

	/// <summary>
	/// Follows the same rules as the Facebook version, but it writes all four Google fields without
	/// null checks, so each of them must be assigned.
	/// </summary>
	public void ChangeGoogleText()
	{
		bool unavailable = !NPBinding.GameServices.IsAvailable() || !GameManager.Instance.InternetConnected;
		bool isAuthenticated = NPBinding.GameServices.LocalUser.IsAuthenticated;
		string notAvailableText = string.Format(TF.GetEcoText("NotAvailable"), TF.GetEcoText("CheckInternet"));
		GoogleLoginText.text = (unavailable ? notAvailableText : (isAuthenticated ? TF.GetEcoText("LogoutFromGoogle") : TF.GetEcoText("LoginToGoogle")));
		GoogleLoginImage.sprite = ((unavailable || !isAuthenticated) ? GameManager.Instance.SystemPopup.LogoutGoogleSprite : GameManager.Instance.SystemPopup.LoginGoogleSprite);
		GoogleUserName.text = (isAuthenticated ? NPBinding.GameServices.LocalUser.Name : string.Empty);
		GoogleUserName.gameObject.SetActive(isAuthenticated && !string.IsNullOrEmpty(NPBinding.GameServices.LocalUser.Name));
	}

	/// <summary>
	/// Availability depends on TwitterController.IsInitialised. The stored name is written even
	/// when logged out, but it is visible only when logged in and non-empty.
	/// </summary>
	public void ChangeTwitterText()
	{
		bool unavailable = !TwitterController.IsInitialised || !GameManager.Instance.InternetConnected;
		bool isLoggedIn = NPBinding.Twitter.IsLoggedIn();
		string notAvailableText = string.Format(TF.GetEcoText("NotAvailable"), TF.GetEcoText("CheckInternet"));
		TwitterLoginText.text = (unavailable ? notAvailableText : (isLoggedIn ? TF.GetEcoText("LogoutFromTwitter") : TF.GetEcoText("LoginToTwitter")));
		TwitterLoginImage.sprite = ((unavailable || !isLoggedIn) ? GameManager.Instance.SystemPopup.LogoutTwitterSprite : GameManager.Instance.SystemPopup.LoginTwitterSprite);
		TwitterUserName.text = TwitterController.UserName;
		TwitterUserName.gameObject.SetActive(isLoggedIn && !string.IsNullOrEmpty(TwitterController.UserName));
	}
}
