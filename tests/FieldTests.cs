/*
 * Each test reaches a field through the menus and plays taps. It then compares the field dumps,
 * condensed by Boards to one line each, with expected layouts, and checks sounds, score text and
 * the save left in prefs. Craft writes settings, every stage of the three worlds unlocked and a
 * saved field with its countdowns at 50. It returns the taps that open that stage and press
 * Continue. Several tests run the game again on the same data to see what a save restores.
 */
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using static GameRun;

/// <summary>Jobs 3, 4, 9, 17 and 18: choosing a stage, playing a field, the in-game menu, scenery,
/// focus and pause. Boards are written as "cell:unit ... / queue |fences".</summary>
public class FieldTests
{
	static readonly string[] Planets = { "Earth", "VegaE", "Sirius" };

	/// <summary>Writes a saved field (far-off disasters) with every stage unlocked, and continues it from
	/// ChooseWorld.</summary>
	static string[] Craft(GameRun game, int world, int map, string units, string queue, int difficulty = 0, string snake = "", bool last = true)
	{
		// World 1's board has 49 cells and the others 42. For "full", each cell i from 1 gets 1 +
		// 2×(i/6 % 2) + i % 2, so cells 1, 2 and 7 get 2, 1 and 4. Any other string is read as
		// flat index, value pairs, so "7:2 10:2" gives 7, 2, 10, 2.
		int size = world == 1 ? 49 : 42;
		// "full": every cell but 0 taken, no two neighbours alike in any world.
		IEnumerable<int> cells = units == "full" ? Enumerable.Range(1, size - 1).SelectMany(i => new[] { i, 1 + 2 * (i / 6 % 2) + i % 2 }) : units.Split(' ', ':').Select(int.Parse);
		string stages = "[" + string.Join(",", Enumerable.Repeat("{\"Unlocked\":true,\"maxScore\":0}", 5)) + "]";
		JsonObject prefs = new JsonObject
		{
			["SoundJSON"] = "{\"sound\":true,\"music\":true,\"vibro\":true,\"gQuality\":true,\"firstStart\":false}",
			["WorldJSON"] = "{\"world0\":" + stages + ",\"world1\":" + stages + ",\"world2\":" + stages + "}",
			["LastDificulty"] = difficulty,
		};
		// With last false, LastPlanet and LastMap stay unset, and the main menu's Continue starts
		// out not interactable, as the full-board test checks.
		if (last)
		{
			prefs["LastPlanet"] = world;
			prefs["LastMap"] = map;
		}
		game.Save("{\"fullScore\":500,\"nextCell\":[" + queue + "],\"snake\":[" + snake + "],\"tornado\":50,\"ufo\":50,\"earth\":50,\"meteorit\":50,\"armagedon\":50}",
			cells.ToArray(), [], prefs, "Difficulty" + difficulty + "World" + world + "Map" + map, size, true);
		return new[] { "wait 1", "tap Play", "wait 1", "tap " + Planets[world] + "/Stage" + (map + 1), "tap Panel/Continue", "wait 2" };
	}

	/// <summary>Each `show Field` of the output as "cell:unit ... / queue |fences".</summary>
	static List<string> Boards(string output)
	{
		List<string> boards = new List<string>();
		foreach (Match m in Regex.Matches(output, @"^Field\n((?:  .*\n)*)", RegexOptions.Multiline))
		{
			string dump = m.Groups[1].Value;
			// The lazily skipped four-space lines stay inside one cell's dump, since the next Cell
			// line has only two spaces. Only Unit numbers from 1 up match, so a cell without such
			// an Image line is left out.
			IEnumerable<string> cells = Regex.Matches(dump, @"^  Cell(\d+)\n(?:    .*\n)*?    Image \[Unit([1-9]\d*)\]", RegexOptions.Multiline)
				.Select(c => c.Groups[1] + ":" + c.Groups[2]);
			IEnumerable<string> queue = Regex.Matches(dump, @"^    NextCell\(Clone\) \[Unit(\d+)\]", RegexOptions.Multiline).Select(q => q.Groups[1].Value);
			// Fences are counted from the field's two-space lines, giving for example "7:2 10:2 /
			// 1,2,1,2,1 |3".
			boards.Add(string.Join(" ", cells) + " / " + string.Join(",", queue) + " |" + Regex.Matches(dump, "^  Fence", RegexOptions.Multiline).Count);
		}
		return boards;
	}

