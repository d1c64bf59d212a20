/*
 * Drives the game scene end to end: each test starts from Launch or a seeded NewGame, feeds
 * scripted taps and waits through Do, then reads the printed scene from Show and picks single
 * objects out with Seen and Text. Private game fields are read through Get, Block, Die and
 * Inventory. Taps name an object or give screen coordinates. Waits advance game time so that
 * coroutines and animations finish before the assertions. Because a seed fixes the first roll, the
 * expected tiles, counters and scores follow from the dice listed below.
 */
using System;
using System.Collections;
using UnityEngine;
using Xunit;

/// <summary>
/// One test for each job of the game, played on the example's scene through the console device.
/// Seeds are picked for their first roll: 1 gives dice 4 3 3 6 with the fire at (0,0); 29 gives
/// 2 6 6 6; 113 gives 2 2 4 1 with the fire at (3,3); 276 gives 5 5 4 6 with the fire and the
/// victim at (3,3).
/// </summary>
public class JobTests : Harness
{
	[Fact]
	public void Start_ShowsTheMenuWithMusicAndCoversItUntilTheAdServiceAnswers()
	{
		Launch();
		// The first capture comes after only a tenth of a second, while the White cover is still
		// up. Two seconds later it must be gone and the NewGame button shown.
		string szFirst = Do("wait 0.1") + Show();
		Assert.Contains("camera MenuCamera", szFirst);
		Assert.NotNull(Seen(szFirst, "White"));
		Assert.Contains("sound SOUND_BG (loop)", szFirst);
		Assert.Contains("OpenFeint: initialised", szFirst);
		// The ad request is looked for in the whole Output log, not in the text that Do returns.
		Assert.Contains("TapJoy: featured app requested", Output.ToString());

		string szLater = Do("wait 2") + Show();
		Assert.Null(Seen(szLater, "White"));
		Assert.NotNull(Seen(szLater, "NewGame"));
	}

	[Fact]
	public void NewGame_GoesStraightIntoRoundOneWithAFireAVictimAndDice()
	{
		Launch();
		// Two seconds let the menu cover lift before the tap, and four more cover the load into
		// the first round.
		Do("wait 2", "tap NewGame", "wait 4");
		string szShow = Show();
		Assert.Contains("camera GameplayCamera", szShow);
		Assert.NotNull(Seen(szShow, "SmallFire(Clone)"));
		Assert.NotNull(Seen(szShow, "Victim(Clone)"));
		Assert.NotNull(Seen(szShow, "DieFace", 4));
		Assert.Equal(MainGameScript.eTurnPhase.DICE, Get<MainGameScript.eTurnPhase>(Game, "eCurrPhase"));
	}

	[Fact]
	public void Dice_LockingAddsTheResourceUnlockingTakesItBackAndAllLockedGoesOnToFirefighting()
	{
		// Seed 1 rolls 4 3 3 6, so die 0 shows a 4. Locking it puts 2 on the fuel counter, and
		// tapping it again brings the counter back to 0.
		NewGame(1);
		Do("tap pCube1 1");
		Assert.Equal("2", Text(Show(), "HUD_GAS_NUMBER"));
		Do("tap pCube1 1");
		Assert.Equal("0", Text(Show(), "HUD_GAS_NUMBER"));

		// Die 0 is locked before the roll, so it keeps both its value of 4 and its lock through
		// the reroll.
		Do("tap pCube1 1", "tap HUD_ROLL", "wait 3");
		Assert.Equal(4, Die(0, "nVal"));
		Assert.Equal(1, Die(0, "nLocked"));
		// Once every die is locked, the phase moves to FIREFIGHTING and the Done button appears.
		LockAllAndPlay();
		Assert.Equal(MainGameScript.eTurnPhase.FIREFIGHTING, Get<MainGameScript.eTurnPhase>(Game, "eCurrPhase"));
		Assert.NotNull(Seen(Show(), "HUD_DONE"));
	}

