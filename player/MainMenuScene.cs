/*
 * Builds the MainMenu scene in code: first GameManager with the system popup and the store, then
 * the fader and the login and social controllers, and last a canvas with the coin counter, the
 * menu pages and the leaderboard. Each page is an inactive child of Pages with Open and Close
 * clips, and GamePlayControl, added after the pages, shows one of them by name. Handlers that need
 * objects built later capture locals or the static control field, and read them only when clicked.
 * The internal helpers also serve the Cupon and GamePlay builders.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The MainMenu scene as the editor lays it out: the objects that survive scene loads (GameManager
/// with the system popup and the store, Fader, PlayFabLogin, FacebookController, TwitterController),
/// then the menu canvas with its pages, the coin counter and the leaderboard.
/// </summary>
static class MainMenuScene
{
	/// <summary>
	/// Set near the end of Build. The Back, Exit and page buttons read it only when clicked, which
	/// is after Build has finished.
	/// </summary>
	static GamePlayControl control;

	public static void Build()
	{
		// GameManager is built first, since it holds the system popup and the store.
		BuildGameManager();
		BuildFader();
		Kit.Add<PlayFabLogin>(Kit.Make("PlayFabLogin"));
		Kit.Add<FacebookController>(Kit.Make("FacebookController"));
		Kit.Add<TwitterController>(Kit.Make("TwitterController"), "tweetTexture", Texture("TweetImage"));

		GameObject canvas = Canvas("Canvas", "GameController");
		// Coin is created without texts. Its two balance texts are set once the pages that own
		// them are built.
		Coin coin = Kit.Add<Coin>(Kit.Make("Coin", canvas));
		GameObject pages = Kit.Make("Pages", canvas);

		// Both start null. The lambdas below capture these locals and read them only on click,
		// after the following lines have assigned them.
		UIPageChooseWorld chooseWorld = null;
		LeaderboardsController leaderboards = null;
		Text coins1 = BuildMainMenu(pages, () => chooseWorld.ContinueLastGame(), coin);
		Text coins2;
		chooseWorld = BuildChooseWorld(pages, () => leaderboards.OpenLeaderboardsPopup(), coin, out coins2);
		// The first balance text shows on the main menu page, the second on the ChooseWorld page.
		Kit.Set(coin, "CoinBalancetext1", coins1);
		Kit.Set(coin, "CoinBalancetext2", coins2);
		BuildOptions(pages);
		BuildTutorial(pages);
		BuildAchievements(pages);
		BuildAbout(pages);
		BuildRecomended(pages);
		UIPageExit exit = Page<UIPageExit>(pages, "PopupExit");
		Kit.Text("Question", exit.gameObject, "Exit the game?");
		Kit.Button("Yes", exit.gameObject, () => GameManager.Instance.ExitGame(), "Yes");
		// No goes back to the main menu page through the controller.
		Kit.Button("No", exit.gameObject, () => control.ShowPage("MainMenu"), "No");
		// The controller comes after the pages, so ChooseWorld (built active) starts before it hides
		// them: its Start restores the difficulty toggles that Continue reads.
		control = Kit.Add<GamePlayControl>(Kit.Make("PageControl", canvas), "startPage", "MainMenu", "pagesRoot", pages.transform);
		// The leaderboard draws over the pages.
		leaderboards = BuildLeaderboards(canvas);
	}

	/// <summary>A root canvas with a scaler, tagged for GameManager.UpdateCanvasScaler.</summary>
	internal static GameObject Canvas(string name, string tag)
	{
		GameObject go = Kit.Make(name);
		go.tag = tag;
		go.AddComponent<Canvas>();
		go.AddComponent<CanvasScaler>();
		return go;
	}

	internal static Texture2D Texture(string name)
	{
		// The texture is 1 by 1 and carries only the given name.
		Texture2D t = new Texture2D(1, 1);
		t.name = name;
		return t;
	}

	/// <summary>The caption of a button made by Kit.Button (found by position: the page may be inactive).</summary>
	internal static Text Label(Button b)
	{
		return b.transform.GetChild(0).GetComponent<Text>();
	}

	static void BuildGameManager()
	{
		// GameManager's root is a tagged canvas, so the system popup and the store are drawn on
		// it.
		GameObject root = Canvas("GameManager", "GameManager");
		GameManager gm = Kit.Add<GameManager>(root);
		IAPController iap = Kit.Add<IAPController>(root);

		GameObject sys = Kit.Make("SystemPopup", root);
		GameObject panel = Kit.Make("Panel", sys);
		panel.AddComponent<Image>().sprite = Kit.Sprite("PopupBack");
		Animator anim = Kit.Anim(panel, "ShowSystemPopup", 0.5f);
		Image icon = Kit.Image("Icon", panel);
		Text text = Kit.Text("Message", panel);
		SystemPopup popup = Kit.Add<SystemPopup>(sys, "SystemImage", icon, "SystemText", text, "Anim", anim, "Panel", panel);
		// Seven sprites are set through fields named from s, for example "LogoutGoogle" fills
		// "LogoutGoogleSprite". The four sprites below are assigned directly.
		foreach (string s in new[] { "LoginFacebook", "LoginGoogle", "LoginGooglePlus", "LoginTwitter", "LogoutFacebook", "LogoutGoogle", "LogoutTwitter" })
		{
			Kit.Set(popup, s + "Sprite", Kit.Sprite(s));
		}
		popup.LoginGameCenter = Kit.Sprite("LoginGameCenter");
		popup.LogoutGameCenter = Kit.Sprite("LogoutGameCenter");
		popup.AdsNA = Kit.Sprite("AdsNA");
		popup.Power = Kit.Sprite("Power");
		Kit.Button("OK", panel, popup.HideSystemPanel, "OK");
		gm.SystemPopup = popup;

		// The store starts inactive, and its loading image starts hidden.
		GameObject store = Kit.Make("StorePopup", root, false);
		Kit.Text("Title", store, "Store");
		Text balance = Kit.Text("Balance", store, "0");
		GameObject loading = Kit.Image("Loading", store, "Loading", false).gameObject;
		GameObject list = Kit.Make("ItemsList", store);
		// Three consumable packs give their coin amount as the take value. The remove-ads item is
		// not consumable and gives 0.
		List<IAPItem> items = new List<IAPItem>
		{
			Item(list, "Coins1000", "coins_1000", "1000 eCoins", true, 1000),
			Item(list, "Coins5000", "coins_5000", "5000 eCoins", true, 5000),
			Item(list, "Coins15000", "coins_15000", "15000 eCoins", true, 15000),
			Item(list, "RemoveAds", "remove_ads", "Remove ads", false, 0)
		};
		StorePopup storePopup = Kit.Add<StorePopup>(store, "BalanceValue", balance, "Loading", loading, "ItemsList", items);
		Kit.Button("FreeVideo", store, storePopup.FreeWatchAD, "+100 eCoins for a video");
		Kit.Button("CloseStore", store, storePopup.ClosePopup, "Close");
		iap.StorePopup = storePopup;
	}

	/// <summary>
	/// The button's caption is the title, and its price text is a child of the button. A click
	/// calls the item's BuyItem.
	/// </summary>
	static IAPItem Item(GameObject list, string name, string id, string title, bool consumable, int coins)
	{
		Button b = Kit.Button(name, list, null, title);
		Text price = Kit.Text("Price", b.gameObject);
		IAPItem item = Kit.Add<IAPItem>(b.gameObject, "i_id", id, "i_name", title, "i_isConsumable", consumable, "i_takeValue", coins, "ItemPriceText", price);
		b.onClick.AddListener(item.BuyItem);
		return item;
	}

	static void BuildFader()
	{
		GameObject root = Kit.Make("Fader");
		root.AddComponent<Canvas>();
		// The overlay starts disabled. The FadeIn clip's first event shows it, and Fader gets one
		// sprite per world.
		Image overlay = Kit.Image("Overlay", root, "FaderWorld0");
		overlay.enabled = false;
		Animator anim = Kit.Anim(root, "Idle", 0f, "FadeIn", 0.5f, "FadeOut", 0.5f);
		// The fade shows the overlay, and after the load it fades back out.
		anim.AddEvent("FadeIn", 0f, () => overlay.enabled = true);
		anim.AddEvent("FadeIn", 0.5f, () => anim.Play("FadeOut"));
		anim.AddEvent("FadeOut", 0.5f, () => overlay.enabled = false);
		Kit.Add<Fader>(root, "animator", anim, "overlay", overlay, "worldSprites", Kit.Sprites("FaderWorld", 3));
	}

	internal static LeaderboardsController BuildLeaderboards(GameObject canvas)
	{
		// The popup starts inactive. Its controller lives on a separate object under the canvas.
		GameObject go = Kit.Make("LeaderboardPopup", canvas, false);
		Texture2D clear = Texture("ClearAvatar");
		Kit.Image("Back", go, "LeaderboardBack");
		Text planet = Kit.Text("PlanetName", go);
		// One row shows the player's own rank. The ten rows below it match maxResultPerPage.
		LBUser yourRank = Row(go, "YourRank", clear);
		GameObject list = Kit.Make("ScoreList", go);
		List<LBUser> rows = new List<LBUser>();
		// The rows are named Row1 to Row10, in display order.
		for (int i = 1; i <= 10; i++)
		{
			rows.Add(Row(list, "Row" + i, clear));
		}
		Text counter = Kit.Text("RankCounter", go, "1/1");
		GameObject loading = Kit.Image("Loading", go, "Loading", false).gameObject;
		LeaderboardsController lc = Kit.Add<LeaderboardsController>(Kit.Make("LeaderboardsController", canvas),
			"maxResultPerPage", 10, "maxResultCount", 100, "deltaResultCount", 49,
			"disableColor", new Color(0.5f, 0.5f, 0.5f, 1f), "enableColor", Color.white);
		LeaderboardPopup popup = Kit.Add<LeaderboardPopup>(go, "YourRank", yourRank, "ScoreList", rows, "PlanetNameText", planet,
			"RankCounter", counter, "Loading", loading);
		// Each paging or filter button calls the controller. The popup keeps the buttons in its
		// own fields.
		popup.PreviosOnStartPosButton = Kit.Button("First", go, lc.GetStartPage, "<<");
		popup.PreviousButton = Kit.Button("Previous", go, lc.GetPreviousPage, "<");
		popup.NextButton = Kit.Button("Next", go, lc.GetNextPage, ">");
		popup.NextOnEndButton = Kit.Button("Last", go, lc.GetEndPage, ">>");
		popup.YourRateButton = Kit.Button("AroundMe", go, lc.GetAroundPlayerScore, "Around me");
		popup.FriendsRateButton = Kit.Button("Friends", go, lc.GetFriendsScore, "Friends");
		popup.GlobalRateBuuton = Kit.Button("Global", go, lc.GetGlobalScore, "Global");
		Kit.Button("CloseLeaderboard", go, lc.CloseLeaderboardPopup, "Close");
		lc.LeaderboardPopup = popup;
		return lc;
	}

	internal static LBUser Row(GameObject parent, string name, Texture2D clear)
	{
		GameObject go = Kit.Make(name, parent);
		Text rank = Kit.Text("Rank", go);
		RawImage avatar = Kit.Make("Avatar", go).AddComponent<RawImage>();
		avatar.texture = clear;
		Text user = Kit.Text("Name", go);
		Text score = Kit.Text("Score", go);
		// Each row starts with the clear avatar and also keeps it as ClearTexture.
		return Kit.Add<LBUser>(go, "rankField", rank, "nameField", user, "scoreField", score, "AvatarImage", avatar, "ClearTexture", clear);
	}

	/// <summary>A page starts inactive (GamePlayControl shows one); its Animator takes Open and Close.</summary>
	static T Page<T>(GameObject pages, string name) where T : UIPageBase
	{
		GameObject go = Kit.Make(name, pages, false);
		T page = go.AddComponent<T>();
		// Open and Close last 0.5 s each. When Open starts, the page's OnTransitToPage runs, and
		// when it ends, OnPageShowTransitionDone runs.
		Animator anim = Kit.Anim(go, "Open", 0.5f, "Close", 0.5f);
		anim.AddEvent("Open", 0f, page.OnTransitToPage);
		anim.AddEvent("Open", 0.5f, page.OnPageShowTransitionDone);
		// The background sprite is named after the page, for example "MainMenuBack".
		Kit.Image("Background", go, name + "Back");
		return page;
	}

	static void Back(UIPageBase page)
	{
		// Every Back button returns to the MainMenu page through the static controller.
		Kit.Button("Back", page.gameObject, () => control.ShowPage("MainMenu"), "Back");
	}

	static Text BuildMainMenu(GameObject pages, UnityEngine.Events.UnityAction continueLastGame, Coin coin)
	{
		UIPageMainMenu page = Page<UIPageMainMenu>(pages, "MainMenu");
		GameObject go = page.gameObject;
		Kit.Image("Logo", go, "Logo");
		// The particle group starts inactive, and the page gets it as PS_Group.
		GameObject ps = Kit.Make("PS_Group", go, false);
		Kit.Make("PS_Leaves", ps);
		Kit.Make("PS_Sparkles", ps);
		List<Animator> animators = new List<Animator>();
		foreach (string name in new[] { "Cloud", "Bird", "Butterfly" })
		{
			// The cloud, bird and butterfly images each get a 2 s Start clip. The page receives
			// their animators as one list.
			animators.Add(Kit.Anim(Kit.Image(name, go, name).gameObject, "Start", 2f));
		}
		Text coins = Kit.Text("CoinBalance", go, "0");
		Kit.Button("AddCoins", go, coin.ChargeCions, "+");
		Kit.Button("Play", go, page.PlayPressed, "Play");
		Button cont = Kit.Button("Continue", go, continueLastGame, "Continue");
		// Continue starts not interactable. The page receives it as ContinueButton.
		cont.interactable = false;
		Kit.Button("Options", go, page.OpenSettings, "Options");
		Kit.Button("Store", go, page.OpenStore, "Store");
		Kit.Button("Achievements", go, () => control.ShowPage("Achievements"), "Achievements");
		Kit.Button("About", go, () => control.ShowPage("About"), "About");
		Kit.Button("Recommend", go, () => control.ShowPage("Recomended"), "Recommend");
		Kit.Button("Coupon", go, page.LoadCupon, "Coupon");
		Kit.Button("Exit", go, () => control.ShowPage("PopupExit"), "Exit");

		// The first-visit popup starts inactive, with its own Open and Close clips.
		GameObject popup = Kit.Make("PopupFirst", go, false);
		Animator popupAnim = Kit.Anim(popup, "Open", 0.5f, "Close", 0.5f);
		Kit.Text("Welcome", popup, "First time here? The tutorial shows how to play.");
		// The toggle ignores its value and calls ToggleFirstStart on every change.
		Kit.Toggle("DontShowAgain", popup, on => page.ToggleFirstStart());
		Kit.Button("Tutorial", popup, page.OpenTutorial, "Tutorial");
		Kit.Button("Play", popup, page.OpenChooseWorld, "Play");
		Kit.Set(page, "PS_Group", ps);
		Kit.Set(page, "popupFirst", popup);
		Kit.Set(page, "popupAnim", popupAnim);
		Kit.Set(page, "animator", animators);
		Kit.Set(page, "ContinueButton", cont);
		return coins;
	}

	static UIPageChooseWorld BuildChooseWorld(GameObject pages, UnityEngine.Events.UnityAction openLeaderboard, Coin coin, out Text coins)
	{
		UIPageChooseWorld page = Page<UIPageChooseWorld>(pages, "ChooseWorld");
		// Page makes the page inactive, so it is switched back on here, as the comment in Build
		// requires.
		page.gameObject.SetActive(true);
		GameObject go = page.gameObject;
		coins = Kit.Text("CoinBalance", go, "0");
		Kit.Button("AddCoins", go, coin.ChargeCions, "+");

		GameObject planets = Kit.Make("Planets", go);
		ScreenSlider slider = planets.AddComponent<ScreenSlider>();
		string[] names = { "Earth", "VegaE", "Sirius" };
		List<GameObject> planetPages = new List<GameObject>();
		// One list of stage buttons per planet, handed to the page as world0, world1 and world2.
		List<Button>[] worlds = { new List<Button>(), new List<Button>(), new List<Button>() };
		for (int w = 0; w < 3; w++)
		{
			// Every planet page starts active: UpdateButtons finds the locks and labels in all three
			// before ChooseLastPlanet leaves one shown.
			GameObject planet = Kit.Make(names[w], planets);
			Kit.Image("Planet", planet, names[w]);
			planetPages.Add(planet);
			// Each planet has five stages, Stage1 to Stage5, each with an empty caption and a
			// LockLevel image.
			for (int m = 0; m < 5; m++)
			{
				// Copies for the lambda, so that each button keeps its own world and stage instead
				// of the loop's last values.
				int world = w, map = m;
				Button b = Kit.Button("Stage" + (m + 1), planet, () => Choose(page, world, map), string.Empty);
				Kit.Image("LockLevel", b.gameObject, "Locked").gameObject.AddComponent<LockLevel>();
				worlds[w].Add(b);
			}
		}
		Kit.Set(slider, "pages", planetPages);
		for (int w = 0; w < 3; w++)
		{
			int world = w;
			// Each jump button calls the slider with the index of its planet page, 0 to 2.
			Kit.Button("To" + names[w], go, () => slider.ButtonNumPressed(world), names[w]);
		}
		GameObject arrow = Kit.Image("ArrowHand", go, "ArrowHand").gameObject;

		// All four difficulty toggles call the same ChangeDifficulty and ignore their value.
		Toggle dragon = Kit.Toggle("Dragon", go, on => page.ChangeDifficulty());
		Toggle birth = Kit.Toggle("Birth", go, on => page.ChangeDifficulty());
		Toggle great = Kit.Toggle("GreatMerger", go, on => page.ChangeDifficulty());
		Toggle chain = Kit.Toggle("SecondChain", go, on => page.ChangeDifficulty());
		Back(page);

		// The Continue and New game panel starts inactive, with its own open and close clips.
		GameObject panel = Kit.Make("Panel", go, false);
		Kit.Image("Back", panel, "PanelBack");
		Animator panelAnim = Kit.Anim(panel, "CW_OpenPopup", 0.5f, "CW_ClosePopup", 0.5f);
		Text header = Kit.Text("Header", panel);
		Kit.Button("Continue", panel, page.ContinueGame, "Continue");
		Kit.Button("NewGame", panel, page.StartNewGame, "New game");
		Kit.Button("Leaderboard", panel, openLeaderboard, "Leaderboard");
		Kit.Button("Close", panel, page.HidePanel, "Close");

		Kit.Set(page, "panel", panel);
		Kit.Set(page, "panelAnimator", panelAnim);
		Kit.Set(page, "panelHeaderText", header);
		Kit.Set(page, "toggleDragon", dragon);
		Kit.Set(page, "toggleBirth", birth);
		Kit.Set(page, "toggleGreatMerger", great);
		Kit.Set(page, "toggleSecondChain", chain);
		Kit.Set(page, "arrowHand", arrow);
		Kit.Set(page, "world0", worlds[0]);
		Kit.Set(page, "world1", worlds[1]);
		Kit.Set(page, "world2", worlds[2]);
		return page;
	}

	static void Choose(UIPageChooseWorld page, int world, int map)
	{
		// World 0 goes to the circle choice and 1 to the square choice. Any other value, such as
		// 2, goes to the rhombus choice.
		switch (world)
		{
			case 0: page.ChooseCircleWorld(map); break;
			case 1: page.ChooseSquareWorld(map); break;
			default: page.ChooseRombusWorld(map); break;
		}
	}

	static void BuildOptions(GameObject pages)
	{
		UIPageOptions page = Page<UIPageOptions>(pages, "Options");
		GameObject go = page.gameObject;
		// The same four settings toggles as the game menu, but wired to the Options page.
		Kit.Set(page, "toggleMusic", Kit.Toggle("ToggleMusic", go, on => page.ToggleMusic(), true));
		Kit.Set(page, "toggleSound", Kit.Toggle("ToggleSound", go, on => page.ToggleSound(), true));
		Kit.Set(page, "toggleVibro", Kit.Toggle("ToggleVibro", go, on => page.ToggleVibro(), true));
		Kit.Set(page, "toggleGQuality", Kit.Toggle("ToggleGQuality", go, on => page.ToggleGQuality(), true));

		// The main menu's social panel is built with the MainLobby page type, and the Twitter
		// account button is added to it.
		GameObject social = SocialPanel(go, PageType.MainLobby);
		Kit.Button("TwitterAccount", social, () => TwitterController.Instance.GetAccountDetail(), "Twitter account");
		Back(page);
	}

	/// <summary>The social panel, with a login/logout button, icon and user name per network.</summary>
	internal static GameObject SocialPanel(GameObject parent, PageType type)
	{
		GameObject social = Kit.Make("SocialPanel", parent);
		SocialLoginsLogout logins = Kit.Add<SocialLoginsLogout>(social, "PageType", type);
		Social(logins, "Facebook", logins.LoginLogoutFacebook);
		Social(logins, "Google", logins.LoginLogoutGoogle);
		Social(logins, "Twitter", logins.LoginLogoutTwitter);
		return social;
	}

	static void Social(SocialLoginsLogout logins, string net, UnityEngine.Events.UnityAction handler)
	{
		// The button's caption becomes the network's login text. Its icon starts with the logout
		// sprite, for example "Logout" + net.
		Button b = Kit.Button(net, logins.gameObject, handler, string.Empty);
		Kit.Set(logins, net + "LoginText", Label(b));
		Kit.Set(logins, net + "LoginImage", Kit.Image(net + "Icon", b.gameObject, "Logout" + net));
		Text user = Kit.Text(net + "Name", logins.gameObject);
		// The user name text starts hidden.
		user.gameObject.SetActive(false);
		Kit.Set(logins, net + "UserName", user);
	}

	static void BuildTutorial(GameObject pages)
	{
		UIPageTutorial page = Page<UIPageTutorial>(pages, "Tutorial");
		Kit.Text("Rules", page.gameObject, "Move a unit to a free cell. Four or more equal units that touch merge into the next kind.");
		Kit.Button("PlayTutorial", page.gameObject, page.PlayTutorial, "Play");
		Back(page);
	}

	static void BuildAchievements(GameObject pages)
	{
		UIPageAchievements page = Page<UIPageAchievements>(pages, "Achievements");
		GameObject go = page.gameObject;
		GameObject scroll = Kit.Make("Scroll", go);
		ScrollRect rect = scroll.AddComponent<ScrollRect>();
		GameObject content = Kit.Make("Content", scroll);
		// The Debug text is handed to the page as debug.
		Text debug = Kit.Text("Debug", go);

		// The achievement icon is built as a loose object, made into a prefab, and handed to the
		// page with Content as the parent.
		GameObject icon = Kit.Make("AchievementIcon");
		Kit.Image("Icon", icon, "Achievement");
		Text title = Kit.Text("Title", icon);
		Text description = Kit.Text("Description", icon);
		GameObject done = Kit.Image("Done", icon, "Done").gameObject;
		Kit.Add<AchievementIcon>(icon, "title", title, "description", description, "done", done);
		Kit.Prefab(icon);

		Kit.Set(page, "parent", content.transform);
		Kit.Set(page, "iconPrefab", icon);
		Kit.Set(page, "debug", debug);
		GameObject test = Kit.Make("TestAchievement", go);
		// The Test and Reset buttons call the tester directly.
		TestAchievement tester = test.AddComponent<TestAchievement>();
		Kit.Button("Test", test, tester.Test, "Test");
		Kit.Button("Reset", test, tester.Reset, "Reset");
		Back(page);
	}

	static void BuildAbout(GameObject pages)
	{
		UIPageAbout page = Page<UIPageAbout>(pages, "About");
		page.urlWWW = "https://game.example/";
		page.urlMail = "mailto:support@game.example";
		Kit.Text("AboutText", page.gameObject, "A merge puzzle about the balance of nature.");
		Kit.Button("WWW", page.gameObject, page.ButtonWWW, "game.example");
		Kit.Button("Mail", page.gameObject, page.ButtonMail, "support@game.example");
		Back(page);
	}

	static void BuildRecomended(GameObject pages)
	{
		UIPageRecomended page = Page<UIPageRecomended>(pages, "Recomended");
		GameObject go = page.gameObject;
		Kit.Text("RecommendText", go, "Recommend the game and get 500 eCoins for each network.");
		// The coin object carries a "+500" label, and RecommendController receives it as
		// CoinObject.
		GameObject coin = Kit.Image("Coin500", go, "Coin").gameObject;
		Kit.Text("Value", coin, "+500");
		Toggle fb = Kit.Toggle("FacebookDone", go, null);
		Toggle google = Kit.Toggle("GoogleDone", go, null);
		Toggle twitter = Kit.Toggle("TwitterDone", go, null);
		// The marks show what was already rewarded; only the share buttons act.
		fb.interactable = google.interactable = twitter.interactable = false;
		GameObject loading = Kit.Image("Loading", go, "Loading", false).gameObject;
		// The controller sits on the page itself and gets the share texture, the three marks and
		// the loading image.
		RecommendController rc = Kit.Add<RecommendController>(go, "shareTexture", Texture("ShareImage"), "CoinObject", coin,
			"FBToggle", fb, "GoogleToggle", google, "TwitterToggle", twitter, "Loading", loading);
		Kit.Button("ShareFacebook", go, rc.RecomendFacebook, "Facebook");
		Kit.Button("ShareGoogle", go, rc.RecomendGoogle, "Google+");
		Kit.Button("ShareTwitter", go, rc.RecomendTwitter, "Twitter");
		Kit.Button("Invite", go, () => FacebookController.Instance.Invite(), "Invite friends");
		// If Friends is null, the null-conditional passes null to SendGift. Otherwise it passes a
		// list of the friends' IDs.
		Kit.Button("SendGift", go, () => FacebookController.Instance.SendGift(FacebookController.Instance.Friends?.ConvertAll(f => f.FacebookID)), "Send a gift");
		Kit.Button("Gifts", go, () => FacebookController.Instance.GetGifts(), "Gifts");
		Kit.Button("Tweet", go, () => TwitterController.Instance.TweetWithImage(), "Tweet");
		Kit.Button("TweetScreenshot", go, () => TwitterController.Instance.TweetWithScreenshot(), "Tweet a screenshot");
		Back(page);
	}
}
