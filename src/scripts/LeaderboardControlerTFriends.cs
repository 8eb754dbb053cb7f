/*
 * Builds a friends-only tournament leaderboard and shows it as a scrolling list of slots. When the
 * app's friend list arrives, the code asks for the tournament scores of those friend ids. It
 * parses the returned JSON into the shared list and dictionary, sorts by score and assigns ranks.
 * It then requests aliases, renames or prunes entries, and finally instantiates slot objects
 * around the player's row. The list and dictionary hold the same GCFriend objects, so an alias
 * written through the dictionary also shows in the list. Any failure along the way sets m_eError
 * and calls Show only while the panel is visible.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class LeaderboardControlerTFriends : LeaderboardControler
{
    public GameObject _FriendPrefab;
    public Transform _AllItems;

    public int _MaxNumFriendsToInvite = 5;  
    /// <summary>
    /// Upper bound on rows for DelayedShowSlots, which applies it only when the player is found and
    /// sits beyond that many rows.
    /// </summary>
    public int _MaxNumFriendsToShow = 10;

    public Color _PlayerNameColor = Color.white;

    /// <summary>
    /// Instantiated slot components in display order, so the index of a slot is its index in the
    /// scroll list; the dictionary maps the same slots by friend id and is used to skip duplicate
    /// ids.
    /// </summary>
    protected List<GUIFriend> m_vFriendsSlot = new List<GUIFriend>();
    protected Dictionary<string, GUIFriend> m_vFriendsSlotDictionary = new Dictionary<string, GUIFriend>();

    /// <summary>
    /// Ranked score entries in descending score order; the dictionary indexes the same objects by
    /// id so alias updates can find entries without scanning the list.
    /// </summary>
    protected List<IDGameCenterWrapper.GCFriend> m_vFriendsLeaderboardsList = new List<IDGameCenterWrapper.GCFriend>();
    protected Dictionary<string, IDGameCenterWrapper.GCFriend> m_vFriendsLeaderboardsDictionary = new Dictionary<string, IDGameCenterWrapper.GCFriend>();

    public override void Init()
    {
        base.Init();
        // Clears slots and both score collections so a re-init, for example after the connection
        // comes back, starts from an empty board.
        DestroyAllSlots();
    }

    protected override void InitStatus()
    {
        base.InitStatus();
        // Hides the scroll while no slots exist, so an empty frame is not shown before any data
        // arrives.
        _Scroll.SetVisible(m_vFriendsSlot.Count > 0);
    }

    protected override void Show() 
    {
        base.Show();
        // Rebuilds slots only when score data is already held; otherwise the base status text
        // stays in place.
        if (m_vFriendsLeaderboardsList.Count > 0)
        {
            StartCoroutine(DelayedShowSlots());
        }
    }

    private void DestroyAllSlots()
    {
        for (int i = 0; i < m_vFriendsSlot.Count; ++i)
        {
            // Each slot is unregistered from the fader before it is destroyed, so the fader is not
            // left holding a destroyed object.
            _Fade.RemoveGameObject(m_vFriendsSlot[i].gameObject);
            UnityEngine.Object.Destroy(m_vFriendsSlot[i].gameObject);
        }

        _Scroll.RemoveAllItems();

        m_vFriendsSlot.Clear();
        m_vFriendsSlotDictionary.Clear();
        m_vFriendsLeaderboardsList.Clear();
        m_vFriendsLeaderboardsDictionary.Clear();
    }

    protected override void RetrieveScores()
    {
        // Nothing is requested while logged out or offline. If the friend dictionary is empty, the
        // status still shows the updating text and no callback follows.
        if (TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn && SystemManager.IsInternetConnection)
        {
            if (!_Status.gameObject.activeSelf) _Status.gameObject.SetActive(true);
            _Status.text = TSingleton<LocalizationManager>.singleton.GetText(LOCALIZATION_UPDATING);

            Dictionary<string, IDGameCenterWrapper.GCFriend> vIDs = TSingleton<IDGameCenterWrapper>.singleton.GetAllFriends();
            if (vIDs != null && vIDs.Count > 0)
            {
                // The friend ids are sent as one JSON-encoded string array, for example ["a","b"],
                // along with the current tournament's leaderboard id.
                string[] vKeys = new List<string>(vIDs.Keys).ToArray();
                IDLeaderboards.getAllScore(Tournament.singleton.LeaderboardID(), Prime31.Json.encode(vKeys), EvRetrieveTournamentAllScoresCompleted);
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

        // These handlers are unsubscribed here as well as inside themselves; removing a delegate
        // that is not subscribed is a no-op in C#, so this is harmless either way.
        IDGameCenterWrapper.EventRetrieveUsersDataSuccess -= EvRetrievePlayersDataCompleted;
        IDGameCenterWrapper.EventRetrieveUsersDataFailed -= EvRetrievePlayersDataFailed;

        IDFacebookWrapper.EventRetrievePlayersDataSuccess -= EvRetrievePlayersDataCompleted;
        IDFacebookWrapper.EventRetrievePlayersDataFailed -= EvRetrievePlayersDataFailed;

        IDGameCenterWrapper.EventRetrieveAliasesSuccess -= EvRetrieveAliasesSuccess;
        IDGameCenterWrapper.EventRetrieveAliasesFailed -= EvRetrievePlayersDataFailed;

        FriendsManager.EventRetrieveAllAppFriendsCompleted -= EvRetrieveAllAppFriendsCompleted;
    }

    private IEnumerator DelayedShowSlots()
    {
        // Waits one frame before touching the list and the scroll.
        yield return null;

        int nStartIndex = 0;
        int nEndIndex = m_vFriendsLeaderboardsList.Count - 1;

        // Finds the player's row and picks a window of rows. With 15 entries and a maximum of 10,
        // a player at index 12 gives start 12-10+2=4 and end 13: ten rows, with one row after the
        // player. A player at index 5 keeps the whole list. If the player is absent, the whole
        // list is also kept.
        int nPlayerIndex = -1;
        for (int i = 0; i < m_vFriendsLeaderboardsList.Count; ++i)
        {
            if (TSingleton<FriendsManager>.singleton.IsPlayerID(m_vFriendsLeaderboardsList[i]._Id))
            {
                nPlayerIndex = i;

                if (m_vFriendsLeaderboardsList.Count - 1 > _MaxNumFriendsToShow)
                {
                    if (nPlayerIndex + 1 > _MaxNumFriendsToShow)
                    {
                        nStartIndex = Mathf.Clamp(nPlayerIndex - _MaxNumFriendsToShow + 2, 0, m_vFriendsLeaderboardsList.Count - 1);
                        nEndIndex = Mathf.Clamp(nPlayerIndex + 1, 0, m_vFriendsLeaderboardsList.Count - 1);
                    }
                    else
                    {
                        nStartIndex = 0;
                        nEndIndex = m_vFriendsLeaderboardsList.Count - 1;
                    }
                }
                else
                {
                    nStartIndex = 0;
                    nEndIndex = m_vFriendsLeaderboardsList.Count - 1;
                }

                break;
            }
        }

        // The list itself is replaced by the window, so later steps that read the list see only
        // the trimmed entries. The dictionary still holds every entry.
        m_vFriendsLeaderboardsList = m_vFriendsLeaderboardsList.GetRange(nStartIndex, nEndIndex - nStartIndex + 1);

        InitSlots(m_vFriendsLeaderboardsList);

        // m_nPlayerIndex is set by InitSlots when the player's row is built. Focusing on it
        // scrolls the player's slot into view.
        if (m_nPlayerIndex > -1)
        {
            _Scroll.SetFocusOnItemNoOffset(m_nPlayerIndex);
        }

        if (m_vFriendsLeaderboardsList.Count > 0) 
        {
            string[] vProfileImages = new string[m_vFriendsLeaderboardsList.Count];
            for (int i = 0; i < m_vFriendsLeaderboardsList.Count; ++i)
            {
                vProfileImages[i] = m_vFriendsLeaderboardsList[i]._Id;
            }
        }

        // The status label is shown only when no slot was built, so errors or empty text remain
        // visible in that case.
        _Status.gameObject.SetActive(m_vFriendsSlot.Count == 0);
        _Scroll.SetVisible(m_vFriendsSlot.Count > 0);
    }

    private void InitSlots(List<IDGameCenterWrapper.GCFriend> vAllAppFriends)
    {
        // Slots from any previous build are destroyed first, so rebuilding never stacks duplicate
        // rows.
        for (int i = 0; i < m_vFriendsSlot.Count; ++i)
        {
            _Fade.RemoveGameObject(m_vFriendsSlot[i].gameObject);
            UnityEngine.Object.Destroy(m_vFriendsSlot[i].gameObject);
        }

        m_vFriendsSlot.Clear();
        m_vFriendsSlotDictionary.Clear();

        Vector3 currentPosition = Vector3.zero;
        // Rows start at the prefab's own y and each next row is placed one item height lower. For
        // example, with an item height of 40, rows sit at y, y-40, y-80.
        currentPosition.y = _FriendPrefab.transform.localPosition.y;

        for (int i = 0; i < vAllAppFriends.Count; i++)
        {
            // A repeated id is skipped and gets no slot, but i still advances, so the alternating
            // value passed to InitForGC follows list position, not slot count.
            if (!m_vFriendsSlotDictionary.ContainsKey(vAllAppFriends[i]._Id))
            {
                GameObject go = Instantiate(_FriendPrefab) as GameObject;
                m_vFriendsSlot.Add(go.GetComponent<GUIFriend>());
                _Fade.AddGameObject(go);

                Transform trFriend = go.transform;
                trFriend.parent = _AllItems;
                trFriend.localPosition = currentPosition;
                trFriend.localRotation = Quaternion.identity;

                currentPosition -= Vector3.up * _Scroll._ItemExt.y;

                m_vFriendsSlotDictionary.Add(vAllAppFriends[i]._Id, m_vFriendsSlot[m_vFriendsSlot.Count - 1]);

                // The score is cast from long to int for display. (i + 1) % 2 alternates 1, 0, 1,
                // … down the list.
                m_vFriendsSlot[m_vFriendsSlot.Count - 1].InitForGC(vAllAppFriends[i]._Rank, vAllAppFriends[i]._Alias, (int)vAllAppFriends[i]._Value, (i + 1) % 2, true, vAllAppFriends[i]._Id);

                // The avatar texture is applied only when one is present; otherwise the prefab's
                // material keeps its current texture.
                if (vAllAppFriends[i]._Avatar)
                {
                    m_vFriendsSlot[m_vFriendsSlot.Count - 1]._AvatarRenderer.material.mainTexture = vAllAppFriends[i]._Avatar;
                }

                // highlight player
                if (TSingleton<FriendsManager>.singleton.IsPlayerID(vAllAppFriends[i]._Id))
                {
                    m_vFriendsSlot[m_vFriendsSlot.Count - 1]._AvatarBgr.SetActive(true);
                    m_vFriendsSlot[m_vFriendsSlot.Count - 1].SetPlayerColor(_PlayerNameColor);

                    // Records the slot index of the player so DelayedShowSlots can focus the
                    // scroll on it.
                    m_nPlayerIndex = m_vFriendsSlot.Count - 1;
                }
                else
                {
                    m_vFriendsSlot[m_vFriendsSlot.Count - 1]._AvatarBgr.SetActive(false);
                }
            }
        }

        Transform[] vSlots = new Transform[m_vFriendsSlot.Count];
        for (int i = 0; i < vSlots.Length; ++i)
        {
            vSlots[i] = m_vFriendsSlot[i].transform;
        }
        // The scroll receives the transforms in the same order as m_vFriendsSlot, which keeps
        // m_nPlayerIndex valid as a scroll item index.
        _Scroll.SetItems(vSlots);
    }

    private void EvRetrieveAllAppFriendsCompleted(List<IDGameCenterWrapper.GCFriend> vAllAppFriends)
    {
        // With no app friends, there is nothing to query; the NO_ENTRIES error is shown instead of
        // asking for scores.
        if (vAllAppFriends.Count == 0)
        {
            m_bRetrieveAllDataCompleted = false;
            m_eError = EErrors.NO_ENTRIES;
            if (Visible)
            {
                Show();
            }
        } 
        else
        {
            RetrieveScores();
        }
    }

    protected override void EvLogOutCompleted() 
    {
        // Cleanup runs only while the panel is visible, and is deferred one frame through the
        // coroutine.
        if (Visible)
        {
            StartCoroutine(DelayedEvLogOutCompleted());
        }
    }

    protected IEnumerator DelayedEvLogOutCompleted()
    {
        yield return null;

        for (int i = 0; i < m_vFriendsSlot.Count; ++i) 
        {			
			_Fade.RemoveGameObject(m_vFriendsSlot[i].gameObject);
			Destroy(m_vFriendsSlot[i].gameObject);
		}
		_Scroll.RemoveAllItems();
		m_vFriendsSlot.Clear();
        m_vFriendsSlotDictionary.Clear();

		// The base logout handling runs only after the friend slots are destroyed and the scroll
		// is emptied.
		base.EvLogOutCompleted();
	}

    protected override void EvInternetStatusChanged(bool bIsActive) 
    {
		// Rebuilds only when the connection returns and no slots exist, so a board already filled
		// is left as it is.
		if (bIsActive && m_vFriendsSlot.Count == 0) 
        {
			Init();
		}
	}

    private void EvRetrievePlayersDataCompleted(Dictionary<string, IDGameCenterWrapper.GCFriend> gcFriends)
    {
        // The handler unsubscribes itself, so each subscription fires once.
        IDGameCenterWrapper.EventRetrieveUsersDataSuccess -= EvRetrievePlayersDataCompleted;
        IDFacebookWrapper.EventRetrievePlayersDataSuccess -= EvRetrievePlayersDataCompleted;

        foreach (var vIDGCAlias in gcFriends)
        {
            IDGameCenterWrapper.GCFriend FBfriend = null;
            if (FriendsManager.singleton.HasGCidFBid(vIDGCAlias.Value._Id))
            {
                FBfriend = FriendsManager.singleton.GetAppFbFriend(FriendsManager.singleton.GetGCidToFBid(vIDGCAlias.Value._Id));
            }

            if (m_vFriendsLeaderboardsDictionary.ContainsKey(vIDGCAlias.Value._Id))
            {
                // A linked Facebook friend's alias is preferred; otherwise the alias from the
                // received data is used.
                m_vFriendsLeaderboardsDictionary[vIDGCAlias.Value._Id]._Alias = 
                    (FBfriend == null) ? vIDGCAlias.Value._Alias : FBfriend._Alias;
            }
        }

        // Iterates backwards so RemoveAt does not shift entries that are still to be checked.
        // Entries absent from gcFriends are dropped from both collections.
        for (int i = m_vFriendsLeaderboardsList.Count - 1; i >= 0; --i)
        {
            if (!gcFriends.ContainsKey(m_vFriendsLeaderboardsList[i]._Id))
            {
                m_vFriendsLeaderboardsDictionary.Remove(m_vFriendsLeaderboardsList[i]._Id);
                m_vFriendsLeaderboardsList.RemoveAt(i);
            }
        }

        StartCoroutine(DelayedShowSlots());
    }

    private void EvRetrievePlayersDataFailed(string strError)
    {
        // Clears every failure subscription that can route here, so a later error from another
        // source does not fire again.
        IDGameCenterWrapper.EventRetrieveUsersDataFailed -= EvRetrievePlayersDataFailed;
        IDFacebookWrapper.EventRetrievePlayersDataFailed -= EvRetrievePlayersDataFailed;
        IDGameCenterWrapper.EventRetrieveAliasesFailed -= EvRetrievePlayersDataFailed;

        // Overwrites any earlier error with UNKNOWN; Show then displays it only while the panel is
        // visible.
        m_eError = EErrors.UNKNOWN;
        if (Visible)
        {
            Show();
        }
    }

    private void EvRetrieveAliasesSuccess(Dictionary<string, string> vAliases)
    {
        IDGameCenterWrapper.EventRetrieveAliasesSuccess -= EvRetrieveAliasesSuccess;

        foreach (KeyValuePair<string, string> vIDGCAlias in vAliases)
        {
            IDGameCenterWrapper.GCFriend FBfriend = null;
            if (FriendsManager.singleton.HasGCidFBid(vIDGCAlias.Key))
            {
                FBfriend = FriendsManager.singleton.GetAppFbFriend(FriendsManager.singleton.GetGCidToFBid(vIDGCAlias.Key));
            }

            if (m_vFriendsLeaderboardsDictionary.ContainsKey(vIDGCAlias.Key))
            {
                m_vFriendsLeaderboardsDictionary[vIDGCAlias.Key]._Alias = 
                    (FBfriend == null) ? vIDGCAlias.Value : FBfriend._Alias;
            }
        }

        for (int i = m_vFriendsLeaderboardsList.Count - 1; i >= 0; --i)
        {
            // Ids containing "G:" or "g:" were never sent for alias lookup, so they are kept even
            // without an alias. Other ids with no alias returned are removed.
            if (!vAliases.ContainsKey(m_vFriendsLeaderboardsList[i]._Id) &&
                !m_vFriendsLeaderboardsList[i]._Id.Contains("G:") && !m_vFriendsLeaderboardsList[i]._Id.Contains("g:"))
            {
                m_vFriendsLeaderboardsDictionary.Remove(m_vFriendsLeaderboardsList[i]._Id);
                m_vFriendsLeaderboardsList.RemoveAt(i);
            }
        }

        // Slots are rebuilt only while visible; otherwise the pruned data waits for the next Show.
        if (Visible)
        {
            StartCoroutine(DelayedShowSlots());
        }
    }

    private void EvRetrieveTournamentAllScoresCompleted(bool bSuccess, string jSon)
    {
        if (bSuccess)
        {
            Dictionary<string, IDGameCenterWrapper.GCFriend> vIDs = new Dictionary<string, IDGameCenterWrapper.GCFriend>();

            // Each array element is decoded again from its ToString form to read its "id" and
            // "val" fields.
            Prime31.JsonObject temp = Prime31.Json.decode<Prime31.JsonObject>(jSon);
            Prime31.JsonArray tempC = (Prime31.JsonArray)temp["friends"];

            m_vFriendsLeaderboardsDictionary.Clear();
            m_vFriendsLeaderboardsList.Clear();
            string strID = String.Empty;
            foreach (object element in tempC)
            {
                Prime31.JsonObject obj = Prime31.Json.decode<Prime31.JsonObject>(element.ToString());
                long nScore;
                // A score that does not parse as a long is stored as 0 rather than dropping the
                // entry. Empty ids and repeated ids are skipped in both branches.
                if (long.TryParse(obj["val"].ToString(), out nScore))
                {
                    strID = obj["id"].ToString();
                    if (!string.IsNullOrEmpty(strID) && !m_vFriendsLeaderboardsDictionary.ContainsKey(strID))
                    {
                        // The id doubles as the alias until a real alias arrives. The rank is
                        // provisional insertion order and is replaced after sorting.
                        IDGameCenterWrapper.GCFriend friend = new IDGameCenterWrapper.GCFriend(true, strID, strID, string.Empty, nScore, m_vFriendsLeaderboardsList.Count + 1);
                        m_vFriendsLeaderboardsList.Add(friend);
                        m_vFriendsLeaderboardsDictionary.Add(friend._Id, friend);

                        if (!vIDs.ContainsKey(friend._Id))
                        {
                            vIDs.Add(friend._Id, friend);
                        }
                    }
                }
                else
                {
                    strID = obj["id"].ToString();
                    if (!string.IsNullOrEmpty(strID) && !m_vFriendsLeaderboardsDictionary.ContainsKey(strID))
                    {
                        IDGameCenterWrapper.GCFriend friend = new IDGameCenterWrapper.GCFriend(true, strID, strID, string.Empty, 0, m_vFriendsLeaderboardsList.Count + 1);
                        m_vFriendsLeaderboardsList.Add(friend);
                        m_vFriendsLeaderboardsDictionary.Add(friend._Id, friend);

                        if (!vIDs.ContainsKey(friend._Id))
                        {
                            vIDs.Add(friend._Id, friend);
                        }
                    }
                }
            }

            // update the ranks
            if (m_vFriendsLeaderboardsList.Count > 0)
            {
                // After the descending sort, ranks are renumbered 1..n. List.Sort is not stable,
                // so entries with equal scores may appear in any order.
                m_vFriendsLeaderboardsList.Sort(SortFriends);
                for (int i = 0; i < m_vFriendsLeaderboardsList.Count; ++i)
                {
                    m_vFriendsLeaderboardsList[i]._Rank = i + 1;
                }
            }

            if (vIDs.Count > 0)
            {
                List<string> vPlayerIDMatch = new List<string>();

                foreach (var vIDGCAlias in vIDs)
                {
                    // Ids containing "G:" or "g:" are excluded from the alias request. The request
                    // is still sent when no id remains.
                    if (!vIDGCAlias.Value._Id.Contains("G:") &&
                        !vIDGCAlias.Value._Id.Contains("g:"))
                    {
                        vPlayerIDMatch.Add(vIDGCAlias.Value._Id);
                    }
                }

                TSingleton<IDGameCenterWrapper>.singleton.RetrieveAliases(vPlayerIDMatch.ToArray(), EvRetrieveAliasesCompleted);
            }
            else
            {
                m_eError = EErrors.NO_ENTRIES;

                if (Visible)
                {
                    Show();
                }
            }
        }
        else
        {
            m_eError = EErrors.UNKNOWN;

            if (Visible)
            {
                Show();
            }
        }
    }

    protected void EvRetrieveAliasesCompleted(bool bSuccess, string jSon)
    {
        if (bSuccess)
        {
            Dictionary<string, object> aliasesDictionary = null;
            try
            {
                // Decoding errors and a null result both take the same failure path as a failed
                // request, setting UNKNOWN.
                aliasesDictionary = Prime31.Json.decode<Dictionary<string, object>>(jSon);
            }
            catch (Exception e)
            {
                EvRetrievePlayersDataFailed("EvRetrieveAliasesCompleted -> " + e.Message);
                return;
            }

            if (aliasesDictionary == null)
            {
                EvRetrievePlayersDataFailed("EvRetrieveAliasesCompleted = null");
                return;
            }

            string strAlias = string.Empty;
            string strPlayerID = string.Empty;

            Dictionary<string, object>.Enumerator aliasesEnumerator = aliasesDictionary.GetEnumerator();
            Dictionary<string, string> vAliasesDic = new Dictionary<string, string>();
            while (aliasesEnumerator.MoveNext())
            {
                // A value that is not a string becomes a null alias through the as cast.
                strAlias = aliasesEnumerator.Current.Value as string;
                strPlayerID = aliasesEnumerator.Current.Key;
                if (!vAliasesDic.ContainsKey(strPlayerID))
                {
                    vAliasesDic.Add(strPlayerID, strAlias);
                }
                else
                {
                    vAliasesDic[strPlayerID] = strAlias;
                }
            }

            // The JSON result is passed on as a plain id-to-alias map, so EvRetrieveAliasesSuccess
            // does not depend on the JSON format.
            EvRetrieveAliasesSuccess(vAliasesDic);
        }
        else
        {
            EvRetrievePlayersDataFailed(jSon);
        }
    }

    /// <summary>
    /// Orders by score, descending. For example, comparing 300 with 500 returns 1, so 500 sorts
    /// first; equal scores return 0.
    /// </summary>
    private int SortFriends(IDGameCenterWrapper.GCFriend cFr1, IDGameCenterWrapper.GCFriend cFr2)
    {
        if (cFr1._Value < cFr2._Value)
        {
            return 1;
        }
        else if (cFr1._Value > cFr2._Value)
        {
            return -1;
        }

        return 0;
    }
}
