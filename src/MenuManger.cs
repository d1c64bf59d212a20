/*
 * Runs the main menu scene. On Awake it reads a stored PlayerPrefs value to decide whether the
 * full version is unlocked; if it is not, it asks TapJoy for a featured-app ad while a "White"
 * overlay covers the menu. Each Update polls that request with a five-second timeout. It also
 * waits for the three MenuMoving panels to stop before loading the options, and turns clicks into
 * raycasts whose hit object name picks a menu action. Static fields such as loadtogame and
 * bHasViewedAd outlive a scene reload, so a later visit can skip the ad or jump straight to
 * gameplay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Awake sets these flags and other scripts read them; HeroPointScaleFactor multiplies the progress
/// each newspaper adds in Newspaper.FadeOut.
/// </summary>
internal static class Version
{
	public static bool FullVersion = false;
	public static int HeroPointScaleFactor = 1;
};

public class MenuManger : MonoBehaviour {
    public static string szWebAddress = string.Empty;
	
	/// <summary>
	/// Static, so it survives reloading the menu scene; once true, Awake hides the overlay and does
	/// not query an ad again.
	/// </summary>
	private static bool bHasViewedAd;
	private static bool bHasGameBeenRan;
	
	/// <summary>
	/// A negative value means idle. Update counts it up from 0 after an ad is shown or fails, and
	/// once it passes 1.5 seconds it shows the service prompt and resets it to -1.
	/// </summary>
	private float fTimeSinceDisplayAdCalled = -1f;
	
	public GUISkin gSkin;
	
	public Texture2D ttBackground_OF;
	public Texture2D ttBackground_GC;
	/// <summary>
	/// Start and the Next/Prev handlers index this array with nTutorialCount in the range 0 to 2,
	/// so it needs at least three textures.
	/// </summary>
	public Texture2D[] ttTutorialScreens;
	public Font fntSize32;
	
	private int nTutorialCount;
	
	internal bool bGameSaved;
	private iXHighScoreBinding iXHighScore;
	
	private float fTimeSpent;
	
	/// <summary>
	/// Seconds spent waiting for the featured-app reply; past 5 the wait is abandoned.
	/// </summary>
	private float fTimeWaitingForAd;
	private bool bQueryingFeaturedApp;
	
	/// <summary>
	/// Set by the Options tap; Update loads the options only after all three movers report they
	/// have stopped.
	/// </summary>
	internal bool bSwitching = false;
	
	internal static GameObject titleSmoke1;
	internal static GameObject titleSmoke2;
	internal static GameObject titleSmoke3;
	
	private bool bMouseState;
	private bool bMouseStatePrevFrame;
	
	/// <summary>
	/// Bit 0 chooses the on or off texture of the options menu's tutorial indicator.
	/// </summary>
	private int BitFieldTutorial;
	
	private bool bDisableInput;
	
	private MenuMoving LogoMover;
    private MenuMoving CityMover;
    private MenuMoving ButtonMover;
	
	
	private void Awake()
	{
		// Only an exact stored value of 65535 unlocks the full version; the default is used when
		// the key is missing, so a fresh install is never full.
		Version.FullVersion = PlayerPrefs.GetInt("AccessCode", 61729) == 65535;
		
		if(Version.FullVersion)
		{
			Version.HeroPointScaleFactor = 2;
			// Alpha 0 hides the lock icon, and FadeInMenu then leaves it untouched in the full
			// version.
			GameObject.Find("MenuLockIcon").renderer.material.color = new Color(1,1,1,0);
		}
		titleSmoke1 = GameObject.Find("FireLargeSmoke1");
		titleSmoke2 = GameObject.Find("FireLargeSmoke2");
		titleSmoke3 = GameObject.Find("FireLargeSmoke3");
		
		szWebAddress = "http://fullversion.example/get";
		
		// Init must run before GetFeaturedApp below.
		TapJoy.Instance.Init();
		
		//Only query featured app if no one has tapped the OK button in the viewing 
		if (bHasViewedAd == true)
		{
			bQueryingFeaturedApp = false;
			GameObject.Find("White").renderer.enabled = false;
			GameObject.Find("White").collider.enabled = false;
			
		}
		else if(!Version.FullVersion)
		{
			// While the overlay's collider is on, menu clicks hit "White", which matches no case
			// in ProcessTouchInput, so the menu stays inert until Update clears it.
			TapJoy.Instance.GetFeaturedApp();
			bQueryingFeaturedApp = true;
			
			GameObject.Find("White").renderer.enabled = true;   
			GameObject.Find("White").collider.enabled = true;
		}
	}

	void OnEnable()
	{
		// The coroutine waits one second before showing the service prompt.
		StartCoroutine(ServicePromptPopup());
		
		StartCoroutine(RSSFeedReader.Instance.ReadFromStream());
		
		LogoMover = GameObject.Find("MenuLogo").GetComponent<MenuMoving>();
		CityMover = GameObject.Find("MenuCity").GetComponent<MenuMoving>();
		ButtonMover = GameObject.Find("ButtonContainer").GetComponent<MenuMoving>();
	}
	
	private void Start()
	{
		// When set, by New Game or SetLoadGame, Start hands off to Global.LoadGameplay and skips
		// all menu setup.
		if(loadtogame)
		{
			GameObject.Find("Global Manager").GetComponent<Global>().LoadGameplay();
			return;
		}
		
		LogoMover = GameObject.Find("MenuLogo").GetComponent<MenuMoving>();
		CityMover = GameObject.Find("MenuCity").GetComponent<MenuMoving>();
        ButtonMover = GameObject.Find("ButtonContainer").GetComponent<MenuMoving>();
		
		GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_BG, 1, 255, true);
		
		// Reads with a default of 1 and writes it back, so the key always exists afterwards.
		BitFieldTutorial = PlayerPrefs.GetInt("Tutorial", 1);
		PlayerPrefs.SetInt("Tutorial", BitFieldTutorial);
		
		if(!bGameSaved)
		{
			DisableResumeGame();
		}
		
		GameObject.Find("Tutorial").renderer.material.mainTexture = ttTutorialScreens[0];
		nTutorialCount = 0;
		
		fTimeSpent = 0;
		
		bSwitching = false;
	}

	private void Update()
	{
		if(!Version.FullVersion)
		{
			if(fTimeSinceDisplayAdCalled >= 0f)
			{
				fTimeSinceDisplayAdCalled += Time.deltaTime;
			}
			if(fTimeSinceDisplayAdCalled > 1.5f)
			{
				Global.ServicePrompt();
				GameObject.Find("White").renderer.enabled = false;
				GameObject.Find("White").collider.enabled = false;
				fTimeSinceDisplayAdCalled = -1f;
			}
			
			
			if(bQueryingFeaturedApp)
			{
				fTimeWaitingForAd += Time.deltaTime;
				
				bool bSuccess = false;
				bool bFailure = false;
				
				//Do the ageng test every tenth frame 
				if(Time.frameCount % 10 == 0)
				{
					bSuccess = TapJoy.Instance.DidReceiveFeaturedAppData();
					bFailure = TapJoy.Instance.DidFeaturedAppRequestFail();
				}
				
				// The timeout is tested first, so after 5 seconds the request is dropped even if
				// data arrived on the same frame.
				if(fTimeWaitingForAd > 5)
				{
					bHasViewedAd = true;
					bQueryingFeaturedApp = false;
					GameObject.Find("White").renderer.enabled = false;
					GameObject.Find("White").collider.enabled = false;
					fTimeWaitingForAd = 0;
				}
				else if(bSuccess)
				{
					TapJoy.Instance.ShowFeaturedAppFullscreenAd();
					
					bQueryingFeaturedApp = false;
					// Starting at 0 arms the 1.5-second countdown above, which shows the service
					// prompt and removes the overlay.
					fTimeSinceDisplayAdCalled = 0;
					fTimeWaitingForAd  = 0;
					bHasViewedAd = true;
				}
				else if(bFailure)
				{
					Debug.Log("Get Featured App failed");
					bQueryingFeaturedApp = false;
					
					fTimeSinceDisplayAdCalled = 0;
					fTimeWaitingForAd  = 0;
					bHasViewedAd = true;
				}
			}
		}
		
		fTimeSpent += Time.deltaTime;
		
		if(bSwitching && !LogoMover.bObjectMoving && !CityMover.bObjectMoving && !ButtonMover.bObjectMoving)
		{
			bSwitching = false;
			GameObject.Find("Global Manager").GetComponent<Global>().LoadOptions();
		}
		
		if(Input.GetKeyDown(KeyCode.Escape))
			Application.Quit();
		
		// Whenever the tutorial is hidden it rewinds to the first screen, so Rules always reopens
		// at page 0.
		if(!GameObject.Find("Tutorial").renderer.enabled)
		{
			nTutorialCount = 0;
			GameObject.Find("Tutorial").renderer.material.mainTexture = ttTutorialScreens[nTutorialCount];
		}
		
		ProcessTouchInput();
	}
	
	private static bool loadtogame = false;
	public void SetLoadGame(bool b)
	{
		loadtogame = b;
	}
	
	public void SetGameSaved(bool b)
	{
		bGameSaved = b;
	}
	
	private static Dictionary<string, int> ax;
	
	private void ProcessTouchInput()
	{
		if(bDisableInput)
			return;
		
		// Stores last frame's state so that only a rising edge counts as a tap.
		bMouseStatePrevFrame = bMouseState;
		
		bMouseState = Input.GetMouseButtonDown(0);
		
		if(bMouseState && !bMouseStatePrevFrame)
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit))
			{
				GameObject g = hit.collider.gameObject;
				switch(g.name)
				{
				case "NewGame":
					GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_MENU_CLICK,1,255,false);
					
					PlayerPrefs.SetString("prefsWritten", "false");
					
					Lumos.Event("Main Menu -> New Game");
					Lumos.Event("Time spent in Main Menu",fTimeSpent);
					
					Vector3 v = GameObject.Find("Background").transform.position;
					v.y = 8.0f;
					GameObject.Find("Background").transform.position = v;
								
					loadtogame = true;
					
					if(Analytics.Instance.GameHasBeenStarted())
					{
						Analytics.Instance.GameCompleted();
					}
					
					Analytics.Instance.GameStarted();
					
					// loadtogame was set above, so Start on the reloaded scene goes straight to
					// gameplay.
					Application.LoadLevel("Fire and Dice"); break;
				case "Resume":
					if(bGameSaved)
					{
						GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_MENU_CLICK,1,255,false);
						Lumos.Event("Time spent in Main Menu",fTimeSpent);
						Lumos.Event("Main Menu -> Resume Game");
						GameObject.Find("Global Manager").GetComponent<Global>().MenuToGame();
					}
					break;
				case "Leaderboards": 
					GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_MENU_CLICK,1,255,false);
					Lumos.Event("Leaderboards");
					OpenFeintController.openFeint.LaunchLeaderboards();
					break;
				case "Achievements": 
					GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_MENU_CLICK,1,255,false);
					
					Lumos.Event("Achievements");
					
					if(Version.FullVersion == true)
					{
						OpenFeintController.openFeint.LaunchAchievements();
					}
					else
					{
					   	DisableInput();
						// Input stays off until the prompt calls EnableInput back.
						FullVersionPrompt.EnableScript(EnableInput);
					}
					
					break;
				case "Rules": 
					GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_MENU_CLICK,1,255,false);
					
					Lumos.Event("Main Menu -> Rules");
					
					EnableRules();
					break;
				case "MenuOptions":
					// Taps are ignored while any panel is still sliding, so a second tap cannot
					// restart the transition midway.
					if(LogoMover.bObjectMoving || CityMover.bObjectMoving || ButtonMover.bObjectMoving)
						return;
					
					titleSmoke1.active = false;
					titleSmoke2.active = false;
					titleSmoke3.active = false;
					
					if(Global.selectedService == Global.SelectedService.GameCenter)
					{
						ChangeServiceButton("GC");
					}
					if(Global.selectedService == Global.SelectedService.OpenFeint)
					{
						ChangeServiceButton("OF");
					}
					
					GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_WOOSH,1,255,false);
					bSwitching = true;
					CityMover.MoveToEnd();
					ButtonMover.MoveToEnd();
					LogoMover.MoveToEnd();
					
					// Reads bit 0 of the tutorial field: if it is set, the indicator shows the on
					// texture, otherwise the off texture.
					GameObject.Find("TutorialIndicator").renderer.material.mainTexture = 
						(BitFieldTutorial & 0x1) == 1 ? GameObject.Find("OptionsManager").GetComponent<OptionsMenu>().ttOnButton : GameObject.Find("OptionsManager").GetComponent<OptionsMenu>().ttOffButton;
					
					Lumos.Event("Time spent in Main Menu",fTimeSpent);
				    Lumos.Event("Main Menu -> Options");
					break;
				case "Share" :
					Lumos.Event("Main Menu -> Share");
					break;
					case "SendFeedback" :
				{
					MenuMoving m1 = GameObject.Find("MenuFeedbackGUI").GetComponent<MenuMoving>();
					MenuMoving m2 = GameObject.Find("MenuLogoImage").GetComponent<MenuMoving>();
					MenuMoving m3 = GameObject.Find("MenuFeed").GetComponent<MenuMoving>();
					
					// Both feed handlers refuse to start while either the main panels or the feed
					// panels are moving, so one transition never overlaps another.
					if(ButtonMover.bObjectMoving || LogoMover.bObjectMoving || CityMover.bObjectMoving)
					{
						return;
					}
					
				    if(m1.bObjectMoving || m2.bObjectMoving || m3.bObjectMoving)
						return;
					
					m1.MoveToEnd();
					m2.MoveToStart();
					m3.MoveToStart();
					
					break;
				}
				case "Menu_NewsFeed":
					{
						MenuMoving m1 = GameObject.Find("MenuFeedbackGUI").GetComponent<MenuMoving>();
						MenuMoving m2 = GameObject.Find("MenuLogoImage").GetComponent<MenuMoving>();
						MenuMoving m3 = GameObject.Find("MenuFeed").GetComponent<MenuMoving>();
						
						if(ButtonMover.bObjectMoving || LogoMover.bObjectMoving || CityMover.bObjectMoving)
						{
							return;
						}
						
					    if(m1.bObjectMoving || m2.bObjectMoving || m3.bObjectMoving)
							return;
						
						m1.MoveToStart();
						// Toggles rely on MenuMoving's last finished location, so repeated taps
						// alternate between the feed and the logo.
						m3.ToggleLocation();
						m2.ToggleLocation();
						
						break;
					}
				case "Next":
					// Increments first. For example, from 2 a Next tap makes it 3, which closes
					// the rules and resets it to 0, so the first screen is loaded.
					if((++nTutorialCount) >= 3)
					{
						DisableRules();
						nTutorialCount = 0;
					}
					
					GameObject.Find("Tutorial").renderer.material.mainTexture = ttTutorialScreens[nTutorialCount];
					break;
				case "Prev":
					// Clamped so Prev on the first screen stays at index 0.
					if((--nTutorialCount) < 0)
						nTutorialCount = 0;
					
					GameObject.Find("Tutorial").renderer.material.mainTexture = ttTutorialScreens[nTutorialCount];
					break;
				}
			}
		}
	}
	
	public void DisableInput()
	{
		bDisableInput = true;
	}
	
	public void EnableInput()
	{
		bDisableInput = false;
	}
	
	/// <summary>
	/// Moves the logo and city aside and turns on the tutorial's colliders, so Next and Prev become
	/// clickable.
	/// </summary>
	private void EnableRules()
	{	
	    LogoMover.MoveToEnd();
		CityMover.MoveToEnd();
	
		GameObject g = GameObject.Find("Tutorial");
		g.collider.enabled = true;
		g.renderer.enabled = true;
		Collider[] CollidersOnTutorialScreen = g.GetComponentsInChildren<Collider>();
		foreach (Collider c in CollidersOnTutorialScreen)
			c.enabled = true;
	}
	
	private void DisableRules()
	{	
	    LogoMover.MoveToStart();
		CityMover.MoveToStart();
	
		GameObject g = GameObject.Find("Tutorial");
		g.collider.enabled = false;
		g.renderer.enabled = false;
		Collider[] CollidersOnTutorialScreen = g.GetComponentsInChildren<Collider>();
		foreach (Collider c in CollidersOnTutorialScreen)
			c.enabled = false;
	}
	
	/// <summary>
	/// Without a save, the Resume button is greyed out and its colliders are disabled, so raycasts
	/// pass through it.
	/// </summary>
	private void DisableResumeGame()
	{
		GameObject g = GameObject.Find("Resume");
		Collider[] cs = g.GetComponentsInChildren<Collider>();
		foreach(Collider c in cs)
			c.enabled = false;
		Renderer[] rs = g.GetComponentsInChildren<Renderer>();
		foreach(Renderer r in rs)
			r.material.color = new Color(0.5f,0.5f,0.5f,1);
	}
	
	/// <summary>
	/// Draws twice at the same rectangle: the textured button supplies the tap result, and a
	/// second, background-free button lays the text on top. The shared skin background is cleared
	/// between the two draws.
	/// </summary>
	private bool Button(Texture2D background, Texture2D btnTexture, Rect drawRect, bool bActive, string content)
	{
		GUI.enabled = bActive;	
		
		if(background != null)
			GUI.skin.button.normal.background = background;
		
		bool didTap = GUI.Button(drawRect, btnTexture);
		GUI.skin.button.normal.background = null;
		
		GUI.Button(drawRect, content);
		
		GUI.enabled = true;
		
		return didTap;
	}
	
	IEnumerator ServicePromptPopup()
	{
		yield return new WaitForSeconds(1.0f);
		
		Global.ServicePrompt();
	}
	
	public void ChangeServiceButton(string s)
	{
		if(s == "OF")
		{
			GameObject.Find("OptionsButtons").renderer.material.mainTexture = ttBackground_OF;
		}
		else if(s == "GC")
		{
			GameObject.Find("OptionsButtons").renderer.material.mainTexture = ttBackground_GC;
		}
	}
	
	/// <summary>
	/// Raises alpha by deltaTime each frame, so going from 0 to 1 takes about one second. Only
	/// buttons1's alpha ends the loop; after that the logo slides in and the loading texts are
	/// hidden.
	/// </summary>
	public IEnumerator FadeInMenu()
	{
	   	GameObject buttons1 = GameObject.Find("MenuButtons");
        GameObject buttons2 = GameObject.Find("MenuMiniButtons");
        GameObject buttons3 = GameObject.Find("SendFeedback");
		GameObject MenuLockIcon = GameObject.Find("MenuLockIcon");
		
        while (buttons1.renderer.material.color.a < 1.0f )
        {
            buttons1.renderer.material.color = new Color(1, 1, 1, buttons1.renderer.material.color.a + Time.deltaTime);
            buttons2.renderer.material.color = new Color(1, 1, 1, buttons2.renderer.material.color.a + Time.deltaTime);
            buttons3.renderer.material.color = new Color(1, 1, 1,  buttons3.renderer.material.color.a + Time.deltaTime);
		
			if(!Version.FullVersion)
			{
				MenuLockIcon.renderer.material.color = new Color(1, 1, 1, MenuLockIcon.renderer.material.color.a + Time.deltaTime);
			}
		
            yield return null;
        }

        LogoMover.MoveToStart();

        GameObject.Find("LoadingText").renderer.enabled = false;
        GameObject.Find("LoadingText2").renderer.enabled = false;
	}
}
