/*
 * Wraps Google Play in-app billing in one component instance that survives scene loads and
 * forwards results to a single ShopListener as ShopResponse objects. Start subscribes to the
 * billing events and initializes billing with the store key. A billing-supported event then
 * queries the inventory for PRODUCT_IDS. A successful query first reports each item already
 * purchased as PURCHASE_SUCCESSFUL, then stores the SKU list and sends PRODUCT_LIST_RECEIVED. The
 * listener has to be set before these events arrive, because the handlers call it directly.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopManager : MonoBehaviour
{
	private static ShopManager _instance;
	public static string[] PRODUCT_IDS = {"1010_removeads"}; //Google product ID's.
	private static string GOOGLE_STOREKEY = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

	/// <summary>
	/// Falls back to a scene search when accessed before any Awake has set the instance.
	/// </summary>
	public static ShopManager Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType (typeof(ShopManager)) as ShopManager; //we look for shopmanager instance in our scene
				DontDestroyOnLoad (_instance.gameObject); //it's not destroyed when new scene is loaded
			}

			return _instance;
		}
	} //instance getter

	public bool isWaitingForStoreRequest = false; //activity waiting?
	private ShopListener listener; //overridden onresponse function
	private static List<GoogleSkuInfo> _products; //shop products that store provides
	/// <summary>
	/// Starts true, so PurchaseItem contacts the store before billing support is confirmed.
	/// </summary>
	bool isGoogleBillingSupported = true; //is google billing available?

	public interface ShopListener
	{
		void OnShopResponse (ShopResponse response);
	}

	void Awake ()
	{ //it's done before start()
		if (_instance == null) {
			_instance = this;
			DontDestroyOnLoad (this); //kept across scene loads
		} else {
			if (this != _instance) //another instance already exists, so we destroy this gameobject
				Destroy (this.gameObject);
		}

	}

	public void setListener (ShopListener i_listener)
	{
		listener = i_listener;
	}

	void Start ()
	{
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		initGoogle ();
	}


	public void initGoogle ()
	{
		GoogleIAB.init (GOOGLE_STOREKEY);
	}

	void queryInventorySucceededEvent (List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		foreach (GooglePurchase purchase in purchases) {
			// Re-reports purchases the store already holds, so earlier purchases are restored on
			// each launch.
			if (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
				listener.OnShopResponse (new ShopResponse (ShopResponse.Type.PURCHASE_SUCCESSFUL, purchase));
		}
		setShopItems (skus);
	}

	void queryInventoryFailedEvent (string error)
	{
	}

	private void setShopItems (List<GoogleSkuInfo> skus)
	{
		_products = skus;
		listener.OnShopResponse (new ShopResponse (ShopResponse.Type.PRODUCT_LIST_RECEIVED, null));
	}

	/// <summary>
	/// Null until an inventory query succeeds.
	/// </summary>
	public static List<GoogleSkuInfo> getProducts ()
	{
		return _products;
	}

	void billingSupportedEvent ()
	{
		isGoogleBillingSupported = true;
		GoogleIAB.queryInventory (PRODUCT_IDS); //if google connected we look for products
	}

	void billingNotSupportedEvent (string error)
	{
		isGoogleBillingSupported = false;
	}

	public void ConsumeItem (string i_sku)
	{ 
		GoogleIAB.consumeProduct (i_sku);
	}

	public void PurchaseItem (string identifier)
	{ //normal purchase
		// Without billing support the listener gets SHOP_NOT_CONNECTED and the store is not
		// contacted.
		if (isGoogleBillingSupported) {
			GoogleIAB.purchaseProduct (identifier);
			isWaitingForStoreRequest = true;
		} else
			listener.OnShopResponse (new ShopResponse (ShopResponse.Type.SHOP_NOT_CONNECTED, null)); //dude you are not connected -_-
	}

	void purchaseCompleteAwaitingVerificationEvent (string purchaseData, string signature)
	{
		// Keeps the flag set until a final success or failure event arrives.
		isWaitingForStoreRequest = true;
	}

	void purchaseSucceededEvent (GooglePurchase purchase)
	{
		isWaitingForStoreRequest = false;
		listener.OnShopResponse (new ShopResponse (ShopResponse.Type.PURCHASE_SUCCESSFUL, purchase));
	}

	void purchaseFailedEvent (string error)
	{
		// Every failure is reported to the listener as PURCHASE_CANCELED, whatever the error
		// string says.
		listener.OnShopResponse (new ShopResponse (ShopResponse.Type.PURCHASE_CANCELED, null));
		isWaitingForStoreRequest = false;
	}
}
