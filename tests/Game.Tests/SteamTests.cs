using System;
using System.Collections.Generic;
using System.IO;
using Steamworks;
using UnityEngine;
using Xunit;

// The game's Steam code (IDGameCenterWrapperSteam, IDCloudWrapperSteam) on the stand-in Steam, whose leaderboards,
// achievements and remote storage work locally: achievements (J21), leaderboards (J22), friends (J24), cloud save (J25).
public class SteamTests : IDisposable
{
	private readonly string m_strCloud;
	private readonly string m_strDataPath;
	private readonly string m_strPrefs;

	public SteamTests()
	{
		// PlayerPrefs of their own, as the cloud's and the cached scores' keys live there
		m_strDataPath = Engine.PersistentDataPath;
		m_strPrefs = Path.Combine(TestRun.Folder, "steam-prefs-" + Guid.NewGuid().ToString("N"));
		Engine.PersistentDataPath = m_strPrefs;
		TestRun.Reset();
		SteamStandIn.Reset();
		// A remote storage folder of its own; the cloud file CloudData.dat is looked for there.
		m_strCloud = Path.Combine(TestRun.Folder, "steam-cloud-" + Guid.NewGuid().ToString("N"));
		SteamStandIn.RemoteStorageFolder = m_strCloud;
	}

	public void Dispose()
	{
		SteamStandIn.Reset();
		IDCloudWrapper.CloudEnabled = false;
		Engine.PersistentDataPath = m_strDataPath;
		foreach (string strFolder in new[] { m_strCloud, m_strPrefs })
		{
			if (Directory.Exists(strFolder))
			{
				Directory.Delete(strFolder, true);
			}
		}
	}

	// J21
	[Fact]
	public void AchievementsAreSetOnSteamAndResetClearsThem()
	{
		IDGameCenterWrapperSteam steam = Net.SignInToSteam();
		Assert.True(steam.IsLoggedIn);

		steam.ReportAchievement("SFA_00");
		// At 50 percent the achievement is reported but not completed, so it stays out of the
		// list.
		steam.ReportAchievement("SFA_01", 50f);

		Assert.True(steam.IsAchievementCompleted("SFA_00"));
		Assert.False(steam.IsAchievementCompleted("SFA_01"));
		Assert.Equal(new List<string> { "SFA_00" }, SteamStandIn.Achievements);

		steam.ResetAchievements();
		Assert.Empty(SteamStandIn.Achievements);
	}

	// J22
	[Fact]
	public void ScoreReportedToSteamComesBackWithItsRank()
	{
		IDGameCenterWrapperSteam steam = Net.SignInToSteam();
		string strReported = null;
		Dictionary<string, IDGameCenterWrapper.GCFriend> vEntries = null;
		Action<string> onReported = board => strReported = board;
		Action<string, Dictionary<string, IDGameCenterWrapper.GCFriend>> onEntries = (board, entries) => vEntries = entries;
		IDGameCenterWrapper.EventReportScoreSuccess += onReported;
		IDGameCenterWrapper.EventRetrieveAppFriendsSuccess += onEntries;
		try
		{
			steam.ReportScore(2500, "GlobalHS", false);
			// The lower score after the higher does not replace it: the board keeps 2500, at rank
			// 1.
			steam.ReportScore(1800, "GlobalHS", false);
			// Reporting is asynchronous; the callbacks arrive while frames run.
			Net.RunUntil(() => strReported != null);
			steam.RetrieveAppFriends("GlobalHS");
			Net.RunUntil(() => vEntries != null);
		}
		finally
		{
			IDGameCenterWrapper.EventReportScoreSuccess -= onReported;
			IDGameCenterWrapper.EventRetrieveAppFriendsSuccess -= onEntries;
		}

		Assert.Equal("GlobalHS", strReported);
		IDGameCenterWrapper.GCFriend me = vEntries[steam.PlayerIdentifier];
		Assert.Equal(2500, me._Value);
		Assert.Equal(1, me._Rank);
		Assert.Equal(SteamStandIn.PersonaName, me._Alias);
	}