	[Fact]
	public void Trucks_TheFuelShowsItsReachAndATappedBlockIsDrivenTo()
	{
		NewGame(1);
		LockAllAndPlay();
		// Choosing truck 1 and then fuel tints B00, the seed-1 fire block, red and leaves B21
		// untinted; tapping B21 still drives the truck there.
		Do("tap HUD_Truck_1", "tap HUD_GAS");
		string szShow = Show();
		Assert.Contains("color=(1, 0, 0, 1)", Seen(szShow, "B00"));
		Assert.DoesNotContain("color=", Seen(szShow, "B21"));

		Do("tap B21", "wait 5");
		// After the drive the first truck in lFiretrucks stands at (2,1), nNumMovement is down to
		// 0 and that block counts one truck.
		object oTruck = Get<IList>(Game, "lFiretrucks")[0];
		Assert.Equal(2, Get<int>(oTruck, "nX"));
		Assert.Equal(1, Get<int>(oTruck, "nY"));
		Assert.Equal(0, Inventory("nNumMovement"));
		Assert.Equal(1, (int)Block(2, 1, "nNumTrucksHere"));
	}

	[Fact]
	public void Water_LowersTheFireByTheTrucksThereAndPuttingItOutScores()
	{
		NewGame(113);
		LockAllAndPlay();
		// Spraying before any truck stands on a fire must not throw.
		Assert.DoesNotContain("Exception", Do("tap HUD_Truck_1", "tap HUD_WATER"));
		// Seed 113 puts the fire at (3,3). Driving truck 1 onto B33 and spraying once leaves 4 HP,
		// so the four further sprays below put it out.
		Do("tap HUD_GAS", "tap B33", "wait 3", "tap HUD_WATER");
		Assert.Equal(4, (int)Block(3, 3, "nFireHP"));

		Do("tap HUD_WATER", "tap HUD_WATER", "tap HUD_WATER", "tap HUD_WATER");
		Assert.Equal(MainGameScript.eBuildingState.NONE, Block(3, 3, "eState"));
		Assert.Equal(5 + 15, Game.nPlayerScore);
		// The fire sprite is removed once the block returns to NONE.
		Assert.Null(Seen(Show(), "SmallFire(Clone)"));
	}

	[Fact]
	public void Rescue_TwoLaddersAndATruckOnTheVictimGiveADiePointsAndAHeroPoint()
	{
		NewGame(276);
		LockAllAndPlay();
		// Seed 276 puts the fire and the victim together at (3,3). One drive and a ladder tap
		// complete the rescue: a fifth die, a score of 50, and the victim replaced by the
		// newspaper.
		Do("tap HUD_Truck_1", "tap HUD_GAS", "tap B33", "wait 3", "tap HUD_LADDER");
		Assert.Equal(5, Game.nNumDie);
		Assert.Equal(50, Game.nPlayerScore);
		Assert.Null(Seen(Show(), "Victim(Clone)"));
		Assert.NotNull(Seen(Show(), "Newspaper(Clone)"));

		// Six truck points bring up TutorialScreen13 while the newspaper stays. Only tapping that
		// screen clears the newspaper and lets the bar show one hero point.
		SetInventory("nNumFireTruck", 6);
		Do("wait 5");
		Assert.NotNull(Seen(Show(), "TutorialScreen13"));
		Assert.NotNull(Seen(Show(), "Newspaper(Clone)"));
		Do("tap TutorialScreen13", "wait 5");
		Assert.Null(Seen(Show(), "Newspaper(Clone)"));
		Assert.Equal("Hero Points           1/10", Text(Show(), "HUD_BAR_TXT"));
	}

	[Fact]
	public void MoreTrucks_ThreeTruckPointsBuyASecondTruck()
	{
		// Seed 29 rolls three sixes. Locking them all buys a second truck for 100 points, spends
		// every truck point and leaves the truck 2 button untinted.
		NewGame(29);
		LockAllAndPlay();
		Assert.Equal(2, Get<IList>(Game, "lFiretrucks").Count);
		Assert.Equal(100, Game.nPlayerScore);
		Assert.Equal(0, Inventory("nNumFireTruck"));
		Assert.DoesNotContain("color=", Seen(Show(), "HUD_Truck_2"));
	}

