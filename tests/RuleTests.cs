/*
 * Checks single rules of the game by presetting private state and calling game methods directly,
 * instead of reaching each case through play. State reads a block's eState from the map.
 * RunFirePhase sets the turn count and fRoundFade, then invokes UpdateFirePhase once, so a fire
 * phase runs for any chosen round without waiting on frames. The other tests start from a seeded
 * game, change fields or prefs, and then check what the rule did to scores, dice, trucks, keys or
 * stored data.
 */
using System.Collections;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules and branches the jobs rest on, each set up on a game started as in JobTests.
/// </summary>
public class RuleTests : Harness
{
	private static MainGameScript.eBuildingState State(int nX, int nY)
	{
		return (MainGameScript.eBuildingState)Block(nX, nY, "eState");
	}

	private void RunFirePhase(int nTurnCount)
	{
		// The turn count decides which large fires count as old enough to spread and whether a
		// spawn may turn large.
		Game.nTurnCount = nTurnCount;
		Set(Game, "fRoundFade", 5f);
		Call(Game, "UpdateFirePhase");
	}

	[Fact]
	public void Fire_GrowsToItsCapAndTwoOldLargeFiresSpreadAroundThemButNotToTheCorners()
	{
		NewGame(1);
		// (0,0) and (1,0) are large fires dated round 0, and (2,3) and (1,3) are large fires dated
		// round 1. (3,3) and (3,2) are small fires at 5 and 2 HP.
		SetBlock(0, 0, MainGameScript.eBuildingState.FIRE_L, 10, 0);
		SetBlock(1, 0, MainGameScript.eBuildingState.FIRE_L, 7, 0);
		SetBlock(3, 3, MainGameScript.eBuildingState.FIRE_S, 5);
		SetBlock(3, 2, MainGameScript.eBuildingState.FIRE_S, 2);
		SetBlock(2, 3, MainGameScript.eBuildingState.FIRE_L, 9, 1);
		SetBlock(1, 3, MainGameScript.eBuildingState.FIRE_L, 9, 1);
		// In round 1, large fires grow by one up to 10 (7 becomes 8, 10 stays) and small fires
		// grow up to 5 (2 becomes 3, 5 stays). Only the round-0 fires spread, as 1-HP small fires
		// on their side neighbours (0,1), (1,1) and (2,0). The diagonal (2,1) and (2,2), beside
		// the round-1 fires, stay NONE.
		RunFirePhase(1);

		Assert.Equal(10, (int)Block(0, 0, "nFireHP"));
		Assert.Equal(8, (int)Block(1, 0, "nFireHP"));
		Assert.Equal(5, (int)Block(3, 3, "nFireHP"));
		Assert.Equal(3, (int)Block(3, 2, "nFireHP"));
		Assert.Equal(MainGameScript.eBuildingState.FIRE_S, State(0, 1));
		Assert.Equal(MainGameScript.eBuildingState.FIRE_S, State(1, 1));
		Assert.Equal(MainGameScript.eBuildingState.FIRE_S, State(2, 0));
		Assert.Equal(1, (int)Block(2, 0, "nFireHP"));
		Assert.Equal(MainGameScript.eBuildingState.NONE, State(2, 1));
		Assert.Equal(MainGameScript.eBuildingState.NONE, State(2, 2));
		Assert.False(Get<bool>(Game, "bLost"));
	}

	[Fact]
	public void Fire_ASpawnOnASmallFireMakesItLargeOnlyAfterRoundTen()
	{
		NewGame(1);
		for (int x = 0; x < 4; ++x)
		{
			for (int y = 0; y < 4; ++y)
			{
				SetBlock(x, y, MainGameScript.eBuildingState.FIRE_S, 3);
			}
		}
		// With every block burning, the phase runs on a worker with a five-second limit, so a
		// phase that never returns fails the test instead of stalling it. In round 10, (0,0) stays
		// small.
		Assert.True(System.Threading.Tasks.Task.Run(() => RunFirePhase(10)).Wait(5000));
		Assert.Equal(MainGameScript.eBuildingState.FIRE_S, State(0, 0));
		// In round 11 exactly one small fire becomes a large fire of 10 HP dated round 11, and the
		// score becomes 20.
		RunFirePhase(11);

		int nLarge = 0;
		for (int x = 0; x < 4; ++x)
		{
			for (int y = 0; y < 4; ++y)
			{
				if (State(x, y) == MainGameScript.eBuildingState.FIRE_L)
				{
					++nLarge;
					Assert.Equal(10, (int)Block(x, y, "nFireHP"));
					Assert.Equal(11, (int)Block(x, y, "nRoundBecameLargeFire"));
				}
			}
		}
		Assert.Equal(1, nLarge);
		Assert.Equal(20, Game.nPlayerScore);
	}

