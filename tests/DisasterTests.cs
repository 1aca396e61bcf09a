/*
 * Each test writes a saved field with SaveField, resumes it with Continue and plays a turn or a
 * merge. It then checks the printed sounds and object dumps and reads back the field the game
 * saved. SaveField sets every countdown to 9 and appends the test's extra members after them; the
 * first counters shown prove that the later values take effect. Adjacent gives world 0's
 * neighbourhood, so tests can check where units went without fixing random choices.
 */
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using static GameRun;

/// <summary>Jobs 5 and 6: disasters strike when their countdowns end and alarms warn; rockets count
/// toward the next stage, turn the score into coins, and a failed one leaves a burning cell. Each
/// run resumes a saved field with Continue; without queued pieces a turn adds none.</summary>
public class DisasterTests
{
	/// <summary>
	/// Moves the unit saved in cell 40 to cell 41, which every board here leaves empty, completing
	/// one turn.
	/// </summary>
	static readonly string[] Turn = { "tap Cell40", "tap Cell41" };

	/// <summary>Saves a field of world w, map m: cells and burning cells as index, value pairs, the
	/// rest empty; extra adds FieldDataJSON members.</summary>
	static void SaveField(GameRun game, string extra, int[] cells, int[] burning = null, int w = 0, int m = 0)
	{
		// Cells and burning cells go in as index, value pairs; the save key and LastPlanet,
		// LastMap follow w and m, so w 2, m 4 gives Difficulty0World2Map4, which the last test
		// reads back.
		game.Save("{\"score\":1000,\"tornado\":9,\"ufo\":9,\"earth\":9,\"meteorit\":9,\"armagedon\":9" + extra + "}", cells, burning ?? [],
			new JsonObject { ["GameJSON"] = "{\"difficulty\":0,\"world\":" + w + ",\"map\":" + m + "}", ["LastPlanet"] = w, ["LastMap"] = m },
			"Difficulty0World" + w + "Map" + m, fresh: true);
	}

	/// <summary>Neighbours on the hexagonal board of world 0: odd columns sit half a row higher.</summary>
	static bool Adjacent(int a, int b)
	{
		// Row is index / 6 and column index % 6; a % 2 equals the column's parity because six is
		// even. So 14 and 21 are neighbours, and 14 and 9 are not.
		int dr = b / 6 - a / 6, dc = Math.Abs(b % 6 - a % 6);
		return dc == 0 ? Math.Abs(dr) == 1 : dc == 1 && (dr == 0 || dr == (a % 2 == 0 ? 1 : -1));
	}

	static int Number(string output, string text)
	{
		// Reads the first number quoted after text; with no match int.Parse gets an empty string
		// and throws, which fails the test.
		return int.Parse(Regex.Match(output, text + " \"(\\d+)\"").Groups[1].Value);
	}

	[Fact]
	public void Job5_TheCountdownAtZeroStrikes_AndIsArmedAgain_TheOthersTick_TheArmageddonAlarmGoesOn()
	{
		using GameRun game = new GameRun();
		int[] units = { 0, 1, 7, 2, 20, 3, 33, 7, 40, 4 };
		SaveField(game, ",\"tornado\":1,\"earth\":3,\"meteorit\":4,\"ufo\":5,\"armagedon\":0", units);
		// Moves tried while the tornado's units fly are refused.
		string output = game.Run(Continue, "show Disasters", "show Alarms", Turn, "wait 1.5", "tap Cell0", "tap Cell13", "tap Cell7", "tap Cell13",
			"tap Cell20", "tap Cell13", "tap Cell33", "tap Cell13", "wait 1.5", "show Disasters", "show Alarms", "quit");
		Assert.Contains("TornadoCounter \"1\"\n  EarthCounter \"3\"\n  MeteoritCounter \"4\"\n  UfoCounter \"5\"\n  ArmagedonCounter \"3\"\nNo such object: Alarms", output);
		// strike is the output after the tornado sound, so the checks below see only the strike
		// and what follows it.
		string strike = After(output, "Sound: Tornado\n");
		Assert.Equal(3, Count(strike, "Sound: TornadoGet"));
		Assert.DoesNotContain("Sound: targetClick", strike);
		// No humans on the board yet, so the UFO's countdown waits.
		Assert.Contains("TornadoCounter \"10\"\n  EarthCounter \"2\"\n  MeteoritCounter \"3\"\n  UfoCounter \"5\"\n  ArmagedonCounter \"2\"\nAlarms [ArmagedonAlarm]", strike);
		Assert.Contains("Sound: alarmArmagedon", strike);

		JsonNode saved = game.Saved();
		int[] cells = List(saved, "cell");
		// After the turn, units sit at 0, 7, 20, 33 and 41. Three of those cells emptied, yet all
		// five values remain, so the tornado set three units down elsewhere rather than removing
		// them.
		Assert.Equal(3, new[] { 0, 7, 20, 33, 41 }.Count(i => cells[i] == 0));
		Assert.Equal(new[] { 1, 2, 3, 4, 7 }, cells.Where(n => n != 0).OrderBy(n => n));
		Assert.Equal(10, (int)saved["tornado"]);
		Assert.Equal(-1, (int)saved["armagedon"]);
	}