	[Fact]
	public void ChooseStage_TogglesSavedAsMask_NewStageShowsBoardAndQueue_SavedFieldOffersContinueOrNewGame()
	{
		using GameRun game = new GameRun();
		string[] open = { "wait 1", "tap Play", "tap PopupFirst/Play", "wait 1" };
		// Toggling Dragon and GreatMerger makes difficulty 5, which is saved as LastDificulty and
		// used in the save key.
		string output = game.Run(open, "show Earth", "tap Dragon", "tap GreatMerger", "tap Earth/Stage1", "wait 2", "show Field", "quit");
		Assert.Contains("Stage1 [Stage1]\n    Text \"Unlocked\"", output);
		string board = Assert.Single(Boards(output));
		Assert.Matches(@"^(\d+:[123] ){5}/ [123](,[123]){4} \|2$", board);
		Assert.Contains("\"LastDificulty\": 5", game.Prefs);
		Assert.Contains("Difficulty5World0Map0", game.Prefs);

		output = game.Run(open, "show Dragon", "show GreatMerger", "show Birth", "tap Earth/Stage1", "show ChooseWorld/Panel",
			"tap Panel/NewGame", "wait 2", "show Field", "quit");
		Assert.Contains("Dragon (on)\nGreatMerger (on)\nBirth (off)", output);
		Assert.Contains("Header \"Earth: Stage 1\"\n  Continue [Continue]\n    Text \"Continue\"\n  NewGame [NewGame]", output);
		// New Game discards the save: the game logs that it has no field data and deals another
		// board, with no 11 to 13 pieces on it.
		Assert.Contains("Not have field data JSON", output);
		Assert.NotEqual(board, Assert.Single(Boards(output)));
		Assert.DoesNotMatch(@"\[Unit1[123]\]", output);
	}

	[Fact]
	public void Move_GoesAlongAFreePath_FencesAndUnitsBlock_FourMergeAndScore_FivePiecesLand_SnakeCrawls()
	{
		using GameRun game = new GameRun();
		// Cell 0 fenced in by the snake, cell 30 walled in by units, three flowers around cell 16.
		string output = game.Run(Craft(game, 0, 0, "7:2 10:2 15:2 17:2 24:4 30:1 31:3 36:3 37:4", "1,2,1,2,1", 0,
			"{\"path\":[14,21,27,26,25,19],\"segments\":[{\"cellID\":0,\"position\":4},{\"cellID\":0,\"position\":8},{\"cellID\":0,\"position\":12}]}"),
			"show Field", "tap Cell7", "tap Cell0", "wait 0.5", "show FailMove", "wait 1", "tap Cell30", "tap Cell12", "wait 1", "tap Cell7",
			"tap Cell16", "wait 3", "show Field", "show ScoreText", "quit");
		// The merge move saved the field with the snake one edge on: it resumes as it was.
		Assert.Contains("\\\"step\\\":1", game.Prefs);
		// Appending keeps the board indexes across both runs: boards 0 and 1 come from the first
		// run, and 2 and 3 from the resumed one.
		output += game.Run(Continue, "show Field", "tap Cell16", "tap Cell40", "wait 3", "show Field", "quit");
		List<string> boards = Boards(output);
		Assert.Equal("7:2 10:2 15:2 17:2 24:4 30:1 31:3 36:3 37:4 / 1,2,1,2,1 |3", boards[0]);
		Assert.Contains("FailMove\n  TextFailMove \"No way!\"", output);
		// Cell 0 is ringed by the snake's three fences and cell 30 by units, so both tries are
		// refused with a vibration.
		Assert.Equal(2, Count(output, "Sound: wrongmove\nVibrate\n"));
		// Moving the 2 from 7 to 16 joins the 2s at 10, 15 and 17. The four merge into a 3 at 16,
		// scoring 64, and no pieces land.
		Assert.Equal("16:3 24:4 30:1 31:3 36:3 37:4 / 1,2,1,2,1 |3", boards[1]);
		Assert.Contains("ScoreText \"64\"", output);
		Assert.Equal(boards[1], boards[2]);
		// The non-merging move from 16 to 40 lands the five queued pieces, so six units become
		// eleven.
		Assert.Matches(@"^(\d+:\d+ ){11}/ \d+(,\d+){4} \|3$", boards[3]);
		Assert.Contains(" 40:3 ", boards[3]);
		Assert.Equal(2, Count(output, "Sound: snake"));
		Assert.Contains("\\\"step\\\":2", game.Prefs);
	}