	// J24
	[Fact]
	public void FriendsComeFromSteamAndTheAppFriendsAreRanked()
	{
		// A 64-bit Steam id; friends are keyed by it as a decimal string.
		SteamStandIn.Friends.Add(new SteamStandIn.Friend(76561197960287931UL, "Wingman"));
		IDGameCenterWrapperSteam steam = Net.SignInToSteam();

		Dictionary<string, IDGameCenterWrapper.GCFriend> vFriends = steam.GetAllFriends();
		Assert.Equal("Wingman", vFriends["76561197960287931"]._Alias);
		Assert.True(vFriends.ContainsKey(steam.PlayerIdentifier));

		List<IDGameCenterWrapper.GCFriend> vAppFriends = null;
		Action<List<IDGameCenterWrapper.GCFriend>> onFriends = friends => vAppFriends = friends;
		FriendsManager.EventRetrieveAllAppFriendsCompleted += onFriends;
		try
		{
			// The player's own score goes first, so the player is on the board as an app friend.
			steam.ReportScore(700, "GlobalHS", false);
			Net.Frames(5);
			TSingleton<FriendsManager>.singleton.RetrieveAllAppFriends("GlobalHS");
			Net.RunUntil(() => vAppFriends != null && vAppFriends.Count > 0);
		}
		finally
		{
			FriendsManager.EventRetrieveAllAppFriendsCompleted -= onFriends;
		}

		IDGameCenterWrapper.GCFriend me = TSingleton<FriendsManager>.singleton.GetAppFriend(steam.PlayerIdentifier);
		Assert.NotNull(me);
		Assert.Equal(700, me._Value);
		Assert.Equal(1, vAppFriends[0]._Rank);
	}

	// J25
	[Fact]
	public void CloudSaveGoesToSteamRemoteStorageAndComesBack()
	{
		Net.SignInToSteam();
		IDCloudWrapper.CloudEnabled = true;
		Assert.True(IDCloudWrapper.CloudAvailable);

		IDCloudWrapper.SetIntForCloud("StarsSpentInShop", 4200);
		IDCloudWrapper.Save();
		Assert.True(File.Exists(Path.Combine(m_strCloud, "CloudData.dat")));

		IDCloudWrapper.Load();
		Assert.True(IDCloudWrapper.HasDataFromCloud);
		// A different local value, which the cloud's must overwrite.
		PlayerPrefsWrapper.SetInt("StarsSpentInShop", 10);
		TSingleton<IDCloudManager>.singleton.ConsumeCloudData();

		Assert.Equal(4200, PlayerPrefsWrapper.GetInt("StarsSpentInShop", 0));
		// Consumed once: the cloud data is gone afterwards.
		Assert.False(IDCloudWrapper.HasDataFromCloud);
	}

	// J21/J22: without Steam a score is refused and kept (only the better of two) and an achievement is not set; the
	// kept score outlives the session and goes up once Steam runs, while a score over the game's cap never goes up.
	[Fact]
	public void ScoresMadeWithoutSteamAreKeptAndSentOnceSteamRuns()
	{
		int nFailed = 0;
		Dictionary<string, IDGameCenterWrapper.GCFriend> vEntries = null;
		Action<string> onFailed = error => ++nFailed;
		Action<string, Dictionary<string, IDGameCenterWrapper.GCFriend>> onEntries = (board, entries) => vEntries = entries;
		IDGameCenterWrapper.EventReportScoreFailed += onFailed;
		IDGameCenterWrapper.EventRetrieveAppFriendsSuccess += onEntries;
		try
		{
			// Steam is down at the sign-in. Both scores fail, and the better one, 3000, is kept.
			SteamStandIn.Running = false;
			IDGameCenterWrapperSteam steam = Net.SignInToSteam();
			steam.ReportScore(3000, "GlobalHS", false);
			steam.ReportScore(1200, "GlobalHS", false);
			steam.ReportAchievement("SFA_02");
			Assert.Equal(2, nFailed);
			Assert.Empty(SteamStandIn.Achievements);
			Engine.SetPaused(true);

			// the next session, with Steam running
			TestRun.Reset();
			SteamStandIn.Running = true;
			steam = Net.SignInToSteam();
			steam.SubmitCachedScores();
			Net.Frames(2);
			// Over the cap: refused, the third failure. The board still shows 3000.
			steam.ReportScore(38567891, "GlobalHS", false);
			Assert.Equal(3, nFailed);
			steam.RetrieveAppFriends("GlobalHS");
			Net.RunUntil(() => vEntries != null);
		}
		finally
		{
			IDGameCenterWrapper.EventReportScoreFailed -= onFailed;
			IDGameCenterWrapper.EventRetrieveAppFriendsSuccess -= onEntries;
		}

		Assert.Equal(3000, vEntries[SteamStandIn.UserId.ToString()]._Value);
	}