	[Fact]
	public void Earthquake_MovesFourUnitsIntoNeighbouringEmptyCells_AndKnocksEveryFence()
	{
		using GameRun game = new GameRun();
		int[] units = { 0, 1, 7, 2, 20, 3, 30, 4, 33, 7, 40, 12 };
		SaveField(game, ",\"earth\":1,\"snake\":[{\"path\":[14,21,27,26,25,19],\"length\":2}]", units);
		// Index 10 holds the cell of unit 12, which Turn moves from 40 to 41, so the loop below
		// compares against positions after the move.
		units[10] = 41;
		string output = game.Run(Continue, "show Fence(Clone)", Turn, "wait 3", "show Fence(Clone)", "show Disasters", "quit");
		string quake = After(output, "Sound: quake");
		Assert.Contains("Fence(Clone)\n  FenceImage [Fence]", output);
		Assert.Contains("No such object: Fence(Clone)", quake);
		Assert.Contains("EarthCounter \"15\"", quake);

		int[] cells = List(game.Saved(), "cell");
		int moved = 0;
		for (int i = 0; i < units.Length; i += 2)
		{
			// Every unit value is distinct, so a cell no longer holding its value marks a moved
			// unit, whose value must then sit in a neighbour of its old cell.
			if (cells[units[i]] != units[i + 1])
			{
				moved++;
				Assert.Contains(Enumerable.Range(0, 42), j => cells[j] == units[i + 1] && Adjacent(units[i], j));
			}
		}
		Assert.Equal(4, moved);
		Assert.Equal(units.Where((v, i) => i % 2 == 1).OrderBy(n => n), cells.Where(n => n != 0).OrderBy(n => n));
	}

	[Fact]
	public void Meteorites_BurnTheCellsTheyHit_BurningCellsCoolEachTurnAndRenewAtZero_ArmageddonStrikesSeveral()
	{
		using GameRun game = new GameRun();
		int[] units = { 0, 1, 7, 2, 20, 3, 33, 7, 40, 4 };
		int[] after = { 0, 7, 20, 33, 41 };
		SaveField(game, ",\"meteorit\":1", units, new[] { 3, 2, 10, 1 });
		string output = game.Run(Continue, "show Cell3", "show Cell10", Turn, "wait 3", "show Cell3", "show Cell10", "show Disasters", "quit");
		Assert.Contains("Sound: cellInFire", output);
		// Two burning cells shown before the turn and cell 3 shown after it make three BlackHole
		// lines; by then cell 10 has renewed.
		Assert.Equal(3, Count(output, "  BlackHole\n"));
		Assert.Contains("Sound: cellRenew", output);
		Assert.Contains("Sound: meteoritBoom", output);
		Assert.Contains("MeteoritCounter \"12\"", output);
		JsonNode saved = game.Saved();
		int[] cells = List(saved, "cell"), fire = List(saved, "rocketFail");
		// Cell 3 cooled from 2 to 1 and still burns (-2); cell 10 reached zero and is empty again.
		Assert.Equal((-2, 1), (cells[3], fire[3]));
		Assert.Equal((0, 0), (cells[10], fire[10]));
		// One meteorite struck a unit: four of the five occupied cells keep theirs, and the fifth
		// burns at 4.
		Assert.Equal(4, after.Count(i => cells[i] > 0));
		Assert.Single(after, i => cells[i] == -2 && fire[i] == 4);

		// The armageddon alarm is on from the save; the meteorites fall when its last turn ends.
		SaveField(game, ",\"armagedon\":-2", units.Concat(new[] { 30, 12 }).ToArray());
		output = game.Run(Continue, "show Alarms", Turn, "wait 3", "show Disasters", "show Alarms", "quit");
		Assert.Contains("Alarms [ArmagedonAlarm]", output);
		string strike = After(output, "Sound: meteoritBoom");
		Assert.Contains("ArmagedonCounter \"43\"", strike);
		Assert.Contains("No such object: Alarms", strike);
		saved = game.Saved();
		cells = List(saved, "cell");
		fire = List(saved, "rocketFail");
		Assert.Equal(5, after.Append(30).Count(i => cells[i] == -2 && fire[i] == 4));
		Assert.Equal(40, (int)saved["armagedon"]);
	}

