// Plain stand-in for the social service's facade (sign-in, leaderboards, achievements).
// There is no service here: no user is ever logged in, and every request prints what was asked.
using UnityEngine;

public class OpenFeintFacade
{
	private bool bInitialized;

	public void Init(string szAppName, string szKey, string szSecret, string szId, int nOptions)
	{
		bInitialized = true;
		Debug.Log("OpenFeint: initialised " + szAppName);
	}

	public bool isInitialized()
	{
		return bInitialized;
	}

	public bool isUserLoggedIn()
	{
		return false;
	}

	public string GetPlayerID()
	{
		return string.Empty;
	}

	public void OpenDashboard()
	{
		Debug.Log("OpenFeint: open dashboard");
	}

	public void LaunchDashboard()
	{
		Debug.Log("OpenFeint: launch dashboard");
	}

	public void LaunchLeaderboards()
	{
		Debug.Log("OpenFeint: launch leaderboards");
	}

	public void LaunchAchievements()
	{
		Debug.Log("OpenFeint: launch achievements");
	}

	public void SubmitScore(string szLeaderboard, int nScore)
	{
		Debug.Log("OpenFeint: submit score " + nScore + " to " + szLeaderboard);
	}

	public void UnlockAchievement(int nId)
	{
		Debug.Log("OpenFeint: unlock achievement " + nId);
	}

	public void UpdateAchievement(int nId, int nPercent, bool bShowNotification)
	{
		Debug.Log("OpenFeint: update achievement " + nId + " to " + nPercent);
	}
}
