/*
 * Tests of the skin showroom and the head start. Each test launches a fresh install with
 * Play.Launch, drives taps, drags and clicks through Play.Do, then checks static state (GameState,
 * Showroom, StartPlatform), the analytics events in GA.events and Host.errors. To start from an
 * earlier best or supply, a test sets the values, calls OnGameEnded or OnNewAvatar, and relaunches
 * on the same save with Launch(true).
 */
using System;
using UnityEngine;
using Xunit;

public class ShowroomTests
{
	static UIButton Unlock()
	{
		return GameObject.Find("Unlock").GetComponent<UIButton>();
	}

	/// <summary>
	/// Counts exact matches in GA.events. The list keeps growing through the test, so a count still
	/// at 1 after more browsing means the event was not sent again.
	/// </summary>
	static int Count(string name)
	{
		return GA.events.FindAll(delegate(string e) { return e == name; }).Count;
	}

	static float Y(Component c)
	{
		return c.transform.position.y;
	}

	[Fact]
	// Swipes browse the skins: a locked one offers Unlock (tries to craft reported), an owned one Play; a tap is no swipe.
	public void SwipeShowsNextJelly()
	{
		Play.Launch();
		// The 0.3 s wait gets past the first 0.2 s, in which input is ignored. A drag of -100
		// moves one skin forward.
		Play.Do("wait 0.3", "drag -100", "wait 0.3");
		Assert.Contains(", jelly Pink ", Play.Do("screen"));
		Assert.True(Play.Shown("Unlock") && Unlock().isEnabled);
		Assert.False(Play.Shown("Play"));
		Assert.Equal(1, Count("FirstTryToCraft=0"));
		Play.Do("drag -100", "wait 0.3");
		Assert.Equal("Blue", Avatar.This.renderer.material.name);
		Assert.Equal(1, Count("TryToCraft"));
		Assert.Equal(1, Count("FirstTryToCraft=0"));
		// Traced from the start: Green, -100 Pink, -100 Blue, +100 Pink, +100 Green. So two
		// forward drags return to the owned starting skin.
		Play.Do("drag 100", "drag 100", "wait 0.3");
		Assert.Equal("Green", Avatar.This.renderer.material.name);
		Assert.True(Play.Shown("Play"));
		Assert.False(Play.Shown("Unlock"));
		Assert.False(IngameUI.hasStarted);
		Play.Do("tap");
		Assert.Equal("Green", Avatar.This.renderer.material.name);
		Assert.True(IngameUI.hasStarted);
		Assert.Equal(0, Host.errors);
	}

	[Fact]
	// Unlock is shown disabled while the player has fewer collectables than the cost.
	public void UnlockNeedsCost()
	{
		Play.Launch();
		// 99 is one below the unlock cost of 100, so the button shows but stays disabled.
		GameState.collectables = 99;
		Play.Do("wait 0.3", "drag -100", "wait 0.3");
		Assert.True(Play.Shown("Unlock"));
		Assert.False(Unlock().isEnabled);
		Assert.Contains("Unlock is disabled", Play.Do("click Unlock"));
		Assert.False(Showroom.crafting);
	}

