/*
 * Shows a system message with a logo. A caller sets the sprite and text with SetSystemPopupValue,
 * then ShowSystemPopup plays an alarm, activates the panel and starts its show animation.
 * HideSystemPanel only deactivates the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class SystemPopup : MonoBehaviour
{
	public Image SystemImage;
	public Text SystemText;

    public Animator Anim;
	[SerializeField]
	private GameObject Panel;

	public Sprite LoginFacebookSprite;
	public Sprite LoginGoogleSprite;
    public Sprite LoginGooglePlusSprite;
    public Sprite LoginTwitterSprite;
	public Sprite LoginGameCenter;
	public Sprite LogoutFacebookSprite;
	public Sprite LogoutGoogleSprite;
    public Sprite LogoutTwitterSprite;
	public Sprite LogoutGameCenter;
	public Sprite AdsNA;
	public Sprite Power;
    /// <summary>
    /// Message that GameManager.CheckOpenPopup writes before running its callbacks.
    /// </summary>
    public string errorString { get; set; }

	private void Start()
	{
        Panel.SetActive(false);
	}


	public void ShowSystemPopup()
	{
        SFX.Alarm(1f);
        Panel.SetActive(true);
		Anim.Play("ShowSystemPopup");
	}

	public void HideSystemPanel()
	{
		Panel.SetActive(false);
	}

	public void SetSystemPopupValue(Sprite logoSprite, string textDescription)
	{
		SystemImage.sprite = logoSprite;
		SystemText.text = textDescription;
	}

}
