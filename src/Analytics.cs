/*
 * Sends design events through GA.API, each one tagged three ways: plain, prefixed with the
 * player's replay-count group, and prefixed with the highscore group. The constructor stores
 * itself in a static instance and computes both groups, so the static reporting methods need one
 * Analytics to have been constructed first. OnDeath updates the persisted replay counters through
 * GameState, recomputes the groups, and reports the score, the session time and a ten-game
 * average.
 */
using UnityEngine;

public class Analytics
{
	private enum SessionsGroup
	{
		SG_NewPlayer,
		SG_Begginer,
		SG_PreEngaged,
		SG_Engaged,
		SG_HighlyEngaged
	}
	
	private enum RecordGroup
	{
		RG_NewPlayer,
		RG_Noob,
		RG_Normal,
		RG_NotBad,
		RG_Pro,
		RG_Melrator
	}
	
	private SessionsGroup sg;
	private RecordGroup rg;

	private static Analytics instance;

	public Analytics()
	{
		instance = this;
		sg = FindSessionsGroup();
		rg = FindRecordGroup(GameState.highscore);
	}

	private SessionsGroup FindSessionsGroup()
	{
		// Buckets by replays: 0–9, 10–29, 30–99, 100–499, then 500 and up; for example 45 replays
		// gives SG_PreEngaged.
		int replayCnt = GameState.replayCnt;
		if ( replayCnt < 10 )
			return SessionsGroup.SG_NewPlayer;
		if ( replayCnt < 30 )
			return SessionsGroup.SG_Begginer;
		if ( replayCnt < 100 )
			return SessionsGroup.SG_PreEngaged;
		if ( replayCnt < 500 )
			return SessionsGroup.SG_Engaged;
		return SessionsGroup.SG_HighlyEngaged;
	}

	private RecordGroup FindRecordGroup(int highscore)
	{
		// Example: a highscore of 75 fails the first three tests and returns RG_NotBad, while 200
		// or more returns RG_Melrator.
		if ( highscore < 10 )
			return RecordGroup.RG_NewPlayer;
		if ( highscore < 20 )
			return RecordGroup.RG_Noob;
		if ( highscore < 60 )
			return RecordGroup.RG_Normal;
		if ( highscore < 100 )
			return RecordGroup.RG_NotBad;
		if ( highscore < 200 )
			return RecordGroup.RG_Pro;
		return RecordGroup.RG_Melrator;
	}

	public static float iOSVersion
	{
		get
		{
			float result = -1f;
			string value = SystemInfo.operatingSystem.Replace("iPhone OS ", string.Empty);
			float.TryParse(value.Split('.')[0], out result);
			return result;
		}
	}

	private void ReportDesign(string eventName, float? eventValue)
	{
		GA.API.Design.NewEvent(eventName, eventValue);
		// The enum name becomes a prefix, so one call sends, for example, "Scores",
		// "SG_Engaged:Scores" and "RG_Pro:Scores".
		GA.API.Design.NewEvent(sg.ToString() + ":" + eventName, eventValue);
		GA.API.Design.NewEvent(rg.ToString() + ":" + eventName, eventValue);
	}

	public static void OnQuitOrPause(int sessionsSinceStart)
	{
		// The replay and highscore checks are independent, so one quit can send zero, one or two
		// of these events before the session count.
		if ( GameState.replayCnt < 5 )
			GA.API.Design.NewEvent("QuitOn_ReplayLess5");
		else if ( GameState.replayCnt < 10 )
			GA.API.Design.NewEvent("QuitOn_ReplayLess10");

		if ( GameState.highscore < 5 )
			GA.API.Design.NewEvent("QuitOn_HighscoreLess5");
		else if ( GameState.highscore < 10 )
			GA.API.Design.NewEvent("QuitOn_HighscoreLess10");

		instance.ReportDesign("SessionsSinceStart", sessionsSinceStart);
	}

	public static void OnBtn(string btnName)
	{
		instance.ReportDesign("Button:" + btnName, null);
	}


	public static void OnCraft(int time)
	{
		instance.ReportDesign("Craft", GameState.replayCnt);
		GA.API.Design.NewEvent("CraftFunnel:Jelly" + time);
	}

	public static void OnFirstCraft()
	{
		instance.ReportDesign("FirstCraft", GameState.replayCnt);
	}

	public static void OnTryToCraft()
	{
		if ( GameState.firstTimeTryToCraft )
		{
			instance.ReportDesign("FirstTryToCraft", GameState.replayCnt);
			GameState.firstTimeTryToCraft = false;
		}
		else
			instance.ReportDesign("TryToCraft", null);
	}

	public static void OnHeadStart(int count)
	{
		if ( count == 0 )
			return;
		// A count of zero sends nothing; otherwise the count becomes part of the event name.
		instance.ReportDesign("HeadStart" + count, 1f);
	}

	public void OnDeath(float time, int lastHighscore)
	{
		GameState.replayCnt ++;
		GameState.replayCntPerRG ++;
		// averageScores holds a running sum of scores since the last tenth game, not a mean.
		GameState.averageScores += Scores.current;

		this.sg = this.FindSessionsGroup();
		this.rg = this.FindRecordGroup(GameState.highscore);


		// lastHighscore is the record before this game, so comparing its group with the new one
		// detects a crossing. For example, 55 then 62 sends RG_Normal:Sessions with the games
		// played in that group and restarts the count.
		RecordGroup lastRG = this.FindRecordGroup(lastHighscore);
		if ( lastRG != this.rg )
		{
			GA.API.Design.NewEvent(lastRG.ToString() + ":Sessions", GameState.replayCntPerRG);
			GameState.replayCntPerRG = 0;
		}

		ReportDesign("Scores", Scores.current);

		ReportDesign("SessionTime", time);

		// Every tenth replay the sum is divided by 10 and cleared; for example, scores summing to
		// 340 report 34.
		if ( GameState.replayCnt % 10 == 0 )
		{
			float aveScores = GameState.averageScores / 10f;
			GameState.averageScores = 0;
			ReportDesign("AverageScores_Last10", aveScores);
		}
	}
}
