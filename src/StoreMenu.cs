/*
 * Runs the key shop pop-up. ShowPopUp enables this component, broadcasts Pause and turns on every
 * renderer and collider under the pop-up; a tap on the pop-up body reverses all three. While the
 * pop-up is enabled, Update raycasts each new click and, when nPurchaseState is 0, asks the
 * billing plugin to buy the tapped item. PurchaseComplete and CancelPurchase take the billing
 * answer by product id; a completed purchase credits keys through MainGameScript.
 */
using UnityEngine;
using System.Collections;

public class StoreMenu : MonoBehaviour {
	
	/// <summary>
	/// Stays at -1 until the first OnEnable. Update acts on clicks only while this is 0.
	/// </summary>
	int nPurchaseState = -1;
	
	bool bPurchasing = false;
	
	GameObject goShopPopUp;
	
	bool bMouseState;
	bool bMouseStatePrevFrame;
	
	// Use this for initialization
	void Awake () {	
		// This is for InAppPurchse purposes
		// Should only call once
		RRInappBillingPluginKit.InitInAppBillingSupport();
		
		goShopPopUp = GameObject.Find("ShopPopUp");
	}
	
	/// <summary>
	/// Runs whenever enabled becomes true, including from ShowPopUp, so each opening starts ready
	/// for taps.
	/// </summary>
	void OnEnable()
	{
		nPurchaseState = 0;
		bPurchasing = false;
	}
	
	// Update is called once per frame
	void Update () {
		bMouseStatePrevFrame = bMouseState;
		bMouseState = Input.GetMouseButtonDown(0);
		
		if(nPurchaseState == 0 && bMouseState && !bMouseStatePrevFrame)
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
			
			if (Physics.Raycast(ray, out hit))
			{
				switch(hit.collider.gameObject.name)
				{
				case "ShopPopUp":
					Debug.Log("Exit Shop");
					// Disabling first stops Update, so no further taps reach this switch until
					// ShowPopUp runs again.
					this.enabled = false;
					GameObject.Find("SceneManager").BroadcastMessage("UnPause");
					foreach(Renderer popUpRenderer in goShopPopUp.GetComponentsInChildren<Renderer>())
					{
						popUpRenderer.enabled = false;
					}
					foreach(Collider popUpCollider in goShopPopUp.GetComponentsInChildren<Collider>())
					{
						popUpCollider.enabled = false;
					}
					break;
					
				case "Item1":
					BuyItem("fad_key_7");
					break;
					
				case "Item2":
					BuyItem("fad_key_50");
					break;
				
				case "Item3":
					BuyItem("fad_key_250");
					break;
				
				case "Item4":
					BuyItem("fad_key_1000");
					break;
					
				case "FREE_KEYS":
					TapJoy.Instance.ShowOffers();
					break;
				}
			}
		}
	}
					
	IEnumerator ShowLoading()
	{
		yield return null;
	}
		
	void BuyItem(string _ProductID)
	{
		RRInappBillingPluginKit.BuyProduct(_ProductID);
		
		Debug.Log("Trying to purchase " + _ProductID);
	}
	
	public void ShowPopUp()
	{
		this.enabled = true;
		GameObject.Find("SceneManager").BroadcastMessage("Pause");
		foreach(Renderer popUpRenderer in goShopPopUp.GetComponentsInChildren<Renderer>())
		{
			popUpRenderer.enabled = true;
		}
		foreach(Collider popUpCollider in goShopPopUp.GetComponentsInChildren<Collider>())
		{
			popUpCollider.enabled = true;
		}
	}
	
	/// <summary>
	/// The argument is not used; a cancel only restores tap handling.
	/// </summary>
	void CancelPurchase(string _S)
	{
		nPurchaseState = 0;
	}
	
	/// <summary>
	/// The billing service's answer to a paid purchase: credits the product's keys and returns
	/// the shop to accepting taps.
	/// </summary>
	void PurchaseComplete(string _ProductID)
	{
		// An unknown product id leaves nKeys at 0, and that 0 is still passed to PurchaseKeys.
		int nKeys = 0;
		switch(_ProductID)
		{
		case "fad_key_7":
			nKeys = 7;
			break;
			
		case "fad_key_50":
			nKeys = 50;
			break;
			
		case "fad_key_250":
			nKeys = 250;
			break;
			
		case "fad_key_1000":
			nKeys = 1000;
			break;
		}
		GameObject.Find("SceneManager").GetComponent<MainGameScript>().PurchaseKeys(nKeys);
		nPurchaseState = 0;
	}
}
