/*
 * A leaderboard row that shows rank, name and score text and loads an avatar from a URL in a
 * coroutine. At most one download runs per row: a new request stops the old one, and so does
 * disabling the row. When a download finishes, the row's image is set to the loaded texture, or to
 * ClearTexture if the request reported an error.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LBUser : MonoBehaviour
{
    public Text rankField;
    public Text nameField;
    public Text scoreField;
    public RawImage AvatarImage;
    public Texture2D ClearTexture;

    private Coroutine getAvatarCoroutite;

    private void OnDisable()
    {
        if (getAvatarCoroutite != null)
        {
            StopCoroutine(getAvatarCoroutite);
          
        }

        // Cleared even when nothing was running, so a stale handle is never stopped later.
        getAvatarCoroutite = null;
    }

    public void OnLoadAvatarFinished(Texture2D _texture, string _error)
    {
        if (_error != null)
        {
            Debug.Log("Error loading avatar image");
            this.AvatarImage.texture = ClearTexture;
        }
        else
        {
            Debug.LogFormat("Rank {0}: Loaded Image", this.rankField.text);
            this.AvatarImage.texture = _texture;
        }
    }

    /// <summary>
    /// Each call stops the row's running download and starts a new one, so the last URL sets the
    /// texture.
    /// </summary>
    public void GetAwatar(string url)
    {
        if (getAvatarCoroutite != null)
        {
            StopCoroutine(getAvatarCoroutite);
        }
        getAvatarCoroutite = StartCoroutine(LoadAvatarCoroutine(url));
    }

    IEnumerator LoadAvatarCoroutine(string url)
    {
        WWW www = new WWW(url);
        yield return www;

        OnLoadAvatarFinished(www.texture, www.error);
    }
}
