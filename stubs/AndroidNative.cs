// Stand-in for the Android Native plug-in (Google Play sign-in and leaderboard, billing, dialogs,
// sharing): no device services here; answers come a frame later through Host.Later.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SA_Singleton<T> where T : class, new()
{
	static T current;

	static SA_Singleton()
	{
		Host.onLaunch += delegate { current = null; };
	}

	public static T instance
	{
		get
		{
			if (current == null)
			{
				current = new T();
			}
			return current;
		}
	}
}

public enum GP_ConnectionResultCode
{
	SUCCESSFUL,
	SIGN_IN_REQUIRED,
	NETWORK_ERROR
}

public class GooglePlayConnectionResult
{
	public GP_ConnectionResultCode code;

	public bool IsSuccess
	{
		get { return code == GP_ConnectionResultCode.SUCCESSFUL; }
	}
}

public class GooglePlayConnection
{
	public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

	static GooglePlayConnection()
	{
		Host.onLaunch += delegate { ActionConnectionResultReceived = null; };
	}

	public void connect()
	{
		Host.Later(delegate
		{
			Console.WriteLine("[Google Play] connected");
			if (ActionConnectionResultReceived != null)
			{
				// Here every connect reports the default code SUCCESSFUL a frame later, whereas a
				// real Google Play sign-in can fail.
				ActionConnectionResultReceived(new GooglePlayConnectionResult());
			}
		});
	}
}

public class ImmersiveMode
{
	public bool isEnabled;

	public void EnableImmersiveMode()
	{
		// This stub only sets the flag, whereas the real Android call hides the system bars.
		isEnabled = true;
	}
}

public class GooglePlayManager
{
	public Dictionary<string, int> best = new Dictionary<string, int>();

	public void SubmitScoreById(string id, int score)
	{
		int old;
		if (!best.TryGetValue(id, out old) || score > old)
		{
			// Scores stay in this local table and are only printed, not sent to any Google Play
			// leaderboard.
			best[id] = score;
		}
		Console.WriteLine("[Google Play] score " + score + " sent to " + id);
	}

	public void ShowLeaderBoardById(string id)
	{
		int score;
		Console.WriteLine("[Google Play] leaderboard " + id + ": " + (best.TryGetValue(id, out score) ? "best " + score : "no score"));
	}
}

public class AndroidMessage
{
	public string title;
	public string message;

	public static AndroidMessage Create(string title, string message)
	{
		Console.WriteLine("[Dialog] " + title + ": " + message);
		AndroidMessage m = new AndroidMessage();
		m.title = title;
		m.message = message;
		return m;
	}
}

public class GooglePurchaseTemplate
{
	public string SKU;
}

public class BillingResult
{
	public bool isSuccess;
	public GooglePurchaseTemplate purchase;

	public BillingResult(bool isSuccess, GooglePurchaseTemplate purchase)
	{
		this.isSuccess = isSuccess;
		this.purchase = purchase;
	}
}

public class AndroidInventory
{
	List<string> purchased = new List<string>();

	public bool IsProductPurchased(string sku)
	{
		return purchased.Contains(sku);
	}

	// Only tests call this: billing here never takes a payment, so nothing else marks a product bought.
	public void MarkPurchased(string sku)
	{
		purchased.Add(sku);
	}
}

// Billing answers unpaid: it connects, but no purchase succeeds.
public class AndroidInAppPurchaseManager
{
	public static event Action<BillingResult> ActionBillingSetupFinished;
	public static event Action<BillingResult> ActionRetrieveProducsFinished;
	public static event Action<BillingResult> ActionProductPurchased;

	public List<string> products = new List<string>();
	public AndroidInventory inventory = new AndroidInventory();
	bool connected;

	static AndroidInAppPurchaseManager()
	{
		Host.onLaunch += delegate
		{
			ActionBillingSetupFinished = null;
			ActionRetrieveProducsFinished = null;
			ActionProductPurchased = null;
		};
	}

	public bool IsConnectd
	{
		get { return connected; }
	}

	public void addProduct(string sku)
	{
		products.Add(sku);
	}

	public void loadStore()
	{
		Host.Later(delegate
		{
			connected = true;
			if (ActionBillingSetupFinished != null)
			{
				ActionBillingSetupFinished(new BillingResult(true, null));
			}
		});
	}

	public void retrieveProducDetails()
	{
		Host.Later(delegate
		{
			if (ActionRetrieveProducsFinished != null)
			{
				ActionRetrieveProducsFinished(new BillingResult(true, null));
			}
		});
	}

	public void purchase(string sku)
	{
		Console.WriteLine("[Billing] purchase of " + sku + " not paid");
		GooglePurchaseTemplate p = new GooglePurchaseTemplate();
		p.SKU = sku;
		Host.Later(delegate
		{
			if (ActionProductPurchased != null)
			{
				ActionProductPurchased(new BillingResult(false, p));
			}
		});
	}
}

public class AndroidNativeUtility
{
	public static void OpenAppRatingPage(string url)
	{
		Console.WriteLine("[Store] open " + url);
	}
}

public class AndroidSocialGate
{
	public static Texture2D lastTexture;

	public static void StartShareIntent(string caption, string message, Texture2D texture, string pattern)
	{
		lastTexture = texture;
		string picture = texture != null ? "picture " + texture.width + "x" + texture.height : "no picture";
		Console.WriteLine("[Share] " + caption + " | " + message + " | " + picture);
	}
}
