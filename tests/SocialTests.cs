/*
 * Runs the game's social sign-in, leaderboard, recommend and gift flows in GameRun processes and
 * checks the text each run prints. The shared command arrays (Options, LogInFacebook, Page) are
 * mixed freely with single commands, because Run flattens arrays into one command stream. InOrder
 * checks that expected fragments come in sequence, and Row and Counter build the exact text that a
 * `show` prints for a leaderboard row and for the page counter. A test that needs a second session
 * reuses the same GameRun, so its data folder and saved prefs carry over. The leaderboard test
 * instead shares one backend file across twelve GameRun instances through GAME_BACKEND_FILE.
 */
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using static GameRun;

/// <summary>Jobs 12, 13 and 14: social sign-in, leaderboards, recommending and sharing.</summary>
public class SocialTests
{
	static readonly string[] Options = { "wait 1", "tap Options", "wait 1" };
	static readonly string[] LogInFacebook = { "wait 1", "tap Options", "wait 1", "tap SocialPanel/Facebook", "wait 2", "tap Pages/Options/Back", "wait 1" };
	/// <summary>
	/// Shows the counter, both paging buttons and the first two rows, so each splice of Page after
	/// a tap leaves one snapshot of the current page in the output.
	/// </summary>
	static readonly string[] Page = { "show RankCounter", "show First", "show Next", "show Row1", "show Row2" };

	/// <summary>Each part must follow the one before it in the output.</summary>
	static void InOrder(string output, params string[] parts)
	{
		int at = 0;
		foreach (string part in parts)
		{
			int found = output.IndexOf(part, at, StringComparison.Ordinal);
			Assert.True(found >= 0, "missing, in order: " + part + "\nafter:\n" + output.Substring(at));
			// Searching resumes past the end of each match, so a fragment never overlaps the one
			// before it; for "ab" followed by "b" in the text "ab", at becomes 2 and the second
			// search fails.
			at = found + part.Length;
		}
	}

	static string Row(int row, int rank, string name, int score)
	{
		// Builds the exact shape that a `show` prints, with two-space child indentation; Row(1,
		// 11, "Player 2", 200) yields "Row1", then lines for Rank "11", Avatar, Name "Player 2"
		// and Score "200", each ending in a newline.
		return $"Row{row}\n  Rank \"{rank}\"\n  Avatar\n  Name \"{name}\"\n  Score \"{score}\"\n";
	}

	static string Counter(string text, bool first, bool next)
	{
		// A disabled button gets " (not interactable)" after its tag; First's child "<<" line is
		// included, while Next is matched only up to its marker, so the next line may hold
		// anything. Counter("2/2", true, false) expects First enabled and Next disabled.
		return $"RankCounter \"{text}\"\n" + "First [First]" + (first ? "" : " (not interactable)") + "\n" + "  Text \"<<\"\nNext [Next]" + (next ? "" : " (not interactable)");
	}

	/// <summary>A device whose best score on Earth stage 1 is the given one.</summary>
	static void SeedBestScore(GameRun game, int score)
	{
		JsonObject world = new JsonObject();
		// Three worlds of five maps each; only world0 map0 is unlocked and carries the score,
		// every other map has maxScore 0.
		for (int w = 0; w < 3; w++)
		{
			world["world" + w] = new JsonArray(Enumerable.Range(0, 5).Select(m => (JsonNode)new JsonObject
			{
				["Unlocked"] = w == 0 && m == 0, ["maxScore"] = w == 0 && m == 0 ? score : 0
			}).ToArray());
		}
		// Save merges world0 to world2 into whatever object is already stored under WorldJSON,
		// replacing those members.
		game.Save(world.ToJsonString(), key: "WorldJSON");
	}

