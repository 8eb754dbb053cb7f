/*
 * Builds a world tournament leaderboard panel out of prefab slots inside a scroll view. When the
 * app friends list arrives, it asks the server for tournament scores for every known Game Center
 * friend ID. It parses the reply into ranked entries and then requests aliases for those entries.
 * Once aliases are applied it sets the completed flag, and if the panel is visible a coroutine
 * trims the entries to a window around the local player and rebuilds the slots. Slot objects are
 * always removed from the fade controller before being destroyed. The data handlers detach
 * themselves from the wrapper events when they run.
 */
using UnityEngine;
using System.Collections;
using Prime31;
using System.Collections.Generic;
using System;

public class LeaderboardControlerTGlobal : LeaderboardControler
{
	public GameObject _FriendPrefab= null;
	public Transform _AllItems = null;
	public int _MaxNumFriendsToInvite = 5;
	/// <summary>
	/// Sets the size of the window of rows shown around the local player in DelayedShowSlots.
	/// </summary>
	public int _MaxNumFriendsToShow = 10;
	public Color _PlayerNameColor = Color.white;
	
	/// <summary>
	/// Slots in display order; the dictionary maps player ID to slot, so InitSlots can skip
	/// duplicate IDs and later alias updates can rename a visible row.
	/// </summary>
	protected List<GUIFriend> m_vFriendsSlot = new List<GUIFriend>();
	protected Dictionary<string, GUIFriend> m_vFriendsSlotDictionary = new Dictionary<string, GUIFriend>();
	/// <summary>
	/// Entries in server order with 1-based ranks; the dictionary holds the same objects by ID, so
	/// an alias written through the dictionary also shows in the list.
	/// </summary>
	protected List<IDGameCenterWrapper.GCFriend> m_vWorldLeaderboardsList = new List<IDGameCenterWrapper.GCFriend>();
	private Dictionary<string, IDGameCenterWrapper.GCFriend> m_vWorldLeaderboardsDictionary = new Dictionary<string, IDGameCenterWrapper.GCFriend>();
	
	public override void Init()
	{
		base.Init();
		// Clears any slots and leaderboard data left from an earlier pass.
		DestroyAllSlots();
	}
	
	protected override void InitStatus()
	{
		base.InitStatus();
		// The scroll view stays hidden until at least one slot exists.
		_Scroll.SetVisible(m_vFriendsSlot.Count > 0);
	}
	
	protected override void Show()
	{
		base.Show();
		// Slots are only built once the alias step has finished; otherwise Show relies on the base
		// status display.
		if(m_bRetrieveAllDataCompleted)
			StartCoroutine(DelayedShowSlots());
	}
	
	private void DestroyAllSlots()
	{
		for(int i = 0; i < m_vFriendsSlot.Count; ++i)
		{
			// Removed from the fade controller first so it never holds a destroyed object.
			_Fade.RemoveGameObject(m_vFriendsSlot[i].gameObject);
			Destroy(m_vFriendsSlot[i].gameObject);
		}
		
		_Scroll.RemoveAllItems();
		m_vFriendsSlot.Clear();
		m_vFriendsSlotDictionary.Clear();
		m_vWorldLeaderboardsList.Clear();
		m_vWorldLeaderboardsDictionary.Clear();
	}
	
	protected override void RetrieveScores()
	{
		// Without login or connection nothing is requested and the status text is left as it was.
		if(IDGameCenterWrapper.singleton.IsLoggedIn && SystemManager.IsInternetConnection)
		{
			_Status.gameObject.SetActive( true );
			_Status.text = LocalizationManager.singleton.GetText( LOCALIZATION_UPDATING );
			
			Dictionary<string, IDGameCenterWrapper.GCFriend> allFriends = IDGameCenterWrapper.singleton.GetAllFriends();
			// With no friends no request is sent, so the status stays on the updating text.
			if(allFriends != null && allFriends.Count > 0)
			{
				string[] ids = new List<string>(allFriends.Keys).ToArray();
				// The friend IDs are sent as a JSON array and the reply arrives in
				// EvRetrieveTournamentAllScoresCompleted.
				IDLeaderboards.getAllScore(Tournament.singleton.LeaderboardID(), Json.encode(ids), EvRetrieveTournamentAllScoresCompleted);
			}
		}
	}
	
	protected override void RegisterEvents()
	{
		base.RegisterEvents();
		FriendsManager.EventRetrieveAllAppFriendsCompleted += EvRetrieveAllAppFriendsCompleted;
	}
	
