/// <summary>Jobs 1, 2 and 16: the start, the main menu's pages and the settings.</summary>
public class MainMenuTests
{
	[Fact]
	public void Start_ShowsMainMenu_SavesDefaults_StartsAdNetwork()
	{
		using GameRun game = new GameRun();
		// A new GameRun's folder has no PlayerPrefs.json, so the Prefs checks read what this first
		// run wrote.
		string output = game.Run("show MainMenu", "quit");
		Assert.Contains("Ad network started", output);
		Assert.Contains("Continue [Continue] (not interactable)", output);
		Assert.Contains("SoundJSON", game.Prefs);
		// firstStart lives in an object kept as JSON text under a key, so its quotes show up
		// escaped in the file text.
		Assert.Contains("\\\"firstStart\\\":true", game.Prefs);
	}

	[Fact]
	public void Pages_OpenFromTheMenu_AndTheBackKeyReturns_ThenExitQuits()
	{
		using GameRun game = new GameRun();
		// With a Twitter user set, the first Twitter tap signs in and the later one signs out; the
		// final Prefs check depends on that logout.
		game.Env["GAME_TWITTER_USER"] = "annlee";
		// Options tapped again as the menu fades out: the page shown stays.
		string output = game.Run("wait 1", "tap Options", "wait 1.05", "tap MainMenu/Options", "wait 2", "tap SocialPanel/Twitter", "wait 2", "tap Pages/Options/Back", "wait 1",
			"tap Play", "show PopupFirst", "tap PopupFirst/Tutorial", "wait 1", "show Pages/Tutorial",
			"tap PlayTutorial", "wait 1", "show Earth", "key escape", "wait 1",
			"tap About", "wait 1", "tap WWW", "tap Mail", "key escape", "wait 1",
			"tap Achievements", "wait 1", "show Pages/Achievements/TestAchievement", "key escape", "wait 1",
			"tap Recommend", "wait 1", "show Pages/Recomended/Invite", "key escape", "wait 1",
			"tap Options", "wait 1", "tap SocialPanel/Twitter", "wait 1", "key escape", "wait 1",
			"show Pages/MainMenu/Play", "key escape", "wait 1", "show PopupExit/Question", "tap PopupExit/Yes", "show MainMenu");
		Assert.Contains("Welcome \"First time here? The tutorial shows how to play.\"", output);
		Assert.Contains("Rules \"Move a unit to a free cell.", output);
		Assert.Contains("Stage1 [Stage1]\n    Text \"Unlocked\"", output);
		Assert.Contains("Stage2 [Stage2] (not interactable)\n    Text \"Locked\"\n    LockLevel", output);
		Assert.Contains("Open URL: https://game.example/", output);
		Assert.Contains("Open URL: mailto:support@game.example", output);
		Assert.Contains("Text \"Reset\"", output);
		Assert.Contains("Text \"Invite friends\"", output);
		Assert.Contains("Play [Play]\n  Text \"Play\"", output);
		Assert.DoesNotContain("No such object", output);
		string afterYes = GameRun.After(output, "Question \"");
		// Nothing after the exit question prints MainMenu, so the last `show MainMenu` never ran
		// because Yes had already ended the game.
		Assert.DoesNotContain("MainMenu\n", afterYes);
		// Yes quits as `quit` does: the logout's cleared name was saved.
		Assert.Contains("\"TwitterUserName\":\"\"", game.Prefs.Replace(" ", ""));
	}

	[Fact]
	public void Settings_AreSavedAndApplied_AndComeBackAfterARestart()
	{
		using GameRun game = new GameRun();
		string first = game.Run("wait 1", "tap Options", "wait 1", "tap ToggleSound", "tap ToggleVibro", "tap Pages/Options/Back", "wait 1", "quit");
		// The output must contain "Sound: OpenMenu"; otherwise LastIndexOf gives -1 and Substring
		// throws. After the last menu sound, the Back tap made no click.
		Assert.DoesNotContain("Sound: ClickMenu", first.Substring(first.LastIndexOf("Sound: OpenMenu", StringComparison.Ordinal)));
		// This second run reuses the same folder, so the toggles come from the saved settings.
		string second = game.Run("wait 1", "tap Options", "wait 1", "show Pages/Options", "quit");
		Assert.Contains("ToggleMusic (on)\n  ToggleSound (off)\n  ToggleVibro (off)\n  ToggleGQuality (on)", second);
		// With sound off from the start, this run plays no sound at all.
		Assert.DoesNotContain("Sound:", second);
	}
}
