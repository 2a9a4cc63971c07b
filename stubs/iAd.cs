// Stand-in for the iAd interstitial controller and the Java bridge of the Android plug-in: no ad
// network and no Java here, each call prints a line.
using System;

public class iAdBannerController
{
	public static readonly iAdBannerController instance = new iAdBannerController();

	public void LoadInterstitialAd()
	{
	}

	public void ShowInterstitialAd()
	{
		Console.WriteLine("[iAd] interstitial shown");
	}
}

public class AN_ProxyPool
{
	public static void CallStaticSimple(string className, string methodName, object[] args)
	{
		Console.WriteLine("[Java] " + className + "." + methodName + " (no Java here)");
	}
}
