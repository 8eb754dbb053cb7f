/*
 * Keeps the player's friends who also use the app from two sources, Game Center and Facebook, in
 * two dictionaries keyed by friend id, and merges them into one leaderboard sorted by score.
 * Login, logout and friend-list results arrive as callbacks from IDGameCenterWrapper and
 * IDFacebookWrapper, which this singleton subscribes to in Awake. Each callback clears its busy
 * flag and, if the other fetches are idle, raises EventRetrieveAllAppFriendsCompleted with the
 * merged list. A mapping between Game Center and Facebook ids lets a person found on both sides be
 * folded into the Facebook entry. A sorted snapshot of the leaderboard is written to
 * CachedLeaderboard.txt under the persistent data path, and read back when live data is too small
 * or a service logs out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using GCFriend = IDGameCenterWrapper.GCFriend;

public class FriendsManager : TSingleton<FriendsManager>
{
	/// <summary>
	/// Message id passed to NetTransporter.SendData when the player's own Game Center / Facebook id
	/// pair is uploaded.
	/// </summary>
	const string SEND_GC_TO_FB_ID = "send_gced2fb";
	const string GET_GC_TO_FB_ID = "get_gced2fb";
	
	private bool m_bLoggingToFb = false;	//logging in to fb
	private bool m_bRetrievingFriendsFromFb = false;	//retrieving friends from fb
	private GCFriend m_MeFb;		
	/// <summary>
	/// Pairs of ids; ReplaceGCFriendsWithFBFriends looks up keys in m_vAppGCFriends and values in
	/// m_vAppFbFriends.
	/// </summary>
	private Dictionary<string, string> m_vGCidToFbid = new Dictionary<string, string>();
	/// <summary>
	/// Facebook app friends keyed by _Id; replaced as a whole on each Facebook result.
	/// </summary>
	private Dictionary<string, GCFriend> m_vAppFbFriends = new Dictionary<string, GCFriend> ();

	public static event System.Action<Dictionary<string, GCFriend>> EventFbAppFriendsLoaded;
		
	private bool m_bLoggingToGC = false;	//logging in to gc
	private bool m_bRetrievingFriendsFromGC = false;	//retrieving friends from gc
	private GCFriend m_MeGC;			
	private bool m_bRetrievingID = false;		//retrieving fb id from GC
	/// <summary>
	/// Game Center app friends keyed by _Id; each Game Center result is merged into it rather than
	/// replacing it.
	/// </summary>
	private Dictionary<string, GCFriend> m_vAppGCFriends = new Dictionary<string, GCFriend> ();		
	public static event System.Action<Dictionary<string, GCFriend>> EventGCAppFriendsLoaded;

	/// <summary>
	/// Separate copies of the merged leaderboard, sorted by score, persisted by
	/// SaveCachedAppFriends.
	/// </summary>
	private List<GCFriend> m_vCachedSortedAllAppFriends = new List<GCFriend>();	
	private List<GCFriend> m_vCachedSortedTurnamentFriends = new List<GCFriend>();
		
	public static event System.Action<List<GCFriend>> EventRetrieveAllAppFriendsCompleted;
	public static event System.Action<string, Texture2D> EventFriendAvatarLoaded;
	public static event System.Action EventStartLoggingToGC;
	public static event System.Action EventStartLoggingToFb;
	public static event System.Action EventLogoutFromFb;
	public static event System.Action EventLogoutFromGC;
	public static event System.Action EventLogInToFBSuccess;
	public static event System.Action EventLogInToGCSuccess;
	
	/// <summary>
	/// Counts both dictionaries, so a person present on both sides counts twice until
	/// ReplaceGCFriendsWithFBFriends removes the Game Center entry.
	/// </summary>
	public int NumAllAppFriends { get { return m_vAppFbFriends.Count + m_vAppGCFriends.Count; } }
	public int NumAppFbFriends { get { return m_vAppFbFriends.Count; } }
	public int NumAppGCFriends { get { return m_vAppGCFriends.Count; } }
	/// <summary>
	/// Subtracts one when the player's own id is in either dictionary, and still only one if it is
	/// in both. Example: 3 Facebook and 2 Game Center entries, with the player among the Game
	/// Center ones, gives 4.
	/// </summary>
	public int NumAppFriendsNoPlayer { get {
			int nNum = NumAllAppFriends;
			if(((MeFb != null) && !string.IsNullOrEmpty(MeFb._Id) && m_vAppFbFriends.ContainsKey(MeFb._Id))
			|| ((MeGC != null) && !string.IsNullOrEmpty(MeGC._Id) && m_vAppGCFriends.ContainsKey(MeGC._Id)))
				return (nNum - 1);
			else
				return nNum;
		}
	}
	public GCFriend MeGC { get { return m_MeGC; } }
	public GCFriend MeFb { get { return m_MeFb; } }
	/// <summary>
	/// Prefers the Facebook alias, then the Game Center one, then the literal "Alias".
	/// </summary>
	public string MeAlias { get { if(MeFb != null) return MeFb._Alias;
			else if(MeGC != null) return MeGC._Alias;
			else return "Alias"; } }
	
	public List<GCFriend> CachedSortedAllAppFriends { get { return m_vCachedSortedAllAppFriends; } }
	public int NumCachedSortedAllAppFriends { get {return m_vCachedSortedAllAppFriends.Count;}}
	/// <summary>
	/// Both getter and setter copy the list, so callers can't change the stored membership, though
	/// the GCFriend objects inside are shared.
	/// </summary>
	public List<GCFriend> CachedSortedTurnamentFriends	{ get { return new List<GCFriend> (m_vCachedSortedTurnamentFriends); } set { m_vCachedSortedTurnamentFriends = new List<GCFriend>(value); } }
	/// <summary>
	/// Covers fetches and the id lookup, but not logins still in progress.
	/// </summary>
	public bool IsRetrievingFriends { get { return (m_bRetrievingID || m_bRetrievingFriendsFromGC || m_bRetrievingFriendsFromFb);} }
	
	protected override void Awake()
	{
		base.Awake();

		// Only the instance held by TSingleton subscribes, and OnDestroy unsubscribes under the
		// same test, so the handlers are attached once.
		if (this == TSingleton<FriendsManager>.singleton)	//second awake fix
		{			
			IDGameCenterWrapper.EventLogInSuccess += EvLogInToGCSuccess;
			IDGameCenterWrapper.EventLogInFailed += EvLogInToGCFailed;
			IDGameCenterWrapper.EventNoAppFriendsRetrieved += EvNoAppFriendsRetrievedFromGC;
			IDGameCenterWrapper.EventRetrieveAppFriendsSuccess += EvFinishedRetrieveAppGCFriends;
			IDGameCenterWrapper.EventRetrieveAppFriendsFailed += EvFailedRetrieveAppGCFriends;
			IDGameCenterWrapper.EventLogOutCompleted += EvLogOutFromGCCompleted;
			IDGameCenterWrapperSteam.EventRetrieveAvatarCompleted += EvGCAvatarLoaded;
			
			IDFacebookWrapper.EventLoginSuccess += EvLoggedToFbSuccess;
			IDFacebookWrapper.EventLogInFailed += EvLoggedToFbFailed;
			IDFacebookWrapper.EventLeaderboardLoadedSuccess += EvFinishedRetrieveAppFbFriends;
			IDFacebookWrapper.EventLeaderboardLoadedFailed += EvFailedRetrieveAppFbFriends;
			IDFacebookWrapper.EventAvatarLoaded += EvFbAvatarLoaded;

            DialogGameCenter.EventBtnLoginToGCPressed += EvStartLogginToGC;
		}
	}
		
	protected override void OnDestroy()
	{
		// Same test as Awake, so each subscription made there is removed here.
		if (this == TSingleton<FriendsManager>.singleton)	//second awake fix
		{
			IDGameCenterWrapperSteam.EventRetrieveAvatarCompleted -= EvGCAvatarLoaded;
			
			IDGameCenterWrapper.EventLogInSuccess -= EvLogInToGCSuccess;
			IDGameCenterWrapper.EventLogInFailed -= EvLogInToGCFailed;
			IDGameCenterWrapper.EventNoAppFriendsRetrieved -= EvNoAppFriendsRetrievedFromGC;
			IDGameCenterWrapper.EventRetrieveAppFriendsSuccess -= EvFinishedRetrieveAppGCFriends;
			IDGameCenterWrapper.EventRetrieveAppFriendsFailed -= EvFailedRetrieveAppGCFriends;
			IDGameCenterWrapper.EventLogOutCompleted -= EvLogOutFromGCCompleted;
			
			IDFacebookWrapper.EventLoginSuccess -= EvLoggedToFbSuccess;
			IDFacebookWrapper.EventLogInFailed -= EvLoggedToFbFailed;
			IDFacebookWrapper.EventLeaderboardLoadedSuccess -= EvFinishedRetrieveAppFbFriends;
			IDFacebookWrapper.EventLeaderboardLoadedFailed -= EvFailedRetrieveAppFbFriends;
			IDFacebookWrapper.EventAvatarLoaded -= EvFbAvatarLoaded;

            DialogGameCenter.EventBtnLoginToGCPressed -= EvStartLogginToGC;
		}
				
		base.OnDestroy ();
	}
	
	void Start()
	{
		// Uses whatever identifier and alias the Game Center wrapper holds at Start;
		// EvLogInToGCSuccess rebuilds this entry after a login.
		m_MeGC = new GCFriend(true, TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier,
			TSingleton<IDGameCenterWrapper>.singleton.PlayerAlias, string.Empty);
	}
	
	/// <summary>
	/// Waits fDelay seconds and then starts a fetch; the login handlers use it with 0.5 seconds and
	/// the "GlobalHS" leaderboard.
	/// </summary>
	IEnumerator DelayRetrieveAllAppFriends(float fDelay, string strLeaderboardID)
	{
		yield return new WaitForSeconds(fDelay);
		RetrieveAllAppFriends(strLeaderboardID);
	}
	
	public void RetrieveAllAppFriends(string strLeaderboardID)
	{
		// While the id lookup runs, the whole call is ignored.
		if(!m_bRetrievingID)
		{
			if(SystemManager.IsInternetConnection)
			{
				// Each service is asked on its own, and its flag blocks a second request while one
				// is pending. When online but logged in to neither service, nothing is requested
				// and no event is raised.
				if(!m_bRetrievingFriendsFromGC && TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn)
				{
					m_bRetrievingFriendsFromGC = true;
					TSingleton<IDGameCenterWrapper>.singleton.RetrieveAppFriends(strLeaderboardID);
				}
				if(!m_bRetrievingFriendsFromFb && IDFacebookWrapper.IsLoggedIn)
				{
					m_bRetrievingFriendsFromFb = true;
					TSingleton<IDFacebookWrapper>.singleton.RetrieveAppFriends(strLeaderboardID);
				}
			}
			else
			{				
				// With no connection, listeners get the in-memory data at once.
				if(EventRetrieveAllAppFriendsCompleted != null)
					EventRetrieveAllAppFriendsCompleted(GetSortedAllAppFriends());
			}
		}
	}
	
	/// <summary>
	/// Same as DelayRetrieveAllAppFriends, but public so other components can start it as a
	/// coroutine.
	/// </summary>
	public IEnumerator DelayedRetrieveAllAppFriends(float fDelay, string strLeaderboardID)
	{
		yield return new WaitForSeconds(fDelay);
		RetrieveAllAppFriends(strLeaderboardID);
	}
	
	/// <summary>
	/// New dictionary, same GCFriend objects.
	/// </summary>
	public Dictionary<string, GCFriend> GetAppFbFriends()
	{
		return new Dictionary<string, GCFriend>(m_vAppFbFriends);
	}
	
	public Dictionary<string, GCFriend> GetAppGCFriends()
	{
		return new Dictionary<string, GCFriend>(m_vAppGCFriends);	
	}
	
	public int GetAppGCFriendsNo()
	{
		return m_vAppGCFriends.Count;	
	}
	
	/// <summary>
	/// Facebook entries first, then Game Center ones, unsorted and with ranks untouched.
	/// </summary>
	public List<GCFriend> GetAllAppFriends()
	{
		List<GCFriend> vAppFriends = new List<GCFriend>(m_vAppFbFriends.Values);
		vAppFriends.AddRange(m_vAppGCFriends.Values);
		return vAppFriends;
	}
	
	/// <summary>
	/// Sorts by score, highest first, and writes ranks 1..n onto the shared GCFriend objects, so
	/// the dictionaries' ranks change too. Example: scores 300, 900, 500 give 900 rank 1, 500 rank
	/// 2, 300 rank 3. List.Sort is not stable, so equal scores may come in either order.
	/// </summary>
	public List<GCFriend> GetSortedAllAppFriends()
	{
		List<GCFriend> vAppFriends = new List<GCFriend>(m_vAppFbFriends.Values);
		vAppFriends.AddRange(m_vAppGCFriends.Values);

		vAppFriends.Sort(SortFriends);

		for(int i = 0; i < vAppFriends.Count; i++) {
			vAppFriends[i]._Rank = (i + 1);
		}

		return vAppFriends;		
	}
		
	public GCFriend GetAppGCFriend(string strId)
	{
		if(!string.IsNullOrEmpty(strId) && m_vAppGCFriends.ContainsKey(strId))
		{
			return m_vAppGCFriends[strId];	
		}
		
		return null;
	}
	
	public GCFriend GetAppFbFriend(string strId)
	{
		if(!string.IsNullOrEmpty(strId) && m_vAppFbFriends.ContainsKey(strId))
		{
			return m_vAppFbFriends[strId];	
		}
		
		return null;
	}
	
	/// <summary>
	/// Game Center is checked first when an id is in both dictionaries.
	/// </summary>
	public GCFriend GetAppFriend(string strId)
	{
		if(!string.IsNullOrEmpty(strId))
		{
			if(m_vAppGCFriends.ContainsKey(strId))
			{
				return m_vAppGCFriends[strId];
			}
			else if(m_vAppFbFriends.ContainsKey(strId))
			{
				return m_vAppFbFriends[strId];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Walks up from the lowest score, dropping entries until it meets one whose id is the player's
	/// Facebook or Game Center id. The result is the player plus everyone above. Example: A 900, me
	/// 500, B 300 gives A, me. If the player is absent, every entry is removed.
	/// </summary>
	public List<GCFriend> GetFriendsToBeat() 
	{
		List<GCFriend> lstAppFriends = GetSortedAllAppFriends();
		for(int i = lstAppFriends.Count - 1; i>=0;i--)
		{
			if((lstAppFriends[i]._Id != TSingleton<IDFacebookWrapper>.singleton.PlayerID) && (lstAppFriends[i]._Id != TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier))
				lstAppFriends.RemoveAt(i);
			else
				return lstAppFriends;
		}
		return lstAppFriends;
	}
	
	/// <summary>
	/// Drops entries from the bottom while their score is below nHiScore and stops at the first
	/// that reaches it. Example: 900, 500, 300 with 400 gives 900, 500; a score equal to nHiScore
	/// is kept.
	/// </summary>
	public List<GCFriend> GetFriendsToBeat(int nHiScore)
	{
		List<GCFriend> lstAppFriends = GetSortedAllAppFriends();
		for(int i = lstAppFriends.Count-1; i>=0;i--)
		{
			if(lstAppFriends[i]._Value < nHiScore)
				lstAppFriends.RemoveAt(i);
			else
				return lstAppFriends;
		}
		return lstAppFriends;
	}

	/// <summary>
	/// Prefers the Game Center entry when any Game Center friends are loaded; returns 0 when
	/// neither dictionary has entries, even if a Me entry exists.
	/// </summary>
	public long GetPlayerHiScore()
	{
		if(m_vAppGCFriends.Count > 0 && TSingleton<FriendsManager>.singleton.MeGC != null)
			return TSingleton<FriendsManager>.singleton.MeGC._Value;
		else if(m_vAppFbFriends.Count > 0 && TSingleton<FriendsManager>.singleton.MeFb != null)
			return TSingleton<FriendsManager>.singleton.MeFb._Value;
		else			
		return 0;
	}
	
	/// <summary>
	/// Raises the stored score only when nHiScore is higher, writing it to both the Me object and
	/// the dictionary entry, since the two are kept as separate objects.
	/// </summary>
	public void SetPlayerHiScore(int nHiScore)
	{
		bool isPlayerInAppFriends = false;
		
		if((m_vAppGCFriends.Count > 0 && TSingleton<FriendsManager>.singleton.MeGC != null) &&
			m_vAppGCFriends.ContainsKey(TSingleton<FriendsManager>.singleton.MeGC._Id))
		{
			if(m_vAppGCFriends[TSingleton<FriendsManager>.singleton.MeGC._Id]._Value < nHiScore)
			{
				TSingleton<FriendsManager>.singleton.MeGC._Value = nHiScore;
				m_vAppGCFriends[TSingleton<FriendsManager>.singleton.MeGC._Id]._Value = nHiScore;
				List<GCFriend> lstFriends = new List<GCFriend>(m_vAppGCFriends.Values);
				lstFriends.Sort(SortFriends);
				int nTempRank = 1;
				// One forward pass over neighbours swaps their ranks when the higher-scoring entry
				// carries the larger rank, carrying that rank down the list. Example: ranks 3, 1,
				// 2 in sorted order become 1, 2, 3.
				for(int i = 0; i < lstFriends.Count -1; i++) {
					if(lstFriends[i]._Rank > lstFriends[i+1]._Rank) {
						nTempRank = lstFriends[i]._Rank;
						lstFriends[i]._Rank = lstFriends[i+1]._Rank;
						lstFriends[i+1]._Rank = nTempRank;
					}
				}
			}
			// Set whether or not the score changed, so the insert branch below runs only when the
			// player is in neither dictionary.
			isPlayerInAppFriends = true;
		}
		if((m_vAppFbFriends.Count > 0 && TSingleton<FriendsManager>.singleton.MeFb != null) &&
			m_vAppFbFriends.ContainsKey(TSingleton<FriendsManager>.singleton.MeFb._Id))
		{
			if(m_vAppFbFriends[TSingleton<FriendsManager>.singleton.MeFb._Id]._Value < nHiScore)
			{
				TSingleton<FriendsManager>.singleton.MeFb._Value = nHiScore;
				m_vAppFbFriends[TSingleton<FriendsManager>.singleton.MeFb._Id]._Value = nHiScore;
				List<GCFriend> lstFriends = new List<GCFriend>(m_vAppFbFriends.Values);
				lstFriends.Sort(SortFriends);
				int nTempRank = 1;
				for(int i = 0; i < lstFriends.Count -1; i++) {
					if(lstFriends[i]._Rank > lstFriends[i+1]._Rank) {
						nTempRank = lstFriends[i]._Rank;
						lstFriends[i]._Rank = lstFriends[i+1]._Rank;
						lstFriends[i+1]._Rank = nTempRank;
					}
				}
			}
			isPlayerInAppFriends = true;
		}
			
		if(!isPlayerInAppFriends) //nie ma nas w liscie znajomych z aplikacji
		{
			// Game Center is preferred. A copy of the Me entry, now holding nHiScore, is added
			// under its id.
			if(TSingleton<FriendsManager>.singleton.MeGC != null && !string.IsNullOrEmpty(TSingleton<FriendsManager>.singleton.MeGC._Id))
			{
				TSingleton<FriendsManager>.singleton.MeGC._Value = nHiScore;
				GCFriend NewPlayerGc = new GCFriend(TSingleton<FriendsManager>.singleton.MeGC);
				m_vAppGCFriends.Add(NewPlayerGc._Id, NewPlayerGc);
				
				List<GCFriend> lstFriends = new List<GCFriend>(m_vAppGCFriends.Values);
				lstFriends.Sort(SortFriends);
				int nTempRank = 1;
				for(int i = 0; i < lstFriends.Count -1; i++) {
					if(lstFriends[i]._Rank > lstFriends[i+1]._Rank) {
						nTempRank = lstFriends[i]._Rank;
						lstFriends[i]._Rank = lstFriends[i+1]._Rank;
						lstFriends[i+1]._Rank = nTempRank;
					}
				}
			}
			else if(TSingleton<FriendsManager>.singleton.MeFb != null)
			{
				TSingleton<FriendsManager>.singleton.MeFb._Value = nHiScore;
				GCFriend NewPlayerFb = new GCFriend(TSingleton<FriendsManager>.singleton.MeFb);
				m_vAppFbFriends.Add(NewPlayerFb._Id, NewPlayerFb);
				List<GCFriend> lstFriends = new List<GCFriend>(m_vAppFbFriends.Values);
				lstFriends.Sort(SortFriends);
				int nTempRank = 1;
				for(int i = 0; i < lstFriends.Count -1; i++) {
					if(lstFriends[i]._Rank > lstFriends[i+1]._Rank) {
						nTempRank = lstFriends[i]._Rank;
						lstFriends[i]._Rank = lstFriends[i+1]._Rank;
						lstFriends[i+1]._Rank = nTempRank;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Updates only the first cached entry that matches one of the player's ids, and re-sorts only
	/// if the score rose; the file is not rewritten here.
	/// </summary>
	public void SetPlayerHiScoreInCache(int nHiScore)
	{
		if(m_vCachedSortedAllAppFriends.Count > 0)
		{
			for(int i = 0; i < m_vCachedSortedAllAppFriends.Count; i++)
			{
				if(IsPlayerID(m_vCachedSortedAllAppFriends[i]._Id))
				{
					if(m_vCachedSortedAllAppFriends[i]._Value < nHiScore)
					{
						m_vCachedSortedAllAppFriends[i]._Value = nHiScore;
						m_vCachedSortedAllAppFriends.Sort(SortFriends);
					}
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Orders by score, highest first: returns -1 when cFr1 scores more.
	/// </summary>
	private int SortFriends(GCFriend cFr1, GCFriend cFr2)
	{
		if(cFr1._Value < cFr2._Value)
			return 1;
		else if(cFr1._Value > cFr2._Value)
			return -1;
		else
			return 0;
	}
	
	/// <summary>
	/// Writes each pair to PlayerPrefsWrapper, using the mapping's key as the preference key.
	/// </summary>
	private void SaveGCidToFbid()
	{
		Dictionary<string, string>.Enumerator itDic = m_vGCidToFbid.GetEnumerator();
		while(itDic.MoveNext())
		{
			PlayerPrefsWrapper.SetString(itDic.Current.Key, itDic.Current.Value);
		}
	}
	
	/// <summary>
	/// Matches against both Me entries; the lookup is by exact string.
	/// </summary>
	public bool IsPlayerID(string strID)
	{
		return ((m_MeGC != null && m_MeGC._Id == strID) || (m_MeFb != null && m_MeFb._Id == strID));
	}
	
	public bool IsPlayingGame(string strID) {
		return !string.IsNullOrEmpty(strID) && (m_vAppGCFriends.ContainsKey(strID) || m_vAppFbFriends.ContainsKey(strID));
	}
	
	/// <summary>
	/// Builds id pairs by a naming rule when both dictionaries have entries, folds doubles into the
	/// Facebook side and reports the merged list. With either dictionary empty it takes the failure
	/// path.
	/// </summary>
	private void RetrieveFBidFromGCFriends()
	{
		if(m_vAppFbFriends.Count > 0 && m_vAppGCFriends.Count > 0)
		{
			Dictionary<string, GCFriend>.Enumerator itDic = m_vAppGCFriends.GetEnumerator();
			string strID = string.Empty;
			while(itDic.MoveNext())
			{
				if(!m_vGCidToFbid.ContainsKey(itDic.Current.Value._Id)) {
					// Each unmapped Game Center id is paired with itself prefixed by "FB_".
					// Example: "abc" maps to "FB_abc", which ReplaceGCFriendsWithFBFriends then
					// looks for among the Facebook friends.
					strID = "FB_" + itDic.Current.Value._Id;
					m_vGCidToFbid.Add(itDic.Current.Value._Id, strID);
				}
			}
			
			itDic = m_vAppFbFriends.GetEnumerator();
			string strGcID = string.Empty;
			while(itDic.MoveNext())
			{
				if(!m_vGCidToFbid.ContainsKey(itDic.Current.Value._Id))
				{
					// Substring(3) drops the first three characters, so a Facebook id "FB_abc" is
					// keyed as "abc".
					if(itDic.Current.Value._Id.Contains("FB_"))
					{
						strGcID = itDic.Current.Value._Id.Substring(3);
						if(!m_vGCidToFbid.ContainsKey(strGcID)) {
							m_vGCidToFbid.Add(strGcID, itDic.Current.Value._Id);
						}
					}
				}
			}
			
			ReplaceGCFriendsWithFBFriends();
			
			if(EventRetrieveAllAppFriendsCompleted != null)
				EventRetrieveAllAppFriendsCompleted(GetSortedAllAppFriends());
		}
		else
			EvRetrieveFBidFromGCFriendsFailed("gc_id count = 0");		
	}

	/// <summary>
	/// Needs more than one app friend to build and save a snapshot. With fewer, and logged in to
	/// either service, it reads the file instead.
	/// </summary>
	public void CacheSortedAllAppFriends()
	{
		if(NumAllAppFriends > 1)
		{
			m_vCachedSortedAllAppFriends.Clear();

			List<GCFriend> lstSortedFriends = GetSortedAllAppFriends();
			for (int i = 0; i < lstSortedFriends.Count; i++) {
				// A new GCFriend per entry, so the cache holds objects separate from the
				// dictionary entries.
				m_vCachedSortedAllAppFriends.Add(new GCFriend(lstSortedFriends[i]));
			}
			SaveCachedAppFriends();
		}
		else if(TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn || IDFacebookWrapper.IsLoggedIn)
		{
			LoadCachedAppFriends();
		}
	}
	
	private void LoadCachedAppFriends()
	{
		string strPath = Application.persistentDataPath + "/CachedLeaderboard.txt";
		if(System.IO.File.Exists(strPath))
		{
			m_vCachedSortedAllAppFriends.Clear();
			try
			{
				string [] strLines = Util.ReadAllLines(strPath);
				string [] strLine;
				
				// Player lines only fill Me entries that are still null, so data from a live login
				// is kept.
				if(strLines.Length > 0 && MeFb == null && !string.IsNullOrEmpty(strLines[0]) && strLines[0].Length > 0)
				{
					strLine = strLines[0].Split(";"[0]);
					m_MeFb = new GCFriend(true, strLine[0], strLine[1], string.Empty, int.Parse(strLine[2]), int.Parse(strLine[3]));
				}
				if(strLines.Length > 1 && MeGC == null && !string.IsNullOrEmpty(strLines[1]) && strLines[1].Length > 0)
				{
					strLine = strLines[1].Split(";"[0]);
					m_MeGC = new GCFriend(true, strLine[0], strLine[1], string.Empty, int.Parse(strLine[2]), int.Parse(strLine[3]));
				}
				for(int i=2; i < strLines.Length; i++)
				{
					if(strLines.Length > 0)
					{
						strLine = strLines[i].Split(";"[0]);
						m_vCachedSortedAllAppFriends.Add(new GCFriend(true, strLine[0], strLine[1], string.Empty, int.Parse(strLine[2]), int.Parse(strLine[3])));
					}
				}
				if(m_vCachedSortedAllAppFriends.Count > 0)
				{
					m_vCachedSortedAllAppFriends.Sort(SortFriends);
				}
			}
			catch (System.Exception e) {
				Debug.LogError("Dane w pliku " + strPath + " sa nieprawidlowe -> " + e.Message);
			}
		}
	}
	
	/// <summary>
	/// Writes only when more than one entry is cached, in the format LoadCachedAppFriends reads.
	/// </summary>
	private void SaveCachedAppFriends()
	{
		if(m_vCachedSortedAllAppFriends.Count > 1)
		{
			string strPath = Application.persistentDataPath + "/CachedLeaderboard.txt";
			try
			{
				// Two extra slots for the player lines; a missing player is written as an empty
				// line so the friend lines always start at index 2.
				string [] strLines = new string[m_vCachedSortedAllAppFriends.Count +2];
				if(MeFb != null)
					strLines[0] = MeFb._Id + ";" + MeFb._Alias + ";" + MeFb._Value.ToString() + ";" + MeFb._Rank;
				else
					strLines[0] = string.Empty;
				
				if(MeGC != null)
					strLines[1] = MeGC._Id + ";" + MeGC._Alias + ";" + MeGC._Value.ToString() + ";" + MeGC._Rank;
				else
					strLines[1] = string.Empty;
				
				for(int i=0; i < m_vCachedSortedAllAppFriends.Count; i++)
				{
					strLines[i+2] = m_vCachedSortedAllAppFriends[i]._Id + ";" + m_vCachedSortedAllAppFriends[i]._Alias + ";" + m_vCachedSortedAllAppFriends[i]._Value.ToString() + ";" + m_vCachedSortedAllAppFriends[i]._Rank;
				}
				
				Util.WriteAllLines(strPath, strLines);
			}
			catch (System.Exception e) {
				Debug.LogError("Dane do zapisania w pliku " + strPath + " sa nieprawidlowe -> " + e.Message);
			}
		}
	}

	#region GameCenter
	
	/// <summary>
	/// Runs on the Game Center dialog button. Unlike LogInToGC, it does not check m_bRetrievingID.
	/// </summary>
	private void EvStartLogginToGC()
	{
		if(!TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn && !m_bLoggingToGC && !m_bRetrievingFriendsFromGC)
		{
			m_bLoggingToGC = true;
			
			if(EventStartLoggingToGC != null)
				EventStartLoggingToGC();
			
			TSingleton<IDGameCenterWrapper>.singleton.LogIn();
		}
	}
	
	private void EvLogInToGCSuccess()
	{			
		m_bLoggingToGC = false;
		
		// Rebuilt now that the wrapper holds the logged-in identifier and alias.
		m_MeGC = new GCFriend(true, TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier,
			TSingleton<IDGameCenterWrapper>.singleton.PlayerAlias, string.Empty);
		
		if(EventLogInToGCSuccess != null)
			EventLogInToGCSuccess();
		
		StartCoroutine(DelayRetrieveAllAppFriends(0.5f, "GlobalHS"));
	}
	
	/// <summary>
	/// Clears both Game Center flags. If the Facebook side is idle, it raises the completed event
	/// with the data already loaded, so listeners are not left waiting.
	/// </summary>
	private void EvLogInToGCFailed(string strError)
	{
		m_bLoggingToGC = false;
		m_bRetrievingFriendsFromGC = false;
		if(!m_bLoggingToFb && !m_bRetrievingFriendsFromFb && !m_bRetrievingID)	//get HiScore -> GetAllAppFriends
		{
			if(EventRetrieveAllAppFriendsCompleted != null)
				EventRetrieveAllAppFriendsCompleted(GetSortedAllAppFriends());
		}
	}
	
	/// <summary>
	/// Raises the Game Center event with the unchanged dictionary. These events pass the live
	/// dictionary, not a copy.
	/// </summary>
	private void EvNoAppFriendsRetrievedFromGC()
	{
		m_bRetrievingFriendsFromGC = false;
		
		if(EventGCAppFriendsLoaded != null)
			EventGCAppFriendsLoaded(m_vAppGCFriends);
		
		if(!m_bLoggingToFb && !m_bRetrievingFriendsFromFb && !m_bRetrievingID)
		{
			if(EventRetrieveAllAppFriendsCompleted != null)
				EventRetrieveAllAppFriendsCompleted(GetSortedAllAppFriends());	
		}
	}
	
	/// <summary>
	/// Merges the result: new ids are added, and existing entries are updated in place by Init, so
	/// GCFriend references handed out earlier see the new values.
	/// </summary>
	private void EvFinishedRetrieveAppGCFriends(string strLeaderboardID, Dictionary<string, GCFriend> vFriends) //IDGameCenterWrapper.EventRetrieveAppFriendsSuccess
	{
		m_bRetrievingFriendsFromGC = false;
		
		Dictionary<string, GCFriend>.Enumerator itDic = vFriends.GetEnumerator();
		while(itDic.MoveNext())
		{
			if(!m_vAppGCFriends.ContainsKey(itDic.Current.Value._Id))
			{
				m_vAppGCFriends.Add(itDic.Current.Value._Id, itDic.Current.Value);
			}
			else
			{
				m_vAppGCFriends[itDic.Current.Value._Id].Init(itDic.Current.Value);
			}
		}

		// Runs after the merge, so a snapshot taken here includes these friends.
		if(m_vCachedSortedAllAppFriends.Count == 0)	//gdyby cache nie zdazyl sie zrobic bo np stracilismy na chwile net
			CacheSortedAllAppFriends();

		// Copies the player's fetched data into m_MeGC, which is a separate object from the
		// dictionary entry.
		if(m_MeGC != null && m_vAppGCFriends.ContainsKey(m_MeGC._Id))
		{
			m_MeGC.Init(m_vAppGCFriends[m_MeGC._Id]);
		}
		
		if(EventGCAppFriendsLoaded != null)
			EventGCAppFriendsLoaded(m_vAppGCFriends);
		
		// With Facebook friends loaded, the id merge raises the completed event itself; otherwise
		// it is raised here.
		if(!m_bLoggingToFb && !m_bRetrievingFriendsFromFb && !m_bRetrievingID)
		{
			if(m_vAppFbFriends.Count > 0)
			{
				RetrieveFBidFromGCFriends();
			}
			else if(EventRetrieveAllAppFriendsCompleted != null)
			{
				EventRetrieveAllAppFriendsCompleted(GetSortedAllAppFriends());	
			}
		}
	}
	
	private void EvFailedRetrieveAppGCFriends(string strError)
	{
		m_bRetrievingFriendsFromGC = false;
		
		if(!m_bLoggingToFb && !m_bRetrievingFriendsFromFb && !m_bRetrievingID)
		{
			if(EventRetrieveAllAppFriendsCompleted != null)
				EventRetrieveAllAppFriendsCompleted(GetSortedAllAppFriends());
		}
	}
	
	/// <summary>
	/// Fetches the texture from the Game Center wrapper; a null texture is ignored.
	/// </summary>
	private void EvGCAvatarLoaded(string strPlayerID)
	{
		Texture2D pAvatar = TSingleton<IDGameCenterWrapper>.singleton.GetUserAvatar(strPlayerID);
		if(pAvatar != null)
		{					
			if(m_vAppGCFriends.ContainsKey(strPlayerID))
			{
				m_vAppGCFriends[strPlayerID]._Avatar = pAvatar;
			}
			
			if(EventFriendAvatarLoaded != null)
				EventFriendAvatarLoaded(strPlayerID, pAvatar);
		}
	}
	
	/// <summary>
	/// Stores the texture on a known Game Center friend even when it is null, but reports only
	/// non-null ones.
	/// </summary>
	private void EvGCAvatarLoaded(string strPlayerID, Texture2D coAvatar)
	{
		if(m_vAppGCFriends.ContainsKey(strPlayerID))
		{
			m_vAppGCFriends[strPlayerID]._Avatar = coAvatar;
		}
		
		if(EventFriendAvatarLoaded != null && coAvatar != null)
			EventFriendAvatarLoaded(strPlayerID, coAvatar);
	}

	public void LoadAvatar(GCFriend gcFriend)
	{
		LoadAvatars(new string[] {gcFriend._Id});
	}

	public  void LoadAvatars(GCFriend[] gcFriends)
	{
		if(gcFriends.Length > 0) {
			string[] tPlayersID = new string[gcFriends.Length];
			for(int i = 0; i < tPlayersID.Length; ++i) {
				tPlayersID[i] = gcFriends[i]._Id;
			}

			LoadAvatars(tPlayersID);
		}
	}
	
	/// <summary>
	/// Does nothing without subscribers to EventFriendAvatarLoaded. For each non-empty id it calls
	/// GetUserAvatar and reports a non-null texture at once; a null result raises nothing here.
	/// </summary>
	public void LoadAvatars(string[] tPlayersID)
	{
		if(EventFriendAvatarLoaded != null)
		{
			for(int i=0; i < tPlayersID.Length; i++)
			{
				if(!string.IsNullOrEmpty(tPlayersID[i])) {
					Texture2D pAvatar = TSingleton<IDGameCenterWrapper>.singleton.GetUserAvatar(tPlayersID[i]);
					if(pAvatar != null)
					{
						if(m_vAppGCFriends.ContainsKey(tPlayersID[i]))
						{
							m_vAppGCFriends[tPlayersID[i]]._Avatar = pAvatar;
						}
						EventFriendAvatarLoaded(tPlayersID[i], pAvatar);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Ignored while logged in, logging in, fetching Game Center friends or running the id lookup.
	/// </summary>
	public void LogInToGC()
	{
		if(!TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn && !m_bLoggingToGC && !m_bRetrievingFriendsFromGC && !m_bRetrievingID)
		{
			m_bLoggingToGC = true;
			
			if(EventStartLoggingToGC != null)
				EventStartLoggingToGC();
			
			TSingleton<IDGameCenterWrapper>.singleton.LogIn();
		}
	}
	
	/// <summary>
	/// Looks only at Game Center friends; Facebook avatars are only forwarded by EvFbAvatarLoaded.
	/// </summary>
	public Texture2D GetAppFriendAvatar(string strPlayerID)
	{
		if(m_vAppGCFriends.ContainsKey(strPlayerID))
		{
			return m_vAppGCFriends[strPlayerID]._Avatar;
		}
		
		return null;
	}
	
	#endregion GameCenter
	#region Facebook
	
	public void LogInToFb()
	{
		// Ignored while logged in, logging in, fetching Facebook friends or running the id lookup.
		if(!IDFacebookWrapper.IsLoggedIn && !m_bLoggingToFb && !m_bRetrievingFriendsFromFb && !m_bRetrievingID)
		{
			m_bLoggingToFb = true;
			
			if(EventStartLoggingToFb != null)
				EventStartLoggingToFb();
			
			TSingleton<IDFacebookWrapper>.singleton.Login();
		}
	}
	public void LogOutFromFB()
	{
		if(IDFacebookWrapper.IsLoggedIn)
		{
			// Reloads the saved snapshot first, when the file exists, then drops cached entries
			// that are Facebook friends and saves the rest.
			LoadCachedAppFriends();

			if(m_vCachedSortedAllAppFriends.Count > 1)
			{
				for(int i = m_vCachedSortedAllAppFriends.Count - 1; i >= 0 ; i--)
				{
					if(!string.IsNullOrEmpty(m_vCachedSortedAllAppFriends[i]._Id) && m_vAppFbFriends.ContainsKey(m_vCachedSortedAllAppFriends[i]._Id))
					{
						m_vCachedSortedAllAppFriends.RemoveAt(i);
					}
				}
				SaveCachedAppFriends();
			}	
			
			// The id pairs refer to Facebook ids that are no longer loaded, so they are cleared
			// with the Facebook friends.
			m_vGCidToFbid.Clear();
			m_vAppFbFriends.Clear();
			TSingleton<IDFacebookWrapper>.singleton.Logout();

			if(EventLogoutFromFb != null)
				EventLogoutFromFb();
		}
	}

	/// <summary>
	/// Does not raise EventLogoutFromGC. EvLogOutFromGCCompleted raises it when the wrapper reports
	/// the logout, and repeats the cache filtering and clearing.
	/// </summary>
	public void LogOutFromGC()
	{
		if(TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn)
		{
			LoadCachedAppFriends();
			if(m_vCachedSortedAllAppFriends.Count > 1)
			{
				for(int i = m_vCachedSortedAllAppFriends.Count - 1; i >= 0 ; i--)
				{
					if(!string.IsNullOrEmpty(m_vCachedSortedAllAppFriends[i]._Id) && m_vAppGCFriends.ContainsKey(m_vCachedSortedAllAppFriends[i]._Id))
					{
						m_vCachedSortedAllAppFriends.RemoveAt(i);
					}
				}
				SaveCachedAppFriends();
			}
			m_vGCidToFbid.Clear();
			m_vAppGCFriends.Clear();
			TSingleton<IDGameCenterWrapper>.singleton.LogOut();
		}	
	}	

	private void EvLogOutFromGCCompleted()
	{
		LoadCachedAppFriends();
		if(m_vCachedSortedAllAppFriends.Count > 1)
		{
			for(int i = m_vCachedSortedAllAppFriends.Count - 1; i >= 0 ; i--)
			{
				if(!string.IsNullOrEmpty(m_vCachedSortedAllAppFriends[i]._Id) && m_vAppGCFriends.ContainsKey(m_vCachedSortedAllAppFriends[i]._Id))
				{
					m_vCachedSortedAllAppFriends.RemoveAt(i);
				}
			}
			SaveCachedAppFriends();
		}
		m_vGCidToFbid.Clear();
		m_vAppGCFriends.Clear();
		
		if(EventLogoutFromGC != null)
			EventLogoutFromGC();
	}
	
	private void EvLoggedToFbSuccess()
	{
		m_bLoggingToFb = false;
		
		// Built from the Facebook wrapper's LocalPlayer; then a fetch of "GlobalHS" starts after
		// 0.5 seconds.
		m_MeFb = new GCFriend(TSingleton<IDFacebookWrapper>.singleton.LocalPlayer);
		
		if(EventLogInToFBSuccess != null)
			EventLogInToFBSuccess();
		
		StopCoroutine("DelayRetrieveAllAppFriends");
		StartCoroutine(DelayRetrieveAllAppFriends(0.5f, "GlobalHS"));
	}
	
	/// <summary>
	/// Checks only the Game Center flags, not m_bRetrievingID, before raising the completed event.
	/// </summary>
	private void EvLoggedToFbFailed(string strError)
	{
		m_bLoggingToFb = false;
		m_bRetrievingFriendsFromFb = false;
		if(!m_bLoggingToGC && !m_bRetrievingFriendsFromGC)
		{
			if(EventRetrieveAllAppFriendsCompleted != null)
				EventRetrieveAllAppFriendsCompleted(GetSortedAllAppFriends());
		}
	}
	
	private void EvFailedRetrieveAppFbFriends(string strError)
	{
		m_bRetrievingFriendsFromFb = false;
		
		if(!m_bLoggingToGC && !m_bRetrievingFriendsFromGC)
		{
			if(EventRetrieveAllAppFriendsCompleted != null)
				EventRetrieveAllAppFriendsCompleted(GetSortedAllAppFriends());
		}
	}
	
	/// <summary>
	/// Replaces the dictionary with a copy of the result, so Facebook friends missing from it are
	/// dropped. The Game Center handler merges instead.
	/// </summary>
	private void EvFinishedRetrieveAppFbFriends(Dictionary<string, GCFriend> vFriends)
	{
		m_bRetrievingFriendsFromFb = false;
		m_vAppFbFriends = new Dictionary<string, GCFriend>(vFriends);
		
		if(m_MeFb != null && m_vAppFbFriends.ContainsKey(m_MeFb._Id))
		{
			m_MeFb.Init(m_vAppFbFriends[m_MeFb._Id]);
		}
		
		if(EventFbAppFriendsLoaded != null)
			EventFbAppFriendsLoaded(m_vAppFbFriends);
		
		// With Game Center friends loaded, the id merge raises the completed event; otherwise it
		// is raised here.
		if(!m_bLoggingToGC && !m_bRetrievingFriendsFromGC && !m_bRetrievingID)
		{
			if(m_vAppGCFriends.Count > 0)
			{
				RetrieveFBidFromGCFriends();
			}
			else if(EventRetrieveAllAppFriendsCompleted != null)
			{
				EventRetrieveAllAppFriendsCompleted(GetSortedAllAppFriends());
			}
		}
	}

    /// <summary>
    /// Sends the reply to the success or failure handler based on bSuccess.
    /// </summary>
    private void EvRetrieveFBidFromGCFriendsCompleted(bool bSuccess, string jSon) {
		if(bSuccess) {
			EvRetrieveFBidFromGCFriendsSuccess(jSon);
		}
		else {
			EvRetrieveFBidFromGCFriendsFailed("Error!");
		}
	}
	
	/// <summary>
	/// Decodes the reply as a JSON object of id pairs. A decode error or null result goes to the
	/// failure path.
	/// </summary>
	private void EvRetrieveFBidFromGCFriendsSuccess(string jSon) {
		m_bRetrievingID = false;
		Dictionary<string, object> dic_aliases = null;
		
		try
		{
			dic_aliases = Json.decode<Dictionary<string, object>>(jSon);
		}
		catch (System.Exception ex) {
			EvRetrieveFBidFromGCFriendsFailed("EvRetrieveFBidFromGCFriendsSuccess -> " + ex.Message);
			return;	
		}
		
		if(dic_aliases == null)
		{
			EvRetrieveFBidFromGCFriendsFailed("dic_aliases = null");
			return;
		}
		

		// Makes sure the player's own Game Center id maps to its Facebook PlayerID. The pair is
		// uploaded through NetTransporter when it is missing or different.
		if(!dic_aliases.ContainsKey(TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier)) {
			Hashtable ht = new Hashtable();
			ht.Add("gc", TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier);
			ht.Add("fb", TSingleton<IDFacebookWrapper>.singleton.PlayerID);
			NetTransporter.SendData(SEND_GC_TO_FB_ID, Json.encode(ht));
			dic_aliases.Add(TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier, TSingleton<IDFacebookWrapper>.singleton.PlayerID);
		}
		else if(dic_aliases[TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier] as string != TSingleton<IDFacebookWrapper>.singleton.PlayerID) {
			dic_aliases[TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier] = TSingleton<IDFacebookWrapper>.singleton.PlayerID;
			Hashtable ht = new Hashtable();
			ht.Add("gc", TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier);
			ht.Add("fb", TSingleton<IDFacebookWrapper>.singleton.PlayerID);
			NetTransporter.SendData(SEND_GC_TO_FB_ID, Json.encode(ht));
		}
			
		
		string strGcID = string.Empty;
		string strFbID = string.Empty;
		// Each JSON key becomes a mapping key and its value, read as a string, the mapping value;
		// a non-string value becomes null. Existing keys are overwritten.
		Dictionary<string, object>.Enumerator itDic = dic_aliases.GetEnumerator();
		while(itDic.MoveNext())
		{
			strGcID = itDic.Current.Value as string;
			strFbID = itDic.Current.Key;
			
			if(!m_vGCidToFbid.ContainsKey(strFbID)) {
				m_vGCidToFbid.Add(strFbID, strGcID);
			}
			else {
				m_vGCidToFbid[strFbID] = strGcID;
			}
		}
		
		ReplaceGCFriendsWithFBFriends();
		
		if(EventRetrieveAllAppFriendsCompleted != null)
			EventRetrieveAllAppFriendsCompleted(GetSortedAllAppFriends());
	}
	
	/// <summary>
	/// For each pair whose key is a Game Center friend and whose value is a Facebook friend, keeps
	/// one entry per person.
	/// </summary>
	private void ReplaceGCFriendsWithFBFriends()
	{
		string strGcID = string.Empty;
		string strFbID = string.Empty;
		Dictionary<string, string>.Enumerator itDic = m_vGCidToFbid.GetEnumerator();
		while(itDic.MoveNext())
		{
			strGcID = (string)itDic.Current.Value;
			strFbID = itDic.Current.Key;
			
			if(!string.IsNullOrEmpty(strFbID) && m_vAppGCFriends.ContainsKey(strFbID) && !string.IsNullOrEmpty(strGcID) && m_vAppFbFriends.ContainsKey(strGcID))
			{
				// The Facebook entry keeps the higher score. Example: Game Center 700 and Facebook
				// 500 leave the Facebook entry at 700.
				if(m_vAppGCFriends[strFbID]._Value > m_vAppFbFriends[strGcID]._Value)
					m_vAppFbFriends[strGcID]._Value = m_vAppGCFriends[strFbID]._Value;
				
				// Removes from m_vAppGCFriends, not from m_vGCidToFbid, which is being enumerated,
				// so the loop stays valid.
				m_vAppGCFriends.Remove(strFbID);
			}
		}
	}
	
	private void EvRetrieveFBidFromGCFriendsFailed(string strError)
	{
		m_bRetrievingID = false;
		
		// When logged in to Game Center, it still records and uploads the player's own pair and
		// merges with the pairs already known.
		if(TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn)
		{
			
			if(!m_vGCidToFbid.ContainsKey(TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier)) {
				Hashtable ht = new Hashtable();
				ht.Add("gc", TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier);
				ht.Add("fb", TSingleton<IDFacebookWrapper>.singleton.PlayerID);
				NetTransporter.SendData(SEND_GC_TO_FB_ID, Json.encode(ht));
				m_vGCidToFbid.Add(TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier, TSingleton<IDFacebookWrapper>.singleton.PlayerID);
			}
			else if(m_vGCidToFbid[TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier] != TSingleton<IDFacebookWrapper>.singleton.PlayerID) {
				m_vGCidToFbid[TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier] = TSingleton<IDFacebookWrapper>.singleton.PlayerID;
				Hashtable ht = new Hashtable();
				ht.Add("gc", TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier);
				ht.Add("fb", TSingleton<IDFacebookWrapper>.singleton.PlayerID);
				NetTransporter.SendData(SEND_GC_TO_FB_ID, Json.encode(ht));
			}
			
			ReplaceGCFriendsWithFBFriends();
		}
			
		// Raised in every case, even when Game Center is not logged in.
		if(EventRetrieveAllAppFriendsCompleted != null)
			EventRetrieveAllAppFriendsCompleted(GetSortedAllAppFriends());
	}

	/// <summary>
	/// Facebook avatars are passed on to listeners and not stored.
	/// </summary>
	private void EvFbAvatarLoaded(string strFriendID, Texture2D coTexture)
	{
		if(EventFriendAvatarLoaded != null)
			EventFriendAvatarLoaded(strFriendID, coTexture);
	}
	
	public bool HasGCidFBid(string strGCid)
	{
		if(!string.IsNullOrEmpty(strGCid))
		{
			return m_vGCidToFbid.ContainsKey(strGCid);
		}
		return false;
	}
	
	/// <summary>
	/// Returns an empty string when no pair exists for the id.
	/// </summary>
	public string GetGCidToFBid(string strGCid)
	{
		if(HasGCidFBid(strGCid))
		{
			return m_vGCidToFbid[strGCid];
		}
		return string.Empty;
	}
	
	#endregion
	
	/// <summary>
	/// Debug output through Unity's print; the methods below do the same for the other collections.
	/// </summary>
	public void PrintFbFriends()
	{
		Dictionary<string, GCFriend>.Enumerator itDic = m_vAppFbFriends.GetEnumerator();
		print ("Print Fb Friends !!!!!!!!!!!!!!!!!!!");
		while(itDic.MoveNext())
		{
			print ("FB Friend -> id: " + itDic.Current.Value._Id + " Alias: " + itDic.Current.Value._Alias);
		}
	}
	
	public void PrintGCFriends()
	{
		Dictionary<string, GCFriend>.Enumerator itDic = m_vAppGCFriends.GetEnumerator();
		print ("Print GC Friends !!!!!!!!!!!!!!!!!!!");
		while(itDic.MoveNext())
		{
			print ("GC Friend -> id: " + itDic.Current.Value._Id + " Alias: " + itDic.Current.Value._Alias);
		}
	}
	
	public void PrintAllFriends()
	{
		print ("Print All Friends !!!!!!!!!!!!!!!!!!!");
		List<GCFriend> lstAllFriends = GetAllAppFriends();
		for(int i = 0; i < lstAllFriends.Count; i++)
		{
			print ("Friend -> id: " + lstAllFriends[i]._Id + " Alias: " + lstAllFriends[i]._Alias);
		}
	}
	
	public void PrintGCToFB()
	{
		Dictionary<string, string>.Enumerator itDic = m_vGCidToFbid.GetEnumerator();
		print ("Print GameCenter ID To FB ID !!!!!!!!!!!!!!!!!!!");
		while(itDic.MoveNext())
		{
			print ("GC id: " + itDic.Current.Key + " -> FB id: " + itDic.Current.Value);
		}
	}
}