	[Fact]
	public void EndOfRound_AsksWhileActionsAreLeftThenTheNextFirePhaseScoresTheSurvival()
	{
		NewGame(1);
		LockAllAndPlay();
		// Pressing Done with actions left opens a confirm window. The tap at (300,198) answers it,
		// and the fire phase that follows counts the turn, adds 10 points and starts a new dice
		// phase with two fires.
		Do("tap HUD_DONE");
		Assert.Contains("gui Window", Show());

		Do("tap 300 198", "wait 4");
		Assert.Equal(1, Game.nTurnCount);
		Assert.Equal(10, Game.nPlayerScore);
		Assert.Equal(MainGameScript.eTurnPhase.DICE, Get<MainGameScript.eTurnPhase>(Game, "eCurrPhase"));
		Assert.NotNull(Seen(Show(), "SmallFire(Clone)", 2));
	}

	[Fact]
	public void TrialAdBreak_ShowsBeforeRoundTenAndPlayGoesOnAfterViewAd()
	{
		NewGame(1);
		// After eight full rounds, the end of the ninth must stop in SHOWAD, with AdsText showing
		// 10.
		for (int i = 0; i < 8; ++i)
		{
			LockAllAndPlay();
			EndRound();
		}
		LockAllAndPlay();
		Do("tap HUD_DONE", "tap 300 198", "wait 1");
		Assert.Equal(MainGameScript.eTurnPhase.SHOWAD, Get<MainGameScript.eTurnPhase>(Game, "eCurrPhase"));
		Assert.Equal("10", Text(Show(), "AdsText"));

		// RemoveAds opens the store page and ViewAd requests an ad. Four seconds later the ad
		// plane is gone, the turn count is still 9 and the dice phase is back.
		Assert.Contains("OpenURL https://market.android.com/details?id=com.example.firedice", Do("tap RemoveAds"));
		Assert.Contains("TapJoy: featured app requested", Do("tap ViewAd", "wait 4"));
		Assert.Null(Seen(Show(), "AdsPLane"));
		Assert.Equal(9, Game.nTurnCount);
		Assert.Equal(MainGameScript.eTurnPhase.DICE, Get<MainGameScript.eTurnPhase>(Game, "eCurrPhase"));
	}

	[Fact]
	public void GameOver_SubmitsTheScoreKeepsTheTopTenAndRescueAgainAfterAMenuVisitStartsAFreshGame()
	{
		// s01 holds 500 and s02 holds 5, so the new score of 100 must take s02 and push 5 down to
		// s03.
		NewGame(29, "s01=500", "s02=5");
		LockAllAndPlay();
		// The trip through the menu and Resume happens before the loss, so RescueAgain is later
		// checked on a game that was left and resumed.
		Do("tap MenuButton", "wait 0.1", "tap Resume", "wait 0.1");
		for (int x = 0; x < 4; ++x)
		{
			for (int y = 0; y < 4; ++y)
			{
				// Setting every block to a large fire of 10 HP makes the next EndRound lose the
				// game.
				SetBlock(x, y, MainGameScript.eBuildingState.FIRE_L, 10);
			}
		}
		EndRound();
		Do("wait 3");
		Assert.NotNull(Seen(Show(), "FiremanBody"));
		Assert.NotNull(Seen(Show(), "GameOverPlane"));

		// The submitted 100 comes from the second truck bought on seed 29. Its row, 02s, is drawn
		// red inside the results window.
		string szOver = Do("tap GameOverButton", "wait 2");
		Assert.Contains("OpenFeint: submit score 100 to LEADERBOARD_ID_SCORE", szOver);
		Assert.Equal(100, PlayerPrefs.GetInt("s02"));
		Assert.Equal(5, PlayerPrefs.GetInt("s03"));
		string szResults = Show();
		Assert.Equal("100", Text(szResults, "02s"));
		Assert.Contains("color=(1, 0, 0, 1)", Seen(szResults, "02s"));
		Assert.Contains("gui Window (200, 144, 400, 400)", szResults);

		// The tap at (400,450) leaves the results. In the trial, RescueAgain first raises the
		// full-version prompt. Dismissing it at (500,300) starts a fresh game: turn 0, score 0,
		// four dice and one truck.
		Do("tap 400 450");
		Assert.Contains("OpenURL http://fullversion.example/get", Do("tap RateGame"));
		Do("tap RescueAgain");
		Assert.Contains("The full version", Show());
		Do("tap 500 300", "wait 4");
		Assert.Equal(0, Game.nTurnCount);
		Assert.Equal(0, Game.nPlayerScore);
		Assert.Equal(4, Game.nNumDie);
		Assert.Single(Get<IList>(Game, "lFiretrucks"));
		Assert.Equal(MainGameScript.eTurnPhase.DICE, Get<MainGameScript.eTurnPhase>(Game, "eCurrPhase"));
	}

