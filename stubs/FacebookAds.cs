// Stand-in for the Facebook ads plug-in: there is no ad network here, so a banner never loads.
using System;
using UnityEngine;

public class FacebookAds
{
	public delegate void EventDlg();

	static FacebookAds current;

#pragma warning disable 67
	// Never raised: no banner loads here.
	public event EventDlg onLoaded;
#pragma warning restore 67
	public event EventDlg onFailedToLoad;

	public string bannerId;
	public bool bannerHidden;
	public bool crossPromoRequested;

	static FacebookAds()
	{
		Host.onLaunch += delegate { current = null; };
	}

	public static FacebookAds instance
	{
		get
		{
			if (current == null)
			{
				current = new FacebookAds();
			}
			return current;
		}
	}

	public void CreateAd(string id)
	{
		bannerId = id;
		bannerHidden = false;
		Host.Later(delegate
		{
			Console.WriteLine("[Facebook ads] no banner for " + id);
			if (onFailedToLoad != null)
			{
				onFailedToLoad();
			}
		});
	}

	public void HideAd(string id)
	{
		bannerHidden = true;
	}

	public void DestroyAd(string id)
	{
		bannerId = null;
	}

	public void RequestCrossPromo()
	{
		crossPromoRequested = true;
		Console.WriteLine("[Facebook ads] no cross promotion");
	}
}
