/*
 * Builds a friends-only tournament leaderboard for the signed-in player and shows it in a scroll
 * list. When the friends manager reports the app's friends, RetrieveScores sends the friend ids to
 * the leaderboard service. The JSON reply is parsed into two ranked lists, each with an id-keyed
 * dictionary, and the ids are then sent out for aliases. The alias reply renames the entries and
 * sets the completed flag. Once that flag is set and the panel is visible, DelayedShowSlots trims
 * the list to a window around the player, and InitSlots builds one GUIFriend slot per entry under
 * _AllItems. Slots are torn down on Init, before every rebuild and on a logout that happens while
 * the panel is visible.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class LeaderboardControlerTLocal : LeaderboardControler
{
    /// <summary>
    /// Template cloned once per leaderboard entry; it must carry a GUIFriend component, and its
    /// local y is the y of the first row.
    /// </summary>
    public GameObject  _FriendPrefab;
    /// <summary>
    /// Parent transform for every spawned slot, so slot positions are local to it.
    /// </summary>
    public Transform   _AllItems;
	public int         _MaxNumFriendsToInvite = 5;
    /// <summary>
    /// Window size used by DelayedShowSlots once the list holds more than this many entries besides
    /// the player.
    /// </summary>
    public int         _MaxNumFriendsToShow   = 10;
    public Color       _PlayerNameColor = Color.white;
    private bool m_bRetrieveCompleted = false;

    /// <summary>
    /// Spawned slots in display order; index i here is the item index passed to the scroll, which
    /// is why m_nPlayerIndex can be used to focus it.
    /// </summary>
    protected List<GUIFriend> m_vFriendsSlot = new List<GUIFriend>();
    /// <summary>
    /// Same slots keyed by player id, so alias updates can rename a visible row without searching
    /// the list.
    /// </summary>
    protected Dictionary<string, GUIFriend> m_vFriendsSlotDictionary = new Dictionary<string, GUIFriend>();
    
    /// <summary>
    /// Entries from the "regional" part of the score reply, in the order received; this is the list
    /// that is actually displayed.
    /// </summary>
    protected List<IDGameCenterWrapper.GCFriend> m_vLocalLeaderboardsList       = new List<IDGameCenterWrapper.GCFriend>();
    protected List<IDGameCenterWrapper.GCFriend> m_vLocalLeaderboardsSurroundingList       = new List<IDGameCenterWrapper.GCFriend>();

    /// <summary>
    /// Id-keyed views of the two lists; they hold the same GCFriend objects, so renaming through a
    /// dictionary also renames the list entry.
    /// </summary>
    protected Dictionary<string, IDGameCenterWrapper.GCFriend> m_vLocalLeaderboardsDictionary       = new Dictionary<string, IDGameCenterWrapper.GCFriend>();
    protected Dictionary<string, IDGameCenterWrapper.GCFriend> m_vLocalLeaderboardsSurroundingDictionary   = new Dictionary<string, IDGameCenterWrapper.GCFriend>();

    


    public override void Init()
    {
        base.Init();
        // Clears slots and both lookup dictionaries, so stale rows from an earlier session cannot
        // survive a re-init.
        DestroyAllSlots();
    }

    protected override void InitStatus()
    {
        base.InitStatus();

        // The scroll stays hidden until at least one slot exists.
        _Scroll.SetVisible(m_vFriendsSlot.Count > 0);
    }

    protected override void Show()
    {
        base.Show();
        // Slots are only built after the alias step has finished; before that Show leaves the base
        // status display in place.
        if (m_bRetrieveAllDataCompleted)
        {
            StartCoroutine(DelayedShowSlots());
        }
    }

    private void DestroyAllSlots()
    {
        // Every slot is unregistered from the fade group before it is destroyed, so the fade does
        // not keep a reference to a destroyed object.
        for (int i = 0; i < m_vFriendsSlot.Count; i++)
        {
            _Fade.RemoveGameObject(m_vFriendsSlot[i].gameObject);
            GameObject.Destroy(m_vFriendsSlot[i].gameObject);
        }
        _Scroll.RemoveAllItems();
        m_vFriendsSlot.Clear();
        m_vFriendsSlotDictionary.Clear();

        // The leaderboard lists themselves are not cleared here; they are refilled when the next
        // score reply arrives.
        m_vLocalLeaderboardsDictionary.Clear();
        m_vLocalLeaderboardsSurroundingDictionary.Clear();
    }

    protected override void RetrieveScores()
    {
        // Without a login or a connection nothing is requested and the current status stays as it
        // is.
        if (TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn && SystemManager.IsInternetConnection)
        {
            _Status.gameObject.SetActive(true);
            _Status.text = TSingleton<LocalizationManager>.singleton.GetText(LOCALIZATION_UPDATING);

            // If the friend list is empty or null, no request is made, and the "updating" text set
            // above remains shown.
            Dictionary<string, IDGameCenterWrapper.GCFriend> vAllFriends = TSingleton<IDGameCenterWrapper>.singleton.GetAllFriends();
            if (vAllFriends != null && vAllFriends.Count > 0)
            {
                string[] friendIds = new List<string>(vAllFriends.Keys).ToArray();
                // Friend ids are sent as a JSON array string; the reply goes to
                // EvRetrieveTournamentAllScoresCompleted.
                IDLeaderboards.getAllScore(Tournament.singleton.LeaderboardID(), Prime31.Json.encode(friendIds), EvRetrieveTournamentAllScoresCompleted);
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
        
        // Removing a handler that was never added is a no-op for C# events, so every handler this
        // class might hang on the wrappers can be detached here.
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
        // Waits one frame before building the slots.
        yield return null;
        
        int nStartIndex = 0;
        int nEndIndex = m_vLocalLeaderboardsList.Count - 1;
        // Stays -1 if the player is not in the list, in which case the whole list is shown.
        int nPlayerIndex = -1;
        for (int i = 0; i < m_vLocalLeaderboardsList.Count; i++)
        {
            if (TSingleton<FriendsManager>.singleton.IsPlayerID(m_vLocalLeaderboardsList[i]._Id))
            {
                nPlayerIndex = i;
                // The player's own row is left out of the count. Example with _MaxNumFriendsToShow
                // 10 and 20 entries: 19 > 10, so the list may be windowed.
                if ((m_vLocalLeaderboardsList.Count - 1) > _MaxNumFriendsToShow)
                {
                    // Windowing applies only when the player is ranked below the window. Example:
                    // with the player at index 15, 16 > 10 gives start 15-10+2 = 7 and end 16,
                    // which is ten rows with the player second to last and one rival below. With
                    // the player at index 5, the full list is kept.
                    if ((nPlayerIndex+1) > _MaxNumFriendsToShow)
                    {
                        nStartIndex = Mathf.Clamp(nPlayerIndex - _MaxNumFriendsToShow + 2, 0, m_vLocalLeaderboardsList.Count-1);
                        nEndIndex = Mathf.Clamp(nPlayerIndex + 1, 0, m_vLocalLeaderboardsList.Count - 1);
                    }
                    else
                    {
                        nStartIndex = 0;
                        nEndIndex = m_vLocalLeaderboardsList.Count - 1;
                    }
                }
                else
                {
                    nStartIndex = 0;
                    nEndIndex = m_vLocalLeaderboardsList.Count - 1;
                }
                break;
            }
        }
        // Replaces the stored list with the window, so a later call works on the already trimmed
        // list. An empty list gives GetRange(0, 0) and no slots.
        m_vLocalLeaderboardsList = m_vLocalLeaderboardsList.GetRange(nStartIndex, (nEndIndex - nStartIndex + 1));
        InitSlots(m_vLocalLeaderboardsList); 
        // m_nPlayerIndex is the slot index set by InitSlots for the player's row, which matches
        // its item index in the scroll.
        if (m_nPlayerIndex > -1)
        {
            _Scroll.SetFocusOnItemNoOffset(m_nPlayerIndex);
        }

        if(m_vLocalLeaderboardsList.Count > 0)
        {
            string[] profileImagesID = new string[m_vLocalLeaderboardsList.Count];
            for(int i=0; i<m_vLocalLeaderboardsList.Count; i++)
            {
                profileImagesID[i] = m_vLocalLeaderboardsList[i]._Id;
            }
        }
        
        // An empty board keeps the status text visible instead of the scroll.
        _Status.gameObject.SetActive(m_vFriendsSlot.Count == 0);
        _Scroll.SetVisible(m_vFriendsSlot.Count > 0);
	}


    private void InitSlots(List<IDGameCenterWrapper.GCFriend> vAllAppFriends)
    {
        // Old slots are destroyed first, so each call rebuilds the whole list from vAllAppFriends.
        for (int i = 0; i < m_vFriendsSlot.Count; i++)
        {
            _Fade.RemoveGameObject(m_vFriendsSlot[i].gameObject);
            GameObject.Destroy(m_vFriendsSlot[i].gameObject);
        }
        m_vFriendsSlot.Clear();
        m_vFriendsSlotDictionary.Clear();  
        
        Vector3 vLocalPosition = Vector3.zero;
        // Rows start at the prefab's own local height and move down by one scroll item height
        // each. Example: for a prefab y of 0 and an item height of 40, the rows sit at 0, -40, -80
        // and so on.
        vLocalPosition.y = _FriendPrefab.transform.localPosition.y;

        for (int i = 0; i < vAllAppFriends.Count; i++)
        {
            // A repeated id is skipped, so it takes neither a row nor a vertical step.
            if (!m_vFriendsSlotDictionary.ContainsKey(vAllAppFriends[i]._Id))
            {
                GameObject objFriendSlot = Instantiate(_FriendPrefab) as GameObject;
                m_vFriendsSlot.Add(objFriendSlot.GetComponent<GUIFriend>());
                _Fade.AddGameObject(objFriendSlot);

                Transform cTransform = objFriendSlot.transform;
                cTransform.parent = _AllItems;
                cTransform.localPosition = vLocalPosition;
                cTransform.localRotation = Quaternion.identity;

                vLocalPosition -= Vector3.up * _Scroll._ItemExt.y;

                m_vFriendsSlotDictionary.Add(vAllAppFriends[i]._Id, m_vFriendsSlot[m_vFriendsSlot.Count-1]);
                // The rank comes from the entry, and the score is cast to int. (i+1) % 2
                // alternates 1, 0, 1, ... from the first row, counted over the source list,
                // including any skipped duplicates.
                m_vFriendsSlot[m_vFriendsSlot.Count-1].InitForGC(vAllAppFriends[i]._Rank, vAllAppFriends[i]._Alias, (int)vAllAppFriends[i]._Value, (i+1) % 2, true, vAllAppFriends[i]._Id);
                // Unity objects test false when null or destroyed, so rows without a loaded avatar
                // keep the prefab's texture.
                if(vAllAppFriends[i]._Avatar)
                {
                    m_vFriendsSlot[m_vFriendsSlot.Count-1]._AvatarRenderer.material.mainTexture = vAllAppFriends[i]._Avatar;
                }

                // Only the player's row gets the avatar background and the highlight colour, and
                // it records its index for the scroll focus.
                if (TSingleton<FriendsManager>.singleton.IsPlayerID(vAllAppFriends[i]._Id))
                {
                    m_vFriendsSlot[m_vFriendsSlot.Count-1]._AvatarBgr.SetActive(true);
                    m_vFriendsSlot[m_vFriendsSlot.Count-1].SetPlayerColor(_PlayerNameColor); 
                    m_nPlayerIndex = m_vFriendsSlot.Count-1;
                }
                else
                {
                    m_vFriendsSlot[m_vFriendsSlot.Count-1]._AvatarBgr.SetActive(false);         
                }          
            }
        }
        // The scroll receives the transforms in the same order as m_vFriendsSlot.
        Transform[] tItems = new Transform[m_vFriendsSlot.Count];
        for (int i = 0; i < tItems.Length; i++)
        {
            tItems[i] = m_vFriendsSlot[i].transform;
        }
        _Scroll.SetItems(tItems);
    }

    private void EvRetrieveAllAppFriendsCompleted(List<IDGameCenterWrapper.GCFriend> vAllAppFriends)
    {
        // No friends means nothing to rank: the completed flag is cleared so Show will not build
        // slots, and a NO_ENTRIES error is shown instead.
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
        // Slots are cleared only while the panel is visible; otherwise this override does nothing
        // and does not call the base handler.
        if (Visible)
        {
            StartCoroutine(DelayedEvLogOutCompleted());
        }
    }

    protected IEnumerator DelayedEvLogOutCompleted()
    {
        // Waits one frame, then destroys the slots before passing the logout on to the base class.
        yield return null;
        for (int i = 0; i < m_vFriendsSlot.Count; i++)
        {
            _Fade.RemoveGameObject(m_vFriendsSlot[i].gameObject);
            GameObject.Destroy(m_vFriendsSlot[i].gameObject);
        }
        _Scroll.RemoveAllItems();
        m_vFriendsSlot.Clear();
        m_vFriendsSlotDictionary.Clear();
        base.EvLogOutCompleted();
    }

    protected override void EvInternetStatusChanged(bool bIsActive)
    {
        // Reloads only when the connection comes back and no rows exist, so rows already on screen
        // are not rebuilt.
        if (bIsActive && (m_vFriendsSlot.Count == 0))
        {
            Init();
        }
    }

    #region PLAYERS
    private void EvRetrievePlayersDataCompleted(Dictionary<string, IDGameCenterWrapper.GCFriend> gcFriends)
    {
        // Both wrapper events are detached first, so this handler runs once per subscription.
        IDGameCenterWrapper.EventRetrieveUsersDataSuccess -= EvRetrievePlayersDataCompleted;
        IDFacebookWrapper.EventRetrievePlayersDataSuccess -= EvRetrievePlayersDataCompleted;

        foreach (KeyValuePair<string, IDGameCenterWrapper.GCFriend> kvp in gcFriends)
        {
            IDGameCenterWrapper.GCFriend cFriendFB = null;
            // If the Game Center id maps to a Facebook app friend, that friend's alias wins over
            // the one supplied in gcFriends.
            if (TSingleton<FriendsManager>.singleton.HasGCidFBid(kvp.Value._Id))
            {
                cFriendFB = TSingleton<FriendsManager>.singleton.GetAppFbFriend(TSingleton<FriendsManager>.singleton.GetGCidToFBid(kvp.Value._Id));
            }

            if (m_vLocalLeaderboardsDictionary.ContainsKey(kvp.Value._Id))
            {
                m_vLocalLeaderboardsDictionary[kvp.Value._Id]._Alias = (cFriendFB == null ? kvp.Value._Alias : cFriendFB._Alias);
            }

            if (m_vLocalLeaderboardsSurroundingDictionary.ContainsKey(kvp.Value._Id))
            {
                m_vLocalLeaderboardsSurroundingDictionary[kvp.Value._Id]._Alias = (cFriendFB == null ? kvp.Value._Alias : cFriendFB._Alias);
            }
        }

        // Entries absent from the reply are dropped from both the list and its dictionary. The
        // loop runs backwards so RemoveAt does not shift the indices still to be visited.
        for (int i = m_vLocalLeaderboardsList.Count - 1; i >= 0; i--)
        {
            if (!gcFriends.ContainsKey(m_vLocalLeaderboardsList[i]._Id))
            {
                m_vLocalLeaderboardsDictionary.Remove(m_vLocalLeaderboardsList[i]._Id);
                m_vLocalLeaderboardsList.RemoveAt(i);
            }
        }
        for (int i = m_vLocalLeaderboardsSurroundingList.Count - 1; i >= 0; i--)
        {
            if (!gcFriends.ContainsKey(m_vLocalLeaderboardsSurroundingList[i]._Id))
            {
                m_vLocalLeaderboardsSurroundingDictionary.Remove(m_vLocalLeaderboardsSurroundingList[i]._Id);
                m_vLocalLeaderboardsSurroundingList.RemoveAt(i);
            }
        }

        // Marks the data as ready, so Show and the coroutine will build slots from the filtered
        // list.
        m_bRetrieveAllDataCompleted = true;
        if (Visible)
        {
            StartCoroutine(DelayedShowSlots());
        }
    }


    /// <summary>
    /// One failure handler is shared by the players-data, Facebook and alias requests, so it
    /// detaches itself from all three failure events.
    /// </summary>
    private void EvRetrievePlayersDataFailed(string strError)
    {
        IDGameCenterWrapper.EventRetrieveUsersDataFailed -= EvRetrievePlayersDataFailed;
        IDFacebookWrapper.EventRetrievePlayersDataFailed -= EvRetrievePlayersDataFailed;
        IDGameCenterWrapper.EventRetrieveAliasesFailed -= EvRetrievePlayersDataFailed;

        // The completed flag is left unchanged, so an earlier successful result can still be shown
        // by a later Show.
        m_eError = EErrors.UNKNOWN;
        if (Visible)
        {
            Show();
        }
    }

    private void EvRetrieveAliasesSuccess(Dictionary<string, string> vAliases)
    {
        IDGameCenterWrapper.EventRetrieveAliasesSuccess -= EvRetrieveAliasesSuccess;

        foreach (KeyValuePair<string, string> kvp in vAliases)
        {
            IDGameCenterWrapper.GCFriend cFriendFB = null;
            // Same Facebook alias precedence as in EvRetrievePlayersDataCompleted, but keyed
            // directly by the id in the alias reply.
            if (TSingleton<FriendsManager>.singleton.HasGCidFBid(kvp.Key))
            {
                cFriendFB = TSingleton<FriendsManager>.singleton.GetAppFbFriend(TSingleton<FriendsManager>.singleton.GetGCidToFBid(kvp.Key));
            }

            // Ids that are not in either dictionary are ignored, so extra ids in the reply do no
            // harm.
            if (m_vLocalLeaderboardsDictionary.ContainsKey(kvp.Key))
            {
                m_vLocalLeaderboardsDictionary[kvp.Key]._Alias = (cFriendFB == null ? kvp.Value : cFriendFB._Alias);
            }

            if (m_vLocalLeaderboardsSurroundingDictionary.ContainsKey(kvp.Key))
            {
                m_vLocalLeaderboardsSurroundingDictionary[kvp.Key]._Alias = (cFriendFB == null ? kvp.Value : cFriendFB._Alias);
            }
        }
        // Unlike the players-data path, no entries are pruned here; ids without an alias keep the
        // id itself as their alias, as set when the entries were created.
        m_bRetrieveAllDataCompleted = true;
        if (Visible)
        {
            StartCoroutine(DelayedShowSlots());
        }
    }
    #endregion

    private void EvRetrieveTournamentAllScoresCompleted(bool bSuccess, string jSon) 
    {
        if (bSuccess)
        {
            // -----------------------------------
            // impostiamo il jSon per facilitare accesso ai dati
            Prime31.JsonObject jSonData = Prime31.Json.decode<Prime31.JsonObject>(jSon);
            // The reply must hold a "regional" array of alternating items: an id, then its score.
            Prime31.JsonArray jSonScorersRegional = (Prime31.JsonArray)jSonData["regional"];
            // nI counts items, so even positions are ids and odd positions are scores.
            int nI = 0;
            string strFriendId = string.Empty;
            // ------------------------------------
            
            // init dei dati regional
            m_vLocalLeaderboardsDictionary.Clear();
            m_vLocalLeaderboardsList.Clear();

            Dictionary<string, IDGameCenterWrapper.GCFriend> vReceiveUser = new Dictionary<string, IDGameCenterWrapper.GCFriend>();

            foreach (System.Object jSonItem in jSonScorersRegional)
            {
                // Example: ["a", 120, "b", "x"] gives "a" with score 120 and rank 1, then "b" with
                // score 0 and rank 2.
                if (nI % 2 == 0)
                {
                    strFriendId = jSonItem.ToString();
                }
                else
                {
                    int nFriendScore = 0;
                    // A score that does not parse as an int is kept with a value of 0 rather than
                    // being dropped.
                    if (int.TryParse(jSonItem.ToString(), out nFriendScore))
                    {
                        // Empty ids and ids already seen are skipped, so the rank, which is the
                        // list count plus one, stays consecutive in the order received.
                        if (!string.IsNullOrEmpty(strFriendId) && !m_vLocalLeaderboardsDictionary.ContainsKey(strFriendId))
                        {
                            // The id also fills the alias slot, so an entry shows its id until an
                            // alias arrives.
                            IDGameCenterWrapper.GCFriend cFriend = new IDGameCenterWrapper.GCFriend(false, strFriendId, strFriendId, string.Empty, (long)nFriendScore, m_vLocalLeaderboardsList.Count + 1);
                            m_vLocalLeaderboardsList.Add(cFriend);
                            m_vLocalLeaderboardsDictionary.Add(cFriend._Id, cFriend);
                            if (!vReceiveUser.ContainsKey(cFriend._Id))
                            {
                                // vReceiveUser collects the union of ids from both arrays, each
                                // once, for the alias request.
                                vReceiveUser.Add(cFriend._Id, cFriend);
                            }
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(strFriendId) && !m_vLocalLeaderboardsDictionary.ContainsKey(strFriendId))
                        {
                            IDGameCenterWrapper.GCFriend cFriend = new IDGameCenterWrapper.GCFriend(false, strFriendId, strFriendId, string.Empty, 0, m_vLocalLeaderboardsList.Count + 1);
                            m_vLocalLeaderboardsList.Add(cFriend);
                            m_vLocalLeaderboardsDictionary.Add(cFriend._Id, cFriend);
                            if (!vReceiveUser.ContainsKey(cFriend._Id))
                            {
                                vReceiveUser.Add(cFriend._Id, cFriend);
                            }
                        }
                    }
                }
                nI++;
            }


            // -----------------------------------
            //ora impostiamo il jSon per facilitare accesso ai dati
            Prime31.JsonArray jSonScorersLocalSurrounding = (Prime31.JsonArray)jSonData["local_surrounding"];
            nI = 0;
            strFriendId = string.Empty;
            // ------------------------------------
            
            // init dei dati local_surrounding
            m_vLocalLeaderboardsSurroundingDictionary.Clear();
            m_vLocalLeaderboardsSurroundingList.Clear();

            foreach (System.Object jSonItem in jSonScorersLocalSurrounding)
            {
                if (nI % 2 == 0)
                {
                    strFriendId = jSonItem.ToString();
                }
                else
                {
                    int nFriendScore = 0;
                    if (int.TryParse(jSonItem.ToString(), out nFriendScore))
                    {
                        if (!string.IsNullOrEmpty(strFriendId) && !m_vLocalLeaderboardsSurroundingDictionary.ContainsKey(strFriendId))
                        {
                            IDGameCenterWrapper.GCFriend cFriend = new IDGameCenterWrapper.GCFriend(false, strFriendId, strFriendId, string.Empty, (long)nFriendScore, m_vLocalLeaderboardsSurroundingList.Count + 1);
                            m_vLocalLeaderboardsSurroundingList.Add(cFriend);
                            m_vLocalLeaderboardsSurroundingDictionary.Add(cFriend._Id, cFriend);
                            if (!vReceiveUser.ContainsKey(cFriend._Id))
                            {
                                vReceiveUser.Add(cFriend._Id, cFriend);
                            }
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(strFriendId) && !m_vLocalLeaderboardsSurroundingDictionary.ContainsKey(strFriendId))
                        {
                            IDGameCenterWrapper.GCFriend cFriend = new IDGameCenterWrapper.GCFriend(false, strFriendId, strFriendId, string.Empty, 0, m_vLocalLeaderboardsSurroundingList.Count + 1);
                            m_vLocalLeaderboardsSurroundingList.Add(cFriend);
                            m_vLocalLeaderboardsSurroundingDictionary.Add(cFriend._Id, cFriend);
                            if (!vReceiveUser.ContainsKey(cFriend._Id))
                            {
                                vReceiveUser.Add(cFriend._Id, cFriend);
                            }
                        }
                    }
                }
                nI++;
            }



            // No valid entries in either array is reported as NO_ENTRIES rather than as a failure.
            if (vReceiveUser.Count > 0)
            {
                List<string> vIds = new List<string>();
                foreach (KeyValuePair<string, IDGameCenterWrapper.GCFriend> kvp in vReceiveUser)
                {
                    // Ids containing "G:" or "g:", in either case, are left out of the alias
                    // request but stay on the board. If every id is excluded, an empty array is
                    // still sent.
                    if(!kvp.Value._Id.Contains("G:"))
                    {
                        if(!kvp.Value._Id.Contains("g:"))
                        {
                            vIds.Add(kvp.Value._Id);
                        }
                    }
                }
                TSingleton<IDGameCenterWrapper>.singleton.RetrieveAliases(vIds.ToArray(), EvRetrieveAliasesCompleted);                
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
            // A failed score request shows an UNKNOWN error, and the lists keep their previous
            // contents.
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
            // -----------------------------------
            // impostiamo il jSon per facilitare accesso ai dati

            Dictionary<string, object> jSonData = null;

            // A reply that does not decode is routed to the shared failure handler.
            try
            {
                jSonData = Prime31.Json.decode<Dictionary<string, object>>(jSon);
            }
            catch (Exception e)
            {
                EvRetrievePlayersDataFailed("EvRetrieveAliasesCompleted -> " + e.Message);
                return;
            }

            // A decode that yields null is treated as a failure too.
            if (jSonData == null)
            {
                EvRetrievePlayersDataFailed("EvRetrieveAliasesCompleted = null");
                return;
            }
            
            // ------------------------------------

            string strAlias = string.Empty;
            string strPlayerId = string.Empty;

            var aEnum = jSonData.GetEnumerator();

            Dictionary<string, string> vAliases = new Dictionary<string, string>();
            while(aEnum.MoveNext())
            {
                // The "as" cast gives a null alias when a value is not a string.
                strAlias = aEnum.Current.Value as string;
                strPlayerId = aEnum.Current.Key;

                // Copies the reply into a string-to-string map keyed by player id; a repeated key
                // keeps the last alias.
                if (!vAliases.ContainsKey(strPlayerId))
                {
                    vAliases.Add(strPlayerId, strAlias);
                }
                else
                {
                    vAliases[strPlayerId] = strAlias;
                }
            }

            // Called directly, so the success path and its completed flag are the same as for the
            // wrapper's alias event.
            EvRetrieveAliasesSuccess(vAliases);
        }
        else
        {
            // On failure, the reply text is passed on as the error message.
            EvRetrievePlayersDataFailed(jSon);
        }
    }


    /// <summary>
    /// Comparison for List.Sort that orders entries by descending _Value. Example: values 50 and 80
    /// return 1, so 80 sorts first, and equal values return 0.
    /// </summary>
    private int SortFriends(IDGameCenterWrapper.GCFriend cFr1, IDGameCenterWrapper.GCFriend cFr2)
    {
        if (cFr1._Value < cFr2._Value)
        {
            return 1;
        }
        else
        {
            if (cFr1._Value > cFr2._Value)
            {
                return -1;
            }
        }
        return 0;
    }


    /// <summary>
    /// Per-player alias update: renames the visible slot if one exists, and the stored entries so
    /// the next rebuild keeps the new name.
    /// </summary>
    protected override void EvRetrieveAliasCompleted(string strPlayerID, string strAlias)
    {
        if (m_vFriendsSlotDictionary.ContainsKey(strPlayerID))
        {
            m_vFriendsSlotDictionary[strPlayerID].SetFriendName(strAlias);
        }

        if (m_vLocalLeaderboardsDictionary.ContainsKey(strPlayerID))
        {
            m_vLocalLeaderboardsDictionary[strPlayerID]._Alias = strAlias;
        }

        if (m_vLocalLeaderboardsSurroundingDictionary.ContainsKey(strPlayerID))
        {
            m_vLocalLeaderboardsSurroundingDictionary[strPlayerID]._Alias = strAlias;
        }
    }
}