	[Fact]
	public void EachWorld_HasItsNeighbours_AndItsScenery()
	{
		using GameRun game = new GameRun();
		// A unit in corner 0 cannot reach a near cell that is no neighbour; a sun moved next to the
		// other neighbours of a cell merges with all of them: six in hexagons, four in squares and rhombs.
		string[] boards = { "0:2 1:3 6:3 7:3 8:1 13:1 15:1 19:1 20:1 33:1", "0:2 1:3 7:3 17:1 23:1 25:1 45:1", "0:2 1:3 7:3 13:1 15:1 19:1 33:1" };
		// Each entry is: a near non-neighbour of cell 0, whose tap is refused, then a move from b
		// to c. In world 0, the cells 8, 13, 15, 19 and 20 around 14 are filled, so six units
		// merge for 192; the other worlds merge four for 32.
		string[] moves = { "2 33 14", "8 45 24", "6 33 14" };
		string[] scores = { "192", "32", "32" };
		int[] maps = { 0, 0, 2 };
		for (int w = 0; w < 3; w++)
		{
			string[] m = moves[w].Split(' ');
			string output = game.Run(Craft(game, w, maps[w], boards[w], "4,4,4,4,4"), "show CanvasBackground", "tap Cell0", "tap Cell" + m[0], "wait 1",
				"tap Cell" + m[1], "tap Cell" + m[2], "wait 3", "show Field", "show ScoreText", "quit");
			Assert.Contains("Vibrate", output);
			// Only world 0's board has cell 6 occupied; in every world the merge leaves a 2 at c.
			Assert.StartsWith("0:2 1:3 " + (w == 0 ? "6:3 " : "") + "7:3 " + m[2] + ":2 /", Assert.Single(Boards(output)));
			Assert.Contains("ScoreText \"" + scores[w] + "\"", output);
			string scene = "W" + w + "M" + maps[w];
			Assert.Contains("Music: World" + w + "Map" + maps[w], output);
			Assert.Contains("Background [Background" + scene + "]\n  BackgroundScroll [BackgroundScroll]\n  BackgroundMiddle [Middle" + scene + "]\n", output);
			// World 2 stage 3 has a clear sky.
			Assert.Equal(w < 2, output.Contains("  Clouds\n    CloudLayer [Clouds]\n    DownSnow\n    Snow\n"));
			Assert.Equal(w < 2, output.Contains("Snowflake(Clone) [Snowflake]"));
		}
	}

	[Fact]
	public void DifficultyFlags_GreatMergerTakesSix_DragonKeepsTheBoyScout_BirthSpawnsAfterAMerge_SecondChainBrings11To13()
	{
		using GameRun game = new GameRun();
		// Difficulty 4: the 1 from 40 joins five 1s around 14, the six merge into a 2, and nothing
		// lands.
		string output = game.Run(Craft(game, 0, 0, "8:1 13:1 15:1 19:1 20:1 40:1 22:2 29:2 35:2 39:2", "4,4,4,4,4", 4),
			"tap Cell40", "tap Cell14", "wait 3", "show Field", "tap Cell39", "tap Cell28", "wait 3", "show Field", "show ScoreText", "quit");
		List<string> boards = Boards(output);
		Assert.Equal("14:2 22:2 29:2 35:2 39:2 / 4,4,4,4,4 |0", boards[0]);
		// The four 2s at 22, 28, 29 and 35 do not merge; the move lands five pieces, giving ten
		// units.
		Assert.Matches(@"^(\d+:\d+ ){10}/", boards[1]);
		Assert.Matches(" 22:2 .*28:2 29:2 .*35:2 .*/", boards[1]);
		Assert.DoesNotContain("39:2", boards[1]);
		Assert.Contains("ScoreText \"192\"", output);

		output = game.Run(Craft(game, 0, 0, "8:5 13:5 15:5 33:5", "1,2,3,1,2", 3), "tap Cell33", "tap Cell14", "wait 3", "show Field", "show ScoreText", "quit");
		// Difficulty 3: four 5s become a 6 at 14 that stays instead of launching, and five pieces
		// of 1 to 3 appear beside it.
		Assert.Matches(@"^(\d+:[123] ){0,5}14:6 (\d+:[123] ){0,5}/ \d+(,\d+){4} \|0$", Assert.Single(Boards(output)));
		Assert.Matches(@"^(\d+:\d+ ){6}/", Assert.Single(Boards(output)));
		Assert.DoesNotContain("Sound: RocketWOw", output);
		Assert.Contains("ScoreText \"160\"", output);

		// Second-chain pieces merge and score too; each new board brings ten random pieces.
		output = game.Run(Craft(game, 0, 0, "8:11 13:11 15:11 33:11", "4,4,4,4,4", 8), "tap Cell33", "tap Cell14", "wait 3", "show Field", "show ScoreText",
			"tap GameMenuButton", "tap Restart", "wait 3", "show Field", "tap GameMenuButton", "tap Restart", "wait 3", "show Field", "quit");
		// Difficulty 8: four 11s merge into a 12 for 352 points, and no pieces land.
		Assert.Equal("14:12 / 4,4,4,4,4 |0", Boards(output)[0]);
		Assert.Contains("ScoreText \"352\"", output);
		// Once the restarts log a new board, 11 to 13 pieces show up among the random ones.
		Assert.Matches(@"\[Unit1[123]\]", After(output, "Not have field data"));
	}

