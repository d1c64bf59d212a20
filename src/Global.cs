/*
 * Switches the scene between menu, options and game screens. Awake finds each controller by tag
 * and calls Init on each, then each transition enables one controller and disables the others.
 * Most calls are guarded by the controllers' bIsEnabled flags, so Enable or Disable runs only when
 * the state would change. It also holds a static choice of score service, stored in PlayerPrefs
 * under SelectedService.
 */
using UnityEngine;

public class Global : MonoBehaviour 
{
	internal enum SelectedService
	{
		OpenFeint,
		GameCenter
	}
	/// <summary>
	/// Static, so it is shared across instances and scenes; OnLevelWasLoaded calls ServicePrompt,
	/// which resets it to OpenFeint after every level load.
	/// </summary>
	internal static SelectedService selectedService = SelectedService.OpenFeint;

	private Menu cMenu;
	internal Options cOptions;
	internal Game cGame;


	private void Awake ()
	{
		cMenu = GameObject.FindGameObjectWithTag ("Menu").GetComponent<Menu> ();
		cOptions = GameObject.FindGameObjectWithTag ("Options").GetComponent<Options> ();
		cGame = GameObject.FindGameObjectWithTag ("Game").GetComponent<Game> ();

		cMenu.Init ();
		cOptions.Init ();
		cGame.Init ();


		// Runs after the Init calls because Menu and Options act on the camera and manager objects
		// that their Init looked up.
		LoadMenu();    
	}
	
	void OnLevelWasLoaded()
	{
		ServicePrompt();
	}
	
	internal void LoadMenu ()
	{
		cMenu = GameObject.FindGameObjectWithTag ("Menu").GetComponent<Menu> ();
		cOptions = GameObject.FindGameObjectWithTag ("Options").GetComponent<Options> ();
		cGame = GameObject.FindGameObjectWithTag ("Game").GetComponent<Game> ();

		// DisableScript leaves the options camera as it is, whereas OptionsToMenu and GameToMenu
		// call Disable, which turns it off.
		if (cOptions.bIsEnabled)
			cOptions.DisableScript();
		if (cGame.bIsEnabled)
			cGame.Disable ();
		if (!cMenu.bIsEnabled)
			cMenu.Enable ();
		Debug.Log ("Loading Menu");
	}

	internal void OptionsToMenu ()
	{
		if (cOptions.bIsEnabled)
			cOptions.Disable();
		if (cGame.bIsEnabled)
			cGame.Disable ();
		if (!cMenu.bIsEnabled)
			cMenu.Enable ();
		Debug.Log ("Loading Menu");
	}

	internal void GameToMenu ()
	{
		cMenu = GameObject.FindGameObjectWithTag ("Menu").GetComponent<Menu> ();
		cOptions = GameObject.FindGameObjectWithTag ("Options").GetComponent<Options> ();
		cGame = GameObject.FindGameObjectWithTag ("Game").GetComponent<Game> ();
		
		if (cOptions.bIsEnabled)
			cOptions.Disable();
		if (cGame.bIsEnabled)
			cGame.Disable ();
		if (!cMenu.bIsEnabled)
			cMenu.Enable ();
		Debug.Log ("Loading Menu");
	}

	internal void MenuToGame ()
	{
		if (cOptions.bIsEnabled)
			cOptions.Disable();
		if (cMenu.bIsEnabled)
			cMenu.Disable ();
		if (!cGame.bIsEnabled)
			cGame.Enable ();

		cGame.EnableCamera ();
		Debug.Log ("Loading Game");
	}

	internal void LoadOptions ()
	{
		if (cGame.bIsEnabled)
			cGame.Disable ();
		// DisableScript keeps the menu camera on, and Options.Enable switches on no camera of its
		// own.
		if (cMenu.bIsEnabled)
			cMenu.DisableScript ();
		if (!cOptions.bIsEnabled)
			cOptions.Enable ();
		Debug.Log ("Loading Options");
	}
	
	internal void LoadGameplay ()
	{
		if (cOptions.bIsEnabled)
			cOptions.Disable();
		if (cMenu.bIsEnabled)
			cMenu.Disable ();
		if (!cGame.bIsEnabled)
			cGame.Enable ();
		Debug.Log ("Loading Game");
	}

	internal void NewGame ()
	{
		if (cOptions.bIsEnabled)
			cOptions.Disable();
		if (cMenu.bIsEnabled)
			cMenu.Disable ();
		// Called regardless of the flag; Enable then runs only if the flag reads false afterwards.
		cGame.Disable ();
		if (!cGame.bIsEnabled)
			cGame.Enable ();

		Debug.Log ("Loading Game");
	}

	internal static void ServicePrompt ()
	{
		selectedService = SelectedService.OpenFeint;
	}
	
	static void PlayerChoseService (string _sClicked)
	{
		// Any other string leaves selectedService and the stored value unchanged, though
		// PlayerPrefs is still saved.
		if (_sClicked == "OpenFeint")
		{
			Debug.Log ("Setting to OPENFEINT");
			selectedService = SelectedService.OpenFeint;
			PlayerPrefs.SetString ("SelectedService", "OpenFeint");
		}
		
		else if (_sClicked == "Game Center")
		{
			Debug.Log ("SETTING TO GAME CENTER");
			selectedService = SelectedService.GameCenter;
			PlayerPrefs.SetString ("SelectedService", "Game Center");
		}
		PlayerPrefs.Save ();
	}

	internal static void SetSelectedService ()
	{
		// A missing key reads as NO, so the key is set to NONE and the current level reloads; a
		// stored NONE matches neither later branch and leaves selectedService unchanged.
		if (PlayerPrefs.GetString ("SelectedService", "NO") == "NO")
		{
			PlayerPrefs.SetString ("SelectedService", "NONE");
			Application.LoadLevel (Application.loadedLevel);
		}
		
		else if (PlayerPrefs.GetString ("SelectedService") == "Game Center")
			selectedService = SelectedService.GameCenter;

		
		else if (PlayerPrefs.GetString ("SelectedService") == "OpenFeint")			
			selectedService = SelectedService.OpenFeint;

		PlayerPrefs.Save ();
	}
}
