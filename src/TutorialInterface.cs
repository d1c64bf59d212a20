using UnityEngine;

/// <summary>
/// Shows and hides the tutorial screens: the pieces tagged "TutorialGUI" whose TutorialObject has
/// the screen's nTutorialScreenID.
/// </summary>
public class TutorialInterface
{
	private static TutorialInterface instance;

	internal static TutorialInterface Instance
	{
		get
		{
			if(instance == null)
			{
				instance = new TutorialInterface();
			}
			return instance;
		}
	}

	/// <summary>
	/// _bGameRecievesInput tells whether the game also receives the tap that dismisses the screen.
	/// </summary>
	internal void EnableTutorial(int _nScreen, bool _bGameRecievesInput)
	{
		SetTutorial(_nScreen, true, _bGameRecievesInput);
	}

	internal void DisableTutorial(int _nScreen)
	{
		SetTutorial(_nScreen, false, false);
	}

	private void SetTutorial(int _nScreen, bool _bVisible, bool _bGameRecievesInput)
	{
		foreach(GameObject o in GameObject.FindGameObjectsWithTag("TutorialGUI"))
		{
			TutorialObject tutorial = o.GetComponent<TutorialObject>();
			if(tutorial.nTutorialScreenID != _nScreen)
			{
				continue;
			}

			if(tutorial.bIsObject3D)
			{
				foreach(Renderer r in o.GetComponentsInChildren<Renderer>())
				{
					r.enabled = _bVisible;
				}
				foreach(Collider c in o.GetComponentsInChildren<Collider>())
				{
					c.enabled = _bVisible;
				}
			}
			else
			{
				o.GetComponent<GUITexture>().enabled = _bVisible;
			}

			tutorial.bGameRecievesInput = _bGameRecievesInput;
			tutorial.enabled = _bVisible;
		}
	}
}
