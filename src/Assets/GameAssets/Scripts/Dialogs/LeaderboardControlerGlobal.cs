/*
 * A leaderboard dialog that shows the global high score and a scrollable list of app friends'
 * scores. RetrieveScores asks FriendsManager for all app friends, but only when logged in and
 * online. The completion event caches the list, and if the dialog is visible a coroutine ranks the
 * entries, picks a window around the player and builds one slot per unique ID. Slots are tracked
 * in a list and in a dictionary keyed by ID, and registered with the fade and scroll helpers.
 * Init, logout and InitSlots each tear down existing slots before anything new is built.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class LeaderboardControlerGlobal : LeaderboardControler
{
	public TextMesh			_SocialGlobalScore;
	
	public GameObject 		_FriendPrefab;
	public Transform		_AllItems;
	
	public int 				_MaxNumFriendsToInvite = 5;
	public int				_MaxNumFriendsToShow = 10;
	
	public Color _PlayerNameColor = Color.white;
	
	/// <summary>
	/// Slots in display order; the scroll items and m_nPlayerIndex use this order.
	/// </summary>
	protected List<GUIFriend> m_vFriendsSlot = new List<GUIFriend>();
	/// <summary>
	/// Same slots keyed by ID, so a repeated ID in the input gets no second slot.
	/// </summary>
	protected Dictionary<string,GUIFriend> m_vFriendsSlotDictionary = new Dictionary<string, GUIFriend>();
	
	/// <summary>
	/// The full fetched list; ranks are assigned only when DelayedShowSlots runs.
	/// </summary>
	protected List<IDGameCenterWrapper.GCFriend> m_vFriendsScores = new List<IDGameCenterWrapper.GCFriend>();
	
	#region Public
	public override void Init()
	{
		// Old slots and cached scores are dropped before the base setup runs, so a repeated Init
		// does not stack slots.
		DestroyAllSlots();
		base.Init();
		
		_SocialGlobalScore.text = Util.FormatScore(GlobalGameData.GlobalHiScore);
	}
	#endregion
	#region Protected
	
	private void DestroyAllSlots()
	{
		for(int i = 0; i < m_vFriendsSlot.Count; i++)
		{
			_Fade.RemoveGameObject(m_vFriendsSlot[i].gameObject);
			Destroy(m_vFriendsSlot[i].gameObject);
		}
		_Scroll.RemoveAllItems();
		
		m_vFriendsSlot.Clear();
		m_vFriendsSlotDictionary.Clear();
		m_vFriendsScores.Clear();

	}
	
	protected override void Show()
	{
		base.Show();
		// Until data has arrived, the completion handler starts the slot coroutine instead.
		if (m_bRetrieveAllDataCompleted)
			StartCoroutine(DelayedShowSlots());
	}
	
	protected override void InitStatus()
	{
		base.InitStatus();
		_Scroll.SetVisible( m_vFriendsSlot.Count > 0 );
	}
	
	protected override void RetrieveScores()
	{
		// Without login and a connection no request is made and the status text is left unchanged.
		if (TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn && SystemManager.IsInternetConnection)
		{
			_Status.gameObject.SetActive(true);
			_Status.text = TSingleton<LocalizationManager>.singleton.GetText(LOCALIZATION_UPDATING);
			
			TSingleton<FriendsManager>.singleton.RetrieveAllAppFriends("GlobalHS");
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
		FriendsManager.EventRetrieveAllAppFriendsCompleted -= EvRetrieveAllAppFriendsCompleted;
	}

	#endregion
	#region Private
	private IEnumerator DelayedShowSlots()
	{
		// Building is postponed by one frame.
		yield return null;
		
		int start_index = 0;
		int end_index = m_vFriendsScores.Count - 1;
		int player_index = -1;
		for (int i = 0; i < m_vFriendsScores.Count; i++)
		{
			m_vFriendsScores[i]._Rank = i+1;
			if (TSingleton<FriendsManager>.singleton.IsPlayerID(m_vFriendsScores[i]._Id))
			{
				player_index = i;
				// With more than _MaxNumFriendsToShow + 1 entries and the player past that limit,
				// a window ending one row after the player is shown. Example: 20 entries, limit
				// 10, player at index 14: start 6, end 15, so 10 rows with the player second to
				// last. If the player is within the limit or is not found, the whole list is
				// shown.
				if (m_vFriendsScores.Count - 1 > _MaxNumFriendsToShow)
				{
					if(player_index + 1 > _MaxNumFriendsToShow)
					{
						start_index = Mathf.Clamp(player_index - _MaxNumFriendsToShow + 2, 0, m_vFriendsScores.Count - 1);
						end_index = Mathf.Clamp(player_index + 1, 0, m_vFriendsScores.Count - 1);
					}
					else
					{
						start_index = 0;
						end_index = m_vFriendsScores.Count - 1;
					}
				}
				else
				{
					start_index = 0;
					end_index = m_vFriendsScores.Count - 1;
				}
				break;
			}
		}
		// An empty list gives start 0 and end -1, so a count of zero.
		List<IDGameCenterWrapper.GCFriend> vShownScores = m_vFriendsScores.GetRange(start_index, end_index - start_index + 1);
		
		InitSlots(vShownScores);
		
		// m_nPlayerIndex is a slot position set in InitSlots, not an index into m_vFriendsScores.
		if(m_nPlayerIndex > -1)
		{
			_Scroll.SetFocusOnItemNoOffset(m_nPlayerIndex);
		}
		
		if (m_vFriendsScores.Count > 0)
		{
		    string[] profileImagesID = new string[m_vFriendsScores.Count];
		    for (int i = 0; i < m_vFriendsScores.Count; i++)
		    {
		        profileImagesID[i] = m_vFriendsScores[i]._Id;
		    }
		}

		// The status text is visible only when no slot exists.
		_Status.gameObject.SetActive( 0 == m_vFriendsSlot.Count );
		_Scroll.SetVisible( m_vFriendsSlot.Count > 0 );
	}

	
	private void InitSlots(List<IDGameCenterWrapper.GCFriend> vAllAppFriends)
	{
		//clear previous information
		for(int i=0; i<m_vFriendsSlot.Count; ++i)
		{	
			_Fade.RemoveGameObject(m_vFriendsSlot[i].gameObject);
			Destroy(m_vFriendsSlot[i].gameObject);
		}
		m_vFriendsSlot.Clear();
		m_vFriendsSlotDictionary.Clear();
		
		Vector3 v3 = Vector3.zero;
		v3.y = _FriendPrefab.transform.localPosition.y;
		for(int i=0; i<vAllAppFriends.Count; i++)
		{
			if (!m_vFriendsSlotDictionary.ContainsKey(vAllAppFriends[i]._Id))//Can Repeat player's Id score
			{
				GameObject go = (GameObject)Instantiate( (UnityEngine.Object)_FriendPrefab );
				m_vFriendsSlot.Add( go.GetComponent<GUIFriend>() );
				
				_Fade.AddGameObject(go);
				
				Transform t = go.transform;
				t.parent = _AllItems;
				t.localPosition = v3;
				t.localRotation = Quaternion.identity;
				
				// Each new slot sits one scroll item height below the previous one.
				v3 -= Vector3.up * _Scroll._ItemExt.y;
				
				m_vFriendsSlotDictionary.Add(vAllAppFriends[i]._Id, m_vFriendsSlot[m_vFriendsSlot.Count - 1]);
				// (i+1)%2 alternates 1 and 0 by input position, so a skipped duplicate shifts the
				// pattern.
				m_vFriendsSlot[m_vFriendsSlot.Count - 1].InitForGC(vAllAppFriends[i]._Rank, vAllAppFriends[i]._Alias, (int)vAllAppFriends[i]._Value, (i+1)%2 , true, vAllAppFriends[i]._Id);
				if(vAllAppFriends[i]._Avatar)
				{
				    m_vFriendsSlot[m_vFriendsSlot.Count - 1]._AvatarRenderer.material.mainTexture = vAllAppFriends[i]._Avatar;
				}
				
				if(TSingleton<FriendsManager>.singleton.IsPlayerID(vAllAppFriends[i]._Id))
				{
					m_vFriendsSlot[m_vFriendsSlot.Count - 1]._AvatarBgr.SetActive(true);
					m_vFriendsSlot[m_vFriendsSlot.Count - 1].SetPlayerColor(_PlayerNameColor);	
					m_nPlayerIndex = m_vFriendsSlot.Count - 1;
				}
				else
				{
					m_vFriendsSlot[m_vFriendsSlot.Count - 1]._AvatarBgr.SetActive(false);
				}
			}
		}
		
		Transform[] vTransItems = new Transform[m_vFriendsSlot.Count];
		for(int i=0; i<vTransItems.Length; ++i)
		{
			vTransItems[i] = m_vFriendsSlot[i].transform;
		}
		// Transforms are passed in slot order so scroll indices match m_vFriendsSlot.
		_Scroll.SetItems( vTransItems );
	}
	
	private void EvRetrieveAllAppFriendsCompleted(List<IDGameCenterWrapper.GCFriend> vAllAppFriends)
	{
	    // An empty result records NO_ENTRIES and leaves the completed flag false, so Show displays
	    // the error without building slots.
	    if (0 == vAllAppFriends.Count)
	    {
	        m_bRetrieveAllDataCompleted = false;
    		m_eError = EErrors.NO_ENTRIES;
    		if (Visible)
    			Show();
    	}
	    else
	    {
    		m_vFriendsScores.Clear();
    		m_vFriendsScores.AddRange(vAllAppFriends);
    		RetrieveScoresSuccess();
    		
    		m_bRetrieveAllDataCompleted = true;
    		if (Visible)
    			StartCoroutine(DelayedShowSlots());
    	}
	}
	#endregion
	#region Events Handlers
	protected override void EvLogOutCompleted()
	{
		if (Visible)
			StartCoroutine(DelayedEvLogOutCompleted());
	}
	
	protected IEnumerator DelayedEvLogOutCompleted()
	{
		yield return null;
		// Cached scores stay in m_vFriendsScores; only the slots and the ID map are cleared before
		// the base logout handling.
		for(int i = 0; i < m_vFriendsSlot.Count; i++)
		{
			_Fade.RemoveGameObject(m_vFriendsSlot[i].gameObject);
			Destroy(m_vFriendsSlot[i].gameObject);
		}
		_Scroll.RemoveAllItems();
		m_vFriendsSlot.Clear();
		m_vFriendsSlotDictionary.Clear();
		
		base.EvLogOutCompleted();
	}
	
	protected override void EvInternetStatusChanged (bool bIsActive)
	{
		// Reinitialises only when coming back online with no slots shown.
		if (bIsActive && m_vFriendsSlot.Count == 0)
		{
			Init();
		}
	}
	#endregion
}
