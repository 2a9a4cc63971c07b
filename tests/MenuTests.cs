using System;
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests
{
	static bool Playing(string clip)
	{
		foreach (AudioSource a in GameObject.Find("Music").GetComponents<AudioSource>())
			if (a.isPlaying && a.clip.name == clip)
				return true;
		return false;
	}

	static string Countdown()
	{
		GameObject go = GameObject.Find("Countdown");
		return go == null ? null : go.GetComponent<UILabel>().text;
	}

	static void Run(int seed, float seconds)
	{
		Play.Launch();
		UnityEngine.Random.seed = seed;
		Play.Do("wait 0.3", "tap");
		Play.Pieces(seconds);
	}

	[Fact]
	// Pause freezes the run; resume counts 3, 2, 1 down in real time, then the run goes on.
	public void PauseAndResume()
	{
		Run(3, 5);
		Play.Do("pause");
		float jelly = Avatar.This.transform.position.y, goo = DeathSomething.This.transform.position.y;
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("3", Countdown());
		Play.Do("wait 1");
		Assert.Equal(jelly, Avatar.This.transform.position.y);
		Assert.Equal(goo, DeathSomething.This.transform.position.y);
		Assert.Equal("3", Countdown());
		Play.Do("resume");
		Assert.Equal("2", Countdown());
		Play.Do("wait 1");
		Assert.Equal("1", Countdown());
		Assert.Equal(goo, DeathSomething.This.transform.position.y);
		Play.Do("wait 1");
		Assert.Null(Countdown());
		Assert.Equal(1f, Time.timeScale);
		Play.Do("wait 0.5");
		Assert.True(DeathSomething.This.transform.position.y > goo);
		Assert.Equal(0, Host.errors);
	}

	[Fact]
	// Each toggle switches its icon, is saved (with the run's end), and silences or restores what Music plays.
	public void SoundsAndMusicToggle()
	{
		Play.Launch();
		Assert.Contains("playing theme", Play.Do("wait 0.3", "screen"));
		string screen = Play.Do("click Sounds", "click Music", "screen");
		Assert.Contains("button Sounds main_icon_sound_off", screen);
		Assert.Contains("button Music main_icon_music_off", screen);
		Assert.DoesNotContain("playing", screen);
		Assert.False(Playing("tap"));
		Play.Do("tap", "wait 12");
		Assert.True(Avatar.This.isDead);
		Play.Launch(true);
		screen = Play.Do("wait 0.3", "screen");
		Assert.Contains("button Sounds main_icon_sound_off", screen);
		Assert.Contains("button Music main_icon_music_off", screen);
		Assert.DoesNotContain("playing", screen);
		Play.Do("click Rate");
		Assert.False(Playing("tap"));
		screen = Play.Do("click Sounds", "click Music", "screen");
		Assert.Contains("button Sounds main_icon_sound_on", screen);
		Assert.Contains("button Music main_icon_music_on", screen);
		Assert.Contains("playing theme", screen);
		Assert.True(Playing("tap"));
	}

	[Fact]
	// Leaderboards: an error before Google Play connects, the board once it has; Rate opens the store page.
	public void LeaderboardsAndRate()
	{
		Play.Launch();
		Assert.Contains("[Dialog] Error: Log into Google Play  to see the leaderboard.", Play.Do("wait 0.3", "click Leaderboards"));
		Assert.Contains("[Store] open https://play.google.com/store/apps/details?id=com.telbetor.jellyjump", Play.Do("click Rate"));
		Play.Launch(true);
		string output = Play.Do("wait 0.3", "click Leaderboards");
		Assert.Contains("[Google Play] leaderboard", output);
		Assert.DoesNotContain("[Dialog]", output);
	}

	[Fact]
	// Share sends the title, the score and the picture with the score's digits; Preview enlarges it and puts it back.
	public void ShareAndPreview()
	{
		Run(1, 15);
		Play.Do("wait 10");
		Assert.True(Avatar.This.isDead);
		string score = Scores.current.ToString();
		string output = Play.Do("wait 2", "click Share");
		Assert.Contains("[Share] My score | I scored " + score + " points! Can you beat me?", output);
		Texture2D picture = AndroidSocialGate.lastTexture;
		Assert.Same(Screenshot.lastCapture, picture);
		int right = 8 + 8 * score.Length;
		Assert.Equal(Color.white, picture.GetPixel(8, 8));
		Assert.Equal(Color.white, picture.GetPixel(right - 1, 19));
		Assert.Equal(Color.black, picture.GetPixel(right, 8));
		Assert.Equal(Color.black, picture.GetPixel(7, 8));
		Assert.Equal(Color.black, picture.GetPixel(8, 20));
		Assert.Contains("picture Preview: 240x400, scale 4", Play.Do("click Preview", "wait 0.2", "screen"));
		Assert.Contains("picture Preview: 240x400, scale 1", Play.Do("click Preview", "wait 0.2", "screen"));
		Assert.Equal(0, Host.errors);
	}

	[Fact]
	// Remove ads: unpaid billing changes nothing, no store gives an error, a bought product turns ads off on restore and at launch.
	public void RemoveAdsAndRestore()
	{
		Play.Launch();
		Assert.Contains("[Dialog] Error: Store is unavailable now.", Play.Do("wait 0.3", "click NoAds"));
		Play.Launch(true);
		Assert.Contains("[Billing] purchase of jellyjump.removeads not paid", Play.Do("wait 0.3", "click NoAds", "wait 0.1"));
		Assert.True(GameState.ads);
		Assert.True(Play.Shown("NoAds"));
		Play.Do("tap", "wait 12", "click Home", "wait 0.5");
		SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.MarkPurchased("jellyjump.removeads");
		Assert.Contains("[AdMob] banner hidden", Play.Do("click RestoreIAPs"));
		Assert.False(GameState.ads);
		Assert.Null(GameObject.Find("NoAds"));
		Assert.Null(GameObject.Find("RestoreIAPs"));
		Assert.NotNull(GameObject.Find("AdsOff"));
		Play.Launch(true);
		Assert.False(GameState.ads);
		Play.Launch();
		Application.persistentDataPath = Play.folder;
		Scene.Start();
		SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.MarkPurchased("jellyjump.removeads");
		Play.Do("wait 0.1");
		Assert.False(GameState.ads);
		Assert.True(Play.Shown("AdsOff"));
		Assert.Equal(0, Host.errors);
	}

	[Fact]
	// Ads: the Facebook banner is asked first and, when it fails, the AdMob banner shows once the run started.
	public void BannerFallsBackToAdMob()
	{
		Play.Launch();
		Play.Launch(true);
		string output = Play.Do("wait 0.3", "tap", "wait 0.1");
		int facebook = output.IndexOf("[Facebook ads] no banner");
		Assert.True(facebook >= 0);
		Assert.True(output.IndexOf("[AdMob] banner shown") > facebook);
	}

	[Fact]
	// Button, death and pause events each go out with session and record group copies.
	public void AnalyticsEventsCarryGroups()
	{
		Play.Launch();
		Play.Do("wait 0.3", "click Rate", "tap", "wait 5");
		Assert.True(Avatar.This.isDead);
		Play.Do("pause");
		foreach (string e in new string[] { "Button:OnRate", "Scores=0", "SessionsSinceStart=1" })
		{
			Assert.Contains(e, GA.events);
			Assert.Contains("SG_NewPlayer:" + e, GA.events);
			Assert.Contains("RG_NewPlayer:" + e, GA.events);
		}
	}

	[Fact]
	// A wrong argument is told in one line and the next command still runs.
	public void TypedMistakesAreTold()
	{
		Play.Launch();
		Assert.Equal("no key Esc\nnot a number: abc\nnot a number: left\n", Play.Do("key Esc", "wait abc", "drag left").Replace("\r", ""));
		Play.Do("wait 0.3", "tap");
		Assert.True(IngameUI.hasStarted);
	}

	[Fact]
	// Escape quits the app and sends the quit events.
	public void EscapeQuits()
	{
		Play.Launch();
		Play.Do("wait 0.3", "key Escape");
		Assert.True(Host.quit);
		Assert.Contains("QuitOn_ReplayLess5", GA.events);
		Assert.Contains("SG_NewPlayer:SessionsSinceStart=0", GA.events);
	}

	[Fact]
	// OpenStore.Open: in the background the store URL opens at once; otherwise after the product view fails.
	public void OpenStoreFallsBackToUrl()
	{
		TextWriter old = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		OpenStore.Open("123", true);
		string background = output.ToString();
		OpenStore.Open("456", false);
		Console.SetOut(old);
		Assert.Equal("[iOS] open itms-apps://itunes.apple.com/app/id123", background.Trim());
		string view = output.ToString().Substring(background.Length);
		int failed = view.IndexOf("[iOS] product view 456 failed to load");
		Assert.True(failed >= 0);
		Assert.True(view.IndexOf("[iOS] open itms-apps://itunes.apple.com/app/id456") > failed);
	}
}
