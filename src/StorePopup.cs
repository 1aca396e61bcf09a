/*
 * Drives the coin store panel: it closes itself, shows the current balance, toggles a loading
 * overlay and grants coins for watching a video ad.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using VoxelBusters.NativePlugins;

public class StorePopup : MonoBehaviour
{
    public Text BalanceValue;
    [SerializeField] private GameObject Loading;

    public List<IAPItem> ItemsList = new List<IAPItem>();

    public void ClosePopup()
    {
        SFX.CloseMenu();
        gameObject.SetActive(false);
    }

    public void FreeWatchAD()
    {
        if (GameManager.Instance.InternetConnected)
        {
            // Coins are added only inside the callback given to VideoADS.ShowVideo: 100 coins,
            // then the balance text is refreshed and a coin event is tracked.
            VideoADS.ShowVideo(() =>
            {
                Coin.Instance.AddCoins(100);
                SFX.CoinFalling();
                UpdateBalanceValue();
                rg.eco.GameAnalytics.TrackEvent(rg.eco.GameAnalytics.TrackedEvent.GetCoinsCounter);
            });
        }
        else
        {
            GameManager.Instance.SystemPopup.SetSystemPopupValue(GameManager.Instance.SystemPopup.AdsNA,
                string.Format(TF.GetEcoText("NotAvailable"), TF.GetEcoText("CheckInternet")));
            GameManager.Instance.SystemPopup.ShowSystemPopup();
        }
    }

    public void UpdateBalanceValue()
    {
        // Formats with the "N" specifier and the game's number format, so digits are grouped and
        // decimals follow that format's settings.
        BalanceValue.text = Coin.Instance.coin.ToString("N", GameManager.Instance.GetNumberFormat());
    }

    public void StartLoading()
    {
        Loading.SetActive(true);
    }

    public void StopLoading()
    {
        Loading.SetActive(false);
    }
}
