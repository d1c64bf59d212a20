/*
 * Switches the options screen on or off through its OptionsMenu component and the bIsEnabled flag
 * that Global checks; Init must run first.
 */
using UnityEngine;

public class Options : MonoBehaviour 
{
	private GameObject cTheManager; 
	private Camera TheCamera;

	internal bool bIsEnabled = true;
	
	internal void Init ()
	{
		cTheManager = GameObject.Find ("OptionsManager");
		TheCamera = GameObject.Find ("OptionsCamera").GetComponent<Camera> ();
	}

	internal void Enable ()
	{
		// Turns on no camera, while Disable turns the options camera off and DisableScript leaves
		// it as it is.
		bIsEnabled = true;
		cTheManager.GetComponent<OptionsMenu> ().enabled = true;
		Debug.Log ("Enabling Options");
	}

	internal void Disable ()
	{
		TheCamera.camera.enabled = false;
		bIsEnabled = false;
		cTheManager.GetComponent<OptionsMenu> ().enabled = false;
		Debug.Log ("Disabling Options");
	}

	internal void DisableScript ()
	{
		bIsEnabled = false;
		cTheManager.GetComponent<OptionsMenu> ().enabled = false;
		Debug.Log ("Disabling Options");	}
}
