/*
 * Keeps one persistent game object that owns the saved GameInfo and the Analytics instance, and
 * exposes saved values as static properties that read and write named keys. Start runs
 * FirstLaunch, which loads the save, picks a language, seeds defaults, and starts Google Play, ads
 * and billing, either at once or, on a new install, 13 seconds later. OnGameEnded shows an
 * interstitial every endsToShowAd games, stores a new highscore, reports to Analytics, saves and
 * submits the score. Every static member goes through This, so it needs the singleton set and
 * FirstLaunch run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameState : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance in OnEnable; later instances destroy themselves.
	/// </summary>
	public static GameState This;
	public static bool inMenu = true;
	
	// LEADERBOARD VARIABLES
	static string leaderboardName = "jellyjump.scores";
	static string gpLeaderboardName = "YOUR_LEADERBOARD_ID";
	GameInfo info;
	Analytics analytics;
	
	// game started timing interval for further analytics
	float gameStartedAt;
	bool gameCenterAvailable;
	
	// Use this for check how much ends played since start to show ad later
	int sessionsSinceStart;
	
	public int jellyCost = 100;
	public int headStartCost = 100;
	public int initialSupply = 100;
	/// <summary>
	/// Number of game ends between interstitials; Start copies it into currentEndToShowAd.
	/// </summary>
	public int endsToShowAd = 4;

	public int maxHeadStarts = 3;
	[HideInInspector]
	public int currentEndToShowAd = 4;// at first time like all

	bool _isInited;
	public static bool isInited
	{
		get
		{
			return This._isInited;
		}
	}

	bool _firstTime = true;
	
	void OnEnable()
	{
		// A duplicate marks the surviving instance's _firstTime false and destroys its own object,
		// so only the first instance keeps the saved state.
		if (This != null) 
		{
			This._firstTime = false;
			Destroy(this.gameObject);
		}
		else
		{
			_firstTime = true;
			inMenu = true;
			DontDestroyOnLoad(this.gameObject);
			This = this;
		}
	}
	
	public static int playedThisLevel = 0;
	public static List<int> lastPlayedLevels = new List<int>();

	void ActionConnectionResultReceived(GooglePlayConnectionResult result) 
	{
		Debug.Log( result.code.ToString() );
		// Decides whether ShowLeaderboards opens the board and whether OnGameEnded submits scores.
		gameCenterAvailable = result.IsSuccess;
		// hide bars on start, so it wont' showup on next scene start
		SA_Singleton<ImmersiveMode>.instance.EnableImmersiveMode();
	}
	
	static bool isOldDevice
	{
		get
		{
			return false;
		}
	}
	
	void FirstLaunch()
	{
		sessionsSinceStart = 0;

		info = new GameInfo();
		info.Load();
		analytics = new Analytics();
		
		Application.targetFrameRate = 60;
		
		// GET DEVICE LANGUAGE
		string systemLanguage = Application.systemLanguage.ToString();
		Localization.language = "English";
		// Only an exact match between the system language name and a known language replaces the
		// English default.
		foreach ( string language in Localization.knownLanguages )
		{
			if (systemLanguage == language )
			{
				Localization.language = systemLanguage;
				break;
			}
		}
		
		// A save without the collectables key is treated as a first launch and gets initialSupply.
		// A missing ads key turns ads on, and that setter saves the file at once.
		bool firstTime = !info.Contains("clkt");
		if (firstTime)
		{
			GameState.collectables = initialSupply;
		}
		if ( !info.Contains("rklm") )
		{
			GameState.ads = true;
		}
		
		if ( firstTime )
		{
			// On a first launch, Google Play, ads and billing start 13 seconds later in
			// WaitAndFirstInit, while isInited is marked with no delay because isOldDevice is
			// always false.
			This.StartCoroutine(WaitAndFirstInit(13f));
			
			if (isOldDevice)
			{
				This.StartCoroutine(WaitAndStartIndicator(12f));
				This.StartCoroutine(WaitAndMarkInited(16f));
			}
			else
			{
				This.StartCoroutine(WaitAndMarkInited(0f));	
			}
		}
		else
		{
			if (isOldDevice && GameState.ads)
			{
				This.StartCoroutine(WaitAndMarkInited(3f));
			}
			else
			{
				This.StartCoroutine(WaitAndMarkInited(0f));
			}

			GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
			SA_Singleton<GooglePlayConnection>.instance.connect();
			
			Ads.Start(false); 
			
			IAPs.Load();
		}
	}

	void Start()
	{
		// Resets the countdown from the inspector value before FirstLaunch starts services.
		currentEndToShowAd = endsToShowAd;
		FirstLaunch();
	}

	public static void OnGameStarted()
	{
		Ads.OnGameStarted();
		This.gameStartedAt = Time.time;
	}
	
	public static void ShowLeaderboards()
	{
		if ( This.gameCenterAvailable )
			SA_Singleton<GooglePlayManager>.instance.ShowLeaderBoardById(gpLeaderboardName);
		else
		{
			// message
			AndroidMessage.Create("Error", "Log into Google Play  to see the leaderboard.");
		}
	}
	
	private static IEnumerator WaitAndShowAd(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		
		Ads.ShowInterstitial();
	}

	private static IEnumerator WaitAndMarkInited(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		This._isInited = true;
	}
	
	private static IEnumerator WaitAndStartIndicator(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
	}
	
	private static IEnumerator WaitAndFirstInit(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		GooglePlayConnection.ActionConnectionResultReceived += This.ActionConnectionResultReceived;
		SA_Singleton<GooglePlayConnection>.instance.connect();
		
		Ads.Start(true); 
		
		IAPs.Load();
	}
	
	public static bool OnGameEnded()
	{
		This.sessionsSinceStart ++;
		
		// With endsToShowAd 4 the counter goes 4, 3, 2, 1, 0, so the fourth end resets it to 4 and
		// shows an interstitial 0.7 seconds later.
		This.currentEndToShowAd --;
		
		if ( This.currentEndToShowAd <= 0 )
		{
			This.currentEndToShowAd = This.endsToShowAd;
			This.StartCoroutine(WaitAndShowAd(0.7f));
		}

		bool recordSet = false;
		// The old record is read before SetInt so Analytics can tell which highscore group the
		// player left.
		int lastHighscore = highscore;
		if (Scores.current > lastHighscore)
		{
			recordSet = true;
			This.info.SetInt("highscore", Scores.current);
		}

		This.analytics.OnDeath(Time.time - This.gameStartedAt, lastHighscore); // Has to be after highscore is changed!

		// Saving after OnDeath keeps the replay counters and score sum it updated.
		This.info.Save();

		if ( This.gameCenterAvailable )
			SA_Singleton<GooglePlayManager>.instance.SubmitScoreById(gpLeaderboardName, Scores.current);
		
		return recordSet;
	}

	public static void OnNewAvatar()
	{
		This.info.Save();
	}

	public static int highscore
	{
		get
		{
			return This.info.GetInt("highscore");
		}
	}
	
	public static bool hadHighscore
	{
		get
		{
			return This.info.Contains("highscore");
		}
	}
	
	public static int selectedSkin
	{
		get
		{
			return This.info.GetInt("skin");
		}
		set
		{
			This.info.SetInt("skin", value);
		}
	}
	
	public static string[] availableSkins
	{
		get
		{
			return This.info.GetStrings("avlsk");
		}
		set
		{
			This.info.SetStrings("avlsk", value);
		}
	}
	
	public static int collectables
	{
		get
		{
			return This.info.GetInt("clkt");
		}
		set
		{
			This.info.SetInt("clkt", value);
		}
	}

	public static bool muteSounds
	{
		get
		{
			return This.info.GetBool("mute_sounds");
		}
		set
		{
			This.info.SetBool("mute_sounds", value);
			Music.muteSound = value;
		}
	}

	public static bool muteMusic
	{
		get
		{
			return This.info.GetBool("mute_music");
		}
		set
		{
			This.info.SetBool("mute_music", value);
			Music.muteMusic = value;
		}
	}
	
	public static bool ads
	{
		get
		{
			return This.info.GetBool("rklm");
		}
		set
		{
			// Ads and the UI are told before the new value is stored, so during these calls the
			// getter still returns the old value; the file is then saved.
			Ads.AdsEnabled(value);
			IngameUI.OnAdsStateChanged(value);
			This.info.SetBool("rklm", value);
			This.info.Save ();
		}
	}
	
	void OnApplicationQuit()
	{
		Analytics.OnQuitOrPause(this.sessionsSinceStart);
	}
	
	void OnApplicationPause(bool pause)
	{
		if ( pause )
			Analytics.OnQuitOrPause( this.sessionsSinceStart );

		// The counter restarts both when pausing and when resuming, after any report.
		this.sessionsSinceStart = 0;
	}

	public static int replayCnt
	{
		get
		{
			return This.info.GetInt("anlt_rc");
		}
		set
		{
			This.info.SetInt("anlt_rc", value);
		}
	}

	public static int replayCntPerRG
	{
		get
		{
			return This.info.GetInt("anlt_rc_per_rg");
		}
		set
		{
			This.info.SetInt("anlt_rc_per_rg", value);
		}
	}

	public static int replayCntPerCraft
	{
		get
		{
			return This.info.GetInt("anlt_rc_per_craft");
		}
		set
		{
			This.info.SetInt("anlt_rc_per_craft", value);
		}
	}

	public static float averageScores
	{
		get
		{
			return This.info.GetFloat("anlt_avrg_scr");
		}
		set
		{
			This.info.SetFloat("anlt_avrg_scr", value);
		}
	}

	public static bool deviceReported
	{
		get
		{
			return This.info.GetBool("anlt_devicereported");
		}
		set
		{
			This.info.SetBool("anlt_devicereported", value);
		}
	}

	public static bool firstTimeTryToCraft
	{
		get
		{
			return !This.info.GetBool("anlt_firsttimetrytocraft");
		}
		set
		{
			// Stores that the first try is over, whatever the value; the getter reads the flag negated.
			This.info.SetBool("anlt_firsttimetrytocraft", true);
		}
	}
}
