/*
 * Redeems a coupon code typed into an input field against a remote loyalty service, using the
 * player's Facebook or game-services identity. AuthUser is the entry point: it checks connectivity
 * and that at least one of the two logins is active, then starts the Post coroutine, or shows a
 * system popup saying what is missing. Post sends up to three POST requests in order: it looks up
 * the customer, creates the customer if the lookup reply has no "id", and then adds the coupon to
 * that customer's wallet. The coupon reply is deserialized into CuponJSON, and the charge account
 * of its first coupon decides whether ads are removed or coins are added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Newtonsoft.Json;

public class Cupon : MonoBehaviour
{
    /// <summary>
    /// Holds the coupon code. OnEnable clears it, and Post sends its text verbatim as the code in
    /// the last request.
    /// </summary>
    public InputField inputField;
    /// <summary>
    /// Sprite used in every popup Post shows for a parsed coupon reply, success messages included;
    /// only the unparsed-reply popup uses a different sprite.
    /// </summary>
    public Sprite errorSprite;

    /// <summary>
    /// Needs an internet connection and either a game-services or a Facebook login, because Post
    /// builds every identity code from one of those. The not-logged-in branch stores its message in
    /// errorString before passing it on, while the offline branch passes the message directly.
    /// </summary>
    public void AuthUser()
    {
        if (GameManager.Instance.InternetConnected)
        {
            // Either login is enough here; Post prefers the Facebook id whenever both are present.
            if (NPBinding.GameServices.LocalUser.IsAuthenticated || FacebookController.IsLogged)
            {
                StartCoroutine(Post());
            }
            else
            {
                GameManager.Instance.SystemPopup.errorString = string.Format(TF.GetEcoText("NotAvailable"), TF.GetEcoText("LoginToGoogle"));
                GameManager.Instance.SystemPopup.SetSystemPopupValue(GameManager.Instance.SystemPopup.LoginGoogleSprite, GameManager.Instance.SystemPopup.errorString);
                GameManager.Instance.SystemPopup.ShowSystemPopup();
            }
        }
        else
        {
            GameManager.Instance.SystemPopup.SetSystemPopupValue(GameManager.Instance.SystemPopup.LoginGoogleSprite, string.Format(TF.GetEcoText("NotAvailable"), TF.GetEcoText("CheckInternet")));
            GameManager.Instance.SystemPopup.ShowSystemPopup();
        }
    }

    /// <summary>
    /// Runs each time the panel is shown, so a code typed earlier is not resubmitted.
    /// </summary>
    private void OnEnable()
    {
        inputField.text = String.Empty;
    }

    IEnumerator Post()
    {
        // The loading indicator stays up through all three requests and is stopped only after the
        // coupon reply arrives. Status and body of each request are only logged, so a failed
        // lookup or add does not stop the sequence.
        IAPController.Instance.StorePopup.StartLoading();

        UnityWebRequest request = new UnityWebRequest("https://api.incust.com/v1/term/customers", "POST");
        // The identification array has one entry per active login: Facebook first with the prefix
        // FB_, then game services with G_. The separating comma is added only when both are
        // present. Example: with both logins the array is [{FB_…},{G_…}]; with only game services
        // it is [{G_…}].
        string bodyJsonString = "{\"identification\":[";
        if (FacebookController.IsLogged)
        {
            bodyJsonString += "{\"code\": \"FB_" + FacebookController.UserFbId + "\",";
            bodyJsonString += "\"type\": \"social-network\"}";
        }
        if (NPBinding.GameServices.LocalUser.IsAuthenticated)
        {
            if (FacebookController.IsLogged)
            {
                bodyJsonString += ",";
            }
            bodyJsonString += "{\"code\": \"G_" + NPBinding.GameServices.LocalUser.Identifier + "\",";
            bodyJsonString += "\"type\": \"social-network\"}";
        }
        bodyJsonString += "]}";
        byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(bodyJsonString);
        request.uploadHandler = new UploadHandlerRaw(bodyRaw);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");
        request.SetRequestHeader("Accept-Language", "uk");
        request.SetRequestHeader("Authorization", "bearer YOUR_API_TOKEN");

        yield return request.Send();
        Debug.Log("Status Code: " + request.responseCode);
        Debug.Log("Status Text: " + request.downloadHandler.text);
        // The lookup reply is checked with a plain substring search for the "id" key, not parsed.
        // Any body without it, an error body included, leads to the add-customer request.
        if (!request.downloadHandler.text.Contains("\"id\""))
        {
            request = new UnityWebRequest("https://api.incust.com/v1/term/customers/add", "POST");
            bodyJsonString = "{\"country\": \"UA\",";
            bodyJsonString += "\"language\": \"uk\",";
            // The customer's display name comes from Facebook when logged in there, and otherwise
            // from the game-services user.
            if (FacebookController.IsLogged)
            {
                bodyJsonString += "\"name\": \"" + FacebookController.UserName + "\",";
            }
            else
            {
                bodyJsonString += "\"name\": \"" + NPBinding.GameServices.LocalUser.Name + "\",";
            }
            bodyJsonString += "\"identification\":[";
            if (FacebookController.IsLogged)
            {
                bodyJsonString += "{\"code\": \"FB_" + FacebookController.UserFbId + "\",";
                bodyJsonString += "\"type\": \"social-network\"}";
            }
            if (NPBinding.GameServices.LocalUser.IsAuthenticated)
            {
                if (FacebookController.IsLogged)
                {
                    bodyJsonString += ",";
                }
                bodyJsonString += "{\"code\": \"G_" + NPBinding.GameServices.LocalUser.Identifier + "\",";
                bodyJsonString += "\"type\": \"social-network\"}";
            }
            bodyJsonString += "]}";
            bodyRaw = System.Text.Encoding.UTF8.GetBytes(bodyJsonString);
            request.uploadHandler = new UploadHandlerRaw(bodyRaw);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");
            request.SetRequestHeader("Accept-Language", "uk");
            request.SetRequestHeader("Authorization", "bearer YOUR_API_TOKEN");

            yield return request.Send();
            Debug.Log("Status Code: " + request.responseCode);
            Debug.Log("Status Text: " + request.downloadHandler.text);
        }

        // The wallet is addressed by a single identity, and Facebook wins when both logins are
        // active, matching the first entry of the identification arrays.
        string url = "https://api.incust.com/v1/term/coupons/";
        if (FacebookController.IsLogged)
        {
            url += "FB_" + FacebookController.UserFbId + "/social-network/add";
        }
        else
        {
            url += "G_" + NPBinding.GameServices.LocalUser.Identifier + "/social-network/add";
        }
        request = new UnityWebRequest(url, "POST");
        // A one-element array that holds the typed code.
        bodyJsonString = "[{\"code\": \"" + inputField.text + "\" }]";
        bodyRaw = System.Text.Encoding.UTF8.GetBytes(bodyJsonString);
        request.uploadHandler = new UploadHandlerRaw(bodyRaw);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");
        // Only this request takes its language from the device: Russian, Ukrainian and Polish map
        // to their own codes and everything else to English. The two earlier requests always ask
        // for Ukrainian. This matters because the server message can be shown to the player below.
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Russian:
                request.SetRequestHeader("Accept-Language", "ru");
                break;
            case SystemLanguage.Ukrainian:
                request.SetRequestHeader("Accept-Language", "uk");
                break;
            case SystemLanguage.Polish:
                request.SetRequestHeader("Accept-Language", "pl");
                break;
            default:
                request.SetRequestHeader("Accept-Language", "en");
                break;
        }
        request.SetRequestHeader("Authorization", "bearer YOUR_API_TOKEN");

        yield return request.Send();
        Debug.Log("Status Code: " + request.responseCode);
        Debug.Log("Status Text: " + request.downloadHandler.text);
        IAPController.Instance.StorePopup.StopLoading();
        // A null result goes to the generic "not available" popup at the end instead of the coupon
        // checks.
        CuponJSON json = JsonConvert.DeserializeObject<CuponJSON>(request.downloadHandler.text);
        if(json != null)
        {
            // Only the first code and the first coupon of the reply are examined.
            if (json.codes[0].valid)
            {
                // The two account-id checks are separate ifs. fail stays true only when neither id
                // matches, so a valid coupon for an unknown account gives "Coupon not valid for
                // this game".
                bool fail = true;
                if (json.coupons[0].redeemed_charge_special_account_id == "0f049460-6f4c-4506-965b-6c1ad6983895")
                {
                    RemoveADS();
                    fail = false;
                    GameManager.Instance.SystemPopup.SetSystemPopupValue(errorSprite, "Coupon is valid. Ads removed");
                    GameManager.Instance.SystemPopup.ShowSystemPopup();
                }
                if (json.coupons[0].redeemed_charge_special_account_id == "d6f2773c-c4fa-4eb4-af6b-abb51b48e729")
                {
                    // The float amount is floored both for the coins and for the popup text.
                    // Example: 25.9 adds 25 coins and shows "25 eCoins added".
                    AddCoins(Mathf.FloorToInt(json.coupons[0].redeemed_charge_amount));
                    fail = false;
                    GameManager.Instance.SystemPopup.SetSystemPopupValue(errorSprite, "Coupon is valid. " + Mathf.FloorToInt(json.coupons[0].redeemed_charge_amount).ToString() + " eCoins added");
                    GameManager.Instance.SystemPopup.ShowSystemPopup();
                }
                if (fail)
                {
                    GameManager.Instance.SystemPopup.SetSystemPopupValue(errorSprite, "Coupon not valid for this game");
                    GameManager.Instance.SystemPopup.ShowSystemPopup();
                }
            }
            else
            {
                // For an invalid code the server's own message is shown unchanged, in the language
                // picked from the Accept-Language switch above.
                GameManager.Instance.SystemPopup.SetSystemPopupValue(errorSprite, json.message);
                GameManager.Instance.SystemPopup.ShowSystemPopup();
            }
        }
        else
        {
            GameManager.Instance.SystemPopup.SetSystemPopupValue(GameManager.Instance.SystemPopup.AdsNA, string.Format(TF.GetEcoText("NotAvailable"), string.Empty));
            GameManager.Instance.SystemPopup.ShowSystemPopup();
        }
    }

    void RemoveADS()
    {
        IAPController.Instance.RemoveAds();
    }

    void AddCoins(int count)
    {
        Coin.Instance.AddCoins(count, false);
    }
}

/// <summary>
/// Shape of the coupon-add reply, filled by Newtonsoft.Json. The snake_case property names have to
/// stay the same as the reply's keys, or those fields stay at their defaults.
/// </summary>
public class CuponJSON
{
    public Code[] codes { get; set; }
    public Coupon[] coupons { get; set; }
    public string message { get; set; }
}

public class Code
{
    public string code { get; set; }
    public bool valid { get; set; }
}

/// <summary>
/// Post reads only redeemed_charge_special_account_id and redeemed_charge_amount from a coupon.
/// </summary>
public class Coupon
{
    public Batch batch { get; set; }
    public string code { get; set; }
    public string expire_date { get; set; }
    public string id { get; set; }
    public float redeemed_charge_amount { get; set; }
    public string redeemed_charge_special_account_id { get; set; }
    public string redeemed_charge_special_account_title { get; set; }
    public string redeemed_charge_type { get; set; }
    public string status { get; set; }
}

public class Batch
{
    public int auto_redeem_on_add_to_wallet { get; set; }
    public string business_id { get; set; }
    public float customers_price_amount { get; set; }
    public string customers_price_currency { get; set; }
    public string id { get; set; }
    public string loyalty_id { get; set; }
    public string public_description { get; set; }
    public string public_title { get; set; }
    public int redeem_at_terminal { get; set; }
    public int share_allowed { get; set; }
    public string type { get; set; }
}
