/*
 * Switches the gameplay view on and off. Init must run first to look up the SceneManager and
 * GameplayCamera objects. Enable and Disable then toggle the camera, the MainGameScript and KeyBar
 * components, and the bIsEnabled flag together.
 */
using UnityEngine;

public class Game : MonoBehaviour {
    private GameObject cTheManager;
    internal Camera TheCamera = null;
    internal bool bIsEnabled = true;

	internal void Init()
	{
		cTheManager = GameObject.Find("SceneManager");
		TheCamera = GameObject.Find("GameplayCamera").GetComponent<Camera>();
	}
    internal void Enable()
	{
		TheCamera.camera.enabled = true;
		bIsEnabled = true;
		
		cTheManager.GetComponent<MainGameScript>().enabled = true;
		cTheManager.GetComponent<KeyBar>().enabled = true;
		Debug.Log("Enabling Game");
	}
	internal void Disable()
	{
		TheCamera.camera.enabled = false;
		bIsEnabled = false;
		
		cTheManager.GetComponent<MainGameScript>().enabled = false;
		cTheManager.GetComponent<KeyBar>().enabled = false;
		Debug.Log("Disabling Game");
	}
	
	/// <summary>
	/// Changes only the camera and the flag, so MainGameScript and KeyBar keep running.
	/// </summary>
	internal void DisableCamera()
	{
		TheCamera.camera.enabled = false;
		bIsEnabled = false;
	}
	internal void EnableCamera()
	{
		TheCamera.camera.enabled = true;
		bIsEnabled = true;
	}
}
