/*
 * Tracks hero points toward keys and the player's key count, both persisted in PlayerPrefs as
 * KeyProgress and Keys. AddProgress fills a ten-point bar, queues any overflow and starts
 * AnimateProgressBar, which slides the bar left. When the bar is full it calls UnlockKey, zeroes
 * progress and replays the queue through AddProgress. Update watches for a click on the key pop-up
 * that ShowPopUp displays and reports a key activation when keys remain.
 */
using UnityEngine;
using System.Collections;

public class KeyBar : MonoBehaviour 
{
	public static bool bKeyActivated = false;

	/// <summary>
	/// These starting values are overwritten in Awake with 9.1, 29.7 and 15.6.
	/// </summary>
	private float fMAX = 14f;
	private float fMIN = 33f;
	private float fDIST = 19f;

	private const float BAR_MAX = 10f;
	private const int INT_BAR_MAX = 10;

	private int nProgress;
	public int nKeys;

	private string sBar;



	private GameObject goKeyBar;
	private GameObject goProgressBarTxt;
	private GameObject goKeyPopUp;
	private GameObject goKeyText;
	private GameObject goKeyCounter;

	private GameObject goKeyAwardPopUp;

	private bool bAwardVisible;
	private bool bResetting;
	private bool bMouseState;
	private bool bMouseStatePrevFrame;

	
	private int nPointsQueued;


	private float fBarMinX;
	private float fBarMaxX;
	/// <summary>
	/// World distance per hero point: the span between the two marker objects divided by ten.
	/// </summary>
	private float fUnitLength;

	private void Awake ()
	{
		goKeyBar           = GameObject.Find ("HUD_KEY_BAR");
		goProgressBarTxt   = GameObject.Find ("HUD_BAR_TXT");
		goKeyCounter       = GameObject.Find ("HUD_KEY_COUNTER");
		goKeyPopUp         = GameObject.Find ("KeyPopUp");
		goKeyText          = GameObject.Find ("KeyCount");
		goKeyAwardPopUp    = GameObject.Find ("KeyAwardPopUp");

		nKeys              = PlayerPrefs.GetInt("Keys",0);
		nProgress          = PlayerPrefs.GetInt("KeyProgress",0);

		Debug.Log ("Total Keys: " + nKeys);
		Debug.Log ("Progress " + nProgress);
		fMAX               = 9.1f;
		fMIN               = 29.7f;
		fDIST              = 15.6f;
		fBarMinX           = GameObject.Find ("HUD_KEY_BAR_MIN").transform.position.x;
		fBarMaxX           = GameObject.Find ("HUD_KEY_BAR_MAX").transform.position.x;
		fUnitLength        = Mathf.Abs (fBarMaxX - fBarMinX) / BAR_MAX;

		// Places the bar from saved progress, one unit length left per point; 4 points puts it at
		// fBarMinX - 4 * fUnitLength.
		goKeyBar.transform.position = new Vector3(fBarMinX - nProgress * fUnitLength,goKeyBar.transform.position.y,goKeyBar.transform.position.z);

		goKeyText.GetComponent<TextMesh>().text    = nKeys.ToString();
		goKeyCounter.GetComponent<TextMesh>().text = nKeys.ToString();

		goProgressBarTxt.GetComponent<TextMesh>().text = "Hero Points           " + nProgress.ToString() + "/10";

		
		
		bMouseState = bMouseStatePrevFrame = false;


	}
	
	private void Update ()
	{
		bMouseStatePrevFrame = bMouseState;
		// GetMouseButtonDown is true only on the press frame; keeping the previous frame's value
		// lets ShowAwardPopUp test the same press.
		bMouseState = Input.GetMouseButtonDown(0);
		
		if (!bMouseStatePrevFrame && bMouseState)
		{
			Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
			RaycastHit hit;
			
			if (Physics.Raycast (ray, out hit))
			{
				if (hit.collider.gameObject.name == "KeyPopUp")
				{
					Debug.Log ("PRESSED KeyPopUpBtn");
					// Turns this component off so Update stops polling until ShowPopUp enables it
					// again.
					enabled = false;
					BroadcastMessage ("UnPause");
					
					goKeyPopUp.collider.enabled = false;
					goKeyPopUp.renderer.enabled = false;
					goKeyText.renderer.enabled = false;
					
					if (nKeys > 0)
					{
						// Static, so it can be read without a KeyBar reference; it becomes false
						// when no keys are left.
						bKeyActivated = true;
						GameObject.Find ("SceneManager").GetComponent<MainGameScript> ().KeyActivated ();
					}
					
					else
						bKeyActivated = false;
				}
			}
		}
	}

	public void AddProgress (int _Amount)
	{
		GameObject.Find ("SoundManager").GetComponent<AudioManager> ().PlaySound (AudioManager.eSounds.SOUND_HEROPOINTS,1.0f,0,false);
		
		// Overflow is split off. For example, at 8 points adding 5 applies 2 now and queues 3
		// until the bar resets. While a full bar is still resetting, all of it is queued.
		if (bResetting)
		{
			nPointsQueued += _Amount;
			return;
		}

		if (nProgress + _Amount > INT_BAR_MAX)
		{
			int nRoomLeft = (INT_BAR_MAX - nProgress);
			nPointsQueued = _Amount - nRoomLeft;
			_Amount = nRoomLeft;

		}

		else
			nPointsQueued = 0;



		// By now nPointsQueued holds only this call's overflow, or zero.
		nProgress += _Amount;

		Debug.Log ("Added " + _Amount + " |Total Progress: " + nProgress);

		float fTheta = 0f;


		if (nProgress >= INT_BAR_MAX)
		{
			// Set before the coroutine starts so calls arriving during the fill animation are
			// queued in full.
			bResetting = true;
			StartCoroutine (AnimateProgressBar (fMAX,true));
		}

		else
		{
			// BAR_MAX is a float, so this is real division; 5 points gives 0.5 and a target x of
			// 29.7 - 0.5 * 15.6 = 21.9.
			fTheta = nProgress / BAR_MAX;
			StartCoroutine (AnimateProgressBar (fMIN - fTheta * fDIST,false));
		}



	}

