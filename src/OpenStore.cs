/*
 * Opens the App Store page for an app id, in an in-app product view unless background is set; if
 * that view fails to load, it falls back to the itms-apps URL.
 */
using UnityEngine;
using UnionAssets.FLE;

public class OpenStore
{
	static string lastRequest;
	
	private static void OnSPVFailed()
	{
		OpenBackground(lastRequest);
	}
	
	private static void OpenBackground(string appName)
	{
		ISN_Singleton<IOSSharedApplication>.instance.OpenUrl("itms-apps://itunes.apple.com/app/id" + appName);
	}
	
	public static void Open(string appName, bool background)
	{
		// Kept because the failure handler receives no id, and a later Open call replaces it.
		lastRequest = appName;
		
		if (!background)
		{
			IOSStoreProductView request = new IOSStoreProductView(new string[] { appName });
			request.addEventListener("product_view_load_failed", OnSPVFailed);
			request.Load();
		}
		else
		{
			OpenBackground(appName);
		}
	}
}
