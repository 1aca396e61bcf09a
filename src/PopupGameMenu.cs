/*
 * Runs the in-game popup layer. ShowPopup pauses play by clearing Field.Instance.activeGame and
 * closes whatever is listed in CurrentPopup before opening the new popup. HidePopup closes the
 * popups and resumes play. Closing waits for the first open popup's "HidePopup" clip when it has
 * an Animator, and otherwise happens at once. The same component fills the score-to-coins exchange
 * popup, keeps the settings toggles in step with Sound preferences, and saves the last world and
 * map to PlayerPrefs before leaving for the main menu scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PopupGameMenu : MonoBehaviour
{
	[SerializeField] Toggle toggleMusic;
	[SerializeField] Toggle toggleSound;
	[SerializeField] Toggle toggleVibro;
	[SerializeField] Toggle toggleGQuality;

	/// <summary>
	/// Only the first instance to run Awake sets this; later instances leave it unchanged.
	/// </summary>
	public static PopupGameMenu Instance { get; private set; }

	public GameObject PopupGameSettings;
	public Button ChangeMapButton;
	public GameObject PopupSettings;
	public GameObject PopupExit;
	public GameObject PopupMapUnlocked;
	public GameObject PopupExchangeTime;
	public GameObject PopupCongratulation;
	/// <summary>
	/// ShowPopup empties this list through ClosePopup before adding, so afterwards it holds just
	/// the new popup.
	/// </summary>
	[HideInInspector]
	public List<GameObject> CurrentPopup = new List<GameObject>();

	public Text ScoreValueText;
	public Text PercentValueText;
	public Text TotalValueText;

	/// <summary>
	/// One-shot callback: HidePopupAndInvoke runs it once and then clears it.
	/// </summary>
	public Action ActionOnHidePopup;

	/// <summary>
	/// Every popup is deactivated here, so none starts visible whatever its state in the scene.
	/// </summary>
	void Awake ()
	{
		if (Instance == null)
			Instance = this;

		PopupGameSettings.SetActive (false);
		PopupSettings.SetActive (false);
		PopupExit.SetActive (false);
		PopupExchangeTime.SetActive (false);
		PopupMapUnlocked.SetActive (false);
		PopupCongratulation.SetActive (false);
	}

	/// <summary>
	/// The follow-up work runs only after the "ShowPopup" clip ends, so a popup without an Animator
	/// never starts the exchange counter and never hides itself.
	/// </summary>
	public void ShowPopup (GameObject popup)
	{
		Field.Instance.activeGame = false;
		ClosePopup ();
		CurrentPopup.Add (popup);
		Animator anim = popup.GetComponent<Animator> ();
		popup.SetActive (true);
		Sound.PlaySound ("OpenMenu");
		if (anim != null) {
			Disaster.Instance.InvokeAfterAnim (anim, "ShowPopup", () => {
				// The exchange popup is recognised by its GameObject name, so renaming the object
				// in the scene turns this branch off.
				if (popup.name == "PopupExchangeTime") {
					if (Score.Instance.scoreToExchange != 0) {
						StartCoroutine (TotalCoinsValueCounterCoroutine ());
						SFX.ScoreMachineOn ();
					} else {
						// When there is nothing to exchange, the popup closes itself after
						// Field.wait_1 and play resumes through HidePopup.
						Disaster.Instance.InvokeWithDelay (Field.wait_1, () => {
							PopupGameMenu.Instance.HidePopup ();
						});
					}
				}
			});
		}
	}

	/// <summary>
	/// With nothing open, this returns without playing the close sound. Otherwise the Animator of
	/// the first listed popup sets the timing for all of them.
	/// </summary>
	void ClosePopup ()
	{
		if (CurrentPopup.Count == 0)
			return;
		Sound.PlaySound ("CloseMenu");
		Animator anim = CurrentPopup [0].GetComponent<Animator> ();
		if (anim != null) {
			// Only the popups open now close when the clip ends; one shown meanwhile stays.
			List<GameObject> closing = new List<GameObject> (CurrentPopup);
			CurrentPopup.Clear ();
			Disaster.Instance.InvokeAfterAnim (anim, "HidePopup", () => {
				foreach (GameObject popup in closing) {
					if (!CurrentPopup.Contains (popup)) {
						popup.SetActive (false);
					}
				}
			});
		} else {
			// Without an Animator, every listed popup is deactivated immediately.
			foreach (GameObject popup in CurrentPopup) {
				popup.SetActive (false);
			}
			CurrentPopup.Clear ();
		}
	}

	/// <summary>
	/// Play resumes even when no popup was open.
	/// </summary>
	public void HidePopup ()
	{
		ClosePopup ();
		Field.Instance.activeGame = true;
	}

	public void HidePopupAndInvoke ()
	{
		HidePopup ();
		if (ActionOnHidePopup != null) {
			ActionOnHidePopup ();
		}
		// This is cleared after the call, so any action assigned inside the callback is dropped as
		// well.
		ActionOnHidePopup = null;
	}

	public void ShowGameSettingsPopup ()
	{
		// Opens only while play is running and no helper or disaster is active. During play with a
		// helper active, it deactivates the helper instead. The analytics event is tracked on
		// every path.
		if (!Field.Instance.activeHelper && !Field.Instance.activeDisaster && Field.Instance.activeGame) {
			// The change-map button is enabled only once the second map of world0 is unlocked.
			bool unlocked = World.json.world0 [1].Unlocked;
			ChangeMapButton.interactable = unlocked;
			ChangeMapButton.GetComponentInChildren<Outline>().enabled = unlocked;
			ShowPopup (PopupGameSettings);
		} else {
			if (Field.Instance.activeHelper && Field.Instance.activeGame) {
				Helpers.Instance.SetInactiveHelper (true);
			}
		}
        rg.eco.GameAnalytics.TrackEvent(rg.eco.GameAnalytics.TrackedEvent.SettingsGamePlay);
    }

	public void ShowCongratulationPopup ()
	{
		// This runs once: the flag must be 1 and the current game must be world 2, map 4. The flag
		// is zeroed and saved before the 2000 coins are granted, so a repeat call pays nothing.
		if (GameManager.Instance.CongratulationPopupShow == 1 && FieldData.Instance.gameJSON.world == 2 && FieldData.Instance.gameJSON.map == 4) {
			GameManager.Instance.CongratulationPopupShow = 0;
			PlayerPrefs.SetInt ("CongratulationPopupShow", GameManager.Instance.CongratulationPopupShow);
			PlayerPrefs.Save ();
			Coin.Instance.AddCoins (2000);
			SFX.CoinFalling ();
			SFX.MapUnlocked ();
			ShowPopup (PopupCongratulation);
		}
	}

	public void ShowExitPopup ()
	{
		if (Field.Instance.activeGame) {
			ShowPopup (PopupExit);
		}
	}

	public void ShowSettings ()
	{
		ShowPopup (PopupSettings);
		// The toggles are re-read from the stored preferences each time the settings popup opens.
		toggleMusic.isOn = Sound.GetMusic ();
		toggleSound.isOn = Sound.GetSound ();
		toggleVibro.isOn = Sound.GetVibro ();
		toggleGQuality.isOn = Sound.GetGQuality ();
	}

	public void LoadMainMenu ()
	{
        // Registers the best score for the current world and map before leaving. ChangePlanet does
        // the same but passes "ChooseWorld" as the second scene argument.
        LeaderboardsController.Instance.RegisterScoreOnLeaderboard(FieldData.Instance.gameJSON.LeaderboardName(), World.GetMaxScore(FieldData.Instance.gameJSON.world, FieldData.Instance.gameJSON.map));
        Fader.Instance.SetAnimObjectMaterial (FieldData.Instance.gameJSON.world);
		SetLastMap ();
		GameManager.Instance.LoadScene ("MainMenu", "MainMenu");
	}

	public void ChangePlanet ()
	{
        LeaderboardsController.Instance.RegisterScoreOnLeaderboard(FieldData.Instance.gameJSON.LeaderboardName(), World.GetMaxScore(FieldData.Instance.gameJSON.world, FieldData.Instance.gameJSON.map));
        Fader.Instance.SetAnimObjectMaterial (FieldData.Instance.gameJSON.world);
		SetLastMap ();
		GameManager.Instance.LoadScene ("MainMenu", "ChooseWorld");
	}

	/// <summary>
	/// The main menu's Continue button depends on the "LastMap" key written here.
	/// </summary>
	public void SetLastMap ()
	{
		GameManager.Instance.LastPlanet = FieldData.Instance.gameJSON.world;
		GameManager.Instance.LastMap = FieldData.Instance.gameJSON.map;
		PlayerPrefs.SetInt ("LastPlanet", GameManager.Instance.LastPlanet);
		PlayerPrefs.SetInt ("LastMap", GameManager.Instance.LastMap);
		PlayerPrefs.Save ();
	}

	public void ToggleMusic ()
	{
		// Passes the toggle's new state to Sound.SetPreferences with false as the third argument,
		// then plays a click. The three handlers below follow the same pattern.
		Sound.SetPreferences (OptionsType.Music, toggleMusic.isOn, false);
		Sound.PlaySound ("ClickMenu");
	}

	public void ToggleSound ()
	{
		Sound.SetPreferences (OptionsType.Sound, toggleSound.isOn, false);
		Sound.PlaySound ("ClickMenu");
	}

	public void ToggleVibro ()
	{
		Sound.SetPreferences (OptionsType.Vibro, toggleVibro.isOn, false);
		Sound.PlaySound ("ClickMenu");
	}

	public void ToggleGQuality ()
	{
		Sound.SetPreferences (OptionsType.GQuality, toggleGQuality.isOn, false);
		Sound.PlaySound ("ClickMenu");
	}

	public void SetExchangeValueText (int scoreToExchange)
	{
		// Coins equal the score times exchangeRate percent, rounded. For example, 1234 points at
		// 15 gives 185.1, which becomes 185. TotalCoinsValueCounterCoroutine reads this value.
		Score.Instance.addCoinsValue = Mathf.RoundToInt (scoreToExchange * Score.Instance.exchangeRate / 100f);
		ScoreValueText.text = scoreToExchange.ToString ();
		PercentValueText.text = string.Format ("{0}%", Score.Instance.exchangeRate);
	}

	/// <summary>
	/// Counts the shown total up from zero in steps of one twentieth of addCoinsValue, or 1 when
	/// that is 1 or less, updating every third frame. For 185, the step is 9, so the display goes
	/// 9, 18 … 180, and the 21st step (189) is clamped to 185. The loop ends there and stops the
	/// score-machine sound started in ShowPopup.
	/// </summary>
	IEnumerator TotalCoinsValueCounterCoroutine ()
	{
		int tempValue = 0;
		TotalValueText.text = "0";

		int delta = Score.Instance.addCoinsValue / 20;

		yield return null;
		while (tempValue < Score.Instance.addCoinsValue) {
			tempValue += delta <= 1 ? 1 : delta;
			if (tempValue <= Score.Instance.addCoinsValue) {
				TotalValueText.text = Mathf.Round (tempValue).ToString ();
			} else {
				TotalValueText.text = Score.Instance.addCoinsValue.ToString ();
			}
			yield return null;
			yield return null;
			yield return null;
		}
		SFX.ScoreMachineOff ();
	}
}
