/*
 * Handles the remove-ads purchase on Android. Load registers the product, subscribes to purchase
 * and setup results, and connects the store. A successful setup fetches product details, and if
 * the inventory shows remove-ads as owned, ads are turned off. Any successful purchase of that
 * product also sets GameState.ads to false, which hides the banners and saves the flag.
 */
using UnityEngine;

public class IAPs
{
	static string removeAds = "jellyjump.removeads";
	
	private static void OnProductPurchased(string name)
	{
		// Other product names are ignored.
		if (name == removeAds)
		{
			GameState.ads = false;
		}
	}
	
	private static void OnBillingConnected(BillingResult result)
	{
		// lose handler
		AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;
		if (result.isSuccess)
		{
			SA_Singleton<AndroidInAppPurchaseManager>.instance.retrieveProducDetails();
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetriveProductsFinised;
		}
	}
	
	private static void OnRetriveProductsFinised(BillingResult result)
	{
		//lose handler
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetriveProductsFinised;
		
		// A failed retrieval leaves ads as they are, and nothing in this class retries it.
		if (result.isSuccess)
		{
			if (SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(removeAds))
			{
				OnProductPurchased(removeAds);
			}
		}
	}
	
	private static void OnTransactionComplete(BillingResult result)
	{
		if(result.isSuccess)
		{
			OnProductPurchased(result.purchase.SKU);
		}
	}
	
	public static void Load()
	{
		SA_Singleton<AndroidInAppPurchaseManager>.instance.addProduct(removeAds);
		
		AndroidInAppPurchaseManager.ActionProductPurchased += OnTransactionComplete;
		AndroidInAppPurchaseManager.ActionBillingSetupFinished  += OnBillingConnected;
		
		SA_Singleton<AndroidInAppPurchaseManager>.instance.loadStore();
	}

	public static void RemoveAds()
	{
		if ( SA_Singleton<AndroidInAppPurchaseManager>.instance.IsConnectd )
		{
			SA_Singleton<AndroidInAppPurchaseManager>.instance.purchase(removeAds);
		}
		else
		{
			// The store must be connected; otherwise only an error dialog is shown and nothing is
			// bought.
			AndroidMessage msg = AndroidMessage.Create("Error", "Store is unavailable now.");
		}
	}
	
	public static void RestoreIAPs()
	{
		if (SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(removeAds))
		{
			OnProductPurchased(removeAds);
		}
	}
}
