/*
 * Polls a points balance and moves it into the game. On every 30th frame with a network
 * connection, Update starts SpendPoints if a balance is queued. If nothing is queued and nothing
 * is in flight, it starts CheckPointAmount instead. Each coroutine sets its busy flag, sends one
 * TapJoy.Instance request, then checks for success or failure once per frame until one arrives. A
 * successful spend adds the amount to MainGameScript.PointsQueued and clears the local queue.
 */
using UnityEngine;
using System.Collections;

public class TapjoyPointChecker : MonoBehaviour {
	
	private bool bInternetAccess;
	private bool bRetrievingPoints;
	private bool bSpendingPoints;
	/// <summary>
	/// The balance fetched by CheckPointAmount and not yet spent. At 0, the next poll fetches
	/// again.
	/// </summary>
	private int nPointsQueued;
	
	// Use this for initialization
	void Start () {
		bInternetAccess = Application.internetReachability != NetworkReachability.NotReachable;
	}
	
	// Update is called once per frame
	void Update () {
		bInternetAccess = Application.internetReachability != NetworkReachability.NotReachable;
		if(!bInternetAccess)
			return;
		
		// Limits new requests to one frame in 30.
		if(Time.frameCount % 30 == 0)
		{
			if(!bSpendingPoints && nPointsQueued > 0)
			{
				StartCoroutine(SpendPoints());
			}
			else if(nPointsQueued == 0 && !bSpendingPoints && !bRetrievingPoints)
			{
				StartCoroutine(CheckPointAmount());
			}
		}
	}
	
	void AddPointsToGame(int _amount)
	{
		GameObject.Find("SceneManager").GetComponent<MainGameScript>().PointsQueued += _amount;
	}
	
	IEnumerator CheckPointAmount()
	{
		bRetrievingPoints = true;
		TapJoy.Instance.GetTapPoints();
		
		bool fail = false;
		bool win = false;
		
		// On failure the flag clears, so a later poll asks again.
		while(bRetrievingPoints)
		{
		    fail = TapJoy.Instance.DidReceiveGetTapPointsDataFail();
		    win = TapJoy.Instance.DidReceiveGetTapPointsData();
		        
		    if(win)
		    {
		      	nPointsQueued = TapJoy.Instance.GetTapPointsTotal();
				bRetrievingPoints = false;
		    }
		    else if(fail)
		    {
		    	bRetrievingPoints = false;
		    }
		    else
		    {
		    	yield return null;
			}
		}
	}
	
	IEnumerator SpendPoints()
	{
		bSpendingPoints = true;
		TapJoy.Instance.SpendTapPoints(nPointsQueued);
			
		bool fail = false;
		bool win = false;
		
		while(bSpendingPoints)
		{
		    fail = TapJoy.Instance.DidReceiveSpendTapPointsDataFail();
		    win = TapJoy.Instance.DidReceiveSpendTapPointsData();
		        
		    if(win)
		    {
				AddPointsToGame(nPointsQueued);
				nPointsQueued = 0;
				bSpendingPoints = false;
		    }
		    else if(fail)
		    {
		    	// On failure nPointsQueued keeps its value, so the spend is retried on a later
		    	// poll.
		    	bSpendingPoints = false;
		    }
		    else
		    {
		    	yield return null;
			}
		}
	}
}