	// J22: the local (regional) tournament leaderboard keeps the server's order and ranks; with the player far down a
	// long list it shows only _MaxNumFriendsToShow entries: the player, those just above and the one below.
	[Fact]
	public void LocalLeaderboardShowsTheEntriesAroundThePlayer()
	{
		// A local stats server for this test. Its URL and the leaderboard switch go back in the
		// finally.
		StatsServer.Server server = new StatsServer.Server();
		server.Start();
		string strUrl = NetTransporter.server_url;
		NetTransporter.server_url = server.Url;
		NetConfig.IDLeaderboards = true;
		try
		{
			IDGameCenterWrapperSteam steam = Net.SignInToSteam();
			new GameObject("Localization").AddComponent<LocalizationManager>();
			Tournament coTournament = new GameObject("Tournament").AddComponent<Tournament>();

			// eight players and the player (2500, ninth by id, eighth by score) on the player's regional board
			Dictionary<string, long> vBoard = new Dictionary<string, long>();
			vBoard.Add(steam.PlayerIdentifier, 2500);
			// Scores run from 9000 down to 2000 for i = 1 to 8. The player's 2500 lies between
			// 3000 and 2000: eighth.
			for (int i = 1; i <= 8; ++i)
			{
				vBoard.Add("7656119796028790" + i, 1000 * (10 - i));
			}
			// The regional board's key: the tournament's leaderboard id, a colon and the player's
			// country.
			server.Store.Scores[coTournament.LeaderboardID() + ":" + SteamStandIn.Country] = vBoard;

			LeaderboardControlerTLocal coBoard = LocalLeaderboard(5);
			steam.ReportScore(2500, "GlobalHS", false);
			Net.Frames(5);
			TSingleton<FriendsManager>.singleton.RetrieveAllAppFriends("GlobalHS");
			Net.RunUntil(() => coBoard._AllItems.GetComponentsInChildren<GUIFriend>().Length > 0);
			Net.Frames(2);

			GUIFriend[] tSlots = coBoard._AllItems.GetComponentsInChildren<GUIFriend>();
			// With five slots: three above the player (5000, 4000, 3000), the player, and one
			// below (2000), at ranks 5 to 9.
			Assert.Equal(new[] { "05", "06", "07", "08", "09" }, Array.ConvertAll(tSlots, slot => slot._FriendIndex.text));
			// Scores are nine digits in groups of three.
			Assert.Equal(new[] { "000 005 000", "000 004 000", "000 003 000", "000 002 500", "000 002 000" }, Array.ConvertAll(tSlots, slot => slot._FriendScore.text));
			Assert.Equal(steam.PlayerIdentifier, tSlots[3].FriendID);
			// The player's slot shows the avatar background; the one below does not.
			Assert.True(tSlots[3]._AvatarBgr.activeSelf);
			Assert.False(tSlots[4]._AvatarBgr.activeSelf);
		}
		finally
		{
			NetTransporter.server_url = strUrl;
			NetConfig.IDLeaderboards = false;
			server.Stop();
		}
	}

	// The local tournament leaderboard as the leaderboards dialog holds it, with a slot prefab for each entry.
	private static LeaderboardControlerTLocal LocalLeaderboard(int nMaxNumFriendsToShow)
	{
		// Built under an inactive parent, so nothing runs before the fields are set; it is then
		// activated and Init is called.
		GameObject goBoard = Levels.Inactive("Leaderboards", null);
		LeaderboardControlerTLocal coBoard = Levels.Leaderboard<LeaderboardControlerTLocal>("LeaderboardLocal", goBoard.transform);
		coBoard._MaxNumFriendsToShow = nMaxNumFriendsToShow;
		// Slots go under the scroll's transform, where the test looks for them.
		coBoard._AllItems = coBoard._Scroll.transform;
		coBoard._FriendPrefab = Levels.FriendSlot(null);
		goBoard.SetActive(true);
		coBoard.Init();
		return coBoard;
	}