	[Fact]
	public void SignIn_EachServiceLogsInAndOut_WithNames_AllThreeEarnPartyAnimal()
	{
		using GameRun game = new GameRun();
		game.Env["GAME_FACEBOOK_USER"] = "Ann Lee";
		game.Env["GAME_GOOGLE_USER"] = "ann";
		game.Env["GAME_TWITTER_USER"] = "annlee";
		// The first block of taps logs in to all three services and the second logs out of all
		// three. ToStage then opens a stage, where the achievement message appears.
		string output = game.Run(Options, "tap SocialPanel/Facebook", "tap SocialPanel/Facebook", "tap SocialPanel/Google", "tap SocialPanel/Twitter", "wait 2",
			"show SocialPanel", "tap TwitterAccount", "tap SocialPanel/Facebook", "tap SocialPanel/Google", "tap SocialPanel/Twitter", "wait 1",
			"show SocialPanel", "tap Pages/Options/Back", "wait 1", ToStage, "show SystemPopup/Panel/Message", "quit");
		InOrder(output, "Facebook [Facebook]\n    Text \"Log out from Facebook\"\n    FacebookIcon [LoginFacebook]\n  FacebookName \"Ann Lee\"\n" +
			"  Google [Google]\n    Text \"Log out from Google\"\n    GoogleIcon [LoginGoogle]\n  GoogleName \"ann\"\n" +
			"  Twitter [Twitter]\n    Text \"Log out from Twitter\"\n    TwitterIcon [LoginTwitter]\n  TwitterName \"annlee\"\n",
			"Twitter UserName: annlee",
			"Facebook [Facebook]\n    Text \"Log in to Facebook\"\n    FacebookIcon [LogoutFacebook]\n" +
			"  Google [Google]\n    Text \"Log in to Google\"\n    GoogleIcon [LogoutGoogle]\n" +
			"  Twitter [Twitter]\n    Text \"Log in to Twitter\"\n    TwitterIcon [LogoutTwitter]\n  TwitterAccount",
			// Logging out does not take back the flag: the next field earns the achievement.
			"Message \"Party Animal\"");
		// The Facebook login went on to the backend with the token, and the profile's name was stored.
		InOrder(output, "PlayFab. Login with Facebook is complete successful!", "Facebook FullName: Ann Lee", "PlayFab. Success Updat UserName",
			"Facebook AvatarUrl: https://graph.facebook.com/", "PlayFab. Success Update Avatar", "FB account is linked to PlayFab");
		// A second tap before the login ends logs in again, while logged in, and that login goes on too.
		Assert.Equal(2, Count(output, "Facebook login success"));
	}

	[Fact]
	public void SignIn_UnsetUsersAreRefused_OfflineSaysSo_AndTheLeaderboardSaysWhereToLogIn()
	{
		using GameRun game = new GameRun();
		// No GAME_*_USER is set, and Run strips inherited ones, so every sign-in fails; "net off"
		// and "net on" switch connectivity between the two looks at the panel.
		string output = game.Run(Options, "tap SocialPanel/Facebook", "tap SocialPanel/Google", "tap SocialPanel/Twitter", "wait 5",
			"show SocialPanel", "net off", "tap Pages/Options/Back", "wait 1", "tap Options", "wait 5", "show SocialPanel", "net on",
			"tap Pages/Options/Back", "wait 1", ToStage, "tap GameMenuButton", "wait 1", "tap PopupGameSettings/Leaderboard",
			"show SystemPopup/Panel", "tap SystemPopup/Panel/OK", "net off", "tap GameMenuButton", "tap PopupGameSettings/Leaderboard", "show SystemPopup/Panel/Message",
			"show LeaderboardPopup", "quit");
		InOrder(output, "Facebook login faild", "Login to tweeter error",
			"Text \"Log in to Facebook\"\n    FacebookIcon [LogoutFacebook]\n  Google [Google]\n    Text \"Log in to Google\"\n    GoogleIcon [LogoutGoogle]\n" +
			"  Twitter [Twitter]\n    Text \"Log in to Twitter\"\n    TwitterIcon [LogoutTwitter]\n  TwitterAccount",
			"Facebook [Facebook]\n    Text \"Not available. Check your internet connection.\"\n    FacebookIcon [LogoutFacebook]\n" +
			"  Google [Google]\n    Text \"Not available. Check your internet connection.\"\n    GoogleIcon [LogoutGoogle]\n" +
			"  Twitter [Twitter]\n    Text \"Not available. Check your internet connection.\"",
			"Icon [LoginFacebook]\n  Message \"Not available. Go to Options and Log in to Facebook.\"",
			"Message \"Not available. Check your internet connection.\"", "No such object: LeaderboardPopup");
		// No sign-in succeeded, so no service name label was ever printed.
		Assert.DoesNotContain("Name \"", output);
		Assert.DoesNotContain("PlayFab. Login", output);
	}

