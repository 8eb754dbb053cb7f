/*
 * Shows the tournament ranking of the player's app friends, and in tournament stages opens itself
 * once the game-over dialog finishes showing. When the global tournament score report completes,
 * or InitDialog starts the chain itself, it requests scores for every friend id from the
 * leaderboard. It then builds a list ranked by descending score and hands it to EvBeatenFriend
 * with the previous ranking cached in FriendsManager, then stores the new list in that cache.
 * Callbacks update m_bRetrievingFriends right away, but UI work waits one frame in coroutines that
 * start only while the dialog is Visible.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogTournamentFriendsRank : DialogStageFriendsRank
{
	/// <summary>
	/// Starts true; InitDialog shows the updating text while it is set. It is cleared when a report
	/// or request ends and set again when a request is sent or login is pressed.
	/// </summary>
	private bool	m_bRetrievingFriends = true;
	private bool	m_bBtnNextPressed = false;
	
	/// <summary>
	/// Previous ranking, passed with the current one to EvBeatenFriend so the base class can
	/// compare positions.
	/// </summary>
	public List<IDGameCenterWrapper.GCFriend> m_vCachedLeaderboard = new List<IDGameCenterWrapper.GCFriend>();	
	public List<IDGameCenterWrapper.GCFriend> m_vCurrentLeaderboard = new List<IDGameCenterWrapper.GCFriend>();
		
	public override void Awake()
	{
		base.Awake();
		if (GameSettings.IsSelectedTournamentStage == true)
		{
			// Subscribed only in tournament stages, while OnDestroy unsubscribes unconditionally;
			// removing a handler that was never added does nothing.
			DialogGameOver.EventEndShowing += EvDialogGameOverEndShowing;
		}	
	}
	
	public override void OnDestroy()
	{
		DialogGameOver.EventEndShowing -= EvDialogGameOverEndShowing;		
		UnregisterEventsForScore();
		base.OnDestroy();			
	}	
	
	protected override void RegisterEventsForScore()
	{		
		// Removing first keeps repeated registrations from attaching the handler twice.
		UnregisterEventsForScore();		
		IDGameCenterWrapper.EventReportGlobalTournamentScore += EvReportGlobalTournamentScoreCompleted;
	}
	
	protected override void UnregisterEventsForScore()
	{	
		IDGameCenterWrapper.EventReportGlobalTournamentScore -= EvReportGlobalTournamentScoreCompleted;		
	}
	
	private void EvReportGlobalTournamentScoreCompleted(bool result, string data)
	{
		// One-shot: the handler detaches itself before doing anything else.
		UnregisterEventsForScore();
		m_bRetrievingFriends = false;
		// Unity's overloaded equality makes a destroyed component compare equal to null, so a
		// callback arriving after destruction stops here.
		if (this == null)
		{
			return;
		}

		if (result)
		{
			Dictionary<string, IDGameCenterWrapper.GCFriend> all_app_friends =	TSingleton<IDGameCenterWrapper>.singleton.GetAllFriends();
			if (all_app_friends != null && 
				all_app_friends.Count > 0)
			{
				string[] f_ids 		= new List<string>(all_app_friends.Keys).ToArray();
				
				// Set only when a request is actually sent. With no friends it stays false, so the
				// delayed check shows ID_M_076 before the friend count is ever tested.
				m_bRetrievingFriends	= true;
				IDLeaderboards.getScore(
					Tournament.singleton.LeaderboardID() + ":GLOB", 
					Prime31.Json.encode(f_ids), 
					EvRetrieveTournamentScoresCompleted
				);				
			}
		}
		
		if (Visible)
		{
			StartCoroutine(DelayedEvReportGlobalTournamentScoreCompleted(result, data));
		}
	}
	
	private IEnumerator DelayedEvReportGlobalTournamentScoreCompleted(bool result, string data)
	{
		yield return null;
		if (!result || 
			!m_bRetrievingFriends)
		{
			ShowError(TSingleton<LocalizationManager>.singleton.GetText("ID_M_076"));
			yield break;
		}
		
		Dictionary<string, IDGameCenterWrapper.GCFriend> all_app_friends =	TSingleton<IDGameCenterWrapper>.singleton.GetAllFriends();
		if (all_app_friends == null || 
			all_app_friends.Count == 0)
		{
			ShowError(TSingleton<LocalizationManager>.singleton.GetText("ID_M_077"));			
			yield break;
		}
	}		
	
	private void EvRetrieveTournamentScoresCompleted(bool bSuccess, string jSon)
	{		
		if (this == null)
		{
			return;
		}
		
		if (bSuccess)
		{
			EvRetrieveTournamentScoreSuccess(jSon);
		}
		else
		{
			EvRetrieveTournamentScoresFailed();
		}
	}
	
	private void EvRetrieveTournamentScoreSuccess(string jSon)
	{
		Prime31.JsonArray jsonArray = null; 
		try
		{
			// A top-level value that is not an array fails the cast, is caught, and ends
			// processing with the lists untouched.
			jsonArray = (Prime31.JsonArray)Prime31.Json.decode(jSon);
		}
		catch (System.Exception e)
		{
			jsonArray = null;
			Debug.LogError("DialogTurnamentFriendsToBeat -> EvRetrieveTournamentScoreSuccess -> jsonDecode -> Failed " + e.Message);
		}
		
		if (jsonArray == null)
		{
			return;
		}
		
		m_vCurrentLeaderboard.Clear();
		foreach (var oFriend in jsonArray)
		{
			Prime31.JsonObject jsonObject = null;
			try
			{
				jsonObject = (Prime31.JsonObject)Prime31.Json.decode(oFriend.ToString());
			}
			catch (System.Exception e)
			{
				jsonObject = null;
				Debug.LogError("DialogTurnamentFriendsToBeat -> EvRetrieveTournamentScoreSuccess -> jsonDecode -> Failed " + e.Message);
			}
			if (jsonObject == null)
			{
				continue;
			}

			// Each entry needs an "id" and an integer "val"; an entry failing either check, or
			// whose friend FriendsManager cannot find, is dropped.
			string gcID = jsonObject["id"].ToString();
			int score;
			bool isIdValid 	= !string.IsNullOrEmpty(gcID);
			bool isValValid	= int.TryParse(jsonObject["val"].ToString(), out score);
			
			
			if (isIdValid && isValValid)
			{
				if (TSingleton<FriendsManager>.singleton.HasGCidFBid(gcID))
				{
					gcID = TSingleton<FriendsManager>.singleton.GetGCidToFBid(gcID);
				}
				
				IDGameCenterWrapper.GCFriend cFriend = TSingleton<FriendsManager>.singleton.GetAppFriend(gcID);
				if (cFriend != null)
				{
					m_vCurrentLeaderboard.Add(new IDGameCenterWrapper.GCFriend(false, gcID, cFriend._Alias, cFriend._AvatarPath, score));				
				}	
			}
		}	
		

		// Ranks are 1-based after the descending sort: values 500, 300, 300 get ranks 1, 2, 3, and
		// tied entries may land in either order.
		m_vCurrentLeaderboard.Sort(SortFriends);
		for (int i = 0; i < m_vCurrentLeaderboard.Count; ++ i)
		{
			m_vCurrentLeaderboard[i]._Rank = i + 1;
		}
		
		
		// Takes the cached list from FriendsManager; if it is empty, it is filled with GCFriend
		// objects built from the current entries, so the first run compares the ranking with
		// itself.
		m_vCachedLeaderboard = TSingleton<FriendsManager>.singleton.CachedSortedTurnamentFriends;
		if (m_vCachedLeaderboard.Count == 0)
		{
			for (int i = 0; i < m_vCurrentLeaderboard.Count; ++ i)
			{
				m_vCachedLeaderboard.Add(new IDGameCenterWrapper.GCFriend(m_vCurrentLeaderboard[i]));
			}
		}
		
		m_bRetrievingFriends = false;		
		EvBeatenFriend(m_vCachedLeaderboard, m_vCurrentLeaderboard);
		RetrieveFriendsProfileImages();
		
		// Replaced only by a non-empty result, so a failed or empty fetch keeps the last good
		// ranking.
		if (m_vCurrentLeaderboard.Count > 0)
		{
			TSingleton<FriendsManager>.singleton.CachedSortedTurnamentFriends = m_vCurrentLeaderboard;
		}
		
		if (Visible)
		{
			StartCoroutine(DelayedEvRetrieveTournamentScoreSuccess());
		}
	}

	private IEnumerator DelayedEvRetrieveTournamentScoreSuccess()
	{
		yield return null;
		_Info.SetVisible(false, string.Empty);
		// The error appears only when both rankings are empty.
		if (m_vCachedLeaderboard.Count + m_vCurrentLeaderboard.Count == 0)
		{
			ShowError(TSingleton<LocalizationManager>.singleton.GetText("ID_M_074"));
			yield break;
		}				
		
		InitSlots(m_vCashedFriendsList, m_vFriendsWithStars);
		_Scroll.SetFocusOnItem((m_nPlayerIndex-1) + m_nNumPlayersBeatedMe);
		
		// Only a dialog still waiting to start animates. If StartAnim fails, completion is
		// reported at once; otherwise the component is enabled to run the refresh state.
		if (m_eAnimState == EAnimState.WAITING_TO_START)
		{
			if (StartAnim(true))
			{
				SelectPlayer(m_nEndAnimIndex);
				m_eAnimState = EAnimState.WAIT_TO_REFRESH_SCORE;
				enabled = true;
			}
			else
			{
				EvAnimationCompleted(true);
			}
		}
	}
	
	private void EvRetrieveTournamentScoresFailed()
	{	
		m_bRetrievingFriends = false;
		if (Visible)
		{
			StartCoroutine(DelayedEvRetrieveTournamentScoresFailed());
		}
	}	
	
	private IEnumerator DelayedEvRetrieveTournamentScoresFailed()
	{
		yield return null;
		// Cleared again because another request may have set it during the one-frame wait.
		m_bRetrievingFriends = false;
		if (Visible)
		{
			ShowError(TSingleton<LocalizationManager>.singleton.GetText("ID_M_077"));
		}
	}	
	
	private void EvDialogGameOverEndShowing()
	{		
		TSingleton<DialogManager>.singleton.ShowDialog("DialogTournamentFriendsRank");
		TSingleton<FadeScreen>.singleton.SetVisble(true);
		TSingleton<FadeScreen>.singleton.Visible = false;		
	}
	
	private int SortFriends(IDGameCenterWrapper.GCFriend cFr1, IDGameCenterWrapper.GCFriend cFr2)
	{
		// A higher _Value returns -1, so the best score sorts first.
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
	
	protected override void InitDialog()
	{
		// Drops any pending report subscription so an old callback cannot refill the list while
		// the dialog is being reset.
		UnregisterEventsForScore();
		enabled = false;		
		_Scroll.ScrollEnabled = false;
		HideAllSlots();
		
		// Check Log In Status -------------------------------------------------
		
		if (!TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn)
		{						
			_Info.SetVisible(false, string.Empty);
			_DialogSocials.SetVisible(true);
			_BtnLogInToGPlus.SetActive(true);						
		}
		else
		{
			_BtnLogInToGPlus.SetActive(false);			
			_DialogSocials.SetVisible(false);
			
			// Check Internet Connection ---------------------------------------------------
						
			if (!SystemManager.IsInternetConnection)
			{
				// When offline, the cached friends are shown if there are any; otherwise the
				// no-internet text is shown.
				if (TSingleton<FriendsManager>.singleton.NumCachedSortedAllAppFriends == 0)
				{
					_Info.SetVisible(true, TSingleton<LocalizationManager>.singleton.GetText(TEXT_ID_NO_INTERNET));
				}
				else
				{
					_Info.SetVisible(false, string.Empty);
					EvAllAppFriendsLoaded(TSingleton<FriendsManager>.singleton.GetAllAppFriends());
				}
			}
			else if (m_bRetrievingFriends)
			{
				_Info.SetVisible(true, TSingleton<LocalizationManager>.singleton.GetText(TEXT_ID_UPDATING));
			}			
			else
			{		
				// Refill list -------------------------------------
				if (m_vCashedFriendsList.Count > 0)
				{				
					_Info.SetVisible(false, string.Empty);
					InitSlots(m_vCashedFriendsList, m_vFriendsWithStars);
					_Scroll.SetFocusOnItem((m_nPlayerIndex - 1) + m_nNumPlayersBeatedMe);
				}
				// Initialize list ---------------------------------
				else
				{
					_Info.SetVisible(true, TSingleton<LocalizationManager>.singleton.GetText(TEXT_ID_UPDATING));
					// Calls the report handler directly with success, so the friends' scores are
					// requested without a new score report.
					EvReportGlobalTournamentScoreCompleted(true, string.Empty);
				}	
			}
		}
		
		SetGamePadSetFocus(GetDialogComponent("Btn_A"));
	}
	
	
	protected override void EvBtnLoginToGCPressed()
	{
		// Set before logging in so that the next InitDialog shows the updating text instead of
		// starting a second request.
		m_bRetrievingFriends	= true;
		base.EvBtnLoginToGCPressed();
	}	
}
