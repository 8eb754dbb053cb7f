// Stands in for Steamworks.NET: the handles, call results and enums that the game's Steam code uses.
using System;

namespace Steamworks
{
	public struct CSteamID
	{
		public ulong m_SteamID;

		public CSteamID(ulong ulSteamID)
		{
			m_SteamID = ulSteamID;
		}

		public override string ToString() { return m_SteamID.ToString(); }
	}

	/// <summary>An asynchronous call; its result comes to the CallResult that is Set with it.</summary>
	public struct SteamAPICall_t : IEquatable<SteamAPICall_t>
	{
		public ulong m_SteamAPICall;

		public SteamAPICall_t(ulong value)
		{
			m_SteamAPICall = value;
		}

		public bool Equals(SteamAPICall_t other) { return m_SteamAPICall == other.m_SteamAPICall; }
		public override bool Equals(object other) { return other is SteamAPICall_t && Equals((SteamAPICall_t)other); }
		public override int GetHashCode() { return m_SteamAPICall.GetHashCode(); }
	}

	public struct SteamLeaderboard_t : IEquatable<SteamLeaderboard_t>
	{
		public ulong m_SteamLeaderboard;

		public SteamLeaderboard_t(ulong value)
		{
			m_SteamLeaderboard = value;
		}

		public bool Equals(SteamLeaderboard_t other) { return m_SteamLeaderboard == other.m_SteamLeaderboard; }
		public override bool Equals(object other) { return other is SteamLeaderboard_t && Equals((SteamLeaderboard_t)other); }
		public override int GetHashCode() { return m_SteamLeaderboard.GetHashCode(); }
	}

	/// <summary>A downloaded set of leaderboard entries, read with SteamUserStats.GetDownloadedLeaderboardEntry.</summary>
	public struct SteamLeaderboardEntries_t
	{
		public ulong m_SteamLeaderboardEntries;

		public SteamLeaderboardEntries_t(ulong value)
		{
			m_SteamLeaderboardEntries = value;
		}
	}

	public struct LeaderboardEntry_t
	{
		public CSteamID m_steamIDUser;
		public int m_nGlobalRank;
		public int m_nScore;
	}

	public struct LeaderboardFindResult_t
	{
		public SteamLeaderboard_t m_hSteamLeaderboard;
		public byte m_bLeaderboardFound;
	}

	public struct LeaderboardScoresDownloaded_t
	{
		public SteamLeaderboard_t m_hSteamLeaderboard;
		public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries;
		public int m_cEntryCount;
	}

	public struct LeaderboardScoreUploaded_t
	{
		public byte m_bSuccess;
		public SteamLeaderboard_t m_hSteamLeaderboard;
		public int m_nScore;
	}

	public struct PersonaStateChange_t
	{
		public ulong m_ulSteamID;
		public EPersonaChange m_nChangeFlags;
	}

	[Flags]
	public enum EFriendFlags
	{
		k_EFriendFlagImmediate = 0x04,
	}

	public enum ELeaderboardDataRequest
	{
		k_ELeaderboardDataRequestFriends = 2,
	}

	public enum ELeaderboardUploadScoreMethod
	{
		k_ELeaderboardUploadScoreMethodKeepBest = 1,
	}

	[Flags]
	public enum EPersonaChange
	{
		k_EPersonaChangeName = 0x0001,
		k_EPersonaChangeAvatar = 0x0040,
	}
}