	[Fact]
	public void Leaderboard_PlayersMeetOnOneBoard_AroundGlobalAndFriends_PagedWithTheCounter()
	{
		// A unique backend file in the temp folder is shared by every player run and removed in
		// the finally block.
		string backend = Path.Combine(Path.GetTempPath(), "gametest-backend-" + Guid.NewGuid().ToString("N") + ".json");
		// Twelve players on one backend; names over 25 characters are cut to 24, a 25-character one stays.
		string[] names = Enumerable.Range(1, 12).Select(i => i == 12 ? "Player 12 of the Big Eco League" : i == 11 ? "Player 11 of the Eco Club" : "Player " + i).ToArray();
		List<GameRun> runs = new List<GameRun>();
		try
		{
			for (int i = 0; i < names.Length; i++)
			{
				GameRun player = new GameRun();
				runs.Add(player);
				player.Env["GAME_BACKEND_FILE"] = backend;
				player.Env["GAME_FACEBOOK_USER"] = names[i];
				SeedBestScore(player, 100 * (i + 1));
				// Each player signs in, then enters the stage, which registers its seeded score on
				// the shared backend.
				Assert.Contains("Complete register score", player.Run(LogInFacebook, ToStage, "quit"));
			}
			GameRun me = runs[0];
			// runs[0] is Player 1, the lowest at 100 and so rank 12 of 12; only these two friends
			// are visible to it.
			me.Env["GAME_FACEBOOK_FRIENDS"] = "Player 5,Player 9";
			string output = me.Run("wait 5", "tap Play", "wait 1", "tap PopupFirst/Play", "wait 1", "tap Stage1", "wait 1",
				"tap ChooseWorld/Panel/Leaderboard", "wait 1", "show YourRank", Page, "tap Previous", Page,
				"tap Last", Page, "tap First", Page, "tap Next", Page, "tap Global", Page,
				"tap Friends", "show YourRank", "show Row3", Page, "quit");
			// Twelve players over two pages, with page 2 starting at rank 11, means ten rows per
			// page. "Around me" opens on page 2, and Previous, Last, First, Next and Global then
			// move between the pages. Friends covers Player 1, Player 9 and Player 5 on one page,
			// with Player 1 third.
			InOrder(output, "YourRank\n  Rank \"12\"\n  Avatar\n  Name \"Player 1\"\n  Score \"100\"",
				Counter("2/2", true, false), Row(1, 11, "Player 2", 200), Row(2, 12, "Player 1", 100),
				Counter("1/2", false, true), Row(1, 1, "Player 12 of the Big Eco", 1200), Row(2, 2, "Player 11 of the Eco Club", 1100),
				Counter("2/2", true, false), Row(1, 11, "Player 2", 200),
				Counter("1/2", false, true), Row(1, 1, "Player 12 of the Big Eco", 1200),
				Counter("2/2", true, false), Row(1, 11, "Player 2", 200),
				Counter("1/2", false, true), Row(1, 1, "Player 12 of the Big Eco", 1200),
				"YourRank\n  Rank \"3\"", Row(3, 3, "Player 1", 100), Counter("1/1", false, false), Row(1, 1, "Player 9", 900), Row(2, 2, "Player 5", 500));
			// In play the best score goes to the backend before the board opens.
			SeedBestScore(me, 5000);
			// Continue resumes the saved stage. Player 1's 5000 now beats 1200, so Player 1 heads
			// page 1 of 2.
			output = me.Run("wait 5", "tap Continue", "wait 3", "tap GameMenuButton", "wait 1", "tap PopupGameSettings/Leaderboard", "wait 2",
				"show RankCounter", "show Row1", "show PopupGameSettings", "tap CloseLeaderboard", "tap GameMenuButton", "show PopupGameSettings/Title", "quit");
			// The menu closed as the board opened; closing the board gave play back.
			InOrder(output, "RankCounter \"1/2\"", Row(1, 1, "Player 1", 5000), "No such object: PopupGameSettings", "Title \"Menu\"");
			// Sixty players above: around me opens at the player's page of the window it fetched.
			JsonArray board = JsonNode.Parse(File.ReadAllText(backend)).AsArray();
			for (int i = 0; i < 60; i++)
			{
				// Rival scores of 9000 to 9059 all sit above 5000, which pushes Player 1 to rank
				// 61 of 72.
				board.Add(new JsonObject { ["PlayFabId"] = "Rival" + i, ["DisplayName"] = "Rival " + i, ["Statistics"] = new JsonObject { ["World1Map1"] = 9000 + i } });
			}
			File.WriteAllText(backend, board.ToJsonString());
			output = me.Run("wait 5", "tap Play", "wait 1", "tap PopupFirst/Play", "wait 1", "tap Stage1", "wait 1", "tap ChooseWorld/Panel/Leaderboard", "wait 1", Page, "quit");
			// With ten per page, page 6 starting at rank 61 means the fetched window begins at
			// rank 11. Its 62 entries make 7 pages.
			InOrder(output, Counter("6/7", true, true), Row(1, 61, "Player 1", 5000), Row(2, 62, "Player 12 of the Big Eco", 1200));
		}
		finally
		{
			// The runs are not in using blocks, so their folders and the backend file are cleaned
			// up here even when an assert fails.
			runs.ForEach(r => r.Dispose());
			File.Delete(backend);
		}
	}

