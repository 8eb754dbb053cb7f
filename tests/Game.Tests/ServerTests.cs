using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Prime31;
using Steamworks;
using UnityEngine;
using Xunit;

// The game's stats server: the stand-in in stubs/StatsServer runs in-process on a free loopback port, and
// NetTransporter.server_url points at it. Statistics (J20), tournaments (J23) and news (J26) go through it.
public class ServerTests : IDisposable
{
	private readonly StatsServer.Server m_Server;
	private readonly string m_strUrl;

	public ServerTests()
	{
		Engine.Reset();
		SteamStandIn.Reset();
		m_Server = new StatsServer.Server();
		m_Server.Start();
		m_strUrl = NetTransporter.server_url;
		NetTransporter.server_url = m_Server.Url;
	}

	public void Dispose()
	{
		NetTransporter.server_url = m_strUrl;
		NetConfig.IDLeaderboards = NetConfig.Statistics = NetConfig.News = NetConfig.Tournaments = false;
		NetConfig.Wrecks = NetConfig.Scores = NetConfig.Counters = NetConfig.GlobalPush = false;
		m_Server.Stop();
	}

	// The tournaments' leaderboards (IDLeaderboards, J22/J23) on the stats server: a score goes up through
	// NetTransporter and the players' scores come back.
	[Fact]
	public void ScoreSentThroughNetTransporterComesBackFromTheServer()
	{
		NetConfig.IDLeaderboards = true;
		string strBoard = "t2ournamentSTEAM:1:GLOB";

		bool bSent = false;
		IDLeaderboards.reportScore(1200, strBoard, "76561197960287931", (ok, text) => bSent = ok);
		IDLeaderboards.reportScore(900, strBoard, "76561197960287932", null);
		Net.RunUntil(() => bSent);

		string strAnswer = null;
		IDLeaderboards.getScore(strBoard, Json.encode(new[] { "76561197960287931", "76561197960287932", "nobody" }), (ok, text) => strAnswer = ok ? text : "failed: " + text);
		Net.RunUntil(() => strAnswer != null);

		JsonArray vScores = (JsonArray)Json.decode(strAnswer);
		Assert.Equal(2, vScores.Count);
		JsonObject best = (JsonObject)Json.decode(vScores[0].ToString());
		Assert.Equal("76561197960287931", best["id"].ToString());
		Assert.Equal("1200", best["val"].ToString());
	}

	// J20: the player's statistics go to the server and come back as a friend's statistics.
	[Fact]
	public void StatisticsSentAreReadBackForTheSignedInPlayer()
	{
		NetConfig.Statistics = true;
		Net.SignInToSteam();
		GameStatistics.IncHumanRescued(false);
		GameStatistics.IncHumanRescued(false);

		string strPlayer = IDSocial.singleton.ID();
		Dictionary<string, int> vStats = new Dictionary<string, int>();
		vStats.Add("HR", GameStatistics.HumansRescued);
		vStats.Add("SC", 340);
		HerokuStatistics.singleton.SendStats(Json.encode(vStats));
		Net.RunUntil(() => m_Server.Store.Handle("get_stats", Json.encode(new[] { strPlayer })) != "[]");

		// the player's score puts them among the app friends, whose statistics HerokuStatistics then downloads
		IDGameCenterWrapper.singleton.ReportScore(500, "GlobalHS", false);
		Net.Frames(5);
		TSingleton<FriendsManager>.singleton.RetrieveAllAppFriends("GlobalHS");
		Net.RunUntil(() => HerokuStatistics.singleton.GetFriendStat(strPlayer, "SC") != 0);

		Assert.Equal(340, HerokuStatistics.singleton.GetFriendStat(strPlayer, "SC"));
		Assert.True(HerokuStatistics.singleton.GetFriendStat(strPlayer, "HR") >= 2);
	}

	// J23: NetConfig downloads the features, and Tournament the timetable of the current tournament.
	[Fact]
	public void TournamentTakesItsTimetableFromTheServer()
	{
		m_Server.Store.TournamentLength = m_Server.Store.TournamentPeriod;
		Net.SignInToSteam();
		Tournament tournament = new GameObject("Tournament").AddComponent<Tournament>();
		bool bReady = false;
		Action<bool> onReady = ready => bReady = ready;
		Tournament.EventServerDataCompleted += onReady;
		try
		{
			new GameObject("NetConfig").AddComponent<NetConfig>();
			Net.RunUntil(() => bReady);
		}
		finally
		{
			Tournament.EventServerDataCompleted -= onReady;
		}

		Assert.True(NetConfig.Tournaments);
		Assert.True(tournament.isReady);
		Assert.True(tournament.getTournamentisActive());
		Dictionary<string, string> vTimers = Json.decode<Dictionary<string, string>>(m_Server.Store.GetTournamentTimers(DateTime.UtcNow));
		Assert.Equal("t2ournamentSTEAM:" + vTimers["config"], tournament.LeaderboardID());
		Assert.True(tournament.getTimeSpan() > TimeSpan.Zero);
	}

	// J26: news that a friend sent to the player comes down and is read back as cNewsData.
	[Fact]
	public void NewsSentByAFriendIsDecodedFromTheServer()
	{
		NetConfig.News = true;
		Net.SignInToSteam();
		PlayerPrefsWrapper.SetInt("NewsFirstTime", 1);
		GameNews news = new GameObject("News").AddComponent<GameNews>();
		Net.Frames(2);

		string strPlayer = IDSocial.singleton.ID();
		cNewsData sent = new cNewsData();
		sent.uid = "76561197960287999";
		sent.typ = 0;
		sent.s = 3;
		sent.d = 2;
		sent.n = 4;
		Dictionary<string, string> vNews = new Dictionary<string, string>();
		vNews.Add("news:" + strPlayer + ":" + sent.uid, Json.encode(sent));
		bool bSent = false;
		NetTransporter.SendData("send_news", Json.encode(vNews), (ok, text) => bSent = ok);
		Net.RunUntil(() => bSent);

		news.DownloadNews();
		cNewsData received = null;
		Net.RunUntil(() => (received = news.getNextNews()) != null);

		Assert.Equal(sent.uid, received.uid);
		Assert.Equal(3, received.s);
		Assert.Equal(2, received.d);
		Assert.Equal(4, received.n);
	}
}

/// <summary>What the tests of the server and of Steam share: stepping the engine, and signing in as the program does.</summary>
internal static class Net
{
	/// <summary>Steps the engine a frame at a time until done, for at most the given wall-clock seconds (the server answers on its own threads).</summary>
	public static void RunUntil(Func<bool> done, float seconds = 10f)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!done())
		{
			Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out");
			Engine.Step(1f / 60f);
			Thread.Sleep(1);
		}
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count; ++i)
		{
			Engine.Step(1f / 60f);
		}
	}

	/// <summary>SystemManager (which adds friends, Steam and the cloud) and IDSocial, then a few frames for Steam to find its leaderboard.</summary>
	public static IDGameCenterWrapperSteam SignInToSteam()
	{
		GameObject go = new GameObject("System");
		go.AddComponent<SystemManager>();
		go.AddComponent<IDSocial>();
		Frames(5);
		return go.GetComponent<IDGameCenterWrapperSteam>();
	}
}
