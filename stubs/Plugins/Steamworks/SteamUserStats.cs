// Stands in for Steamworks.NET's SteamUserStats: leaderboards and achievements, kept locally.
using System.Collections.Generic;
using System.Linq;

namespace Steamworks
{
	/// <summary>
	/// Leaderboards are found by name (a name not seen before makes a new, empty one) and keep each user's score;
	/// downloads give the entries with their global ranks. Achievements are remembered when set and forgotten when
	/// cleared; the app's achievements are those ever set.
	/// </summary>
	public static class SteamUserStats
	{
		private static readonly List<string> m_vBoardNames = new List<string>();
		private static readonly Dictionary<ulong, Dictionary<ulong, int>> m_vBoards = new Dictionary<ulong, Dictionary<ulong, int>>();
		private static readonly List<List<LeaderboardEntry_t>> m_vDownloads = new List<List<LeaderboardEntry_t>>();
		private static readonly List<string> m_vAchievementNames = new List<string>();
		private static readonly HashSet<string> m_vAchieved = new HashSet<string>();

		internal static void Clear()
		{
			m_vBoardNames.Clear();
			m_vBoards.Clear();
			m_vDownloads.Clear();
			m_vAchievementNames.Clear();
			m_vAchieved.Clear();
		}

		internal static List<string> Achieved()
		{
			return m_vAchievementNames.Where(m_vAchieved.Contains).ToList();
		}

		//-------------------------------------------------------------------------------------
		public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName)
		{
			int index = m_vBoardNames.IndexOf(pchLeaderboardName);
			if (index < 0)
			{
				m_vBoardNames.Add(pchLeaderboardName);
				index = m_vBoardNames.Count - 1;
				m_vBoards[(ulong)index + 1] = new Dictionary<ulong, int>();
			}
			LeaderboardFindResult_t result = new LeaderboardFindResult_t();
			result.m_hSteamLeaderboard = new SteamLeaderboard_t((ulong)index + 1);
			result.m_bLeaderboardFound = 1;
			return SteamDispatch.Call(result);
		}

		public static string GetLeaderboardName(SteamLeaderboard_t hSteamLeaderboard)
		{
			ulong index = hSteamLeaderboard.m_SteamLeaderboard;
			return index >= 1 && index <= (ulong)m_vBoardNames.Count ? m_vBoardNames[(int)index - 1] : string.Empty;
		}

		/// <summary>Keeps the better of the user's scores (the only method the game asks for).</summary>
		public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
		{
			LeaderboardScoreUploaded_t result = new LeaderboardScoreUploaded_t();
			result.m_hSteamLeaderboard = hSteamLeaderboard;
			result.m_nScore = nScore;
			Dictionary<ulong, int> vBoard;
			if (m_vBoards.TryGetValue(hSteamLeaderboard.m_SteamLeaderboard, out vBoard))
			{
				int best;
				if (!vBoard.TryGetValue(SteamStandIn.UserId, out best) || nScore > best)
				{
					vBoard[SteamStandIn.UserId] = nScore;
				}
				result.m_bSuccess = 1;
			}
			return SteamDispatch.Call(result);
		}

		/// <summary>The entries of the user and their friends (the only request the game makes), best first, with global ranks.</summary>
		public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd)
		{
			List<LeaderboardEntry_t> vEntries = new List<LeaderboardEntry_t>();
			Dictionary<ulong, int> vBoard;
			if (m_vBoards.TryGetValue(hSteamLeaderboard.m_SteamLeaderboard, out vBoard))
			{
				int rank = 0;
				foreach (KeyValuePair<ulong, int> score in vBoard.OrderByDescending(s => s.Value).ThenBy(s => s.Key))
				{
					++rank;
					if (score.Key == SteamStandIn.UserId || SteamStandIn.FindFriend(score.Key) != null)
					{
						LeaderboardEntry_t entry = new LeaderboardEntry_t();
						entry.m_steamIDUser = new CSteamID(score.Key);
						entry.m_nGlobalRank = rank;
						entry.m_nScore = score.Value;
						vEntries.Add(entry);
					}
				}
			}
			m_vDownloads.Add(vEntries);

			LeaderboardScoresDownloaded_t result = new LeaderboardScoresDownloaded_t();
			result.m_hSteamLeaderboard = hSteamLeaderboard;
			result.m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t((ulong)m_vDownloads.Count);
			result.m_cEntryCount = vEntries.Count;
			return SteamDispatch.Call(result);
		}

		public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
		{
			pLeaderboardEntry = new LeaderboardEntry_t();
			ulong download = hSteamLeaderboardEntries.m_SteamLeaderboardEntries;
			if (download < 1 || download > (ulong)m_vDownloads.Count)
			{
				return false;
			}
			List<LeaderboardEntry_t> vEntries = m_vDownloads[(int)download - 1];
			if (index < 0 || index >= vEntries.Count)
			{
				return false;
			}
			pLeaderboardEntry = vEntries[index];
			return true;
		}

		//-------------------------------------------------------------------------------------
		public static bool SetAchievement(string pchName)
		{
			if (!SteamStandIn.Running || string.IsNullOrEmpty(pchName))
			{
				return false;
			}
			if (!m_vAchievementNames.Contains(pchName))
			{
				m_vAchievementNames.Add(pchName);
			}
			m_vAchieved.Add(pchName);
			return true;
		}

		public static bool ClearAchievement(string pchName)
		{
			if (!SteamStandIn.Running || !m_vAchievementNames.Contains(pchName))
			{
				return false;
			}
			m_vAchieved.Remove(pchName);
			return true;
		}

		public static uint GetNumAchievements()
		{
			return (uint)m_vAchievementNames.Count;
		}

		public static string GetAchievementName(uint iAchievement)
		{
			return iAchievement < (uint)m_vAchievementNames.Count ? m_vAchievementNames[(int)iAchievement] : string.Empty;
		}
	}
}
