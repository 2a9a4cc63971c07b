// Stand-in for the AdMob ads plug-in: no network here, ads are placeholders that show by printing a
// line; an interstitial loads at once (or fails at once while offline is set) and closes right after
// it shows.
using System;

namespace GoogleMobileAds.Api
{
	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize();
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public enum AdPosition
	{
		Top,
		Bottom
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class BannerView
	{
		public bool isShowing { get; private set; }

		public BannerView(string id, AdSize size, AdPosition position)
		{
		}

		public void LoadAd(AdRequest request)
		{
		}

		public void Show()
		{
			if (!isShowing)
			{
				isShowing = true;
				Console.WriteLine("[AdMob] banner shown");
			}
		}

		public void Hide()
		{
			if (isShowing)
			{
				isShowing = false;
				Console.WriteLine("[AdMob] banner hidden");
			}
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
	}

	public class InterstitialAd
	{
		/// <summary>Set by a test: loads fail as with no network.</summary>
		public static bool offline;

		bool loaded;

		public event EventHandler<EventArgs> AdClosed;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;

		public InterstitialAd(string id)
		{
		}

		public void LoadAd(AdRequest request)
		{
			loaded = !offline;
			if (offline && AdFailedToLoad != null)
			{
				AdFailedToLoad(this, new AdFailedToLoadEventArgs());
			}
		}

		public bool IsLoaded()
		{
			return loaded;
		}

		public void Show()
		{
			if (!loaded)
			{
				return;
			}
			loaded = false;
			Console.WriteLine("[AdMob] interstitial shown");
			if (AdClosed != null)
			{
				AdClosed(this, EventArgs.Empty);
			}
		}

		public void Destroy()
		{
			loaded = false;
		}
	}
}