	protected override void UnregisterEvents()
	{
		base.UnregisterEvents();
		// Removing a delegate that is not attached does nothing in C#, so these lines detach
		// whichever retrieve step is pending without checking which.
		IDGameCenterWrapper.EventRetrieveUsersDataSuccess -= EvRetrievePlayersDataCompleted;
		IDGameCenterWrapper.EventRetrieveUsersDataFailed -= EvRetrievePlayersDataFailed;
		IDFacebookWrapper.EventRetrievePlayersDataSuccess -= EvRetrievePlayersDataCompleted;
		IDFacebookWrapper.EventRetrievePlayersDataFailed -= EvRetrievePlayersDataFailed;
		IDGameCenterWrapper.EventRetrieveAliasesSuccess -= EvRetrieveAliasesSuccess;
		IDGameCenterWrapper.EventRetrieveAliasesFailed -= EvRetrievePlayersDataFailed;
		FriendsManager.EventRetrieveAllAppFriendsCompleted -= EvRetrieveAllAppFriendsCompleted;
	}
	
	IEnumerator DelayedShowSlots()
	{
		// Waits one frame before rebuilding the slots.
		yield return null;
		
		int start_index = 0;
		int end_index = m_vWorldLeaderboardsList.Count-1;
		
		int player_index = -1;
		// If the local player is not in the list, or there are 10 or fewer other entries with the
		// default limit of 10, the whole list is kept. Example with limit 10, 30 entries and the
		// player at index 20: start = 20-10+2 = 12, end = 21, so rows 12..21 are shown with the
		// player second to last.
		for(int i = 0; i < m_vWorldLeaderboardsList.Count; ++i)
		{
			if(FriendsManager.singleton.IsPlayerID(m_vWorldLeaderboardsList[i]._Id))
			{
				player_index = i;
				if(m_vWorldLeaderboardsList.Count-1 > _MaxNumFriendsToShow)
				{
					if(player_index+1 > _MaxNumFriendsToShow)
					{
						start_index = Mathf.Clamp(player_index-_MaxNumFriendsToShow+2, 0, m_vWorldLeaderboardsList.Count-1);
						end_index = Mathf.Clamp(player_index+1, 0, m_vWorldLeaderboardsList.Count-1);
					}
					else
					{
						start_index = 0;
						end_index = m_vWorldLeaderboardsList.Count-1;
					}
				}
				else
				{
					start_index = 0;
					end_index = m_vWorldLeaderboardsList.Count-1;
				}
				break;
			}
		}
		
		// The list is replaced by the window while the dictionary keeps every parsed entry; for an
		// empty list end_index is -1 and GetRange(0, 0) returns an empty list.
		m_vWorldLeaderboardsList = m_vWorldLeaderboardsList.GetRange(start_index, end_index - start_index + 1);
		InitSlots(m_vWorldLeaderboardsList);
		// InitSlots sets m_nPlayerIndex to the local player's slot so the scroll can focus on it.
		if(m_nPlayerIndex > -1)
			_Scroll.SetFocusOnItemNoOffset(m_nPlayerIndex);
		
		
		if(m_vWorldLeaderboardsList.Count > 0)
		{
			string[] profileImagesID = new string[m_vWorldLeaderboardsList.Count];
			for(int i = 0; i < m_vWorldLeaderboardsList.Count; ++i)
			{
				profileImagesID[i] = m_vWorldLeaderboardsList[i]._Id;
			}
		}
		
		// The status text is shown only when there is nothing to list.
		_Status.gameObject.SetActive( m_vFriendsSlot.Count == 0 );
		_Scroll.SetVisible(m_vFriendsSlot.Count > 0);
	}
	