	private IEnumerator AnimateProgressBar (float _EndX,bool _ResetBar)
	{

		// Moves only leftward at 10 units per second; a target at or right of the current x skips
		// the loop and is reached by the snap below.
		while (goKeyBar.transform.position.x > _EndX)
		{
			goKeyBar.transform.position = new Vector3 (goKeyBar.transform.position.x - Time.deltaTime * 10f,goKeyBar.transform.position.y,goKeyBar.transform.position.z);
			// The shown count comes from how far the bar has travelled from fBarMinX, so the label
			// counts up as it moves.
			int nShownPoints = Mathf.RoundToInt (Mathf.Abs ( goKeyBar.transform.position.x - fBarMinX) / fUnitLength);
			goProgressBarTxt.GetComponent <TextMesh>().text = "Hero Points           " + nShownPoints.ToString() + "/10";
			yield return 0;
		}
		
		if (_ResetBar)
		{
			bResetting = false;
			UnlockKey ();
			nProgress = 0;
			goProgressBarTxt.GetComponent<TextMesh>().text = "Hero Points           " + 0.ToString() + "/10";
		}

		// Snaps to the exact position for current progress; after a reset nProgress is 0, giving x
		// = 29.7.
		float fTheta = nProgress / BAR_MAX;
		goKeyBar.transform.position = new Vector3 (fMIN - fTheta * fDIST,goKeyBar.transform.position.y,goKeyBar.transform.position.z);

		// Only sets the value; it reaches disk on a later PlayerPrefs.Save, such as in UnlockKey
		// or OnApplicationQuit.
		PlayerPrefs.SetInt ("KeyProgress",nProgress);

		if (nPointsQueued > 0)
			AddProgress (nPointsQueued);
	}
	
	private void UnlockKey ()
	{
		
		Analytics.Instance.KeyEarned ();
		Achievements.JingleJangle(1);
		GameObject.Find ("SoundManager").GetComponent<AudioManager> ().PlaySound (AudioManager.eSounds.SOUND_KEYGET ,1.0f,0,false);
		nKeys++;
		
		goKeyCounter.GetComponent<TextMesh>().text = nKeys.ToString();
		goKeyText.GetComponent<TextMesh>().text    = nKeys.ToString();
		
		PlayerPrefs.SetInt ("Keys",nKeys);
		
		Debug.Log ("KeyCount: " + nKeys);
		
		PlayerPrefs.Save ();
		
		// The pop-up runs as its own coroutine, so the bar reset continues without waiting for the
		// click.
		StartCoroutine (ShowAwardPopUp ());
	}	
	
	public void PurchasedKeys (int _Amount)
	{
		Debug.Log ("Purchased Keys" + _Amount.ToString ());
		
		GameObject.Find ("SoundManager").GetComponent<AudioManager> ().PlaySound (AudioManager.eSounds.SOUND_KEYGET ,1.0f,0,false);
		
		nKeys += _Amount;
		
		Achievements.JingleJangle(_Amount);
		
		goKeyCounter.GetComponent<TextMesh>().text = nKeys.ToString();
		goKeyText.GetComponent<TextMesh>().text    = nKeys.ToString();
		PlayerPrefs.SetInt ("Keys",nKeys);
		
		PlayerPrefs.Save ();
	}

	private void OnApplicationQuit ()
	{
		PlayerPrefs.Save ();
	}

	public void ShowPopUp ()
	{
		enabled = true;
		goKeyPopUp.collider.enabled = true;
		goKeyPopUp.renderer.enabled = true;
		goKeyText.renderer.enabled  = true;
		
	}
	
	private IEnumerator ShowAwardPopUp ()
	{
		bAwardVisible = true;
		
		goKeyAwardPopUp.renderer.enabled = true;
		goKeyAwardPopUp.collider.enabled = true;
		
		while (bAwardVisible)
		{
			// Relies on the press edge that Update records each frame.
			if (bMouseState && !bMouseStatePrevFrame)
			{
				Ray screenRay = Camera.main.ScreenPointToRay (Input.mousePosition);
				RaycastHit hitInfo;
				
				if (Physics.Raycast (screenRay, out hitInfo))
				{
					if (hitInfo.collider.gameObject.name == "KeyAwardPopUp")
					{
						BroadcastMessage ("UnPause");
						bAwardVisible = false;
					}
				}
			}
			
			yield return null;
		}
		
		goKeyAwardPopUp.renderer.enabled = false;
		goKeyAwardPopUp.collider.enabled = false;
	}

	public void SavePPrefs ()
	{
		// Writes both values without calling PlayerPrefs.Save.
		PlayerPrefs.SetInt ("Keys",nKeys);
		PlayerPrefs.SetInt ("KeyProgress",nProgress);
	}

	public void UseKey ()
	{
		Analytics.Instance.KeyUsed ();
		
		Achievements.Favors ();
		
		nKeys--;
		PlayerPrefs.SetInt ("Keys",nKeys);
		goKeyText.GetComponent<TextMesh>().text = nKeys.ToString();
		goKeyCounter.GetComponent<TextMesh>().text = nKeys.ToString();
	}


}