	[Fact]
	public void LeaveAndResume_MenuButtonKeepsTheGameForResume()
	{
		NewGame(1);
		// Locking die 0 before leaving lets the resume check that the lock and the fuel count of 2
		// both survive the menu visit; the Resume button shows no tint.
		Do("tap pCube1 1");
		Do("tap MenuButton", "wait 0.1");
		string szMenu = Show();
		Assert.Contains("camera MenuCamera", szMenu);
		Assert.DoesNotContain("color=", Seen(szMenu, "Resume"));

		Do("tap Resume", "wait 0.1");
		Assert.Contains("camera GameplayCamera", Show());
		Assert.Equal(1, Die(0, "nLocked"));
		Assert.Equal("2", Text(Show(), "HUD_GAS_NUMBER"));
	}

	[Fact]
	public void Options_TogglesAreKeptCreditsCloseAndBackReturnsToTheMenu()
	{
		Launch();
		// Both indicators read off and the background loop stops. They must still read off after
		// quit and a second Launch, so the toggles outlive the session.
		Do("wait 2", "tap MenuOptions", "wait 2", "tap TutorialButton", "tap Sound_Button", "wait 0.1");
		string szOptions = Show();
		Assert.Contains("texture=ttOffButton", Seen(szOptions, "TutorialIndicator"));
		Assert.Contains("texture=ttOffButton", Seen(szOptions, "SoundIndicator"));
		Assert.DoesNotContain("sound SOUND_BG", szOptions);

		Do("tap Credits", "wait 1");
		Assert.Contains("Studios", Show());
		// A tap at (400,240) closes the credits.
		Do("tap 400 240", "wait 0.1");
		Assert.DoesNotContain("Studios", Show());

		Assert.Contains("OpenFeint: launch dashboard", Do("tap Service"));
		Assert.Contains("OpenURL http://www.cynono.example/games.php", Do("tap More"));
		Assert.Contains("Loading Menu", Do("tap Back", "wait 2"));
		Do("quit");

		Launch();
		Do("wait 2", "tap MenuOptions", "wait 2");
		Assert.Contains("texture=ttOffButton", Seen(Show(), "TutorialIndicator"));
		Assert.DoesNotContain("sound SOUND_BG", Show());
	}

	[Fact]
	public void Rules_PageThroughTheThreeScreensAndCloseAfterTheLast()
	{
		Launch();
		Do("wait 2", "tap Rules", "wait 1");
		Assert.Contains("texture=ttTutorialScreens0", Seen(Show(), "Tutorial"));
		// Next, Next and Prev land on screen 1 of screens 0 to 2. Two more Next taps go past the
		// last screen, which closes the rules and brings back the menu logo.
		Do("tap Next", "tap Next", "tap Prev");
		Assert.Contains("texture=ttTutorialScreens1", Seen(Show(), "Tutorial"));
		Do("tap Next", "tap Next", "wait 1");
		Assert.Null(Seen(Show(), "Tutorial"));
		Assert.NotNull(Seen(Show(), "MenuLogo"));
	}

