/*
 * Runs a turn-based firefighting dice game on a 4 by 4 grid of blocks, with the firestation as the
 * extra cell (3,4). Update dispatches on eCurrPhase, which advances by adding one: FIRE spawns and
 * spreads fires and checks for a loss, DICE turns locked dice into water, movement, rescue and
 * truck points, and FIREFIGHTING spends them on moving trucks, spraying and rescues. EndRound
 * hands over to SAFECITY, which scores the round and returns to FIRE. Truck positions are cached
 * from transforms each frame and written back by SetPositions. A saved game, tutorial bits and
 * local high scores live in PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps all game state in the fields declared at the end of the class. Start sets it up once, and
/// Update advances it every frame.
/// </summary>
public class MainGameScript : MonoBehaviour
{
	/// <summary>
	/// Assigned to GUI.skin at the top of every OnGUI pass, so the rate, leaderboard and
	/// actions-left windows and the Button helper all draw with it.
	/// </summary>
	public GUISkin		gSkin;
	public GameObject	prefabSmallFire;
	public GameObject	prefabLargeFire;
	public GameObject	prefabVictim;
	public GameObject	prefabFiretruck;
	public GameObject	prefabBuildingInfo;
	public GameObject	prefabTruckIdentifier;
	public GameObject	prefabDie;
	public GameObject	prefabFog;
	public GameObject	prefabWaterEffect;
	/// <summary>
	/// Its length sets how many water-stream slots each block gets in TCityBlock.Init.
	/// ExtinguishFire spawns entry i into the first empty slot i, so the order of this array is the
	/// order in which streams appear on a block.
	/// </summary>
	public GameObject[] prefabWaterStreamEffects;
	public GameObject	prefabScorePlane;
	public GameObject	prefabHelicopter;
	public GameObject	prefabNewspaper;
	public Texture2D	ttMoveDie;
	public Texture2D	ttDoubleMoveDie;
	public Texture2D	ttWaterDie;
	public Texture2D	ttDoubleWaterDie;
	public Texture2D	ttRescueDie;
	public Texture2D	ttFiretruckDie;
	public Texture2D	ttHelicopter;
	public Texture2D	ttLockIcon;
	public Texture2D	ttCancel;
	public Texture2D	ttDone;
	/// <summary>
	/// Indexed by a truck's position in lFiretrucks when the truck is created, which gives each
	/// truck's floating identifier its texture. Up to three trucks exist, so three entries are
	/// read.
	/// </summary>
	public Texture2D[]	ttInactiveTruckBtns;
	public Texture2D	ttGameOverScreen;
	public Texture2D	ttRoundIndicator;
	/// <summary>
	/// Only entry 5 is read in this class. It is the image that floats up from the firestation when
	/// AddDie grants a new die.
	/// </summary>
	public Texture2D[]	ttScores;
	public Texture2D	ttTrialOver;
	public Texture2D	ttLeaderboard;
	public Texture2D	ttResourcesPopUp;
	public Texture2D	ttRatePrompt;
	public Texture2D	ttRatePopUp;
	public Texture2D	ttAndroidGameOver;
	/// <summary>
	/// Used only when three trucks stand on one block. Each truck's identifier is shifted by the
	/// entry at its index in lFiretrucks, so at least three entries are needed.
	/// </summary>
	public Vector3[]	v3IdentifierOffsets;

	public Font fntSize16;
	public Font fntSize32;
	public Font fntSize48;

	private const int	nRescue = 20;

	/// <summary>
	/// Each tutorial flag is its own bit of BitFieldTutorial. The flags start at 4 because bits 1
	/// and 2 have other roles: bit 2 turns tutorials on (IsTutorialEnabled), and bit 1 is the
	/// stored value that Start turns into bit 2.
	/// </summary>
	public class Constants
	{
		public const int Tutorial1 = 4;
		public const int Tutorial2 = 8;
		public const int Tutorial3 = 16;
		public const int Tutorial4 = 32;
		public const int Tutorial5 = 64;
		public const int Tutorial6 = 128;
		public const int Tutorial7 = 256;
		public const int Tutorial8 = 512;
		public const int Tutorial9 = 1024;
		public const int Tutorial10 = 2048;
		public const int Tutorial11 = 4096;
		public const int Tutorial12 = 8192;
		public const int Tutorial13 = 16384;
		public const int Tutorial14 = 32768;
		public const int Tutorial15 = 65536;
		public const int Tutorial16 = 131072;
		public const int Tutorial17 = 262144;
		public const int Tutorial18 = 524288;
		public const int Tutorial19 = 1048576;
	}

	/// <summary>
	/// One city block's fire state. It is a struct, so arrGameMap[x, y].field writes into the array
	/// element itself. Copying an element to a local and changing the copy would leave the map
	/// unchanged.
	/// </summary>
	private struct TCityBlock
	{
		public eBuildingState	eState;
		public Vector3			v3CenterPosition;
		/// <summary>
		/// Trucks parked on this block. UpdateTruckPositions raises it when a truck arrives and
		/// lowers it when one leaves, and ExtinguishFire subtracts this count from nFireHP for each
		/// unit of water sprayed.
		/// </summary>
		public int				nNumTrucksHere;
		/// <summary>
		/// Current fire strength. 0 means no fire; the growth pass in UpdateFirePhase caps small
		/// fires at 5 and large ones at 10.
		/// </summary>
		public int				nFireHP;
		/// <summary>
		/// Snapshot of nFireHP taken by SetFormerMapTracking when the dice are accepted. When a
		/// fire is put out, a value of exactly 5 counts it as small and exactly 10 as large for the
		/// achievement counters.
		/// </summary>
		public int				nFormerFireHP;
		/// <summary>
		/// Turn on which the block turned large, or int.MaxValue when it is not large. A large fire
		/// takes part in spreading only once this is below nTurnCount, so a fire that grew this
		/// turn waits until a later turn.
		/// </summary>
		public int				nRoundBecameLargeFire;
		public GameObject		goParticleEffect;
		public GameObject		goBlockInfo;
		public GameObject[]		goWaterEffect;
		/// <summary>
		/// Resets a block to no fire and allocates one water-effect slot per stream prefab. It
		/// leaves goParticleEffect and goBlockInfo untouched, so callers destroy or replace those
		/// themselves.
		/// </summary>
		public void Init(int _numWaterEffects)
		{
			goWaterEffect = new GameObject[_numWaterEffects];
			v3CenterPosition = Vector3.zero;
			eState = eBuildingState.NONE;
			nFireHP = 0;
			nFormerFireHP = 0;
			nNumTrucksHere = 0;
			nRoundBecameLargeFire = int.MaxValue;
		}
	};

	/// <summary>
	/// One die. nVal is the face, 1 to 6, mapped by LockDie: 1 and 2 give that much water, 3 and 4
	/// give one or two movement, 5 gives one rescue point and 6 one truck point. nLocked is 0 when
	/// free, 1 when locked, and 2 while UnlockKeys has marked the die for a key unlock.
	/// nRoundLocked holds the roll count at which the die was locked, -1 when unlocked, and -2
	/// after LockAllDice.
	/// </summary>
	private struct TDie
	{
		public int		nVal;
		public int		nLocked;
		public int		nRoundLocked;
		public GameObject goDie;
		/// <summary>
		/// Spawns the die prefab and hides it. Child 0 shows the face texture. Child 1 is the lock
		/// overlay, whose alpha shows the lock. Child 2 carries the box collider that taps hit. All
		/// of them stay off until ShowDie or a roll turns them on.
		/// </summary>
		public void	Init(GameObject die, GameObject parent, Vector3 position, bool usePrefabOffset)
		{
			// With usePrefabOffset, the prefab's own position is added as an offset. AddDie and
			// AddDieNoGraphic pass false and set localPosition afterwards.
			if (usePrefabOffset)
				goDie = Instantiate(die, position + die.transform.position, die.transform.rotation) as GameObject;
			else
				goDie = Instantiate(die, position, die.transform.rotation) as GameObject;

			if (parent != null)
			{
				goDie.transform.parent = parent.transform;
			}

			goDie.transform.GetComponentInChildren<BoxCollider>().enabled = false;
			goDie.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = false;
			goDie.transform.GetChild(1).GetComponent<MeshRenderer>().enabled = false;
			goDie.transform.GetChild(2).GetComponent<MeshRenderer>().enabled = false;

			nVal = 0;
			nLocked = 0;
			nRoundLocked = -1;
		}
	};

	/// <summary>
	/// Points the player has banked this round from locked dice. A rescue needs 2 rescue points,
	/// and a truck costs nFiretruckCost truck points. EndRound zeroes everything, so nothing
	/// carries over to the next round.
	/// </summary>
	private struct TInventory
	{
		public int nNumWater;
		public int nNumMovement;
		public int nNumRescue;
		public int nNumFireTruck;
		/// <summary>
		/// Init and Reset both zero all four counts. Start uses Init for a new game, and EndRound
		/// uses Reset.
		/// </summary>
		public void Init()
		{
			nNumWater = 0;
			nNumMovement = 0;
			nNumRescue = 0;
			nNumFireTruck = 0;
		}

		public void Reset()
		{
			nNumWater = 0;
			nNumMovement = 0;
			nNumRescue = 0;
			nNumFireTruck = 0;
		}
	};

	/// <summary>
	/// A fire truck. It is a class, so an entry of lFiretrucks and tSelectedFiretruck can share one
	/// object, and a change through either is seen by both. nX and nY are grid coordinates, with
	/// (3,4) meaning the firestation. v3position and v3IDposition are the cached positions that
	/// SetPositions writes to the truck and its identifier each frame.
	/// </summary>
	private class TFiretruck
	{
		public GameObject	goTruck;
		public GameObject   goMyIdentifier;
		public Vector3		v3position;
		public Vector3		v3IDposition;
		public int			nX;
		public int			nY;
		/// <summary>
		/// The waypoint the truck is heading to now. UpdateTruckPositions snaps the truck onto it
		/// on arrival.
		/// </summary>
		public AutoWayPoint wptDestination;
		/// <summary>
		/// Waypoints still to visit, stored goal first, so UpdateTruckPositions takes the next step
		/// from the end of the list.
		/// </summary>
		public List<AutoWayPoint> lPath;
		/// <summary>
		/// The waypoint FindPath starts its search from. It is set to the building waypoint when
		/// the last step of a path is taken.
		/// </summary>
		public AutoWayPoint tCurrWaypoint;
		public bool			bMoving;
		/// <summary>
		/// True while the identifier sits at a side offset because the block is shared. A moving
		/// truck clears it, so the offset is worked out again on arrival.
		/// </summary>
		public bool         bIdentifierUsingOffset;

		public TFiretruck()
		{

		}

		/// <summary>
		/// Spawns the truck and its identifier one unit along z past the firestation waypoint. The
		/// truck model is hidden while parked and shown only while moving, so the spinning
		/// identifier is what marks a parked truck.
		/// </summary>
		public void Init(GameObject goTruckPrefab, GameObject goIDPrefab, float scale , GameObject parent, Texture2D identifierTexture)
		{
			// Init places each truck at the firestation, so the scene must contain a waypoint with
			// exactly this name.
			tCurrWaypoint = GameObject.Find("Waypoint Bldg Firestation").GetComponent<AutoWayPoint>();
			goTruck = Instantiate(goTruckPrefab, tCurrWaypoint.Position, goTruckPrefab.transform.rotation) as GameObject;
			goTruck.transform.position = v3position = tCurrWaypoint.Position + new Vector3(0, 0, 1);
			goTruck.transform.localScale *= scale;
			if (parent != null)
			{
				goTruck.transform.parent = parent.transform;
			}
			goTruck.renderer.enabled = false;

			goMyIdentifier = Instantiate(goIDPrefab, tCurrWaypoint.Position + goIDPrefab.transform.position, Quaternion.identity) as GameObject;
			goMyIdentifier.transform.position = v3IDposition = tCurrWaypoint.Position + goIDPrefab.transform.position + new Vector3(0, 0, 1);
			goMyIdentifier.transform.localScale *= scale;
			if (parent != null)
			{
				goMyIdentifier.transform.parent = parent.transform;
			}
			goMyIdentifier.renderer.material.mainTexture = identifierTexture;

			lPath = new List<AutoWayPoint>();
			// (3,4) is the firestation cell. A y of 4 lies off the 4 by 4 map, so code that
			// touches arrGameMap first checks nY < 4.
			nX = 3;
			nY = 4;
			wptDestination = tCurrWaypoint;
			bMoving = false;
			bIdentifierUsingOffset = false;
		}

	};

	/// <summary>
	/// Node of the breadth-first search in FindPath. tSuccessor points back to the node this one
	/// was reached from, so following it from the goal node lists the route from the goal back to
	/// the start.
	/// </summary>
	private class TPlannerNode
	{
		public TPlannerNode tSuccessor;
		public AutoWayPoint tMyWaypoint;

		public TPlannerNode() 
		{
			tSuccessor = null;
			tMyWaypoint = null;
		}

		public TPlannerNode(TPlannerNode successor, AutoWayPoint waypoint)
		{
			tSuccessor = successor;
			tMyWaypoint = waypoint;
		}
	};

	/// <summary>
	/// A floating "+N" text or image that appears over a spot. Update or UpdateSafeCity moves it
	/// each frame and destroys it once fTime passes 0.75 seconds.
	/// </summary>
	private class TScoreObject
	{
		public GameObject goScorePlane;
		public float fTime;

		public TScoreObject(GameObject _prefab, int _points, GameObject parent, Vector3 pos)
		{
            // The height is forced to 5 whatever the caller passes. pos is a copy of the caller's
            // vector, so the caller's value is unchanged.
            pos.y = 5;

			goScorePlane = Instantiate(_prefab, _prefab.transform.position + pos, _prefab.transform.rotation) as GameObject;
			goScorePlane.GetComponentInChildren<TextMesh>().text = "+" + _points.ToString();
			// In the image constructor child 0 carries the image, so it is hidden when only the
			// text is shown.
			goScorePlane.transform.GetChild(0).renderer.enabled = false;
			if (parent != null)
			{
				goScorePlane.transform.parent = parent.transform;
			}
			fTime = 0;
		}
		public TScoreObject(GameObject _prefab, Texture2D _image, GameObject parent, Vector3 pos)
		{
            pos.y = 5;

			goScorePlane = Instantiate(_prefab, _prefab.transform.position + pos, _prefab.transform.rotation) as GameObject;
			goScorePlane.transform.GetChild(0).renderer.material.mainTexture = _image;
			if (parent != null)
			{
				goScorePlane.transform.parent = parent.transform;
			}
			fTime = 0;
		}

	};

	/// <summary>
	/// Order matters, because phases advance by eCurrPhase += 1. SHOWAD leads to SAFECITY, SAFECITY
	/// to FIRE, FIRE to DICE and DICE to FIREFIGHTING. FIREFIGHTING is left only when EndRound
	/// assigns SAFECITY or SHOWAD.
	/// </summary>
	public enum eTurnPhase
	{
		SHOWAD,
		SAFECITY,
		FIRE,
		DICE,
		FIREFIGHTING
	};

	/// <summary>
	/// Order matters: code tests eState &gt;= FIRE_S for any fire and eState &lt; FIRE_L for a
	/// block that can still catch fire or grow.
	/// </summary>
	public enum eBuildingState
	{
		NONE,
		FIRE_S,
		FIRE_L
	};

	/// <summary>
	/// ***********************************************************************************************************
	/// *** UNITY RUNTIME FUNCTIONS
	/// ***********************************************************************************************************
	/// </summary>

	// Use this for initialization
	void Start ()
	{
		// Block size comes from the distance between neighbouring corner waypoints. A fire's
		// effect spawns inside a quarter of a block in each axis around the block centre. For
		// example, a block 8 units wide gives a 2 unit wide area, which is plus or minus 1 unit in
		// MakeFire.
		fBlockWidth = Vector3.Distance(GameObject.Find("Waypoint 0 0").transform.position, GameObject.Find("Waypoint 1 0").transform.position);
		fBlockHeight = Vector3.Distance(GameObject.Find("Waypoint 0 0").transform.position, GameObject.Find("Waypoint 0 1").transform.position);
		v2AllowableFireSpawnArea = new Vector2(fBlockWidth * 0.25f, fBlockHeight * 0.25f);

		// These objects are found by name once and cached here, so each name must exist in the
		// scene when Start runs.
		goGameOverPlane = GameObject.Find("GameOverPlane");
		goChoicePlane = GameObject.Find("ChoicePlane");
		goAdsPlane = GameObject.Find("AdsPLane");
		goTrialOverPlane = GameObject.Find("TrialOverPlane");
		goRollButton = GameObject.Find("HUD_ROLL");
		goPlayButton = GameObject.Find("HUD_PLAY");
		goDoneButton = GameObject.Find("HUD_DONE");
		goHUDGroup = GameObject.Find("HUD_GROUP");
		goHUDMovement = GameObject.Find("HUD_GAS");
		goHUDWater = GameObject.Find("HUD_WATER");
		goHUDLadder = GameObject.Find("HUD_LADDER");
		goRoundCounter = GameObject.Find("RoundCount");
		goSkipButton = GameObject.Find("Skip");
		goKeyBtn = GameObject.Find("HUD_KEYBTN");
		goShopBtn = GameObject.Find("HUD_STOREBTN");

		// Misc
		v3prefabWaterpos = prefabWaterEffect.transform.position;
		// Prefab positions are kept as offsets and added to block centres when fires, victims,
		// labels and water effects are spawned.
		v3prefabBuildingInfo = prefabBuildingInfo.transform.position;
		v3prefabVictim = prefabVictim.transform.position;
		v3prefabSmallFire = prefabSmallFire.transform.position;
		v3prefabLargeFire = prefabLargeFire.transform.position;

		// Buttons HUD_Truck_1 to HUD_Truck_3 are stored at index 0 to 2, which is also the index
		// in lFiretrucks of the truck each one selects.
		goTruckButtons = new GameObject[3];
		for (int i = 0; i < 3; ++i)
		{
			goTruckButtons[i] = GameObject.Find("HUD_Truck_" + (i + 1).ToString());
		}

		// The fireman model stays hidden until the loss sequence in Update shows it.
		goFireman = GameObject.Find("Fireman");
        goFireman.animation.Stop();
		HideFireman();

		// LockDie and UnlockDie replay these animations whenever a die changes the matching
		// inventory count.
		animGasNumber = GameObject.Find("HUD_GAS").GetComponentInChildren<Animation>();
		animWaterNumber = GameObject.Find("HUD_WATER").GetComponentInChildren<Animation>();
		animLadderNumber = GameObject.Find("HUD_LADDER").GetComponentInChildren<Animation>();
		tmScore = GameObject.Find("ScoreText").GetComponent<TextMesh>();
		tmRound = goRoundCounter.GetComponentInChildren<TextMesh>();
		tmGas = GameObject.Find("HUD_GAS").GetComponentInChildren<TextMesh>();
		tmWater = GameObject.Find("HUD_WATER").GetComponentInChildren<TextMesh>();
		tmLadder = GameObject.Find("HUD_LADDER").GetComponentInChildren<TextMesh>();

		// HUD Stuff
		DisableClickableTruckButton(1);
		// Only one truck exists at the start, so the buttons for the second and third trucks stay
		// unclickable until UpdateFirefightingPhase or ReadPlayerPrefs enables them as trucks are
		// added.
		DisableClickableTruckButton(2);
		DisablePlayButton();
		DisableClickableRollButton();

		nGameCompletionCount = -1;

		// Read from Tutorial Player Pref
		BitFieldTutorial = PlayerPrefs.GetInt("Tutorial", 0);
		// Only bit 1 of the stored value survives. If it is set, it becomes the enable bit 2 and
		// bit 1 is cleared, so tutorial progress bits from earlier sessions are dropped. A stored
		// 1 gives 2 (tutorial on); a stored 2 or 6 gives 0 (tutorial off). A resumed game then
		// overwrites this from its own saved key.
		BitFieldTutorial &= 1;
		if ((BitFieldTutorial & 1) == 1)
		{
			BitFieldTutorial |= 2;
		}

		BitFieldTutorial &= ~(1);

		// Start BG music
		GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_BG, 1f, 255, true);

		// A saved game exists only when "prefsWritten" is "true". Otherwise a fresh game starts
		// with four hidden dice, one truck at the firestation and the FIRE phase.
		if (CheckIfPlayerPrefs())
		{
			ReadPlayerPrefs();
			switch (eCurrPhase)
			{
				case eTurnPhase.FIREFIGHTING:
				{
					
				} break;

				case eTurnPhase.DICE:
				{
					
				} break;
			}
		}
		else
		{
			nTurnCount = 0;
			nPlayerScore = 0;

			eCurrPhase = eTurnPhase.FIRE;

			bVictimPlaced = false;
			v2VictimCoordinate = new Vector2(0, 0);

			// Every block starts empty. The loop below fills in the centres for both a new and a
			// resumed game.
			for (int i = 0; i < 4; ++i)
			{
				for (int j = 0; j < 4; ++j)
				{
					arrGameMap[i,j].Init(prefabWaterStreamEffects.Length);
				}
			}

			// AddDieNoGraphic increments nNumDie before using it as the slot index, so the count
			// must start at 0.
			nNumDie = 0;
			AddDieNoGraphic();
			AddDieNoGraphic();
			AddDieNoGraphic();
			AddDieNoGraphic();

			tPlayerInventory.Init();

			// The list has to exist before AddTruck, which picks the identifier texture by the
			// current truck count.
			lFiretrucks = new List<TFiretruck>();
			AddTruck();

			// Tutorial timer
			fTimeSpentInTutorial = 0.0f;
		}

		// Save the center of each block as a class member.
		for (int i = 0; i < 4; ++i)
		{
			// arrGameMap is indexed [x, y], so here j is x and i is y. Centres are flattened to y
			// = 0, and spawned effects sit at that height plus their prefab offsets.
			for (int j = 0; j < 4; ++j)
			{
				arrGameMap[j, i].v3CenterPosition = GameObject.Find("Waypoint Bldg " + j.ToString() + " " + i.ToString()).GetComponent<AutoWayPoint>().Position;
				arrGameMap[j, i].v3CenterPosition.y = 0;
			}
		}

		nPersonalHighScore = PlayerPrefs.GetInt("HighScore");

		bAvailableActions = false;
		bForceRoundOver = false;

		// Collects the waypoint under each BuildingPoint-tagged object. Taps and truck arrivals
		// are mapped to a block by finding the nearest of these.
		listBuildingPoints = new List<AutoWayPoint>();
		GameObject[] arrBuildings = GameObject.FindGameObjectsWithTag("BuildingPoint");
		foreach (GameObject buildingPoint in arrBuildings)
		{
			listBuildingPoints.Add(buildingPoint.GetComponentInChildren<AutoWayPoint>());
		}

		// GetPositions has not run yet, so both values start from the same default and no HUD
		// movement is seen on the first frame.
		fHUDPrevFrameZ = fHUDThisFrameZ = v3HUDpos.z;

		bQueryingFeaturedApp = false;

		cKeyBar = GetComponent<KeyBar>();
		cStoreMenu = GameObject.Find("STORE LISTEN").GetComponent<StoreMenu>();

	}

	// Update is called once per frame
	void Update()
	{
		// While paused, as UnlockKeys does, nothing below runs: no position cache, no input and no
		// phase logic. Coroutines keep running.
		if (bPaused)
			return;

		// FPS is sampled every frame because UpdateTruckPositions widens its arrival tolerance
		// when the rate falls below 30.
		FPSSingleton.Instance.Update();

		// Positions are read into the cached fields here and written back by SetPositions at the
		// end of Update. A truck or helicopter transform changed directly in between would be
		// overwritten by its cached value.
		GetPositions();
		UpdateTruckPositions();

		// Escape behaves like the MenuButton tap: it marks a saved game as present and returns to
		// the menu.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_MENU_CLICK, 1f, 255, false);
			PlayerPrefs.SetString("prefsWritten", "true");
			GameObject.Find("MenuManager").GetComponent<MenuManger>().SetGameSaved(true);
			GameObject.Find("Global Manager").GetComponent<Global>().GameToMenu();
		}
		// nPointsQueued is static, so points queued through PointsQueued by any script are handed
		// to the key bar once per frame and then cleared.
		if( nPointsQueued > 0 )
		{
			cKeyBar.AddProgress( nPointsQueued );
			nPointsQueued = 0;
		}

		// Always render this text white
		tmScore.renderer.material.color = Color.white;
		tmScore.text = nPlayerScore.ToString();

		if (IsTutorialEnabled())
		{
			fTimeSpentInTutorial += Time.deltaTime;
		}

		// GetMouseButtonDown is true only on the frame the button goes down. The handlers also
		// require the previous frame's value to be false.
		bMouseStatePrevFrame = bMouseState;
		bMouseState = Input.GetMouseButtonDown(0);

		// bInputOverride fakes a tap for this frame. Forcing the previous state to false makes the
		// press test pass exactly once, and the flag is cleared at once.
		if (bInputOverride)
		{
			// Fire fighting tutorial override
			if (HasTutorialBeenUsed(Constants.Tutorial9) && (BitFieldTutorial & Constants.Tutorial9) == 0)
			{
				bAllowFirefightingInputOverride = true;
			}

			bMouseState = true;
			bMouseStatePrevFrame = false;
			bInputOverride = false;
		}

		// ActionsLeftFunction runs inside OnGUI and only sets this flag, so the round actually
		// ends here in the next Update.
		if (bForceRoundOver) 
		{
			EndRound();
			bForceRoundOver = false;
		}

		// nTurnCount is zero based, so the first round shows as 1.
		tmRound.text = (nTurnCount + 1).ToString();

		if (goHUDGroup != null)
		{
			tmGas.text = tPlayerInventory.nNumMovement.ToString();
			tmWater.text = tPlayerInventory.nNumWater.ToString();
			tmLadder.text = tPlayerInventory.nNumRescue.ToString() + "/2";

			// A drop in the HUD's z since last frame means a HUD animation is moving it down.
			// That, or bUpdateHUD set by UpdateFirePhase, is when the button set for the current
			// phase is swapped in.
			fHUDPrevFrameZ = fHUDThisFrameZ;
			fHUDThisFrameZ = v3HUDpos.z;

			if (bUpdateHUD || (fHUDThisFrameZ - fHUDPrevFrameZ) < 0)
			{
				switch (eCurrPhase)
				{
					case eTurnPhase.FIRE:
					{
						if (goHUDGroup.animation.isPlaying)
						{
							goHUDGroup.animation.Stop();
						}
					} break;

					// Swaps the firefighting buttons for the roll and play buttons. The Done
					// button's visibility shows whether the swap is still to be done.
					case eTurnPhase.DICE:
					{
						if (goDoneButton.renderer.enabled == true)
						{
							DisableFirefightingHUD();
							EnableRollHUD();
							if (!goHUDGroup.animation.isPlaying)
							{
								goHUDGroup.animation.Play("HUDMoveUp");
							}
						}
					} break;

					case eTurnPhase.FIREFIGHTING:
					{
						// Swaps in the Done and truck buttons once, while the roll or play button
						// is still visible.
						if (goPlayButton.renderer.enabled == true || goRollButton.renderer.enabled == true)
						{
							DisableRollHUD();
							EnableFirefightingHUD();

							// During tutorial 5 the Done button stays locked until the tutorial
							// hands control back.
							if (DoTutorial(Constants.Tutorial5))
							{
								DisableClickableDoneButton();
							}
						}
					} break;
				}

				bUpdateHUD = false;
			}
		}

		if (goHelicopter != null)
		{
			UpdateHelicopter();
		}

		// On the game over screen only the end-of-game buttons are handled, and the final score
		// text is kept red and current.
		if (bGameOver)
		{
			ProcessTouchInput();
			GameObject.Find("FinalScore").GetComponent<Renderer>().material.color = Color.red;
			GameObject.Find("FinalScore").GetComponent<TextMesh>().text = nPlayerScore.ToString();
		}

		// Labels above blocks with trucks show the fire's HP. They are removed once the fire is
		// out.
		for (int y = 0; y < 4; ++y)
		{
			for (int x = 0; x < 4; ++x)
			{
				if (arrGameMap[x,y].goBlockInfo != null)
				{
					if (arrGameMap[x,y].nFireHP > 0)
					{
						arrGameMap[x, y].goBlockInfo.GetComponentInChildren<TextMesh>().text = arrGameMap[x,y].nFireHP.ToString();
					}
					else
					{
						Destroy(arrGameMap[x,y].goBlockInfo);
					}
				}
			}
		}

		// SAFECITY and FIRE take no touch input; the other phases read taps before updating.
		if (!bLost)
		{
			switch (eCurrPhase)
			{
				case eTurnPhase.SHOWAD:
				{
					ProcessTouchInput();
					UpdateAdPhase();
				} break;
				case eTurnPhase.SAFECITY:
				{
					UpdateSafeCity();
				} break;

				case eTurnPhase.FIRE:
				{
					UpdateFirePhase();
				} break;

				case eTurnPhase.DICE:
				{
					ProcessTouchInput();
					GetDiceInput();
					UpdateDicePhase();
				} break;

				case eTurnPhase.FIREFIGHTING:
				{
					ProcessTouchInput();
					GetFirefightingInput();
					UpdateFirefightingPhase();
				} break;
			}

			// Floating scores drift at 0.15 units per second along -x and 5 along -z, and vanish
			// after 0.75 seconds. They are skipped here during SAFECITY, which moves them itself.
			if (lPoints.Count > 0 && eCurrPhase != eTurnPhase.SAFECITY)
			{
				for (int i = 0; i < lPoints.Count; ++i)
				{
					lPoints[i].goScorePlane.transform.position = new Vector3(lPoints[i].goScorePlane.transform.position.x - (0.15f) * Time.deltaTime, lPoints[i].goScorePlane.transform.position.y + (0) * Time.deltaTime, lPoints[i].goScorePlane.transform.position.z - (5) * Time.deltaTime);
					lPoints[i].fTime = lPoints[i].fTime + Time.deltaTime;
					if (lPoints[i].fTime > 0.75f)
					{
						Destroy(lPoints[i].goScorePlane);
						lPoints.Remove(lPoints[i]);
					}
				}
			}


			if (IsTutorialEnabled())
			{
                // Tutorial 10 waits until the first round's score popups are gone and the first
                // newspaper has appeared. Once that screen is closed, tutorial 11 gives back the
                // Done button and input.
                if (lPoints.Count <= 0 && nTurnCount == 0 && bFirstNewspaperGenerated)
				{
					DoTutorial(Constants.Tutorial10);
				}
				if (HasTutorialBeenUsed(Constants.Tutorial10) && !bTutorialUp)
				{
					if (DoTutorial(Constants.Tutorial11))
					{
						EnableClickableDoneButton();
						bDisableInput = false;
					}
				}
			}

			// Logic to extinguish building info.
			fBuildingInfoFadeTimer += Time.deltaTime;
			// The tapped block's label keeps showing the live HP while it fades.
			if (goBuildingInfo != null)
			{
				goBuildingInfo.transform.GetChild(0).GetComponent<TextMesh>().text = arrGameMap[nBuildingInfoCoords[0], nBuildingInfoCoords[1]].nFireHP.ToString();
			}

			// The fade runs from 2.5 to 3 seconds after the tap. With fFadeAmount = (0.5 - (3 -
			// t)) / 0.5, t = 2.75 gives 0.5 (half transparent) and t = 3 gives 1 (fully
			// transparent). After that the label is destroyed.
			if (goBuildingInfo != null && fBuildingInfoFadeTimer > 2.5f)
			{
				float fFadeAmount = (0.5f - (3 - fBuildingInfoFadeTimer)) / 0.5f;
				goBuildingInfo.transform.GetChild(0).GetComponent<TextMesh>().renderer.material.color = Color.Lerp(new Color(1, 1, 1, 1), new Color(1, 1, 1, 0), fFadeAmount);
				goBuildingInfo.renderer.material.color = Color.Lerp(new Color(1, 1, 1, 1), new Color(1, 1, 1, 0), fFadeAmount);
			}
			if (goBuildingInfo != null && fBuildingInfoFadeTimer > 3)
			{
				Destroy(goBuildingInfo);
			}
		}
		else if (bLost)
		{
			fTimeSinceLose += Time.deltaTime;

			// During the loss delay the personal best is updated and stored on every frame in
			// which the score beats it.
			if (nPersonalHighScore < nPlayerScore)
			{
				nPersonalHighScore = nPlayerScore;
				PlayerPrefs.SetInt("HighScore", nPersonalHighScore);
			}

			// After the pause the loss screen is set up once; the bGameOver flag set just below
			// guards it. Later frames only keep the fireman animating.
			if (fTimeSinceLose > fPauseTimeAfterLose)
			{
				if (!bGameOver)
				{
					Achievements.Snuffed();
					// nTurnCount + 1 is the round number, so this achievement fires on losing in
					// round 75 or later.
					if (nTurnCount + 1 >= 75)
						Achievements.TimeForAVacation();

					ShowFireman();
					goFireman.animation.Play();
					ToggleGameOverPlane();
				}

				if (!goFireman.animation.isPlaying)
				{
					goFireman.animation.Play("Idle");
				}

				bGameOver = true;
				bDisableInput = false;
			}
		}

		SetPositions();
	}

	private void UpdateHelicopter()
	{
		// Speed eases with distance from x = 0: fSpeed = 15 * (min(|x| / 10, 1) * 0.75 + 0.25). At
		// x = -20 it is 15; at x = -4 it is 15 * (0.4 * 0.75 + 0.25) = 8.25; near 0 it is 3.75.
		float absX = Mathf.Abs(v3Helipos.x);
		float scaleBasedOnDist = absX / 10;
		float fSpeed = 15 * ((scaleBasedOnDist > 1 ? 1 : scaleBasedOnDist) * 0.75f + 0.25f);
		// The helicopter flies in along +x until it crosses x = 0, then hovers there while
		// fHeliTimer counts.
		if (v3Helipos.x < 0)
		{
			v3Helipos += new Vector3(fSpeed * Time.deltaTime, 0, 0);
		}
		else // water and fly off screen
		{
			fHeliTimer += Time.deltaTime;

			// The water drop happens once per flight. Every block gets a water effect and loses
			// nHeliStrength HP, and then the strength is zeroed.
			if (!bHelicopterUsed)
			{
				bHelicopterUsed = true;

				GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_WATER, 1f, 0, false);

				for (int y = 0; y < 4; ++y)
				{
					for (int x = 0; x < 4; ++x)
					{
						Vector3 pos = arrGameMap[x, y].v3CenterPosition;
						Instantiate(prefabWaterEffect, pos + v3prefabWaterpos, Quaternion.identity);
						HelicopterExtinguishFire(x, y);
					}
				}

				nHeliStrength = 0;
			}
		}
		// After one second of hovering it flies on along +x. Past x = 50 it is destroyed and its
		// state is reset for the next helicopter, and Done becomes clickable again if it is
		// showing.
		if (fHeliTimer > 1)
		{
			v3Helipos += new Vector3(fSpeed * Time.deltaTime, 0, 0);

			if (v3Helipos.x > 50)
			{
				// The cached position goes back to the spawn point that UpdateFirefightingPhase
				// uses.
				v3Helipos = prefabHelicopter.transform.position + ToWorldCoords(7 , 0, 1.5f);
				Destroy(goHelicopter);
				if (goDoneButton.renderer.enabled == true)
				{
					EnableClickableDoneButton();
				}
				goHelicopter = null;
				fHeliTimer = 0;
				bHelicopterUsed = false;

				if (GameObject.Find("SoundManager").GetComponent<AudioManager>().IsSoundPlaying(AudioManager.eSounds.SOUND_HELICOPTER))
				{
					GameObject.Find("SoundManager").GetComponent<AudioManager>().FadeOutSound(1, AudioManager.eSounds.SOUND_HELICOPTER);
				}
			}
		}
	}

	/// <summary>
	/// ***********************************************************************************************************
	/// *** USER INPUT
	/// ***********************************************************************************************************
	/// </summary>

	void RateFunction(int windowID)
	{
		// Window callback for the rating prompt. Rectangles here are relative to the window, which
		// is a square half the screen width across. The buttons draw nothing themselves and act as
		// tap areas over the background image.
		Rect pos = new Rect(Screen.width * 0.25f, Screen.height * 0.3f, Screen.width * 0.5f, Screen.width * 0.5f);
		Rect uv = new Rect(0, 0, pos.width, pos.height);
		// Prompt state: three stacked tap areas, each 22.5% of the window height, at 28%, 50.5%
		// and 73% down. The first switches to the popup. The second stores -1 in
		// PromptUserForRating so the prompt never shows again. The third closes the window.
		if (bRatePopUpShowing == false)
		{
			GUI.skin.box.normal.background = ttRatePrompt;
			GUI.Box(uv, "");
			GUI.skin.box.normal.background = null;

			uv.height = pos.height * 0.225f;
			uv.y = pos.height * 0.28f;
			uv.width = pos.width;

			if (Button(null, null, uv, true, "", TextAnchor.MiddleCenter))
			{
				bRatePopUpShowing = true;
			}
			uv.y += uv.height;
			if (Button(null, null, uv, true, "", TextAnchor.MiddleCenter))
			{
				PlayerPrefs.SetInt("PromptUserForRating", -1);
				PlayerPrefs.Save();
				bRateWindowShowing = false;
			}

			uv.y += uv.height;
			if (Button(null, null, uv, true, "", TextAnchor.MiddleCenter))
			{
				bRateWindowShowing = false;
				bRatePopUpShowing = false;
			}
		}
		else
		{
			// Popup state: two side-by-side tap areas in the bottom quarter. The left one closes
			// the window. The right one opens the store page and also stops future prompts.
			GUI.skin.box.normal.background = ttRatePopUp;
			GUI.Box(uv, "");
			GUI.skin.box.normal.background = null;

			uv.height = pos.height * 0.25f;
			uv.y = pos.height * 0.75f;
			uv.width = pos.width * 0.5f;

			if (Button(null, null, uv, true, "", TextAnchor.MiddleCenter))
			{
				bRateWindowShowing = false;
				bRatePopUpShowing = false;
			}
			uv.x += uv.width;
			if (Button(null, null, uv, true, "", TextAnchor.MiddleCenter))
			{
				bRateWindowShowing = false;
				Application.OpenURL(MenuManger.szWebAddress);
				PlayerPrefs.SetInt("PromptUserForRating", -1);
				PlayerPrefs.Save();
			}
		}
	}

	/// <summary>
	/// Window callback for the actions-left popup, shown when Done is pressed while resources can
	/// still be used. The left half of the lower row ends the round through bForceRoundOver, which
	/// Update handles. The right half only dismisses the popup.
	/// </summary>
	void ActionsLeftFunction(int windowID)
	{
		Rect pos = new Rect(Screen.width * 0.25f, Screen.height * 0.3f, Screen.width * 0.5f, Screen.height * 0.15f);
		Rect uv = new Rect(0, 0, pos.width, pos.height);
		GUI.skin.box.normal.background = ttResourcesPopUp;
		GUI.Box(uv, "");
		GUI.skin.box.normal.background = null;

		uv.height = pos.height * 0.50f;
		uv.y = pos.height * 0.50f;
		uv.width = pos.width * 0.5f;
		if (Button(null, null, uv, true, "", TextAnchor.MiddleCenter))
		{
			bForceRoundOver = true;
			bAvailableActions = false;
			return;
		}
		// Setting x to the button width moves the second tap area to the right half.
		uv.x = uv.width;
		if (Button(null, null, uv, true, "", TextAnchor.MiddleCenter))
		{
			bAvailableActions = false;
		}
	}

	/// <summary>
	/// Handles taps in three modes: the game over screen, normal play with no popup open, and play
	/// with a tutorial screen showing. Each tap is a raycast from the main camera, and the name of
	/// the object hit picks the action.
	/// </summary>
	private void ProcessTouchInput()
	{
		if ((bGameOver == true) && (bLost == true))
		{
			if (!bRateWindowShowing && !bTutorialUp && bMouseState && !bMouseStatePrevFrame) 
			{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

			RaycastHit hit;

			if (Physics.Raycast(ray, out hit))
			{
				switch (hit.collider.gameObject.name)
				{
					case "GameOverButton"://press restart
					{
						// Restart flow: hides the game over plane and the fireman, shows the
						// choice plane, and submits score, rescues and fires put out to the
						// leaderboards. It may open the rate window, then stores the local top ten
						// and slides in the results screen.
						nGameOverPhase++;
						ToggleGameOverPlane();

						HideFireman();
						GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_WOOSH, 1f, 0, false);
						ToggleChoicePlane();
						Global.ServicePrompt();
						OpenFeintController.openFeint.SubmitScore("LEADERBOARD_ID_SCORE", nPlayerScore);
						OpenFeintController.openFeint.SubmitScore("LEADERBOARD_ID_PEOPLE_SAVED", nPeopleSaved);
						OpenFeintController.openFeint.SubmitScore("LEADERBOARD_ID_FIRES_PUT_OUT", nFiresPutOut);
						// -1 is stored once the player has declined or rated, so from then on the
						// prompt is skipped.
						if (PlayerPrefs.GetInt("PromptUserForRating", 0) != -1)
						{
							bRateWindowShowing = true;
						}

						SubmitLocalScores();

						Analytics.Instance.GameCompleted();
					} break;

					case "Quit":
					{
						// When Version.FullVersion is false, the action is passed to
						// FullVersionPrompt as a callback instead of running now.
						if (!Version.FullVersion) {
							FullVersionPrompt.EnableScript(Quit);
						} else {
							Quit();
						}
					}break;

					case "RescueAgain":
					{
						if (!Version.FullVersion) {
							FullVersionPrompt.EnableScript(RescueAgain);
						} else {
							RescueAgain();
						}
					} break;

					case "RateGame":
					{
						Application.OpenURL(MenuManger.szWebAddress);
					} break;

					case "Hero":
					{
						Application.OpenURL("https://market.android.com/details?id=com.example.firedice");
					} break;

					case "NotReady":
					{
						// Goes from the trial-over plane back to the game over plane and the
						// fireman.
						bLost = true;
						bGameOver = true;
						bTrialOver = false;
						ToggleTrialOverPlane();
						ToggleGameOverPlane();
						ShowFireman();
						goFireman.animation.Play();
					} break;
				}

			}
			}
		}

		else if( (bTutorialUp == false) && (bAcceptInputForMovement == false) && (bAvailableActions == false) && (bMouseState && !bMouseStatePrevFrame) )//no popups
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit))
			{
				switch (hit.collider.gameObject.name)
				{
					case "City":
					{
						// Picks the building waypoint nearest to the tap point by squared
						// distance. Any real distance beats infinity, so the placeholder is
						// replaced whenever the list is not empty.
						float minDistanceSqr = float.PositiveInfinity;
						AutoWayPoint tClosest = new AutoWayPoint();

						// Return the closest point
						foreach (AutoWayPoint tPoint in listBuildingPoints)
						{
							float fSqrMagnitude = Mathf.Abs((tPoint.Position - hit.point).sqrMagnitude);
							if (fSqrMagnitude < minDistanceSqr)
							{
								minDistanceSqr = fSqrMagnitude;
								tClosest = tPoint;
							}
						}

						int X = -1;
						int Y = -1;

						if (tClosest.gameObject.name.Contains("Firestation"))
						{
							X = 3;
							Y = 4;
						}
						else
						{
							// Building waypoints are named "Waypoint Bldg X Y", so the character
							// three from the end is X and the last one is Y. For example,
							// "Waypoint Bldg 2 1" gives X = 2 and Y = 1. This works only for
							// single-digit coordinates.
							string szDigit = tClosest.gameObject.name[tClosest.gameObject.name.Length - 3].ToString();
							X = int.Parse(szDigit);
							szDigit = tClosest.gameObject.name[tClosest.gameObject.name.Length - 1].ToString();
							Y = int.Parse(szDigit);
						}

						// Tapping a block where a truck is parked does nothing here; that block's
						// label is handled by the truck code.
						for (int i = 0; i < lFiretrucks.Count; ++i)
						{
							if (X == lFiretrucks[i].nX && Y == lFiretrucks[i].nY)
								return;
						}

						// The firestation (Y = 4) has no fire state, so only map blocks get a
						// label.
						if (Y >= 0 && Y < 4 && X >= 0 && X < 4)
						{
							if (goBuildingInfo != null)
							{
								Destroy(goBuildingInfo);
							}

							Vector3 pos = GameObject.Find("Waypoint Bldg " + X.ToString() + " " + Y.ToString()).GetComponent<AutoWayPoint>().Position;

							goBuildingInfo = Instantiate(prefabBuildingInfo, prefabBuildingInfo.transform.position + pos, prefabBuildingInfo.transform.rotation) as GameObject;

							// The label is created first and removed at once when the block has no
							// fire. A burning block keeps it, and the fade timer restarts.
							if (arrGameMap[X , Y].eState == eBuildingState.NONE)
							{
								if (goBuildingInfo != null)
								{
									Destroy(goBuildingInfo);
								}
							}
							else
							{
								fBuildingInfoFadeTimer = 0;

								nBuildingInfoCoords[0] = X;
								nBuildingInfoCoords[1] = Y;

								goBuildingInfo.transform.GetChild(0).GetComponent<TextMesh>().renderer.material.color = new Color(1, 1, 1, 1);
								goBuildingInfo.transform.GetChild(0).GetComponent<TextMesh>().text = arrGameMap[X , Y].nFireHP.ToString();
							}
						}
					}break;

					case "MenuButton":
					{
						// Same as Escape in Update: marks a saved game as present and returns to
						// the menu.
						GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_MENU_CLICK, 1f, 255, false);
						PlayerPrefs.SetString("prefsWritten", "true");
						GameObject.Find("MenuManager").GetComponent<MenuManger>().SetGameSaved(true);
						GameObject.Find("Global Manager").GetComponent<Global>().GameToMenu();
					}break;

					case "RemoveAds":
					{
						Application.OpenURL("https://market.android.com/details?id=com.example.firedice");
					}break;

					case "ViewAd":
					{
						// Starts the featured-app request. UpdateAdPhase polls it and moves on
						// when the app arrives, the request fails, or it times out.
						TapJoy.Instance.GetFeaturedApp();
						bQueryingFeaturedApp = true;
						ToggleAdsPlaneOff();
					}break;
				}
			}
		}
		else if (bTutorialUp && bMouseState && !bMouseStatePrevFrame)
        {
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;

			if (Physics.Raycast(ray, out hit))
			{
				switch (hit.collider.gameObject.name)
				{
					case "Skip":
                    {
						// Skip turns tutorials off by clearing the enable bit 2 after closing all
						// tutorial screens. It then makes usable again what a tutorial had locked:
						// die taps in the dice phase, and the Done button and input in the
						// firefighting phase.
						if (Analytics.Instance.IsNewPlayer())
						{
							Analytics.Instance.NewPlayerHitSkipButton();
						}
						bDisableInput = false;
                        for (int i = 0; i < 30; ++i )
                        {
                            TutorialInterface.Instance.DisableTutorial(i);
                        }
                        bTutorialUp = false;

                        BitFieldTutorial &= ~(2);

						if (eCurrPhase == eTurnPhase.DICE)
						{
							for (int i = 0; i < nNumDie; ++i)
							{
								MakeDieClickable(ref tDieSet[i]);
							}
						}
						if (eCurrPhase == eTurnPhase.FIREFIGHTING)
						{
							EnableClickableDoneButton();
						}
					} break;
				}
			}
		}
	}

	/// <summary>
	/// Leaves for a fresh menu: both menu flags are cleared before the scene reloads.
	/// </summary>
	private void Quit()
	{
		GameObject.Find("MenuManager").GetComponent<MenuManger>().SetLoadGame(false);
		GameObject.Find("MenuManager").GetComponent<MenuManger>().SetGameSaved(false);
		Application.LoadLevel("Fire and Dice");
	}

	/// <summary>
	/// Counts a new game, then reloads the scene through ResetGame.
	/// </summary>
	private void RescueAgain()
	{
		Analytics.Instance.GameStarted();
		ResetGame();
	}

	/// <summary>
	/// ***********************************************************************************************************
	/// *** HIGH SCORE LEADER BOARD
	/// ***********************************************************************************************************
	/// </summary>

	private void SubmitLocalScores()
	{
		// Merges the ten stored scores with this game's score, sorts them highest first and writes
		// back the top ten, so the lowest of the eleven drops out. For example, stored scores 90,
		// 80, ..., 0 and a score of 85 give 90, 85, 80, ..., 10.
		lLocalHighScores.Add(PlayerPrefs.GetInt("s01", 0));
		lLocalHighScores.Add(PlayerPrefs.GetInt("s02", 0));
		lLocalHighScores.Add(PlayerPrefs.GetInt("s03", 0));
		lLocalHighScores.Add(PlayerPrefs.GetInt("s04", 0));
		lLocalHighScores.Add(PlayerPrefs.GetInt("s05", 0));
		lLocalHighScores.Add(PlayerPrefs.GetInt("s06", 0));
		lLocalHighScores.Add(PlayerPrefs.GetInt("s07", 0));
		lLocalHighScores.Add(PlayerPrefs.GetInt("s08", 0));
		lLocalHighScores.Add(PlayerPrefs.GetInt("s09", 0));
		lLocalHighScores.Add(PlayerPrefs.GetInt("s10", 0));

		lLocalHighScores.Add(nPlayerScore);
		lLocalHighScores.Sort();
		// List.Sort orders ascending, so Reverse turns the list into highest first.
		lLocalHighScores.Reverse();

		PlayerPrefs.SetInt("s01", lLocalHighScores[0]);
		PlayerPrefs.SetInt("s02", lLocalHighScores[1]);
		PlayerPrefs.SetInt("s03", lLocalHighScores[2]);
		PlayerPrefs.SetInt("s04", lLocalHighScores[3]);
		PlayerPrefs.SetInt("s05", lLocalHighScores[4]);
		PlayerPrefs.SetInt("s06", lLocalHighScores[5]);
		PlayerPrefs.SetInt("s07", lLocalHighScores[6]);
		PlayerPrefs.SetInt("s08", lLocalHighScores[7]);
		PlayerPrefs.SetInt("s09", lLocalHighScores[8]);
		PlayerPrefs.SetInt("s10", lLocalHighScores[9]);
		PlayerPrefs.Save();

		// The results coroutine slides the choice plane in and then fills the table from these
		// stored values.
		StartCoroutine(CallResultsScreen());
	}

	/// <summary>
	/// ***********************************************************************************************************
	/// *** GUI
	/// ***********************************************************************************************************
	/// </summary>

	void OnGUI()
	{
		// On the game over screen this draws either the rate window or the leaderboard. During
		// play it only draws the actions-left popup, and only in the firefighting phase.
		GUI.skin = gSkin;
		if ((bGameOver == true) && (bLost == true))
		{
			if (!bDisplayLeaderboard)
			{
				if (bRateWindowShowing)
				{
					GUI.Window(0, new Rect(Screen.width * 0.25f, Screen.height * 0.3f, Screen.width * 0.5f, Screen.width * 0.5f), RateFunction, "");
				}
			}
			else //display leaderboard
			{
				GUI.skin.box.normal.background = ttLeaderboard;
                Rect pos = new Rect(0, Screen.height * 0.05f, Screen.width, Screen.height * 0.8f);
                GUI.Box(pos, "");

				// The leaderboard text is built once, while szHighScoreNames is empty, from the
				// entries HighscoreTools parses out of the request result. Names and scores go
				// into two strings drawn over the same rectangle, one left-aligned and one
				// right-aligned, so they read as two columns.
				if (szHighScoreNames == string.Empty)
				{
					StartCoroutine(iXHighScore.getActualTOPX("1"));
					lHighScores = HighscoreTools.getDataScoreTransform(iXHighScore.sResultPostReturn, 5);
					foreach (Score score in lHighScores)
					{
						szHighScoreNames = szHighScoreNames + "\t\t" + score.position.ToString() + ".\t\t" + score.pseudoname.ToString() + "\n";
						szHighScoreScores = szHighScoreScores + "\t\t" + score.score.ToString() + "\n";
					}
				}

				pos = new Rect(Screen.width * 0.045f, Screen.height * 0.3f, Screen.width * 0.85f, Screen.height - Screen.height * 0.25f);
                GUI.skin.box.normal.background = null;

				GUI.skin.box.font = fntSize32;
				GUI.skin.box.alignment = TextAnchor.UpperLeft;
				GUI.skin.box.normal.textColor = Color.black;
				GUI.Box(pos, szHighScoreNames);

				GUI.skin.box.alignment = TextAnchor.UpperRight;
				GUI.Box(pos, szHighScoreScores);

				GUI.skin.box.normal.textColor = new Color(0, 0, 0, 1);

				Vector2 center = new Vector2(Screen.width >> 1, Screen.height >> 1);
				pos = new Rect(center.x + Screen.width * 0.2001f, center.y + Screen.height * 0.28f, Screen.width * 0.25f, Screen.height * 0.07f);
				// Closing clears both strings, so the next opening rebuilds the list, and toggles
				// the choice plane back.
				if (Button(null, null, pos, true, "", TextAnchor.MiddleCenter))
				{
					szHighScoreNames = string.Empty;
					szHighScoreScores = string.Empty;
					bDisplayLeaderboard = false;
					ToggleChoicePlane();
				}
			}
		}
		else if (!bLost)
		{
			if (eCurrPhase == eTurnPhase.FIREFIGHTING)
			{
				FirefightingGUI();
			}
		}
	}

	/// <summary>
	/// ***********************************************************************************************************
	/// *** PHASE UPDATES
	/// ***********************************************************************************************************
	/// </summary>
	/// 
	void UpdateAdPhase()
	{
		(GameObject.Find("AdsText").GetComponentInChildren<TextMesh>()).renderer.material.color = Color.black;
		// Shows nTurnCount + 2, the number of the round that starts after this pause. The phase
		// stays in SHOWAD until the ViewAd tap starts a featured-app request.
		GameObject.Find("AdsText").GetComponentInChildren<TextMesh>().text = (nTurnCount + 2).ToString();

		if (bQueryingFeaturedApp)
		{
			fTimeWaitForAd += Time.deltaTime;
			bool bDidReceiveFeaturedApp = false ;
			bool bDidFeaturedAppRequestFail = false ;

			// The request state is checked only on every tenth frame; on other frames both flags
			// stay false.
			if(Time.frameCount % 10 == 0)
			{
				bDidReceiveFeaturedApp = TapJoy.Instance.DidReceiveFeaturedAppData();
				bDidFeaturedAppRequestFail = TapJoy.Instance.DidFeaturedAppRequestFail();
			}

			// After 5 seconds of waiting, a received ad or a failed request, the phase moves on
			// from SHOWAD to SAFECITY and both timers reset.
			if (fTimeWaitForAd > 5)
			{
				bQueryingFeaturedApp = false;
				eCurrPhase += 1;
				fTimeInAdPhase = 0.0f;
				fTimeWaitForAd = 0.0f;
			}

			else if ( bDidReceiveFeaturedApp )
			{
				Debug.Log("---------- FEATURED APP ----------");
				TapJoy.Instance.ShowFeaturedAppFullscreenAd();
				bQueryingFeaturedApp = false;
				eCurrPhase += 1;
				fTimeInAdPhase = 0.0f;
				fTimeWaitForAd = 0.0f;
			}
			else if ( bDidFeaturedAppRequestFail )
			{
				Debug.Log("Get Featured App failed");
				bQueryingFeaturedApp = false;
				eCurrPhase += 1;
				fTimeInAdPhase = 0.0f;
				fTimeWaitForAd = 0.0f;
			}
		}
	}

	void UpdateSafeCity()
	{
		// Runs for a few frames each round. If no block burns, each of the 16 blocks awards 10
		// points, 160 in all, and bSafeCityScoreSpawned stops this from repeating within the
		// round. The round closes on the first frame with no floating score left.
		bool bAllClear = true;
		if (!bSafeCityScoreSpawned)
		{
			for (int j = 0; j < 4; ++j)
			{
				if (!bAllClear)
					break;

				for (int i = 0; i < 4; ++i)
				{
					// Relies on the enum order: FIRE_S and FIRE_L both count as burning.
					if (arrGameMap[i, j].eState >= eBuildingState.FIRE_S)
					{
						bAllClear = false;
						break;
					}
				}
			}
			
			if (bAllClear)
			{
				for (int j = 0; j < 4; ++j)
				{
					for (int i = 0; i < 4; ++i)
					{
						Vector3 pos = GameObject.Find("Waypoint Bldg " + i.ToString() + " " + j.ToString()).GetComponent<AutoWayPoint>().Position;
						AddScore(pos, 10);
						nPlayerScore += 10;
					}
				}

				bSafeCityScoreSpawned = true;
			}
		}

		for (int i = 0; i < lPoints.Count; ++i)
		{
			lPoints[i].goScorePlane.transform.position = new Vector3(lPoints[i].goScorePlane.transform.position.x - (0.15f) * Time.deltaTime, lPoints[i].goScorePlane.transform.position.y + (0) * Time.deltaTime, lPoints[i].goScorePlane.transform.position.z - (5) * Time.deltaTime);
			lPoints[i].fTime = lPoints[i].fTime + Time.deltaTime;
			if (lPoints[i].fTime > 0.75f)
			{
				Destroy(lPoints[i].goScorePlane);
				lPoints.Remove(lPoints[i]);
			}
		}
		// Round bookkeeping: the turn count rises, the rescue streak and other achievements are
		// checked, and the phase moves on to FIRE.
		if (lPoints.Count <= 0)
		{
			bSafeCityScoreSpawned = false;

			nTurnCount++;
			// Three rounds in a row with a rescue trigger the streak achievement; a round without
			// one resets the streak.
			if (bSavedVictimThisRound)
			{
				iSavedInARow += 1;
				if (iSavedInARow >= 3)
				{
					Achievements.ManOfTheHour();
				}
			}
			else
			{
				iSavedInARow = 0;
			}
			bSavedVictimThisRound = false;

			if (iNumFires == 0 && nTurnCount > 0)
				Achievements.BeautifulDay(iNumFires);
			iNumTurnRolls = 0;
			Achievements.Fleet(nTurnCount + 1, lFiretrucks.Count);
			Achievements.BePrepared(nTurnCount + 1, nNumDie);
			Achievements.FullyLoaded(nTurnCount + 1, lFiretrucks.Count, nNumDie);

			// Counts rounds since the last rescue. RescueVictim resets it, and 10 rounds without a
			// rescue trigger the achievement.
			iTurnsSinceSavedVictim++;
			if (iTurnsSinceSavedVictim >= 10)
			{
				Achievements.YouMonster();
			}

            // nTurnCount has just become 1, so this logs tutorial time once, as the second round
            // begins.
            if (nTurnCount + 1 == 2 && IsTutorialEnabled())
            {
				Lumos.Event("Time spent in tutorial", fTimeSpentInTutorial);
            }

			eCurrPhase += 1;
			iLargeFiresPutOut = 0;
			iSmallFiresPutOut = 0;
		}
	}

	void SetFormerMapTracking()
	{
		Debug.Log("Setting NEW MAP TRACKING DATA");

        // Assigning an array copies the reference, so both names refer to one array. The loop
        // stores each block's current nFireHP in that same block's nFormerFireHP, and reads
        // through arrGameMapHpTracking also see the current eState.
        arrGameMapHpTracking = arrGameMap;
		for (int i = 0; i < 4; ++i)
		{
			for (int j = 0; j < 4; ++j)
			{
				arrGameMapHpTracking[j, i].nFormerFireHP = arrGameMap[j, i].nFireHP;
			}
		}
	}

	void UpdateFirePhase()
	{
		// For the first 2 seconds of the phase only the round counter shows. The fire logic below
		// then runs once and advances the phase, and fRoundFade is reset for the next round.
		fRoundFade += Time.deltaTime;
		if (fRoundFade < 2)
		{
			goRoundCounter.renderer.enabled = true;
			tmRound.renderer.enabled = true;
			return;
		}
		else
		{
			goRoundCounter.renderer.enabled = false;
			tmRound.renderer.enabled = false;
		}

		// One new fire per round, plus one more every 15 rounds: nTurnCount 0 to 14 gives 1, 15 to
		// 29 gives 2, and 30 gives 3.
		int nFires = (nTurnCount / 15) + 1;

		bool bStop = false;

		for (int i = 0; i < nFires; ++i)
		{
			if (bStop)
				break;

			bool bDoLoop = true;
			while (bDoLoop)
			{
				// Random.value lies in [0, 1], so the product is at most 3.999 and truncates to a
				// cell index from 0 to 3.
				int randX = (int)(UnityEngine.Random.value * 3.999f);
				int randY = (int)(UnityEngine.Random.value * 3.999f);
				// Tutorial: First fire is in the middle
				if (nTurnCount == 0 && IsTutorialEnabled())
				{
					// On the tutorial's first round every draw is cell (3,3), which is empty in a
					// new game.
					randX = randY = 3;
				}
				switch (arrGameMap[randX,randY].eState)
				{
					// An empty block gets a small fire at 5 HP. If trucks are parked there, a
					// label appears. If no victim is on the map, the victim is placed on this
					// burning block.
					case eBuildingState.NONE: 
					{
						MakeFire(randX, randY, false);
						if (arrGameMap[randX,randY].nNumTrucksHere > 0 &&  arrGameMap[randX,randY].goBlockInfo == null)
						{
							arrGameMap[randX, randY].goBlockInfo = Instantiate(prefabBuildingInfo, arrGameMap[randX, randY].v3CenterPosition + v3prefabBuildingInfo, Quaternion.identity) as GameObject;
						}
						if (!bVictimPlaced)
						{
							bVictimPlaced = true;
							GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_VICTIMSPAWN, 1f, 255, false);
							v2VictimCoordinate.x = randX;
							v2VictimCoordinate.y = randY;
							Vector3 pos = GameObject.Find("Waypoint Bldg " + randX.ToString() + " " + randY.ToString()).GetComponent<AutoWayPoint>().Position;
							goVictim = Instantiate(prefabVictim, v3prefabVictim + pos, Quaternion.identity) as GameObject;
						}
						bDoLoop = false;
					} break;

					case eBuildingState.FIRE_S:
					{
						if (nTurnCount <= 10)
						{
							// Through round 10 a small fire is never grown by a new spawn, so a
							// fresh cell is drawn after the exit check below.
							break;
						}
						// After round 10, a new spawn on a small fire turns it large at 10 HP.
						MakeFire(randX, randY, false);
						if (arrGameMap[randX,randY].nNumTrucksHere > 0 &&  arrGameMap[randX,randY].goBlockInfo == null)
						{
							arrGameMap[randX, randY].goBlockInfo = Instantiate(prefabBuildingInfo, arrGameMap[randX, randY].v3CenterPosition + v3prefabBuildingInfo, Quaternion.identity) as GameObject;
						}
						if (!bVictimPlaced)
						{
							bVictimPlaced = true;
							GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_VICTIMSPAWN, 1f, 255, false);
							v2VictimCoordinate.x = randX;
							v2VictimCoordinate.y = randY;
							Vector3 pos = GameObject.Find("Waypoint Bldg " + randX.ToString() + " " + randY.ToString()).GetComponent<AutoWayPoint>().Position;
							goVictim = Instantiate(prefabVictim, v3prefabVictim + pos, Quaternion.identity) as GameObject;
						}
						bDoLoop = false;
					} break;
				}

				// A large-fire cell matches no case above, so the loop rolls again. This check is
				// the only exit when no cell can take a new fire: every cell is large, or through
				// round 10 every cell burns. Without it the loop would never end.
				bool bNoBlockCanCatchFire = true;
				for (int y = 0; y < 4; ++y)
				{
					if (!bNoBlockCanCatchFire)
						break;

					for (int x = 0; x < 4; ++x)
					{
						// A cell can still take a new fire if it is not large and, through round
						// 10, only if it is also empty.
						if (arrGameMap[x,y].eState != eBuildingState.FIRE_L && (nTurnCount > 10 || arrGameMap[x,y].eState == eBuildingState.NONE))
						{
							bNoBlockCanCatchFire = false;
							break;
						}
					}
				}

				if (bNoBlockCanCatchFire)
				{
					bDoLoop = false;
					bStop = true;
				}
			}
		}

		// Growth pass: every burning block gains 1 HP, capped at 5 for small fires and 10 for
		// large ones, so a fire spawned this round at its cap stays there.
		for (int y = 3; y >= 0; --y)
		{
			for (int x = 3; x >= 0; --x)
			{
				if (arrGameMap[x,y].eState != eBuildingState.NONE)
				{
					arrGameMap[x,y].nFireHP += 1;
					if (arrGameMap[x,y].eState == eBuildingState.FIRE_S && arrGameMap[x,y].nFireHP > 5)
					{
						arrGameMap[x,y].nFireHP = 5;
					}
					else if (arrGameMap[x,y].eState == eBuildingState.FIRE_L && arrGameMap[x,y].nFireHP > 10)
					{
						arrGameMap[x,y].nFireHP = 10;
					}

					// Spreading fires.
					if (arrGameMap[x,y].eState == eBuildingState.FIRE_L && arrGameMap[x,y].nRoundBecameLargeFire < nTurnCount)
					{
						if (y + 1 < 4 && arrGameMap[x,y + 1].eState == eBuildingState.FIRE_L && arrGameMap[x,y + 1].nRoundBecameLargeFire < nTurnCount)
						{
							SpreadFire(x, y, x, y + 1);
						}
						if (x + 1 < 4 && arrGameMap[x + 1,y].eState == eBuildingState.FIRE_L && arrGameMap[x + 1,y].nRoundBecameLargeFire < nTurnCount)
						{
							SpreadFire(x, y, x + 1, y);
						}
					}
				}
			}
		}

		// The game is lost only when all 16 blocks are large fires; any empty or small block keeps
		// it going.
		bLost = true;
		for (int y = 0; y < 4; ++y)
		{
			if (!bLost)
				break;

			for (int x = 0; x < 4; ++x)
			{
				if (arrGameMap[x,y].eState == eBuildingState.NONE ||  arrGameMap[x,y].eState == eBuildingState.FIRE_S)
				{
					bLost = false;
					break;
				}
			}
		}

		if (bLost)
		{
			Lumos.Event("Lost game on round", (nTurnCount + 1));
			Achievements.GoldenHelmet(nPlayerScore);
			Achievements.YoureFired(nTurnCount + 1);
		}
		if (!bLost)
		{
			// From the second round on, surviving the fire phase is worth 10 points per fire
			// spawned.
			if (nTurnCount > 0)
			{
				AddScore(GameObject.Find("Waypoint Bldg Firestation").transform.position, nFires * 10);
				nPlayerScore += nFires * 10;
			}
		}

		// Moves from FIRE to DICE. bUpdateHUD makes Update swap the HUD buttons even though the
		// HUD is not moving.
		eCurrPhase += 1;
		bUpdateHUD = true;

		fRoundFade = 0;
		// Clears last round's locks. nRoundLocked is left for the roll to reset.
		for (int i = 0; i < nNumDie; ++i)
		{
			tDieSet[i].nLocked = 0;
		}

		if (!bLost)
		{
			// On the tutorial's first round the dice are shown already marked by LockAllDice
			// instead of being rolled.
			if (nTurnCount == 0 && IsTutorialEnabled())
			{
				ShowAllDice();
				LockAllDice();
			}
			else
			{
				StartCoroutine(CR_RollDice(0.4f));
			}
		}
		else
		{
			// On a loss the HUD is destroyed; Update checks goHUDGroup for null from then on.
			if (goHUDGroup != null)
				Destroy(goHUDGroup);
		}
	}

	//================================================================
	// Rolling Dice
	//================================================================

	IEnumerator DelayTutorial(float _fDelay, int _nScreen)
	{
		// Waits before showing a tutorial screen. DoTutorial uses this for tutorial 2, so its
		// screen shows 2 seconds after the request.
		yield return new WaitForSeconds(_fDelay);

		TutorialInterface.Instance.EnableTutorial(_nScreen, false);
	}

	void GetDiceInput()
	{
		// Taps are ignored while a tutorial screen covers the board, except for its Skip button,
		// which is handled below.
		if (bTutorialUp == false && bMouseState && !bMouseStatePrevFrame) // disable to all input behind popup
		{

		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		
		RaycastHit hit;

		if (Physics.Raycast(ray, out hit))
		{
			switch (hit.collider.gameObject.name)
			{
                // Die colliders are named pCube1, so the hit collider is compared with each die's
                // child 2 collider to find which die was tapped.
                case "pCube1"://locking die... box collider
				{
					GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_LOCK, 1f, 0, false);
					for (int i = 0; i < nNumDie; ++i)
					{
						if ( (hit.collider) == tDieSet[i].goDie.transform.GetChild(2).transform.GetComponent<BoxCollider>() )
						{
							// A die can be unlocked by tapping only during the roll in which it
							// was locked. Dice locked in earlier rolls stay locked unless a key is
							// used in UnlockKeys.
							if (tDieSet[i].nLocked == 1 && tDieSet[i].nRoundLocked == nDieRollCount)
							{
								UnlockDie(ref tDieSet[i]);
							}
							else if (tDieSet[i].nLocked == 0 && tDieSet[i].nRoundLocked >= -1)
							{
								// nRoundLocked >= -1 excludes the -2 marker from LockAllDice, so
								// those dice cannot be locked until a roll resets them.
								LockDie(ref tDieSet[i]);
							}
						}
					}
				}
				break;

				case "HUD_ROLL":
				{
					// Rolling needs at least one free die. CR_RollDice sets the new values before
					// its first yield, so the tutorial code below overrides them in the same
					// frame.
					if (!bAllDieLocked)
					{
						StartCoroutine(CR_RollDice(0.4f));
						if (IsTutorialEnabled())
						{
							// Tutorial rigging. Tutorial 2 makes die 0 a single movement and keeps
							// faces 3 and 4 off the other dice. Tutorial 3 makes die 1 a single
							// water and keeps faces 1 and 2 off. A later roll in the first round
							// gives dice 2 and 3 a rescue each, the two points a rescue costs.
							if (DoTutorial(Constants.Tutorial2))
							{
								for (int i = 0; i < nNumDie; ++i)
								{
									// Rerolls until the value avoids the faces the tutorial
									// reserves.
									while (tDieSet[i].nVal == 3 || tDieSet[i].nVal == 4)
									{
										tDieSet[i].nVal = 1 + (int)(UnityEngine.Random.value * 6.0f);
									}
								}

								SetDie(0, 3);
								MakeDieNotClickable(ref tDieSet[1]);
								MakeDieNotClickable(ref tDieSet[2]);
								MakeDieNotClickable(ref tDieSet[3]);
							}
							else if (DoTutorial(Constants.Tutorial3))
							{
								for (int i = 0; i < nNumDie; ++i)
								{
									while (tDieSet[i].nVal == 1 || tDieSet[i].nVal == 2)
									{
										tDieSet[i].nVal = 1 + (int)(UnityEngine.Random.value * 6.0f);
									}
								}

								SetDie(1, 1);
								MakeDieNotClickable(ref tDieSet[2]);
								MakeDieNotClickable(ref tDieSet[3]);
							}
							else if (nTurnCount == 0)
							{
								SetDie(2, 5);
								SetDie(3, 5);
								DoTutorial(Constants.Tutorial4);
							}
						}

						// Rolling again needs a new lock. UpdateDicePhase keeps the roll button
						// unclickable until some die's nRoundLocked matches the count raised
						// below.
						bDieLockedThisRound = false;

						DisableClickableRollButton();

						nDieRollCount++;
					}
				}
				break;

				// Accepting the dice. The HP snapshot and the roll achievements happen on every
				// tap, but the phase changes only once every die is locked.
				case "HUD_PLAY"://done locking die
				{
					SetFormerMapTracking();
					Achievements.Flood(tPlayerInventory.nNumWater);
					if (iNumTurnRolls == 1)
						Achievements.ThatWillDo();

					if (bAllDieLocked)
					{
						// The key and store buttons slide away, and the dice are hidden and reset.
						// The HUD icons are tinted by what can be used. The HUD then plays its
						// down and up animations, which bring in the firefighting buttons.
						StartCoroutine(SlideButtons(false));
						eCurrPhase += 1;
						bDieLockedThisRound = false;
						nDieRollCount = 0;
						if (tSelectedFiretruck != null)
						{
							tSelectedFiretruck.goMyIdentifier.transform.GetChild(0).renderer.material.color = new Color(1, 1, 1, 0);
						}
						tSelectedFiretruck = null;
						bAcceptInputForMovement = false;
						MakeHUDGasLight();
						DestroyFog();

						for (int i = 0; i < nNumDie; ++i)
						{
							tDieSet[i].nLocked = 0;
							tDieSet[i].goDie.transform.GetChild(1).renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 0);
							tDieSet[i].goDie.transform.GetComponentInChildren<BoxCollider>().enabled = false;
							tDieSet[i].goDie.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = false;
							tDieSet[i].goDie.transform.GetChild(1).GetComponent<MeshRenderer>().enabled = false;
							tDieSet[i].goDie.transform.GetChild(2).GetComponent<MeshRenderer>().enabled = false;
							tDieSet[i].nRoundLocked = -1;
						}

						if (tPlayerInventory.nNumMovement <= 0)
						{
							MakeHUDGasDark();
						}
						else
						{
							MakeHUDGasLight();
						}

						if (tPlayerInventory.nNumWater <= 0)
						{
							MakeHUDWaterDark();
						}
						else
						{
							MakeHUDWaterLight();
						}

						// A rescue costs 2 points, so the ladder icon stays dark below 2.
						if (tPlayerInventory.nNumRescue < 2)
						{
							MakeHUDLadderDark();
						}
						else
						{
							MakeHUDLadderLight();
						}

						goHUDGroup.animation.Play("HUDMoveDown");
						goHUDGroup.animation.PlayQueued("HUDMoveUp");
					}
				}
				break;

				case "HUD_KEYBTN":
				{
					// The key and store popups are blocked on the tutorial's first round.
					if ((IsTutorialEnabled() && nTurnCount == 0) == false) // disable on tutorial
					{
						Analytics.Instance.PurchaseKeysButtonHit();
						cKeyBar.ShowPopUp();
					}
				}
				break;

				case "HUD_STOREBTN":
				{
					if ((IsTutorialEnabled() && nTurnCount == 0) == false) // disable on tutorial
					{
						cStoreMenu.ShowPopUp();
					}
				}
				break;
			}
		}
		}
		else if (bTutorialUp && bMouseState && !bMouseStatePrevFrame)
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit))
			{
				switch (hit.collider.gameObject.name)
				{
					// Same as the Skip in ProcessTouchInput, without the Done button and input
					// unlock that only the firefighting phase needs.
					case "Skip":
					{
						if (Analytics.Instance.IsNewPlayer())
						{
							Analytics.Instance.NewPlayerHitSkipButton();
						}
						for (int i = 0; i < 30; ++i)
						{
							TutorialInterface.Instance.DisableTutorial(i);
						}
						bTutorialUp = false;
						
						BitFieldTutorial &= ~(2);
						
						if (eCurrPhase == eTurnPhase.DICE)
						{
							for (int i = 0; i < nNumDie; ++i)
							{
								MakeDieClickable(ref tDieSet[i]);
							}
						}
					} break;
				}
			}
		}
	}

	/// <summary>
	/// Adds the die's face to the inventory, using the mapping described at TDie, shows the lock
	/// overlay, and records the roll in which the die was locked.
	/// </summary>
	void LockDie(ref TDie die)
	{
		die.goDie.transform.GetChild(1).transform.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 1);

		switch (die.nVal)
		{
			case 1: tPlayerInventory.nNumWater += 1; animWaterNumber.Play("idle"); break;
			case 2: tPlayerInventory.nNumWater += 2; animWaterNumber.Play("idle"); break;
			case 3: tPlayerInventory.nNumMovement += 1; animGasNumber.Play("idle"); break;
			case 4: tPlayerInventory.nNumMovement += 2; animGasNumber.Play("idle"); break;
			case 5: tPlayerInventory.nNumRescue += 1; animLadderNumber.Play("idle"); break;
			case 6: tPlayerInventory.nNumFireTruck += 1; break;
		}

		die.nLocked = 1;
		die.nRoundLocked = nDieRollCount;
	}

	/// <summary>
	/// Exact inverse of LockDie: removes the same amount and sets the roll marker back to -1.
	/// </summary>
	void UnlockDie(ref TDie die)
	{
		die.goDie.transform.GetChild(1).transform.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 0);

		switch (die.nVal)
		{
			case 1: tPlayerInventory.nNumWater -= 1; animWaterNumber.Play("idle"); break;
			case 2: tPlayerInventory.nNumWater -= 2; animWaterNumber.Play("idle"); break;
			case 3: tPlayerInventory.nNumMovement -= 1; animGasNumber.Play("idle"); break;
			case 4: tPlayerInventory.nNumMovement -= 2; animGasNumber.Play("idle"); break;
			case 5: tPlayerInventory.nNumRescue -= 1; animLadderNumber.Play("idle"); break;
			case 6: tPlayerInventory.nNumFireTruck -= 1; break;
		}

		die.nLocked = 0;
		die.nRoundLocked = -1;
	}

	void UpdateDicePhase()
	{
		// Recomputed every frame from the dice. After a key unlock, bUnlocked keeps
		// bDieLockedThisRound set, so the roll button stays usable.
		if (!bUnlocked)
		bDieLockedThisRound = false;
		
		bAllDieLocked = true;

		bool bDieLockedByLockAllDice = false;

		if (IsTutorialEnabled())
		{
			// The first dice phase opens tutorial 1, and once that screen is closed, tutorial 18.
			DoTutorial(Constants.Tutorial1);

			if (HasTutorialBeenUsed(Constants.Tutorial1) && !bTutorialUp)
			{
				DoTutorial(Constants.Tutorial18);
			}
		}

		for (int i = 0; i < nNumDie; ++i)
		{
			switch (tDieSet[i].nVal)
			{
				case 1: tDieSet[i].goDie.transform.GetChild(0).renderer.material.mainTexture = ttWaterDie; break;
				case 2: tDieSet[i].goDie.transform.GetChild(0).renderer.material.mainTexture = ttDoubleWaterDie; break;
				case 3: tDieSet[i].goDie.transform.GetChild(0).renderer.material.mainTexture = ttMoveDie; break;
				case 4: tDieSet[i].goDie.transform.GetChild(0).renderer.material.mainTexture = ttDoubleMoveDie; break;
				case 5: tDieSet[i].goDie.transform.GetChild(0).renderer.material.mainTexture = ttRescueDie; break;
				// Face 6 shows a helicopter instead of a truck once three trucks exist, matching
				// what UpdateFirefightingPhase buys.
				case 6: tDieSet[i].goDie.transform.GetChild(0).renderer.material.mainTexture = lFiretrucks.Count < 3 ? ttFiretruckDie : ttHelicopter; break;
			}

			// The face texture is hidden while the roll animation plays, so a new value shows only
			// once the die stops.
			if (tDieSet[i].goDie.animation.isPlaying)
			{
				tDieSet[i].goDie.transform.GetChild(0).renderer.material.color = new Color(1, 1, 1, 0);
			}
			else
			{
				tDieSet[i].goDie.transform.GetChild(0).renderer.material.color = new Color(1, 1, 1, 1);
			}

			if (tDieSet[i].nRoundLocked == nDieRollCount)
			{
				bDieLockedThisRound = true;
			}

			if (tDieSet[i].nLocked == 0)
			{
				bAllDieLocked = false;
			}
			// The -2 marker from LockAllDice counts as unlocked, and it allows a roll without a
			// fresh lock.
			if (tDieSet[i].nRoundLocked < -1)
			{
				bAllDieLocked = false;
				bDieLockedByLockAllDice = true;
			}
		}

		// With every die locked, only the play button shows. Otherwise the roll button shows, and
		// it is clickable only after a die has been locked since the last roll or a -2 marker is
		// present. So the player must keep at least one die per reroll.
		if (bAllDieLocked)
		{
			EnableClickableRollButton();
			DisableRollButton();
			EnablePlayButton();
		}
		else
		{
			DisablePlayButton();

			EnableRollButton();
			EnableClickableRollButton();

			if (bDieLockedThisRound || bDieLockedByLockAllDice)
			{
				EnableClickableRollButton();
				bDieLockedByLockAllDice = false;
			}
			else
			{
				DisableClickableRollButton();
			}
		}
	}

	void GetFirefightingInput()
	{
		// bDisableInput blocks all firefighting taps while a tutorial step is waiting.
		if (!bDisableInput)
		{
			if (bTutorialUp == false && bAvailableActions == false && bMouseState && !bMouseStatePrevFrame) // disable to all input behind popup
			{

				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

				RaycastHit hit;
				if (Physics.Raycast(ray, out hit))
				{
					switch (hit.collider.gameObject.name)
					{
						case "City":
						{
							float minDistanceSqr = float.PositiveInfinity;
							AutoWayPoint tClosest = new AutoWayPoint();

							// Return the closest point
							foreach (AutoWayPoint tPoint in listBuildingPoints)
							{
								float fSqrMagnitude = Mathf.Abs((tPoint.Position - hit.point).sqrMagnitude);
								if (fSqrMagnitude < minDistanceSqr)
								{
									minDistanceSqr = fSqrMagnitude;
									tClosest = tPoint;
								}
							}

							int X = -1;
							int Y = -1;

							if (tClosest.gameObject.name.Contains("Firestation"))
							{
								X = 3;
								Y = 4;
							}
							else
							{
								string szDigit = tClosest.gameObject.name[tClosest.gameObject.name.Length - 3].ToString();
								X = int.Parse(szDigit);
								szDigit = tClosest.gameObject.name[tClosest.gameObject.name.Length - 1].ToString();
								Y = int.Parse(szDigit);
							}

							if (bAcceptInputForMovement && tSelectedFiretruck != null)
							{
								// Moving costs the Manhattan distance in blocks. A truck at (1,1)
								// going to (3,2) costs 2 + 1 = 3, and going from block (3,3) to
								// the firestation at (3,4) costs 1. Tapping the truck's own block
								// costs nothing and does nothing.
								int distance = Mathf.Abs(tSelectedFiretruck.nX - X) + Mathf.Abs(tSelectedFiretruck.nY - Y);
								if (distance <= tPlayerInventory.nNumMovement && !tSelectedFiretruck.bMoving)
								{
									if(tSelectedFiretruck.nX == X && tSelectedFiretruck.nY == Y)
										return;

									// A map block: the movement is spent, FindPath fills the
									// selected truck's path, and move mode ends.
									if (X < 4 && Y < 4 && X >= 0 && Y >= 0)
									{
										tPlayerInventory.nNumMovement -= distance;
										string szWaypointName = "Waypoint Bldg " + X.ToString() + " " + Y.ToString();
										tGoalWaypoint = GameObject.Find(szWaypointName).GetComponent<AutoWayPoint>();
										FindPath();

										GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUNDS_TRUCKMOVE, 1f, 0, false);

										DestroyFog();

										bAcceptInputForMovement = false;
										if (tPlayerInventory.nNumMovement > 0)
										{
											MakeHUDGasLight();
										}
										else
										{
											MakeHUDGasDark();
										}
										// Fix for Truck overlap
										ResetOtherTrucksIdentifierPositions();
										return;
									}
									else if (X == 3 && Y == 4)//firestation
									{
										tPlayerInventory.nNumMovement -= distance;
										tGoalWaypoint = GameObject.Find("Waypoint Bldg Firestation").GetComponent<AutoWayPoint>();
										FindPath();
										
										GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUNDS_TRUCKMOVE, 1f, 0, false);

										DestroyFog();

										bAcceptInputForMovement = false;
										if (tPlayerInventory.nNumMovement > 0)
										{
											MakeHUDGasLight();
										}
										else
										{
											MakeHUDGasDark();
										}
										// Fix for Truck overlap
										ResetOtherTrucksIdentifierPositions();
										return;
									}
								}
							}
						}
						break;

						case "HUD_GAS":
						{
							// Toggles move mode for the selected truck. While move mode is on,
							// MakeFog tints red the blocks the truck cannot reach.
							if (tPlayerInventory.nNumMovement <= 0 || tSelectedFiretruck == null)
								return;
							bAcceptInputForMovement = !bAcceptInputForMovement;
							DoTutorial(Constants.Tutorial7);

							if (!bAcceptInputForMovement)
							{
								if (tPlayerInventory.nNumMovement > 0)
								{
									MakeHUDGasLight();
								}
								DestroyFog();
							}
							else
							{
								MakeHUDGasDark();
								MakeFog();
							}
						}
						break;

						case "HUD_WATER":
						{
							// Spraying needs a selected truck that has stopped on a map block, not
							// the firestation, with a fire on it and at least one water.
							if (tSelectedFiretruck == null || tSelectedFiretruck.bMoving)
								return;

							int X = tSelectedFiretruck.nX;
							int Y = tSelectedFiretruck.nY;

							if (Y < 4 && arrGameMap[X,Y].nFireHP > 0 && tPlayerInventory.nNumWater > 0)
							{
								ExtinguishFire();
								if (tPlayerInventory.nNumWater <= 0)
									MakeHUDWaterDark();
							}
						}
						break;

						case "HUD_LADDER":
						{
							if (tSelectedFiretruck == null)
								return;

							int X = tSelectedFiretruck.nX;
							int Y = tSelectedFiretruck.nY;

							// A rescue needs the selected truck on the victim's block and 2 rescue
							// points.
							if (X == (int)v2VictimCoordinate.x && Y == (int)v2VictimCoordinate.y && tPlayerInventory.nNumRescue >= 2)
							{
								RescueVictim();

								Vector3 pos = arrGameMap[X,Y].v3CenterPosition;
								// Below seven dice, a rescue grants a new die and 50 points. At
								// seven dice the bonus instead grows by 10 per further rescue, so
								// the first such rescue is worth 60 and the next 70.
								if (nNumDie < 7)
								{
									AddDie();
									AddRewardObject(pos, 50);
									nPlayerScore += 50;
								}
								else
								{
									nVictimsRescued += 1;
									AddRewardObject(pos, 50 + nVictimsRescued * 10);
									nPlayerScore += 50 + nVictimsRescued * 10;
								}

								if (tPlayerInventory.nNumRescue < 2)
								{
									MakeHUDLadderDark();
								}

								// Tutorial disable input
								if (IsTutorialEnabled() && HasTutorialBeenUsed(Constants.Tutorial9) && nNumDie == 4 && nTurnCount == 0)
								{
									bDisableInput = true;
								}
							}
						}
						break;

						case "HUD_Truck_1":
						{
							if (lFiretrucks.Count < 1)
								return;

							// Truck buttons toggle selection. Tapping the selected truck's button
							// deselects it; otherwise the old truck's identifier is dimmed and
							// this one is highlighted. Selecting also leaves move mode and clears
							// the fog. Only the first truck's button also plays its animation and
							// advances tutorial 6.
							DoTutorial(Constants.Tutorial6);

							if (tSelectedFiretruck == lFiretrucks[0])
							{
								tSelectedFiretruck.goMyIdentifier.transform.GetChild(0).renderer.material.color = new Color(1, 1, 1, 0);
								goTruckButtons[0].transform.GetChild(0).GetComponentInChildren<MeshRenderer>().enabled = false;

								tSelectedFiretruck = null;
								bAcceptInputForMovement = false;
								if (tPlayerInventory.nNumMovement > 0)
								{
									MakeHUDGasLight();
								}
								DestroyFog();
							}
							else
							{
								if (tSelectedFiretruck != null)
								{
									tSelectedFiretruck.goMyIdentifier.transform.GetChild(0).renderer.material.color = new Color(1, 1, 1, 0);
								}

								tSelectedFiretruck = lFiretrucks[0];
                                GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_TRUCK1, 1f, 0, false);
								tSelectedFiretruck.goMyIdentifier.transform.GetChild(0).renderer.material.color = new Color(1, 1, 1, 1);

								goTruckButtons[1].transform.GetChild(0).GetComponentInChildren<MeshRenderer>().enabled = false;
								goTruckButtons[2].transform.GetChild(0).GetComponentInChildren<MeshRenderer>().enabled = false;

								goTruckButtons[0].transform.GetChild(0).GetComponentInChildren<MeshRenderer>().enabled = true;
								goTruckButtons[0].transform.GetChild(0).animation.Play();
								DestroyFog();

								bAcceptInputForMovement = false;
								if (tPlayerInventory.nNumMovement > 0)
								{
									MakeHUDGasLight();
								}
							}
						}
						break;

						case "HUD_Truck_2":
						{
							if (lFiretrucks.Count < 2)
								return;
							if (tSelectedFiretruck == lFiretrucks[1])
							{
								tSelectedFiretruck.goMyIdentifier.transform.GetChild(0).renderer.material.color = new Color(1, 1, 1, 0);
								goTruckButtons[1].transform.GetChild(0).GetComponentInChildren<MeshRenderer>().enabled = false;
								tSelectedFiretruck = null;
								bAcceptInputForMovement = false;
								if (tPlayerInventory.nNumMovement > 0)
								{
									MakeHUDGasLight();
								}
								DestroyFog();
							}
							else
							{
								if (tSelectedFiretruck != null)
								{
									tSelectedFiretruck.goMyIdentifier.transform.GetChild(0).renderer.material.color = new Color(1, 1, 1, 0);
								}

								tSelectedFiretruck = lFiretrucks[1];
                                GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_TRUCK2, 1f, 0, false);
								tSelectedFiretruck.goMyIdentifier.transform.GetChild(0).renderer.material.color = new Color(1, 1, 1, 1);

								goTruckButtons[0].transform.GetChild(0).GetComponentInChildren<MeshRenderer>().enabled = false;
								goTruckButtons[2].transform.GetChild(0).GetComponentInChildren<MeshRenderer>().enabled = false;

								goTruckButtons[1].transform.GetChild(0).GetComponentInChildren<MeshRenderer>().enabled = true;
								DestroyFog();

								bAcceptInputForMovement = false;
								if (tPlayerInventory.nNumMovement > 0)
								{
									MakeHUDGasLight();
								}
							}
						}
						break;

						case "HUD_Truck_3":
						{
							if (lFiretrucks.Count < 3)
								return;
							if (tSelectedFiretruck == lFiretrucks[2])
							{
								tSelectedFiretruck.goMyIdentifier.transform.GetChild(0).renderer.material.color = new Color(1, 1, 1, 0);
								goTruckButtons[2].transform.GetChild(0).GetComponentInChildren<MeshRenderer>().enabled = false;
								tSelectedFiretruck = null;
								bAcceptInputForMovement = false;
								if (tPlayerInventory.nNumMovement > 0)
								{
									MakeHUDGasLight();
								}
								DestroyFog();
							}
							else
							{
								if (tSelectedFiretruck != null)
								{
									tSelectedFiretruck.goMyIdentifier.transform.GetChild(0).renderer.material.color = new Color(1, 1, 1, 0);
								}

								tSelectedFiretruck = lFiretrucks[2];
                                GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_TRUCK3, 1f, 0, false);
								tSelectedFiretruck.goMyIdentifier.transform.GetChild(0).renderer.material.color = new Color(1, 1, 1, 1);

								goTruckButtons[0].transform.GetChild(0).GetComponentInChildren<MeshRenderer>().enabled = false;
								goTruckButtons[1].transform.GetChild(0).GetComponentInChildren<MeshRenderer>().enabled = false;

								goTruckButtons[2].transform.GetChild(0).GetComponentInChildren<MeshRenderer>().enabled = true;
								DestroyFog();

								bAcceptInputForMovement = false;
								if (tPlayerInventory.nNumMovement > 0)
								{
									MakeHUDGasLight();
								}
							}
						}
						break;

						case "HUD_DONE":
						{
							// Checks, in order, whether something is still worth doing: any
							// movement left; or water left with a truck on a burning block; or 2
							// rescue points with a truck on the victim's block. If so, the
							// actions-left popup opens instead of ending the round.
							bAvailableActions = false;

							if (tPlayerInventory.nNumMovement > 0)
							{
								bAvailableActions = true;
							}
							else if (tPlayerInventory.nNumWater > 0)
							{
								for (int i = 0; i < lFiretrucks.Count; ++i)
								{
									if (lFiretrucks[i].nY < 4)
									{
										if (arrGameMap[lFiretrucks[i].nX, lFiretrucks[i].nY].nFireHP > 0)
										{
											bAvailableActions = true;
										}
									}
								}
							}
							else if (tPlayerInventory.nNumRescue >= 2)
							{
								for (int i = 0; i < lFiretrucks.Count; ++i)
								{
									if (lFiretrucks[i].nX == (int)v2VictimCoordinate.x && lFiretrucks[i].nY == (int)v2VictimCoordinate.y)
									{
										bAvailableActions = true;
									}
								}
							}
							else
							{
								EndRound();
							}

							if (!bAvailableActions)
							{
								EndRound();
							}
						}
						break;
					}
				}
			}
		}
	}

	void EndRound()
	{
        // When Version.FullVersion is false, every tenth round goes through the ad pause.
        // nTurnCount + 2 is the number of the next round, so nTurnCount 8, 18 and 28 lead to
        // SHOWAD.
        if (!Version.FullVersion && nTurnCount + 2 >= 10 && (nTurnCount + 2) % 10 == 0 ) {
			ToggleAdsPlaneOn();
			eCurrPhase = eTurnPhase.SHOWAD;
		}
		else {
			eCurrPhase = eTurnPhase.SAFECITY;
		}
		// Everything banked this round is dropped, and selection and move mode end. The HUD then
		// plays its down animation, which Update's HUD check later uses to bring back the roll
		// buttons.
		ResetInventory();
		if (tSelectedFiretruck != null)
		{
			tSelectedFiretruck.goMyIdentifier.transform.GetChild(0).renderer.material.color = new Color(1, 1, 1, 0);
		}

		tSelectedFiretruck = null;
		bAcceptInputForMovement = false;

		MakeHUDGasLight();
		MakeHUDWaterLight();
		MakeHUDLadderLight();
		DestroyFog();

		tPlayerInventory.Reset();

		for (int i = 0; i < 3; ++i)
		{
			goTruckButtons[i].transform.GetChild(0).GetComponentInChildren<MeshRenderer>().enabled = false;
		}

		goHUDGroup.animation.Play("HUDMoveDown");
	}

	void UpdateFirefightingPhase()
	{
		// Spends truck points in units of nFiretruckCost, 3 by default. With fewer than three
		// trucks, each unit buys a truck worth 100 points. With three trucks, 5 or more points
		// call the helicopter and use them all, while 3 or 4 points are discarded. For example, 4
		// points with one truck buy a second truck and leave 1.
		while ((tPlayerInventory.nNumFireTruck - nFiretruckCost) >= 0)
		{
			if (lFiretrucks.Count < 3)
			{
				// The new truck's index equals the current count, so its button is enabled before
				// the truck is added.
				EnableClickableTruckButton(lFiretrucks.Count);
				AddTruck();
				DoTutorial(Constants.Tutorial12);
				if (lFiretrucks.Count >= 3)
				{
					DoTutorial(Constants.Tutorial13);
				}
				AddScore(GameObject.Find("Waypoint Bldg Firestation").GetComponent<AutoWayPoint>().Position, 100);
				nPlayerScore += 100;
				tPlayerInventory.nNumFireTruck -= nFiretruckCost;
			}
			else if (tPlayerInventory.nNumFireTruck >= 5)
			{
				// Done stays locked until the helicopter has left the screen.
				DisableClickableDoneButton();
				goHelicopter = Instantiate(prefabHelicopter, prefabHelicopter.transform.position + ToWorldCoords(7, 0, 1.5f), prefabHelicopter.transform.rotation) as GameObject;
				v3Helipos = goHelicopter.transform.position;

                GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_HELICOPTER, 1f, 0, false);
				nHeliStrength = 5;
				tPlayerInventory.nNumFireTruck = 0;
				AddScore(GameObject.Find("Waypoint Bldg Firestation").GetComponent<AutoWayPoint>().Position, 100);
				nPlayerScore += 100;
			}
			else
			{
				tPlayerInventory.nNumFireTruck = 0;
			}
		}
	}

	void FirefightingGUI()
	{
		// The popup window is drawn only while the Done check has set bAvailableActions.
		if (!bAvailableActions)
			return;

		GUI.Window(1, new Rect(Screen.width * 0.25f, Screen.height * 0.3f, Screen.width * 0.5f, Screen.height * 0.15f), ActionsLeftFunction, "");
	}

	/// <summary>
	/// ***********************************************************************************************************
	/// *** FIRE
	/// ***********************************************************************************************************
	/// </summary>

	void SpreadFire(int x1, int y1, int x2, int y2)
	{
		// Sets fire to every block in the rectangle one cell around the pair, skipping its four
		// corners. That leaves the pair's orthogonal neighbours: for a pair (x,y),(x,y+1), those
		// are the cell below, the cell above, and the two cells on each side, six in all. The pair
		// itself is large, so the state check skips it.
		for (int i = y1 - 1; i <= y2 + 1; i++)
		{
			for (int j = x1 - 1; j <= x2 + 1; j++)
			{
				if (i < 0 || i >= 4 || j < 0 || j >= 4)
					continue;

				if (i == y1 - 1 && j == x1 - 1 || i == y2 + 1 && j == x1 - 1 || i == y1 - 1 && j == x2 + 1 || i == y2 + 1 && j == x2 + 1)
				{
					// Corners diagonal to the fire stay safe
					continue;
				}

				// Only empty and small blocks are affected; MakeFire decides how a spread grows
				// them.
				if (arrGameMap[j, i].eState < eBuildingState.FIRE_L)
				{
					MakeFire(j, i, true);
					if (arrGameMap[j, i].nNumTrucksHere > 0 &&  arrGameMap[j, i].goBlockInfo == null)
					{
						arrGameMap[j, i].goBlockInfo = Instantiate(prefabBuildingInfo, arrGameMap[j, i].v3CenterPosition + v3prefabBuildingInfo, Quaternion.identity) as GameObject;
					}
				}
			}
		}
	}

	void MakeFire(int x, int y, bool bDuringSpreadStage)
	{
		// Cells off the map, such as the firestation row, are ignored.
		if (x < 0 || x >= 4 || y < 0 || y >= 4)
			return;

		// The effect is placed at a random offset within the spawn area, centred on the block.
		Vector3 v3FirePos = arrGameMap[x, y].v3CenterPosition + new Vector3(UnityEngine.Random.value * v2AllowableFireSpawnArea.x - v2AllowableFireSpawnArea.x * 0.5f, 0,
											 UnityEngine.Random.value * v2AllowableFireSpawnArea.y - v2AllowableFireSpawnArea.y * 0.5f);
		switch (arrGameMap[x,y].eState)
		{
			// A spawn starts a small fire at 5 HP, and a spread starts one at 1 HP. New fires are
			// the only ones that count towards iNumFires.
			case eBuildingState.NONE:
			{
				arrGameMap[x, y].nFireHP = 5;
				if (bDuringSpreadStage)
				{
					arrGameMap[x, y].nFireHP = 1;
				}

				if (arrGameMap[x,y].goParticleEffect != null)
				{
					Destroy(arrGameMap[x, y].goParticleEffect);
				}

				arrGameMap[x, y].goParticleEffect = Instantiate(prefabSmallFire, v3FirePos + v3prefabSmallFire, Quaternion.identity) as GameObject;

				arrGameMap[x, y].eState = eBuildingState.FIRE_S;
				GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_EXPLOSION, 1f, 0, false);
				GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_SFIRE, 1f, 0, false);

				iNumFires += 1;
			} break;

			case eBuildingState.FIRE_S:
			{
				// A spread adds 1 HP and turns a small fire large only when it reaches 5, keeping
				// that HP, while a spawn turns it large at 10 at once. For example, a small fire
				// at 4 that is spread onto becomes a large fire at 5, which later growth passes
				// raise towards 10.
				if (bDuringSpreadStage)
				{
					arrGameMap[x, y].nFireHP += 1;
					if (arrGameMap[x, y].nFireHP < 5)
						break;
				}
				else
				{
					arrGameMap[x, y].nFireHP = 10;
				}

				// Recording the turn keeps this fire out of spreading until a later round.
				arrGameMap[x, y].nRoundBecameLargeFire = nTurnCount;

				if (arrGameMap[x,y].goParticleEffect != null)
				{
					Destroy(arrGameMap[x, y].goParticleEffect);
				}

				arrGameMap[x, y].goParticleEffect = Instantiate(prefabLargeFire, v3FirePos + v3prefabLargeFire, Quaternion.identity) as GameObject;

				DoTutorial(Constants.Tutorial14);

				arrGameMap[x, y].eState = eBuildingState.FIRE_L;
				GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_LFIRE, 1f, 0, false);
			} break;
		}
	}

	void MakeTutorialNineHappen()
	{
		// Called by name through Invoke one second after the first water spray in the tutorial.
		bDisableInput = false;
		DoTutorial(Constants.Tutorial9);
	}

	void ExtinguishFire()
	{
		// Each spray uses one water, scores 1 point, and lowers the block's HP by the number of
		// trucks parked there. Two trucks on a small fire of 5 HP put it out in three sprays: 5,
		// 3, 1, then -1.
		tPlayerInventory.nNumWater -= 1;

		GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_WATER, 1f, 255, false);

		nPlayerScore += 1;
		AddScore(arrGameMap[tSelectedFiretruck.nX, tSelectedFiretruck.nY].v3CenterPosition, 1);

		int x = tSelectedFiretruck.nX;
		int y = tSelectedFiretruck.nY;
		int sizeOfWaterEffects = arrGameMap[x, y].goWaterEffect.Length;
		int i;
		for (i = 0; i < sizeOfWaterEffects; ++i)
		{
			if (arrGameMap[x, y].goWaterEffect[i] == null)
			{
				break;
			}
		}
		// A new stream effect is added only while fewer than five are on the block.
		if (i < 5)
		{
			arrGameMap[x, y].goWaterEffect[i] = Instantiate(prefabWaterStreamEffects[i], arrGameMap[x, y].v3CenterPosition + prefabWaterStreamEffects[i].transform.position, prefabWaterStreamEffects[i].transform.rotation) as GameObject;
			// bWaterTutorial is set when a truck reaches block (3,3) during the tutorial. The
			// first spray then locks input and shows tutorial 9 after one second.
			if (bWaterTutorial)
			{	
				Invoke("MakeTutorialNineHappen", 1);
				bDisableInput = true;
				goTutorialWater = arrGameMap[x, y].goWaterEffect[i];
				bWaterTutorial = false;
			}
		}

		int nTrucksHere = arrGameMap[tSelectedFiretruck.nX, tSelectedFiretruck.nY].nNumTrucksHere;
		arrGameMap[tSelectedFiretruck.nX, tSelectedFiretruck.nY].nFireHP -= nTrucksHere;

		// Putting out a fire scores 15 for a small fire and 30 for a large one and counts it. The
		// snapshot from SetFormerMapTracking decides whether it counts as small or large for the
		// achievements.
		if (arrGameMap[tSelectedFiretruck.nX, tSelectedFiretruck.nY].nFireHP <= 0)
		{
			if (  arrGameMapHpTracking[tSelectedFiretruck.nX, tSelectedFiretruck.nY].eState == eBuildingState.FIRE_S ||
			      arrGameMapHpTracking[tSelectedFiretruck.nX, tSelectedFiretruck.nY].eState == eBuildingState.FIRE_L)
			{
			    if (arrGameMapHpTracking[tSelectedFiretruck.nX, tSelectedFiretruck.nY].nFormerFireHP == 5)
			    {
					iSmallFiresPutOut += 1;
			    }
			    if (arrGameMapHpTracking[tSelectedFiretruck.nX, tSelectedFiretruck.nY].nFormerFireHP == 10)
			    {
					iLargeFiresPutOut += 1;
			        Achievements.Douse();
			    }
			}
			if (iSmallFiresPutOut + iLargeFiresPutOut >= 2)
			{
				Achievements.TwoAlarm();
			}
			if (iSmallFiresPutOut + iLargeFiresPutOut >= 3)
			{
				Achievements.ThreeAlarm();
			}

			nFiresPutOut++;
			iNumFires -= 1;
			Achievements.DistinguishedService();
			Achievements.ExtinguishedService();
			arrGameMap[tSelectedFiretruck.nX, tSelectedFiretruck.nY].nFireHP = 0;
			arrGameMap[tSelectedFiretruck.nX, tSelectedFiretruck.nY].nRoundBecameLargeFire = int.MaxValue;

			Vector3 pos = arrGameMap[tSelectedFiretruck.nX, tSelectedFiretruck.nY].goParticleEffect.transform.position;

			switch (arrGameMap[tSelectedFiretruck.nX, tSelectedFiretruck.nY].eState)
			{
				case eBuildingState.FIRE_S:
				{
					nPlayerScore += 15;
					AddScore(pos, 15);
				} break;

				case eBuildingState.FIRE_L:
				{
					nPlayerScore += 30;
					AddScore(pos, 30);
				} break;
			}

			arrGameMap[tSelectedFiretruck.nX, tSelectedFiretruck.nY].eState = eBuildingState.NONE;
			Destroy(arrGameMap[tSelectedFiretruck.nX, tSelectedFiretruck.nY].goParticleEffect); 
		}
		else if (arrGameMap[tSelectedFiretruck.nX, tSelectedFiretruck.nY].nFireHP <= 5 && arrGameMap[tSelectedFiretruck.nX, tSelectedFiretruck.nY].eState == eBuildingState.FIRE_L)
        {
			// A large fire knocked down to 5 HP or less becomes small for 15 points, and its
			// effect is swapped for the small one at the same spot. A large fire put out in stages
			// this way scores 15 and then 15.
			Vector3 pos = arrGameMap[tSelectedFiretruck.nX, tSelectedFiretruck.nY].goParticleEffect.transform.position;
			nPlayerScore += 15;
			AddScore(pos, 15);
			if (arrGameMap[tSelectedFiretruck.nX,tSelectedFiretruck.nY].goParticleEffect != null)
			{
				Destroy(arrGameMap[tSelectedFiretruck.nX, tSelectedFiretruck.nY].goParticleEffect);
			}
			arrGameMap[tSelectedFiretruck.nX, tSelectedFiretruck.nY].goParticleEffect = Instantiate(prefabSmallFire, pos, Quaternion.identity) as GameObject;
			arrGameMap[tSelectedFiretruck.nX, tSelectedFiretruck.nY].eState = eBuildingState.FIRE_S;
        }
	}

	/// <summary>
	/// Works like ExtinguishFire but for one block with nHeliStrength, which is 5 during the drop.
	/// Any small fire goes out, a large fire at 10 becomes small at 5, and one at 6 becomes small
	/// at 1. Blocks without fire return right after the achievement call.
	/// </summary>
	void HelicopterExtinguishFire(int X, int Y)
	{
		Achievements.Helitack();

		if (arrGameMap[X, Y].nFireHP <= 0)
		{
			return;
		}
		arrGameMap[X, Y].nFireHP -= nHeliStrength;

		if (arrGameMap[X, Y].nFireHP <= 0)
		{
			if (  arrGameMapHpTracking[X, Y].eState == eBuildingState.FIRE_S ||
				  arrGameMapHpTracking[X, Y].eState == eBuildingState.FIRE_L)
			{
				if (arrGameMapHpTracking[X, Y].nFormerFireHP == 5)
				{
					iSmallFiresPutOut += 1;
				}
				if (arrGameMapHpTracking[X, Y].nFormerFireHP == 10)
				{
					iLargeFiresPutOut += 1;
					Achievements.Douse();
				}
			}
			if (iSmallFiresPutOut + iLargeFiresPutOut >= 2)
			{
				Achievements.TwoAlarm();
			}
			if (iSmallFiresPutOut + iLargeFiresPutOut >= 3)
			{
				Achievements.ThreeAlarm();
			}
			Achievements.DistinguishedService();
			Achievements.ExtinguishedService();

			nFiresPutOut++;
			iNumFires -= 1;
			arrGameMap[X, Y].nFireHP = 0;
			arrGameMap[X, Y].nRoundBecameLargeFire = int.MaxValue;

			Vector3 pos = arrGameMap[X, Y].goParticleEffect.transform.position;

			switch (arrGameMap[X, Y].eState)
			{
				case eBuildingState.FIRE_S:
				{
					nPlayerScore += 15;
					AddScore(pos, 15);
				} break;

				case eBuildingState.FIRE_L:
				{
					nPlayerScore += 30;
					AddScore(pos, 30);
				} break;
			}

			arrGameMap[X, Y].eState = eBuildingState.NONE;
			Destroy(arrGameMap[X, Y].goParticleEffect);
		}
		else if (arrGameMap[X, Y].nFireHP <= 5 && arrGameMap[X, Y].eState == eBuildingState.FIRE_L)
		{
			Vector3 pos = arrGameMap[X, Y].goParticleEffect.transform.position;
			nPlayerScore += 15;
			AddScore(pos, 15);
			if (arrGameMap[X, Y].goParticleEffect != null)
			{
				Destroy(arrGameMap[X, Y].goParticleEffect);
			}
			arrGameMap[X, Y].eState = eBuildingState.FIRE_S;

			arrGameMap[X, Y].goParticleEffect = Instantiate(prefabSmallFire, pos, Quaternion.identity) as GameObject;
		}
	}

	/// <summary>
	/// ***********************************************************************************************************
	/// *** POSITION RELATED SHIT
	/// ***********************************************************************************************************
	/// </summary>

	void GetPositions()
	{
		// The caching half of the frame: Update changes these copies, and SetPositions writes them
		// back.
		if (goHUDGroup != null)
		{
			v3HUDpos = goHUDGroup.transform.position;
		}

		if (goHelicopter != null)
		{
			v3Helipos = goHelicopter.transform.position;
		}

		for (int i = 0; i < lFiretrucks.Count; ++i)
		{
			lFiretrucks[i].v3position = lFiretrucks[i].goTruck.transform.position;
			lFiretrucks[i].v3IDposition = lFiretrucks[i].goMyIdentifier.transform.position;
		}

	}

	/// <summary>
	/// Writes the cached positions back. The HUD position is only read, never written.
	/// </summary>
	void SetPositions()
	{
		if (goHelicopter != null)
		{
			goHelicopter.transform.position = v3Helipos;
		}

		for (int i = 0; i < lFiretrucks.Count; ++i)
		{
			lFiretrucks[i].goTruck.transform.position = lFiretrucks[i].v3position;
			lFiretrucks[i].goMyIdentifier.transform.position = lFiretrucks[i].v3IDposition;
		}
	}

	/// <summary>
	/// ***********************************************************************************************************
	/// *** GAME LOGIC W/ DICE
	/// ***********************************************************************************************************
	/// </summary>

	void RollDice()
	{
		iNumTurnRolls += 1;

		bool bDieLocked = false;

		GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUNDS_DICE, 1f, 0, false);

		for (int i = 0; i < nNumDie; ++i)
		{
			if (tDieSet[i].nLocked == 0)
			{
				ShowDie(i);
				tDieSet[i].goDie.transform.GetChild(1).renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 0);
				tDieSet[i].nRoundLocked = -1;
				tDieSet[i].goDie.animation.Play();
				tDieSet[i].nVal = 1 + (int)(UnityEngine.Random.value * 5.999f);
			}
			else
			{
				bDieLocked = true;
			}
		}

		if (bDieLocked)
		{
            if (!bSliderVisible)
			    StartCoroutine(SlideButtons(true));
		}
	}

	/// <summary>
	/// The body up to the first yield runs inside StartCoroutine: every free die gets a new value
	/// and starts a looping roll. After that, one die every _Delay seconds is switched to finish
	/// its roll once and stop. With four dice and 0.4 seconds, the last one is released after about
	/// 1.6 seconds. Locked dice are stepped through too, which only lengthens the wait.
	/// </summary>
	IEnumerator CR_RollDice(float _Delay)
	{
		Debug.Log("ROLLING DICE");

		iNumTurnRolls += 1;

		bool bAnyDiceLocked = false;
		bUnlocked = false;
		GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUNDS_DICE, 1f, 0, false);

		for (int i = 0; i < nNumDie; ++i)
		{
			if (tDieSet[i].nLocked == 0)
			{
				ShowDie(i);
				tDieSet[i].goDie.transform.GetChild(1).renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 0);
				tDieSet[i].nRoundLocked = -1;
				tDieSet[i].goDie.animation.Play("Roll");
				tDieSet[i].goDie.animation["Roll"].wrapMode = WrapMode.Loop;
				// Random.value * 5.999 truncates to 0 to 5, so faces run from 1 to 6.
				tDieSet[i].nVal = 1 + (int)(UnityEngine.Random.value * 5.999f);
			}
			else
			{
				bAnyDiceLocked = true;
			}
		}

		// If any die stays locked, the key and store buttons slide in, so a key can be used on it.
		if (bAnyDiceLocked && !bSliderVisible)
		{
			StartCoroutine(SlideButtons(true));
		}

		int nIndex = 0;
		float fTimer = _Delay;
		while (nIndex < nNumDie)
		{
			fTimer -= Time.deltaTime;
			if (fTimer <= 0)
			{
				fTimer = _Delay;
				tDieSet[nIndex].goDie.animation["Roll"].wrapMode = WrapMode.Once;
				++nIndex;
			}
			yield return null;
		}

	}

	void RollDie(ref TDie die)
	{
		GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUNDS_DICE, 1f, 0, false);

		die.goDie.transform.GetChild(1).renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 0);
		die.nRoundLocked = -1;
		die.goDie.animation.Play();
		die.nVal = 1 + (int)(UnityEngine.Random.value * 5.999f);
	}

	void ShowDie(int index)
	{
		tDieSet[index].goDie.transform.GetComponentInChildren<BoxCollider>().enabled = true;
		tDieSet[index].goDie.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = true;
		tDieSet[index].goDie.transform.GetChild(1).GetComponent<MeshRenderer>().enabled = true;
		tDieSet[index].goDie.transform.GetChild(2).GetComponent<MeshRenderer>().enabled = true;
	}

	void HideDie(int index)
	{
		tDieSet[index].goDie.transform.GetComponentInChildren<BoxCollider>().enabled = false;
		tDieSet[index].goDie.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = false;
		tDieSet[index].goDie.transform.GetChild(1).GetComponent<MeshRenderer>().enabled = false;
		tDieSet[index].goDie.transform.GetChild(2).GetComponent<MeshRenderer>().enabled = false;
	}

	/// <summary>
	/// Toggles only the collider and leaves the die visible; tutorials use it to stop taps on some
	/// dice.
	/// </summary>
	void MakeDieNotClickable(ref TDie die)
	{
		die.goDie.transform.GetComponentInChildren<BoxCollider>().enabled = false;
	}

	void MakeDieClickable(ref TDie die)
	{
		die.goDie.transform.GetComponentInChildren<BoxCollider>().enabled = true;
	}

	void ShowAllDice()
	{
		for (int i = 0; i < nNumDie; ++i)
		{
			tDieSet[i].goDie.transform.GetComponentInChildren<BoxCollider>().enabled = true;
			tDieSet[i].goDie.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = true;
			tDieSet[i].goDie.transform.GetChild(1).GetComponent<MeshRenderer>().enabled = true;
			tDieSet[i].goDie.transform.GetChild(2).GetComponent<MeshRenderer>().enabled = true;
		}
	}

	void HideAllDice()
	{
		for (int i = 0; i < nNumDie; ++i)
		{
			tDieSet[i].goDie.transform.GetComponentInChildren<BoxCollider>().enabled = false;
			tDieSet[i].goDie.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = false;
			tDieSet[i].goDie.transform.GetChild(1).GetComponent<MeshRenderer>().enabled = false;
			tDieSet[i].goDie.transform.GetChild(2).GetComponent<MeshRenderer>().enabled = false;
		}
	}

	/// <summary>
	/// Tutorial helper: shows the lock overlay and marks each die with -2, without touching nLocked
	/// or the inventory. The next roll resets the marker to -1.
	/// </summary>
	void LockAllDice()
	{
		for (int i = 0; i < nNumDie; ++i)
		{
			tDieSet[i].goDie.transform.GetChild(1).transform.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 1);
			tDieSet[i].nRoundLocked = -2;
		}
	}

	void UnlockAllDice()
	{
		for (int i = 0; i < nNumDie; ++i)
		{
			tDieSet[i].goDie.transform.GetChild(1).transform.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 0);
			tDieSet[i].nLocked = 0;
		}
	}

	void SetDie(int index, int type)
	{
		tDieSet[index].nVal = type;
	}

	Vector3 ToWorldCoords(int x, int y, int z)
	{
		return ToWorldCoords((float)x, (float)y, (float)z);
	}

	/// <summary>
	/// Maps grid-style coordinates to world space in block widths w. UpdateFirefightingPhase uses
	/// (7, 0, 1.5), which gives x = w * (2 - 7) - w / 2 = -5.5w and z = -w * (3 - 1.5) + w / 2 =
	/// -w, a spawn point on the negative x side that the helicopter then flies in from.
	/// </summary>
	Vector3 ToWorldCoords(float x, float y, float z)
	{
		return new Vector3(-(0 - fBlockWidth * (2 - x) + fBlockWidth / 2), y, 0 - fBlockWidth * (3 - z) + fBlockWidth / 2);
	}

	int[] ToGameCoords(Vector3 position, bool bInBuilding)
	{
		int[] nCoords = new int[2];
		if (bInBuilding)
		{
			nCoords[0] = -1 * (int)((position.x - fBlockWidth * 2 + fBlockWidth / 2) / fBlockWidth);
			nCoords[1] = (int)((position.z + fBlockWidth * 3) / fBlockWidth);
		}
		else
		{
			nCoords[0] = -1 * (int)((position.x - fBlockWidth * 2) / fBlockWidth);
			nCoords[1] = (int)((position.z + fBlockWidth * 3) / fBlockWidth);
		}

		return nCoords;
	}

	/// <summary>
	/// Moves every truck one step each frame at fFiretruckSpeed, along x first and then along z,
	/// and snaps it onto its waypoint when it is within the tolerance. On reaching a waypoint, the
	/// truck either pops the next one from its path or, when the path is empty, settles on its
	/// block.
	/// </summary>
	void UpdateTruckPositions()
	{
		if (lFiretrucks == null)
			return;

		float fDeltaTime = Time.deltaTime;
		for (int i = 0; i < lFiretrucks.Count; ++i)
		{
			int X = lFiretrucks[i].nX;
			int Y = lFiretrucks[i].nY;

			(lFiretrucks[i].goMyIdentifier.transform.GetChild(0)).transform.Rotate(new Vector3(0, 1, 0), Time.deltaTime * 300);

			// Parked trucks skip all movement. The arrival branch below snaps the position exactly
			// onto the waypoint, which makes this test true from the next frame on.
			if (lFiretrucks[i].lPath.Count <= 0 && lFiretrucks[i].v3position == lFiretrucks[i].wptDestination.Position)
			{
				lFiretrucks[i].bMoving = false;
				continue;
			}

			float fXDiff = lFiretrucks[i].wptDestination.Position.x - lFiretrucks[i].v3position.x;
			float fZDiff = lFiretrucks[i].wptDestination.Position.z - lFiretrucks[i].v3position.z;

			lFiretrucks[i].bMoving = true;
			lFiretrucks[i].goTruck.renderer.enabled = true;

			// Once no truck is left on the block being left, its HP label is destroyed.
			if (Y < 4 && arrGameMap[X, Y].goBlockInfo != null && arrGameMap[X, Y].nNumTrucksHere <= 0)
			{
				Destroy(arrGameMap[lFiretrucks[i].nX, lFiretrucks[i].nY].goBlockInfo);
			}
			lFiretrucks[i].bIdentifierUsingOffset = false;

			float fArrivalTolerance = fAllowableDistanceFromWaypoint;
			// Below 30 FPS the arrival tolerance is raised toward 1 as FPS goes down. For example,
			// at 15 FPS it is 0.15 + 0.85 * 0.5 = 0.575, and at 3 FPS 0.15 + 0.85 * 0.9 = 0.915.
			if (FPSSingleton.Instance.FPS < 30)
			{
				fArrivalTolerance = fAllowableDistanceFromWaypoint + (1.0f - fAllowableDistanceFromWaypoint) * (1.0f - FPSSingleton.Instance.FPS / 30.0f);
			}

			if (Mathf.Abs(fXDiff) > fArrivalTolerance)
			{
				int iDirection = 0;
				if (fXDiff < 0)
				{
					iDirection = -1;
				}
				else
				{
					iDirection = 1;
				}

				Vector3 movementThisFrame = new Vector3(iDirection * fFiretruckSpeed * fDeltaTime, 0, 0);
				lFiretrucks[i].v3position += movementThisFrame;
				lFiretrucks[i].v3IDposition += movementThisFrame;
			}
			else if (Mathf.Abs(fZDiff) > fArrivalTolerance)
			{
				int iDirection = 0;
				if (fZDiff < 0)
				{
					iDirection = -1;
				}
				else
				{
					iDirection = 1;
				}

				Vector3 movementThisFrame = new Vector3(0, 0, iDirection * fFiretruckSpeed * fDeltaTime);
				lFiretrucks[i].v3position += movementThisFrame;
				lFiretrucks[i].v3IDposition += movementThisFrame;
			}
			else
			{
				lFiretrucks[i].v3position = lFiretrucks[i].wptDestination.Position;
				lFiretrucks[i].v3IDposition = lFiretrucks[i].wptDestination.Position + prefabTruckIdentifier.transform.position;
				// Arrival: the block is read from the waypoint name, and the block's truck count
				// or nNumTrucksAtFirestation is raised. If the block burns, an HP label is shown.
				if (lFiretrucks[i].lPath.Count <= 0) // This shit is done moving.
				{
					int xCoord = -1;
					int yCoord = -1;
					// Pretty shit.
					if (lFiretrucks[i].wptDestination.gameObject.name.Contains("Firestation"))
					{
						xCoord = 3;
						yCoord = 4;
					}
					else
					{
						string szDigit = lFiretrucks[i].wptDestination.gameObject.name[lFiretrucks[i].wptDestination.gameObject.name.Length - 3].ToString();
						xCoord = int.Parse(szDigit);
						szDigit = lFiretrucks[i].wptDestination.gameObject.name[lFiretrucks[i].wptDestination.gameObject.name.Length - 1].ToString();
						yCoord = int.Parse(szDigit);
					}

					// Reaching (3,3) during the tutorial arms the water tutorial for the first
					// spray.
					if (IsTutorialEnabled() && xCoord == 3 && yCoord == 3)
					{
						if (DoTutorial(Constants.Tutorial8))
						{
							bWaterTutorial = true;							
						}
					}

					lFiretrucks[i].nX = X = xCoord;
					lFiretrucks[i].nY = Y = yCoord;

					int nNumTrucksOnBlock = -1;

					if (yCoord < 4)
					{
						if (arrGameMap[xCoord, yCoord].goBlockInfo == null && arrGameMap[xCoord, yCoord].nFireHP > 0)
						{
							arrGameMap[xCoord, yCoord].goBlockInfo = Instantiate(prefabBuildingInfo, lFiretrucks[i].v3position + v3prefabBuildingInfo, Quaternion.identity) as GameObject;
						}

						nNumTrucksOnBlock = ++arrGameMap[xCoord, yCoord].nNumTrucksHere;
					}
					else if (yCoord == 4)
					{
						nNumTrucksOnBlock = ++nNumTrucksAtFirestation;
					}

					lFiretrucks[i].goTruck.renderer.enabled = false;

					if (nNumTrucksOnBlock <= 1)
						return;

					// Calculate number offsets.
					switch (nNumTrucksOnBlock)
					{
						// When two trucks share a block, their identifiers are shifted +1.1 and
						// -1.1 along x in list order. A truck that already has an offset keeps it.
						case 2:
						{
							int nTrucksFound = 0;
							for (int k = 0; k < lFiretrucks.Count; ++k)
							{
								if (lFiretrucks[k].nX == lFiretrucks[i].nX && lFiretrucks[k].nY == lFiretrucks[i].nY)
								{
									nTrucksFound++;
									if (!lFiretrucks[k].bIdentifierUsingOffset)
									{
										lFiretrucks[k].bIdentifierUsingOffset = true;
										lFiretrucks[k].v3IDposition = lFiretrucks[k].v3position + prefabTruckIdentifier.transform.position + new Vector3(nTrucksFound == 1 ? 1.1f : -1.1f, 0, 0);
									}
								}
							}
						} break;
						
						// With three trucks, each identifier takes the offset stored at its index
						// in v3IdentifierOffsets.
						case 3:
						{
							for (int k = 0; k < lFiretrucks.Count; ++k)
							{
								if (lFiretrucks[k].nX == lFiretrucks[i].nX && lFiretrucks[k].nY == lFiretrucks[i].nY)
								{
									lFiretrucks[k].bIdentifierUsingOffset = true;
									lFiretrucks[k].v3IDposition = lFiretrucks[k].v3position + prefabTruckIdentifier.transform.position + v3IdentifierOffsets[k];
									lFiretrucks[i].bIdentifierUsingOffset = true;
									lFiretrucks[i].v3IDposition = lFiretrucks[i].v3position + prefabTruckIdentifier.transform.position + v3IdentifierOffsets[i];
								}
							}
						} break;
					}
				}
				else//get new movement
				{
					// Leaving a building waypoint lowers the truck count on that block or at the
					// firestation; nX and nY still hold the old block at this point.
					if (lFiretrucks[i].wptDestination.gameObject.tag == "BuildingPoint")
					{
						if (lFiretrucks[i].wptDestination.gameObject.name == "Waypoint Bldg Firestation")
						{
							nNumTrucksAtFirestation -= 1;
						}
						else
						{
							arrGameMap[lFiretrucks[i].nX, lFiretrucks[i].nY].nNumTrucksHere -= 1;
						}
					}

					// The path is stored goal first, so its last entry is the next step.
					lFiretrucks[i].wptDestination = lFiretrucks[i].lPath[lFiretrucks[i].lPath.Count - 1];
					lFiretrucks[i].lPath.RemoveAt(lFiretrucks[i].lPath.Count - 1);

					lFiretrucks[i].goTruck.transform.rotation = Quaternion.LookRotation(lFiretrucks[i].wptDestination.Position - lFiretrucks[i].v3position);

					// On the last step the truck sound fades, and the destination becomes the
					// nearest building waypoint. That waypoint's name gives the truck its new nX
					// and nY before it arrives.
					if (lFiretrucks[i].lPath.Count <= 0)
					{
                        GameObject.Find("SoundManager").GetComponent<AudioManager>().FadeOutSound(1, AudioManager.eSounds.SOUNDS_TRUCKMOVE);
						// Find the AutoWayPoint class that is closest to 'wptDestination'
						float fMinSqrDistance = float.PositiveInfinity;
						AutoWayPoint tBuildingPoint = new AutoWayPoint();
						foreach (AutoWayPoint building in listBuildingPoints)
						{
							float fSqrDistance = Mathf.Abs((building.Position - lFiretrucks[i].wptDestination.Position).sqrMagnitude);
							if (fSqrDistance < fMinSqrDistance)
							{
								fMinSqrDistance = fSqrDistance;
								tBuildingPoint = building;
							}
						}

						int x = -1;
						int y = -1;

						if (tBuildingPoint.gameObject.name.Contains("Firestation"))
						{
							x = 3;
							y = 4;
						}
						else
						{
							string szDigit = tBuildingPoint.gameObject.name[tBuildingPoint.gameObject.name.Length - 3].ToString();
							x = int.Parse(szDigit);
							szDigit = tBuildingPoint.gameObject.name[tBuildingPoint.gameObject.name.Length - 1].ToString();
							y = int.Parse(szDigit);
						}

						lFiretrucks[i].nX = x;
						lFiretrucks[i].nY = y;

						if (y < 4)
						{
							lFiretrucks[i].wptDestination = lFiretrucks[i].tCurrWaypoint = GameObject.Find("Waypoint Bldg " + x.ToString() + " " + y.ToString()).GetComponent<AutoWayPoint>();
						}
						else
						{
							lFiretrucks[i].wptDestination = lFiretrucks[i].tCurrWaypoint = GameObject.Find("Waypoint Bldg Firestation").GetComponent<AutoWayPoint>();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Buying a truck while two already exist triggers an achievement. The identifier texture is
	/// chosen by the current count, so the first truck gets entry 0.
	/// </summary>
	void AddTruck()
	{
        if (lFiretrucks.Count > 1)
        {
			Achievements.Investment();
        }
        GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_TRUCKSPAWN, 1f, 255, false);

		TFiretruck tTruck = new TFiretruck();
		tTruck.Init(prefabFiretruck, prefabTruckIdentifier, 1.0f, null, ttInactiveTruckBtns[lFiretrucks.Count]);
		lFiretrucks.Add(tTruck);
	}

	/// <summary>
	/// Adds a die under the HUD and shows the die reward over the firestation. Die 1 sits at (14,
	/// 4, 2.1) and dice 2 to 4 each 5 units further along -x. Die 5 starts a second row at (-2.5,
	/// 0, 4.7) from die 1, and dice 6 and 7 follow it 5 units apart. tDieSet has seven slots, so
	/// callers stop at seven dice.
	/// </summary>
	public void AddDie()
	{
		nNumDie += 1;
		tDieSet[nNumDie - 1].Init(prefabDie, goHUDGroup, Vector3.zero, false);

		if (nNumDie == 1)
		{
			tDieSet[nNumDie - 1].goDie.transform.localPosition = new Vector3(14, 4, 2.1f);
		}
		else if (nNumDie == 5)
		{
			tDieSet[nNumDie - 1].goDie.transform.localPosition = tDieSet[0].goDie.transform.localPosition + new Vector3(-2.5f, 0, 4.7f);
		}
		else
		{
			tDieSet[nNumDie - 1].goDie.transform.localPosition = tDieSet[nNumDie - 2].goDie.transform.localPosition + new Vector3(-5, 0, 0);
		}
		Vector3 pos = GameObject.Find("Waypoint Bldg Firestation").GetComponent<AutoWayPoint>().Position;
		AddImageReward(pos, ttScores[5]);
	}

	/// <summary>
	/// Same layout as AddDie, without the reward image; used when building a new or resumed game.
	/// </summary>
	public void AddDieNoGraphic()
	{
		nNumDie += 1;
		tDieSet[nNumDie - 1].Init(prefabDie, goHUDGroup, Vector3.zero, false);

		if (nNumDie == 1)
		{
			tDieSet[nNumDie - 1].goDie.transform.localPosition = new Vector3(14, 4, 2.1f);
		}
		else if (nNumDie == 5)
		{
			tDieSet[nNumDie - 1].goDie.transform.localPosition = tDieSet[0].goDie.transform.localPosition + new Vector3(-2.5f, 0, 4.7f);
		}
		else
		{
			tDieSet[nNumDie - 1].goDie.transform.localPosition = tDieSet[nNumDie - 2].goDie.transform.localPosition + new Vector3(-5, 0, 0);
		}

	}

	/// <summary>
	/// Breadth-first search to tGoalWaypoint, starting at the first waypoint linked to the selected
	/// truck's current waypoint. lCreated marks waypoints already queued, so none is queued twice.
	/// On reaching the goal, the back-links are walked to fill lPath goal first, and both
	/// containers are cleared.
	/// </summary>
	void FindPath()
	{
		qPlannerNodes.Enqueue(new TPlannerNode(null, tSelectedFiretruck.tCurrWaypoint.waypoints[0]));
		while (qPlannerNodes.Count > 0)
		{
			TPlannerNode tNode = qPlannerNodes.Dequeue();
			if (tGoalWaypoint == tNode.tMyWaypoint)
			{
				TPlannerNode tIter;
				for (tIter = tNode; tIter != null; tIter = tIter.tSuccessor)
				{
					tSelectedFiretruck.lPath.Add(tIter.tMyWaypoint);
				}
				qPlannerNodes.Clear();
				lCreated.Clear();
				break;
			}
			else
			{
				foreach (AutoWayPoint tWaypoint in tNode.tMyWaypoint.waypoints)
				{
					TPlannerNode tNewNode = null;
					if (!lCreated.ContainsKey(tWaypoint))
					{
						tNewNode = new TPlannerNode(tNode, tWaypoint);
						qPlannerNodes.Enqueue(tNewNode);
						lCreated.Add(tWaypoint, tNewNode);
					}
				}

			}
		}
	}

	/// <summary>
	/// These overloads let other scripts add a floating image or score.
	/// </summary>
	public void AddRewardObject(Vector3 _position, Texture2D _image)
	{
		AddImageReward(_position, _image);
	}

	public void AddRewardObject(Vector3 _position, int _pointAmount)
	{
		AddScore(_position, _pointAmount);
	}

	void AddImageReward(Vector3 _position, Texture2D _image)
	{
		lPoints.Add(new TScoreObject(prefabScorePlane, _image, null, _position ));
	}

	void AddScore(Vector3 position, int nPointAmount)
	{
		lPoints.Add(new TScoreObject(prefabScorePlane, nPointAmount, null, position));
	}

	/// <summary>
	/// Spends 2 rescue points, marks the round as having a rescue, removes the victim, and spawns
	/// the newspaper at the truck. Victim coordinates of -1 mean no victim; the next new fire
	/// places one again.
	/// </summary>
	void RescueVictim()
	{
		Achievements.Hero();
		Achievements.GoodSamaritan();
		Achievements.PerfectSaint();

		bSavedVictimThisRound = true;

		nPeopleSaved++;

		if (nPeopleSaved >= 10)
		{
			Achievements.KeyToTheCity();
		}

		iTurnsSinceSavedVictim = 0;
		tPlayerInventory.nNumRescue -= 2;
		v2VictimCoordinate.x = -1;
		v2VictimCoordinate.y = -1;
		Destroy(goVictim);
		Instantiate(prefabNewspaper, tSelectedFiretruck.v3position + prefabNewspaper.transform.position, Quaternion.identity);
		GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_VICTIMDIE, 1f, 255, false);
		bVictimPlaced = false;
	}

	void ResetInventory()
	{
		tPlayerInventory.nNumFireTruck = 0;
		tPlayerInventory.nNumMovement = 0;
		tPlayerInventory.nNumRescue = 0;
		tPlayerInventory.nNumWater = 0;
	}

	/// <summary>
	/// Clearing prefsWritten makes Start build a new game after the reload.
	/// </summary>
	void ResetGame()
	{
		PlayerPrefs.SetString("prefsWritten", "false");
		GameObject.Find("MenuManager").GetComponent<MenuManger>().SetLoadGame(true);
		Application.LoadLevel("Fire and Dice");
	}

	/// <summary>
	/// Tints red every block the selected truck cannot reach with the movement left, measured by
	/// Manhattan distance. For example, a truck at (0,0) with 2 movement can reach (1,1) but not
	/// (2,1). Block objects are named "B" followed by x and y.
	/// </summary>
	void MakeFog()
	{
		if (tSelectedFiretruck == null)
			return;

		int distance = int.MaxValue;
		for (int i = 0; i < 4; ++i) // y
		{
			for (int j = 0; j < 4; ++j)
			{
				distance = Mathf.Abs(tSelectedFiretruck.nX - j) + Mathf.Abs(tSelectedFiretruck.nY - i);
				if (distance > tPlayerInventory.nNumMovement)
				{
					GameObject.Find("B" + j.ToString() + i.ToString()).renderer.material.color = Color.red;
				}

			}
		}

		//Firestation
		distance = Mathf.Abs(tSelectedFiretruck.nX - 3) + Mathf.Abs(tSelectedFiretruck.nY - 4);
		if (distance > tPlayerInventory.nNumMovement)
		{
			GameObject.Find("BFirestation").renderer.material.color = Color.red;
		}
	}

	void DestroyFog()
	{
		for (int i = 0; i < 4; ++i) // y
		{
			for (int j = 0; j < 4; ++j)
			{
				GameObject.Find("B" + j.ToString() + i.ToString()).renderer.material.color = Color.white;
			}
		}

		GameObject.Find("BFirestation").renderer.material.color = Color.white;
	}

	/// <summary>
	/// After the selected truck moves off, the other trucks' identifiers are laid out again. Two
	/// that still share a block get the 1.1 side offsets; otherwise they go back to the default
	/// spot above their truck.
	/// </summary>
	void ResetOtherTrucksIdentifierPositions()
	{
		if (tSelectedFiretruck == null)
			return;

		// Aggregate rest of trucks' positions
		List<TFiretruck> lOtherTrucks = new List<TFiretruck>();
		for (int i = 0; i < lFiretrucks.Count; ++i)
		{
			if (tSelectedFiretruck != lFiretrucks[i])
			{
				lOtherTrucks.Add(lFiretrucks[i]);
			}
		}

		if (lOtherTrucks.Count > 1)
		{
			if (lOtherTrucks[0].nX == lOtherTrucks[1].nX && lOtherTrucks[0].nY == lOtherTrucks[1].nY)
			{
				lOtherTrucks[0].bIdentifierUsingOffset = true;
				lOtherTrucks[0].v3IDposition = lOtherTrucks[0].v3position + prefabTruckIdentifier.transform.position + new Vector3(1.1f, 0, 0);
				lOtherTrucks[1].bIdentifierUsingOffset = true;
				lOtherTrucks[1].v3IDposition = lOtherTrucks[1].v3position + prefabTruckIdentifier.transform.position + new Vector3(-1.1f, 0, 0);
			}
			else
			{
				lOtherTrucks[0].bIdentifierUsingOffset = false;
				lOtherTrucks[0].v3IDposition = lOtherTrucks[0].v3position + prefabTruckIdentifier.transform.position;
				lOtherTrucks[1].bIdentifierUsingOffset = false;
				lOtherTrucks[1].v3IDposition = lOtherTrucks[1].v3position + prefabTruckIdentifier.transform.position;
			}
		}

		else if (lOtherTrucks.Count == 1)
		{
			lOtherTrucks[0].bIdentifierUsingOffset = false;
			lOtherTrucks[0].v3IDposition = lOtherTrucks[0].v3position + prefabTruckIdentifier.transform.position;
		}
	}

	/// <summary>
	/// Saved-game layout read back by ReadPlayerPrefs: HP and large-fire turn per block, each die,
	/// the inventory, trucks, phase, score, victim and tutorial state. A moving truck is saved at
	/// the block whose centre equals the position of its path's first entry, which is its goal.
	/// </summary>
	private void WritePlayerPrefs()
	{
		for (int y = 0; y < 4; ++y)
		{
			for (int x = 0; x < 4; ++x)
			{
				PlayerPrefs.SetInt("arrGameMap" + x.ToString() + y.ToString() + "nFireHP", arrGameMap[x, y].nFireHP);
				PlayerPrefs.SetInt("arrGameMap" + x.ToString() + y.ToString() + "nRoundBecameLargeFire", arrGameMap[x, y].nRoundBecameLargeFire);
			}
		}

		PlayerPrefs.SetInt("nNumdie", nNumDie);

		for (int i = 0; i < nNumDie; ++i)
		{
			PlayerPrefs.SetInt("die" + i.ToString() + "nVal", tDieSet[i].nVal);
			PlayerPrefs.SetInt("die" + i.ToString() + "nLocked", tDieSet[i].nLocked);
			PlayerPrefs.SetInt("die" + i.ToString() + "nRoundLocked", tDieSet[i].nRoundLocked);
		}

		PlayerPrefs.SetInt("DieRollCount", nDieRollCount);
		PlayerPrefs.SetString("bDieLockedThisRound", (bDieLockedThisRound ? "true" : "false"));
		PlayerPrefs.SetString("bAllDieLocked", (bAllDieLocked ? "true" : "false"));

		PlayerPrefs.SetInt("numWater", tPlayerInventory.nNumWater);
		PlayerPrefs.SetInt("numMovement", tPlayerInventory.nNumMovement);
		PlayerPrefs.SetInt("numRescue", tPlayerInventory.nNumRescue);
		PlayerPrefs.SetInt("numFiretruck", tPlayerInventory.nNumFireTruck);

		PlayerPrefs.SetInt("numTrucks", lFiretrucks.Count);

		for (int i = 0; i < lFiretrucks.Count; ++i)
		{
			if (lFiretrucks[i].bMoving)
			{
				for (int j = 0; j < 4; ++j)
				{
					for (int k = 0; k < 4; ++k)
					{
						if (arrGameMap[k, j].v3CenterPosition == lFiretrucks[i].lPath[0].Position)
						{
							PlayerPrefs.SetFloat("Truck" + i.ToString() + "positionx", arrGameMap[k, j].v3CenterPosition.x);
							PlayerPrefs.SetFloat("Truck" + i.ToString() + "positiony", arrGameMap[k, j].v3CenterPosition.y);
							PlayerPrefs.SetFloat("Truck" + i.ToString() + "positionz", arrGameMap[k, j].v3CenterPosition.z);
							PlayerPrefs.SetInt("Truck" + i.ToString() + "nX", k);
							PlayerPrefs.SetInt("Truck" + i.ToString() + "nY", j);
						}
					}
				}
			}
			else
			{
				PlayerPrefs.SetFloat("Truck" + i.ToString() + "positionx", lFiretrucks[i].v3position.x);
				PlayerPrefs.SetFloat("Truck" + i.ToString() + "positiony", lFiretrucks[i].v3position.y);
				PlayerPrefs.SetFloat("Truck" + i.ToString() + "positionz", lFiretrucks[i].v3position.z);
				PlayerPrefs.SetInt("Truck" + i.ToString() + "nX", lFiretrucks[i].nX);
				PlayerPrefs.SetInt("Truck" + i.ToString() + "nY", lFiretrucks[i].nY);
			}
		}

		PlayerPrefs.SetInt("turnPhase", (int)eCurrPhase);
		PlayerPrefs.SetInt("playerScore", nPlayerScore);

		PlayerPrefs.SetFloat("victimX", v2VictimCoordinate.x);
		PlayerPrefs.SetFloat("victimY", v2VictimCoordinate.y);
		PlayerPrefs.SetInt("victimsRescued", nVictimsRescued);

		PlayerPrefs.SetFloat("roundFade", fRoundFade);
		PlayerPrefs.SetInt("BitFieldTutorial", BitFieldTutorial);
		PlayerPrefs.SetFloat("TimeSpentInTutorial", fTimeSpentInTutorial);
		PlayerPrefs.SetInt("turnCount", nTurnCount);
		cKeyBar.SavePPrefs();

		PlayerPrefs.Save();
	}

	/// <summary>
	/// Rebuilds a saved game. Block state comes from HP: 0 or less is no fire, 1 to 5 is small and
	/// above 5 is large, and the matching fire effect is spawned.
	/// </summary>
	private void ReadPlayerPrefs()
	{
		for (int y = 0; y < 4; ++y)
		{
			for (int x = 0; x < 4; ++x)
			{
				arrGameMap[x, y].Init(prefabWaterStreamEffects.Length);
				arrGameMap[x, y].nFireHP = PlayerPrefs.GetInt("arrGameMap" + x.ToString() + y.ToString() + "nFireHP");
				arrGameMap[x, y].nRoundBecameLargeFire = PlayerPrefs.GetInt("arrGameMap" + x.ToString() + y.ToString() + "nRoundBecameLargeFire");

				if (arrGameMap[x, y].nFireHP <= 0)
				{
					arrGameMap[x, y].eState = eBuildingState.NONE;
				}
				else if (arrGameMap[x, y].nFireHP <= 5)
				{
					arrGameMap[x, y].eState = eBuildingState.FIRE_S;
				}
				else if (arrGameMap[x, y].nFireHP > 5)
				{
					arrGameMap[x, y].eState = eBuildingState.FIRE_L;
				}
				arrGameMap[x, y].v3CenterPosition = GameObject.Find("Waypoint Bldg " + x.ToString() + " " + y.ToString()).GetComponent<AutoWayPoint>().Position;
				arrGameMap[x, y].v3CenterPosition.y = 0;

				Vector3 v3FirePos = arrGameMap[x, y].v3CenterPosition + new Vector3(UnityEngine.Random.value * v2AllowableFireSpawnArea.x - v2AllowableFireSpawnArea.x * 0.5f, 0,
											 UnityEngine.Random.value * v2AllowableFireSpawnArea.y - v2AllowableFireSpawnArea.y * 0.5f);
				switch (arrGameMap[x ,y ].eState)
				{
					case eBuildingState.FIRE_S:
					{
						arrGameMap[x, y].goParticleEffect = Instantiate(prefabSmallFire, v3FirePos + v3prefabSmallFire, Quaternion.identity) as GameObject;
					} break;

					case eBuildingState.FIRE_L:
					{
						arrGameMap[x, y].goParticleEffect = Instantiate(prefabLargeFire, v3FirePos + v3prefabLargeFire, Quaternion.identity) as GameObject;
					} break;
				}
			}
		}

		int nTempDie = PlayerPrefs.GetInt("nNumdie");
		nNumDie = 0;
		for (int i = 0; i < nTempDie; ++i)
		{
			AddDieNoGraphic();
			tDieSet[i].nVal			 = PlayerPrefs.GetInt("die" + i.ToString() + "nVal");
			tDieSet[i].nLocked		 = PlayerPrefs.GetInt("die" + i.ToString() + "nLocked");
			tDieSet[i].nRoundLocked  = PlayerPrefs.GetInt("die" + i.ToString() + "nRoundLocked");

			// Dice keep their locks only if the game was saved in the DICE phase; otherwise they
			// are hidden and unlocked.
			if ((eTurnPhase)PlayerPrefs.GetInt("turnPhase") == eTurnPhase.DICE)
			{
				tDieSet[i].goDie.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = true;
				tDieSet[i].goDie.transform.GetChild(0).GetComponent<MeshRenderer>().renderer.material.color = new Color(1, 1, 1, 1);
				tDieSet[i].goDie.transform.GetChild(1).GetComponent<MeshRenderer>().enabled = true;
				tDieSet[i].goDie.transform.GetChild(1).renderer.material.color =  tDieSet[i].nLocked == 1 ? new Color(0.5f, 0.5f, 0.5f, 1) : new Color(0.5f, 0.5f, 0.5f, 0);
				tDieSet[i].goDie.transform.GetChild(2).GetComponent<MeshRenderer>().enabled = true;
				tDieSet[i].goDie.transform.GetComponentInChildren<BoxCollider>().enabled = true;
			}
			else
			{
				tDieSet[i].nLocked = 0;
				tDieSet[i].goDie.transform.GetChild(1).renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 0);

				tDieSet[i].goDie.transform.GetComponentInChildren<BoxCollider>().enabled = false;
				tDieSet[i].goDie.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = false;
				tDieSet[i].goDie.transform.GetChild(1).GetComponent<MeshRenderer>().enabled = false;
				tDieSet[i].goDie.transform.GetChild(2).GetComponent<MeshRenderer>().enabled = false;
				tDieSet[i].nRoundLocked = -1;
			}
		}
		// AddDieNoGraphic has counted nNumDie back up, so it already equals the saved count.
		nNumDie = nTempDie;

		tPlayerInventory.nNumWater			= PlayerPrefs.GetInt("numWater");
		tPlayerInventory.nNumMovement		= PlayerPrefs.GetInt("numMovement");
		tPlayerInventory.nNumRescue			= PlayerPrefs.GetInt("numRescue");
		tPlayerInventory.nNumFireTruck		= PlayerPrefs.GetInt("numFiretruck");

		int nTempNumTrucks = PlayerPrefs.GetInt("numTrucks");
		lFiretrucks = new List<TFiretruck>();
		// Trucks are respawned and placed on their saved block's waypoint; only nX and nY are
		// used, not the saved positions. Each truck on a map block raises that block's count and
		// gets a fresh HP label, which replaces any earlier one.
		for (int i = 0; i < nTempNumTrucks; ++i)
		{
			TFiretruck tTruck = new TFiretruck();
			tTruck.Init(prefabFiretruck, prefabTruckIdentifier, 1.0f, null, ttInactiveTruckBtns[i]);
			tTruck.lPath.Clear();

			tTruck.nX = PlayerPrefs.GetInt("Truck" + i.ToString() + "nX");
			tTruck.nY = PlayerPrefs.GetInt("Truck" + i.ToString() + "nY");


			if (tTruck.nY < 4 )
			{
				tTruck.tCurrWaypoint = tTruck.wptDestination = GameObject.Find("Waypoint Bldg " + tTruck.nX.ToString() + " " + tTruck.nY.ToString()).GetComponent<AutoWayPoint>();
			}
			else
			{
				tTruck.tCurrWaypoint = tTruck.wptDestination = GameObject.Find("Waypoint Bldg Firestation").GetComponent<AutoWayPoint>();
			}

			tTruck.goTruck.transform.position = tTruck.v3position = tTruck.tCurrWaypoint.Position;

			if (tTruck.nY < 4 &&  arrGameMap[tTruck.nX, tTruck.nY].goBlockInfo != null)
			{
				Destroy(arrGameMap[tTruck.nX, tTruck.nY].goBlockInfo);
				arrGameMap[tTruck.nX, tTruck.nY].goBlockInfo = null;
			}
			if (tTruck.nY < 4)
			{
				arrGameMap[tTruck.nX, tTruck.nY].nNumTrucksHere += 1;
				arrGameMap[tTruck.nX, tTruck.nY].goBlockInfo = Instantiate(prefabBuildingInfo, tTruck.v3position + v3prefabBuildingInfo, Quaternion.identity) as GameObject;
				arrGameMap[tTruck.nX, tTruck.nY].goBlockInfo.GetComponentInChildren<TextMesh>().text = arrGameMap[tTruck.nX, tTruck.nY].nFireHP.ToString();
			}

			tTruck.goMyIdentifier.transform.position = tTruck.v3IDposition = tTruck.v3position + prefabTruckIdentifier.transform.position;

			lFiretrucks.Add(tTruck);

			EnableClickableTruckButton(i);
		}

		eCurrPhase = (eTurnPhase)PlayerPrefs.GetInt("turnPhase");
		nTurnCount = PlayerPrefs.GetInt("turnCount");
		nPlayerScore = PlayerPrefs.GetInt("playerScore");

		v2VictimCoordinate.x = PlayerPrefs.GetFloat("victimX");
		v2VictimCoordinate.y = PlayerPrefs.GetFloat("victimY");
		// -1 marks no victim, as set by RescueVictim.
		bVictimPlaced = v2VictimCoordinate.x == -1 ? false : true;

		if (bVictimPlaced)
		{
			int x = (int)(v2VictimCoordinate.x);
			int y = (int)(v2VictimCoordinate.y);

			Vector3 pos = GameObject.Find("Waypoint Bldg " + x.ToString() + " " + y.ToString()).GetComponent<AutoWayPoint>().Position;
			goVictim = Instantiate(prefabVictim, pos + v3prefabVictim, Quaternion.identity) as GameObject;
		}
		nVictimsRescued = PlayerPrefs.GetInt("victimsRescued");

		fRoundFade = PlayerPrefs.GetFloat("roundFade");

		BitFieldTutorial = PlayerPrefs.GetInt("BitFieldTutorial");

		nDieRollCount = PlayerPrefs.GetInt("DieRollCount");
		bDieLockedThisRound = ("true" == PlayerPrefs.GetString("bDieLockedThisRound"));
		bAllDieLocked = ("true" == PlayerPrefs.GetString("bAllDieLocked"));
		fTimeSpentInTutorial = PlayerPrefs.GetFloat("TimeSpentInTutorial");

		// The save is consumed: a later Start begins a new game unless the save is written again.
		PlayerPrefs.SetString("prefsWritten", "false");
	}
	
	private int GetNumCompletedGames()
	{
		return PlayerPrefs.GetInt("GamesCompleted", 0);
	}
	
	private void SetNumCompleteGames(int num)
	{
		PlayerPrefs.SetInt("GamesCompleted", num);
	}

	/// <summary>
	/// True when a saved game is waiting to be loaded.
	/// </summary>
	bool CheckIfPlayerPrefs()
	{
		return PlayerPrefs.GetString("prefsWritten") == "true";
	}

	void ShowFireman()
	{
		Renderer[] rendchildren = GameObject.Find("Fireman").GetComponentsInChildren<Renderer>();
		foreach (Renderer r in rendchildren)
		{
			r.enabled = true;
		}
	}

	void HideFireman()
	{
		Renderer[] rendchildren = goFireman.GetComponentsInChildren<Renderer>();
		foreach (Renderer r in rendchildren)
		{
			r.enabled = false;
		}
	}

	/// <summary>
	/// Flips every renderer and collider, so two calls restore the previous state.
	/// </summary>
	void ToggleChoicePlane()
	{
        Renderer[] rendchildren = goChoicePlane.GetComponentsInChildren<Renderer>();
        foreach (Renderer r in rendchildren)
		{
            r.enabled = !r.enabled;
		}
        Collider[] children = goChoicePlane.GetComponentsInChildren<Collider>();
        foreach (Collider r in children)
		{
            r.enabled = !r.enabled;
		}
	}

    void ToggleAdsPlaneOn()
    {
		goAdsPlane.renderer.enabled = true;
        Renderer[] rendchildren = goAdsPlane.GetComponentsInChildren<Renderer>();
        foreach (Renderer r in rendchildren)
        {
            r.enabled = true;
        }
        Collider[] children = goAdsPlane.GetComponentsInChildren<Collider>();
        foreach (Collider r in children)
        {
            r.enabled = true;
        }
    }

    void ToggleAdsPlaneOff()
    {
		goAdsPlane.renderer.enabled = false;
        Renderer[] rendchildren = goAdsPlane.GetComponentsInChildren<Renderer>();
        foreach (Renderer r in rendchildren)
        {
            r.enabled = false;
        }
        Collider[] children = goAdsPlane.GetComponentsInChildren<Collider>();
        foreach (Collider r in children)
        {
            r.enabled = false;
        }
    }

	/// <summary>
	/// Also a toggle, so each call alternately shows and hides the plane and its buttons.
	/// </summary>
	void ToggleGameOverPlane()
	{
		goGameOverPlane.renderer.enabled = !goGameOverPlane.renderer.enabled;
		BoxCollider[] children = goGameOverPlane.GetComponentsInChildren<BoxCollider>();
		foreach (BoxCollider r in children)
		{
			r.enabled = !r.enabled;
		}
	}

	void ToggleTrialOverPlane()
	{
		goTrialOverPlane.renderer.enabled = !goTrialOverPlane.renderer.enabled;
		Collider[] children = goTrialOverPlane.GetComponentsInChildren<Collider>();
		foreach (Collider r in children)
		{
			r.enabled = !r.enabled;
		}
	}



	/// <summary>
	/// The Clickable variants only switch the collider and tint the button; EnableRollButton and
	/// the other Enable and Disable variants also show or hide it.
	/// </summary>
	void EnableClickableRollButton()
	{
		goRollButton.GetComponentInChildren<BoxCollider>().enabled = true;
		goRollButton.renderer.material.color = new Color(1, 1, 1, 1);
	}

	void DisableClickableRollButton()
	{
		goRollButton.GetComponentInChildren<BoxCollider>().enabled = false;
		goRollButton.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 0.75f);
	}

	void EnableRollButton()
	{
		goRollButton.GetComponentInChildren<MeshRenderer>().enabled = true;
		goRollButton.GetComponentInChildren<BoxCollider>().enabled = true;
	}

	void DisableRollButton()
	{
		goRollButton.GetComponentInChildren<MeshRenderer>().enabled = false;
		goRollButton.GetComponentInChildren<BoxCollider>().enabled = false;
	}

	void EnablePlayButton()
	{
		goPlayButton.GetComponentInChildren<MeshRenderer>().enabled = true;
		goPlayButton.GetComponentInChildren<BoxCollider>().enabled = true;
	}

	void DisablePlayButton()
	{
		goPlayButton.GetComponentInChildren<MeshRenderer>().enabled = false;
		goPlayButton.GetComponentInChildren<BoxCollider>().enabled = false;
	}

	void DisableRollHUD()
	{
		DisablePlayButton();
		DisableRollButton();
	}

	void EnableRollHUD()
	{
		EnablePlayButton();
		EnableRollButton();
	}

	public void EnableClickableDoneButton()
	{
		goDoneButton.GetComponent<BoxCollider>().enabled = true;
		goDoneButton.renderer.material.color = new Color(1, 1, 1, 1);
	}

	void DisableClickableDoneButton()
	{
		goDoneButton.GetComponent<BoxCollider>().enabled = false;
		goDoneButton.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 0.75f);
	}

	void EnableClickableTruckButton(int buttonIndex)
	{
		goTruckButtons[buttonIndex].GetComponentInChildren<BoxCollider>().enabled = true;
		goTruckButtons[buttonIndex].renderer.material.color = new Color(1, 1, 1, 1);
	}

	void DisableClickableTruckButton(int buttonIndex)
	{
		goTruckButtons[buttonIndex].GetComponentInChildren<BoxCollider>().enabled = false;
		goTruckButtons[buttonIndex].renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 0.75f);
	}

	void DisableFirefightingHUD()
	{
		DisableClickableDoneButton();
		goDoneButton.renderer.enabled = false;
		goDoneButton.GetComponent<BoxCollider>().enabled = false;
		for (int i = 0; i < 3; ++i)
		{
			goTruckButtons[i].renderer.enabled = false;
			goTruckButtons[i].GetComponentInChildren<BoxCollider>().enabled = false;
		}
	}

	void EnableFirefightingHUD()
	{
		// Done becomes clickable only when no helicopter is flying; UpdateHelicopter enables it
		// once the helicopter leaves.
		if (goHelicopter == null)
			EnableClickableDoneButton();

		goDoneButton.renderer.enabled = true;
		for (int i = 0; i < 3; ++i)
		{
			goTruckButtons[i].renderer.enabled = true;
			goTruckButtons[i].GetComponentInChildren<BoxCollider>().enabled = true;
		}
	}

	void MakeHUDGasDark()
	{
		goHUDMovement.renderer.material.color = Color.gray;
	}

	void MakeHUDGasLight()
	{
		goHUDMovement.renderer.material.color = Color.white;
	}

	void MakeHUDWaterDark()
	{
		goHUDWater.renderer.material.color = Color.gray;
	}

	void MakeHUDWaterLight()
	{
		goHUDWater.renderer.material.color = Color.white;
	}

	void MakeHUDLadderDark()
	{
		goHUDLadder.renderer.material.color = Color.gray;
	}

	void MakeHUDLadderLight()
	{
		goHUDLadder.renderer.material.color = Color.white;
	}

	IEnumerator WaitSec(float _Time)
	{
		yield return new WaitForSeconds(_Time);
	}
	
	/// <summary>
	/// ***********************************************************************************************************
	/// *** CONSTANTS
	/// ***********************************************************************************************************
	/// </summary>
	/// 
	public bool DoTutorial(int tutorial)
	{
		// Tutorial 13 is shown whenever it is requested, even with tutorials off, and is marked as
		// seen. The call then returns false, because either tutorials are off or its bit has just
		// been set.
		if (tutorial == Constants.Tutorial13)
		{
			EnableSkipButton();
			bTutorialUp = true;
			BitFieldTutorial |= tutorial;
			PlayerPrefs.SetInt("Tutorial", BitFieldTutorial);
			TutorialInterface.Instance.EnableTutorial(13, false);
		}

		// Any other screen is shown only with tutorials on, and only the first time. Each case
		// marks its bit, stores the bit field under "Tutorial", shows the screen and returns true.
		// Flags without a case return false.
		if (!IsTutorialEnabled())
		{
			return false;
		}

		if ((BitFieldTutorial & tutorial) != 0)
		{
			return false;
		}
		
		switch (tutorial)
		{
			case Constants.Tutorial1:
			{
				EnableSkipButton();
				bTutorialUp = true;
				BitFieldTutorial |= tutorial;
				PlayerPrefs.SetInt("Tutorial", BitFieldTutorial);
				TutorialInterface.Instance.EnableTutorial(1, false);
				return true;
			}

			// Tutorial 2's screen waits 2 seconds in DelayTutorial.
			case Constants.Tutorial2:
			{
				EnableSkipButton();
				bTutorialUp = true;
				BitFieldTutorial |= tutorial;
				PlayerPrefs.SetInt("Tutorial", BitFieldTutorial);
				StartCoroutine(DelayTutorial(2, 2));
				return true;
			}

			case Constants.Tutorial3:
			{
				EnableSkipButton();
				bTutorialUp = true;
				BitFieldTutorial |= tutorial;
				PlayerPrefs.SetInt("Tutorial", BitFieldTutorial);
				TutorialInterface.Instance.EnableTutorial(3, false);
				return true;
			}

			case Constants.Tutorial4:
			{
				EnableSkipButton();
				bTutorialUp = true;
				BitFieldTutorial |= tutorial;
				PlayerPrefs.SetInt("Tutorial", BitFieldTutorial);
				TutorialInterface.Instance.EnableTutorial(4, false);
				return true;
			}

			case Constants.Tutorial5:
			{
				EnableSkipButton();
				bTutorialUp = true;
				BitFieldTutorial |= tutorial;
				PlayerPrefs.SetInt("Tutorial", BitFieldTutorial);
				TutorialInterface.Instance.EnableTutorial(5, false);
				return true;
			}

			case Constants.Tutorial6:
			{
				// Screens 6 to 9, 15 and 18 pass true to EnableTutorial and leave the Skip button
				// as it is.
				bTutorialUp = true;
				BitFieldTutorial |= tutorial;
				PlayerPrefs.SetInt("Tutorial", BitFieldTutorial);
				TutorialInterface.Instance.EnableTutorial(6, true);
				return true;
			}

			case Constants.Tutorial7:
			{
				bTutorialUp = true;
				BitFieldTutorial |= tutorial;
				PlayerPrefs.SetInt("Tutorial", BitFieldTutorial);
				TutorialInterface.Instance.EnableTutorial(7, true);
				return true;
			}

			case Constants.Tutorial8:
			{
				bTutorialUp = true;
				BitFieldTutorial |= tutorial;
				PlayerPrefs.SetInt("Tutorial", BitFieldTutorial);
				TutorialInterface.Instance.EnableTutorial(8, true);
				return true;
			}

			case Constants.Tutorial9:
			{
				bTutorialUp = true;
				BitFieldTutorial |= tutorial;
				PlayerPrefs.SetInt("Tutorial", BitFieldTutorial);
				TutorialInterface.Instance.EnableTutorial(9, true);
				return true;
			}

			case Constants.Tutorial10:
			{
				EnableSkipButton();
				bTutorialUp = true;
				BitFieldTutorial |= tutorial;
				PlayerPrefs.SetInt("Tutorial", BitFieldTutorial);
				TutorialInterface.Instance.EnableTutorial(10, false);
				return true;
			}

			case Constants.Tutorial11:
			{
				EnableSkipButton();
				bTutorialUp = true;
				BitFieldTutorial |= tutorial;
				PlayerPrefs.SetInt("Tutorial", BitFieldTutorial);
				TutorialInterface.Instance.EnableTutorial(11, false);
				return true;
			}

			case Constants.Tutorial12:
			{
				EnableSkipButton();
				bTutorialUp = true;
				BitFieldTutorial |= tutorial;
				PlayerPrefs.SetInt("Tutorial", BitFieldTutorial);
				TutorialInterface.Instance.EnableTutorial(12, false);
				return true;
			}

			case Constants.Tutorial14:
			{
				EnableSkipButton();
				bTutorialUp = true;
				BitFieldTutorial |= tutorial;
				PlayerPrefs.SetInt("Tutorial", BitFieldTutorial);
				TutorialInterface.Instance.EnableTutorial(14, false);
				return true;
			}

			case Constants.Tutorial15:
			{
				bTutorialUp = true;
				BitFieldTutorial |= tutorial;
				PlayerPrefs.SetInt("Tutorial", BitFieldTutorial);
				TutorialInterface.Instance.EnableTutorial(15, true);
				return true;
			}

			case Constants.Tutorial18:
			{
				bTutorialUp = true;
				BitFieldTutorial |= tutorial;
				PlayerPrefs.SetInt("Tutorial", BitFieldTutorial);
				TutorialInterface.Instance.EnableTutorial(18, true);
				return true;
			}

			default:
				return false;
		}

	}

	/// <summary>
	/// True once DoTutorial has set this tutorial's bit.
	/// </summary>
	public bool HasTutorialBeenUsed(int tutorial)
	{
		return (BitFieldTutorial & tutorial) != 0;
	}

	/// <summary>
	/// Bit 2 is the enable bit. Skip clears it, and Start sets it from the stored bit 1.
	/// </summary>
	public bool IsTutorialEnabled()
	{
		return (BitFieldTutorial & 2) != 0;
	}

	public void DisableSkipButton()
	{
		if (goSkipButton == null)
			return;
	 
		goSkipButton.GetComponent<Collider>().enabled = false;
	}

	public void EnableSkipButton()
	{
		if (goSkipButton == null)
			return;

		goSkipButton.GetComponent<Collider>().enabled = true;
	}

	/// <summary>
	/// Slides the key button and then the store button at 50 units per second, either in to x =
	/// -10.58 and -15.58 or out to -30 and -25, snapping each to its goal. bSliderVisible changes
	/// only when the slide has finished.
	/// </summary>
	IEnumerator SlideButtons(bool _Visible)
	{
		// These locals hide the fields of the same name.
		GameObject goKeyBtn = GameObject.Find("HUD_KEYBTN");
		GameObject goStoreBtn = GameObject.Find("HUD_STOREBTN");
		if (_Visible)
		{
            Vector3 vLocalGoal = new Vector3(-10.58f, 0.01f, -2.6f);
			GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_WOOSH, 1f, 0, false);
			while (goKeyBtn.transform.localPosition.x < vLocalGoal.x) 
			{
				goKeyBtn.transform.localPosition = new Vector3(goKeyBtn.transform.localPosition.x + (50) * Time.deltaTime, goKeyBtn.transform.localPosition.y, goKeyBtn.transform.localPosition.z);
				yield return 0;
			}
            goKeyBtn.transform.localPosition = vLocalGoal;
			vLocalGoal = new Vector3(-15.58f, 0.01f, -2.6f);
			GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_WOOSH, 1f, 0, false);
			while (goStoreBtn.transform.localPosition.x < vLocalGoal.x) 
			{
				goStoreBtn.transform.localPosition = new Vector3(goStoreBtn.transform.localPosition.x + (50) * Time.deltaTime, goStoreBtn.transform.localPosition.y, goStoreBtn.transform.localPosition.z);
				yield return 0;
			}
			goStoreBtn.transform.localPosition = vLocalGoal;
		}
		else
		{
			Vector3 vLocalGoal = new Vector3(-30.0f, 0.01f, -2.6f);
			GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_WOOSH, 1f, 0, false);
			while (goStoreBtn.transform.localPosition.x > vLocalGoal.x) 
			{
				goStoreBtn.transform.localPosition = new Vector3(goStoreBtn.transform.localPosition.x - (50) * Time.deltaTime, goStoreBtn.transform.localPosition.y, goStoreBtn.transform.localPosition.z);
				yield return 0;
			}
			goStoreBtn.transform.localPosition = vLocalGoal;
			vLocalGoal = new Vector3(-25.0f, 0.01f, -2.6f);
			GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_WOOSH, 1f, 0, false);
			while (goKeyBtn.transform.localPosition.x > vLocalGoal.x) 
			{
				goKeyBtn.transform.localPosition = new Vector3(goKeyBtn.transform.localPosition.x - (50) * Time.deltaTime, goKeyBtn.transform.localPosition.y, goKeyBtn.transform.localPosition.z);
				yield return 0;
			}
			goKeyBtn.transform.localPosition = vLocalGoal;
		}

		bSliderVisible = _Visible;
	}

	void Pause()
	{
		bPaused = true;
	}

	void UnPause()
	{
		bPaused = false;
	}

	public void KeyActivated()
	{
		StartCoroutine( UnlockKeys() );
	}

	/// <summary>
	/// Key-unlock mode: Update is paused and a cancel button is shown. Dice locked in an earlier
	/// roll can be unlocked, or any locked die when all are locked. Each tap on one of them spends
	/// a key and marks it 2. On cancel, the marked dice are unlocked and their values removed from
	/// the inventory, and the roll button is enabled if any die was unlocked.
	/// </summary>
	IEnumerator UnlockKeys() 
	{
		GameObject.Find("HUD_CANCEL").renderer.enabled = true;
		GameObject.Find("HUD_CANCEL").collider.enabled = true;

		DisableRollHUD ();
		Pause();

		bool bHitCancel = false;

		List<int> lUnlockableDice = new List<int>();
		int nTotalLocked = 0;
        bUnlocked = false;
		for(int i = 0; i < nNumDie; ++i)
		{
			if(tDieSet[i].nLocked == 1)
			{
				++nTotalLocked;
			}
		}

        Debug.Log("Die Roll Count " + nDieRollCount);

		for (int i = 0; i < nNumDie; ++i)
		{
            Debug.Log("LStatus " + tDieSet[i].nLocked);
            Debug.Log("Round Locked " + tDieSet[i].nRoundLocked);
			if (tDieSet[i].nLocked == 1)
			{
				// Eligible dice are highlighted yellow and start their lock animation.
				if (tDieSet[i].nRoundLocked != nDieRollCount || nTotalLocked == nNumDie)
				{
					tDieSet[i].goDie.GetComponentInChildren<LockAnim>().enabled = true;
					tDieSet[i].goDie.transform.GetChild(1).transform.renderer.material.color = new Color(1, 1, 0, 1);
					lUnlockableDice.Add(i);
				}
			}
		}

		// With exactly one candidate, the list is kept, and the tap test below also accepts that
		// die. Otherwise the list is emptied.
		if(lUnlockableDice.Count == 1)
		{
			tDieSet[lUnlockableDice[0]].goDie.GetComponentInChildren<LockAnim>().enabled = true;
			tDieSet[lUnlockableDice[0]].goDie.transform.GetChild(1).transform.renderer.material.color = new Color(1, 1, 0, 1);
		}
		else
			lUnlockableDice.Clear();

		while (!bHitCancel)
		{
			// Update is paused, so the mouse is read directly here, once per frame.
			if (Input.GetMouseButtonDown (0)) {
				Ray screenRay = Camera.main.ScreenPointToRay(Input.mousePosition);
				
				RaycastHit hitInfo;
				
				if (Physics.Raycast(screenRay, out hitInfo))
				{
					switch (hitInfo.collider.gameObject.name)
					{
                        case "HUD_CANCEL": bHitCancel = true; break;
						case "pCube1":
						{
							if (cKeyBar.nKeys > 0)
							{
								for (int i = 0; i < nNumDie; ++i)
								{ 
                                    if (hitInfo.collider == tDieSet[i].goDie.transform.GetChild(2).transform.GetComponent<BoxCollider>() )
									{
										// Repeats the eligibility test for the tapped die, and a
										// key must be available.
										if (tDieSet[i].nLocked == 1 && (tDieSet[i].nRoundLocked != nDieRollCount || nTotalLocked == nNumDie || (lUnlockableDice.Count == 1 && i == lUnlockableDice[0])))
										{
											GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_LOCK, 1f, 0, false);
											tDieSet[i].goDie.GetComponentInChildren<LockAnim>().ResetRotation();
											tDieSet[i].goDie.GetComponentInChildren<LockAnim>().Unlock();
											tDieSet[i].nLocked = 2;
											cKeyBar.UseKey();
											bUnlocked = true;
										}
									}
								}
							}
						} break;
					}
				}
			}
		    yield return 0;
		}

		UnPause();

        Debug.Log("THE END");
		for (int i = 0; i < nNumDie; ++i)
		{
			if (tDieSet[i].nLocked == 2)
			{
				tDieSet[i].nLocked = 0;
				tDieSet[i].nRoundLocked = -1;
                // Removes the unlocked die's value the same way UnlockDie does.
                switch (tDieSet[i].nVal)
                {
                    case 1: tPlayerInventory.nNumWater -= 1; break;
                    case 2: tPlayerInventory.nNumWater -= 2; break;
                    case 3: tPlayerInventory.nNumMovement -= 1; break;
                    case 4: tPlayerInventory.nNumMovement -= 2; break;
                    case 5: tPlayerInventory.nNumRescue -= 1; break;
                    case 6: tPlayerInventory.nNumFireTruck -= 1; break;
                }
			}
			else if (tDieSet[i].nLocked == 1)
			{
				// Dice that stayed locked get their lock animation reset and their normal grey
				// overlay back.
				tDieSet[i].goDie.GetComponentInChildren<LockAnim>().ResetLock();
				tDieSet[i].goDie.transform.GetChild(1).transform.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 1);
			}
		}

		if(lUnlockableDice.Count == 1)
		{
			tDieSet[lUnlockableDice[0]].goDie.GetComponentInChildren<LockAnim>().ResetLock();
			tDieSet[lUnlockableDice[0]].goDie.GetComponentInChildren<LockAnim>().enabled = false;
			tDieSet[lUnlockableDice[0]].goDie.transform.GetChild(1).transform.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 0);
		}

		PlayerPrefs.Save();

		GameObject.Find("HUD_CANCEL").renderer.enabled = false;
		GameObject.Find("HUD_CANCEL").collider.enabled = false;
		if(bUnlocked)
        {
            EnableClickableRollButton();
		    bDieLockedThisRound = true;
        }
	}

	IEnumerator CallResultsScreen()
	{
		// Slides the choice plane along +x and its background along -x at 135 units per second
		// until each passes the City object's local x. It then snaps both to x = 0 and fills in
		// the results screen.
		GameObject goChoicePlane = GameObject.Find("ChoicePlane");
		GameObject goMoveEndPoint = GameObject.Find("City");
		goChoicePlane.renderer.enabled = true;
		GameObject goChoicePlaneBG = GameObject.Find("ChoicePlaneBackground");
		bool bChoicePlaneInPlace = false;
		bool bChoicePlaneBGInPlace = false;

		while (!bResultsMovedIn)
		{
			if (goChoicePlane.transform.localPosition.x < goMoveEndPoint.transform.localPosition.x)
			{
				goChoicePlane.transform.localPosition += new Vector3(Time.deltaTime * 135, 0, 0);
			}
			else
			{
                goChoicePlane.transform.localPosition = new Vector3(0, goChoicePlane.transform.localPosition.y, goChoicePlane.transform.localPosition.z);
				bChoicePlaneInPlace = true;
			}
			
			if (goChoicePlaneBG.transform.localPosition.x > goMoveEndPoint.transform.localPosition.x)
			{
				goChoicePlaneBG.transform.localPosition -= new Vector3(Time.deltaTime * 135, 0, 0);
			}
			else
			{
                goChoicePlaneBG.transform.localPosition = new Vector3(0, goChoicePlaneBG.transform.localPosition.y, goChoicePlaneBG.transform.localPosition.z);				
				bChoicePlaneBGInPlace = true;
			}
			
			if (bChoicePlaneInPlace && bChoicePlaneBGInPlace)
			{
				bResultsMovedIn = true;
			}

			yield return null;
		}

		LoadResultsScreen();
	}

	private void LoadResultsScreen()
	{
		GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_WOOSH, 1f, 0, false);

		GameObject[] goGridNumbers = GameObject.FindGameObjectsWithTag("ResultNumbering");
		foreach (GameObject goGridNumber in goGridNumbers)
		{
			goGridNumber.renderer.enabled = true;
		}

		GameObject go01s = GameObject.Find("01s");
		GameObject go02s = GameObject.Find("02s");
		GameObject go03s = GameObject.Find("03s");
		GameObject go04s = GameObject.Find("04s");
		GameObject go05s = GameObject.Find("05s");
		GameObject go06s = GameObject.Find("06s");
		GameObject go07s = GameObject.Find("07s");
		GameObject go08s = GameObject.Find("08s");
		GameObject go09s = GameObject.Find("09s");
		GameObject go10s = GameObject.Find("10s");

		// The first slot whose value equals this game's score is shown in red, so with equal
		// scores the higher-placed slot is picked.
		int nScoreRank = -1;
		for (int i = 0; i < lLocalHighScores.Count; ++i)
		{
			if (nPlayerScore == lLocalHighScores[i])
			{
				nScoreRank = i;
				break;
			}
		}

		if (nScoreRank == 0)
			go01s.GetComponent<TextMesh>().renderer.material.color = Color.red;
		go01s.GetComponent<TextMesh>().text = PlayerPrefs.GetInt("s01", 0).ToString();
		if (nScoreRank == 1)
			go02s.GetComponent<TextMesh>().renderer.material.color = Color.red;
		go02s.GetComponent<TextMesh>().text = PlayerPrefs.GetInt("s02", 0).ToString();
		if (nScoreRank == 2)
			go03s.GetComponent<TextMesh>().renderer.material.color = Color.red;
		go03s.GetComponent<TextMesh>().text = PlayerPrefs.GetInt("s03", 0).ToString();
		if (nScoreRank == 3)
			go04s.GetComponent<TextMesh>().renderer.material.color = Color.red;
		go04s.GetComponent<TextMesh>().text = PlayerPrefs.GetInt("s04", 0).ToString();
		if (nScoreRank == 4)
			go05s.GetComponent<TextMesh>().renderer.material.color = Color.red;
		go05s.GetComponent<TextMesh>().text = PlayerPrefs.GetInt("s05", 0).ToString();
		if (nScoreRank == 5)
			go06s.GetComponent<TextMesh>().renderer.material.color = Color.red;
		go06s.GetComponent<TextMesh>().text = PlayerPrefs.GetInt("s06", 0).ToString();
		if (nScoreRank == 6)
			go07s.GetComponent<TextMesh>().renderer.material.color = Color.red;
		go07s.GetComponent<TextMesh>().text = PlayerPrefs.GetInt("s07", 0).ToString();
		if (nScoreRank == 7)
			go08s.GetComponent<TextMesh>().renderer.material.color = Color.red;
		go08s.GetComponent<TextMesh>().text = PlayerPrefs.GetInt("s08", 0).ToString();
		if (nScoreRank == 8)
			go09s.GetComponent<TextMesh>().renderer.material.color = Color.red;
		go09s.GetComponent<TextMesh>().text = PlayerPrefs.GetInt("s09", 0).ToString();
		if (nScoreRank == 9)
			go10s.GetComponent<TextMesh>().renderer.material.color = Color.red;
		go10s.GetComponent<TextMesh>().text = PlayerPrefs.GetInt("s10", 0).ToString();

		GameObject[] goResultsText = GameObject.FindGameObjectsWithTag("ResultScoreText"); 
		foreach (GameObject go in goResultsText)
		{
			go.renderer.enabled = true;
		}

		GameObject goResultScore = GameObject.Find("FinalScore");
		GameObject goResultPeopleSaved = GameObject.Find("CitizensSaved");
		GameObject goResultFiresExtinguished = GameObject.Find("FiresExtinguished");
		goResultScore.GetComponent<TextMesh>().text = nPlayerScore.ToString();
		goResultPeopleSaved.GetComponent<TextMesh>().text = nPeopleSaved.ToString();
		goResultFiresExtinguished.GetComponent<TextMesh>().text = nFiresPutOut.ToString();

		goResultScore.renderer.enabled = true;
		goResultPeopleSaved.renderer.enabled = true;
		goResultFiresExtinguished.renderer.enabled = true;
	}

	// This function is copied from Unity because changing the height of the buttons changes the size of the touchable object.  ¬_¬
	bool Button (Texture2D background, Texture2D btnTexture, Rect drawRect, bool bActive, string content, TextAnchor anchor = TextAnchor.MiddleCenter, Color? textColor = null)
	{
		// Draws two buttons on the same rectangle. The first, with the texture, supplies the click
		// result, and the second only draws the text over it. GUI.enabled and the skin's button
		// background are restored afterwards.
		GUI.enabled = bActive;
		if (background != null)
		{
			GUI.skin.button.normal.background = background;
		}
		GUI.skin.button.alignment = anchor;
		bool clicked = false;
		
		GUI.skin.button.normal.textColor = textColor.HasValue ? (Color)textColor : Color.black;
		clicked = GUI.Button(drawRect, btnTexture);
		GUI.skin.button.normal.background = null;
		GUI.Button(drawRect, content);
		GUI.enabled = true;
		return clicked;
	}

	/// <summary>
	/// Passes purchased keys on to the key bar.
	/// </summary>
	internal void PurchaseKeys(int _iAmount)
	{
		cKeyBar.PurchasedKeys(_iAmount);
	}

	/// <summary>
	/// ***********************************************************************************************************
	/// *** VARS
	/// ***********************************************************************************************************
	/// </summary>
	/// 
	public float fFiretruckSpeed = 5;
	/// <summary>
	/// Arrival tolerance in world units for UpdateTruckPositions, widened at low frame rates.
	/// </summary>
	public float fAllowableDistanceFromWaypoint = 0.15f;
	/// <summary>
	/// Seconds between the loss and the game over screen.
	/// </summary>
	public float fPauseTimeAfterLose = 3;
	/// <summary>
	/// Truck points spent per truck in UpdateFirefightingPhase.
	/// </summary>
	public int nFiretruckCost = 3;
	private float fBlockHeight;
	private float fBlockWidth;
	
	// Player Prefs
	TCityBlock[,] arrGameMap = new TCityBlock[4, 4];
    /// <summary>
    /// Points at arrGameMap itself once SetFormerMapTracking has run.
    /// </summary>
    TCityBlock[,] arrGameMapHpTracking = new TCityBlock[4, 4];

	TInventory	tPlayerInventory = new TInventory();

	/// <summary>
	/// null when no truck is selected.
	/// </summary>
	TFiretruck tSelectedFiretruck;
	
	List<TFiretruck> lFiretrucks;
	
	/// <summary>
	/// Its default value is 0, which is SHOWAD, until Start assigns a phase.
	/// </summary>
	eTurnPhase eCurrPhase;

	/// <summary>
	/// Zero-based round number; the HUD shows nTurnCount + 1.
	/// </summary>
	public int	nTurnCount;
	public int nPlayerScore;
	public int nFiresPutOut;
	public int nPeopleSaved;
	private int iTurnsSinceSavedVictim;
	private int iSmallFiresPutOut;
	private int iLargeFiresPutOut;
	private int iNumTurnRolls;
	private int iNumFires;
	private int iSavedInARow;
	private bool bSavedVictimThisRound;
	
	bool bPaused;
	
	// Pathing
	private Dictionary<AutoWayPoint, TPlannerNode> lCreated = new Dictionary<AutoWayPoint, TPlannerNode>();
	/// <summary>
	/// Queue and visited map for FindPath, kept as fields between searches.
	/// </summary>
	private Queue<TPlannerNode> qPlannerNodes = new Queue<TPlannerNode>();
	private AutoWayPoint tGoalWaypoint;
	
	// victim
	private GameObject goVictim;
	/// <summary>
	/// (-1, -1) means no victim is on the map.
	/// </summary>
	private Vector2 v2VictimCoordinate;
	bool bVictimPlaced;
	
	internal int nVictimsRescued;
	
	// dice
	TDie[] tDieSet = new TDie[7];
	/// <summary>
	/// Counts rolls in the current dice phase. A die's nRoundLocked is compared with it to tell
	/// locks from this roll from older ones.
	/// </summary>
	int nDieRollCount;
	bool bAllDieLocked;
	bool bDieLockedThisRound;
    bool bDiceAreRolling;
    float fDiceStopAnimDelay;

	internal int NumDie
	{
		get
		{
			return nNumDie;
		}
	}
	/// <summary>
	/// Number of dice in use, at most the seven slots of tDieSet.
	/// </summary>
	internal int nNumDie;
	
	// gameover
	bool bLost;
	bool bGameOver;
	int  nGameOverPhase;
	float fTimeSinceLose;
	private GameObject goFireman;
	private GameObject goGameOverPlane;
	private GameObject goChoicePlane;
	private GameObject goAdsPlane;
	private GameObject goTrialOverPlane;
	
	/// <summary>
	/// Block coordinates of the label shown by a city tap.
	/// </summary>
	private int[] nBuildingInfoCoords = new int[2];
	private GameObject goBuildingInfo;
	private float fBuildingInfoFadeTimer = 0;
	
	// score
	private List<TScoreObject> lPoints = new List<TScoreObject>();
	
	// Browser Leaderboard
	private iXHighScoreBinding iXHighScore;
	private List<Score> lHighScores = new List<Score>();
	
	// Local High Scores
	private List<int> lLocalHighScores = new List<int>();
	
	private int nPersonalHighScore = 0;
	private bool bDisplayLeaderboard;
	private bool bFetchedLeaderboard;
	
	private string szPlayerName = string.Empty;
	private string szHighScoreNames = string.Empty;
	private string szHighScoreScores = string.Empty;
	private bool bTextFieldHasFocus;

	/// <summary>
	/// Static, so it is shared by every instance and read through PointsQueued.
	/// </summary>
	private static int nPointsQueued = 0;

	public int PointsQueued {
		get {
			return MainGameScript.nPointsQueued;
		}
		set {
			MainGameScript.nPointsQueued = value;
		}
	}
	
	private bool bAcceptInputForMovement = false;
	
	// Touch controls
	private bool bMouseState = false;
	private bool bMouseStatePrevFrame = false;

    private bool bAllowFirefightingInputOverride = true;
	
	// HUD
	private GameObject goHUDGroup;
	private GameObject goHUDMovement;
	private GameObject goHUDLadder;
	private GameObject goHUDWater;
	private GameObject goRollButton;
	private GameObject goPlayButton;
	private GameObject goDoneButton;
	private GameObject goShopBtn;
	private GameObject goKeyBtn;
	private GameObject[] goTruckButtons;
	
	private GameObject goRoundCounter;
	
	// Gui
	private TextMesh tmScore;
	private TextMesh tmRound;
	private Animation animGasNumber;
	private Animation animWaterNumber;
	private Animation animLadderNumber;
	private TextMesh tmGas;
	private TextMesh tmWater;
	private TextMesh tmLadder;
	
	// Helicopter
	private GameObject goHelicopter;
	private float fHeliTimer;
	private bool bHelicopterUsed;
	/// <summary>
	/// HP the helicopter removes from each block. It is 5 while the helicopter flies in and set to
	/// 0 after its drop.
	/// </summary>
	private int nHeliStrength;
	
	// HUD
	private float fHUDThisFrameZ;
	private float fHUDPrevFrameZ;
	/// <summary>
	/// Set by UpdateFirePhase to force the HUD button swap on the next frame.
	/// </summary>
	private bool bUpdateHUD;
	
	// Rate page popup
	private int nGameCompletionCount;
	private bool bRateWindowShowing;
	private bool bTrialOver;
	
	/// <summary>
	/// Seconds into the FIRE phase; the fire logic runs once this passes 2.
	/// </summary>
	private float fRoundFade;
	
	private bool bSafeCityScoreSpawned;
	
	// GameOver stuff.
	private Vector3 v3Helipos;
	private Vector3 v3HUDpos;

	// helpful helpers.
	private Vector3 v3prefabWaterpos;
	private Vector3 v3prefabSmallWaterpos;
	private Vector3 v3prefabBuildingInfo;
	private Vector3 v3prefabVictim;
	private Vector2 v2AllowableFireSpawnArea;
	private Vector3 v3prefabSmallFire;
	private Vector3 v3prefabLargeFire;
	
	// Tutorials
	internal int BitFieldTutorial;
	private List<int> nQueuedTutorials = new List<int>();
	/// <summary>
	/// Set by DoTutorial while a tutorial screen shows; it blocks board taps other than Skip.
	/// </summary>
	internal bool bTutorialUp;
	/// <summary>
	/// When true, Update turns it into a single faked tap for one frame and clears it.
	/// </summary>
	internal bool bInputOverride;
	private bool bResultsMovedIn;
	private float fTimeSpentInTutorial;
	private GameObject goTutorialWater;
	private bool bWaterTutorial;
	private float fTutorialTimeSinceSavedVictim;
	/// <summary>
	/// Tutorial 10 waits for this to be true.
	/// </summary>
	internal bool bFirstNewspaperGenerated;

	// Game Enhancements
	private List<AutoWayPoint> listBuildingPoints;
	private GameObject goSkipButton;
	/// <summary>
	/// Trucks parked at the firestation, counted up on arrival there and down on leaving.
	/// </summary>
	private int nNumTrucksAtFirestation;
	private bool bSliderVisible;
	/// <summary>
	/// Set by the Done check when something useful is left. It shows the actions-left popup and
	/// blocks board taps until a popup button clears it.
	/// </summary>
	private bool bAvailableActions;
	private bool bForceRoundOver;
	/// <summary>
	/// Set by tutorial steps after the first spray and the first rescue. MakeTutorialNineHappen,
	/// tutorial 11 and Skip clear it.
	/// </summary>
	private bool bDisableInput;
	private KeyBar cKeyBar = null;
	private StoreMenu cStoreMenu = null;

    /// <summary>
    /// Set when a key unlocks a die and cleared by the next roll; while set, UpdateDicePhase keeps
    /// the roll button usable.
    /// </summary>
    private bool bUnlocked = false;
	private bool bRatePopUpShowing = false;
	
	// Update popup
	private bool bQueryingFeaturedApp;
	private float fTimeInAdPhase;
	private float fTimeWaitForAd;

}
