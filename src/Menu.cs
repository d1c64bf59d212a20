/*
 * Shows or hides the menu by toggling its camera, its MenuManger component and the bIsEnabled flag
 * that Global checks; Init must run first to find those objects.
 */
using UnityEngine;

public class Menu : MonoBehaviour 
{
	private GameObject cTheManager; 
	private Camera TheCamera;

	internal bool bIsEnabled = true;
	
	internal void Init ()
	{
		cTheManager = GameObject.Find ("MenuManager");
		TheCamera = GameObject.Find ("MenuCamera").GetComponent<Camera> ();
	}

	internal void Enable ()
	{
		TheCamera.camera.enabled = true;
		bIsEnabled = true;

		cTheManager.GetComponent<MenuManger> ().enabled = true;

		Debug.Log ("Enabling Menu");
	}

	internal void EnableFromGame ()
	{
		TheCamera.camera.enabled = true;
		bIsEnabled = true;
		
		cTheManager.GetComponent<MenuManger> ().enabled = true;
		// Same as Enable, but also sets bGameSaved on the manager.
		cTheManager.GetComponent<MenuManger> ().bGameSaved = true;
		
		Debug.Log ("Enabling Menu");
	}

	internal void Disable ()
	{
		TheCamera.camera.enabled = false;
		bIsEnabled = false;
		cTheManager.GetComponent<MenuManger> ().enabled = false;
		Debug.Log ("Disabling Menu");
	}
	internal void DisableScript ()
	{
		// Leaves the menu camera on, unlike Disable.
		bIsEnabled = false;
		cTheManager.GetComponent<MenuManger> ().enabled = false;
		Debug.Log ("Disabling Menu");	}
}
