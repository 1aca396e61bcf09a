using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

/// <summary>Jobs 7 and 8: helpers and game over.</summary>
public class HelpersTests
{
	[Fact]
	public void Helpers_WorkOnTheBoard_AtRisingPrices_ShortCoinsOfferTheStore()
	{
		using GameRun game = new GameRun();
		// Short of coins: the store opens over the no-money view; back waits for a purchase, then closes the store.
		List<string> first = new List<string>(Board.NewStage) { "tap MagicButton", "tap CloneButton", "show HelpersPopup", "tap BuyCoins",
			"tap Coins1000", "key escape", "show StorePopup/Title", "wait 1", "tap OK" };
		first.AddRange(Enumerable.Repeat("tap FreeVideo", 12));
		first.AddRange(new[] { "key escape", "wait 1", "show StorePopup", "show HelpersPopup/StoreButton", "show PopupExit", "quit" });
		string output = game.Run(first.ToArray());
		string noMoney = GameRun.Between(output, "HelpersPopup", "Escape");
		Assert.Contains("HelpersDescription \"You need more eCoins\"", noMoney);
		Assert.Contains("BuyCoins [BuyCoins]", noMoney);
		Assert.DoesNotContain("HuntButton", noMoney);
		Assert.Contains("Title \"Store\"", output);
		Assert.Equal(12, Regex.Matches(output, "Rewarded video played").Count);
		Assert.Contains("No such object: StorePopup\nStoreButton [StoreButton]", output);
		Assert.Contains("No such object: PopupExit", output);

		// A sun, three humans apart, a caterpillar, a burning cell, a sun over a flower, a flower.
		int[] cells = new int[42];
		cells[0] = 1; cells[2] = cells[4] = cells[30] = 5; cells[13] = 3; cells[40] = -2; cells[33] = 1; cells[39] = 2; cells[8] = 2;
		int[] burning = new int[42];
		burning[40] = 3;
		Board.Seed(game, f => { f["cell"] = Board.Array(cells); f["rocketFail"] = Board.Array(burning); });
		output = game.Run("wait 1", "tap Continue", "wait 3",
			"tap MagicButton", "tap HuntButton", "tap Cell0", "wait 0.2", "tap MagicButton", "wait 1.5", "show Cell0/Image", "show CoinText",
			"tap MagicButton", "tap FSButton", "tap Cell8", "wait 0.2", "tap MagicButton", "show CrosshairText", "key escape", "wait 1", "show CoinText",
			"tap MagicButton", "tap CloneButton", "tap Cell13", "wait 0.2", "tap MagicButton", "wait 1.5",
			"tap MagicButton", "tap MEButton", "tap Cell2", "wait 0.2", "tap MagicButton", "wait 5",
			"tap MagicButton", "tap FSButton", "tap Cell40", "wait 0.2", "tap MagicButton", "wait 4",
			"tap MagicButton", "tap SwapButton", "tap Cell33", "wait 0.2", "tap MagicButton", "tap Cell39", "wait 0.3", "tap MagicButton", "wait 3",
			"show Field", "show CoinText", "tap MagicButton", "show HelpersPopup", "tap CloneButton", "show HelpersDescription", "quit");
		Assert.Contains("Image [Unit0]\nCoinText \"1100\"", output);
		// The extinguisher refuses a cell that is not burning; cancelled, it costs nothing.
		Assert.Contains("CrosshairText \"Choose another target\"", output);
		Assert.Contains("CoinText \"1100\"\n", output.Substring(output.IndexOf("Choose another target", StringComparison.Ordinal)));
		string field = GameRun.Between(output, "\nField\n", "CoinText");
		Assert.Equal(2, Regex.Matches(field, @"Image \[Unit3\]").Count);
		Assert.DoesNotContain("Unit5", field);
		Assert.DoesNotContain("BlackHole", field);
		Assert.Matches(@"Cell33\n(    .*\n)*?    Image \[Unit2\]", field);
		Assert.Matches(@"Cell39\n(    .*\n)*?    Image \[Unit1\]", field);
		Assert.Matches(@"Cell8\n(    .*\n)*?    Image \[Unit2\]", field);
		Assert.Contains("CoinText \"150\"", output);
		string popup = GameRun.Between(output, "\nHelpersPopup", "HelpersDescription \"You need");
		foreach (string price in new[] { "ClonePrice \"300\"", "HuntPrice \"120\"", "MEPrice \"420\"", "FSPrice \"180\"", "SwapPrice \"240\"" })
		{
			Assert.Contains(price, popup);
		}
		Assert.Contains("\\\"DrEvil\\\",\\\"complete\\\":true", File.ReadAllText(Path.Combine(game.DataDir, "PlayerPrefs.json")));
	}

