/*
 * Builds the GamePlay scene in code: a background canvas with scrolling layers and snow, a HUD
 * canvas with counters and popups, and a field canvas with the board, its prefabs, the rocket and
 * the crosshair. Build calls the parts in a fixed order because they hand objects to each other
 * through static fields that BuildHud fills and later parts read. Buttons whose handlers are built
 * later start with no action and are wired once those objects exist. Sizes given in world units
 * per world index are turned into canvas units by dividing by S.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The GamePlay scene as the editor lays it out: camera and scenery, the field canvas (field with
/// its prefabs, crosshair, rocket), the game canvas (counters, rocket panel, alarms, buttons, the
/// helper popup, the game menu popups, game over, leaderboard) and the game logic objects.
/// GameManager, the store and the system popup come from MainMenu.
/// </summary>
static class GamePlayScene
{
	/// <summary>Canvas scale: world units per canvas unit, a 1920-high screen is 10 units.</summary>
	const float S = 1f / 192f;
	// Per world (hexagonal, square, rhombic) in world units: cell spacing across and down, collider
	// radius, distance to an adjacent cell. Maps are 6x7, 7x7 and 6x7 cells.
	static readonly float[] DX = { 0.6062f, 0.7f, 0.45f };
	static readonly float[] DY = { 0.7f, 0.7f, 0.9f };
	/// <summary>
	/// A cell collider uses R[w] / S, so world 0 gets 0.35 * 192 = 67.2 canvas units.
	/// </summary>
	static readonly float[] R = { 0.35f, 0.37f, 0.25f };
	/// <summary>
	/// Fence prefabs take half of this as their length. For world 2 that is 0.6364 / 2 * 192 ≈ 61.1
	/// canvas units.
	/// </summary>
	static readonly float[] D = { 0.7f, 0.7f, 0.6364f };
	/// <summary>
	/// Each cell parent spans (W - 1) column steps and (H - 1) row steps, from the first cell to
	/// the last.
	/// </summary>
	static readonly int[] W = { 6, 7, 6 };
	static readonly int[] H = { 7, 7, 7 };
	/// <summary>
	/// Index 0, 1 or 2 matches the world, and the entry prefixes the region, morph and light sprite
	/// names, for example "HexRegion".
	/// </summary>
	static readonly string[] Shapes = { "Hex", "Square", "Rhomb" };
	// Objects one part of the build hands to another.
	static Text scoreText;
	/// <summary>
	/// rocketData receives the unlocked-map popup's texts and image in BuildGameMenu. coin receives
	/// the helper popup's balance text in BuildHelpers. scoreText is the target of the flying magic
	/// score in BuildField.
	/// </summary>
	static RocketData rocketData;
	static Coin coin;
	/// <summary>
	/// Both buttons are made in BuildHud with no click action. Build adds their listeners once the
	/// menu and helpers exist.
	/// </summary>
	static Image menuImage, magicImage;

	public static void Build()
	{
		Camera camera = Kit.Make("Main Camera").AddComponent<Camera>();
		// Disaster comes first so that BuildHud and BuildRocket can fill its alarm, counter and
		// rocket fields.
		Disaster disaster = Kit.Add<Disaster>(Kit.Make("Disaster"), "rocketFailChance", 30, "rocketFailRenewCellCD", 5, "tornadoCD", 10, "earthCD", 15,
			"meteoritCD", 12, "ufoCD", 20, "armagedonCD", 40, "armagedonAlarm", 3, "tornadoUnits", 3, "earthUnits", 4, "armagedonCells", 5);
		FieldData fieldData = Kit.Add<FieldData>(Kit.Make("FieldData"));
		BuildScenery(camera);

		GameObject ui = Canvas("Canvas", "GameController");
		GameObject hud = Kit.Make("AnyWorkZone", ui);
		hud.tag = "CanvasAnyWorkZone";
		// BuildHud must run before BuildField, BuildHelpers and BuildGameMenu, because it sets the
		// static fields they read.
		Score score = BuildHud(hud, disaster);

		GameObject fields = Canvas("CanvasFields", "CanvasFields");
		GameObject zone = Kit.Make("FieldWorkZone", fields);
		zone.tag = "CanvasFieldWorkZone";
		BuildField(zone);
		BuildRocket(zone, disaster);
		// Helpers is created here so that BuildCrosshair can fill its crosshair fields before
		// BuildHelpers builds its popup.
		Helpers helpers = Kit.Make("Helpers", ui).AddComponent<Helpers>();
		BuildCrosshair(zone, helpers);

		// The leaderboard is built before the menu because the menu's two Leaderboard buttons call
		// into its controller.
		LeaderboardsController leaderboards = MainMenuScene.BuildLeaderboards(ui);
		PopupGameMenu menu = BuildGameMenu(ui, leaderboards, fieldData, score);
		BuildHelpers(ui, helpers);
		// The menu's settings popup opens from the bottom-bar button. The helper popup opens from
		// the magic button.
		menuImage.GetComponent<Button>().onClick.AddListener(menu.ShowGameSettingsPopup);
		magicImage.GetComponent<Button>().onClick.AddListener(helpers.ShowPopup);
		// The menu refreshes this button (and its caption's outline) before its popup shows, so it
		// sits on the always-visible bar; it unlocks with the second Earth stage.
		menu.ChangeMapButton = Kit.Button("ChangePlanet", menuImage.transform.parent.gameObject, menu.ChangePlanet, "Change planet");
		// The button starts locked: not interactable, and with its caption outline switched off.
		menu.ChangeMapButton.interactable = false;
		menu.ChangeMapButton.GetComponentInChildren<Outline>().enabled = false;
		BuildGameOver(ui);
		GameObject ads = Kit.Image("PanelAds", ui, "PanelAds").gameObject;
		ads.tag = "PanelAds";
		// At -930 canvas units the ads panel sits about 4.84 world units below the centre, at the
		// bottom of the 10-unit screen.
		Place(ads, 0, -930);
	}

	/// <summary>
	/// Scaling the root by S makes one canvas unit equal 1/192 world unit. The top panel at 860,
	/// for example, sits 860 / 192 ≈ 4.48 units up.
	/// </summary>
	static GameObject Canvas(string name, string tag)
	{
		GameObject go = MainMenuScene.Canvas(name, tag);
		go.transform.localScale = new Vector3(S, S, S);
		return go;
	}

	/// <summary>
	/// This sets the local position in the parent's units, so x and y on these canvases are canvas
	/// units.
	/// </summary>
	static void Place(GameObject go, float x, float y)
	{
		go.transform.localPosition = new Vector3(x, y, 0);
	}

	static ParticleSystem PS(string name, GameObject parent)
	{
		return Kit.Make(name, parent).AddComponent<ParticleSystem>();
	}

	/// <summary>
	/// Every game menu popup uses the same two clips, ShowPopup and HidePopup, 0.3 s each.
	/// </summary>
	static Animator Popup(GameObject go)
	{
		return Kit.Anim(go, "ShowPopup", 0.3f, "HidePopup", 0.3f);
	}

	/// <summary>
	/// PerMap("Background", 1) asks Kit for 5 sprites under the prefix "BackgroundW1M". The map
	/// icons pass a count of 6.
	/// </summary>
	static List<Sprite> PerMap(string prefix, int world, int count = 5)
	{
		return Kit.Sprites(prefix + "W" + world + "M", count);
	}

	static void BuildScenery(Camera camera)
	{
		GameObject back = Canvas("CanvasBackground", "Untagged");
		Image image = Kit.Image("Background", back);
		Kit.Add<Background>(image.gameObject, "world0", PerMap("Background", 0), "world1", PerMap("Background", 1), "world2", PerMap("Background", 2));
		GameObject scroll = Kit.Image("BackgroundScroll", back, "BackgroundScroll").gameObject;
		// The size 1080 * S = 5.625 world units is one 1080-wide canvas image. This layer scrolls
		// left at 0.2, and the cloud layer scrolls right at 0.1.
		Kit.Add<BackgroundControll>(scroll, "backGroundDirection", BackGroundDirection.Left, "backgroundSpeed", 0.2f, "backgroundSize", 1080 * S);
		Image middle = Kit.Image("BackgroundMiddle", back);
		GameObject clouds = Kit.Make("Clouds", back);
		GameObject cloudLayer = Kit.Image("CloudLayer", clouds, "Clouds").gameObject;
		Place(cloudLayer, 0, 700);
		Kit.Add<BackgroundControll>(cloudLayer, "backGroundDirection", BackGroundDirection.Right, "backgroundSpeed", 0.1f, "backgroundSize", 1080 * S);
		BuildSnow(clouds);
		// CloudsController gets one sky colour and one list of 5 middle-layer sprites per world,
		// in world order 0, 1, 2.
		Kit.Add<CloudsController>(back, "MainCamera", camera, "Clouds", clouds, "BackgroundMiddle", middle,
			"SkyboxColors", new List<Color> { new Color(0.53f, 0.81f, 0.98f, 1f), new Color(0.6f, 0.45f, 0.8f, 1f), new Color(0.1f, 0.1f, 0.3f, 1f) },
			"World0Middle", PerMap("Middle", 0), "World1Middle", PerMap("Middle", 1), "World2Middle", PerMap("Middle", 2));
	}

	/// <summary>Snow falls from the clouds across the top of the sky onto a floor above the board:
	/// CreatorSnow removes loose flakes that reach it, DownSnow (same place) the ones that settled.</summary>
	static void BuildSnow(GameObject clouds)
	{
		// The flake is built as a loose object and then turned into a prefab, which CreatorSnow
		// receives as snowPrefab.
		GameObject flake = Kit.Make("Snowflake");
		flake.tag = "Snowflake";
		flake.AddComponent<Image>().sprite = Kit.Sprite("Snowflake");
		flake.AddComponent<Rigidbody2D>();
		flake.AddComponent<CircleCollider2D>().radius = 8;
		flake.AddComponent<Snowflake>();
		Kit.Prefab(flake);

		GameObject down = Kit.Make("DownSnow", clouds);
		Place(down, 0, 870);
		down.AddComponent<BoxCollider2D>().size = new Vector2(1600, 60);
		down.AddComponent<DownSnow>();
		GameObject snow = Kit.Make("Snow", clouds);
		// Snow shares DownSnow's position and its 1600 by 60 box, so both floors catch flakes at
		// the same height.
		Place(snow, 0, 870);
		snow.AddComponent<BoxCollider2D>().size = new Vector2(1600, 60);
		GameObject begin = Kit.Make("BeginCreation", snow);
		// The spawn line runs from x -540 to 540, the 1080-wide screen, 130 canvas units above the
		// floor.
		Place(begin, -540, 130);
		GameObject end = Kit.Make("EndCreation", snow);
		Place(end, 540, 130);
		Kit.Add<CreatorSnow>(snow, "snowPrefab", flake, "bedinCreation", begin.transform, "endCreation", end.transform, "fpsTime", 0.2f);
	}

	static Score BuildHud(GameObject hud, Disaster disaster)
	{
		GameObject top = Kit.Make("TopPanel", hud);
		Place(top, 0, 860);
		scoreText = Kit.Text("ScoreText", top, "0");
		Place(scoreText.gameObject, -380, 20);
		Text fullScoreText = Kit.Text("FullScoreText", top, "0");
		Place(fullScoreText.gameObject, -380, -40);
		GameObject coinIcon = Kit.Image("CoinIcon", top, "Coin").gameObject;
		Place(coinIcon, 250, 20);
		Text coinText = Kit.Text("CoinText", top, "0");
		Place(coinText.gameObject, 330, 20);
		// The HUD Coin shows its balance in coinText. BuildHelpers later adds the helper popup's
		// balance text.
		coin = Kit.Add<Coin>(Kit.Make("Coin", hud), "CoinBalancetext1", coinText);
		Place(Kit.Button("AddCoins", top, coin.ChargeCions, "+").gameObject, 450, 20);

		GameObject flying = Kit.Image("FlyingCoin", hud, "Coin").gameObject;
		Text coinValue = Kit.Text("CoinValue", flying);
		// Score flies the FlyingCoin image to the coin icon's transform. It is handed both score
		// texts.
		Score score = Kit.Add<Score>(Kit.Make("Score", hud), "scoreText", scoreText, "fullScoreText", fullScoreText,
			"CoinTarget", coinIcon.transform, "FlyingCoin", flying.transform, "CoinValueText", coinValue, "partMultiplier", 10);

		GameObject rocket = Kit.Image("RocketPanel", top, "RocketPanel").gameObject;
		Animator turn = Kit.Anim(rocket, "Idle", 0f, "RocketTurn", 1f, "UnlockLevel", 1.5f);
		Image filler = Kit.Image("RocketFiller", rocket, "RocketFiller");
		Text count = Kit.Text("RocketCount", rocket, "0/3");
		Image nextMap = Kit.Image("NextMapImage", rocket);
		Image locker = Kit.Image("Locker", rocket, "Locked");
		// The next-map icon lists hold 6 sprites per world. The rocket panel's animator plays
		// RocketTurn over 1 s and UnlockLevel over 1.5 s.
		rocketData = Kit.Add<RocketData>(rocket, "rocketStartCountText", count, "bonusCoinAtMap", 250, "bonusCoinAtPlanet", 1000,
			"Filler", filler, "RocketTurnAnimator", turn, "NextMapImage", nextMap, "LockerImage", locker,
			"NextMapListWorld0", PerMap("MapIcon", 0, 6), "NextMapListWorld1", PerMap("MapIcon", 1, 6), "NextMapListWorld2", PerMap("MapIcon", 2, 6));

		// The alarm object starts inactive. Disaster gets the object, its shared Image and both
		// alarm sprites.
		GameObject alarms = Kit.Make("Alarms", hud, false);
		Place(alarms, 0, 640);
		Image alarm = alarms.AddComponent<Image>();
		alarm.sprite = Kit.Sprite("GameOverAlarm");
		Kit.Set(disaster, "Alarms", alarms);
		Kit.Set(disaster, "AlarmImage", alarm);
		Kit.Set(disaster, "GameOverAlarmSprite", Kit.Sprite("GameOverAlarm"));
		Kit.Set(disaster, "ArmagedonAlarmSprite", Kit.Sprite("ArmagedonAlarm"));
		Kit.Anim(alarms, "Pulse", 0.5f);
		GameObject counters = Kit.Make("Disasters", top);
		Place(counters, 0, -120);
		string[] names = { "Tornado", "Earth", "Meteorit", "Ufo", "Armagedon" };
		// The five counters sit at x = 200 * i - 400, which gives -400, -200, 0, 200 and 400. Each
		// one fills the Disaster field made from the lower-cased name, for example "Tornado" fills
		// "tornadoText".
		for (int i = 0; i < names.Length; i++)
		{
			Text counter = Kit.Text(names[i] + "Counter", counters, "0");
			Place(counter.gameObject, 200 * i - 400, 0);
			Kit.Set(disaster, names[i].ToLower() + "Text", counter);
		}

		GameObject bottom = Kit.Make("BottomPanel", hud);
		Place(bottom, 0, -820);
		// Both bottom buttons get no action here. Build adds their listeners after the menu and
		// helpers are made.
		menuImage = Kit.Button("GameMenuButton", bottom, null).GetComponent<Image>();
		Place(menuImage.gameObject, -400, 0);
		magicImage = Kit.Button("MagicButton", bottom, null).GetComponent<Image>();
		Place(magicImage.gameObject, 400, 0);
		PS("PS_MagicButton", magicImage.gameObject);
		return score;
	}

	static void BuildField(GameObject zone)
	{
		GameObject go = Kit.Make("Field", zone);
		Place(go, 0, -60);
		List<Transform> parents = new List<Transform>();
		for (int w = 0; w < 3; w++)
		{
			// The cells spread from corner 0 to corner 2; odd columns of worlds 0 and 2 sit half a row higher.
			GameObject p = Kit.Make("CellParent" + w, go);
			RectTransform rt = p.GetComponent<RectTransform>() ?? p.AddComponent<RectTransform>();
			// For world 0 this is (5 * 0.6062, 6 * 0.7) * 192 ≈ (582, 806.4). For world 2 it is (5
			// * 0.45, 6 * 0.9) * 192 = (432, 1036.8).
			rt.sizeDelta = new Vector2((W[w] - 1) * DX[w] / S, (H[w] - 1) * DY[w] / S);
			// The raised odd columns add half a row on top, so the parent moves down a quarter row
			// to balance it. That is 0.7 / 4 * 192 = 33.6 canvas units for world 0 and 43.2 for
			// world 2. World 1 stays at 0.
			Place(p, 0, w == 1 ? 0 : -DY[w] / 4 / S);
			parents.Add(p.transform);
		}
		GameObject pool = Kit.Make("CellPool", go);
		GameObject next = Kit.Make("NextCells", go);
		Place(next, 0, 700);
		GameObject magicPool = Kit.Make("MagicScorePool", go);
		ParticleSystem magicPS = PS("MagicPS", go);
		GameObject failMove = Kit.Make("FailMove", go);
		Place(failMove, 0, 560);
		GameObject failText = Kit.Text("TextFailMove", failMove, "No way!").gameObject;
		Animator failAnim = Kit.Anim(failMove, "Idle", 0f, "NoWay", 1f);
		// The clip shows the message while it plays.
		failAnim.AddEvent("NoWay", 0f, () => failText.SetActive(true));
		failAnim.AddEvent("NoWay", 1f, () => failText.SetActive(false));

		List<GameObject> cells = new List<GameObject>(), sprites = new List<GameObject>(), fences = new List<GameObject>();
		// The three lists are filled in world order, so index w in each list belongs to world w.
		for (int w = 0; w < 3; w++)
		{
			cells.Add(CellPrefab(w));
			sprites.Add(CellSpritePrefab(w));
			fences.Add(FencePrefab(w));
		}
		GameObject nextCell = Kit.Make("NextCell");
		Kit.Add<NextCell>(nextCell, "image", nextCell.AddComponent<Image>());
		Kit.Prefab(nextCell);
		// The magic score prefab is pooled under MagicScorePool, and Field is given scoreText as
		// its target.
		GameObject magic = Kit.Make("MagicScore");
		Image magicImage = magic.AddComponent<Image>();
		magicImage.sprite = Kit.Sprite("MagicScore");
		Kit.Add<PoolObject>(magic, "Image", magicImage, "Trail", magic.AddComponent<TrailRenderer>());
		Kit.Prefab(magic);
		GameObject line = Kit.Image("LineSnake", null, "LineSnake").gameObject;
		Kit.Prefab(line);

		CellLightControll light = go.AddComponent<CellLightControll>();
		// All the field's prefabs, pools, sprites and targets go to Field in a single call, as
		// pairs of field name and value.
		Kit.Add<Field>(go, "cellPrefab", cells, "cellSpritePrefabs", sprites, "cellParent", parents,
			"cellSprite", Kit.Sprites("Unit", 9), "cellSecondSprite", Kit.Sprites("Unit", 3, 11),
			"fireColor", new List<Color> { new Color(1f, 0.5f, 0f, 1f), new Color(1f, 0.1f, 0f, 1f) },
			"fencePrefab", fences, "lineSnakePrefab", line, "PoolParentTransform", pool.transform,
			"PoolNextParentTransform", next.transform, "PoolMagicScoreParentTransform", magicPool.transform,
			"MagicTargetTransform", scoreText.transform, "MagicScorePrefab", magic, "MagicPS", magicPS,
			"textFailMove", failText.transform, "FailMoveAnimator", failAnim, "nextCellPrefab", nextCell,
			"nextCellParent", next.transform, "CellLightControll", light, "RocketFailCell", new List<Cell>(), "corners", new Vector3[0]);
	}

	/// <summary>A cell: Cell and its collider on the root, the images, index text and effects below.</summary>
	static GameObject CellPrefab(int w)
	{
		GameObject go = Kit.Make("Cell");
		// The collider radius comes from world units converted to canvas units, for example 0.37 *
		// 192 ≈ 71 for world 1.
		go.AddComponent<CircleCollider2D>().radius = R[w] / S;
		Image region = Kit.Image("Region", go, Shapes[w] + "Region");
		if (w == 2)
		{
			// Only the rhombic world turns its region image, by 45 degrees.
			region.transform.localRotation = Quaternion.Euler(0, 0, 45);
		}
		Image morf = Kit.Image("RegionMorf", go, Shapes[w] + "RegionMorf");
		// The morph, shadow, outline, animation image and black hole all start hidden or off. Cell
		// and SpriteIdleAnimation get references to turn them on.
		morf.enabled = false;
		Image light = Kit.Image("CellLight", go, Shapes[w] + "Light");
		Image shadow = Kit.Image("Shadow", go, "Shadow");
		shadow.enabled = false;
		Image image = Kit.Image("Image", go, "Unit0");
		Outline outline = image.gameObject.AddComponent<Outline>();
		outline.enabled = false;
		Canvas canvas = image.gameObject.AddComponent<Canvas>();
		Image anim = Kit.Image("AnimImage", go);
		anim.enabled = false;
		Text text = Kit.Text("Text", go);
		ParticleSystem cloud = PS("RegionCloudPS", go);
		GameObject hole = Kit.Make("BlackHole", go, false);
		PS("PS_Fire", hole);
		PS("PS_Smoke", hole);
		SpriteIdleAnimation idle = Kit.Add<SpriteIdleAnimation>(go, "animImage", anim, "regionCloudPS", cloud,
			"BlackHoleSprite", Kit.Sprite("BlackHole"), "BlackHole", hole);
		// The clips are Pulse (0.5 s), AlienHiHi (1 s) and CellRocketFail_1 (1.5 s). The events
		// added below are keyed to these clip names and lengths.
		Animator animator = Kit.Anim(go, "Idle", 0f, "Pulse", 0.5f, "AlienHiHi", 1f, "CellRocketFail_1", 1.5f);
		Cell cell = Kit.Add<Cell>(go, "SpriteIdleAnimation", idle, "text", text, "region", region, "regionMorf", morf,
			"shadow", shadow, "image", image, "cellLightImage", light, "imageOutline", outline, "anim", animator,
			"ImageCanvas", canvas, "PS_Boom", PS("PS_Boom", go), "PS_BigBoom", PS("PS_BigBoom", go),
			"PS_MeteoritBoom", PS("PS_MeteoritBoom", go));
		// The alien waves over its neighbours; a boy scout next to it then takes it on.
		animator.AddEvent("AlienHiHi", 0f, () => cell.OverrideSorting(10));
		animator.AddEvent("AlienHiHi", 1f, () => { cell.OverrideSorting(0); cell.DragonSlayer(); });
		// When the rocket-fail clip starts, the cell's sprite is swapped.
		animator.AddEvent("CellRocketFail_1", 0f, cell.OverrideRocketFailSprite);
		return Kit.Prefab(go);
	}

	/// <summary>The flying copy of a unit, pooled.</summary>
	static GameObject CellSpritePrefab(int w)
	{
		GameObject go = Kit.Make("CellSprite");
		Image image = go.AddComponent<Image>();
		image.sprite = Kit.Sprite("Unit0");
		TrailRenderer trail = go.AddComponent<TrailRenderer>();
		Kit.Add<CellSprite>(go, "image", image);
		Kit.Add<PoolObject>(go, "Image", image, "Trail", trail);
		return Kit.Prefab(go);
	}

	/// <summary>A fence segment: placed on its cell and turned towards a neighbour, its collider and
	/// image lie across the link, halfway to that neighbour.</summary>
	static GameObject FencePrefab(int w)
	{
		GameObject go = Kit.Make("Fence");
		// As long as half the link: it cannot reach the links to the other neighbours.
		float half = D[w] / 2 / S;
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		// For world 0, half = 0.35 * 192 = 67.2. The box is 67.2 by 13.44, and its centre is
		// raised 67.2 toward the neighbour.
		box.size = new Vector2(half, half / 5);
		box.offset = new Vector2(0, half);
		Place(Kit.Image("FenceImage", go, "Fence").gameObject, 0, half);
		GameObject p0 = Kit.Make("Point0", go);
		// The two points mark the segment's ends, at ±half / 2 across the link, for example ±33.6
		// for world 0.
		Place(p0, -half / 2, half);
		GameObject p1 = Kit.Make("Point1", go);
		Place(p1, half / 2, half);
		Kit.Add<Fence>(go, "point", new List<Transform> { p0.transform, p1.transform }, "breakable", true, "strength", 1);
		return Kit.Prefab(go);
	}

	static void BuildRocket(GameObject zone, Disaster disaster)
	{
		// The rocket starts inactive. Disaster gets its transform and an animator with the Rocket
		// and RocketFail clips, 2 s each.
		GameObject rocket = Kit.Image("Rocket", zone, "Rocket", false).gameObject;
		PS("PS_RocketFire", rocket);
		Animator anim = Kit.Anim(rocket, "Rocket", 2f, "RocketFail", 2f);
		Kit.Set(disaster, "RocketTransform", rocket.transform);
		Kit.Set(disaster, "RocketAnimator", anim);
	}

	static void BuildCrosshair(GameObject zone, Helpers helpers)
	{
		// The crosshair and its extra image start inactive. All of its parts are handed to Helpers
		// below.
		GameObject crosshair = Kit.Make("Crosshair", zone, false);
		Image image = Kit.Image("CrosshairImage", crosshair, "CrosshairScientist");
		Image add = Kit.Image("CrosshairImageAdd", crosshair, "CrosshairAdd", false);
		Text text = Kit.Text("CrosshairText", crosshair);
		Place(text.gameObject, 0, 120);
		Animator textAnim = Kit.Anim(text.gameObject, "Idle", 0f, "ChooseTarget", 1.5f);
		// Each helper has a crosshair clip by its own name, next to the Idle, Pulse and
		// ExtinguisherOn clips.
		Animator anim = Kit.Anim(crosshair, "Idle", 0f, "Pulse", 1f, "ExtinguisherOn", 1.5f, "Scientist", 1f, "Hunter", 1f, "Virus", 1f, "FireSquad", 1f);
		ExtinguisherControll ext = Kit.Add<ExtinguisherControll>(crosshair, "PS_Extinguisher", PS("PS_Extinguisher", crosshair));
		// The spray starts halfway through the clip.
		anim.AddEvent("ExtinguisherOn", 0.5f, ext.ExtinguisherON);
		Kit.Set(helpers, "Crosshair", crosshair);
		Kit.Set(helpers, "CrosshairImage", image);
		Kit.Set(helpers, "CrosshairImageAdd", add);
		Kit.Set(helpers, "CrosshairText", text);
		Kit.Set(helpers, "CrosshairAnimator", anim);
		Kit.Set(helpers, "CrosshairTextAnimator", textAnim);
	}

	/// <summary>The helper popup: five helpers with their prices, the coin balance, the store button
	/// and what shows when coins are short.</summary>
	static void BuildHelpers(GameObject ui, Helpers helpers)
	{
		GameObject popup = Kit.Make("HelpersPopup", ui);
		Kit.Image("HelpersBack", popup, "PopupBack");
		Text description = Kit.Text("HelpersDescription", popup);
		Text balance = Kit.Text("HelpersCoins", popup, "0");
		// The helper popup's balance is the Coin's second balance text, so the HUD and the popup
		// show the same count.
		Kit.Set(coin, "CoinBalancetext2", balance);
		string[] names = { "Clone", "Hunt", "ME", "FS", "Swap" };
		string[] captions = { "Scientist", "Hunter", "Virus", "Fire squad", "Swap" };
		GameObject[] groups = new GameObject[5];
		for (int i = 0; i < 5; i++)
		{
			// Each lambda needs its own copy of the index. Capturing i itself would make every
			// button call ChooseHelper(5).
			int id = i;
			groups[i] = Kit.Make(names[i], popup);
			// The five helper rows sit at y = 300, 150, 0, -150 and -300.
			Place(groups[i], 0, 300 - 150 * i);
			Kit.Button(names[i] + "Button", groups[i], () => helpers.ChooseHelper(id), captions[i]);
			// The price texts fill the fields PriceTextHelper0 to PriceTextHelper4, in the same
			// order as the names.
			Kit.Set(helpers, "PriceTextHelper" + i, Kit.Text(names[i] + "Price", groups[i]));
		}
		// The store button opens the helpers' store and then runs the Coin's charge action.
		UnityAction store = () => { helpers.OpenStore(); coin.ChargeCions(); };
		GameObject storeButton = Kit.Button("StoreButton", popup, store, "Store").gameObject;
		GameObject noMoney = Kit.Make("NoMoney", popup);
		Kit.Button("BuyCoins", noMoney, coin.ChargeCions, "Get eCoins");
		Kit.Button("NoMoneyBack", noMoney, helpers.NoEcoinsOff, "Back");
		Kit.Button("CloseHelpers", popup, helpers.HidePopup, "Close");

		Kit.Set(helpers, "panel", popup);
		Kit.Set(helpers, "HelpersDescription", description);
		Kit.Set(helpers, "Clone", groups[0]);
		Kit.Set(helpers, "Hunt", groups[1]);
		Kit.Set(helpers, "ME", groups[2]);
		Kit.Set(helpers, "FS", groups[3]);
		Kit.Set(helpers, "Swap", groups[4]);
		Kit.Set(helpers, "NoMoneyElements", noMoney);
		Kit.Set(helpers, "StoreButtonObject", storeButton);
		Kit.Set(helpers, "MagicButtonImage", magicImage);
		// These are three magic button sprites, the normal menu sprite and its cancel-helper
		// sprite, and five crosshair sprites in the helper order of the names array.
		Kit.Set(helpers, "MagicButtonSprites", new List<Sprite> { Kit.Sprite("MagicButton"), Kit.Sprite("MagicButtonConfirm"), Kit.Sprite("MagicButtonSwap") });
		Kit.Set(helpers, "GameMenuButtonImage", menuImage);
		Kit.Set(helpers, "GameMenuButtonSprites", new List<Sprite> { Kit.Sprite("GameMenuButton"), Kit.Sprite("CancelHelperButton") });
		Kit.Set(helpers, "CrosshairSprites", new List<Sprite> { Kit.Sprite("CrosshairScientist"), Kit.Sprite("CrosshairHunter"),
			Kit.Sprite("CrosshairVirus"), Kit.Sprite("CrosshairFireSquad"), Kit.Sprite("CrosshairSwap") });
		Kit.Set(helpers, "helperMultiplier", 1.2f);
		Kit.Set(helpers, "cellLightColor", new List<Color> { Color.white, new Color(0.4f, 1f, 0.4f, 1f), new Color(1f, 0.9f, 0.3f, 1f) });
	}

	static PopupGameMenu BuildGameMenu(GameObject ui, LeaderboardsController leaderboards, FieldData fieldData, Score score)
	{
		GameObject go = Kit.Make("PopupGameMenu", ui);
		PopupGameMenu menu = go.AddComponent<PopupGameMenu>();
		// One hide action serves every Resume, Close, No and OK button in the menu's popups.
		UnityAction hide = menu.HidePopup;

		// Every popup of the game menu starts inactive with its show and hide clips. PopupGameMenu
		// gets a reference to each one.
		GameObject game = Kit.Make("PopupGameSettings", go, false);
		Popup(game);
		Kit.Text("Title", game, "Menu");
		Kit.Button("Resume", game, hide, "Resume");
		Kit.Button("Settings", game, menu.ShowSettings, "Settings");
		// The menu closes as the board opens, so closing the board returns to play.
		Kit.Button("Leaderboard", game, hide, "Leaderboard").onClick.AddListener(leaderboards.OpenLeaderboardsPopup);
		// Restart calls FieldData's ResetProgress directly, not through the menu.
		Kit.Button("Restart", game, fieldData.ResetProgress, "Restart");
		Kit.Button("ToMainMenu", game, menu.LoadMainMenu, "Main menu");
		menu.PopupGameSettings = game;

		GameObject settings = Kit.Make("PopupSettings", go, false);
		Popup(settings);
		Kit.Text("Title", settings, "Settings");
		// Each toggle ignores the new value it reports and calls the menu's matching toggle
		// method.
		Kit.Set(menu, "toggleMusic", Kit.Toggle("ToggleMusic", settings, on => menu.ToggleMusic(), true));
		Kit.Set(menu, "toggleSound", Kit.Toggle("ToggleSound", settings, on => menu.ToggleSound(), true));
		Kit.Set(menu, "toggleVibro", Kit.Toggle("ToggleVibro", settings, on => menu.ToggleVibro(), true));
		Kit.Set(menu, "toggleGQuality", Kit.Toggle("ToggleGQuality", settings, on => menu.ToggleGQuality(), true));
		MainMenuScene.SocialPanel(settings, PageType.GamePlay);
		Kit.Button("CloseSettings", settings, hide, "Close");
		menu.PopupSettings = settings;

		GameObject exit = Kit.Make("PopupExit", go, false);
		Popup(exit);
		Kit.Text("Question", exit, "Leave for the main menu?");
		Kit.Button("ExitYes", exit, menu.LoadMainMenu, "Yes");
		Kit.Button("ExitNo", exit, hide, "No");
		menu.PopupExit = exit;

		GameObject unlocked = Kit.Make("PopupMapUnlocked", go, false);
		Popup(unlocked);
		// These popup parts go into rocketData, which BuildHud has already set.
		rocketData.NextMapDescriptionOnPopup = Kit.Text("UnlockedDescription", unlocked);
		rocketData.NextMapImageOnPopup = Kit.Image("UnlockedMapImage", unlocked);
		rocketData.NextMapNameOnPopup = Kit.Text("UnlockedMapName", unlocked);
		rocketData.NextMapBonusOnPopup = Kit.Text("UnlockedBonus", unlocked);
		Kit.Button("PlayNextMap", unlocked, menu.ChangePlanet, "Choose stage");
		Kit.Button("UnlockedOk", unlocked, hide, "OK");
		menu.PopupMapUnlocked = unlocked;

		GameObject exchange = Kit.Make("PopupExchangeTime", go, false);
		Animator exchangeAnim = Popup(exchange);
		// At the start of the exchange popup's show clip, Score shows the best score.
		exchangeAnim.AddEvent("ShowPopup", 0f, score.ShowBestScore);
		Kit.Text("Title", exchange, "Score into eCoins");
		menu.ScoreValueText = Kit.Text("ExchangeScore", exchange, "0");
		menu.PercentValueText = Kit.Text("ExchangePercent", exchange);
		menu.TotalValueText = Kit.Text("ExchangeTotal", exchange, "0");
		// Unlike the menu's Leaderboard button, this one opens the board without hiding the
		// exchange popup.
		Kit.Button("ExchangeLeaderboard", exchange, leaderboards.OpenLeaderboardsPopup, "Leaderboard");
		menu.PopupExchangeTime = exchange;

		GameObject congratulation = Kit.Make("PopupCongratulation", go, false);
		Popup(congratulation);
		Kit.Text("Congratulation", congratulation, "Every planet is saved! +2000 eCoins");
		Kit.Button("CongratulationOk", congratulation, hide, "OK");
		menu.PopupCongratulation = congratulation;
		return menu;
	}

	static void BuildGameOver(GameObject ui)
	{
		GameObject go = Kit.Make("GameOver", ui);
		GameOverPanel over = go.AddComponent<GameOverPanel>();
		// The panel starts inactive. GameOverPanel holds it and the video button.
		GameObject panel = Kit.Make("GameOverPanel", go, false);
		Kit.Image("GameOverBack", panel, "PopupBack");
		Kit.Text("GameOverText", panel, "Game over");
		Button video = Kit.Button("VideoButton", panel, over.WatchVideo, "Watch a video to free cells");
		Kit.Button("TryAgainButton", panel, over.TryAgain, "Try again");
		Kit.Button("GameOverMenuButton", panel, over.MainMenu, "Main menu");
		over.panel = panel;
		Kit.Set(over, "buttonVideo", video);
	}
}
