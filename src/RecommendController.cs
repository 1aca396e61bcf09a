using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

/// <summary>
/// Grants 500 coins once per network (Facebook, Google, Twitter) after a recommendation share
/// completes.
/// </summary>
public class RecommendController : MonoBehaviour
{
    public Texture2D shareTexture;
    public GameObject CoinObject;

    public Toggle FBToggle;
    public Toggle GoogleToggle;
    public Toggle TwitterToggle;

    public GameObject Loading;

    [SerializeField] private string AndroidUrl = "https://game.example";
    [SerializeField] private string IOSUrl = "https://game.example";

    Coroutine WaitLoading;

    private string shareText => string.Format(TF.GetEcoText("Recommend"));
#if UNITY_IOS
    private string shareUrl => IOSUrl;
#else
    private string shareUrl => AndroidUrl;
#endif

    /// <summary>
    /// The toggles mirror which networks are already rewarded; the coin marker hides only when all
    /// three are.
    /// </summary>
    public void ToggleOn(bool FBIsOn, bool GoogleIsOn, bool TwitterIsOn)
    {
        FBToggle.isOn = FBIsOn;
        GoogleToggle.isOn = GoogleIsOn;
        TwitterToggle.isOn = TwitterIsOn;

        if (FBIsOn && GoogleIsOn && TwitterIsOn)
        {
            CoinObject.SetActive(false);
        }
    }

    public void RecomendFacebook()
    {
        GameManager.Instance.StartLoading(SocialType.Facebook, Loading);

        // Facebook is shared with no text or image, only the link. Every network passes the
        // platform's URL, IOSUrl on iOS and AndroidUrl elsewhere.
        Sharing.ShareFacebook(null, null, false, OnCompleteFacebook, shareUrl);
    }

    public void RecomendTwitter()
    {
        GameManager.Instance.StartLoading(SocialType.Twitter, Loading);

        Sharing.ShareTwitter(shareText, shareTexture, false, OnCompleteTwitter, shareUrl);
    }

    public void RecomendGoogle()
    {
        GameManager.Instance.StartLoading(SocialType.GooglePlus, Loading);

        Sharing.ShareGoogle(shareText, shareTexture, false, OnCompleteGoogle, shareUrl);
    }

    /// <summary>
    /// The share result is ignored, so the reward is granted whenever the share view completes,
    /// whatever its outcome.
    /// </summary>
    private void OnCompleteFacebook(eShareResult _result)
    {
        // The PlayerPrefs key is the once-only guard; deleting it lets the reward be granted
        // again.
        if (PlayerPrefs.HasKey("isFacebookRecommended"))
        {
            Debug.Log("Facebook is already recommended ");
            return;
        }

        if (GameManager.Instance.isFacebookAvailable)
        {
            // The flag is saved before the coins are added so that the reward is marked as given
            // first.
            PlayerPrefs.SetInt("isFacebookRecommended", 1);
            PlayerPrefs.Save();

            SFX.CoinFalling();
            Coin.Instance.AddCoins(500,false);

            // Toggles are refreshed from the stored keys rather than local state, so all three
            // stay consistent.
            ToggleOn(PlayerPrefs.HasKey("isFacebookRecommended"),
                PlayerPrefs.HasKey("isGoogleRecommended"),
                PlayerPrefs.HasKey("isTwitterRecommended"));

            Debug.LogFormat("Added 500 Coins for recommended  Facebook. Your balance: {0}", Coin.Instance.coin);
        }
    }

    private void OnCompleteGoogle(eShareResult _result)
    {
        if (PlayerPrefs.HasKey("isGoogleRecommended"))
        {
            Debug.Log("Google is already recommended ");
            return;
        }

        if (GameManager.Instance.isGoogleAvailable)
        {
            PlayerPrefs.SetInt("isGoogleRecommended", 1);
            PlayerPrefs.Save();

            SFX.CoinFalling();
            Coin.Instance.AddCoins(500,false);

            ToggleOn(PlayerPrefs.HasKey("isFacebookRecommended"),
                PlayerPrefs.HasKey("isGoogleRecommended"),
                PlayerPrefs.HasKey("isTwitterRecommended"));

            Debug.LogFormat("Added 500 Coins for recommended  Google. Your balance: {0}", Coin.Instance.coin);
        }
    }

    private void OnCompleteTwitter(eShareResult _result)
    {
        if (PlayerPrefs.HasKey("isTwitterRecommended"))
        {
            Debug.Log("Tweeter is already recommended ");
            return;
        }

        if (GameManager.Instance.isTwitterAvailable)
        {
            PlayerPrefs.SetInt("isTwitterRecommended", 1);
            PlayerPrefs.Save();
            SFX.CoinFalling();
            Coin.Instance.AddCoins(500,false);

            ToggleOn(PlayerPrefs.HasKey("isFacebookRecommended"),
                PlayerPrefs.HasKey("isGoogleRecommended"),
                PlayerPrefs.HasKey("isTwitterRecommended"));

            Debug.LogFormat("Added 500 Coins for recommended  Twitter. Your balance: {0}", Coin.Instance.coin);
        }
    }
}
