/*
 * Sends push requests through NetTransporter as JSON: Register announces this player's ID and
 * alias when push is allowed in player prefs, and SendPushMessage asks for a message to another
 * player.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;

public class PushNotifications : TSingleton<PushNotifications>
{
	private const string PREF_PUSH_ALLOWED = "PushAllowed";

	protected override void Awake()
	{
		base.Awake();

		// Only the instance that singleton returns is kept across scene loads.
		if (this == singleton)
		{
			DontDestroyOnLoad(gameObject);
		}
	}

	public void Register()
	{
		// With no saved choice the value is 0, and nothing is registered.
		if (PlayerPrefsWrapper.GetInt(PREF_PUSH_ALLOWED, 0) == 0)
		{
			return;
		}

		string strPlayerID = GetPlayerID();

		if (string.IsNullOrEmpty(strPlayerID))
		{
			return;
		}

		Dictionary<string, string> vData = new Dictionary<string, string>();
		vData.Add("id", strPlayerID);
		// The alias is empty when FriendsManager does not exist.
		vData.Add("alias", TSingleton<FriendsManager>.IsSingletonCreated ? TSingleton<FriendsManager>.singleton.MeAlias : string.Empty);

		NetTransporter.SendData("send_push_register", Json.encode(vData));
	}

	public void SendPushMessage(string strReceiverID, string strSenderAlias, string strTextID)
	{
		Dictionary<string, string> vData = new Dictionary<string, string>();
		vData.Add("to", strReceiverID);
		vData.Add("from", GetPlayerID());
		vData.Add("alias", strSenderAlias);
		vData.Add("text", strTextID);

		NetTransporter.SendData("send_push", Json.encode(vData));
	}

	private static string GetPlayerID()
	{
		if (TSingleton<FriendsManager>.IsSingletonCreated && TSingleton<FriendsManager>.singleton.MeGC != null)
		{
			return TSingleton<FriendsManager>.singleton.MeGC._Id;
		}

		return string.Empty;
	}
}
