// Stands in for Steamworks.NET: SteamUser, SteamFriends and SteamUtils, over the user and friends of SteamStandIn.
using System;
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamUser
	{
		public static CSteamID GetSteamID()
		{
			return new CSteamID(SteamStandIn.UserId);
		}
	}

	/// <summary>
	/// The signed-in user and their friends are known at once. Anyone else is known after RequestUserInformation,
	/// whose PersonaStateChange_t comes on a later frame; Steam names them "[unknown]".
	/// </summary>
	public static class SteamFriends
	{
		private const string UNKNOWN_NAME = "[unknown]";
		private const int SMALL_AVATAR = 32;
		private const int LARGE_AVATAR = 184;

		private static readonly HashSet<ulong> m_vRequested = new HashSet<ulong>();

		internal static void Clear()
		{
			m_vRequested.Clear();
		}

		public static string GetPersonaName()
		{
			return SteamStandIn.PersonaName;
		}

		public static int GetFriendCount(EFriendFlags iFriendFlags)
		{
			return SteamStandIn.Friends.Count;
		}

		public static CSteamID GetFriendByIndex(int iFriend, EFriendFlags iFriendFlags)
		{
			if (iFriend < 0 || iFriend >= SteamStandIn.Friends.Count)
			{
				return new CSteamID(0);
			}
			return new CSteamID(SteamStandIn.Friends[iFriend].Id);
		}

		public static bool HasFriend(CSteamID steamIDFriend, EFriendFlags iFriendFlags)
		{
			return SteamStandIn.FindFriend(steamIDFriend.m_SteamID) != null;
		}

		public static string GetFriendPersonaName(CSteamID steamIDFriend)
		{
			if (steamIDFriend.m_SteamID == SteamStandIn.UserId)
			{
				return SteamStandIn.PersonaName;
			}
			SteamStandIn.Friend friend = SteamStandIn.FindFriend(steamIDFriend.m_SteamID);
			return friend != null ? friend.Name : UNKNOWN_NAME;
		}

		/// <summary>False when the user is known already; otherwise true, and their PersonaStateChange_t follows.</summary>
		public static bool RequestUserInformation(CSteamID steamIDUser, bool bRequireNameOnly)
		{
			if (IsKnown(steamIDUser.m_SteamID))
			{
				return false;
			}
			m_vRequested.Add(steamIDUser.m_SteamID);
			PersonaStateChange_t change = new PersonaStateChange_t();
			change.m_ulSteamID = steamIDUser.m_SteamID;
			change.m_nChangeFlags = bRequireNameOnly ? EPersonaChange.k_EPersonaChangeName : EPersonaChange.k_EPersonaChangeName | EPersonaChange.k_EPersonaChangeAvatar;
			Callback<PersonaStateChange_t>.Post(change);
			return true;
		}

		public static int GetSmallFriendAvatar(CSteamID steamIDFriend)
		{
			return IsKnown(steamIDFriend.m_SteamID) ? SteamUtils.AvatarImage(steamIDFriend.m_SteamID, SMALL_AVATAR) : 0;
		}

		public static int GetLargeFriendAvatar(CSteamID steamIDFriend)
		{
			return IsKnown(steamIDFriend.m_SteamID) ? SteamUtils.AvatarImage(steamIDFriend.m_SteamID, LARGE_AVATAR) : 0;
		}

		/// <summary>The stand-in has no overlay (SteamUtils.IsOverlayEnabled is false), so nothing shows.</summary>
		public static void ActivateGameOverlay(string pchDialog)
		{
		}

		private static bool IsKnown(ulong id)
		{
			return id == SteamStandIn.UserId || SteamStandIn.FindFriend(id) != null || m_vRequested.Contains(id);
		}
	}

	public static class SteamUtils
	{
		private static readonly List<KeyValuePair<ulong, int>> m_vImages = new List<KeyValuePair<ulong, int>>();

		public static string GetIPCountry()
		{
			return SteamStandIn.Country;
		}

		public static bool IsOverlayEnabled()
		{
			return false;
		}

		/// <summary>Copies the image's RGBA bytes (width * height * 4) when the buffer holds them.</summary>
		public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize)
		{
			if (iImage <= 0 || iImage > m_vImages.Count || pubDest == null)
			{
				return false;
			}
			KeyValuePair<ulong, int> image = m_vImages[iImage - 1];
			int nSize = image.Value * image.Value * 4;
			if (nDestBufferSize < nSize || pubDest.Length < nSize)
			{
				return false;
			}
			PaintAvatar(image.Key, image.Value, pubDest);
			return true;
		}

		/// <summary>The handle (1 and up) of a user's avatar of the given size.</summary>
		internal static int AvatarImage(ulong id, int size)
		{
			int index = m_vImages.FindIndex(i => i.Key == id && i.Value == size);
			if (index < 0)
			{
				m_vImages.Add(new KeyValuePair<ulong, int>(id, size));
				index = m_vImages.Count - 1;
			}
			return index + 1;
		}

		// an avatar drawn from the id: two colours of its bytes, split along the diagonal
		private static void PaintAvatar(ulong id, int size, byte[] vDest)
		{
			byte[] vId = BitConverter.GetBytes(id * 0x9E3779B97F4A7C15UL);
			for (int y = 0; y < size; ++y)
			{
				for (int x = 0; x < size; ++x)
				{
					int nColour = x > y ? 0 : 3;
					int nPixel = (y * size + x) * 4;
					vDest[nPixel] = vId[nColour];
					vDest[nPixel + 1] = vId[nColour + 1];
					vDest[nPixel + 2] = vId[nColour + 2];
					vDest[nPixel + 3] = 255;
				}
			}
		}
	}
}