	[Fact]
	public void GameOver_VideoClearsAQuarterOnce_TryAgain_MenuKeepsTheBest()
	{
		using GameRun game = new GameRun();
		game.Run(Board.NewStage.Append("quit").ToArray());
		Board.Seed(game, Board.Full);
		string output = game.Run("wait 1", "tap Continue", "wait 3", "show GameOver", "tap VideoButton", "wait 1", "show GameOver", "show Field",
			"tap MagicButton", "key escape", "wait 1", "quit");
		Assert.Contains("VideoButton [VideoButton]", output);
		Assert.Contains("Rewarded video played", output);
		Assert.Contains("GameOver\nField\n", output);
		Assert.Equal(10, Regex.Matches(GameRun.Between(output, "\nField\n", "OpenMagic"), @"Image \[Unit0\]").Count);

		// Play goes on: a unit moves into a cell the video freed.
		int[] cells = Board.Cells(game);
		int to = Enumerable.Range(0, 36).First(i => cells[i] == 0 && cells[i + 6] > 0);
		output = game.Run("wait 1", "tap Continue", "wait 3", "show GameOver", "tap Cell" + (to + 6), "tap Cell" + to, "wait 3", "show Cell" + to + "/Image", "quit");
		Assert.DoesNotContain("GameOverPanel", output);
		Assert.Contains("Image [Unit" + cells[to + 6] + "]", output);

		Board.Seed(game, Board.Full);
		output = game.Run("wait 1", "tap Continue", "wait 3", "show GameOverPanel", "tap TryAgainButton", "wait 3", "show GameOver", "quit");
		Assert.Contains("TryAgainButton", output);
		Assert.DoesNotContain("VideoButton", output);
		Assert.DoesNotContain("GameOverPanel", output.Substring(output.IndexOf("TryAgainButton [", StringComparison.Ordinal)));
		Assert.InRange(Board.Cells(game).Count(c => c > 0), 1, 10);

		Board.Seed(game, f => { Board.Full(f); f["fullScore"] = 321; });
		output = game.Run("wait 1", "tap Continue", "wait 3", "tap GameOverMenuButton", "wait 3", "tap Play", "wait 1", "tap PopupFirst/Play", "wait 1", "show Stage1", "quit");
		Assert.Contains("Stage1 [Stage1]\n  Text \"321\"", output);
	}
}

/// <summary>A stage started as a new user does, and its saved field, which a test may set.</summary>
static class Board
{
	public static readonly string[] NewStage = { "wait 1", "tap Play", "wait 1", "tap PopupFirst/Play", "wait 1", "tap Stage1", "wait 3" };

	public static JsonArray Array(int[] values)
	{
		return new JsonArray(values.Select(v => (JsonNode)v).ToArray());
	}

	/// <summary>Every cell full and no two neighbours alike: (row + 2 * column) % 4 + 1.</summary>
	public static void Full(JsonObject field)
	{
		field["cell"] = Array(Enumerable.Range(0, 42).Select(i => 1 + (i / 6 + 2 * (i % 6)) % 4).ToArray());
	}

	public static void Seed(GameRun game, Action<JsonObject> edit, string key = "Difficulty0World0Map0")
	{
		string path = Path.Combine(game.DataDir, "PlayerPrefs.json");
		JsonObject prefs = JsonNode.Parse(File.ReadAllText(path)).AsObject();
		JsonObject value = JsonNode.Parse((string)prefs[key]).AsObject();
		edit(value);
		prefs[key] = value.ToJsonString();
		File.WriteAllText(path, prefs.ToJsonString());
	}

	public static int[] Cells(GameRun game)
	{
		int[] cells = null;
		Seed(game, f => cells = f["cell"].AsArray().Select(n => (int)n).ToArray());
		return cells;
	}
}
