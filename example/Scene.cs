// The host's part: builds, in code, the one scene that the game's scripts run in. Only what the
// scripts find by name or tag, tap, or take from their public fields is made. Engine scene files
// are not written; textures, fonts and clips are blank placeholders named after their fields.
//
// Layout (the cameras look straight down, screen up is world +z):
// - the menu and options around (100, 0, 0), seen by MenuCamera;
// - the city as MainGameScript.ToWorldCoords lays it out with blocks 4 wide: block (X,Y) centred
//   at (4(1.5-X), 0, 4(Y-2.5)), firestation at (3,4); the HUD below it, the key bar above it,
//   popups high above both; seen by GameplayCamera.
using System;
using System.Reflection;
using UnityEngine;

public static class Scene
{
	/// <summary>
	/// World units between neighbouring waypoints and between block centres; BuildCity multiplies
	/// grid indices by it, so block (0,0) is centred at (6, 0, -10).
	/// </summary>
	private const float BLOCK = 4f;

	public static void Build()
	{
		// Managers
		GameObject goGlobal = Make("Global Manager");
		goGlobal.AddComponent<Global>();
		// The prompt component starts disabled, while Global on the same object stays enabled.
		goGlobal.AddComponent<FullVersionPrompt>().enabled = false;
		// These three screen objects have no size, so Make gives them neither a renderer nor a
		// collider; only their tags Menu, Options and Game set them apart.
		Make("MenuScreen", null, Vector3.zero, 0, 0, false, false, "Menu").AddComponent<Menu>();
		Make("OptionsScreen", null, Vector3.zero, 0, 0, false, false, "Options").AddComponent<Options>();
		Make("GameScreen", null, Vector3.zero, 0, 0, false, false, "Game").AddComponent<Game>();
		Make("OpenFeint").AddComponent<OpenFeintController>();
		Make("Analytics").AddComponent<Analytics>();
		AudioManager audio = Make("SoundManager").AddComponent<AudioManager>();
		// There is one placeholder clip per name in AudioManager.eSounds, in declaration order, so
		// arrClips[i] is named after the i-th enum name; the first clip gets length 60 and every
		// other clip gets length 1.
		string[] arrSounds = Enum.GetNames(typeof(AudioManager.eSounds));
		audio.arrClips = new AudioClip[arrSounds.Length];
		for (int i = 0; i < arrSounds.Length; ++i)
		{
			audio.arrClips[i] = new AudioClip(arrSounds[i], i == 0 ? 60f : 1f);
		}
		// Size is half the view height, so size 6 shows 12 world units top to bottom, the depth of
		// the 20 by 12 menu planes. OptionsCamera shares MenuCamera's place.
		AddCamera(Make("MenuCamera", null, new Vector3(100, 50, 0)), 6, true);
		AddCamera(Make("OptionsCamera", null, new Vector3(100, 50, 0)), 6, false);
		// Size 17 centred at z -8 shows z from -25 to 9, the band the HUD and the key bar are laid
		// out in.
		AddCamera(Make("GameplayCamera", null, new Vector3(0, 50, -8)), 17, true);

		BuildMenu();
		BuildCity();
		BuildGame();
	}

