/*
 * Opens the website or mail link set in the inspector through Application.OpenURL when the
 * matching button is pressed.
 */
using UnityEngine;
public class UIPageAbout : UIPageBase
{
	public string urlWWW = string.Empty;
	public string urlMail = string.Empty;
	public void ButtonWWW ()
	{
		Application.OpenURL(urlWWW);
	}
	public void ButtonMail ()
	{
		Application.OpenURL(urlMail);
	}
}
