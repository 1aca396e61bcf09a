/*
 * Opens a native share view for Facebook, Twitter or a general share sheet after a short delay,
 * filling it with text, an optional link and either a given texture or a screenshot. Each method
 * queues its work through GameManager.InvokeWithDelay, so it returns at once and the connection
 * check runs only when the delay ends. Without a connection no view is shown and OnComplete is
 * never called; instead a system popup with that network's sprite asks the player to check the
 * internet.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using rg.eco;
using VoxelBusters.NativePlugins;
using Facebook.Unity;

public static class Sharing
{
    public static void ShareFacebook(string shareMassage, Texture2D shareTexture = null, bool makeScreenshot = false,
        VoxelBusters.NativePlugins.Sharing.SharingCompletion OnComplete = null, string url = null)
    {
        GameManager.Instance.InvokeWithDelay(GameManager.wait_05, () =>
        {
            if (GameManager.Instance.InternetConnected)
            {
                FBShareComposer _shareComposer = new FBShareComposer();
                _shareComposer.Text = shareMassage;
                // Only the Facebook method skips a null URL; the Twitter and general-sheet methods
                // assign it even when it is null.
                if (url != null)
                {
                    _shareComposer.URL = url;
                }

                // A supplied texture wins over makeScreenshot; with neither, the post carries no
                // image.
                if (shareTexture != null)
                {
                    _shareComposer.AttachImage(shareTexture);
                }
                else if (makeScreenshot == true)
                {
                    _shareComposer.AttachScreenShot();
                }

                // The caller learns the outcome only through OnComplete, which the plugin invokes
                // when the view finishes.
                NPBinding.Sharing.ShowView(_shareComposer, OnComplete);
            }
            else
            {
                // The sprite marks which network could not be reached; the text is the
                // NotAvailable string formatted with the CheckInternet string.
                GameManager.Instance.SystemPopup.SetSystemPopupValue(GameManager.Instance.SystemPopup.LoginFacebookSprite,
                    string.Format(TF.GetEcoText("NotAvailable"), TF.GetEcoText("CheckInternet")));
                GameManager.Instance.SystemPopup.ShowSystemPopup();
            }
        });
    }

    public static void ShareTwitter(string shareMassage, Texture2D shareTexture = null, bool makeScreenshot = false,
        VoxelBusters.NativePlugins.Sharing.SharingCompletion OnComplete = null, string url = null)
    {
        GameManager.Instance.InvokeWithDelay(GameManager.wait_05, () =>
        {
            if (GameManager.Instance.InternetConnected)
            {
                TwitterShareComposer _shareComposer = new TwitterShareComposer();
                _shareComposer.Text = shareMassage;
                _shareComposer.URL = url;

                if (shareTexture != null)
                {
                    _shareComposer.AttachImage(shareTexture);
                }

                else if (makeScreenshot == true)
                {
                    _shareComposer.AttachScreenShot();
                }

                NPBinding.Sharing.ShowView(_shareComposer, OnComplete);
            }
            else
            {
                GameManager.Instance.SystemPopup.SetSystemPopupValue(GameManager.Instance.SystemPopup.LoginTwitterSprite,
                    string.Format(TF.GetEcoText("NotAvailable"), TF.GetEcoText("CheckInternet")));
                GameManager.Instance.SystemPopup.ShowSystemPopup();
            }
        });
    }

    public static void ShareGoogle(string shareMassage, Texture2D shareTexture = null, bool makeScreenshot = false,
        VoxelBusters.NativePlugins.Sharing.SharingCompletion OnComplete = null, string url = null)
    {
        GameManager.Instance.InvokeWithDelay(GameManager.wait_05, () =>
        {
            if (GameManager.Instance.InternetConnected)
            {
                ShareSheet _shareComposer = new ShareSheet();
                _shareComposer.Text = shareMassage;
                _shareComposer.URL = url;
                // The general sheet hides the Twitter and WhatsApp targets and keeps the other
                // options the system offers.
                _shareComposer.ExcludedShareOptions = new eShareOptions[]
                {
                    eShareOptions.TWITTER, eShareOptions.WHATSAPP
                };


                if (shareTexture != null)
                {
                    _shareComposer.AttachImage(shareTexture);
                }
                else if (makeScreenshot == true)
                {
                    _shareComposer.AttachScreenShot();
                }

                // Anchors the sheet at the last touch, for platforms that present share sheets as
                // popovers.
                NPBinding.UI.SetPopoverPointAtLastTouchPosition();
                NPBinding.Sharing.ShowView(_shareComposer, OnComplete);
            }
            else
            {
                GameManager.Instance.SystemPopup.SetSystemPopupValue(GameManager.Instance.SystemPopup.LoginGooglePlusSprite,
                    string.Format(TF.GetEcoText("NotAvailable"), TF.GetEcoText("CheckInternet")));
                GameManager.Instance.SystemPopup.ShowSystemPopup();
            }
        });
    }
}
