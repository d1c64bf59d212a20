/*
 * Keeps one persistent OpenFeint controller across scene loads and wraps a static facade that
 * initializes, submits scores and opens the dashboard; all of these calls are skipped in the
 * editor.
 */
using UnityEngine;

public class OpenFeintController : MonoBehaviour
{
	private const string appName = "Fire and Dice";

	private const string key = "YOUR_OPENFEINT_KEY";
	private const string secret = "YOUR_OPENFEINT_SECRET";
	private const string id = "YOUR_OPENFEINT_APP_ID";

	internal static OpenFeintFacade openFeint;

	private static OpenFeintController instance;

	private void Awake()
	{
		// The first instance survives level loads; any later copy destroys its whole GameObject.
		if(instance == null)
		{
			instance = this;
			DontDestroyOnLoad(this);
		}

		else
			Destroy(gameObject);
	}

	private void Start()
	{
		openFeint = new OpenFeintFacade();
		Init();
	}

	/// <summary>
	/// Uses the facade created in Start and initializes only when the user is neither logged in nor
	/// initialized.
	/// </summary>
	public static void Init()
	{
		if(!Application.isEditor)
		{
			if(!openFeint.isUserLoggedIn() && !openFeint.isInitialized())
			{
				Debug.Log("---- INIT OpenFeint ----");
				openFeint.Init(appName, key, secret, id, 1);
			}
		}
	}

	public static void ReportScore(int score,string leaderboard)
	{
		if(!Application.isEditor)
		{
			// Scores are dropped when no user is logged in.
			if(openFeint.isUserLoggedIn())
			{
				openFeint.SubmitScore(leaderboard,score);
			}
		}
	}

	public static void ViewDashboard()
	{
		if(!Application.isEditor)
		{
			openFeint.OpenDashboard();
		}
	}


}