	// J25: progress from the cloud is merged value by value, the better side winning: a higher upgrade from the cloud
	// replaces the local one (and, the shield bought, ends the tutorial); a better local hi-score or shop total stays.
	[Fact]
	public void CloudProgressIsMergedKeepingTheBetterValueOfEachSide()
	{
		SaveGame.ResetSave();
		Net.SignInToSteam();
		IDCloudWrapper.CloudEnabled = true;
		// The stage 2 hi-score key of the normal stages, stored as a secure int.
		string strHiScore = GameSettings.GetShortStageNamePrefix(GameSettings.EStageType.NORMAL) + "2_HiS";

		// the other computer: shield 4, 30000 on stage 2, 900 stars spent
		SaveGame.UpgradeLevelShield = 4;
		PlayerPrefsWrapper.SetIntSecure(strHiScore, 30000);
		SaveGame.StarsSpentInShop = 900;
		TSingleton<IDCloudManager>.singleton.SendDataToCloud();

		// this computer: a fresh game with a better hi-score and more stars spent
		SaveGame.ResetSave();
		PlayerPrefsWrapper.SetIntSecure(strHiScore, 45000);
		SaveGame.StarsSpentInShop = 1500;
		IDCloudWrapper.Load();
		TSingleton<IDCloudManager>.singleton.ConsumeCloudData();

		// Shield 4 from the cloud beats the fresh game's. The local 45000 beats 30000 and 1500
		// beats 900, so those stay.
		Assert.Equal(4, SaveGame.UpgradeLevelShield);
		Assert.Equal(4, PlayerPrefsWrapper.GetIntSecure("UShield", 0));
		Assert.Equal(0, SaveGame.ShowTutorial);
		Assert.Equal(45000, PlayerPrefsWrapper.GetIntSecure(strHiScore, 0));
		Assert.Equal(1500, PlayerPrefsWrapper.GetInt("StarsSpentInShop", 0));
	}

	// J25: signing in to Steam turns the cloud on, unless the player switched it off in the options: then it stays off
	// and no progress goes up until they switch it on again.
	[Fact]
	public void CloudSwitchedOffInTheOptionsStaysOffAndUploadsNothing()
	{
		string strFile = Path.Combine(m_strCloud, "CloudData.dat");
		// Off before signing in; the sign-in turns it on all the same.
		IDCloudWrapper.CloudEnabled = false;
		Net.SignInToSteam();
		Assert.True(IDCloudWrapper.CloudEnabled);

		// the next start, Steam not yet running: the player switches the cloud off
		TestRun.Reset();
		// Steam is not running, so the sign-in completes only once it runs (checked below). The
		// switch is made before that.
		SteamStandIn.Running = false;
		Net.SignInToSteam();
		BtnSelectOptionCloud coCloud = CloudOption();
		// Down on the pad moves the option's slider to Off.
		coCloud.EvGamePadButtonPressed(GamePad.EGamePadButton.DPadDown, null);
		Assert.Equal("Off", coCloud._EnabledSlider._Items[coCloud._EnabledSlider.Value].text);

		SteamStandIn.Running = true;
		// Frames for the sign-in to finish now that Steam runs.
		Net.Frames(5);
		Assert.True(TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn);
		// Some progress to send.
		PlayerPrefsWrapper.SetInt("Stage2Status", 2);
		TSingleton<IDCloudManager>.singleton.SendDataToCloud();
		Assert.False(IDCloudWrapper.CloudEnabled);
		Assert.False(File.Exists(strFile));

		// Up switches the cloud back on, and the next send writes the file.
		coCloud.EvGamePadButtonPressed(GamePad.EGamePadButton.DPadUp, null);
		TSingleton<IDCloudManager>.singleton.SendDataToCloud();
		Assert.True(File.Exists(strFile));
	}

	// The cloud option of the options dialog as the main menu holds it, with the managers that its options read.
	private static BtnSelectOptionCloud CloudOption()
	{
		// Made before the options dialog, whose options read it.
		new GameObject("LocalizationManager").AddComponent<LocalizationManager>();
		DialogOptionsConsole coOptions = Levels.BuildOptionsDialog(null);
		ConsoleDialogBuilder.MakeManager().AddDialog(coOptions);
		return coOptions._BtnCloud;
	}
}
