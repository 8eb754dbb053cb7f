using UnityEngine;
using System;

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
