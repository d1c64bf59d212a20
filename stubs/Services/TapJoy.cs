// Plain stand-in for the ad and offer-point service.
// There is no ad to serve, so a featured-app request fails. The offer-point balance starts at 0;
// only a test's own call to SetTapPoints changes it.
using UnityEngine;

public class TapJoy
{
	private static TapJoy instance;

	private bool bFeaturedAppFailed;
	private bool bGotTapPoints;
	private bool bSpentTapPoints;
	private bool bSpendTapPointsFailed;
	private int nTapPoints;

	public static TapJoy Instance
	{
		get
		{
			if(instance == null)
			{
				instance = new TapJoy();
			}
			return instance;
		}
	}

	public void SetTapPoints(int _nPoints)
	{
		nTapPoints = _nPoints;
	}

	public void Init()
	{
		Debug.Log("TapJoy: init");
	}

	public void GetFeaturedApp()
	{
		Debug.Log("TapJoy: featured app requested, none to serve");
		bFeaturedAppFailed = true;
	}

	public bool DidReceiveFeaturedAppData()
	{
		return false;
	}

	public bool DidFeaturedAppRequestFail()
	{
		return bFeaturedAppFailed;
	}

	public void ShowFeaturedAppFullscreenAd()
	{
		Debug.Log("TapJoy: show featured app");
	}

	public void ShowOffers()
	{
		Debug.Log("TapJoy: show offers");
	}

	public void GetTapPoints()
	{
		bGotTapPoints = true;
	}

	public bool DidReceiveGetTapPointsData()
	{
		return bGotTapPoints;
	}

	public bool DidReceiveGetTapPointsDataFail()
	{
		return false;
	}

	public int GetTapPointsTotal()
	{
		return nTapPoints;
	}

	public void SpendTapPoints(int _nPoints)
	{
		bSpentTapPoints = _nPoints <= nTapPoints;
		bSpendTapPointsFailed = !bSpentTapPoints;
		if(bSpentTapPoints)
		{
			nTapPoints -= _nPoints;
			Debug.Log("TapJoy: spent " + _nPoints + " points");
		}
	}

	public bool DidReceiveSpendTapPointsData()
	{
		return bSpentTapPoints;
	}

	public bool DidReceiveSpendTapPointsDataFail()
	{
		return bSpendTapPointsFailed;
	}
}
