/*
 * Stage selection page. Each of the three worlds has a button list showing lock state and best
 * score. Choosing a stage records the world and map in GameManager and packs the four difficulty
 * toggles into bit flags. It then writes a fresh GameJSON to PlayerPrefs and either loads GamePlay
 * or, when a saved field exists for that stage, opens a panel offering a new game or continue.
 * Difficulty is saved as "LastDificulty" and restored into the toggles on Start.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
public class UIPageChooseWorld : UIPageBase
{
	public GameObject panel;
	[SerializeField] Animator panelAnimator;
	[SerializeField] Text panelHeaderText;
	[SerializeField] Toggle toggleDragon;
	[SerializeField] Toggle toggleBirth;
	[SerializeField] Toggle toggleGreatMerger;
	[SerializeField] Toggle toggleSecondChain;
	[SerializeField] GameObject arrowHand;

	/// <summary>
	/// Bit flags: Dragon 1, Birth 2, GreatMerger 4, SecondChain 8.
	/// </summary>
	int difficulty;
	int world;
	int map;

	[SerializeField] List<Button> world0 = new List<Button> ();
	[SerializeField] List<Button> world1 = new List<Button> ();
	[SerializeField] List<Button> world2 = new List<Button> ();

	string fieldName = string.Empty;

	void Start ()
	{
		UpdateButtons ();
		GameManager.Instance.ChooseLastPlanet ();
		// Decodes the flags lowest bit first. For example, 10 gives Dragon off, Birth on,
		// GreatMerger off, SecondChain on.
		if (PlayerPrefs.HasKey ("LastDificulty")) {
			int dif = PlayerPrefs.GetInt ("LastDificulty");
			toggleDragon.isOn = (dif % 2 == 1);
			dif /= 2;
			toggleBirth.isOn = (dif % 2 == 1);
			dif /= 2;
			toggleGreatMerger.isOn = (dif % 2 == 1);
			dif /= 2;
			toggleSecondChain.isOn = (dif % 2 == 1);
		}
	}

	public override void OnPageShow ()
	{
		panel.SetActive (false);
		base.OnPageShow ();
	}

	void UpdateButtons ()
	{
        if (!World.isInited)
        {
            World.Init();
        }
        // The pointing hand is removed once the first world0 stage has a best score above 5000.
        if (World.json.world0[0].maxScore > 5000)
        {
            Destroy(arrowHand);
        }
		// All three button lists and json world arrays are indexed up to world0.Count, so each
		// needs at least that many entries.
		for (int i = 0; i < world0.Count; i++) {
			world0 [i].interactable = World.json.world0 [i].Unlocked;
			world0 [i].GetComponentInChildren<LockLevel> ().gameObject.SetActive (!World.json.world0 [i].Unlocked);
			// Locked buttons read "Locked". Unlocked buttons with a max score of 0 read
			// "Unlocked". Any other unlocked button shows its max score.
			world0 [i].GetComponentInChildren<Text> ().text = (World.json.world0 [i].Unlocked) ? ((World.json.world0 [i].Unlocked && World.json.world0 [i].maxScore == 0) ? TF.GetEcoText("Unlocked") : World.json.world0 [i].maxScore.ToString ()) : TF.GetEcoText("Locked");
			world1 [i].interactable = World.json.world1 [i].Unlocked;
			world1 [i].GetComponentInChildren<LockLevel> ().gameObject.SetActive (!World.json.world1 [i].Unlocked);
			world1 [i].GetComponentInChildren<Text> ().text = (World.json.world1 [i].Unlocked) ? ((World.json.world1 [i].Unlocked && World.json.world1 [i].maxScore == 0) ? TF.GetEcoText("Unlocked") : World.json.world1 [i].maxScore.ToString ()) : TF.GetEcoText("Locked");
			world2 [i].interactable = World.json.world2 [i].Unlocked;
			world2 [i].GetComponentInChildren<LockLevel> ().gameObject.SetActive (!World.json.world2 [i].Unlocked);
			world2 [i].GetComponentInChildren<Text> ().text = (World.json.world2 [i].Unlocked) ? ((World.json.world2 [i].Unlocked && World.json.world2 [i].maxScore == 0) ? TF.GetEcoText("Unlocked") : World.json.world2 [i].maxScore.ToString ()) : TF.GetEcoText("Locked");
		}
	}

	public void ChangeDifficulty ()
	{
		Difficalty ();
		PlayerPrefs.SetInt ("LastDificulty", difficulty);
		PlayerPrefs.Save ();
	}

	public void ChooseCircleWorld (int num = 0)
	{
		world = 0;
		map = num;
		GameManager.Instance.SetCurrentWorld (world, map);
		Difficalty ();
		SetPanelHeaderText (world, map);
		Fader.Instance.SetAnimObjectMaterial (world);
		LoadGamePlay ();
	}

	public void ChooseSquareWorld (int num = 0)
	{
		world = 1;
		map = num;
		GameManager.Instance.SetCurrentWorld (world, map);
		Difficalty ();
		SetPanelHeaderText (world, map);
		Fader.Instance.SetAnimObjectMaterial (world);
		LoadGamePlay ();
	}

	public void ChooseRombusWorld (int num = 0)
	{
		world = 2;
		map = num;
		GameManager.Instance.SetCurrentWorld (world, map);
		Difficalty ();
		SetPanelHeaderText (world, map);
		Fader.Instance.SetAnimObjectMaterial (world);
		LoadGamePlay ();
	}

	/// <summary>
	/// Each branch ends up adding its flag, so the result is the plain sum. For example, Dragon
	/// plus GreatMerger gives 5.
	/// </summary>
	void Difficalty ()
	{
		difficulty = 0;
		if (toggleDragon.isOn) {
			difficulty = 1;
		}
		if (toggleBirth.isOn) {
			difficulty = difficulty == 0 ? 2 : difficulty + 2;
		}
		if (toggleGreatMerger.isOn) {
			difficulty = difficulty == 0 ? 4 : difficulty + 4;
		}
		if (toggleSecondChain.isOn) {
			difficulty = difficulty == 0 ? 8 : difficulty + 8;
		}
	}

	void LoadGamePlay ()
	{
		// Any stored GameJSON is replaced by one holding only the chosen difficulty, world and
		// map.
		PlayerPrefs.DeleteKey ("GameJSON");
		GameJSON gameJSON = new GameJSON ();
		gameJSON.difficulty = difficulty;
		gameJSON.world = world;
		gameJSON.map = map;
		string gameJson = JsonConvert.SerializeObject (gameJSON);
		PlayerPrefs.SetString ("GameJSON", gameJson);
		PlayerPrefs.Save ();

		// The key from FieldName marks a saved field for this stage. Its presence decides between
		// the panel and a direct load.
		fieldName = gameJSON.FieldName();
		if (PlayerPrefs.HasKey (fieldName)) {
			// Открываем панельку.
			ShowPanel ();
		} else {
			GameManager.Instance.LoadScene ("GamePlay");
		}
	}

	void SetPanelHeaderText (int world, int map)
	{
		string worldName = string.Empty;
		switch (world) {
		case 0:
			worldName = ScriptLocalization.Get ("Earth");
			break;
		case 1:
			worldName = ScriptLocalization.Get ("VegaE");
			break;
		case 2:
			worldName = ScriptLocalization.Get ("Sirius");
			break;
		}
		// The map is shown 1-based, so world 1, map 2 reads as the VegaE name, then Stage 3.
		panelHeaderText.text = string.Format ("{0}: " + ScriptLocalization.Get ("Stage") + " {1}", worldName, map + 1);
	}

	void ShowPanel ()
	{
		SFX.OpenMenu();
		if (panelAnimator != null) {
			panel.SetActive (true);
			panelAnimator.Play ("CW_OpenPopup"); 
		} else {
			panel.SetActive (true);
		}
	}

	/// <summary>
	/// Deletes the saved field for the stage chosen last, then loads GamePlay. ContinueGame keeps
	/// that save.
	/// </summary>
	public void StartNewGame ()
	{
		PlayerPrefs.DeleteKey (fieldName);
		PlayerPrefs.Save ();
		GameManager.Instance.LoadScene ("GamePlay");
	}

	public void ContinueGame ()
	{
		GameManager.Instance.LoadScene ("GamePlay");
        rg.eco.GameAnalytics.TrackEvent(rg.eco.GameAnalytics.TrackedEvent.ContinueCounter);
	}

	/// <summary>
	/// The Choose call may itself load GamePlay or open the panel. GamePlay is requested afterwards
	/// on every path, including when LastPlanet is outside 0 to 2.
	/// </summary>
	public void ContinueLastGame ()
	{
		switch (GameManager.Instance.LastPlanet) {
		case 0:
			ChooseCircleWorld (GameManager.Instance.LastMap);
			break;
		case 1:
			ChooseSquareWorld (GameManager.Instance.LastMap);
			break;
		case 2:
			ChooseRombusWorld (GameManager.Instance.LastMap);
			break;
		}
		GameManager.Instance.LoadScene ("GamePlay");
	}

	public void HidePanel ()
	{
		SFX.CloseMenu();
		if (panelAnimator != null) {
			panelAnimator.Play ("CW_ClosePopup");
			StartCoroutine (HidePanelCorotine (panelAnimator));
		} else {
			panel.SetActive (false);
		}
	}

	IEnumerator HidePanelCorotine (Animator anim)
	{
		// Waits one frame so the close state is current before reading its clip length.
		yield return null;
		yield return new WaitForSeconds (anim.GetCurrentAnimatorStateInfo (0).length);
		panel.SetActive (false);
	}
}