	private static void BuildMenu()
	{
		// Fill only sets fields whose type is exactly Texture2D, Font, Material or GUISkin, so the
		// Texture2D[] field is set on its own afterwards, with textures named ttTutorialScreens0
		// to ttTutorialScreens2.
		MenuManger menu = Make("MenuManager").AddComponent<MenuManger>();
		Fill(menu);
		menu.ttTutorialScreens = Textures("ttTutorialScreens", 3);
		OptionsMenu options = Make("OptionsManager").AddComponent<OptionsMenu>();
		Fill(options);

		// The cameras look down from y 50, so a higher y is nearer the camera. White at y 30 lies
		// above every menu plane, and the render-only Background and MenuBackground lie below the
		// rest at y -1 and -2.
		Make("White", null, new Vector3(100, 30, 0), 20, 12);
		Make("Background", null, new Vector3(100, -1, 0), 20, 12, true, false);
		Make("MenuBackground", null, new Vector3(100, -2, 0), 20, 12, true, false);
		// The six movers slide between their _Start and _End markers.
		Mover("MenuLogo", new Vector3(100, 5, 4), new Vector3(100, 5, 12), 8, 3, true);
		Mover("MenuCity", new Vector3(97, 1, -2.5f), new Vector3(80, 1, -2.5f), 6, 6, true);
		// ButtonContainer has no size, so it only acts as a parent. Its buttons are made at world
		// positions and keep their offsets from it (NewGame at z 1.5 is 2.5 up-screen from it), so
		// they follow it from x 106 to its end at 122.
		GameObject goButtons = Mover("ButtonContainer", new Vector3(106, 5, -1), new Vector3(122, 5, -1), 0, 0, false);
		Mover("MenuLogoImage", new Vector3(93, 4, 3), new Vector3(93, 4, 12), 5, 4, true);
		Mover("MenuFeedbackGUI", new Vector3(80, 4, 3), new Vector3(93, 4, 3), 5, 4, true);
		// MenuFeed runs from (93, 4, 12) to (93, 4, 3), the reverse of MenuLogoImage's path. It
		// has no size itself; FeedPanel draws it, and the two corners mark the panel's top-left
		// (90.5, 14) and bottom-right (95.5, 10), which is 93 ± 2.5 and 12 ± 2.
		GameObject goFeed = Mover("MenuFeed", new Vector3(93, 4, 12), new Vector3(93, 4, 3), 0, 0, false);
		Make("FeedPanel", goFeed, new Vector3(93, 4, 12), 5, 4, true, false);
		Make("FeedCorner1", goFeed, new Vector3(90.5f, 4, 14));
		Make("FeedCorner2", goFeed, new Vector3(95.5f, 4, 10));
		goFeed.AddComponent<RSSGUI>();

		Make("NewGame", goButtons, new Vector3(106, 5, 1.5f), 6, 1.2f);
		Make("Resume", goButtons, new Vector3(106, 5, 0), 6, 1.2f);
		Make("Leaderboards", goButtons, new Vector3(104.4f, 5, -1.5f), 2.8f, 1.2f);
		Make("Achievements", goButtons, new Vector3(107.6f, 5, -1.5f), 2.8f, 1.2f);
		// The lock icon renders without a collider, at y 6 above the y 5 buttons.
		Make("MenuLockIcon", goButtons, new Vector3(108.8f, 6, -1.5f), 0.6f, 0.6f, true, false);
		Make("Rules", goButtons, new Vector3(104.4f, 5, -3), 2.8f, 1.2f);
		Make("MenuOptions", goButtons, new Vector3(107.6f, 5, -3), 2.8f, 1.2f);
		Make("Share", goButtons, new Vector3(106, 5, -4.6f), 2.8f, 1);
		Make("SendFeedback", null, new Vector3(91.8f, 5, -2), 3, 1.2f);
		Make("Menu_NewsFeed", null, new Vector3(91.8f, 5, -4), 3, 1.2f);
		for (int i = 1; i <= 3; ++i)
		{
			Make("FireLargeSmoke" + i, null, new Vector3(95 + i, 2, -1), 1, 1, true, false);
		}

		// Rules: the how-to-play plane over the whole menu, hidden until Rules. Its Next and Prev
		// are touch areas drawn on it.
		GameObject goRules = Make("Tutorial", null, new Vector3(100, 10, 0), 20, 12);
		// Next and Prev get a collider but no renderer, at the lower right and lower left of the
		// Tutorial plane, 7 units either side of its centre x 100.
		Make("Next", goRules, new Vector3(107, 11, -5), 3, 1.5f, false);
		Make("Prev", goRules, new Vector3(93, 11, -5), 3, 1.5f, false);
		// Hide covers the whole subtree, so Next and Prev go with the plane. It has to run after
		// the children exist, because it only reaches components that are present when it is
		// called.
		Hide(goRules);

		// Options, under the menu buttons until these slide away.
		Make("OptionsButtons", null, new Vector3(105, 2, -1), 8, 10, true, false);
		// The option rows sit at y 3, below the menu buttons at y 5 and above OptionsButtons at y
		// 2, at z 2, 0, -2 and -4.
		Make("TutorialButton", null, new Vector3(104, 3, 2), 4, 1.2f);
		Make("TutorialIndicator", null, new Vector3(107.5f, 3.5f, 2), 1.5f, 1.2f, true, false);
		Make("Sound_Button", null, new Vector3(104, 3, 0), 4, 1.2f);
		Make("SoundIndicator", null, new Vector3(107.5f, 3.5f, 0), 1.5f, 1.2f, true, false);
		Make("Credits", null, new Vector3(104, 3, -2), 4, 1.2f);
		Make("Service", null, new Vector3(104, 3, -4), 4, 1.2f);
		Make("More", null, new Vector3(108, 3, -4), 3, 1.2f);
		Make("Back", null, new Vector3(96, 3, -4), 3, 1.2f);
	}

