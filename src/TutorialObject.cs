using UnityEngine;

/// <summary>
/// Only pieces with bIsButton act. A press hides every TutorialGUI-tagged piece that shares its
/// nTutorialScreenID and hands control back to MainGameScript.
/// </summary>
public class TutorialObject : MonoBehaviour
{
	public int nTutorialScreenID;
	public bool bIsButton;				// Is this a button, when clicked, proceeds with the tutorial/start of the game
	public bool bGameRecievesInput;		// do we want to allow the game to recieve input? The tutorial means this would conflict with things like the "Pause" button
	public bool bIsObject3D = true;		// Set in engine

	System.Collections.Generic.List<TutorialObject> listRelatedObjects;

	bool bMouseState;
	bool bMouseStatePrevFrame;

	// Use this for initialization
	void Start ()
	{
		// Non-button pieces gather no list and do nothing in Update. A button hides them.
		if(!bIsButton)
		{
			return;
		}

		listRelatedObjects = new System.Collections.Generic.List<TutorialObject>();
		// Gathered once. Pieces tagged later are not hidden. Every tagged object needs a
		// TutorialObject, or the ID check throws.
		GameObject[] listObjects = GameObject.FindGameObjectsWithTag("TutorialGUI");
		foreach(GameObject o in listObjects)
		{
			// Update related objects
			if(o.GetComponent<TutorialObject>().nTutorialScreenID != nTutorialScreenID)
			{
				continue;
			}

			listRelatedObjects.Add(o.GetComponent<TutorialObject>());
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(!bIsButton)
		{
			return;
		}

		bMouseStatePrevFrame = bMouseState;
		// GetMouseButtonDown is true only on the press frame. The previous-frame check also
		// ignores a press on the frame right after one.
		bMouseState = Input.GetMouseButtonDown(0);

		// On mouse press
		if(bMouseState && !bMouseStatePrevFrame)
		{
			bool bDismissed = false;
			// Get the positioning of the tutorial screen
			if(!bIsObject3D)
			{
				// Position x and y are screen fractions. On an 800x600 screen, 0.5, 0.5 gives 400,
				// 300, which pixelInset then offsets.
				Vector2 vScale = new Vector2(gameObject.transform.position.x, gameObject.transform.position.y);
				Vector2 vMasterPos = new Vector2(vScale.x * Screen.width, vScale.y * Screen.height);
				Vector2 vMousePos = Input.mousePosition;
				Rect relPos = gameObject.GetComponent<GUITexture>().pixelInset;
				Rect mPos = new Rect(vMasterPos.x + relPos.x, vMasterPos.y + relPos.y, relPos.width, relPos.height);
				
				if(mPos.Contains(vMousePos))
				{
					foreach(TutorialObject o in listRelatedObjects)
					{
						o.GetComponentInChildren<GUITexture>().enabled = false;
						o.GetComponentInChildren<TutorialObject>().enabled = false;
					}
					bDismissed = true;
				}
				
				// Allow the Game_Script to recieve input, otherwise we won't be able to press the buttons
				if(bGameRecievesInput)
				{
					// Input is handed back on any press, inside the rectangle or not.
					GameObject.Find("SceneManager").GetComponent<MainGameScript>().bInputOverride = true;
				}
			}
			else if(bIsObject3D == true)
			{
				Ray mouseClick = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				// If the first collider hit is not tagged, the method returns before the
				// SceneManager updates below. A miss still hands input back.
				if(Physics.Raycast(mouseClick, out hit)) 
				{
					// Did we click on a tutorial object?
					if(hit.collider.gameObject.tag != "TutorialGUI")
					{
						return;
					}
					
					foreach(TutorialObject o in listRelatedObjects)
					{
						// Renderers and colliders are switched off so hidden pieces no longer
						// catch raycasts.
						if(o.GetComponentInChildren<TutorialObject>().bIsButton)
						{
							o.GetComponentInChildren<BoxCollider>().enabled = false;
						}
						
						Renderer[] renderers = o.GetComponentsInChildren<Renderer>();
						foreach (Renderer r in renderers) 
						{
							r.enabled = false;
						}
						
						Collider[] colliders = o.GetComponentsInChildren<Collider>();
						foreach (Collider c in colliders) 
						{
							c.enabled = false;
						}
						o.GetComponentInChildren<TutorialObject>().enabled = false;
					}
					bDismissed = true;
				}
				
				// Allow the Game_Script to recieve input, otherwise we won't be able to press the buttons
				if(bGameRecievesInput)
				{
					GameObject.Find("SceneManager").GetComponent<MainGameScript>().bInputOverride = true;
				}
			}
			
			// Needs an object named "SceneManager" with a MainGameScript.
			if(bDismissed)
			{
				GameObject.Find("SceneManager").GetComponent<MainGameScript>().bTutorialUp = false;
				GameObject.Find("SceneManager").GetComponent<MainGameScript>().DisableSkipButton();
			}
		}
	}
}
