/// <summary>Job 11: achievements earned in play and by the test page, their window, list and reset; game services sign-in.</summary>
public class AchievementsTests
{
	static readonly string[] page = { "wait 1", "tap Achievements", "wait 1" };

	/// <summary>The nth `show Achievements/Scroll` of a run: each icon's title, with " done" when marked.</summary>
	static List<string> Listed(string output, int nth = 0)
	{
		string[] lines = output.Replace("\r", "").Split('\n');
		int start = Enumerable.Range(0, lines.Length).Where(i => lines[i] == "Scroll").ElementAt(nth);
		List<string> icons = new List<string>();
		foreach (string l in lines.Skip(start + 1).TakeWhile(l => l.StartsWith("  ")).Select(l => l.Trim()))
		{
			if (l.StartsWith("Title \""))
			{
				icons.Add(l.Substring(7, l.Length - 8));
			}
			else if (l == "Done [Done]")
			{
				icons[icons.Count - 1] += " done";
			}
		}
		return icons;
	}

	[Fact]
	public void TestButton_EarnsNextByTiers_ProgressSurvivesRestart_ResetClears()
	{
		using GameRun game = new GameRun();
		// Seven one-step achievements, then four of the five games Master Ecologist counts.
		string first = game.Run(page, Enumerable.Repeat("tap Test", 7).ToArray(), "show SystemPopup/Panel",
			Enumerable.Repeat("tap Test", 4).ToArray(), "wait 3.5", "show SystemPopup/Panel", "quit");
		Assert.Equal(7, GameRun.Count(first, "Sound: achievement\n"));
		Assert.Contains("Message \"Scholar Ecologist\"", first);
		Assert.DoesNotContain("Master Ecologist", first);
		Assert.Contains("No such object: SystemPopup/Panel", first);
		Assert.Contains("Screenshot: " + Path.Combine(game.DataDir, "Achievements.png"), first);

		string second = game.Run(page, "show Achievements/Scroll", "tap Test", "show SystemPopup/Panel", "tap Reset", "tap Back", page, "show Achievements/Scroll", "quit");
		List<string> kept = Listed(second);
		Assert.Equal(15, kept.Count);
		Assert.Equal(new[] { "First Rocket done", "Explorer done", "Master Explorer done" }, kept.Take(3));
		Assert.Equal(7, kept.Count(i => i.EndsWith(" done")));
		Assert.Contains("Message \"Master Ecologist\"", second);
		List<string> reset = Listed(second, 1);
		Assert.Equal(15, reset.Count);
		Assert.DoesNotContain(reset, i => i.EndsWith(" done"));
	}

	[Fact]
	public void GoogleSignIn_FromOptions_ReportsEarned_NotWhenRefusedWithoutUser()
	{
		string[] signIn = { "wait 1", "tap Options", "wait 1.5", "tap SocialPanel/Google", "wait 1", "tap Back" };
		using GameRun game = new GameRun();
		game.Env["GAME_GOOGLE_USER"] = "ann";
		Assert.Contains("Achievement reported: FirstRocket", game.Run(signIn, page, "tap Test", "quit"));

		using GameRun nobody = new GameRun();
		Assert.Contains("Achievement not reported: User not authenticated", nobody.Run(signIn, page, "tap Test", "quit"));
	}

	/// <summary>
	/// A game start with a recommendation made and all three networks connected registers
	/// Recommendation, and PartyAnimal a second after its window closes, or at once when
	/// Recommendation was already complete.
	/// </summary>
	[Fact]
	public void EarnedInPlay_CloseActionAfterWindowOrAtOnce_ListedFirst()
	{
		using GameRun game = new GameRun();
		game.Env["GAME_FACEBOOK_USER"] = "bob";
		game.Env["GAME_GOOGLE_USER"] = "ann";
		game.Env["GAME_TWITTER_USER"] = "cy";
		// 45 taps complete everything before Recommendation; the 46th completes it.
		string first = game.Run("wait 1", "tap Recommend", "wait 1", "tap ShareFacebook", "wait 2", "tap Back", "wait 1", "tap Options", "wait 1.5",
			"tap SocialPanel/Facebook", "tap SocialPanel/Google", "tap SocialPanel/Twitter", "wait 3", "tap Back", page,
			Enumerable.Repeat("tap Test", 46).ToArray(), "wait 4", "tap Back", "wait 1", "tap Play", "wait 1", "tap PopupFirst/Play", "wait 1",
			"tap Stage1", "wait 5", "show SystemPopup/Panel", "quit");
		Assert.Contains("Message \"Party Animal\"", first);

		string second = game.Run(page, "tap Reset", "tap Back", "wait 1", "tap Continue", "wait 3", "show SystemPopup/Panel", "wait 2.1",
			"show SystemPopup/Panel", "wait 2", "show SystemPopup/Panel", "tap GameMenuButton", "wait 1", "tap ToMainMenu", "wait 2", page, "show Achievements/Scroll", "quit");
		string[] shown = second.Split("Panel [PopupBack]");
		Assert.Equal(3, shown.Length);
		Assert.Contains("Message \"Recommendation\"", shown[1]);
		Assert.Contains("No such object: SystemPopup/Panel", shown[1]);
		Assert.Contains("Message \"Party Animal\"", shown[2]);
		List<string> listed = Listed(second);
		Assert.Equal(new[] { "Recommendation done", "Party Animal done", "First Rocket" }, listed.Take(3));
	}
}
