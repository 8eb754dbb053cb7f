using UnityEngine;
using System;

// Keeps the place of the ship in the stage for the wrecks of friends: the sub-stage
// (MapLooper moves on at the last level tile, at the boss and after the boss) and the distance
// flown in it (GameCamera adds it every frame).
public class WrecksManager : TSingleton<WrecksManager>
{
	// A friend's wreck: whose it is (ID, for the push message) and which one (GUID, marks it picked up).
	[Serializable]
	public class Wreck
	{
		public string ID;
		public string GUID;
	}

	// Types of the news sent to a friend (cNewsData.typ).
	public enum NewsType
	{
		eStage = 0,
		eRetrieved = 1
	}

	private int m_nSubStage;
	private float m_fDistance;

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
