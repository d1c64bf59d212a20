/*
 * Reports achievements to the OpenFeint service, only when Version.FullVersion is set. Simple
 * achievements unlock directly through Report, some only when the caller's round, score or count
 * arguments pass a threshold. The cumulative ones keep a running count in PlayerPrefs under a key
 * made from the OpenFeint player ID plus a suffix. They send a scaled progress value and unlock at
 * a fixed total.
 */
using UnityEngine;

public class Achievements : MonoBehaviour {
    
    /// <summary>
    /// Does nothing unless the build is the full version and a user is logged in. A call made while
    /// logged out is not stored or retried.
    /// </summary>
    private static void Report(string name, int id, float percent)
    {
        if (Version.FullVersion)
        {
			if (OpenFeintController.openFeint.isUserLoggedIn())
            {
            	OpenFeintController.openFeint.UnlockAchievement(id);
         	}
        }
    }
    
	internal static void Hero()
	{
		Report("A_Hero", 1497522, 100.0f);
	}
	internal static void Investment()
	{
		Report("A_Investment", 1497512, 100.0f);
	}
	internal static void Helitack()
	{
		Report("A_Helitack", 1497502, 100.0f);
	}
	internal static void Favors()
	{
		Report("A_Favors", 1497492, 100.0f);
	}
	internal static void Snuffed()
	{
		Report("A_Snuffed", 1497482, 100.0f);
	}
	internal static void TwoAlarm()
	{
		Report("A_TwoAlarm", 1497472, 100.0f);
	}
	internal static void Douse()
	{
		Report("A_Douse", 1497462, 100.0f);
	}
	/// <summary>
	/// Needs at least 13, so a count of 12 reports nothing.
	/// </summary>
	internal static void Flood(int _iWaterCount)
	{
		if(_iWaterCount >= 13)
		{
			Report("A_Flood", 1497452, 100.0f);
		}
	}
	internal static void TimeForAVacation()
	{
		Report("A_TimeForAVacation", 1497332, 100.0f);
	}
	/// <summary>
	/// All three tests must pass. Round 11 with 3 trucks and 7 dice unlocks, while round 12 with
	/// the same trucks and dice does not.
	/// </summary>
	internal static void FullyLoaded(int _iNumRound, int _iNumTrucks, int _iNumDice)
	{
		if(_iNumRound <= 11 && _iNumTrucks >= 3 && _iNumDice >= 7)
		{
			Report("A_FullyLoaded", 1497342, 100.0f);
		}
	}
	internal static void ThreeAlarm()
	{
		Debug.Log("THREE ALARM!!!! jfdksfjadsklfjads");
		Report("A_ThreeAlarm", 1497352, 100.0f);
	}
	internal static void ManOfTheHour()
	{
		Report("A_ManOfTheHour", 1497362, 100.0f);
	}
	internal static void BePrepared(int _iRound, int _iNumDice)
	{
		if(_iRound <= 4 && _iNumDice >= 7)
		{
			Report("A_BePrepared", 1497372, 100.0f);
		}
	}
	internal static void Fleet(int _iRound, int _iNumTrucks)
	{
		if(_iRound <= 4 && _iNumTrucks >= 3)
		{
			Report("A_Fleet", 1497382, 100.0f);
		}
	}
	internal static void GoldenHelmet(int _iScore)
	{
		if(_iScore >= 10000)
		{
			Report("A_GoldenHelmet", 1497392, 100.0f);
		}
	}
	/// <summary>
	/// Uses &lt;= 0, so a negative fire count also unlocks.
	/// </summary>
	internal static void BeautifulDay(int _iActiveFires)
	{
		if(_iActiveFires <= 0)
		{
			Report("A_BeautifulDay", 1497402, 100.0f);
		}
	}
	internal static void ThatWillDo()
	{
		Report("A_ThatllDo", 1497412, 100.0f);
	}
	internal static void YouMonster()
	{
		Report("A_YouMonster", 1497422, 100.0f);
	}
	internal static void YoureFired(int _iRound)
	{
		if(_iRound <= 25)
		{
			Report("A_YourFired", 1497432, 100.0f);
		}
	}
	/// <summary>
	/// GoodSamaritan and PerfectSaint read and write the same iTotalRescuedCitizens key, so each
	/// call to either one adds one to the shared count.
	/// </summary>
	internal static void GoodSamaritan()
	{
		int iNewScore = 0;
		bool bUnlock = false;
		if(Version.FullVersion)
		{
			// The count is loaded, incremented and saved even when no user is logged in, so
			// offline progress is kept and sent on a later logged-in call.
			iNewScore = PlayerPrefs.GetInt(OpenFeintController.openFeint.GetPlayerID() + "iTotalRescuedCitizens", 0);
			iNewScore = iNewScore + 1;
			PlayerPrefs.SetInt(OpenFeintController.openFeint.GetPlayerID() + "iTotalRescuedCitizens", iNewScore);
			PlayerPrefs.Save();
			if(OpenFeintController.openFeint.isUserLoggedIn())
            {
            	// Progress is the count halved with integer division. For example, 3 rescues send
            	// 1, 100 send 50, and 200 send 100, the same count at which the unlock below
            	// fires.
            	OpenFeintController.openFeint.UpdateAchievement(1497292, iNewScore/2, false);
         	}
         	if(iNewScore >= 200)
         		bUnlock = true;
         	if(bUnlock)
         	{
				if(OpenFeintController.openFeint.isUserLoggedIn())
        	    {
        	    	OpenFeintController.openFeint.UnlockAchievement(1497292);
        		}
         	}
		}
	}
	internal static void PerfectSaint()
	{
		int iNewScore = 0;
		bool bUnlock = false;
		if(Version.FullVersion)
		{
			iNewScore = PlayerPrefs.GetInt(OpenFeintController.openFeint.GetPlayerID() + "iTotalRescuedCitizens", 0);
			iNewScore = iNewScore + 1;
			PlayerPrefs.SetInt(OpenFeintController.openFeint.GetPlayerID() + "iTotalRescuedCitizens", iNewScore);
			PlayerPrefs.Save();
		
			if(OpenFeintController.openFeint.isUserLoggedIn())
            {
            	// Progress is the count divided by 5, so 500 rescues give 100 and match the unlock
            	// threshold.
            	OpenFeintController.openFeint.UpdateAchievement(1497282, iNewScore/5, false);
         	}
         	if(iNewScore >= 500)
         		bUnlock = true;
         	if(bUnlock)
         	{
				if(OpenFeintController.openFeint.isUserLoggedIn())
        	    {
        	    	OpenFeintController.openFeint.UnlockAchievement(1497282);
        		}
         	}
		}
	}
	internal static void KeyToTheCity()
	{
		Report("A_KeyToTheCity", 1497442, 100.0f);
	}
	/// <summary>
	/// Adds _iAmount, not one, to the iKeysEarned total, so a single call can cross the threshold.
	/// For example, 45 stored plus 5 reaches 50.
	/// </summary>
	internal static void JingleJangle(int _iAmount)
	{
		int iNewScore = 0;
		bool bUnlock = false;
		if (Version.FullVersion)
		{
			iNewScore = PlayerPrefs.GetInt(OpenFeintController.openFeint.GetPlayerID() + "iKeysEarned", 0);
			iNewScore = iNewScore + _iAmount;
			PlayerPrefs.SetInt(OpenFeintController.openFeint.GetPlayerID() + "iKeysEarned", iNewScore);
			PlayerPrefs.Save();
			
			if(OpenFeintController.openFeint.isUserLoggedIn())
            {
            	// Progress is twice the total, so 25 keys send 50 and 50 keys send 100.
            	OpenFeintController.openFeint.UpdateAchievement(1497322, iNewScore*2, false);
         	}
         	if(iNewScore >= 50)
         		bUnlock = true;
         	if(bUnlock)
         	{
				if(OpenFeintController.openFeint.isUserLoggedIn())
        	    {
        	    	OpenFeintController.openFeint.UnlockAchievement(1497322);
        		}
         	}
         	
		}
	}
	internal static void DistinguishedService()
	{
		int iNewScore = 0;
		bool bUnlock = false;
		if(Version.FullVersion)
		{
			// DistinguishedService and ExtinguishedService share the iFiresOut key, so each call
			// to either one adds one to the same count.
			iNewScore = PlayerPrefs.GetInt(OpenFeintController.openFeint.GetPlayerID() + "iFiresOut", 0);
			iNewScore = iNewScore + 1;
			PlayerPrefs.SetInt(OpenFeintController.openFeint.GetPlayerID() + "iFiresOut", iNewScore);
			PlayerPrefs.Save();
			
			if(OpenFeintController.openFeint.isUserLoggedIn())
            {
            	OpenFeintController.openFeint.UpdateAchievement(1497312, iNewScore/2, false);
         	}
         	if(iNewScore >= 200)
         		bUnlock = true;
         	if(bUnlock)
         	{
				if(OpenFeintController.openFeint.isUserLoggedIn())
        	    {
        	    	OpenFeintController.openFeint.UnlockAchievement(1497312);
        		}
         	}
		}
	}
	internal static void ExtinguishedService()
	{
		int iNewScore = 0;
		bool bUnlock = false;
		if(Version.FullVersion)
		{
			iNewScore = PlayerPrefs.GetInt(OpenFeintController.openFeint.GetPlayerID() + "iFiresOut", 0);
			iNewScore = iNewScore + 1;
			PlayerPrefs.SetInt(OpenFeintController.openFeint.GetPlayerID() + "iFiresOut", iNewScore);
			PlayerPrefs.Save();
			
			if(OpenFeintController.openFeint.isUserLoggedIn())
            {
            	// Integer division by 5. For example, 499 fires out send 99, and 500 send 100 and
            	// unlock.
            	OpenFeintController.openFeint.UpdateAchievement(1497302, iNewScore/5, false);
         	}
         	if(iNewScore >= 500)
         		bUnlock = true;
         	if(bUnlock)
         	{
				if(OpenFeintController.openFeint.isUserLoggedIn())
        	    {
        	    	OpenFeintController.openFeint.UnlockAchievement(1497302);
        		}
         	}
		}
	}
}