	/// <summary>
	/// Destroys the old slots and creates one slot per distinct ID. Each slot sits one scroll item
	/// height below the previous one, starting at the prefab's local y.
	/// </summary>
	private void InitSlots(List<IDGameCenterWrapper.GCFriend> vAllAppFriends)
	{
		for(int i = 0; i < m_vFriendsSlot.Count; ++i)
		{
			_Fade.RemoveGameObject(m_vFriendsSlot[i].gameObject);
			Destroy(m_vFriendsSlot[i].gameObject);
		}
		m_vFriendsSlot.Clear();
		m_vFriendsSlotDictionary.Clear();
		
		Vector3 vSlotPos = Vector3.zero;
		vSlotPos.y = _FriendPrefab.transform.localPosition.y;
		for(int i = 0; i < vAllAppFriends.Count; ++i)
		{
			// A repeated ID keeps its first slot and later copies are skipped.
			if(!m_vFriendsSlotDictionary.ContainsKey(vAllAppFriends[i]._Id))
			{
				GameObject oGo = Instantiate(_FriendPrefab) as GameObject;
				m_vFriendsSlot.Add(oGo.GetComponent<GUIFriend>());
				_Fade.AddGameObject(oGo);
				Transform t = oGo.transform;
				t.parent = _AllItems;
				t.localPosition = vSlotPos;
				t.localRotation = Quaternion.identity;
				vSlotPos -= Vector3.up * _Scroll._ItemExt.y;
				
				m_vFriendsSlotDictionary.Add(vAllAppFriends[i]._Id, m_vFriendsSlot[m_vFriendsSlot.Count-1]);
				// The score is cast to int for display, and (i+1) % 2 alternates 1 and 0 based on
				// the source index.
				m_vFriendsSlot[m_vFriendsSlot.Count-1].InitForGC(vAllAppFriends[i]._Rank, vAllAppFriends[i]._Alias, (int)vAllAppFriends[i]._Value, (i+1) % 2, true, vAllAppFriends[i]._Id);
				if(vAllAppFriends[i]._Avatar)
					m_vFriendsSlot[m_vFriendsSlot.Count-1]._AvatarRenderer.material.mainTexture = vAllAppFriends[i]._Avatar;
				
				// The local player's row gets the avatar background and the player name colour,
				// and its slot index is remembered for scroll focus.
				if(FriendsManager.singleton.IsPlayerID(vAllAppFriends[i]._Id))
				{
					m_vFriendsSlot[m_vFriendsSlot.Count-1]._AvatarBgr.SetActive(true);
					m_vFriendsSlot[m_vFriendsSlot.Count-1].SetPlayerColor(_PlayerNameColor);
					m_nPlayerIndex = m_vFriendsSlot.Count-1;
				}
				else
					m_vFriendsSlot[m_vFriendsSlot.Count-1]._AvatarBgr.SetActive(false);
			}
		}
		
		
		Transform[] trans = new Transform[m_vFriendsSlot.Count];
		for(int i = 0; i < trans.Length; ++i)
		{
			trans[i] = m_vFriendsSlot[i].transform;
		}
		// The scroll view receives the slot transforms in the same order as m_vFriendsSlot.
		_Scroll.SetItems(trans);
	}
	
	private void EvRetrieveAllAppFriendsCompleted(List<IDGameCenterWrapper.GCFriend> vAllAppFriends)
	{
		// An empty friends list is reported as NO_ENTRIES; the list content itself is not used,
		// since RetrieveScores reads the friends from the Game Center wrapper.
		if(vAllAppFriends.Count == 0)
		{
			m_bRetrieveAllDataCompleted = false;
			m_eError = EErrors.NO_ENTRIES;
			if(Visible)
				Show();
		}
		else
		{
			RetrieveScores();
		}
	}
	
	protected override void EvLogOutCompleted()
	{
		// When the panel is hidden, the slots are kept and the base handler is not called.
		if(Visible)
			StartCoroutine(DelayedEvLogOutCompleted());
	}
	
	protected IEnumerator DelayedEvLogOutCompleted()
	{
		yield return null;
		
		// Only the slots are cleared; the leaderboard list and dictionary keep their data.
		for(int i = 0; i < m_vFriendsSlot.Count; ++i)
		{
			_Fade.RemoveGameObject(m_vFriendsSlot[i].gameObject);
			Destroy(m_vFriendsSlot[i].gameObject);
		}
		_Scroll.RemoveAllItems();
		m_vFriendsSlot.Clear();
		m_vFriendsSlotDictionary.Clear();
		
		base.EvLogOutCompleted();
	}
	
	protected override void EvInternetStatusChanged(bool bIsActive)
	{
		// Rebuilds only when the connection returns and no slots exist, so a filled board is not
		// reloaded.
		if((bIsActive && (m_vFriendsSlot.Count == 0)))
			Init();
	}
	
