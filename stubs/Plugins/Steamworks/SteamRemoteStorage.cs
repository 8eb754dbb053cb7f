// Stands in for Steamworks.NET's SteamRemoteStorage: the Steam cloud's files, kept in a folder (SteamStandIn.RemoteStorageFolder).
using System;
using System.IO;
using System.Linq;

namespace Steamworks
{
	public static class SteamRemoteStorage
	{
		public static bool IsCloudEnabledForAccount()
		{
			return SteamStandIn.Running && SteamStandIn.CloudEnabledForAccount;
		}

		public static bool IsCloudEnabledForApp()
		{
			return SteamStandIn.Running && SteamStandIn.CloudEnabledForApp;
		}

		public static bool FileExists(string pchFile)
		{
			return SteamStandIn.Running && File.Exists(PathOf(pchFile));
		}

		public static int GetFileSize(string pchFile)
		{
			return FileExists(pchFile) ? (int)new FileInfo(PathOf(pchFile)).Length : 0;
		}

		/// <summary>Reads up to cubDataToRead bytes; gives the count read.</summary>
		public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead)
		{
			if (!FileExists(pchFile))
			{
				return 0;
			}
			byte[] vFile = File.ReadAllBytes(PathOf(pchFile));
			int nCount = Math.Min(Math.Min(cubDataToRead, vFile.Length), pvData.Length);
			Array.Copy(vFile, pvData, nCount);
			return nCount;
		}

		/// <summary>Writes the first cubData bytes as the whole file, when the quota allows.</summary>
		public static bool FileWrite(string pchFile, byte[] pvData, int cubData)
		{
			if (!SteamStandIn.Running || string.IsNullOrEmpty(pchFile) || cubData < 0 || cubData > pvData.Length)
			{
				return false;
			}
			int nAvailable = SteamStandIn.CloudQuota - UsedBytes() + GetFileSize(pchFile);
			if (cubData > nAvailable)
			{
				return false;
			}
			byte[] vFile = new byte[cubData];
			Array.Copy(pvData, vFile, cubData);
			File.WriteAllBytes(PathOf(pchFile), vFile);
			return true;
		}

		public static bool GetQuota(out int pnTotalBytes, out int puAvailableBytes)
		{
			pnTotalBytes = 0;
			puAvailableBytes = 0;
			if (!SteamStandIn.Running)
			{
				return false;
			}
			pnTotalBytes = SteamStandIn.CloudQuota;
			puAvailableBytes = Math.Max(0, SteamStandIn.CloudQuota - UsedBytes());
			return true;
		}

		private static int UsedBytes()
		{
			return (int)new DirectoryInfo(SteamStandIn.RemoteStoragePath).GetFiles().Sum(f => f.Length);
		}

		private static string PathOf(string pchFile)
		{
			return Path.Combine(SteamStandIn.RemoteStoragePath, Path.GetFileName(pchFile));
		}
	}
}