	[Fact]
	public void GameMenu_SettingsToggle_MainMenuAndChangePlanet_ContinueResumesBoardSnakeAndQueue_AlsoAfterARestart()
	{
		using GameRun game = new GameRun();
		// Difficulty 1, with a snake of two segments and so two fences; the move from 7 to 0 lands
		// five pieces.
		string output = game.Run(Craft(game, 0, 0, "7:2 30:3", "1,2,3,1,2", 1,
			"{\"path\":[14,21,27,26,25,19],\"segments\":[{\"cellID\":19,\"position\":4},{\"cellID\":14,\"position\":8}]}"),
			"tap Cell7", "tap Cell0", "wait 3", "show Field", "tap GameMenuButton", "show PopupGameSettings", "tap Settings", "wait 1", "tap ToggleSound",
			"tap ToggleVibro", "show PopupSettings", "tap CloseSettings", "tap GameMenuButton", "wait 1", "tap Resume", "wait 1",
			"key escape", "show PopupExit", "tap ExitNo", "wait 1", "tap GameMenuButton", "tap ToMainMenu", "wait 2", "tap MainMenu/Continue", "wait 3", "show Field",
			"tap GameMenuButton", "tap ChangePlanet", "wait 2", "tap Earth/Stage1", "tap Panel/Continue", "wait 3", "show Field", "quit");
		List<string> boards = Boards(output);
		Assert.Matches(@"^0:2 (\d+:\d+ ){6}/ \d+(,\d+){4} \|2$", boards[0]);
		Assert.Equal(new[] { boards[0], boards[0] }, boards.Skip(1));
		Assert.Contains("Resume [Resume]\n    Text \"Resume\"\n  Settings [Settings]", output);
		Assert.Contains("ToggleMusic (on)\n  ToggleSound (off)\n  ToggleVibro (off)", output);
		Assert.Contains("PopupExit\n  Question \"Leave for the main menu?\"", output);
		Assert.DoesNotContain("No such object", output);
		Assert.Contains("\\\"step\\\":1", game.Prefs);

		// Sound was switched off in the first run and stays off, so no Sound line appears.
		output = game.Run("wait 1", "tap MainMenu/Continue", "wait 3", "show Field", "quit");
		Assert.Equal(boards[0], Assert.Single(Boards(output)));
		Assert.DoesNotContain("Sound:", output);

		// Restart right after a cancelled helper saved the field: the stage begins anew.
		game.Save(prefs: new JsonObject { ["Coin"] = 500 }, key: "Difficulty1World0Map0");
		// MagicButton and HuntButton are opened and dismissed before Restart, and Restart still
		// logs that there is no field data.
		output = game.Run(Continue, "tap MagicButton", "tap HuntButton", "tap GameMenuButton", "tap GameMenuButton", "tap Restart", "wait 3", "quit");
		Assert.Contains("Not have field data", output);
	}

	[Fact]
	public void FullBoard_EndsTheGame_FocusLossPausesPlay_PauseSavesTheLastStage()
	{
		using GameRun game = new GameRun();
		string[] start = Craft(game, 0, 0, "full", "1,2,3,1,2", 0, "", false);
		// While focus is off, the move from 1 to 0 does nothing. Once focus is back, it goes
		// through, and the board then ends the game. Pausing stores the stage, so Continue becomes
		// interactable.
		string output = game.Run(start.Take(1), "show MainMenu/Continue", start.Skip(1), "focus off", "tap Cell1", "tap Cell0", "wait 1", "focus on", "show Field",
			"tap Cell1", "tap Cell0", "wait 3", "show Field", "show GameOverPanel", "pause on", "pause off", "tap GameOverMenuButton", "wait 2",
			"show MainMenu/Continue", "tap Play", "wait 1", "show Earth/Stage1", "quit");
		List<string> boards = Boards(output);
		Assert.StartsWith("1:2 2:1 3:2 ", boards[0]);
		Assert.StartsWith("0:2 2:1 3:2 ", boards[1]);
		Assert.Contains("Game Over !!!", output);
		Assert.Contains("GameOverText \"Game over\"", output);
		Assert.Contains("Continue [Continue] (not interactable)", output);
		Assert.Contains("Continue [Continue]\n  Text", After(output, "Application on pause - True"));
		Assert.Contains("Stage1 [Stage1]\n  Text \"500\"", output);
	}
}