	private void EvRetrievePlayersDataCompleted(Dictionary<string, IDGameCenterWrapper.GCFriend> gcFriends)
	{
		IDGameCenterWrapper.EventRetrieveUsersDataSuccess -= EvRetrievePlayersDataCompleted;
		IDFacebookWrapper.EventRetrievePlayersDataSuccess -= EvRetrievePlayersDataCompleted;
		Dictionary<string, IDGameCenterWrapper.GCFriend>.Enumerator it = gcFriends.GetEnumerator();
		while(it.MoveNext())
		{
			IDGameCenterWrapper.GCFriend fGC = null;
			
			// If the ID maps to a Facebook app friend, that friend's alias is used in place of the
			// one from the event; IDs that were not parsed from the scores are ignored.
			if(FriendsManager.singleton.HasGCidFBid(it.Current.Value._Id))
			{
				fGC = FriendsManager.singleton.GetAppFbFriend(FriendsManager.singleton.GetGCidToFBid(it.Current.Value._Id));
			}
		
			if(m_vWorldLeaderboardsDictionary.ContainsKey(it.Current.Value._Id))
				m_vWorldLeaderboardsDictionary[it.Current.Value._Id]._Alias = (fGC == null)?it.Current.Value._Alias:fGC._Alias;
		}
		
		m_bRetrieveAllDataCompleted = true;
		if(Visible)
			StartCoroutine(DelayedShowSlots());
	}
	
	/// <summary>
	/// Reports UNKNOWN without changing the completed flag, so slots built earlier can still be
	/// shown.
	/// </summary>
	private void EvRetrievePlayersDataFailed(string strError)
	{
		IDGameCenterWrapper.EventRetrieveUsersDataFailed -= EvRetrievePlayersDataFailed;
		IDFacebookWrapper.EventRetrievePlayersDataFailed -= EvRetrievePlayersDataFailed;
		IDGameCenterWrapper.EventRetrieveAliasesFailed -= EvRetrievePlayersDataFailed;
		
		m_eError = EErrors.UNKNOWN;
		if(Visible)
			Show();
	}
	
	private void EvRetrieveAliasesSuccess(Dictionary<string, string> vAliases)
	{
		IDGameCenterWrapper.EventRetrieveAliasesSuccess -= EvRetrieveAliasesSuccess;
		
		Dictionary<string, string>.Enumerator it = vAliases.GetEnumerator();
		while(it.MoveNext())
		{
			IDGameCenterWrapper.GCFriend fGC = null;
			
			// Same rule as the players-data handler, for a plain ID-to-alias map: a mapped
			// Facebook friend's alias wins.
			if(FriendsManager.singleton.HasGCidFBid(it.Current.Key))
			{
				fGC = FriendsManager.singleton.GetAppFbFriend(FriendsManager.singleton.GetGCidToFBid(it.Current.Key));
			}
		
			if(m_vWorldLeaderboardsDictionary.ContainsKey(it.Current.Key))
				m_vWorldLeaderboardsDictionary[it.Current.Key]._Alias = (fGC == null)?it.Current.Value:fGC._Alias;
		}
		
		m_bRetrieveAllDataCompleted = true;
		if(Visible)
			StartCoroutine(DelayedShowSlots());
	}
	
