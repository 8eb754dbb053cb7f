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

	public SteamTests()
	{
		Engine.Reset();
		SteamStandIn.Reset();
		m_strCloud = Path.Combine(Path.GetTempPath(), "steam-cloud-" + Guid.NewGuid().ToString("N"));
		SteamStandIn.RemoteStorageFolder = m_strCloud;
	}

	public void Dispose()
	{
		SteamStandIn.Reset();
		if (Directory.Exists(m_strCloud))
		{
			Directory.Delete(m_strCloud, true);
		}
	}

	// J21
	[Fact]
	public void AchievementsAreSetOnSteamAndResetClearsThem()
	{
		IDGameCenterWrapperSteam steam = Net.SignInToSteam();
		Assert.True(steam.IsLoggedIn);

		steam.ReportAchievement("SFA_00");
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
			steam.ReportScore(1800, "GlobalHS", false);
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
		PlayerPrefsWrapper.SetInt("StarsSpentInShop", 10);
		TSingleton<IDCloudManager>.singleton.ConsumeCloudData();

		Assert.Equal(4200, PlayerPrefsWrapper.GetInt("StarsSpentInShop", 0));
		Assert.False(IDCloudWrapper.HasDataFromCloud);
	}
}