	[Fact]
	public void NewsFeed_ListsTheFeedAndATappedLinkOpens()
	{
		Launch();
		Do("wait 2", "tap Menu_NewsFeed", "wait 2");
		string szShow = Show();
		Assert.NotNull(Seen(szShow, "FeedPanel"));
		// Feed items are drawn as GUI boxes and links as buttons. The tap at (100,130) falls
		// inside the button spanning x 30 to 210 and y 124 to 144, so its link opens.
		Assert.Contains("gui Box (30, 48, 180, 32) \"- New city map in the works\"", szShow);
		Assert.Contains("gui Button (30, 124, 180, 20) \"http://www.cynono.example/news/2\"", szShow);
		Assert.Contains("OpenURL http://www.cynono.example/news/2", Do("tap 100 130"));

		// Opening feedback hides the feed panel.
		Do("tap SendFeedback", "wait 2");
		Assert.NotNull(Seen(Show(), "MenuFeedbackGUI"));
		Assert.Null(Seen(Show(), "FeedPanel"));
	}

	[Fact]
	public void LeaderboardsAndAchievements_TheTrialPromptHoldsTheMenuUntilClosed()
	{
		Launch();
		Assert.Contains("OpenFeint: launch leaderboards", Do("wait 2", "tap Leaderboards"));
		// In the trial, Achievements raises the full-version prompt, and while it is up a Rules
		// tap does not navigate. After the tap at (500,300) closes it, Rules works again.
		Do("tap Achievements");
		Assert.Contains("The full version", Show());
		Assert.DoesNotContain("Main Menu -> Rules", Do("tap Rules"));

		Do("tap 500 300");
		Assert.DoesNotContain("The full version", Show());
		Assert.Contains("Main Menu -> Rules", Do("tap Rules"));
	}

	[Fact]
	public void Tutorial_TheFirstGameShowsTheScreensUntilSkipTurnsThemOff()
	{
		Launch();
		Do("wait 2", "tap NewGame", "wait 4");
		Assert.NotNull(Seen(Show(), "TutorialScreen1"));
		// A tap at (780,470) does not advance the tutorial. Tapping screen 1 itself disables its
		// TutorialObject and brings up screen 18.
		Do("tap 780 470", "wait 0.1");
		Assert.Null(Seen(Show(), "TutorialScreen18"));
		Do("tap TutorialScreen1", "wait 0.1");
		Assert.Null(Seen(Show(), "TutorialScreen1"));
		Assert.False(GameObject.Find("TutorialScreen1").GetComponent<TutorialObject>().enabled);
		Assert.NotNull(Seen(Show(), "TutorialScreen18"));

		Do("tap TutorialScreen18", "wait 0.1", "tap HUD_ROLL", "wait 3");
		Assert.Null(Seen(Show(), "TutorialScreen18"));
		Assert.NotNull(Seen(Show(), "TutorialScreen2"));

		// Skip turns the tutorial off for the game, after which tapping a die locks it again.
		Do("tap Skip", "wait 0.1");
		Assert.Null(Seen(Show(), "TutorialScreen2"));
		Assert.False(Game.IsTutorialEnabled());
		Do("tap pCube1 1");
		Assert.Equal(1, Die(0, "nLocked"));
	}

	[Fact]
	public void HeroPointsAndKeys_TenPointsAwardAKeyThatUnlocksADieOfAnEarlierRoll()
	{
		// KeyProgress of 9 plus one point from the ad service reaches 10 and awards a key. The
		// counter goes from 1 to 2, and the award pop-up stays until it is tapped.
		NewGame(1, "KeyProgress=9", "Keys=1");
		TapJoy.Instance.SetTapPoints(1);
		Do("wait 3");
		Assert.Equal("2", Text(Show(), "HUD_KEY_COUNTER"));
		Assert.NotNull(Seen(Show(), "KeyAwardPopUp"));
		Do("tap KeyAwardPopUp", "wait 0.1");
		Assert.Null(Seen(Show(), "KeyAwardPopUp"));

		// Using a key enters a mode that shows HUD_CANCEL. Tapping die 0 twice there and then
		// cancelling leaves it unlocked, with no fuel and one key left.
		Do("tap pCube1 1", "tap HUD_ROLL", "wait 3", "tap HUD_KEYBTN", "tap KeyPopUp");
		Assert.NotNull(Seen(Show(), "HUD_CANCEL"));
		Do("tap pCube1 1", "tap pCube1 1", "tap HUD_CANCEL", "wait 0.1");
		Assert.Null(Seen(Show(), "HUD_CANCEL"));
		Assert.Equal(0, Die(0, "nLocked"));
		Assert.Equal(0, Inventory("nNumMovement"));
		Assert.Equal(1, PlayerPrefs.GetInt("Keys"));
	}