	private static void BuildCity()
	{
		// City spans x -8 to 8 and z -12 to 8, the same area as the waypoint grid made below.
		Make("City", null, new Vector3(0, 0, -2), 16, 20);
		for (int x = 0; x <= 4; ++x)
		{
			for (int y = 0; y <= 5; ++y)
			{
				// Waypoint x y stands at (4(2 - x), 0, 4(y - 3)). Grid x 0 to 4 gives world x 8
				// down to -8, so grid x runs against world x, and y 0 to 5 gives z -12 up to 8.
				Make("Waypoint " + x + " " + y, null, new Vector3(BLOCK * (2 - x), 0, BLOCK * (y - 3))).AddComponent<AutoWayPoint>();
			}
		}
		// Linking is a second pass because neighbours are found by name, so all of them must exist
		// first. Steps off the grid name no object, so Waypoint 0 0 gets two links (1 0 and 0 1),
		// an edge point three and an inner point four, added in the order +x, -x, +y, -y.
		for (int x = 0; x <= 4; ++x)
		{
			for (int y = 0; y <= 5; ++y)
			{
				AutoWayPoint point = Waypoint("Waypoint " + x + " " + y);
				int[,] arrSteps = { { 1, 0 }, { -1, 0 }, { 0, 1 }, { 0, -1 } };
				for (int i = 0; i < 4; ++i)
				{
					GameObject goNext = GameObject.Find("Waypoint " + (x + arrSteps[i, 0]) + " " + (y + arrSteps[i, 1]));
					if (goNext != null)
					{
						point.waypoints.Add(goNext.GetComponent<AutoWayPoint>());
					}
				}
			}
		}
		// Buildings: entered from any corner, left by their first corner only, so that no route
		// passes through a building.
		for (int x = 0; x < 4; ++x)
		{
			for (int y = 0; y < 5; ++y)
			{
				// Row y 4 keeps only x 3, the firestation, giving 4 × 4 + 1 = 17 buildings.
				if (y == 4 && x != 3)
				{
					continue;
				}
				string szBlock = y == 4 ? "Firestation" : x + " " + y;
				// The centre lies midway between the four waypoints around the block. For x 0, y 0
				// it is (6, 0, -10), between corner x 8 and 4 and corner z -12 and -8; the
				// firestation at (3, 4) gets (-6, 0, 6).
				Vector3 v3Center = new Vector3(BLOCK * (1.5f - x), 0, BLOCK * (y - 2.5f));
				// The plane's name drops the space (B00, BFirestation) and the plane sits 0.1
				// above the point; the waypoint's name keeps the space, as in Waypoint Bldg 0 0.
				Make("B" + szBlock.Replace(" ", ""), null, v3Center + new Vector3(0, 0.1f, 0), 3, 3, true, false);
				AutoWayPoint building = Make("Waypoint Bldg " + szBlock, null, v3Center, 0, 0, false, false, "BuildingPoint").AddComponent<AutoWayPoint>();
				for (int i = 0; i < 4; ++i)
				{
					// i % 2 and i / 2 step through the corners (x, y), (x + 1, y), (x, y + 1) and
					// (x + 1, y + 1); only i 0 also gets the link back out.
					AutoWayPoint corner = Waypoint("Waypoint " + (x + i % 2) + " " + (y + i / 2));
					corner.waypoints.Add(building);
					if (i == 0)
					{
						building.waypoints.Add(corner);
					}
				}
			}
		}
	}

