using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RunTests
{
	static string Text(string name)
	{
		return GameObject.Find(name).GetComponent<UILabel>().text;
	}

	static List<GameObject> Walls()
	{
		return Host.Objects().FindAll(delegate(GameObject go) { return go.name == "Wall(Clone)" && go.renderer.enabled; });
	}

	static int Marked()
	{
		return Play.Do("screen").Split('\n').Count(delegate(string line) { return line.Trim() == "record marker"; });
	}

	static void Start()
	{
		Play.Do("wait 0.3", "tap", "wait 0.3");
	}

	static string Die()
	{
		DeathSomething.This.transform.position = Avatar.This.transform.position + Vector3.up;
		return Play.Do("wait 0.02");
	}

	[Fact]
	// Launch: supply and costs on screen, services 13 s later on a new install, at once on a later one.
	public void LaunchShowsSupplyAndStartsServices()
	{
		Play.Launch();
		Assert.Contains("label Collectables: 100", Play.Do("screen"));
		Assert.Equal("100", Text("UnlockCost"));
		Assert.Equal("100", Text("HeadStartCost"));
		Assert.Equal("3", Text("HeadStartCount"));
		Assert.DoesNotContain("[Google Play] connected", Play.Do("wait 12.9"));
		Assert.Contains("[Google Play] connected", Play.Do("wait 0.2"));
		GameState.collectables = 150;
		GameState.OnNewAvatar();
		Play.Launch(true);
		Assert.Contains("[Google Play] connected", Play.Do("wait 0.02"));
		Assert.Contains("label Collectables: 150", Play.Do("screen"));
	}

	[Fact]
	// A tap in the first 0.2 s is ignored; a later tap (not a swipe) fades the menu into the running UI.
	public void TapStartsTheRun()
	{
		Play.Launch();
		Play.Do("tap", "wait 0.2", "drag 100", "drag -100");
		Assert.False(IngameUI.hasStarted);
		string screen = Play.Do("tap", "wait 0.5", "screen");
		Assert.True(IngameUI.hasStarted);
		Assert.Contains("label Score: 0", screen);
		Assert.Contains("button Pause", screen);
		Assert.DoesNotContain("label Play", screen);
	}

	[Fact]
	// A run: the jelly jumps, pieces score, camera and goo follow, the background recycles, coins add up.
	public void RunScoresFollowsAndCollects()
	{
		Play.Launch();
		UnityEngine.Random.seed = 1;
		float low = Walls().Min(delegate(GameObject go) { return go.transform.position.y; });
		float top = Walls().Max(delegate(GameObject go) { return go.transform.position.y; });
		Start();
		float y = Avatar.This.transform.position.y;
		Play.Do("tap", "wait 0.1");
		Assert.True(Avatar.This.transform.position.y > y + 0.5f);
		Play.Do("wait 1");
		Play.Pieces(40);
		Assert.True(Scores.current > 0);
		Assert.Equal(Scores.current.ToString(), Text("Score"));
		Assert.True(Camera.main.transform.position.y > 5f);
		Assert.True(DeathSomething.This.transform.position.y > 0f);
		Assert.Equal(4, Walls().Count);
		Assert.True(Walls().Min(delegate(GameObject go) { return go.transform.position.y; }) > low + 8f);
		Assert.True(Walls().Max(delegate(GameObject go) { return go.transform.position.y; }) > top + 8f);
		Assert.True(GameState.collectables > 100);
		// Background pieces of different heights abut.
		BackgroundGenerator stack = new GameObject("Stack").AddComponent<BackgroundGenerator>();
		stack.maxObjectsAhead = 12;
		stack.prefabs = new GameObject[] { Piece("Low", 1f), Piece("High", 3f) };
		Host.Frame();
		List<GameObject> pieces = Host.Objects().FindAll(delegate(GameObject go) { return go.transform.parent == stack.transform && go.renderer.enabled; });
		pieces.Sort(delegate(GameObject a, GameObject b) { return a.transform.position.y.CompareTo(b.transform.position.y); });
		for (int i = 1; i < pieces.Count; i++)
			Assert.Equal(Half(pieces[i - 1]) + Half(pieces[i]), pieces[i].transform.position.y - pieces[i - 1].transform.position.y, 3);
		Assert.Equal(0, Host.errors);
	}

	static GameObject Piece(string name, float height)
	{
		GameObject go = Host.Prefab(new GameObject(name));
		go.AddComponent<MeshFilter>().sharedMesh = new Mesh();
		go.GetComponent<MeshFilter>().sharedMesh.bounds = new Bounds(Vector3.zero, new Vector3(10f, 0.1f, height));
		go.AddComponent<MeshRenderer>();
		return go;
	}

	static float Half(GameObject piece)
	{
		return piece.GetComponent<MeshFilter>().sharedMesh.bounds.extents.z;
	}

	[Fact]
	// Passing the old best plays the new-record marker once and leaves the saved best alone.
	public void NewRecordMarkerShowsOnce()
	{
		Play.Launch();
		UnityEngine.Random.seed = 1;
		Start();
		Play.Pieces(8);
		Die();
		int best = GameState.highscore;
		Play.Do("wait 2", "click Home", "wait 0.3");
		UnityEngine.Random.seed = 2;
		Play.Do("tap");
		for (int i = 0; i < 40 && Marked() == 0; i++)
			Play.Pieces(1);
		Play.Pieces(3);
		Assert.Equal(1, Marked());
		Assert.True(best > 0 && Scores.current > best);
		Assert.Equal(best, GameState.highscore);
		Assert.Equal(0, Host.errors);
	}

	[Fact]
	// A piece pushing the jelly off course ends the run, and so does the goo reaching it.
	public void PieceOrGooEndsTheRun()
	{
		Play.Launch();
		UnityEngine.Random.seed = 1;
		Start();
		Play.Do("wait 5");
		Assert.True(Avatar.This.isDead);
		Play.Launch();
		Start();
		Assert.False(Avatar.This.isDead);
		Die();
		Assert.True(Avatar.This.isDead);
	}

	[Fact]
	// After finishDelay the finish panel shows score and best; the best is saved and sent to the leaderboard.
	public void FinishShowsSavesAndSendsTheBest()
	{
		Play.Launch();
		Play.Launch(true);
		UnityEngine.Random.seed = 1;
		Start();
		Play.Pieces(7);
		int score = Scores.current;
		Assert.Contains("[Google Play] score " + score + " sent to ", Die());
		Assert.DoesNotContain("FinishScore", Play.Do("wait 1.4", "screen"));
		string screen = Play.Do("wait 0.2", "screen");
		Assert.Contains("label FinishScore: " + score, screen);
		Assert.Contains("label BestText: New best score", screen);
		Assert.Contains("label BestScore: " + score, screen);
		Play.Do("click Restart");
		Die();
		screen = Play.Do("wait 2", "screen");
		Assert.Contains("label FinishScore: 0", screen);
		Assert.Contains("label BestText: Best score", screen);
		Assert.Contains("label BestScore: " + score, screen);
		Play.Launch(true);
		Assert.Equal(score, GameState.highscore);
	}

	[Fact]
	// An interstitial shows 0.7 s after every 4th end of a run, also when a load before failed.
	public void InterstitialAfterFourthEnd()
	{
		Play.Launch();
		Play.Launch(true);
		Start();
		string before = "";
		for (int i = 0; i < 3; i++)
			before += Die() + Play.Do("wait 2", "click Restart");
		Assert.DoesNotContain("[AdMob] interstitial shown", before + Die() + Play.Do("wait 0.6"));
		Assert.Contains("[AdMob] interstitial shown", Play.Do("wait 0.2"));
		// The next load fails offline; the one before the next 4th end is tried again.
		GoogleMobileAds.Api.InterstitialAd.offline = true;
		Play.Do("wait 2", "click Restart");
		GoogleMobileAds.Api.InterstitialAd.offline = false;
		for (int i = 0; i < 3; i++)
		{
			Die();
			Play.Do("wait 2", "click Restart");
		}
		Assert.Contains("[AdMob] interstitial shown", Die() + Play.Do("wait 0.8"));
	}

	[Fact]
	// Restart begins the next run at once and switches level after 2 or 3 restarts.
	public void RestartStartsAtOnceAndSwitchesLevel()
	{
		Play.Launch();
		GameState.playedThisLevel = 0;
		GameState.lastPlayedLevels.Clear();
		Start();
		Die();
		string screen = Play.Do("wait 2", "click Restart", "wait 0.1", "screen");
		Assert.True(IngameUI.hasStarted);
		Assert.Contains("button Pause", screen);
		Assert.Contains("level 0, ", screen);
		for (int i = 0; i < 2; i++)
		{
			Die();
			Play.Do("wait 2", "click Restart", "wait 0.1");
		}
		Assert.Contains("level 1, ", Play.Do("screen"));
		Assert.True(IngameUI.hasStarted);
	}

	[Fact]
	// RestartIngame begins the run again from a fresh scene.
	public void RestartIngameRestartsTheRun()
	{
		Play.Launch();
		UnityEngine.Random.seed = 1;
		Start();
		Play.Pieces(6);
		Assert.True(Scores.current > 0);
		Play.Do("click RestartIngame", "wait 0.1");
		Assert.Equal(0, Scores.current);
		Assert.True(IngameUI.hasStarted);
		Assert.False(Avatar.This.isDead);
	}

	[Fact]
	// Home goes back to the menu.
	public void HomeGoesBackToTheMenu()
	{
		Play.Launch();
		Start();
		Die();
		string screen = Play.Do("wait 2", "click Home", "wait 0.5", "screen");
		Assert.True(GameState.inMenu);
		Assert.False(IngameUI.hasStarted);
		Assert.Contains("label Play: Tap to play", screen);
	}
}