	[Fact]
	public void Water_SeveralTrucksLowerTheFireTogetherAndALargeFireAtFiveTurnsSmall()
	{
		NewGame(113);
		LockAllAndPlay();
		Do("tap HUD_Truck_1", "tap HUD_GAS", "tap B33", "wait 3");
		// With two trucks counted on the block, each spray removes 2 HP. 9 becomes 7 and the fire
		// stays large; 7 becomes 5, which turns it small and scores.
		SetBlock(3, 3, MainGameScript.eBuildingState.FIRE_L, 9, 0);
		System.Array arrMap = Get<System.Array>(Game, "arrGameMap");
		object oBlock = arrMap.GetValue(3, 3);
		Set(oBlock, "nNumTrucksHere", 2);
		arrMap.SetValue(oBlock, 3, 3);

		Do("tap HUD_WATER");
		Assert.Equal(7, (int)Block(3, 3, "nFireHP"));
		Assert.Equal(MainGameScript.eBuildingState.FIRE_L, State(3, 3));
		Do("tap HUD_WATER");
		Assert.Equal(5, (int)Block(3, 3, "nFireHP"));
		Assert.Equal(MainGameScript.eBuildingState.FIRE_S, State(3, 3));
		Assert.Equal(2 + 15, Game.nPlayerScore);
	}

	[Fact]
	public void Rescue_WithSevenDiceScoresMoreInsteadOfAddingADie()
	{
		NewGame(276);
		LockAllAndPlay();
		// Three AddDie calls take the four starting dice to seven. The rescue then keeps seven
		// dice and scores 60, against the 50 seen when a die is added.
		Game.AddDie();
		Game.AddDie();
		Game.AddDie();
		Do("tap HUD_Truck_1", "tap HUD_GAS", "tap B33", "wait 3", "tap HUD_LADDER");
		Assert.Equal(7, Game.nNumDie);
		Assert.Equal(1, Game.nVictimsRescued);
		Assert.Equal(60, Game.nPlayerScore);
	}

	[Fact]
	public void Trucks_TruckPointsBuyUpToThreeThenCallTheHelicopterOrAreLost()
	{
		NewGame(1);
		LockAllAndPlay();
		// With one truck, seven points buy two more trucks at 3 points and 100 score each, leaving
		// 1 point. With three trucks, 4 points are dropped with no helicopter, while 5 points call
		// one.
		SetInventory("nNumFireTruck", 7);
		Do("wait 0.1");
		Assert.Equal(3, Get<IList>(Game, "lFiretrucks").Count);
		Assert.Equal(200, Game.nPlayerScore);
		Assert.Equal(1, Inventory("nNumFireTruck"));

		SetInventory("nNumFireTruck", 4);
		Do("wait 0.1");
		Assert.Null(Get<GameObject>(Game, "goHelicopter"));
		Assert.Equal(0, Inventory("nNumFireTruck"));

		SetInventory("nNumFireTruck", 5);
		Do("wait 0.1");
		Assert.NotNull(Seen(Show(), "Helicopter(Clone)"));
		// After eight seconds the helicopter has put out the seed-1 fire at (0,0), the score has
		// gone from 200 to 315, and the helicopter is gone.
		Do("wait 8");
		Assert.Equal(MainGameScript.eBuildingState.NONE, State(0, 0));
		Assert.Equal(300 + 15, Game.nPlayerScore);
		Assert.Null(Get<GameObject>(Game, "goHelicopter"));
	}

	[Fact]
	public void Dice_ADieLockedInAnEarlierRollStaysLocked()
	{
		NewGame(1);
		// Tapping die 0 again after the roll leaves it locked and keeps the fuel at 2.
		Do("tap pCube1 1", "tap HUD_ROLL", "wait 3", "tap pCube1 1");
		Assert.Equal(1, Die(0, "nLocked"));
		Assert.Equal(2, Inventory("nNumMovement"));
	}

	[Fact]
	public void HeroPoints_AnOverflowAwardsSeveralKeysAndKeepsTheRest()
	{
		NewGame(1);
		// 25 points make two keys and keep 5 of 10. Adding 5 and then 3 makes 13, which gives one
		// more key and keeps 3.
		TapJoy.Instance.SetTapPoints(25);
		Do("wait 8");
		Assert.Equal(2, PlayerPrefs.GetInt("Keys"));
		Assert.Equal(5, PlayerPrefs.GetInt("KeyProgress"));
		Assert.Equal("Hero Points           5/10", Text(Show(), "HUD_BAR_TXT"));

		KeyBar cKeyBar = GameObject.Find("SceneManager").GetComponent<KeyBar>();
		cKeyBar.AddProgress(5);
		cKeyBar.AddProgress(3);
		Do("wait 8");
		Assert.Equal(3, PlayerPrefs.GetInt("Keys"));
		Assert.Equal(3, PlayerPrefs.GetInt("KeyProgress"));
	}

