using UnityEngine;

/// <summary>
/// The trial's offer of the full version. Off until EnableScript; closing it calls back the
/// caller. It never changes the licence.
/// </summary>
public class FullVersionPrompt : MonoBehaviour
{
	private static FullVersionPrompt instance;

	private System.Action OnClose;

	private void Awake()
	{
		instance = this;
	}

	internal static void EnableScript(System.Action _OnClose)
	{
		instance.OnClose = _OnClose;
		instance.enabled = true;
	}

	private void OnGUI()
	{
		Rect pos = new Rect(Screen.width * 0.25f, Screen.height * 0.25f, Screen.width * 0.5f, Screen.height * 0.5f);
		GUI.Box(pos, "The full version has no ad breaks, counts achievements and doubles hero points.");

		if(GUI.Button(new Rect(pos.x, pos.y + pos.height * 0.6f, pos.width * 0.5f, pos.height * 0.4f), "Get it"))
		{
			Application.OpenURL(MenuManger.szWebAddress);
		}
		if(GUI.Button(new Rect(pos.x + pos.width * 0.5f, pos.y + pos.height * 0.6f, pos.width * 0.5f, pos.height * 0.4f), "Not now"))
		{
			enabled = false;
			OnClose();
		}
	}
}
