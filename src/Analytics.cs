using UnityEngine;

/// <summary>
/// All state is static, so every Analytics instance reads and writes the same counters through these
/// properties.
/// </summary>
public class Analytics : MonoBehaviour
{
	internal static Analytics Instance;

	// Datamine variables
	static bool bNewPlayer;					// Is this the first time the player has played?
	static bool bGameStarted;				// Is the tutorial complete and is the game running?
	static int nGamesPlayed;				// How many times has the player played during this session?
	static int nSkipButtonPressed;			// Player has skipped the first tutorial(New Player)
	static int nKeysEarned;					// Player has X amount of keys, has not spent them yet(New Player)
	static int nKeysUsed;					// Player has spent X amount of keys
	static int nKeyPurchaseMenuViewed;		// Player has entered the In-App purchase menu for getting more keys(New Player)
	static float fTimePlayed;				// How long has the player been playing during this session?
	static bool bSessionEnded = false;
	
	public bool SessionEnded{ get { return bSessionEnded; } set {bSessionEnded = value;}}
	public bool NewPlayer{ get { return bNewPlayer; } set {bNewPlayer = value;}}
	public int GamesPlayed{ get { return nGamesPlayed; } set {nGamesPlayed = value;}}
	public int SkipButtonPressed{ get { return nSkipButtonPressed; } set {nSkipButtonPressed = value;}}
	public int KeysEarned{ get { return nKeysEarned; } set {nKeysEarned= value;}}
	public int KeysUsed{ get { return nKeysUsed; } set {nKeysUsed = value;}}
	public int KeyPurchaseMenuViewed{ get { return nKeyPurchaseMenuViewed; } set {nKeyPurchaseMenuViewed = value;}}
	public float TimePlayed{ get { return fTimePlayed; } set {fTimePlayed = value;}}

	/// <summary>
	/// Alternates between two pauses: the first reports the session and marks it ended, the next
	/// zeroes the counters without sending anything.
	/// </summary>
	void OnApplicationPause()
	{
		// Games played is only zeroed here, so the first report carries the count built up since
		// launch.
		if(bSessionEnded)
		{
			nGamesPlayed = 0;
			fTimePlayed = 0.0f;
			bSessionEnded = false;
			return;
		}

		if(!bNewPlayer)
		{	
			Lumos.Event("Games played per session", nGamesPlayed);
		}
		else
		{
			Lumos.Event("New Player: Skip button pressed", nSkipButtonPressed);
			Lumos.Event("New Player: Games played per session", nGamesPlayed);
		}

		// Seconds to minutes, e.g. 90 seconds is reported as 1.5.
		Lumos.Event("Time played(in minutes)", fTimePlayed / 60.0f);
		fTimePlayed = 0.0f;
		// Later reports use the non-new-player event names.
		bNewPlayer = false;

		bSessionEnded = true;
	}

	public bool IsNewPlayer() { return bNewPlayer; }

	public bool GameHasBeenStarted() { return bGameStarted; }

	public void GameStarted()
	{
		bGameStarted = true;
		nGamesPlayed++;
	}

	public void GameCompleted() { bGameStarted = false; }

	public void NewPlayerHitSkipButton() { nSkipButtonPressed++; }

	public void KeyEarned() { nKeysEarned++; }

	public void KeyUsed() { nKeysUsed++; }

	public void PurchaseKeysButtonHit() { nKeyPurchaseMenuViewed++; }

	// Use this for initialization
	void Awake()
	{
		// Only the first instance survives scene loads, as with OpenFeintController.
		if(Instance != null)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(this);

		// Check the PlayerPrefs data to see if the player has played before
		int nFirstTime = PlayerPrefs.GetInt("IsThisTheFirstTimeTheGameHasBeenRan",-1);
		// The -1 default means the key has never been written on this device.
		if(nFirstTime == -1)
		{
			// PlayerPrefs doesn't know about this player, assume it's a fresh installation
			bNewPlayer = true;
			Lumos.Event("New player started game");
		}
		else
		{
			bNewPlayer = false;
		}
		
		// Written on every launch so that only the first run counts as a new player.
		PlayerPrefs.SetInt("IsThisTheFirstTimeTheGameHasBeenRan", 1);
		PlayerPrefs.Save();

		fTimePlayed = 0.0f;
	}
	
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Adds frame time in seconds.
		fTimePlayed += Time.deltaTime;
	}
}