	private void EvRetrieveTournamentAllScoresCompleted(bool bSuccess, string jSon)
	{
		if(bSuccess)
		{
			// The global array alternates player ID and score. Example
			// ["A","120","B","x","C","90"] gives A 120 rank 1, B 0 rank 2 and C 90 rank 3. Rank is
			// the list count plus one, so server order sets the rank, and skipped empty or
			// repeated IDs leave no gaps.
			Dictionary<string, IDGameCenterWrapper.GCFriend> allAliasesToRetrieve = new Dictionary<string, IDGameCenterWrapper.GCFriend>();
			JsonObject scores = Json.decode<JsonObject>(jSon);
			// Previous results are dropped before parsing so ranks restart at 1.
			m_vWorldLeaderboardsDictionary.Clear();
			m_vWorldLeaderboardsList.Clear();
			
			JsonArray vGlobal = (JsonArray)scores["global"];//world
			int iIndex = 0;
			string playerID = string.Empty;
			foreach(object o in (List<object>)vGlobal)
			{
				if(iIndex % 2 == 0)
				{
					playerID = o.ToString();
				}
				else  
				{
					int iPoints = 0;
					if(int.TryParse(o.ToString(), out iPoints))
					{
						if(!string.IsNullOrEmpty(playerID) && !m_vWorldLeaderboardsDictionary.ContainsKey(playerID))
						{
							IDGameCenterWrapper.GCFriend newFriend = new IDGameCenterWrapper.GCFriend(false, playerID, "Player", string.Empty, (long)iPoints, m_vWorldLeaderboardsList.Count+1);
							m_vWorldLeaderboardsList.Add(newFriend);
							m_vWorldLeaderboardsDictionary.Add(newFriend._Id, newFriend);
							if(!allAliasesToRetrieve.ContainsKey(newFriend._Id))
								allAliasesToRetrieve.Add(newFriend._Id, newFriend);
						}
					}
					else if(!string.IsNullOrEmpty(playerID) && !m_vWorldLeaderboardsDictionary.ContainsKey(playerID))
					{
						IDGameCenterWrapper.GCFriend newFriend = new IDGameCenterWrapper.GCFriend(false, playerID, "Player", string.Empty, 0, m_vWorldLeaderboardsList.Count+1);
						m_vWorldLeaderboardsList.Add(newFriend);
						m_vWorldLeaderboardsDictionary.Add(newFriend._Id, newFriend);
						if(!allAliasesToRetrieve.ContainsKey(newFriend._Id))
							allAliasesToRetrieve.Add(newFriend._Id, newFriend);
					}
				}
				iIndex++;
			}
			
			if(allAliasesToRetrieve.Count > 0)
			{
				List<string> vIDsToRetrieve = new List<string>();
				Dictionary<string, IDGameCenterWrapper.GCFriend>.Enumerator it = allAliasesToRetrieve.GetEnumerator();
				while(it.MoveNext())
				{
					// IDs containing "G:" or "g:" are left out of the alias request and keep the
					// "Player" name.
					if(!it.Current.Value._Id.Contains("G:") && !it.Current.Value._Id.Contains("g:"))
					{
						vIDsToRetrieve.Add(it.Current.Value._Id);
					}
				}
				IDGameCenterWrapper.singleton.RetrieveAliases(vIDsToRetrieve.ToArray(), EvRetrieveAliasesCompleted);
			}
			else
			{
				// A reply with no usable entries is reported as UNKNOWN.
				m_eError = EErrors.UNKNOWN;
				if(Visible)
					Show();
			}
		}
		else
		{
			m_eError = EErrors.UNKNOWN;
			if(Visible)
				Show();
		}
	}
	
	/// <summary>
	/// Expects a JSON object of player ID to alias. A decode exception or a null result goes to the
	/// failure handler, and a value that is not a string becomes a null alias through the as cast.
	/// </summary>
	protected void EvRetrieveAliasesCompleted(bool bSuccess, string jSon)
	{
		if(bSuccess)
		{
			Dictionary<string, object> aliases = null;
			try
			{
				aliases = Prime31.Json.decode<Dictionary<string, object>>(jSon);
			}
			catch(Exception e)
			{
				EvRetrievePlayersDataFailed("EvRetrieveAliasesCompleted -> " + e.Message);
				return;
			}
			
			if(aliases == null)
			{
				EvRetrievePlayersDataFailed("EvRetrieveAliasesCompleted = null");
	    		return;
			}
			
			string alias = string.Empty;
			string playerID = string.Empty;
			Dictionary<string, object>.Enumerator enu = aliases.GetEnumerator();
	    	Dictionary<string, string> vAliases = new Dictionary<string, string>();
			while(enu.MoveNext())
			{
				alias = enu.Current.Value as string;
				playerID = enu.Current.Key as string;
				if(!vAliases.ContainsKey(playerID))
					vAliases.Add(playerID, alias);
				else
					vAliases[playerID] = alias;
			}
			EvRetrieveAliasesSuccess(vAliases);
		}
		else
		{
			EvRetrievePlayersDataFailed(jSon);
		}
	}
	
	private int SortFriends(IDGameCenterWrapper.GCFriend cFr1, IDGameCenterWrapper.GCFriend cFr2)
	{
		if(cFr1._Value < cFr2._Value)
			return 1;
		else if(cFr1._Value > cFr2._Value)
			return -1;
		return 0;
	}
	
	/// <summary>
	/// Updates a single alias in the data entry and, if that player has a slot, in the visible row
	/// name.
	/// </summary>
	protected override void EvRetrieveAliasCompleted(string strPlayerID, string strAlias)
	{
		if(m_vWorldLeaderboardsDictionary.ContainsKey(strPlayerID))
			m_vWorldLeaderboardsDictionary[strPlayerID]._Alias = strAlias;
		
		if(m_vFriendsSlotDictionary.ContainsKey(strPlayerID))
		{
			m_vFriendsSlotDictionary[strPlayerID].SetFriendName(strAlias);
		}
	}
}
