// Plain stand-in for the in-app billing plug-in. It answers unpaid: a purchase is cancelled
// through the "STORE LISTEN" object. Only a test's own call to AnswerPaid makes it report a
// completed purchase instead.
using UnityEngine;

public static class RRInappBillingPluginKit
{
	private static bool bAnswerPaid;

	public static void AnswerPaid(bool _bPaid)
	{
		bAnswerPaid = _bPaid;
	}

	public static void InitInAppBillingSupport()
	{
		Debug.Log("Billing: init");
	}

	public static void BuyProduct(string _szProductID)
	{
		Debug.Log("Billing: buy " + _szProductID + (bAnswerPaid ? ", paid" : ", not paid"));
		GameObject.Find("STORE LISTEN").SendMessage(bAnswerPaid ? "PurchaseComplete" : "CancelPurchase", _szProductID);
	}
}
