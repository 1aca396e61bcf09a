/// <summary>Job 10: the store and ads.</summary>
public class StoreTests
{
	[Fact]
	public void Store_VideoGivesCoins_PurchaseIsUnpaid_BackWaitsForIt()
	{
		using GameRun game = new GameRun();
		// Two FreeVideo taps play two videos. Coins1000 is tapped while the Coins5000 purchase is
		// still loading and is ignored, and escape during loading keeps the store open.
		string output = game.Run("wait 1", "tap Store", "show ItemsList", "tap FreeVideo", "tap FreeVideo",
			"tap Coins5000", "tap Coins1000", "show StorePopup/Loading", "key escape", "show StorePopup/Balance", "wait 1",
			"show SystemPopup/Panel/Message", "show StorePopup/Balance", "tap OK",
			"net off", "tap FreeVideo", "show SystemPopup/Panel/Message", "net on", "key escape", "wait 1", "show StorePopup", "quit");
		Assert.Contains("Coins1000 [Coins1000]\n    Text \"1000 eCoins\"\n    Price \"$0.99\"", output);
		Assert.Contains("RemoveAds [RemoveAds]\n    Text \"Remove ads\"\n    Price \"$3.99\"", output);
		Assert.Equal(2, GameRun.Count(output, "Rewarded video played"));
		// While the purchase runs the loading shows and back leaves the store open; one purchase at a time.
		Assert.Contains("Loading [Loading]\n", output);
		Assert.DoesNotContain("No such object: StorePopup/", output);
		// From a fresh balance the two videos give 200, and the unpaid purchase adds nothing.
		Assert.Contains("Message \"5000 eCoins: Payment not completed\"\nBalance \"200\"", output);
		Assert.DoesNotContain("1000 eCoins: Payment", output);
		Assert.Contains("Message \"Not available. Check your internet connection.\"", output);
		Assert.Contains("No such object: StorePopup", output);
		// The balance is saved as well as shown.
		Assert.Contains("\"Coin\":200", game.Prefs.Replace(" ", ""));
	}

	[Fact]
	public void Banner_ShowsInPlayOnly_AndNotOnceAdsAreRemoved()
	{
		using GameRun game = new GameRun();
		// Leaving for the main menu hides the banner that the stage showed.
		string output = game.Run("wait 1", GameRun.ToStage, "show PanelAds", "tap GameMenuButton", "wait 1", "tap ToMainMenu", "wait 3", "quit");
		Assert.Contains("Ad banner shown\n", output);
		Assert.Contains("PanelAds [PanelAds]", output);
		Assert.Contains("Ad banner hidden", GameRun.After(output, "PanelAds ["));
		// Setting ads to false is merged into the saved settings object, keeping its other
		// members.
		game.Save("{\"ads\":false}", key: "SoundJSON");
		// Continue resumes the saved stage; ScoreText confirms play is showing while no banner
		// appears.
		output = game.Run(GameRun.Continue, "show PanelAds", "show ScoreText", "quit");
		Assert.Contains("ScoreText \"0\"", output);
		Assert.DoesNotContain("Ad banner shown", output);
		Assert.Contains("No such object: PanelAds", output);
	}
}
