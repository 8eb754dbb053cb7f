using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class WrecksManager : TSingleton<WrecksManager>
{
	// A friend's wreck: whose it is (ID, for the push message) and which one (GUID, marks it picked up).
	[Serializable]
	public class Wreck
	{
		public string ID;
		public string GUID;
		public int Stage;
		public int SubStage;
		public float Distance;
	}

	// Types of the news sent to a friend (cNewsData.typ).
	public enum NewsType
	{
		eStage = 0,
		eRetrieved = 1
	}

	public FriendWreck _FriendWreckPrefab;

	private int m_nSubStage;
	private float m_fDistance;
	private List<Wreck> m_vWrecks = new List<Wreck>();

	protected override void Awake()
	{
		base.Awake();
		Player.EventPlayerDestroyed += EvPlayerDestroyed;
	}

	protected override void OnDestroy()
	{
		Player.EventPlayerDestroyed -= EvPlayerDestroyed;
		base.OnDestroy();
	}

	// The app friends' wrecks of this stage that the player has not picked up yet.
	private void Start()
	{
		if (!NetConfig.Wrecks)
			return;

		List<string> vFriends = new List<string>();
		foreach (IDGameCenterWrapper.GCFriend friend in TSingleton<FriendsManager>.singleton.GetAllAppFriends())
		{
			if (friend._Id != IDSocial.singleton.ID())
				vFriends.Add(friend._Id);
		}
		Hashtable h = new Hashtable();
		h.Add("uids", vFriends);
		h.Add("s", GameSettings.SelectedStage);
		NetTransporter.SendData("get_wrecks", Prime31.Json.encode(h), EvGetWrecksComplete);
	}

	private void EvGetWrecksComplete(bool ok, string data)
	{
		if (!ok)
			return;

		try
		{
			foreach (Wreck wreck in Prime31.Json.decode<List<Wreck>>(data))
			{
				if (!PlayerPrefsWrapper.HasKey("WreckPickup_" + wreck.GUID))
					m_vWrecks.Add(wreck);
			}
		}
		catch (Exception) {}
	}

	private void Update()
	{
		for (int i = m_vWrecks.Count - 1; i >= 0; --i)
		{
			Wreck wreck = m_vWrecks[i];
			if (wreck.SubStage == m_nSubStage && wreck.Distance <= m_fDistance)
			{
				m_vWrecks.RemoveAt(i);
				FriendWreck coWreck = (FriendWreck)Instantiate(_FriendWreckPrefab, GameCamera.singleton.Position, Quaternion.identity);
				coWreck.wreck = wreck;
				coWreck.setAvatar(TSingleton<IDGameCenterWrapper>.singleton.GetUserAvatar(wreck.ID));
			}
		}
	}

	// The player's ship is lost here: its wreck waits for the friends on this stage.
	private void EvPlayerDestroyed(Player player)
	{
		if (!NetConfig.Wrecks)
			return;

		Wreck wreck = new Wreck();
		wreck.ID = IDSocial.singleton.ID();
		wreck.GUID = Guid.NewGuid().ToString();
		wreck.Stage = GameSettings.SelectedStage;
		wreck.SubStage = m_nSubStage;
		wreck.Distance = m_fDistance;
		NetTransporter.SendData("send_wreck", Prime31.Json.encode(wreck), null);
	}

	public void AddDistance(float fDistance)
	{
		m_fDistance += fDistance;
	}

	public void NextSubStage()
	{
		++m_nSubStage;
		m_fDistance = 0.0f;
	}
}
