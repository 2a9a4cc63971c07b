using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class SaveTests
{
	[Fact]
	// A new install gets the starting supply and ads; a later launch reads back what was saved.
	public void LaunchReadsBackTheSave()
	{
		Play.Launch();
		Assert.Equal(100, GameState.collectables);
		Assert.True(GameState.ads);
		Play.Do("wait 13.1");
		GameState.ads = false;
		GameState.collectables = 7;
		GameState.availableSkins = new string[] { "Blue" };
		GameState.averageScores = 2.5f;
		GameState.OnNewAvatar();
		Play.Launch(true);
		Assert.Equal(7, GameState.collectables);
		Assert.False(GameState.ads);
		Assert.Equal(new string[] { "Blue" }, GameState.availableSkins);
		Assert.Equal(2.5f, GameState.averageScores);
		Assert.Equal(0, Host.errors);
	}

	[Fact]
	// The binder refuses a save that holds a type outside its list; the load goes on with an empty table.
	public void ForeignTypeInSaveIsRefused()
	{
		Play.Launch();
		Hashtable table = new Hashtable();
		table["clkt"] = new List<int>();
		using (FileStream file = File.Create(Path.Combine(Play.folder, "gameinfo.dat")))
			new BinaryFormatter().Serialize(file, table);
		GameInfo info = new GameInfo();
		info.Load();
		Assert.False(info.Contains("clkt"));
	}

	[Fact]
	// A returning player's events carry the saved session and record groups right after launch.
	public void ReturningPlayerGroupsAfterLaunch()
	{
		Play.Launch();
		Scores.current = 25;
		GameState.OnGameEnded();
		GameState.replayCnt = 12;
		GameState.OnNewAvatar();
		Play.Launch(true);
		Play.Do("wait 0.3", "click Rate");
		Assert.Contains("SG_Begginer:Button:OnRate", GA.events);
		Assert.Contains("RG_Normal:Button:OnRate", GA.events);
	}

	[Fact]
	// Count is true only while the run is past a best the player already had.
	public void CountIsTrueOnlyPastAnOldBest()
	{
		Play.Launch();
		Assert.False(Scores.Count(50));
		Scores.current = 5;
		GameState.OnGameEnded();
		Scores.current = 0;
		Assert.False(Scores.Count(3));
		Assert.False(Scores.Count(2));
		Assert.True(Scores.Count(1));
	}
}
