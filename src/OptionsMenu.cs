/*
 * Drives the options screen. Each frame, Update repaints the on/off indicators, passes new clicks
 * to ProcessTouchInput and watches Escape; ProcessTouchInput casts a ray and acts on the name of
 * the object it hits. Leaving sends the three MenuMoving objects back to their start, and
 * bSwitching holds the main-menu load until none of them is moving. Opening the credits sets
 * bCredits, which stops menu input in Update and lets OnGUI scroll two text boxes upward until
 * Escape or a later tap closes them. nFrameStart keeps a click from being acted on in the frame
 * that opened the screen or the credits, or in the frame after it.
 */
using UnityEngine;

public class OptionsMenu : MonoBehaviour {
	
	/// <summary>
	/// ProcessTouchInput copies the old state into bMouseStatePrevFrame before reading the new one,
	/// so a click counts only when the previous frame had none.
	/// </summary>
	private bool bMouseState;
	private bool bMouseStatePrevFrame;
	
	/// <summary>
	/// Only bit 0 is read. A click on the tutorial button writes back 0 or 1 and stores it under
	/// the "Tutorial" key.
	/// </summary>
	private int BitFieldTutorial;
	
	private bool bCredits;
	private TextMesh tmTutorial;
	
	public GUISkin gSkin;
	public Texture2D ttCreditsBG;
	public Texture2D ttOnButton;
	public Texture2D ttOffButton;
	public Material matBlackFont;
	public Material matWhitekFont;
	
	public Font fntLargeFont;
	public Font fntRegularFont;
	
	/// <summary>
	/// Added up every frame that Update gets past the switch check, and passed to Lumos.Event when
	/// the player leaves by Back or Escape.
	/// </summary>
	private float fTimeSpentInMenu;
	/// <summary>
	/// Counts only while the credits show, and is reset to 0 on each close.
	/// </summary>
	private float fTimeSpentViewingCredits;
	
	private MenuMoving LogoMover;
	private MenuMoving CityMover;
	private MenuMoving ButtonMover;
	
	/// <summary>
	/// Grows by 2 per second while the credits show. OnGUI moves both boxes up 40 pixels per unit,
	/// which is 80 pixels per second.
	/// </summary>
	private float fCreditsOffset;
	
	internal bool b1coDone;
	internal bool b2coDone;
	internal bool b3coDone;
	
	/// <summary>
	/// Set by Back or Escape once the movers start home. Update loads the main menu only after it
	/// sees all three movers stopped.
	/// </summary>
	internal bool bSwitching;
	
	private string szLargeCredits = "BraroNex\nStudios";
	
	private string szCredits = "Executive Producers" +				 				
					 				 "\nAlex Carter" +
					 				 "\nJordan Blake" +
					 
	 				 				 	"\n\nProducer" +
					 				 "\nFrankie Ellis" +
					 
					 				 "\n\nGame Designer" +
					 				 "\nCasey Reed" +
					 
					 				 "\n\nProgrammer" +
					 				 "\nTaylor 'Turbo' Quinn" +
					 				 "\nRobin Hale" +
					 				 "\nAvery Lane" +
					 				 
					 				 "\n\nArtists" +
					 				 "\nDrew 'The Brush' Foster" +
					 				 "\nJamie Parker" +
					 				 "\nRiley Stone" +
					 
					 				 "\n\nSound Design" +
					 				 "\nCameron 'Echo' Brooks" +
					 
					 				 "\n\nMarketing"+
					 				 "\nSam Whitfield" +
					 
					 				 "\n\nWeb Development" +
					 				 "\nPat Monroe" +
					 				 
					 				 "\n\n\nSPECIAL THANKS TO OUR FRIENDS AND FAMILY" +
					 				 "\nFOR THE LOVE AND SUPPORT DURING THE MAKING OF" +
					 				 "\nFIRE AND DICE!" +
					 
					 				 "\n\nWe'd also like to thank:" +
					 				 "\nDana Price" +
					 				 "\nKelly Vaughn" +
					 				 "\nLee Warren" +
					 				 "\nChris Dalton" +
					 				 "\nJesse Holt" +
					 				 "\nTerry Marsh" +
					 				 "\nSkyler Dean" +
					 				 "\nKim Porter" +
					 				 "\nReese Carver" +
					 				 "\nLogan Pike" +
					 				 "\nShawn Tate" +
					 				 "\nQuinn Harlow" +
					 				 "\nDevon Ashby";
	
	/// <summary>
	/// Clicks count only when Time.frameCount &gt; nFrameStart + 1. If this is set at frame 100,
	/// the first click acted on is at frame 102.
	/// </summary>
	int nFrameStart = -1;
	
	/// <summary>
	/// Starts the looping background sound, caches the three movers, records the start frame and
	/// reads the saved tutorial flag.
	/// </summary>
	void Start()
	{	
		GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_BG,1f,255,true);
		GameObject.Find("TutorialIndicator").renderer.material.mainTexture = ((BitFieldTutorial & 1) == 1) ? ttOnButton : ttOffButton;
		LogoMover = GameObject.Find("MenuLogo").GetComponent<MenuMoving>();
		CityMover = GameObject.Find("MenuCity").GetComponent<MenuMoving>();
		ButtonMover = GameObject.Find("ButtonContainer").GetComponent<MenuMoving>();
		
