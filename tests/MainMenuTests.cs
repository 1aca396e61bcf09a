/// <summary>Jobs 1, 2 and 16: the start, the main menu's pages and the settings.</summary>
public class MainMenuTests
{
	[Fact]
	public void Start_ShowsMainMenu_SavesDefaults_StartsAdNetwork()
	{
		using GameRun game = new GameRun();
		string output = game.Run("show MainMenu", "quit");
		Assert.Contains("Ad network started", output);
		Assert.Contains("Continue [Continue] (not interactable)", output);
		string prefs = File.ReadAllText(Path.Combine(game.DataDir, "PlayerPrefs.json"));
		Assert.Contains("SoundJSON", prefs);
		Assert.Contains("\\\"firstStart\\\":true", prefs);
	}
}