	[Fact]
	public void Ufo_LandsTakesAHumanNextToItAndFliesOff_HoldingMovesMeanwhile_AndMergedAliensMakeOne()
	{
		using GameRun game = new GameRun();
		// Humans everywhere but a bird and two empty cells: the full-board alarm is on.
		int[] humans = Enumerable.Range(1, 39).SelectMany(i => new[] { i, 5 }).ToArray();
		// After Turn, cells 0 and 40 are the only empty ones, which is why the taken human must
		// neighbour one of them.
		SaveField(game, ",\"ufo\":1,\"mayUfoPut\":true", humans.Concat(new[] { 40, 4 }).ToArray());
		string output = game.Run(Continue, "show Alarms", Turn,
			"wait 1.8", "tap Cell41", "tap Cell40", "wait 2", "tap Cell41", "show Disasters", "wait 1", "quit");
		Assert.Contains("Alarms [GameOverAlarm]", output);
		// The UFO's stay runs from its landing sound to humanBack. The bird tapped in that span
		// gives no Bird sound, and the tap after it does.
		int ufo = output.IndexOf("Sound: Ufo", StringComparison.Ordinal), gone = output.IndexOf("Sound: humanBack", StringComparison.Ordinal);
		Assert.Contains("Sound: ufoTake", output.Substring(ufo, gone - ufo));
		Assert.DoesNotContain("Sound: Bird", output.Substring(ufo, gone - ufo));
		Assert.Contains("Sound: Bird", output.Substring(gone));
		Assert.Contains("UfoCounter \"20\"", output);
		JsonNode saved = game.Saved();
		int[] cells = List(saved, "cell");
		Assert.Equal(38, cells.Count(n => n == 5));
		Assert.Equal(4, cells[41]);
		Assert.Contains(Enumerable.Range(1, 39), h => cells[h] == 0 && (Adjacent(h, 0) || Adjacent(h, 40)));
		Assert.Equal(1, (int)saved["ufoPut"]);

		// Four aliens merge into a UFO, which takes one of the two humans beside it.
		SaveField(game, "", new[] { 19, 7, 20, 7, 26, 7, 0, 7, 8, 5, 15, 5 });
		// Tapping 0 then 14 moves the alien from 0 to 14, beside the aliens at 19 and 20 and the
		// humans at 8 and 15.
		output = game.Run(Continue, "tap Cell0", "tap Cell14", "wait 4", "quit");
		Assert.Contains("Sound: ufoTake", output);
		cells = List(game.Saved(), "cell");
		Assert.Equal(1, cells.Count(n => n != 0));
		Assert.True(cells[8] == 5 || cells[15] == 5);
	}

