/*
 * Tracks an analytics event each time the tutorial page is shown. Its play button switches to the
 * ChooseWorld page and tracks another event.
 */
using UnityEngine;
using UnityEngine.UI;
public class UIPageTutorial : UIPageBase
{
	public override void OnPageShow ()
	{
		base.OnPageShow ();
        rg.eco.GameAnalytics.TrackEvent("TutorialCounter");
	}

	public void PlayTutorial ()
	{
        GamePlayControl.Instance.ShowPage("ChooseWorld");
        rg.eco.GameAnalytics.TrackEvent(rg.eco.GameAnalytics.TrackedEvent.PlayFromTutorial);
	}
}
