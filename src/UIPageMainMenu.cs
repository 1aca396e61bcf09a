/*
 * Main menu page. On show, it hides the first-start popup, activates PS_Group and starts the
 * animators listed in animator one after another. Play opens the first-start popup while
 * Sound.json.firstStart is set, and otherwise the ChooseWorld page. The remaining buttons open the
 * tutorial, the store, the settings page or the Cupon scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

public class UIPageMainMenu : UIPageBase
{
	[SerializeField] GameObject PS_Group;
	public GameObject popupFirst;
	public Animator popupAnim;
	public List<Animator> animator = new List<Animator> ();
	public Button ContinueButton;
	
	static Action of;

    public override void OnPageShow()
    {
        base.OnPageShow();
        popupFirst.SetActive(false);

        StartCoroutine(InitAnimators());
        if (PS_Group != null)
        {
            PS_Group.SetActive(true);
        }
    }

	public override void OnPageHide ()
	{
		if (PS_Group != null) {
			PS_Group.SetActive (false);
		}
		base.OnPageHide ();
	}

	IEnumerator InitAnimators ()
	{
		// Continue is enabled only if a "LastMap" key was saved on leaving a game.
		yield return null;
		bool hasLastMap = PlayerPrefs.HasKey ("LastMap");
		ContinueButton.interactable = hasLastMap;
		ContinueButton.GetComponentInChildren<Outline> ().enabled = hasLastMap;
		foreach (Animator anim in animator)
		{
			// Each animator waits a random 1 to 5 seconds after the previous one before it is
			// triggered.
			yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 5f));
			anim.SetTrigger ("Start");
		}
	}

	public void PlayPressed ()
	{
		// Sound.json is loaded on demand before firstStart is read.
		if (Sound.json == null) {
			Sound.Init ();
		}
		if (Sound.json.firstStart) {	// Первое включение.
			SFX.OpenMenu();
			popupFirst.SetActive (true);
			popupAnim.SetTrigger ("Open");
		} else {
			OpenChooseWorld ();
		}
		rg.eco.GameAnalytics.TrackEvent(rg.eco.GameAnalytics.TrackedEvent.PlayCounter);
	}

	public void ToggleFirstStart ()
	{
		SFX.ClickMenu();
		// Flips the stored first-start flag and saves it at once.
		Sound.json.firstStart = !Sound.json.firstStart;
		Sound.Save();
	}

	public void OpenChooseWorld ()
	{
		// The Close trigger is sent even when the popup was never opened.
		popupAnim.SetTrigger ("Close");
		controller.ShowPage ("ChooseWorld");
	}

	public void OpenTutorial ()
	{
		popupAnim.SetTrigger ("Close");
		controller.ShowPage ("Tutorial");
	}

	public void OpenStore ()
	{
		Achievements.ShowStore();
        rg.eco.GameAnalytics.TrackEvent(rg.eco.GameAnalytics.TrackedEvent.StoreCounter);
	}

	public void OpenSettings ()
	{
		// The Options page opens after a GameManager.wait_03 delay, and the analytics event is
		// tracked at that moment.
		GameManager.Instance.InvokeWithDelay(GameManager.wait_03, ()=>
        {
            GamePlayControl.Instance.ShowPage("Options");
            rg.eco.GameAnalytics.TrackEvent(rg.eco.GameAnalytics.TrackedEvent.SettingsMainMenu);
        });
	}

    public void LoadCupon()
    {
        SceneManager.LoadScene("Cupon");
    }

}