	[Fact]
	public void Job6_FourBoyScoutsLaunchARocket_ItCounts_AndTheScoreTurnsIntoCoins()
	{
		using GameRun game = new GameRun();
		// Four 5s sit at 19, 20, 26 and 0; moving 0 to 14 joins them, and the bird at 40 stays
		// where it is.
		SaveField(game, "", new[] { 19, 5, 20, 5, 26, 5, 0, 5, 40, 4 });
		string output = game.Run(Continue, "tap Cell0", "tap Cell14", "wait 4.5", "show PopupExchangeTime", "wait 8", "show RocketPanel",
			"show CoinText", "show PopupGameMenu", "quit");
		bool failed = output.Contains("Sound: rocketFailStart1");
		Assert.True(failed ^ output.Contains("Sound: RocketWOw"));
		Assert.Contains("ExchangePercent \"1%\"", output);
		// The saved score is 1000, so the exchange score exceeds it by what the merge added; at
		// 1%, e.g. 1064 gives round(10.64) = 11 coins.
		int score = Number(output, "ExchangeScore");
		Assert.True(score > 1000);
		Assert.Equal((int)Math.Round(score / 100f), Number(output, "CoinText"));
		Assert.Contains("RocketCount \"1/3\"\n  NextMapImage [MapIconW0M1]\n  Locker [Locked]", output);
		Assert.DoesNotContain("PopupMapUnlocked", output);

		JsonNode saved = game.Saved();
		Assert.Equal(1, (int)saved["currentRocketStart"]);
		// A failed rocket leaves its cell burning for the renew countdown less one turn.
		Assert.Equal(failed ? (-2, 4) : (0, 0), (List(saved, "cell")[14], List(saved, "rocketFail")[14]));

		// Six humans make a boy scout too, once the Master Breeder window has closed, and play goes on.
		SaveField(game, "", new[] { 15, 5, 19, 5, 20, 5, 21, 5, 26, 5, 0, 5, 40, 4 });
		// Moving 0 to 14 joins six 5s; the 12-second wait lets the Master Breeder window close
		// before Turn's taps.
		output = game.Run(Continue, "tap Cell0", "tap Cell14", "wait 12", "tap Cell40", "tap Cell41", "wait 2", "quit");
		Assert.Contains("Sound: UpLevel", After(output, "Master Breeder!!!!!"));
		Assert.Equal(4, List(game.Saved(), "cell")[41]);
	}

	[Fact]
	public void TheThirdRocketUnlocksTheNextStageWithItsBonus_OnTheLastStageCongratulatesOnce()
	{
		using GameRun game = new GameRun();
		SaveField(game, ",\"currentRocketStart\":2", new[] { 19, 5, 20, 5, 26, 5, 0, 5 });
		string output = game.Run(Continue, "tap Cell0", "tap Cell14", "wait 4.5", "show PopupExchangeTime", "wait 8",
			"show PopupMapUnlocked", "show CoinText", "tap PlayNextMap", "wait 3", "show Stage2", "quit");
		Assert.Contains("UnlockedMapName \"Stage 2\"\n  UnlockedBonus \"250\"", output);
		// Coins are the 1% exchange plus the 250 unlock bonus, e.g. 1100 gives 11 + 250 = 261.
		Assert.Equal((int)Math.Round(Number(output, "ExchangeScore") / 100f) + 250, Number(output, "CoinText"));
		Assert.Contains("Stage2 [Stage2]\n  Text \"Unlocked\"", output);

		// World 2 stage 5: the third rocket congratulates with 2000 coins, the fourth does not.
		int[] board = { 0, -1, 5, -1, 13, 5, 14, 5, 15, 5, 22, 5, 31, 5, 32, 5, 33, 5, 40, 5 };
		SaveField(game, ",\"currentRocketStart\":2", board, null, 2, 4);
		output = game.Run(Continue, "tap Cell22", "tap Cell21", "wait 4.5", "show PopupExchangeTime", "wait 8", "show PopupCongratulation",
			"tap CongratulationOk", "wait 1", "tap Cell40", "tap Cell39", "wait 4.5", "show PopupExchangeTime", "wait 8", "show CoinText", "quit");
		Assert.Contains("Congratulation \"Every planet is saved! +2000 eCoins\"", output);
		Assert.Equal(1, Count(output, "Sound: mapUnlocked"));
		Assert.Contains("ExchangePercent \"3.8%\"", output);
		// Both exchanges pay 3.8%, each rounded on its own: 1100 gives round(41.8) = 42.
		int coins = Regex.Matches(output, "ExchangeScore \"(\\d+)\"").Sum(s => (int)Math.Round(int.Parse(s.Groups[1].Value) * 3.8f / 100f));
		Assert.Equal(2000 + coins, Number(output, "CoinText"));
		Assert.Equal(0, (int)JsonNode.Parse(game.Prefs)["CongratulationPopupShow"]);
		Assert.Equal(4, (int)game.Saved("Difficulty0World2Map4")["currentRocketStart"]);
	}
}