	[Fact]
	public void Trial_AdsComeBeforeEveryTenthRoundAndQuitGoesThroughThePromptToTheMenu()
	{
		NewGame(1);
		Assert.False(Version.FullVersion);
		LockAllAndPlay();
		// With the count preset to 18, EndRound goes to SHOWAD; preset to 9, it goes to SAFECITY.
		Game.nTurnCount = 18;
		Call(Game, "EndRound");
		Assert.Equal(MainGameScript.eTurnPhase.SHOWAD, Get<MainGameScript.eTurnPhase>(Game, "eCurrPhase"));
		Game.nTurnCount = 9;
		Call(Game, "EndRound");
		Assert.Equal(MainGameScript.eTurnPhase.SAFECITY, Get<MainGameScript.eTurnPhase>(Game, "eCurrPhase"));

		// Forcing bLost ends the game. In the trial, Quit passes through the prompt to the menu,
		// where Resume is greyed and no AccessCode is stored.
		Set(Game, "bLost", true);
		Do("wait 4", "tap GameOverButton", "wait 2", "tap 400 450", "tap Quit");
		Assert.Contains("The full version", Show());
		Do("tap 500 300", "wait 1");
		Assert.Contains("camera MenuCamera", Show());
		Assert.Contains("color=(0.5, 0.5, 0.5, 1)", Seen(Show(), "Resume"));
		Assert.False(PlayerPrefs.HasKey("AccessCode"));
	}

	[Fact]
	public void LocalTopTen_TheNewScoreTakesItsPlaceAndTheLowestGoes()
	{
		// 55 falls between the 60 in s05 and the 50 in s06, so it takes s06. The lower scores move
		// down a slot, and the 10 in s10 drops out.
		NewGame(1, "s01=100", "s02=90", "s03=80", "s04=70", "s05=60", "s06=50", "s07=40", "s08=30", "s09=20", "s10=10");
		Game.nPlayerScore = 55;
		Call(Game, "SubmitLocalScores");
		Assert.Equal(60, PlayerPrefs.GetInt("s05"));
		Assert.Equal(55, PlayerPrefs.GetInt("s06"));
		Assert.Equal(50, PlayerPrefs.GetInt("s07"));
		Assert.Equal(20, PlayerPrefs.GetInt("s10"));
	}

	[Fact]
	public void Shop_APaidAnswerCreditsTheProductsKeysAndTheShopTakesTapsAgain()
	{
		NewGame(1);
		// With every purchase answered as paid, the 50-key item plus the 7-key item give 57 keys.
		// The second buy also shows that the shop still takes taps after a purchase.
		RRInappBillingPluginKit.AnswerPaid(true);
		Do("tap pCube1 1", "tap HUD_ROLL", "wait 3", "tap HUD_STOREBTN");
		Assert.Contains("Billing: buy fad_key_50, paid", Do("tap Item2"));
		Do("tap Item1");
		Assert.Equal(57, PlayerPrefs.GetInt("Keys"));
		Assert.Equal("57", Text(Show(), "HUD_KEY_COUNTER"));
	}

	[Fact]
	public void NewsFeed_AFailedFetchKeepsTheItemsOfTheLastRead()
	{
		Launch();
		Do("wait 2");
		Assert.Equal(3, RSSFeedReader.Instance.rssItems.Count);
		// Pointing the reader at a missing file makes the next read fail and log, while the three
		// items read at launch stay.
		RSSFeedReader.Instance.SetStream("http://www.cynono.example/games/xml/missing.txt");
		Game.StartCoroutine(RSSFeedReader.Instance.ReadFromStream());
		Assert.Contains("News feed not read", Do("wait 1"));
		Assert.Equal("Thanks for playing!", RSSFeedReader.Instance.rssItems[2].title);
	}

	[Fact]
	public void HighscoreTools_ATrailingPartialRowIsDropped()
	{
		// Rows take five fields, so twelve fields give two scores and the last two fields are
		// dropped, and three fields give none.
		Assert.Equal(2, HighscoreTools.getDataScoreTransform("1;ann;300;d;m;2;bob;200;d;m;3;cy", 5).Count);
		Assert.Empty(HighscoreTools.getDataScoreTransform("1;ann;300", 5));
	}

	[Fact]
	public void XmlPaths_AMissingNodeOrAWrongKindGivesNull()
	{
		XMLNode doc = RSSFeedReader.Parse("<a><b>x</b></a>");
		// A missing tag gives null. So does asking for a node where the path ends on a list, or
		// for a list where it ends on text. Pop on an empty list also returns null.
		Assert.Null(doc.GetValue("a>0>c>0>_text"));
		Assert.Null(doc.GetNode("a>0>b"));
		Assert.Null(doc.GetNodeList("a>0>b>0>_text"));
		Assert.Null(new XMLNodeList().Pop());
	}
}
