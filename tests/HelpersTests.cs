/*
 * Drives the game through GameRun to check the helpers popup and the game-over view, seeding
 * boards with Save between runs. Each test runs the game several times on one data folder, so each
 * run starts from the prefs that the last run or Save left. Assertions read the printed `show`
 * trees, cut out with Between and After, and read the saved field through Saved.
 */
using static GameRun;

/// <summary>Jobs 7 and 8: helpers and game over.</summary>
public class HelpersTests
{
	/// <summary>Every cell full and no two neighbours alike: (row + 2 * column) % 4 + 1.</summary>
	static readonly int[] Full = Enumerable.Range(0, 42).SelectMany(i => new[] { i, 1 + (i / 6 + 2 * (i % 6)) % 4 }).ToArray();

	[Fact]
	public void Helpers_WorkOnTheBoard_AtRisingPrices_ShortCoinsOfferTheStore()
	{
		using GameRun game = new GameRun();
		// Short of coins: the store opens over the no-money view; its free videos pay for the helpers below.
		string output = game.Run("wait 1", ToStage, "tap MagicButton", "tap CloneButton", "show HelpersPopup", "tap BuyCoins",
			"show StorePopup/Title", Enumerable.Repeat("tap FreeVideo", 12), "quit");
		// The slice runs up to the store's Title show, so it holds only the popup's no-money view.
		string noMoney = Between(output, "HelpersPopup", "Title");
		Assert.Contains("HelpersDescription \"You need more eCoins\"", noMoney);
		Assert.Contains("Text \"Get eCoins\"", noMoney);
		Assert.DoesNotContain("HuntButton", noMoney);
		Assert.Contains("Title \"Store\"", output);

		// A sun, three humans apart, a caterpillar, a burning cell, a sun over a flower, a flower.
		game.Save(cells: new[] { 0, 1, 2, 5, 4, 5, 30, 5, 13, 3, 33, 1, 39, 2, 8, 2 }, burning: new[] { 40, 3 });
		output = game.Run(Continue,
			"tap MagicButton", "tap HuntButton", "tap Cell0", "wait 0.2", "tap MagicButton", "wait 1.5", "show Cell0/Image", "show CoinText",
			"tap MagicButton", "tap FSButton", "tap Cell8", "wait 0.2", "tap MagicButton", "show CrosshairText", "key escape", "wait 1", "show CoinText",
			"tap MagicButton", "tap CloneButton", "tap Cell13", "wait 0.2", "tap MagicButton", "wait 1.5",
			"tap MagicButton", "tap MEButton", "tap Cell2", "wait 0.2", "tap MagicButton", "wait 5",
			"tap MagicButton", "tap FSButton", "tap Cell40", "wait 0.2", "tap MagicButton", "wait 4",
			"tap MagicButton", "tap SwapButton", "tap Cell33", "wait 0.2", "tap MagicButton", "tap Cell39", "wait 0.3", "tap MagicButton", "wait 3",
			"show Field", "show CoinText", "tap MagicButton", "show HelpersPopup", "tap CloneButton", "show HelpersDescription", "quit");
		// Hunting the sun on Cell0 leaves that cell empty (Unit0), and the coin count shown right
		// after is 1100.
		Assert.Contains("Image [Unit0]\nCoinText \"1100\"", output);
		// The extinguisher refuses a cell that is not burning; cancelled, it costs nothing.
		Assert.Contains("CrosshairText \"Choose another target\"", output);
		Assert.Contains("CoinText \"1100\"\n", After(output, "Choose another target"));
		// The field slice stops at the CoinText show that follows the swap.
		string field = Between(output, "\nField\n", "CoinText");
		// Cloning Cell13 gives a second caterpillar, and no human (Unit5) remains.
		Assert.Equal(2, Count(field, "Image [Unit3]"));
		Assert.DoesNotContain("Unit5", field);
		Assert.DoesNotContain("BlackHole", field);
		// The swap exchanged Cells 33 and 39.
		Assert.Matches(@"Cell33\n(    .*\n)*?    Image \[Unit2\]", field);
		Assert.Matches(@"Cell39\n(    .*\n)*?    Image \[Unit1\]", field);
		// Cell8 keeps its flower because the extinguisher refused it.
		Assert.Matches(@"Cell8\n(    .*\n)*?    Image \[Unit2\]", field);
		Assert.Contains("CoinText \"150\"", output);
		// The last popup shows at 150 coins, below every price, so its slice ends at the no-money
		// description.
		string popup = Between(output, "\nHelpersPopup", "HelpersDescription \"You need");
		foreach (string price in new[] { "ClonePrice \"300\"", "HuntPrice \"120\"", "MEPrice \"420\"", "FSPrice \"180\"", "SwapPrice \"240\"" })
		{
			Assert.Contains(price, popup);
		}
		// PlayerPrefs keeps each object as JSON text, so its quotes appear escaped in the file.
		Assert.Contains("\\\"DrEvil\\\",\\\"complete\\\":true", game.Prefs);
	}

	[Fact]
	public void GameOver_VideoClearsAQuarterOnce_TryAgain_MenuKeepsTheBest()
	{
		using GameRun game = new GameRun();
		// This first run creates the saved field that Save then fills.
		game.Run("wait 1", ToStage, "quit");
		game.Save(cells: Full);
		string output = game.Run(Continue, "show GameOver", "tap VideoButton", "wait 1", "show GameOver", "show Field", "quit");
		Assert.Contains("Text \"Watch a video to free cells\"", output);
		Assert.Contains("Rewarded video played", output);
		Assert.Contains("GameOver\nField\n", output);
		// The video empties a quarter of the 42 cells, rounded down to 10.
		Assert.Equal(10, Count(After(output, "\nField\n"), "Image [Unit0]"));
		Assert.True((bool)game.Saved()["videoViewed"]);

		// Play goes on: a unit moves into a cell the video freed (with no pieces queued, none lands to merge with it).
		int[] cells = List(game.Saved(), "cell");
		// Stopping at 35 keeps i + 6 inside the 42 cells; the unit one row on is moved into the
		// empty cell.
		int to = Enumerable.Range(0, 36).First(i => cells[i] == 0 && cells[i + 6] > 0);
		// With nextCell empty, no new piece lands, so the moved unit stays where the check looks.
		game.Save("{\"nextCell\":[]}");
		output = game.Run(Continue, "show GameOver", "tap Cell" + (to + 6), "tap Cell" + to, "wait 3", "show Cell" + to + "/Image", "quit");
		Assert.DoesNotContain("GameOverPanel", output);
		Assert.Contains("Image [Unit" + cells[to + 6] + "]", output);

		// Save merges into the saved field, so videoViewed stays true and the video is not offered
		// again.
		game.Save(cells: Full);
		output = game.Run(Continue, "show GameOverPanel", "tap TryAgainButton", "wait 3", "show GameOver", "quit");
		Assert.Contains("Text \"Try again\"", output);
		Assert.DoesNotContain("VideoButton", output);
		Assert.DoesNotContain("GameOverPanel", After(output, "Try again"));
		// Try again restarts with a board holding 1 to 10 pieces.
		Assert.InRange(List(game.Saved(), "cell").Count(c => c > 0), 1, 10);

		// fullScore is kept with the field and shows on Stage1 in the menu.
		game.Save("{\"fullScore\":321}", Full);
		output = game.Run(Continue, "tap GameOverMenuButton", "wait 3", "tap Play", "wait 1", "tap PopupFirst/Play", "wait 1", "show Stage1", "quit");
		Assert.Contains("Stage1 [Stage1]\n  Text \"321\"", output);
	}
}