	private static void BuildGame()
	{
		GameObject goScene = Make("SceneManager");
		MainGameScript game = goScene.AddComponent<MainGameScript>();
		goScene.AddComponent<KeyBar>();
		goScene.AddComponent<TapjoyPointChecker>();
		Fill(game);
		// Fill has already set the single-asset fields, so these arrays are filled by hand, with
		// names such as ttScores0 to ttScores5.
		game.ttInactiveTruckBtns = Textures("ttInactiveTruckBtns", 3);
		game.ttScores = Textures("ttScores", 6);
		// The three offsets are 1.1 units along +x, -x and +z (up-screen).
		game.v3IdentifierOffsets = new Vector3[] { new Vector3(1.1f, 0, 0), new Vector3(-1.1f, 0, 0), new Vector3(0, 0, 1.1f) };
		BuildPrefabs(game);

		// HUD: the dice row and buttons; HUDMoveDown/HUDMoveUp slide the group off and on screen.
		GameObject goHUD = Make("HUD_GROUP", null, new Vector3(-5, 1, -22));
		// The group has no parent, so the clips' localPosition.z is its world z. HUDMoveDown takes
		// it from -22 to -45 in 0.5 seconds, which moves HUD_ROLL from z -17 to -40, past the
		// camera's lower edge at -25.
		Animation anim = goHUD.AddComponent<Animation>();
		anim.AddClip(Slide(-22, -45), "HUDMoveDown");
		anim.AddClip(Slide(-45, -22), "HUDMoveUp");
		Make("HUD_ROLL", goHUD, new Vector3(17, 1, -17), 5, 2.5f);
		Make("HUD_PLAY", goHUD, new Vector3(17, 1, -21), 5, 2.5f);
		// HUD_DONE lies between HUD_ROLL and HUD_PLAY, overlapping both by their 2.5 depth, and
		// starts hidden.
		Hide(Make("HUD_DONE", goHUD, new Vector3(17, 1, -19), 5, 2.5f));
		string[] arrCounters = { "HUD_GAS", "HUD_WATER", "HUD_LADDER" };
		for (int i = 0; i < 3; ++i)
		{
			// The counters stack at x -25 at z -13, -17 and -21 (GAS, WATER, LADDER). Each has its
			// _NUMBER text 2 units to the right and 1 nearer the camera.
			GameObject goCounter = Make(arrCounters[i], goHUD, new Vector3(-25, 1, -13 - 4 * i), 3, 3);
			GameObject goNumber = Make(arrCounters[i] + "_NUMBER", goCounter, new Vector3(-23, 2, -13 - 4 * i), 1, 1, true, false);
			goNumber.AddComponent<TextMesh>();
			goNumber.AddComponent<Animation>();
		}
		for (int i = 0; i < 3; ++i)
		{
			// The trucks sit at x -4, 2 and 8. Each selection frame lies 0.1 below its truck and
			// is 0.4 larger each way, leaving a 0.2 rim, and hiding the truck hides the frame too.
			GameObject goTruck = Make("HUD_Truck_" + (i + 1), goHUD, new Vector3(-4 + 6 * i, 1, -20), 4, 3);
			Make("HUD_Truck_Selected", goTruck, new Vector3(-4 + 6 * i, 0.9f, -20), 4.4f, 3.4f, true, false).AddComponent<Animation>();
			Hide(goTruck);
		}
		Make("HUD_KEYBTN", goHUD, new Vector3(-30, 1.01f, -24.6f), 4, 2);
		Make("HUD_STOREBTN", goHUD, new Vector3(-35, 1.01f, -24.6f), 4, 2);
		// HUD_CANCEL covers HUD_DONE's spot (17, -19) but is outside HUD_GROUP, so it stays put
		// when the group slides.
		Hide(Make("HUD_CANCEL", null, new Vector3(17, 3, -19), 5, 2.5f));
		// Skip keeps its renderer, but its collider is switched off.
		Make("Skip", null, new Vector3(25, 3, -3), 4, 2).collider.enabled = false;
		Make("MenuButton", null, new Vector3(-25, 2, 7), 4, 2);
		Make("ScoreText", null, new Vector3(-19, 2, 7), 5, 2, true, false).AddComponent<TextMesh>();
		GameObject goRound = Make("RoundCount", null, new Vector3(0, 5, -2), 8, 4, true, false);
		Make("RoundNumber", goRound, new Vector3(0, 6, -2), 2, 2, true, false).AddComponent<TextMesh>();

		// Key bar: the bar slides between the markers that KeyBar's fMIN and fDIST name.
		Make("HUD_KEY_BAR_MIN", null, new Vector3(29.7f, 2, 7.5f));
		// MAX lies 15.6 units toward -x from MIN. The 16-wide bar starts at MIN, and vEnd sits on
		// the key counter at (11, 3, 7.5).
		Make("HUD_KEY_BAR_MAX", null, new Vector3(14.1f, 2, 7.5f));
		Make("HUD_KEY_BAR", null, new Vector3(29.7f, 2, 7.5f), 16, 1, true, false);
		Make("HUD_BAR_TXT", null, new Vector3(20, 3, 5.5f), 8, 1, true, false).AddComponent<TextMesh>();
		Make("HUD_KEY_COUNTER", null, new Vector3(11, 3, 7.5f), 1, 1, true, false).AddComponent<TextMesh>();
		Make("vEnd", null, new Vector3(11, 3, 7.5f));

		// Popups, high above what they cover.
		Hide(Make("KeyPopUp", null, new Vector3(0, 20, -4), 16, 10));
		Make("KeyCount", null, new Vector3(0, 21, -4), 2, 2, true, false).AddComponent<TextMesh>();
		// KeyCount is not a child of KeyPopUp, so it needs its own Hide.
		Hide(GameObject.Find("KeyCount"));
		Hide(Make("KeyAwardPopUp", null, new Vector3(0, 22, -4), 16, 10));
		Make("STORE LISTEN").AddComponent<StoreMenu>().enabled = false;
		GameObject goShop = Make("ShopPopUp", null, new Vector3(0, 24, -8), 30, 24);
		for (int i = 0; i < 5; ++i)
		{
			// Items 1 to 4 form a row at x -10.5, -3.5, 3.5 and 10.5 (z -4), with FREE_KEYS below
			// them at (0, -14). They are children of goShop, so the Hide after the loop covers
			// them.
			Make(i < 4 ? "Item" + (i + 1) : "FREE_KEYS", goShop, i < 4 ? new Vector3(-10.5f + 7 * i, 25, -4) : new Vector3(0, 25, -14), 5, 5);
		}
		Hide(goShop);

		// AdsPLane and GameOverPlane share the spot (0, 18, -8); both are render-only and both
		// start hidden.
		GameObject goAds = Make("AdsPLane", null, new Vector3(0, 18, -8), 30, 20, true, false);
		Make("ViewAd", goAds, new Vector3(-6, 19, -14), 8, 3);
		Make("RemoveAds", goAds, new Vector3(6, 19, -14), 8, 3);
		Make("AdsText", goAds, new Vector3(0, 19, -4), 4, 2, true, false).AddComponent<TextMesh>();
		Hide(goAds);

		GameObject goOver = Make("GameOverPlane", null, new Vector3(0, 18, -8), 30, 20, true, false);
		// GameOverButton has a collider and no renderer, at the plane's lower left.
		Make("GameOverButton", goOver, new Vector3(-20, 19, -20), 10, 3, false);
		Hide(goOver);
		GameObject goFireman = Make("Fireman", null, new Vector3(-18, 17, -8));
		goFireman.AddComponent<Animation>();
		Make("FiremanBody", goFireman, new Vector3(-18, 17, -8), 6, 12, true, false);
		Hide(goFireman);

		// Results: the choice plane slides in from the left, its background from the right.
		GameObject goChoice = Make("ChoicePlane", null, new Vector3(-60, 20, -8), 50, 30, true, false);
		string[] arrChoices = { "Quit", "RescueAgain", "RateGame", "Hero" };
		for (int i = 0; i < 4; ++i)
		{
			// i % 2 picks x -82 or -38 and i < 2 picks z -20 or 4, so Quit is at (-82, -20),
			// RescueAgain at (-38, -20), RateGame at (-82, 4) and Hero at (-38, 4).
			Make(arrChoices[i], goChoice, new Vector3(-60 + (i % 2 == 0 ? -22 : 22), 21, i < 2 ? -20 : 4), 8, 4);
		}
		Hide(goChoice);
		GameObject goResults = Make("ChoicePlaneBackground", null, new Vector3(60, 19, -8), 50, 30, true, false);
		// The ten rows are 1.6 apart, from z 3.4 (i 1) to -11 (i 10). Each row has a hidden label
		// tagged ResultNumbering at x 48 and a visible text at x 52, named 01s to 10s by the
		// two-digit format.
		for (int i = 1; i <= 10; ++i)
		{
			Hide(Make(i + ".", goResults, new Vector3(48, 20, 5 - 1.6f * i), 2, 1, true, false, "ResultNumbering"));
			Make(i.ToString("00") + "s", goResults, new Vector3(52, 20, 5 - 1.6f * i), 4, 1, true, false).AddComponent<TextMesh>();
		}
		string[] arrResults = { "FinalScore", "CitizensSaved", "FiresExtinguished" };
		for (int i = 0; i < 3; ++i)
		{
			// Labels tagged ResultScoreText sit at x 64 and values at x 70, on z 2, -2 and -6, all
			// hidden; each value gets its TextMesh through a lookup by its name.
			Hide(Make(arrResults[i] + "Label", goResults, new Vector3(64, 20, 2 - 4 * i), 8, 1, true, false, "ResultScoreText"));
			Hide(Make(arrResults[i], goResults, new Vector3(70, 20, 2 - 4 * i), 4, 1, true, false));
			GameObject.Find(arrResults[i]).AddComponent<TextMesh>();
		}

		// Tutorial screens, hidden until MainGameScript asks for them; each is its own button.
		int[] arrScreens = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 18 };
		foreach (int nScreen in arrScreens)
		{
			// All sixteen screens share the spot (0, 15, 0) and the TutorialGUI tag, and each has
			// a 20 by 8 collider that Hide then disables along with the renderer.
			GameObject goTutorial = Make("TutorialScreen" + nScreen, null, new Vector3(0, 15, 0), 20, 8, true, true, "TutorialGUI");
			Hide(goTutorial);
			TutorialObject tutorial = goTutorial.AddComponent<TutorialObject>();
			tutorial.nTutorialScreenID = nScreen;
			tutorial.bIsButton = true;
			tutorial.enabled = false;
		}
	}

	private static void BuildPrefabs(MainGameScript _Game)
	{
		GameObject goDie = GameObject.CreatePrefab("Die");
		AnimationClip roll = new AnimationClip();
		// Both keys are at y 4, at 0 and 0.5 seconds, so Roll lasts 0.5 seconds and holds the
		// die's local y at 4 throughout.
		roll.SetCurve("", typeof(Transform), "localPosition.y", AnimationCurve.Linear(0, 4, 0.5f, 4));
		goDie.AddComponent<Animation>().AddClip(roll, "Roll");
		Make("DieFace", goDie, new Vector3(0, 0.2f, 0), 4, 4, true, false);
		LockAnim lockAnim = Make("DieLock", goDie, new Vector3(0, 0.3f, 0), 4, 4, true, false).AddComponent<LockAnim>();
		Fill(lockAnim);
		lockAnim.enabled = false;
		// Only pCube1 has a collider; the face and lock layers above it, at y 0.2 and 0.3, only
		// render.
		Make("pCube1", goDie, new Vector3(0, 0.1f, 0), 4, 4);
		_Game.prefabDie = goDie;

		_Game.prefabSmallFire = Prefab("SmallFire", new Vector3(0, 0.5f, 0));
		_Game.prefabLargeFire = Prefab("LargeFire", new Vector3(0, 0.5f, 0));
		_Game.prefabVictim = Prefab("Victim", new Vector3(1, 0.6f, 1));
		_Game.prefabFiretruck = Prefab("Firetruck", new Vector3(0, 0.7f, 0));
		_Game.prefabTruckIdentifier = Prefab("TruckIdentifier", new Vector3(0, 0.8f, -1.2f));
		// TruckSelection is made at its prefab's own position, so its offset is zero;
		// BuildingInfoText below sits 0.1 above its prefab.
		Make("TruckSelection", _Game.prefabTruckIdentifier, new Vector3(0, 0.8f, -1.2f), 1, 1, true, false);
		_Game.prefabBuildingInfo = Prefab("BuildingInfo", new Vector3(0, 1, 1.5f));
		Make("BuildingInfoText", _Game.prefabBuildingInfo, new Vector3(0, 1.1f, 1.5f), 1, 1, true, false).AddComponent<TextMesh>();
		_Game.prefabWaterEffect = Prefab("WaterEffect", new Vector3(0, 1, 0));
		_Game.prefabWaterEffect.AddComponent<Selfdestroy>();
		_Game.prefabWaterStreamEffects = new GameObject[5];
		for (int i = 0; i < 5; ++i)
		{
			// The five streams sit at x -1, -0.5, 0, 0.5 and 1, each with Selfdestroy like
			// WaterEffect.
			_Game.prefabWaterStreamEffects[i] = Prefab("WaterStream" + (i + 1), new Vector3(0.5f * i - 1, 1, -1));
			_Game.prefabWaterStreamEffects[i].AddComponent<Selfdestroy>();
		}
		_Game.prefabScorePlane = Prefab("ScorePlane", new Vector3(0, 5, 0));
		_Game.prefabScorePlane.AddComponent<TextMesh>();
		Make("ScoreImage", _Game.prefabScorePlane, new Vector3(0, 5, 0), 2, 2, true, false);
		_Game.prefabHelicopter = Prefab("Helicopter", new Vector3(0, 10, -2));
		_Game.prefabNewspaper = Prefab("Newspaper", new Vector3(0, 12, 0));
		_Game.prefabNewspaper.AddComponent<Animation>();
		_Game.prefabNewspaper.AddComponent<Newspaper>();
	}

	private static GameObject Prefab(string _szName, Vector3 _v3Position)
	{
		GameObject goPrefab = GameObject.CreatePrefab(_szName);
		goPrefab.transform.position = _v3Position;
		// A prefab from this helper has a MeshRenderer but, unlike one from Make, never a
		// collider.
		goPrefab.AddComponent<MeshRenderer>();
		return goPrefab;
	}

	/// <summary>
	/// An object at a world position, under a parent; when it has a size, with a renderer and a box
	/// collider of that width (x) and depth (z) unless told otherwise.
	/// </summary>
	private static GameObject Make(string _szName, GameObject _goParent = null, Vector3 _v3Position = default(Vector3), float _fWidth = 0, float _fDepth = 0, bool _bRenderer = true, bool _bCollider = true, string _szTag = null)
	{
		GameObject goNew = new GameObject(_szName);
		if (_goParent != null)
		{
			// The parent is set before the position, and the position set is the world one, so the
			// object lands on the given spot and stores only its offset from the parent.
			goNew.transform.parent = _goParent.transform;
		}
		goNew.transform.position = _v3Position;
		if (_szTag != null)
		{
			goNew.tag = _szTag;
		}
		// Width alone decides both parts: with width 0 neither a renderer nor a collider is added,
		// whatever the flags say, which is how markers and pure parents are made.
		if (_fWidth > 0 && _bRenderer)
		{
			goNew.AddComponent<MeshRenderer>();
		}
		if (_fWidth > 0 && _bCollider)
		{
			// The box is 0.1 thick on y, the axis the cameras look along, and the depth is used as
			// given, even when it is 0.
			goNew.AddComponent<BoxCollider>().size = new Vector3(_fWidth, 0.1f, _fDepth);
		}
		return goNew;
	}

	private static GameObject Mover(string _szName, Vector3 _v3Start, Vector3 _v3End, float _fWidth, float _fDepth, bool _bRenderer)
	{
		Make(_szName + "_Start", null, _v3Start);
		Make(_szName + "_End", null, _v3End);
		// The mover starts on its _Start marker and never gets a collider; both markers have no
		// size.
		GameObject goMover = Make(_szName, null, _v3Start, _fWidth, _fDepth, _bRenderer, false);
		goMover.AddComponent<MenuMoving>();
		return goMover;
	}

	private static void AddCamera(GameObject _goCamera, float _fSize, bool _bMain)
	{
		Camera camera = _goCamera.AddComponent<Camera>();
		camera.orthographicSize = _fSize;
		if (_bMain)
		{
			_goCamera.tag = "MainCamera";
		}
		else
		{
			// A camera that is not main is left untagged and starts disabled.
			camera.enabled = false;
		}
	}

	private static AnimationClip Slide(float _fFromZ, float _fToZ)
	{
		AnimationClip clip = new AnimationClip();
		// The path "" binds the curve to the object that plays the clip; with keys at 0 and 0.5
		// the clip is 0.5 seconds long.
		clip.SetCurve("", typeof(Transform), "localPosition.z", AnimationCurve.Linear(0, _fFromZ, 0.5f, _fToZ));
		return clip;
	}

	private static void Hide(GameObject _goObject)
	{
		// This disables without removing, so the object keeps its name, place and scripts; only
		// components present now, on the object or its children, are reached.
		foreach (Renderer r in _goObject.GetComponentsInChildren<Renderer>())
		{
			r.enabled = false;
		}
		foreach (Collider c in _goObject.GetComponentsInChildren<Collider>())
		{
			c.enabled = false;
		}
	}

	private static AutoWayPoint Waypoint(string _szName)
	{
		// The name is expected to exist; it is only called with names of waypoints made earlier in
		// BuildCity.
		return GameObject.Find(_szName).GetComponent<AutoWayPoint>();
	}

	private static Texture2D[] Textures(string _szField, int _nCount)
	{
		Texture2D[] arrTextures = new Texture2D[_nCount];
		for (int i = 0; i < _nCount; ++i)
		{
			arrTextures[i] = new Texture2D(4, 4);
			arrTextures[i].name = _szField + i;
		}
		return arrTextures;
	}

	/// <summary>
	/// Blank placeholder art for a script's public texture, font, material and skin fields, each
	/// named after its field.
	/// </summary>
	private static void Fill(MonoBehaviour _Script)
	{
		// Only public instance fields of exactly the four types are set, and any value already
		// there is replaced; arrays and other fields stay as they are.
		foreach (FieldInfo field in _Script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			UnityEngine.Object placeholder = null;
			if (field.FieldType == typeof(Texture2D))
			{
				placeholder = new Texture2D(4, 4);
			}
			else if (field.FieldType == typeof(Font))
			{
				placeholder = new Font();
			}
			else if (field.FieldType == typeof(Material))
			{
				placeholder = new Material();
			}
			else if (field.FieldType == typeof(GUISkin))
			{
				placeholder = new GUISkin();
			}
			if (placeholder != null)
			{
				placeholder.name = field.Name;
				field.SetValue(_Script, placeholder);
			}
		}
	}
}