	[Fact]
	public void Shop_PausesPlayAndTheUnpaidAnswerCancelsThePurchase()
	{
		NewGame(1);
		// Opening the store pauses the game. An unpaid buy of the 7-key item leaves Keys at 0, and
		// closing the pop-up unpauses.
		Do("tap pCube1 1", "tap HUD_ROLL", "wait 3", "tap HUD_STOREBTN");
		Assert.NotNull(Seen(Show(), "Item1"));
		Assert.True(Get<bool>(Game, "bPaused"));

		string szBuy = Do("tap Item1");
		Assert.Contains("Billing: buy fad_key_7, not paid", szBuy);
		Assert.Equal(0, PlayerPrefs.GetInt("Keys"));
		Assert.Contains("TapJoy: show offers", Do("tap FREE_KEYS"));
		Do("tap ShopPopUp");
		Assert.Null(Seen(Show(), "Item1"));
		Assert.False(Get<bool>(Game, "bPaused"));
	}

	[Fact]
	public void SessionAnalytics_ThePauseReportsTheNewPlayersSession()
	{
		// The new-player event is logged during launch. Pausing later reports the skip, the one
		// game played and the time played in minutes.
		Launch();
		Assert.Contains("Lumos event: New player started game", Output.ToString());
		Do("wait 2", "tap NewGame", "wait 4", "tap Skip");
		string szReport = Do("pause");
		Assert.Contains("Lumos event: New Player: Skip button pressed = 1", szReport);
		Assert.Contains("Lumos event: New Player: Games played per session = 1", szReport);
		Assert.Contains("Lumos event: Time played(in minutes) = 0.1", szReport);
	}

	[Fact]
	public void Achievements_TheTrialSendsNothingForARescue()
	{
		NewGame(276);
		LockAllAndPlay();
		// The seed-276 rescue still adds the die, but in the trial no achievement is sent or
		// counted in prefs.
		string szRescue = Do("tap HUD_Truck_1", "tap HUD_GAS", "tap B33", "wait 3", "tap HUD_LADDER");
		Assert.Equal(5, Game.nNumDie);
		Assert.DoesNotContain("achievement", szRescue);
		Assert.False(PlayerPrefs.HasKey("iTotalRescuedCitizens"));
	}

	[Fact]
	public void LibraryCalls_HashScoresAndXmlPaths()
	{
		// The expected Md5Sum result is a lowercase hex string. Score rows are five semicolon
		// fields, with the pseudoname second and the score third.
		Assert.Equal("900150983cd24fb0d6963f7d28e17f72", HighscoreTools.Md5Sum("abc"));
		Score score = HighscoreTools.getDataScoreTransform("1;ann;300;2011-05-01;normal", 5)[0];
		Assert.Equal(300, score.score);
		Assert.Equal("ann", score.pseudoname);

		// Paths alternate a tag name and an index. So a>0>b lists both b elements, a>0>b>1 is the
		// second of them, and c>0>_text reads its text.
		XMLNode doc = RSSFeedReader.Parse("<a><b><c>x</c></b><b><c>y</c></b></a>");
		Assert.Equal(2, doc.GetNodeList("a>0>b").Count);
		Assert.Equal("y", doc.GetNode("a>0>b>1").GetValue("c>0>_text"));
		XMLNodeList list = doc.GetNodeList("a>0>b");
		// Pop removes the last node and leaves one, and Push returns the new count.
		XMLNode last = list.Pop();
		Assert.Single(list);
		Assert.Equal(2, list.Push(last));
	}
}