	[Fact]
	// Crafting: the machine fills while the counter runs down, the new jelly becomes the owned, selected main one, charged once and saved.
	public void CraftMakesNewJelly()
	{
		Play.Launch();
		Avatar old = Avatar.This;
		Play.Do("wait 0.3", "drag -100", "click Unlock");
		Assert.True(Showroom.crafting);
		Assert.NotNull(GameObject.Find("Crafter(Clone)"));
		UILabel label = GameObject.Find("Collectables").GetComponent<UILabel>();
		// The test samples fill and counter after 2 s and again 1 s later, so both are caught
		// mid-craft. counted < 100 shows the countdown had already left the starting supply.
		Play.Do("wait 2");
		float fill = Showroom.fillProgress;
		int counted = int.Parse(label.text);
		Play.Do("wait 1");
		Assert.True(Showroom.fillProgress < fill);
		Assert.True(int.Parse(label.text) < counted && counted < 100);
		Play.Do("wait 5");
		Assert.False(Showroom.crafting);
		Assert.NotSame(old, Avatar.This);
		Assert.False(Avatar.This.showRoom);
		Assert.True(old.showRoom);
		string skin = Showroom.avatar.name;
		Assert.NotEqual("Green", skin);
		Assert.Equal(new string[] { skin }, GameState.availableSkins);
		Assert.Equal(skin, Avatar.This.renderer.material.name);
		Assert.Equal(Array.FindIndex(Showroom.This.skins, delegate(Showroom.Skin s) { return s.name == skin; }), GameState.selectedSkin);
		// The starting 100 minus one cost of 100 leaves 0, so the jelly was charged exactly once.
		Assert.Equal(0, GameState.collectables);
		Assert.Equal("0", label.text);
		Assert.True(Play.Shown("Play"));
		Assert.Contains("FirstCraft=0", GA.events);
		Assert.Contains("CraftFunnel:Jelly2", GA.events);
		Assert.Equal(0, Host.errors);
		// Relaunching on the same folder checks that the charge and the new skin were saved, not
		// just held in memory.
		Play.Launch(true);
		Assert.Equal(0, GameState.collectables);
		Assert.Equal(skin, Avatar.This.renderer.material.name);
		Assert.True(Showroom.canPlay);
	}

	[Fact]
	// Head start: charged, the platform lifts the jelly with goo and camera chasing, a tap closes the offer and the run starts at Medium.
	public void HeadStartLiftsAndHardens()
	{
		Play.Launch();
		// This saves a best of 35 and a supply of 200 before relaunching, so one HeadStart click
		// is affordable and should leave 100.
		Scores.current = 35;
		GameState.OnGameEnded();
		GameState.collectables = 200;
		GameState.OnNewAvatar();
		Play.Launch(true);
		Play.Do("wait 0.3", "tap");
		Assert.True(Play.Shown("HeadStart"));
		float jelly = Y(Avatar.This), goo = Y(DeathSomething.This), cam = Y(Camera.main);
		Play.Do("click HeadStart");
		Assert.Equal(100, GameState.collectables);
		Assert.Equal(1, StartPlatform.ahead);
		Assert.False(StartPlatform.hasDone);
		Play.Do("wait 2");
		Assert.True(StartPlatform.hasDone);
		// The platform lift should come to about 5 units, with 0.2 either way allowed.
		Assert.InRange(Y(Avatar.This) - jelly, 4.8f, 5.2f);
		Assert.True(Y(DeathSomething.This) > goo + 3f);
		Assert.True(Y(Camera.main) > cam + 2f);
		Assert.True(Play.Shown("HeadStart"));
		Play.Do("tap", "wait 0.3");
		Assert.False(Play.Shown("HeadStart"));
		Assert.InRange(Y(Avatar.This) - jelly, 4.8f, 5.2f);
		Assert.Contains("HeadStart1=1", GA.events);
		Play.Do("wait 1");
		int pieces = 0;
		foreach (GameObject go in Host.Objects())
		{
			Move m = go.GetComponent<Move>();
			if (m != null)
			{
				pieces++;
				// After the head start, every moving piece must come from one of these three
				// prefabs and be worth 2 points.
				Assert.Contains(m.transform.root.gameObject.name, new string[] { "FastLeft(Clone)", "FastRight(Clone)", "Swing(Clone)" });
				Assert.Equal(2, m.points);
			}
		}
		Assert.True(pieces > 0);
		Assert.Equal(0, Host.errors);
	}

	[Fact]
	// No more than maxHeadStarts are charged, however many the player could afford.
	public void HeadStartsStopAtMax()
	{
		Play.Launch();
		Scores.current = 45;
		GameState.OnGameEnded();
		GameState.collectables = 500;
		GameState.OnNewAvatar();
		Play.Launch(true);
		Play.Do("wait 0.3", "tap");
		for (int i = 0; i < 5; i++)
			Play.Do("click HeadStart");
		// 500 minus 3 × 100 leaves 200: only three of the five clicks were charged, matching the
		// HeadStartCount of 3.
		Assert.Equal(200, GameState.collectables);
		Assert.Equal(3, StartPlatform.ahead);
	}
}
