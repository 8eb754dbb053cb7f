// Stands in for the Steam client behind Steamworks.NET: who is signed in, their friends, and the settings of the stand-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Steamworks
{
	/// <summary>
	/// The settings of the stand-in Steam, for the host and tests. Their first values come from the environment:
	/// GAME_STEAM (0 or off: Steam does not run), GAME_STEAM_ID, GAME_STEAM_NAME, GAME_STEAM_COUNTRY,
	/// GAME_STEAM_FRIENDS ("id:name,id:name") and GAME_STEAM_CLOUD (the folder of the remote storage).
	/// </summary>
	public static class SteamStandIn
	{
		public class Friend
		{
			public ulong Id;
			public string Name;

			public Friend(ulong id, string name)
			{
				Id = id;
				Name = name;
			}
		}

		/// <summary>Whether Steam runs (SteamManager.Initialized).</summary>
		public static bool Running;
		public static ulong UserId;
		public static string PersonaName;
		/// <summary>Two letters, as SteamUtils.GetIPCountry gives them.</summary>
		public static string Country;
		public static List<Friend> Friends;
		/// <summary>Where SteamRemoteStorage keeps its files; when null, "SteamRemoteStorage" in Application.persistentDataPath.</summary>
		public static string RemoteStorageFolder;
		public static bool CloudEnabledForAccount;
		public static bool CloudEnabledForApp;
		public static int CloudQuota;

		static SteamStandIn()
		{
			Reset();
		}

		/// <summary>Back to the settings of the environment, with no leaderboards, achievements or pending results.</summary>
		public static void Reset()
		{
			string strRunning = Environment.GetEnvironmentVariable("GAME_STEAM");
			Running = !(strRunning == "0" || string.Equals(strRunning, "off", StringComparison.OrdinalIgnoreCase) || string.Equals(strRunning, "false", StringComparison.OrdinalIgnoreCase));

			ulong ulId;
			UserId = ulong.TryParse(Environment.GetEnvironmentVariable("GAME_STEAM_ID"), NumberStyles.None, CultureInfo.InvariantCulture, out ulId) ? ulId : 76561197960287930UL;
			PersonaName = Environment.GetEnvironmentVariable("GAME_STEAM_NAME") ?? "Player";
			Country = Environment.GetEnvironmentVariable("GAME_STEAM_COUNTRY") ?? "US";
			RemoteStorageFolder = Environment.GetEnvironmentVariable("GAME_STEAM_CLOUD");
			CloudEnabledForAccount = true;
			CloudEnabledForApp = true;
			CloudQuota = 100 * 1024 * 1024;

			Friends = new List<Friend>();
			string strFriends = Environment.GetEnvironmentVariable("GAME_STEAM_FRIENDS") ?? string.Empty;
			foreach (string strFriend in strFriends.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
			{
				int nColon = strFriend.IndexOf(':');
				string strId = nColon < 0 ? strFriend : strFriend.Substring(0, nColon);
				if (ulong.TryParse(strId, NumberStyles.None, CultureInfo.InvariantCulture, out ulId))
				{
					Friends.Add(new Friend(ulId, nColon < 0 ? strId : strFriend.Substring(nColon + 1)));
				}
			}

			SteamUserStats.Clear();
			SteamFriends.Clear();
			SteamDispatch.Reset();
		}

		/// <summary>The achievements that are set now, in the order they were first set.</summary>
		public static List<string> Achievements
		{
			get { return SteamUserStats.Achieved(); }
		}

		internal static Friend FindFriend(ulong id)
		{
			return Friends.Find(f => f.Id == id);
		}

		internal static string RemoteStoragePath
		{
			get
			{
				string strFolder = RemoteStorageFolder ?? Path.Combine(UnityEngine.Application.persistentDataPath, "SteamRemoteStorage");
				Directory.CreateDirectory(strFolder);
				return strFolder;
			}
		}
	}
}
