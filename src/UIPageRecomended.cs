/*
 * Before the base page show, passes the RecommendController on the same object three flags, each
 * true when its recommendation key exists in PlayerPrefs.
 */
using UnityEngine;

public class UIPageRecomended : UIPageBase
{
	public override void OnPageShow ()
	{
		gameObject.GetComponent<RecommendController>().ToggleOn (PlayerPrefs.HasKey ("isFacebookRecommended"), PlayerPrefs.HasKey ("isGoogleRecommended"), PlayerPrefs.HasKey ("isTwitterRecommended"));
		base.OnPageShow ();
	}
}
