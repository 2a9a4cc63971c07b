/*
 * Shows banner and interstitial ads while the saved ads flag is on. Start creates a hidden AdMob
 * bottom banner and requests a Facebook banner. When the Facebook ad loads, the AdMob banner stays
 * hidden. When it fails, the AdMob banner is shown, either at once or deferred until the first
 * game start. Interstitials prefer an iAd one when it is ready and supported, otherwise a loaded
 * AdMob one. All state is static, so Start has to run before any call that touches adMobBanner.
 */
using UnityEngine;
using System;
using GoogleMobileAds.Api;

public class Ads
{
	private static BannerView adMobBanner;
	private static InterstitialAd adMobInterstitial;
	private static bool iAdInterstitialReady;
	private static bool adMobInterstitialLoading;
	
	private static bool firstTimeNow;

	/// <summary>
	/// Set when the Facebook banner fails before the first game start, so OnGameStarted shows the
	/// AdMob banner then.
	/// </summary>
	private static bool need2ShowAdMob;
	/// <summary>
	/// Becomes true at the first OnGameStarted; after that a Facebook failure shows the AdMob
	/// banner immediately.
	/// </summary>
	private static bool adMobShowedInitially;
	/// <summary>
	/// Start sets this to false, so in the shown flow interstitials come from AdMob and
	/// LoadNewInterstitial loads AdMob.
	/// </summary>
	private static bool supportIAD;

	private static string facebookBannerId = "YOUR_FACEBOOK_PLACEMENT_ID";

	private static string adMobBannerId = "YOUR_ADMOB_BANNER_ID";
	private static string adMobInterstitialId = "YOUR_ADMOB_INTERSTITIAL_ID"; 
	

	public static void AdsEnabled(bool enabled)
	{
		// Runs from the GameState.ads setter before the new value is stored, so GameState.ads
		// still holds the old value here and the banners are removed only on a change from on to
		// off.
		if (!enabled && GameState.ads)
		{
			FacebookAds.instance.DestroyAd(Ads.facebookBannerId);
			Ads.adMobBanner.Hide();
		}
	}

	private static void OnFailedToLoadFBAd()
	{
		if (!GameState.ads)
		{
			return;
		}
		if (!Ads.adMobShowedInitially)
		{
			Ads.need2ShowAdMob = true;
		}
		else
		{
			Ads.adMobBanner.Show();
		}
		
	}

	private static void OnLoadedFBAd()
	{
		if (!GameState.ads)
		{
			FacebookAds.instance.HideAd(Ads.facebookBannerId);
		}
		// Whatever the ads flag, a loaded Facebook banner means the AdMob fallback banner is
		// hidden.
		Ads.adMobBanner.Hide();
		
	}

	public static void ShowInterstitial()
	{
		if (!GameState.ads)
		{
			return;
		}
		if (Ads.iAdInterstitialReady && Ads.supportIAD)
		{
			iAdBannerController.instance.ShowInterstitialAd();
			Ads.iAdInterstitialReady = false;
		}
		else if (adMobInterstitial != null && adMobInterstitial.IsLoaded())
		{
			// Clearing the flag lets the next LoadNewInterstitial or LoadIfWasntLoaded start a
			// fresh load after this ad is shown.
			adMobInterstitialLoading = false;
			Ads.adMobInterstitial.Show();
		}
	}

	private static void OnInterstitialClosed(object sender, EventArgs args)
	{
	}

	private static void OnInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		adMobInterstitialLoading = false;
	}

	private static void OnIADInterstitialLoaded()
	{
		Ads.iAdInterstitialReady = true;
	}

	private static void OnIADInterstitialError()
	{
		Ads.iAdInterstitialReady = false;
		// An iAd failure falls back to an AdMob interstitial.
		LoadAdMobInterstitial();
	}

	public static void OnGameStarted()
	{
		if (!GameState.ads)
		{
			return;
		}
		if (!adMobShowedInitially)
		{
			if (need2ShowAdMob)
			{
				Ads.adMobBanner.Show();
			}
			need2ShowAdMob = false;
			adMobShowedInitially = true;
		}
	}

	private static void LoadAdMobInterstitial()
	{
		// Stops a second load while one is pending; ShowInterstitial, LoadNewInterstitial and a
		// failed load clear the flag.
		if (adMobInterstitialLoading)
		{
			return;
		}
		adMobInterstitialLoading = true;
		// The previous interstitial is destroyed before its replacement is created, and the
		// handlers are attached to each new instance.
		if (Ads.adMobInterstitial != null)
		{
			Ads.adMobInterstitial.Destroy();
		}
		Ads.adMobInterstitial = new InterstitialAd(adMobInterstitialId);
		adMobInterstitial.AdClosed += OnInterstitialClosed;
		adMobInterstitial.AdFailedToLoad += OnInterstitialFailedToLoad;
		AdRequest request = new AdRequest.Builder().Build();
		Ads.adMobInterstitial.LoadAd(request);
	}

	public static void LoadIfWasntLoaded()
	{
		if (!iAdInterstitialReady)
		{
			LoadAdMobInterstitial();
		}
	}

	public static void LoadNewInterstitial()
	{
		if (!GameState.ads)
		{
			return;
		}
		if (Ads.supportIAD)
		{
			// Both readiness flags are cleared first, so no iAd interstitial is shown until its
			// loaded callback runs again.
			Ads.adMobInterstitialLoading = false;
			Ads.iAdInterstitialReady = false;
			iAdBannerController.instance.LoadInterstitialAd();
		}
		else
		{
			LoadAdMobInterstitial();
		}
	}

	public static float iOSVersion
	{
		get
		{
			float result = -1f;
			// The major version is parsed, so "iPhone OS 10.3" gives 10; if parsing fails,
			// TryParse leaves 0, not -1.
			string value = SystemInfo.operatingSystem.Replace("iPhone OS ", string.Empty);
			float.TryParse(value.Split('.')[0], out result);
			return result;
		}
	}

	public static void Start(bool firstTime)
	{
		Ads.firstTimeNow = firstTime;
		if (!GameState.ads)
		{
			return;
		}
		// Cross-promotion is requested only on launches after the first.
		if (!firstTime)
		{
			FacebookAds.instance.RequestCrossPromo();
			AN_ProxyPool.CallStaticSimple("com.telbetor.jellyjump.UnityPlayerNativeActivity", "LoadPromotion", new object[0]);
		}
		AdSize adSize = AdSize.Banner;
		// SmartBanner replaces the Banner size set on the line above.
		adSize = AdSize.SmartBanner;
		Ads.adMobBanner = new BannerView(adMobBannerId, adSize, AdPosition.Bottom);
		AdRequest request = new AdRequest.Builder().Build();
		adMobBanner.LoadAd(request);
		// The banner loads hidden and is shown only through the Facebook failure path.
		Ads.adMobBanner.Hide();
		FacebookAds.instance.onFailedToLoad += OnFailedToLoadFBAd;
		FacebookAds.instance.onLoaded += OnLoadedFBAd;
		FacebookAds.instance.CreateAd(Ads.facebookBannerId);
		Ads.supportIAD = false;
		// Starts the first interstitial load, which with supportIAD false goes through
		// LoadAdMobInterstitial.
		LoadNewInterstitial();
	}
}
