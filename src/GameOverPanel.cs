/*
 * Ends a round: the panel starts hidden, and ShowPanel reveals it, stops the field's game and
 * offers the video button until videoViewed is set. WatchVideo plays an ad that clears cells if
 * online, or shows a popup. TryAgain and MainMenu register achievements, clear the stored field
 * and load a scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOverPanel : MonoBehaviour
{
	#region Singleton
	private static GameOverPanel _instance;
	public static GameOverPanel Instance { get { return _instance; } }

	private void Awake()
	{
		// The first instance wins; later copies are kept but never replace it.
		if (_instance == null)
			_instance = this;
	}
	#endregion
	public GameObject panel;
	[SerializeField] private Button buttonVideo;
	public bool videoViewed;
	private void Start (){
		panel.SetActive(false);
	}

	public void ShowPanel(){
		panel.SetActive(true);
		Field.Instance.activeGame = false;
		buttonVideo.gameObject.SetActive(!videoViewed);
		Sound.PlaySound ("GameOver");
	}

	public void WatchVideo(){
		if (GameManager.Instance.InternetConnected) {
			// ClearCellAfterVideo runs only inside the ad's completion callback.
			VideoADS.ShowVideo (() => {
				Field.Instance.ClearCellAfterVideo ();
			});
		} else {
			GameManager.Instance.SystemPopup.SetSystemPopupValue(GameManager.Instance.SystemPopup.AdsNA, 
				string.Format(TF.GetEcoText("NotAvailable"),TF.GetEcoText("CheckInternet")));
			GameManager.Instance.SystemPopup.ShowSystemPopup();
		}
	}


	public void TryAgain(){
		Achievements.RegisterAchievement ("ScholarEcologist");
		Achievements.RegisterAchievement ("MasterEcologist");
		Achievements.RegisterAchievement ("ExpertEcologist");
		FieldData.Instance.ClearCurrentField ();
		GameManager.Instance.LoadScene (string.Empty, null, null);
	}

	public void MainMenu(){
		Achievements.RegisterAchievement ("ScholarEcologist");
		Achievements.RegisterAchievement ("MasterEcologist");
		Achievements.RegisterAchievement ("ExpertEcologist");
		// The score is recorded on the main-menu path only; TryAgain skips it.
		World.RegisterScore (FieldData.Instance.gameJSON.world, FieldData.Instance.gameJSON.map, Score.Instance.fullScore);
		FieldData.Instance.ClearCurrentField ();
		GameManager.Instance.LoadScene ("MainMenu", null, null);

	}
}
