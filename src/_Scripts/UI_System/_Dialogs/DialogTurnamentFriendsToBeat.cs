/*
 * Shows, after a tournament round, which friends the player has beaten, using the global
 * tournament leaderboard. Once the player's global score report succeeds, it asks the leaderboard
 * service for the scores of every known friend id. It turns the JSON reply into a ranked list and
 * passes that list, with the list cached from the previous run, to the base dialog's beaten-friend
 * handling. m_bRetrievingFriends decides what InitDialog shows: it starts true, login presses set
 * it again, and each score callback path except a JSON decode failure clears it.
 */
using Prime31;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DialogTurnamentFriendsToBeat : DialogStageFriendsToBeat
{
    /// <summary>
    /// Previous ranking taken from FriendsManager; on the first run it is filled with copies of the
    /// current ranking.
    /// </summary>
    public List<IDGameCenterWrapper.GCFriend> m_vCachedLeaderboard;
    /// <summary>
    /// Ranking built from the latest reply, sorted by score with ranks starting at 1.
    /// </summary>
    public List<IDGameCenterWrapper.GCFriend> m_vCurrentLeaderboard = new List<IDGameCenterWrapper.GCFriend>();
    private bool m_bRetrievingFriends = true;

    public override void Awake()
    {
        base.Awake();
        // The game-over hook is subscribed only in a tournament stage. OnDestroy still removes it
        // every time, which is harmless because removing a delegate that was never added does
        // nothing.
        if (GameSettings.IsSelectedTournamentStage)
        {
            DialogGameOver.EventEndShowing += new Action(this.EvDialogGameOverEndShowing);
        }
        this._DialogSocials.gameObject.SetActive(false);
    }

    public override void OnDestroy()
    {
        DialogGameOver.EventEndShowing -= new Action(this.EvDialogGameOverEndShowing);
        this.UnregisterEventsForScore();
        base.OnDestroy();
    }

    protected override void RegisterEventsForScore()
    {
        // Unsubscribing first keeps repeated registrations from adding the same handler twice.
        this.UnregisterEventsForScore();
        IDGameCenterWrapper.EventReportGlobalTournamentScore += new Action<bool, string>(this.EvReportGlobalTournamentScoreCompleted);
        IDGameCenterWrapper.EventReportRegionalTournamentScore += new Action<bool, string>(this.EvReportRegionalTournamentScoreCompleted);
    }

    protected override void UnregisterEventsForScore()
    {
        IDGameCenterWrapper.EventReportGlobalTournamentScore -= new Action<bool, string>(this.EvReportGlobalTournamentScoreCompleted);
        IDGameCenterWrapper.EventReportRegionalTournamentScore -= new Action<bool, string>(this.EvReportRegionalTournamentScoreCompleted);
    }

    /// <summary>
    /// A failed report shows an error and ends retrieval. A successful one starts the friend score
    /// query, unless there are no friends, which shows an error instead.
    /// </summary>
    private void EvReportGlobalTournamentScoreCompleted(bool result, string data)
    {
        if (!result)
        {
            this.m_bRetrievingFriends = false;
            this.ShowError(TSingleton<LocalizationManager>.singleton.GetText("ID_M_076"));
        }
        else
        {
            Dictionary<string, IDGameCenterWrapper.GCFriend> allFriends = TSingleton<IDGameCenterWrapper>.singleton.GetAllFriends();
            if ((allFriends != null) && (allFriends.Count > 0))
            {
                this.ShowSocial(false);
                this._Info.gameObject.SetActive(false);
                // The friend ids are the dictionary keys, sent as a JSON string array to the
                // global board (leaderboard id with ":GLOB" appended).
                string[] array = new List<string>(allFriends.Keys).ToArray();
                IDLeaderboards.getScore(Tournament.singleton.LeaderboardID() + ":GLOB", Json.encode(array), new Action<bool, string>(this.EvRetrieveTournamentScoresCompleted));
            }
            else
            {
                this.ShowError(TSingleton<LocalizationManager>.singleton.GetText("ID_M_077"));
            }
        }
    }

    private void EvReportRegionalTournamentScoreCompleted(bool result, string data)
    {
    }

    private void EvRetrieveTournamentScoresCompleted(bool bSuccess, string jSon)
    {
        if (bSuccess)
        {
            this.EvRetrieveTournamentScoreSuccess(jSon);
        }
        else
        {
            this.EvRetrieveTournamentScoresFailed();
        }
    }

    private void EvRetrieveTournamentScoreSuccess(string jSon)
    {
        // If the reply fails to decode or is not a JSON array, the list stays null and the method
        // returns without changing any state.
        IList list = null;
        try
        {
            list = (JsonArray)Json.decode(jSon);
        }
        catch (Exception exception)
        {
            list = null;
            Debug.LogError("DialogTurnamentFriendsToBeat -> EvRetrieveTournamentScoreSuccess -> jsonDecode -> Failed " + exception.Message);
        }
        if (list != null)
        {
            this.m_vCurrentLeaderboard.Clear();
            foreach (object obj2 in list)
            {
                IDictionary dictionary = null;
                try
                {
                    // Each array element is decoded again from its string form. An element that
                    // cannot be decoded is logged and skipped.
                    dictionary = (JsonObject)Json.decode(obj2.ToString());
                }
                catch (Exception exception2)
                {
                    dictionary = null;
                    Debug.LogError("DialogTurnamentFriendsToBeat -> EvRetrieveTournamentScoreSuccess -> jsonDecode -> Failed " + exception2.Message);
                }
                if (dictionary != null)
                {
                    string str = dictionary["id"].ToString();
                    int result = 0;
                    bool flag = !string.IsNullOrEmpty(str);
                    // An entry is kept only when its id is non-empty and its "val" parses as an
                    // int.
                    bool flag2 = int.TryParse(dictionary["val"].ToString(), out result);
                    if (flag && flag2)
                    {
                        // Where a Game Center id is mapped to a Facebook id, the mapped id is
                        // used, so the friend is looked up under the same key FriendsManager uses.
                        // Entries with no matching app friend are dropped.
                        if (TSingleton<FriendsManager>.singleton.HasGCidFBid(str))
                        {
                            str = TSingleton<FriendsManager>.singleton.GetGCidToFBid(str);
                        }
                        IDGameCenterWrapper.GCFriend appFriend = TSingleton<FriendsManager>.singleton.GetAppFriend(str);
                        if (appFriend != null)
                        {
                            this.m_vCurrentLeaderboard.Add(new IDGameCenterWrapper.GCFriend(false, str, appFriend._Alias, appFriend._AvatarPath, result));
                        }
                    }
                }
            }
            // The sort is descending by score: values 50, 120 and 80 become 120, 80, 50, which the
            // loop below ranks 1, 2 and 3.
            this.m_vCurrentLeaderboard.Sort(new Comparison<IDGameCenterWrapper.GCFriend>(this.SortFriends));
            for (int i = 0; i < this.m_vCurrentLeaderboard.Count; i++)
            {
                this.m_vCurrentLeaderboard[i]._Rank = i + 1;
            }
            this.m_vCachedLeaderboard = TSingleton<FriendsManager>.singleton.CachedSortedTurnamentFriends;
            // With no earlier ranking, the cache is seeded with copies of the current ranking, so
            // the first comparison has a baseline identical to the new result.
            if (this.m_vCachedLeaderboard.Count == 0)
            {
                for (int j = 0; j < this.m_vCurrentLeaderboard.Count; j++)
                {
                    this.m_vCachedLeaderboard.Add(new IDGameCenterWrapper.GCFriend(this.m_vCurrentLeaderboard[j]));
                }
            }
            this.m_bRetrievingFriends = false;
            // The comparison must run before the cache is replaced below. Otherwise the old
            // ranking would be lost before it is compared.
            this.EvBeatenFriend(this.m_vCachedLeaderboard, this.m_vCurrentLeaderboard);
            this.RetrieveFriendsProfileImages();
            // The error is shown only when both lists are empty.
            if ((this.m_vCachedLeaderboard.Count + this.m_vCurrentLeaderboard.Count) == 0)
            {
                this.ShowError(TSingleton<LocalizationManager>.singleton.GetText("ID_M_074"));
            }
            else
            {
                this._Info.gameObject.SetActive(false);
            }
            // Slots are filled only while the dialog is visible. InitDialog covers the case where
            // it is opened later.
            if (base.Visible)
            {
                base.StartCoroutine(base.DelayedShowSlots());
            }
            // The cache is replaced only by a non-empty result, so an empty reply keeps the
            // earlier ranking for the next comparison.
            if (this.m_vCurrentLeaderboard.Count > 0)
            {
                TSingleton<FriendsManager>.singleton.CachedSortedTurnamentFriends = this.m_vCurrentLeaderboard;
            }
        }
    }

    private void EvRetrieveTournamentScoresFailed()
    {
        this.m_bRetrievingFriends = false;
        this.ShowError(TSingleton<LocalizationManager>.singleton.GetText("ID_M_077"));
    }

    protected override void ShowError(string strError)
    {
        // There are three outcomes. With no connection, a connectivity message is shown. With both
        // Game Center and Facebook logged in, strError is shown. Otherwise the info text is hidden
        // so login can be offered.
        this.m_bError = true;
        if (!SystemManager.IsInternetConnection)
        {
            this._Info.gameObject.SetActive(true);
            this._Info.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_083");
            this.ShowSocial(false);
        }
        else if (TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn && IDFacebookWrapper.IsLoggedIn)
        {
            this.ShowSocial(false);
            this._Info.gameObject.SetActive(true);
            this._Info.text = strError;
        }
        else
        {
            this._Info.gameObject.SetActive(false);
            this.ShowSocial(true);
        }
    }

    private void EvDialogGameOverEndShowing()
    {
        TSingleton<DialogManager>.singleton.ShowDialog("DialogTurnamentFriendsToBeat");
        TSingleton<FadeScreen>.singleton.SetVisble(true);
        TSingleton<FadeScreen>.singleton.Visible = false;
    }

    /// <summary>
    /// Returns 1 when the first friend's score is lower, so higher scores sort earlier and equal
    /// scores compare as 0.
    /// </summary>
    private int SortFriends(IDGameCenterWrapper.GCFriend cFr1, IDGameCenterWrapper.GCFriend cFr2)
    {
        if (cFr1._Value < cFr2._Value)
        {
            return 1;
        }
        if (cFr1._Value > cFr2._Value)
        {
            return -1;
        }
        return 0;
    }

    private void ShowSocial(bool bShow)
    {
        // Only hiding is acted on here. A call with true leaves the socials panel as it is.
        if (!bShow)
        {
            this._DialogSocials.Hide();
        }
    }

    protected override void InitDialog()
    {
        // When retrieval is over, the socials panel takes priority whenever it can be shown.
        // Otherwise a message appears only if no friend slots exist.
        if (!this.m_bRetrievingFriends)
        {
            if (this._DialogSocials.CanShowDialog())
            {
                if (!SystemManager.IsInternetConnection)
                {
                    this.ShowError("Error");
                }
                else
                {
                    this._Info.gameObject.SetActive(false);
                    this.ShowSocial(true);
                }
            }
            else
            {
                if (this.m_vFriendsSlot.Count == 0)
                {
                    this._Info.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_077");
                    this._Info.gameObject.SetActive(true);
                }
                else
                {
                    this._Info.gameObject.SetActive(false);
                }
                this.ShowSocial(false);
            }
        }
        else
        {
            // While retrieving, a localized message is shown in place of slots and socials.
            this._Info.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_082");
            this._Info.gameObject.SetActive(true);
            this.ShowSocial(false);
        }
        // Gamepad focus goes to the Next button whichever branch ran above.
        base.SetGamePadSetFocus(GetDialogComponent("BtnNext"));
    }

    protected override void EvBtnLoginToGCPressed()
    {
        // Marks retrieval as pending before the base login runs, so InitDialog shows the waiting
        // text until a score callback clears it.
        this.m_bRetrievingFriends = true;
        base.EvBtnLoginToGCPressed();
    }

    protected override void EvBtnLogInToFBPressed()
    {
        // Same as the Game Center login: the flag is set before the base Facebook login runs.
        this.m_bRetrievingFriends = true;
        base.EvBtnLogInToFBPressed();
    }
}