		nFrameStart = Time.frameCount;
		
		// PlayerPrefs.GetInt returns 0 when no key is stored, so a first run shows the tutorial as
		// off.
		BitFieldTutorial = PlayerPrefs.GetInt("Tutorial");
		
		bCredits = false;
	}
	
	void Update()
	{
		// A pending switch-back is finished here, before anything else runs: the flags are
		// cleared, the main menu is loaded and the rest of the frame is skipped.
		if(bSwitching && !ButtonMover.bObjectMoving && !CityMover.bObjectMoving && !LogoMover.bObjectMoving)
		{
			
			b1coDone = false;
			b2coDone = false;
			b3coDone = false;
			
			bSwitching = false;
			
			GameObject.Find("Global Manager").GetComponent<Global>().LoadMenu();
		
			return;
		}
		
		fTimeSpentInMenu += Time.deltaTime;
		
		// While the credits show, the indicators and menu buttons are not serviced. Only the
		// credit timer, the scroll offset and Escape are handled.
		if(!bCredits)
		{
			// Repainted every frame, so a toggle made in ProcessTouchInput shows on the next
			// frame.
			GameObject.Find("TutorialIndicator").renderer.material.mainTexture = ((BitFieldTutorial & 1) == 1) ? ttOnButton : ttOffButton;
			GameObject.Find("SoundIndicator").renderer.material.mainTexture = GameObject.Find("SoundManager").GetComponent<AudioManager>().IsSoundEnabled() ? ttOnButton : ttOffButton;
			
			ProcessTouchInput();
			
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				
				// Ignore clicking the button because it is moving
				if(LogoMover.bObjectMoving || CityMover.bObjectMoving || ButtonMover.bObjectMoving)
					return;
				
				GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_WOOSH,1f,255,false);
				
				Lumos.Event("Time spent in Credits", fTimeSpentInMenu);

				Lumos.Event("Options -> Main Menu");
				
				// Only starts the movers. The load happens in a later Update, once all three have
				// stopped.
				bSwitching = true;
				
				LogoMover.MoveToStart();
				CityMover.MoveToStart();
				ButtonMover.MoveToStart();
			}
		}
		else // Credits
		{	
			fTimeSpentViewingCredits += Time.deltaTime;
			
			fCreditsOffset += Time.deltaTime * 2f;
			
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				Lumos.Event("Time spent viewing credits", fTimeSpentViewingCredits);
				fTimeSpentViewingCredits = 0;
				fCreditsOffset = 0;
				bCredits = false;
				// Undoes the 5-unit raise made when the credits opened. OnGUI's tap close does the
				// same step, so the two must stay paired.
				GameObject.Find("MenuBackground").transform.position -= new Vector3(0,5,0);
			}
		}
	}
	
	/// <summary>
	/// Draws only while the credits show. The heading starts at the bottom edge of the screen and
	/// the list a quarter of a screen lower, and both are shifted up by (fCreditsOffset − 2) × 40
	/// pixels. On an 800-pixel screen at offset 0 they sit at 880 and 1080; at offset 12 they sit
	/// at 400 and 600.
	/// </summary>
	void OnGUI()
	{		
		if(!bCredits) return;
		
		GUI.skin = gSkin;
		GUI.skin.box.alignment = TextAnchor.UpperCenter;
		
		Rect creditsRect1 = new Rect(0,1f*Screen.height,Screen.width,2048);
		Rect creditsRect2 = new Rect(0,1.25f*Screen.height,Screen.width,2048);
		
		creditsRect1.y -= (fCreditsOffset-2) * 40;
		creditsRect2.y -= (fCreditsOffset-2) * 40;
		
		Rect background = new Rect(0,0,Screen.width,Screen.height);
		
		// These changes are made on the skin object itself, so they stay on it after this call.
		GUI.skin.box.normal.background = null;
		GUI.skin.box.font = fntLargeFont;
		GUI.skin.box.normal.textColor = Color.white;
		GUI.skin.box.alignment = TextAnchor.UpperCenter;
		
		GUI.Box(creditsRect1, szLargeCredits);
		
		GUI.skin.box.font = fntRegularFont;
		
		GUI.Box(creditsRect2, szCredits);
		
		// The list box is 2048 pixels tall, so the scroll restarts once its top passes 2048 pixels
		// above the screen. On an 800-pixel screen that happens past offset 2 + (1000 + 2048) / 40
		// = 78.2, about 39 seconds.
		if(creditsRect2.y + creditsRect2.height < 0)
			fCreditsOffset = 0;
		
		// An invisible full-screen button, so any later tap closes the credits the same way Escape
		// does; the tap that opened them is not taken.
		if( Time.frameCount > nFrameStart + 1 && Button(null, null, new Rect(0,0,Screen.width,Screen.height), true, "", TextAnchor.MiddleCenter))
		{
			Lumos.Event("Time spent viewing credits", fTimeSpentViewingCredits);		
			fTimeSpentViewingCredits = 0;
			fCreditsOffset = 0;
			bCredits = false;
			GameObject.Find("MenuBackground").transform.position -= new Vector3(0,5,0);
		}
	}
	
	/// <summary>
	/// After the start-frame check, casts a ray from the main camera through the pointer and acts
	/// on the name of the collider hit. A miss, or a name not listed, does nothing.
	/// </summary>
	private void ProcessTouchInput()
	{
		bMouseStatePrevFrame = bMouseState;
		bMouseState = Input.GetMouseButtonDown(0);
		
		if(Time.frameCount > nFrameStart + 1 && bMouseState && !bMouseStatePrevFrame)
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
			
			if (Physics.Raycast(ray, out hit))
			{
				switch(hit.collider.gameObject.name)
				{
				case "TutorialButton":
					
					GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_MENU_CLICK,1f,255,false);
					
					// If bit 0 is set it writes 0, otherwise 1, so after any click the stored
					// value is 0 or 1.
					if((BitFieldTutorial & 1) != 0)
					{
						Lumos.Event("Options: Tutorial Disabled");
						BitFieldTutorial = 0;
					}
					else
					{
						Lumos.Event("Options: Tutorial Enabled");
						BitFieldTutorial = 1;
					}
					
					PlayerPrefs.SetInt("Tutorial", BitFieldTutorial);
					break;
					
				case "Sound_Button":
					
					// The click sound plays only in the enabling branch, after EnableSounds.
					// Turning sound off plays nothing.
					if(GameObject.Find("SoundManager").GetComponent<AudioManager>().IsSoundEnabled())
					{
						GameObject.Find("SoundManager").GetComponent<AudioManager>().DisableSounds();
						Lumos.Event("Options: Sound Disabled");
					}
					else
					{					
						GameObject.Find("SoundManager").GetComponent<AudioManager>().EnableSounds();
						GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_MENU_CLICK,1f,255,false);
						Lumos.Event("Options: Sound Enabled");
					}
						
					break;
				
				case "Credits":
				
					GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_MENU_CLICK,1f,255,false);
				
					Lumos.Event("Options -> Credits");
					
					bCredits = true;
					// Resetting the frame keeps this same click from also reaching OnGUI's
					// full-screen close button, which waits two frames.
					nFrameStart = Time.frameCount;
					
					// Raised by 5 units here; both close paths lower it by the same amount.
					GameObject.Find("MenuBackground").transform.position += new Vector3(0,5,0);
						
					break;
					
				case "Back":
					
					// Ignore clicking the button because it is moving
					if(LogoMover.bObjectMoving || CityMover.bObjectMoving || ButtonMover.bObjectMoving)
						return;
				
					GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_WOOSH,1f,255,false);
					
					Lumos.Event("Time spent in Credits", fTimeSpentInMenu);
					
					Lumos.Event("Options -> Main Menu");
						
					bSwitching = true;
					
					LogoMover.MoveToStart();
					CityMover.MoveToStart();
					ButtonMover.MoveToStart();
					
					break;
				
				case "Service":
					// Get sound manager and play button click sound.
					GameObject.Find("SoundManager").GetComponent<AudioManager>().PlaySound(AudioManager.eSounds.SOUND_MENU_CLICK,1f,255,false);
				
					// Set the chosen leaderboards to NONE
					// because we're coming from Options and not from a Play Scene
					PlayerPrefs.SetString("SelectedService", "NONE");
				
					// Make the prompt to select an OpenFeint leaderboard
					Global.ServicePrompt();

					// Launch the OpenFeint Dashboard
					OpenFeintController.openFeint.LaunchDashboard();
					break;
				
				case "More":
				
					Lumos.Event("Options -> More");
					
					Application.OpenURL("http://www.cynono.example/games.php");
					
					break;
				}
			}
		}	
	}
	
	/// <summary>
	/// Draws two buttons on one rect. The first shows btnTexture, and only its click is returned;
	/// the second shows the text on a cleared background, and its result is dropped. The
	/// background, alignment and text-colour changes stay on the skin. A null textColor means
	/// black. GUI.enabled is set back to true, not to its earlier value.
	/// </summary>
	bool Button(Texture2D background, Texture2D btnTexture, Rect drawRect, bool bActive, string content, TextAnchor anchor = TextAnchor.MiddleCenter, Color? textColor = null)
	{
		GUI.enabled = bActive;
		
		if(background != null)
			GUI.skin.button.normal.background = background;
		
		GUI.skin.button.alignment = anchor;
		
		bool button = false;

		GUI.skin.button.normal.textColor = (textColor != null) ? textColor.Value : Color.black;
		
		button = GUI.Button(drawRect,btnTexture);
		GUI.skin.button.normal.background = null;
			
		GUI.Button(drawRect,content);
		
		GUI.enabled = true;
		
		return button;
	}
}