	[Fact]
	public void Recommend_EachNetworkPaysOnce_TogglesTick_RecommendationAtTheNextField()
	{
		using GameRun game = new GameRun();
		string output = game.Run("wait 1", "tap Recommend", "wait 1", "tap ShareFacebook", "wait 3", "tap ShareFacebook", "wait 3",
			"tap ShareTwitter", "wait 3", "tap ShareGoogle", "wait 3", "show Pages/Recomended", "tap Pages/Recomended/Back", "wait 1",
			"show Pages/MainMenu/CoinBalance", ToStage, "show SystemPopup/Panel/Message", "quit");
		// The repeated Facebook tap still opens a share sheet, which makes four sheets in all, but
		// it pays nothing. Google's sheet is printed as "Share sheet: Share".
		Assert.Equal(4, Count(output, "Share sheet: "));
		InOrder(output, "Share sheet: Facebook", "Added 500 Coins for recommended  Facebook. Your balance: 500", "Facebook is already recommended",
			"Share sheet: Twitter", "balance: 1000", "Share sheet: Share", "balance: 1500",
			"FacebookDone (on) (not interactable)\n  GoogleDone (on) (not interactable)\n  TwitterDone (on) (not interactable)",
			"CoinBalance \"1500\"", "Message \"Recommendation\"");
		Assert.DoesNotContain("Coin500", output);
		// The same data folder keeps Twitter marked as recommended, so sharing again gives no
		// coins.
		output = game.Run("wait 1", "tap Recommend", "wait 1", "show TwitterDone", "tap ShareTwitter", "wait 3", "quit");
		InOrder(output, "TwitterDone (on)", "Tweeter is already recommended");
		Assert.DoesNotContain("Added 500", output);
	}

	[Fact]
	public void TweetsInvitesAndGifts_AnswerThroughTheServices()
	{
		using GameRun game = new GameRun();
		game.Env["GAME_FACEBOOK_USER"] = "Ann Lee";
		game.Env["GAME_FACEBOOK_FRIENDS"] = "Bob Ray";
		// SendGift is tapped before and after the Facebook login; only the later flow is checked
		// to produce a request to Bob Ray.
		string output = game.Run("wait 1", "tap Recommend", "tap SendGift", "wait 1", "tap Back", LogInFacebook, "tap Recommend", "wait 1", "tap Tweet", "tap TweetScreenshot", "tap Invite",
			"tap SendGift", "quit");
		InOrder(output, "Tweet: Play EcoBalane", "Result onTweetCompleet= DONE", "Tweet: Play EcoBalane", "Result=DONE",
			"Facebook invite: https://fb.me/", "Facebook request ");
		// Captures the request id; when there is no match, Groups[1].Value is "", which the
		// NotEqual below rejects.
		string id = Regex.Match(output, "Facebook request (\\S+): \"Surprise Gift\" to Bob Ray").Groups[1].Value;
		Assert.NotEqual("", id);
		Assert.DoesNotContain("Exception", output);
		// The friend takes the gift once.
		game.Env["GAME_FACEBOOK_USER"] = "Bob Ray";
		game.Env.Remove("GAME_FACEBOOK_FRIENDS");
		// Bob Ray signs in on the same folder and taps Gifts twice; the count shows that the
		// second tap does not clear the request again.
		output = game.Run(LogInFacebook, "tap Recommend", "wait 1", "tap Gifts", "tap Gifts", "quit");
		Assert.Equal(1, Count(output, "Gift request " + id + " clear success"));
	}
}
