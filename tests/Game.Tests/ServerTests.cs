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
		TestRun.Reset();
		SaveGame.ResetSave();
		SteamStandIn.Reset();
		m_Server = new StatsServer.Server();
		m_Server.Start();
		m_strUrl = NetTransporter.server_url;
		// NetTransporter.server_url is static, so its earlier value is kept and put back in
		// Dispose for the tests that follow.
		NetTransporter.server_url = m_Server.Url;
	}

	public void Dispose()
	{
		NetTransporter.server_url = m_strUrl;
		// The NetConfig switches are static and the tests turn them on. All go off again so none
		// carries over into the next test.
		NetConfig.IDLeaderboards = NetConfig.Statistics = NetConfig.News = NetConfig.Tournaments = false;
		NetConfig.Wrecks = NetConfig.Scores = NetConfig.Counters = NetConfig.GlobalPush = false;
		GameSettings.SelectedDifficulty = EGameDifficulty.Default;
		m_Server.Stop();
	}

	// The tournaments' leaderboards (IDLeaderboards, J22/J23) on the stats server: a score goes up through
	// NetTransporter and the players' scores come back.
	[Fact]
	public void ScoreSentThroughNetTransporterComesBackFromTheServer()
	{
		NetConfig.IDLeaderboards = true;
		string strBoard = "t2ournamentSTEAM:1:GLOB";

		int nSent = 0;
		IDLeaderboards.reportScore(1200, strBoard, "76561197960287931", (ok, text) => nSent += ok ? 1 : 0);
		IDLeaderboards.reportScore(900, strBoard, "76561197960287932", (ok, text) => nSent += ok ? 1 : 0);
		Net.RunUntil(() => nSent == 2);

		string strAnswer = null;
		IDLeaderboards.getScore(strBoard, Json.encode(new[] { "76561197960287931", "76561197960287932", "nobody" }), (ok, text) => strAnswer = ok ? text : "failed: " + text);
		Net.RunUntil(() => strAnswer != null);

		JsonArray vScores = (JsonArray)Json.decode(strAnswer);
		Assert.Equal(2, vScores.Count);
		JsonObject best = (JsonObject)Json.decode(vScores[0].ToString());
		Assert.Equal("76561197960287931", best["id"].ToString());
		Assert.Equal("1200", best["val"].ToString());
	}

	// J20: the player's statistics go to the server when the game saves them and come back as a friend's statistics.
	[Fact]
	public void StatisticsSentAreReadBackForTheSignedInPlayer()
	{
		NetConfig.Statistics = true;
		Net.SignInToSteam();
		SaveGame.IsIntroPlayed = true;
		GameStatistics.StarsTotalCollected = 340;
		GameStatistics.IncHumanRescued(false);
		GameStatistics.IncHumanRescued(false);

		string strPlayer = IDSocial.singleton.ID();
		GameStatistics.Save();
		Net.RunUntil(() => m_Server.Store.Handle("get_stats", Json.encode(new[] { strPlayer })) != "[]");

		// the player's score puts them among the app friends, whose statistics HerokuStatistics then downloads
		IDGameCenterWrapper.singleton.ReportScore(500, "GlobalHS", false);
		Net.Frames(5);
		TSingleton<FriendsManager>.singleton.RetrieveAllAppFriends("GlobalHS");
		Net.RunUntil(() => HerokuStatistics.singleton.GetFriendStat(strPlayer, "SC") != 0);

		Assert.Equal(340, HerokuStatistics.singleton.GetFriendStat(strPlayer, "SC"));
		Assert.True(HerokuStatistics.singleton.GetFriendStat(strPlayer, "HR") >= 2);
	}

	// J23: NetConfig downloads the features, and Tournament the timetable of the current tournament; offline they
	// switch on and download nothing until the game comes back with a connection.
	[Fact]
	public void TournamentTakesItsTimetableFromTheServer()
	{
		// A tournament as long as its period leaves no gap between tournaments, so one is active
		// whenever the test runs.
		m_Server.Store.TournamentLength = m_Server.Store.TournamentPeriod;
		// Offline before NetConfig starts, so its first download finds no connection and fetches
		// nothing.
		Application.internetReachability = NetworkReachability.NotReachable;
		Net.SignInToSteam();
		Tournament tournament = new GameObject("Tournament").AddComponent<Tournament>();
		bool bReady = false;
		Action<bool> onReady = ready => bReady = ready;
		Tournament.EventServerDataCompleted += onReady;
		try
		{
			new GameObject("NetConfig").AddComponent<NetConfig>();
			Net.Frames(30);
			Assert.False(NetConfig.Tournaments);
			Assert.False(tournament.isReady);

			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			// The game resuming is what makes NetConfig and Tournament try again, now with a
			// connection.
			Engine.SetPaused(false);
			Net.RunUntil(() => bReady);
		}
		finally
		{
			// The event is static. Removing the handler keeps later Tournaments from calling into
			// this test.
			Tournament.EventServerDataCompleted -= onReady;
		}

		Assert.True(NetConfig.Tournaments);
		Assert.True(tournament.isReady);
		Assert.True(tournament.getTournamentisActive());
		// The store gives the timetable for the current time. Its "config" value ends the
		// leaderboard id.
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
		// With NewsFirstTime already set, the first download is not dropped as the start, so the
		// sent news comes through.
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
		// getNextNews gives null until the download has arrived. The lambda keeps the news it did
		// return.
		Net.RunUntil(() => (received = news.getNextNews()) != null);

		Assert.Equal(sent.uid, received.uid);
		Assert.Equal(3, received.s);
		Assert.Equal(2, received.d);
		Assert.Equal(4, received.n);
	}

	// J20: with no connection NetTransporter reports false at once and keeps the data, which SystemManager
	// sends when the game comes back with a connection; a server that is down reports false too.
	[Fact]
	public void NetTransporterReportsFalseOfflineOrWithTheServerDownAndResendsWhatItKept()
	{
		string strStats = "{\"uid\":\"76561197960287931\",\"stats\":\"{\\\"SC\\\":5}\"}";
		new GameObject("System").AddComponent<SystemManager>();
		Application.internetReachability = NetworkReachability.NotReachable;
		bool? bOffline = null;
		NetTransporter.SendData("send_stats", strStats, (ok, text) => bOffline = ok);
		// Offline, the callback runs before SendData returns, so no frame is stepped before the
		// check.
		Assert.False(bOffline);
		Net.Frames(30);
		Assert.Empty(m_Server.Store.Stats);

		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		// SystemManager sends the kept data when the game resumes with a connection.
		Engine.SetPaused(false);
		Net.RunUntil(() => m_Server.Store.Stats.ContainsKey("76561197960287931"));
		Assert.Equal("{\"SC\":5}", m_Server.Store.Stats["76561197960287931"]);

		// A free port with nothing listening, so the request fails and the callback reports false
		// with an error text.
		NetTransporter.server_url = "http://127.0.0.1:" + StatsServer.Server.FreePort() + "/";	// no server there
		bool? bDown = null;
		string strDown = null;
		NetTransporter.SendData("send_stats", strStats, (ok, text) => { bDown = ok; strDown = text; });
		Net.RunUntil(() => bDown != null);
		Assert.False(bDown);
		Assert.StartsWith("www.error", strDown);
	}

	// J26: the first news that comes down is only a start and is dropped; after it each news is shown once,
	// also after the game starts again (the queue is kept).
	[Fact]
	public void TheFirstNewsIsDroppedAndEachNewsIsShownOnlyOnce()
	{
		NetConfig.News = true;
		Net.SignInToSteam();
		GameNews news = new GameObject("News").AddComponent<GameNews>();
		Net.Frames(2);
		string strPlayer = IDSocial.singleton.ID();

		SendNews(strPlayer, "76561197960287901", 1);
		news.DownloadNews();
		// The first download only sets NewsFirstTime; its news is dropped.
		Net.RunUntil(() => PlayerPrefsWrapper.HasKey("NewsFirstTime"));
		Assert.Null(news.getNextNews());

		SendNews(strPlayer, "76561197960287902", 2);
		SendNews(strPlayer, "76561197960287903", 3);
		news.DownloadNews();
		cNewsData first = null;
		Net.RunUntil(() => (first = news.getNextNews()) != null);

		// the game starts again: the news not read yet is still there, once
		UnityEngine.Object.Destroy(news.gameObject);
		news = new GameObject("News").AddComponent<GameNews>();
		Net.Frames(2);
		cNewsData second = news.getNextNews();
		Assert.NotNull(second);
		Assert.NotEqual(first.uid, second.uid);
		// The stages are 2 and 3, so the two news are the two sent after the start, in either
		// order.
		Assert.Equal(5, first.s + second.s);
		Assert.Null(news.getNextNews());
	}

	private void SendNews(string strTo, string strFrom, int nStage)
	{
		cNewsData sent = new cNewsData();
		sent.uid = strFrom;
		sent.s = nStage;
		sent.d = 1;
		sent.n = 1;
		Dictionary<string, string> vNews = new Dictionary<string, string>();
		vNews.Add("news:" + strTo + ":" + strFrom, Json.encode(sent));
		bool bSent = false;
		NetTransporter.SendData("send_news", Json.encode(vNews), (ok, text) => bSent = ok);
		Net.RunUntil(() => bSent);
	}

	// J20: the stars a friend collected since the last download give stars to harvest from them (1 for each
	// 100), never below 0 and at most 100; the first download only counts where the friend stands.
	[Fact]
	public void StarsAFriendCollectsGiveStarsToHarvestUpToAHundred()
	{
		NetConfig.Statistics = true;
		Net.SignInToSteam();
		string strPlayer = IDSocial.singleton.ID();
		IDGameCenterWrapper.singleton.ReportScore(500, "GlobalHS", false);
		Net.Frames(5);

		// The first download records 1000 and gives nothing to harvest.
		DownloadStarsCollected(strPlayer, 1000, () => PlayerPrefsWrapper.HasKey("SaveStarsCollected_" + strPlayer));
		Assert.Equal(0, PlayerPrefsWrapper.GetInt("harvest_" + strPlayer, 0));
		// 700 more stars since the last download give 7.
		DownloadStarsCollected(strPlayer, 1700, () => PlayerPrefsWrapper.GetInt("SaveStarsCollected_" + strPlayer, 0) == 1700);
		Assert.Equal(7, PlayerPrefsWrapper.GetInt("harvest_" + strPlayer, 0));
		// A lower count, 800 fewer, takes nothing away and adds nothing. 900 becomes the new mark.
		DownloadStarsCollected(strPlayer, 900, () => PlayerPrefsWrapper.GetInt("SaveStarsCollected_" + strPlayer, 0) == 900);
		Assert.Equal(7, PlayerPrefsWrapper.GetInt("harvest_" + strPlayer, 0));
		// 99100 more would give 991, but the harvest is held at 100.
		DownloadStarsCollected(strPlayer, 100000, () => PlayerPrefsWrapper.GetInt("SaveStarsCollected_" + strPlayer, 0) == 100000);
		Assert.Equal(100, PlayerPrefsWrapper.GetInt("harvest_" + strPlayer, 0));
	}

	// The player's stars collected go to the server, then the app friends and their statistics come down.
	private void DownloadStarsCollected(string strPlayer, int nStars, Func<bool> downloaded)
	{
		HerokuStatistics.singleton.SendStats("{\"SC\":" + nStars + "}");
		// Waits until the server holds this very count, so the friends download cannot read the
		// previous one.
		Net.RunUntil(() => m_Server.Store.Handle("get_stats", Json.encode(new[] { strPlayer })).Contains(":" + nStars + "}"));
		TSingleton<FriendsManager>.singleton.RetrieveAllAppFriends("GlobalHS");
		Net.RunUntil(downloaded);
	}

	// J26: the ships lost on a stage are counted at each game over and, when the stage is first completed, sent
	// as news to the app friends (not to the player); later runs of that stage send no news.
	[Fact]
	public void ShipsLostOnAStageAreSentToTheFriendsWhenItIsFirstCompleted()
	{
		NetConfig.News = true;
		GameSettings.SelectedStage = 3;
		GameSettings.SelectedDifficulty = EGameDifficulty.Hard;
		SteamStandIn.Friends.Add(new SteamStandIn.Friend(76561197960287931UL, "Wingman"));
		IDGameCenterWrapperSteam steam = Net.SignInToSteam();
		ulong nPlayer = SteamStandIn.UserId;
		// The friend's score is reported under the friend's id, which makes them an app friend.
		// Then the player signs back in.
		SteamStandIn.UserId = 76561197960287931UL;		// the friend's score on the board
		steam.ReportScore(900, "GlobalHS", false);
		SteamStandIn.UserId = nPlayer;
		Net.Frames(5);
		TSingleton<FriendsManager>.singleton.RetrieveAllAppFriends("GlobalHS");
		Net.RunUntil(() => TSingleton<FriendsManager>.singleton.GetAppFriend("76561197960287931") != null);
		new GameObject("News").AddComponent<GameNews>();
		Net.Frames(2);

		// Two game overs, then the first completion, so the news counts 2 ships lost (n) on stage
		// 3 (s).
		PlayStage(false);
		PlayStage(false);
		PlayStage(true);
		string strFrom = steam.PlayerIdentifier;
		// Only the friend gets the news; none goes to the player.
		Assert.Equal(new[] { "news:76561197960287931:" + strFrom }, m_Server.Store.News.Keys);
		cNewsData sent = Json.decode<cNewsData>(m_Server.Store.News["news:76561197960287931:" + strFrom]);
		Assert.Equal(strFrom, sent.uid);
		Assert.Equal(3, sent.s);
		Assert.Equal(2, sent.d);
		Assert.Equal(2, sent.n);

		// The stage is completed now, so a loss and a win after it send nothing.
		m_Server.Store.News.Clear();
		PlayStage(false);
		PlayStage(true);
		Assert.Empty(m_Server.Store.News);
	}

	// One run of the selected stage, lost or won (the boss killed), until all that it sent has reached the server.
	private static void PlayStage(bool bWon)
	{
		Stage coStage = Levels.BuildStage();
		StageBuilder.SendShipIn();
		if (bWon)
		{
			Boss coBoss = StageBuilder.MakeBoss(100);
			Engine.Step(0.1f);
			coBoss.TakeDamage(10.0f, Vector3.zero);
			Engine.Run(1.2f, 0.1f);
			Assert.True(coStage.isGameCompleted());
		}
		else
		{
			coStage.EvGameOver();
		}
		// Every request is a NetTransporter object, so none left means all that the stage sent has
		// been answered.
		Net.RunUntil(() => UnityEngine.Object.FindObjectsOfType<NetTransporter>().Length == 0);
		UnityEngine.Object.Destroy(coStage.gameObject);
		// Destroy takes effect at the end of the frame, so a frame is stepped before the next
		// stage is built.
		Net.Frames(1);
	}

	// J24: the player takes push messages only once they allowed them; then the server knows them by their alias.
	[Fact]
	public void PushMessagesAreRegisteredOnlyOnceThePlayerAllowedThem()
	{
		IDGameCenterWrapperSteam steam = Net.SignInToSteam();
		PushNotifications push = new GameObject("Push").AddComponent<PushNotifications>();
		PlayerPrefsWrapper.SetInt("PushAllowed", 0);
		push.Register();
		// With pushes not allowed, Register sends nothing. Once no request is left, the server has
		// no push user.
		Net.RunUntil(() => UnityEngine.Object.FindObjectsOfType<NetTransporter>().Length == 0);
		Assert.Empty(m_Server.Store.PushUsers);

		PlayerPrefsWrapper.SetInt("PushAllowed", 1);
		push.Register();
		Net.RunUntil(() => m_Server.Store.PushUsers.Count > 0);
		Assert.Equal(SteamStandIn.PersonaName, m_Server.Store.PushUsers[steam.PlayerIdentifier]);
	}

	// J24: a ship lost by a friend on stage 2 lies there as a wreck for the player, who finds it on flying stage 2
	// past that place; picking it up pays its stars and sends the friend the news.
	[Fact]
	public void AShipLostByAFriendIsAWreckThatThePlayerPicksUp()
	{
		NetConfig.Wrecks = NetConfig.News = true;
		ulong nPlayer = SteamStandIn.UserId;
		SteamStandIn.UserId = 76561197960287931UL;		// the friend, with a score that makes them an app friend
		Net.SignInToSteam().ReportScore(900, "GlobalHS", false);
		Player coShip = MakeWrecksLevel();
		Engine.Run(3.0f, 0.05f);
		// 100 damage loses the ship, and the wreck it leaves goes to the server.
		coShip.TakeDamage(100.0f, coShip.Position);
		Net.RunUntil(() => m_Server.Store.Wrecks.Count > 0);

		// the player's game
		TestRun.Reset();
		SteamStandIn.UserId = nPlayer;
		SteamStandIn.Friends.Add(new SteamStandIn.Friend(76561197960287931UL, "Wingman"));
		Net.SignInToSteam();
		TSingleton<FriendsManager>.singleton.RetrieveAllAppFriends("GlobalHS");
		Net.RunUntil(() => TSingleton<FriendsManager>.singleton.GetAppFriend("76561197960287931") != null);
		MakeWrecksLevel();
		Engine.Run(2.0f, 0.05f);
		// Two seconds in, the ship is not yet past the wreck's place.
		Assert.Null(UnityEngine.Object.FindObjectOfType<FriendWreck>());
		Net.RunUntil(() => UnityEngine.Object.FindObjectOfType<FriendWreck>() != null);
		FriendWreck coWreck = UnityEngine.Object.FindObjectOfType<FriendWreck>();
		Assert.Equal("76561197960287931", coWreck.wreck.ID);

		// the player flies over it, at the stage's own speed, until it is picked up
		GameCamera.singleton.ScrollSpeedUp = 0.0f;
		Net.RunUntil(() =>
		{
			// The mouse follows the wreck's screen position every frame, steering the ship onto
			// it.
			Engine.SetMousePosition(GameCamera.singleton.MainCamera.WorldToScreenPoint(coWreck.transform.position));
			return m_Server.Store.News.Count > 0;
		});
		Assert.Equal(10, TSingleton<Stage>.singleton._Stats_StarsTotal);
		cNewsData news = Json.decode<cNewsData>(new List<string>(m_Server.Store.News.Values)[0]);
		Assert.Equal((int)ENewsType.EXTRAPLANE, news.typ);
		Assert.Equal(SteamStandIn.UserId.ToString(), news.uid);
		Assert.StartsWith("news:76561197960287931:", new List<string>(m_Server.Store.News.Keys)[0]);

		// its stars (the player's own, worth no points) are the player's as the ship flies over them
		for (int i = 0; i < 200 && UnityEngine.Object.FindObjectOfType<BonusStar>() != null; i++)
		{
			Engine.SetMousePosition(GameCamera.singleton.MainCamera.WorldToScreenPoint(UnityEngine.Object.FindObjectOfType<BonusStar>().transform.position));
			Engine.Step(0.05f);
		}
		Assert.True(TSingleton<Stage>.singleton._Stats_StarsCollected > 0);
	}

	// Stage 2's level with the camera flying on (its speed-up), the wrecks manager with
	// its FriendWreck prefab, and the ship sent in (the mouse keeps it low in the middle).
	private static Player MakeWrecksLevel()
	{
		GameSettings.SelectedStage = 2;
		GameplayRuleTests.MakeLevel()._EnableWeapons = false;
		GameCamera.singleton.ScrollSpeedUp = 5.0f;
		Levels.BuildWrecksManager();

		Player coShip = Levels.BuildShip<Player>(GameCamera.singleton, Levels.BuildBulletPrefab(), 1.0f);
		Engine.SetMousePosition(new Vector3(Screen.width * 0.5f, Screen.height * 0.2f, 0.0f));
		StageBuilder.SendShipIn();
		return coShip;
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
			// Fails the test once the wall-clock limit passes without done().
			Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out");
			Engine.Step(1f / 60f);
			// Gives the server's threads time to answer between frames.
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
