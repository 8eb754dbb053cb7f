using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using P31RestKit;
#if UNITY_EDITOR
using UnityEditor;
#endif
using Prime31;

public class IDGameCenterWrapper : TSingleton<IDGameCenterWrapper>
{
    // Events
    public static event Action EventStartLoggingIn;
    public static event Action EventLogInSuccess;
    public static event Action EventLoggedForTheFirstTime;
    public static event Action<string> EventLogInFailed;
    public static event Action EventLogOutCompleted;
    // Friends
    public static event Action<Dictionary<string, GCFriend>> EventRetrieveFriendsSuccess;
	public static event Action<string> EventRetrieveFriendsFailed;

    // App Friends
    public static event Action	EventNoAppFriendsRetrieved;

	// Score
	public static event Action<string> EventReportScoreSuccess;
	public static event Action<string> EventReportScoreFailed;

    public static event Action<string, Dictionary<string, GCFriend>> EventRetrieveAppFriendsSuccess;
    public static event Action<string> EventRetrieveAppFriendsFailed;

    public Dictionary<string, GCFriend> GetAllFriends()
    {
        return new Dictionary<string, GCFriend>( m_vFriends );
    } 
	public static event Action<bool,string> EventReportGlobalTournamentScore;
	public static event Action<bool, string> EventReportRegionalTournamentScore;
    public static event Action<GCFriend> EventRetrievedUserScoreSuccess;
    public static event Action<string> EventRetrievedUserScoreFailed;
	public static event Action<List<GCFriend>> EventRetrieveScoresForPlayerIdLoaded;
    public static event Action<string> EventRetrieveUsersScoresFailed;

    public static event Action<Dictionary<string, GCFriend>> EventRetrieveUsersDataSuccess;
    public static event Action<String> EventRetrieveUsersDataFailed;

    public static event Action<GCFriend> EventLocalPlayerScoreRetrievedSuccess;
    public static event Action<string,string> EventLocalPlayerScoreRetrievedFailed;

    public static event Action<string> EventLoadUserAvatarSuccess;

	public static event Action<Dictionary<string, string>> EventRetrieveAliasesSuccess;
	public static event Action<string> EventRetrieveAliasesFailed;

    public virtual string ServiceName
    {
        get { return "Unity Editor"; }
    }
    
    public virtual string ShortServiceName
    {
        get { return "U3D"; }
    }

    protected override void Awake()
    {
        base.Awake();

        if (singleton == this)
        {
            LoadCachedScores();
            LoadCachedAchievements();
        }
    }

    protected override void OnDestroy()
    {
        if (singleton == this)
        {
        }
        base.OnDestroy();
    }

    protected virtual void OnApplicationPause(bool bPause)
    {
        if (bPause)
        {
            SaveCashedScores();
            SaveCashedAchievements();
        }
    }

    public virtual bool IsServiceReady
    {
        get
        {
            return true;
        }
    }

    public bool WasCancelPressed
    {
        get { return (PlayerPrefs.GetInt("GC_Canceled", 0) == 1); }
        set { PlayerPrefs.SetInt("GC_Canceled", value ? 1 : 0); }
    }

    public virtual bool IsLoggedIn
    {
        get { return m_bLoggedIn; }
    }

    public bool SystemAllowChallenges
    {
        get { return m_bSystemAllowChallenges; }
    }

    public bool IsLoggingIn
    {
        get { return m_bIsLoggingIn; }
        protected set { m_bIsLoggingIn = value; }
    }

    protected bool m_bSystemAllowChallenges;

    protected bool m_bIsLoggingIn = false;
	
	protected System.Action m_LoginCallback = null;

	protected System.Action<string> m_LoginCallback_string = null;

	public static bool HasLoggedToGC
	{
		get { return PlayerPrefsWrapper.GetIntSecure("LoggedToGC", 0) > 0; }
        set { PlayerPrefsWrapper.SetIntSecure("LoggedToGC", value ? 1 : 0); }
	}

	protected string m_strLoginCallback_val = string.Empty;

    public virtual void LogIn()
    {
        if (m_bLoggedIn == false)
        {
            FireEventStartLoggingIn();

            m_bLoggedIn = true;

			EvLogInSuccess();
        }
    }

    public virtual void LogOut()
    {
        if (m_bLoggedIn)
        {
            m_bLoggedIn = false;

            FireEventLogOutCompleted();
        }
    }

	protected virtual void EvLogInSuccess()
	{
		if(m_LoginCallback != null) 
		{
			m_LoginCallback();
		}
		m_LoginCallback = null;
		
		if(m_LoginCallback_string != null) 
		{
			m_LoginCallback_string(m_strLoginCallback_val);
		}
		m_strLoginCallback_val = string.Empty;
		m_LoginCallback_string = null;
		
		WasCancelPressed = false;
		
		m_bIsLoggingIn = false;
		
		if(PlayerPrefsWrapper.GetIntSecure("LoggedToGC", 0) == 0)
		{
			EvLoggedToGCForTheFirstTime();
		}
		
		if(EventLogInSuccess != null) EventLogInSuccess();
	}

    protected void EvLoggedToGCForTheFirstTime()
    {
        // Save the first time we logged in Game Center
        PlayerPrefsWrapper.SetIntSecure("LoggedToGC", 1);

        if (EventLoggedForTheFirstTime != null) EventLoggedForTheFirstTime();        
    }

    protected virtual void EvPlayerLogInFailed(string strError)
    {
        if (strError.Contains("cancelled") || strError.Contains("disabled"))
        {
            WasCancelPressed = true;
        }

        m_LoginCallback = null;
        m_bIsLoggingIn = false;

        if (EventLogInFailed != null) EventLogInFailed(strError);
    }


    protected void FireEventLogOutCompleted()
    {
        if (EventLogOutCompleted != null) EventLogOutCompleted();
    }

    protected void FireEventStartLoggingIn()
    {
        if (EventStartLoggingIn != null)  EventStartLoggingIn();
    }

    protected virtual void SendGCAlias()
    {
    }

    public virtual string PlayerIdentifier
    {
        get { return "ID_" + SystemInfo.deviceName; }
    }
    #region String Replacement


    // --------------------------------------------------------------------
    // <accessInstance>
    //  Global playing player data, subclass?
    // </accessInstance>
    // <returns></returns>
    // --------------------------------------------------------------------
    public virtual string PlayerAlias
    {
        get { return SystemInfo.deviceName; }
    }
    
    // --------------------------------------------------------------------
    // <accessInstance>
    //  Loads the profile photo of the current user
    // </accessInstance>
    // <returns></returns>
    // --------------------------------------------------------------------
    public virtual void LoadProfilePhotoForLocalPlayer()
    {
    }

    public virtual void RetrieveLocalPlayerScore( String strLeaderboardID, bool bOnlyFriends )
    {
        GCFriend meGC = new GCFriend(true, PlayerIdentifier, PlayerAlias, string.Empty);
        meGC._Rank = 14;
        meGC._Value = 100;
        meGC._Category = strLeaderboardID;
        FireEventLocalPlayerScoreRetrievedSuccess(meGC);
    }

    protected void FireEventLocalPlayerScoreRetrievedSuccess(GCFriend gcFriend)
    {
        if (EventLocalPlayerScoreRetrievedSuccess != null) EventLocalPlayerScoreRetrievedSuccess(gcFriend);
    }

    protected void FireEventLocalPlayerScoreRetrievedFailed(string strLeaderboardID, string strError)
    {
        if (EventLocalPlayerScoreRetrievedFailed != null) EventLocalPlayerScoreRetrievedFailed(strLeaderboardID, strError);
    }

    #endregion 
    #region Friends

    public int NumFriends
    {
        get { return m_vFriends.Count; }
    }

    public int NumAppFriends
    {
        get { return m_vAppFriends.Count; }
    }

	public bool IsFriend(string strPlayerID)
	{
		return (!string.IsNullOrEmpty(strPlayerID) && m_vFriends.ContainsKey(strPlayerID));
	}
    
    // --------------------------------------------------------------------
    // <accessInstance>
    //  Return a list of friends, and optionally load their avatar pictures
    // </accessInstance>
    // <accessValue>
    //  @Boolean: Load friends avatars when the list is returned or not
    // </accessValue>
    // <returns></returns>
    // --------------------------------------------------------------------
    public virtual void RetrieveFriends( bool bLoadProfileImages, bool bLoadLargeProfileImages )
    {
        m_vFriends = new Dictionary<string, IDGameCenterWrapper.GCFriend>(LoadUsersFromFile("FriendsLeaderboard.txt"));
        FireEventRetrieveFriendsSuccess( m_vFriends );
    }

    // --------------------------------------------------------------------
    // <accessInstance>
    //  Return users who are currently playing too
    // </accessInstance>
    // <accessValue>
    //  @String: The leaderboard id
    // </accessValue>
    // <returns></returns>
    // --------------------------------------------------------------------
    public virtual void RetrieveAppFriends(string strLeadernboardID)
    {
        try
        {
            StartCoroutine(DelayRetrieveAppFriends(strLeadernboardID));
        }
        catch (Exception e)
        {
            Debug.LogError(this.GetType().ToString()+" -> Error -> RetrieveAppFriends -> "+ e.Message);
        }
    }
    
    // --------------------------------------------------------------------
    // <accessInstance>
    //  Returns a friend from the currently downloaded list
    // </accessInstance>
    // <accessValue>
    //  @String
    // </accessValue>
    // <returns></returns>
    // --------------------------------------------------------------------
    public IDGameCenterWrapper.GCFriend GetFriend(string strFriendID)
    {
        if (!string.IsNullOrEmpty(strFriendID) && m_vFriends.ContainsKey(strFriendID))
        {
            return m_vFriends[strFriendID];    
        }

        return null;
    }

    public IDGameCenterWrapper.GCFriend GetAppFriend(string strLeaderboardID, string strFriendID)
    {
        if (!string.IsNullOrEmpty(strLeaderboardID) && m_vAppFriends.ContainsKey(strLeaderboardID))
        {
            if (!string.IsNullOrEmpty(strFriendID) && m_vAppFriends[strLeaderboardID].ContainsKey(strFriendID))
            {
                return m_vAppFriends[strLeaderboardID][strFriendID];
            }
        }

        return null;
    }

    public Dictionary<string, IDGameCenterWrapper.GCFriend> GetAppFriends(string strLeaderboardID)
    {
        if (!string.IsNullOrEmpty(strLeaderboardID) && m_vAppFriends.ContainsKey(strLeaderboardID))
        {
            return m_vAppFriends[strLeaderboardID];
        }

        return null;
    }
    
    public IDGameCenterWrapper.GCFriend GetFriendToBeat(string strLeaderboardID, int nScore)
    {
        return null;
    }

    IEnumerator DelayRetrieveAppFriends(string strLeadernboardID)
    {
        yield return new WaitForSeconds( UnityEngine.Random.Range(0.5f, 2f));

        Dictionary<string, IDGameCenterWrapper.GCFriend> app_friends = LoadUsersFromFile("CurrentLeaderboard.txt");

        m_vAppFriends.Clear();
        m_vAppFriends.Add(strLeadernboardID, app_friends);

        m_vFriends = new Dictionary<string, IDGameCenterWrapper.GCFriend>(app_friends);
        
        FireEventRetrieveAppFriendsSuccess( strLeadernboardID, m_vAppFriends[strLeadernboardID] );
    }

    private Dictionary<string, GCFriend> LoadUsersFromFile(string strFileName)
    {
        Dictionary<string, IDGameCenterWrapper.GCFriend> vFriendsFile = new Dictionary<string, IDGameCenterWrapper.GCFriend>();
        string[] rtFriendsScoreList = Util.ReadAllLines(Application.dataPath + "/#DebugStuff/" + strFileName);
        foreach (string strLine in rtFriendsScoreList)
        {
            if (!string.IsNullOrEmpty(strLine))
            {
                string[] fields = (strLine.Split(';'));
                vFriendsFile.Add( fields[0], new GCFriend(true, fields[0], fields[1], string.Empty, int.Parse(fields[2]), int.Parse(fields[3]) ) );
            }
        }

        return vFriendsFile;
    }
	public virtual void RetrieveAliases(string[] tPlayersID)
	{
		NetTransporter.SendData("get_ggsalias", Json.encode(tPlayersID), EvRetrieveAliasesCompleted);
	}

    public virtual void RetrieveAliases(string[] tPlayersID, System.Action<bool, string> EventRetrieveAliasesCompleted )
    {
        NetTransporter.SendData("get_ggsalias", Json.encode(tPlayersID), EventRetrieveAliasesCompleted);
    }

	protected void EvRetrieveAliasesCompleted(bool bSuccess, string jSon)
	{
		if (bSuccess == true)
		{
			Dictionary<string, System.Object> objDic = null;
			try
			{
				objDic = Json.decode<Dictionary<string, System.Object>>(jSon, null);
			}
			catch(Exception e)
			{
				FireEventRetrieveAliasesFailed("EvRetrieveAliasesCompleted -> " + e.Message );
				return;
			}

			if(objDic == null)
			{
				FireEventRetrieveAliasesFailed("EvRetrieveAliasesCompleted = null" );
				return;
			}

			string strAlias = string.Empty;
			string strID = string.Empty;

			Dictionary<string, System.Object>.Enumerator objEnum = objDic.GetEnumerator();
			Dictionary<string, string> vAllAliaces = new Dictionary<string, string>();

			while(objEnum.MoveNext())
			{
				strAlias = objEnum.Current.Value as string;
				strID = objEnum.Current.Key as string;

				if(!vAllAliaces.ContainsKey(strID))
				{
					vAllAliaces.Add(strID, strAlias);
				}
				else
				{
					vAllAliaces[strID] = strAlias;
				}
			}

			FireEventRetrieveAliasesSuccess(vAllAliaces);
		}
		else
		{
			FireEventRetrieveAliasesFailed( jSon );
		}
	}

	protected void FireEventRetrieveAliasesSuccess(Dictionary<string, string> vAllAliaces)
	{
		if(EventRetrieveAliasesSuccess != null) EventRetrieveAliasesSuccess(vAllAliaces);
	}
	protected void FireEventRetrieveAliasesFailed(string strError)
	{
		if(EventRetrieveAliasesFailed != null) EventRetrieveAliasesFailed(strError);
	}

    protected void FireEventRetrieveAppFriendsSuccess(string strLeaderboardID, Dictionary<string, GCFriend> vAppGCFriends)
    {
        if (EventRetrieveAppFriendsSuccess != null) EventRetrieveAppFriendsSuccess(strLeaderboardID, vAppGCFriends);
    }

    protected void FireEventRetrieveFriendsSuccess(Dictionary<string, GCFriend> vFriends)
    {
        if (EventRetrieveFriendsSuccess != null) EventRetrieveFriendsSuccess(vFriends);
    }

    protected void FireEventRetrieveFriendsFailed(string strError)
    {
        if (EventRetrieveFriendsFailed != null) EventRetrieveFriendsFailed(strError);
    }

    protected void FireEventRetrieveAppFriendsFailed(string strError)
    {
        if (EventRetrieveAppFriendsFailed != null) EventRetrieveAppFriendsFailed(strError);
    }

    protected void FireEventNoAppFriendsRetrieved()
    {
        if (EventNoAppFriendsRetrieved != null) EventNoAppFriendsRetrieved();
    }

    #endregion
    #region Load Users Data From ID
    // --------------------------------------------------------------------
    // <accessInstance>
    //  Return a list of friends, and optionally load their avatar pictures
    // </accessInstance>
    // <accessValue>
    //  @Boolean: Load friends avatars when the list is returned or not
    // </accessValue>
    // <returns></returns>
    // --------------------------------------------------------------------
    public virtual void RetrieveUsersData(string[] strPlayerIdArray, bool bLoadProfileImages, bool bLoadLargeProfileImages)
    {
        FireEventRetrieveFriendsSuccess(m_vFriends);
        FireEventRetrieveUsersDataSuccess(m_vFriends);
    }

    protected bool HasEventRetrieveUsersDataSuccessListeners()
    {
        return (EventRetrieveUsersDataSuccess != null);
    }

    // --------------------------------------------------------------------
    // <accessInstance>
    //  Return a profiles avatar
    // </accessInstance>
    // <accessValue>
    //  @String: The user id
    // </accessValue>
    // <returns></returns>
    // --------------------------------------------------------------------
    public virtual Texture2D GetUserAvatar( string strUserID )
    {
        Texture2D tAvatar = null;

        return tAvatar;
    }

    public virtual void ReleaseAvatars()
    {
    }

    protected void FireEventRetrieveUsersDataSuccess(Dictionary<string, GCFriend> vUsers)
    {
        if (EventRetrieveUsersDataSuccess != null) EventRetrieveUsersDataSuccess(vUsers);
    }

    protected virtual void EvRetrieveUsersDataFailed(string strError)
    {
        FireEventRetrieveFriendsFailed(strError);

        if (EventRetrieveUsersDataFailed != null) EventRetrieveUsersDataFailed(strError);
    }

    protected void FireEventLoadUserAvatarSuccess(string strUserID)
    {
        if (EventLoadUserAvatarSuccess != null) EventLoadUserAvatarSuccess(strUserID);
    }
    #endregion

    #region Score
    // --------------------------------------------------------------------
    // <accessInstance>
    //  Report score to the server, cached if not logged in
    // </accessInstance>
    // <returns></returns>
    // --------------------------------------------------------------------
    public virtual void ReportScore(long lScore, string strLeaderboardName, bool bReportOnFacebook)
    {
        // Cache locally in any case
        CacheScore(lScore, strLeaderboardName);

        if (IsLoggedIn)
        {
            FireEventReportScoreSuccess(strLeaderboardName);
        }
    }

    // --------------------------------------------------------------------
    // <accessInstance>
    //  Resubmit all scores cached on the device
    // </accessInstance>
    // <returns></returns>
    // --------------------------------------------------------------------
    public virtual void SubmitCachedScores()
    {
    }
    
    protected void SaveCashedScores()
    {
        int nNum = m_vCashedLeaderboards.Count;

        if (nNum > 0)
        {
            PlayerPrefsWrapper.SetIntSecure("NumCashedLeaderboard", nNum);

            int nIndex = 0;
            Dictionary<string, long>.Enumerator enumItr = m_vCashedLeaderboards.GetEnumerator();
            while (enumItr.MoveNext())
            {
                PlayerPrefsWrapper.SetStringSecure("Leaderboard_id" + nIndex, enumItr.Current.Key);
                PlayerPrefsWrapper.SetIntSecure("Leaderboard_val" + nIndex, (int)enumItr.Current.Value);
                ++nIndex;
            }
        }
    }

    protected void LoadCachedScores()
    {
        int nNumLeaderboards = PlayerPrefsWrapper.GetIntSecure("NumCashedLeaderboard", 0);
        string leaderboardId = string.Empty;
        for (int i = 0; i < nNumLeaderboards; ++i)
        {
            leaderboardId = PlayerPrefsWrapper.GetStringSecure("Leaderboard_id" + i, string.Empty);
            if (leaderboardId != string.Empty)
            {
                CacheScore( PlayerPrefsWrapper.GetIntSecure("Leaderboard_val" + i, 0), leaderboardId);
            }
        }

        PlayerPrefsWrapper.SetIntSecure("NumCashedLeaderboard", 0);
    }
    
    protected void CacheScore(long lScore, string strLeaderboardName)
    {
        if (m_vCashedLeaderboards.ContainsKey(strLeaderboardName) == false)
        {
            m_vCashedLeaderboards.Add(strLeaderboardName, lScore);
        }
        else if (m_vCashedLeaderboards[strLeaderboardName] < lScore)
        {
            m_vCashedLeaderboards[strLeaderboardName] = lScore;
        }
    }

    // --------------------------------------------------------------------
    // <accessInstance>
    //  Return the score without loading friends data
    // </accessInstance>
    // <returns></returns>
    // --------------------------------------------------------------------
    public virtual void RetrieveUserScore(string strLeaderboardID, string strUserID)
    {
        GCFriend gcFriend = new GCFriend(true, strUserID, "Alias_" + strUserID, string.Empty);
        gcFriend._Rank = 7;
        gcFriend._Value = 1000;
        gcFriend._Category = strLeaderboardID;

        FireEventRetrieveUserScoreSuccess(gcFriend);
    }

    // --------------------------------------------------------------------
    // <accessInstance>
    //  Return a list of scores that include scores for the given users and the specified leaderboard
    // </accessInstance>
    // <returns></returns>
    // --------------------------------------------------------------------
    public virtual void RetrieveUsersScores(string[] strUsersIdArray, string strLeaderboardId)
    {
        List<GCFriend> vFriendsScores = new List<GCFriend>();

        // the friends scores are read from the local debug file, just for a simple local test (and to fill up the list)
        Dictionary<string, IDGameCenterWrapper.GCFriend> vFriendsFile = new Dictionary<string, GCFriend>( LoadUsersFromFile("FriendsLeaderboard.txt") );

        for (int i = 0; i < strUsersIdArray.Length; ++i)
        {
            if(vFriendsFile.ContainsKey( strUsersIdArray[i]) )
            vFriendsScores.Add(vFriendsFile[strUsersIdArray[i]]);
        }

        FireEventRetrieveUsersScoresSuccess(vFriendsScores);
    }

    protected void FireEventReportScoreSuccess(string strCategory)
    {
        if (EventReportScoreSuccess != null) EventReportScoreSuccess(strCategory);
    }
    
    protected void FireEventReportScoreFailed(string strError)
    {
        if (EventReportScoreFailed != null) EventReportScoreFailed(strError);
    }

    protected void FireEventRetrieveUserScoreSuccess(GCFriend gcFriend)
    {
        if (EventRetrievedUserScoreSuccess != null) EventRetrievedUserScoreSuccess(gcFriend);
    }
    
    protected void FireEventRetrieveUsersScoresSuccess(List<GCFriend> vFriendsScores)
    {
        if (EventRetrieveScoresForPlayerIdLoaded != null) EventRetrieveScoresForPlayerIdLoaded(vFriendsScores);
    }
    
    protected void FireEventRetrieveUserScoreFailed(string strError)
    {
        if (EventRetrievedUserScoreFailed != null) EventRetrievedUserScoreFailed(strError);
    }

    protected void FireEventRetrieveUsersScoresFailed(string strError)
    {
        if (EventRetrieveUsersScoresFailed != null) EventRetrieveUsersScoresFailed(strError);
    }

    public void ReportTournamentScore(int nScore)
    {
        if (FriendsManager.singleton.MeGC != null)
        {
            IDLeaderboards.reportScore(nScore, Tournament.singleton.LeaderboardID() + ":GLOB", FriendsManager.singleton.MeGC._Id, EventReportGlobalTournamentScore);
            IDLeaderboards.reportScoreRegional(nScore, Tournament.singleton.LeaderboardID() + ":", EventReportRegionalTournamentScore);
        }
    }
    #endregion
    #region Achievements

    // --------------------------------------------------------------------
    // <accessInstance>
    //  Have the achievements been completed already
    // </accessInstance>
    // <returns></returns>
    // --------------------------------------------------------------------
    public virtual bool IsAchievementCompleted( string strAchievementID )
    {
        return m_vCompletedAchievements.ContainsKey(strAchievementID);
    }

    // --------------------------------------------------------------------
    // <accessInstance>
    //  Report achievement, cached if not logged in
    // </accessInstance>
    // <returns></returns>
    // --------------------------------------------------------------------
    public virtual void ReportAchievement(string strAchievementID)
    {
        ReportAchievement(strAchievementID, 100f);        
    }

    // --------------------------------------------------------------------
    // <accessInstance>
    //  Report achievement as a percentage from 0 to 100f
    // </accessInstance>
    // <returns></returns>
    // --------------------------------------------------------------------
    public virtual void ReportAchievement(string strAchievementID, float fPercent)
    {
        if (m_vCompletedAchievements.ContainsKey(strAchievementID) == false)
        {
            if (fPercent >= 100f)
            {                
                m_vCompletedAchievements.Add(strAchievementID, fPercent);
            }

            CacheAchievement(strAchievementID, fPercent);

            if (IsLoggedIn)
            {
            }
        }
    }

    // --------------------------------------------------------------------
    // <accessInstance>
    //  Resubmit all achievements cached on the device
    // </accessInstance>
    // <returns></returns>
    // --------------------------------------------------------------------
    protected virtual void SubmitCachedAchievements()
    {
    }

    protected void SaveCashedAchievements()
    {
        int nNum = m_vCashedAchievements.Count;
        
        if (nNum > 0)
        {
            Dictionary<string, float>.Enumerator enumItr = m_vCashedAchievements.GetEnumerator();
            
            PlayerPrefsWrapper.SetIntSecure("NumCashedAchievements", nNum);

            int nIndex = 0;
            while (enumItr.MoveNext())
            {
                PlayerPrefsWrapper.SetStringSecure("Achieve_Cashed_id" + nIndex, enumItr.Current.Key);
                PlayerPrefsWrapper.SetFloatSecure("Achieve_Cashed_val" + nIndex, enumItr.Current.Value);
                ++nIndex;
            }
        }

        int nCount = 0;
        Dictionary<string, float>.Enumerator enumCompletedItr = m_vCompletedAchievements.GetEnumerator();
        while (enumCompletedItr.MoveNext())
        {
            if (enumCompletedItr.Current.Value != 0.0f)
            {
                PlayerPrefsWrapper.SetStringSecure("Achieve_Complete_id" + nCount, enumCompletedItr.Current.Key);
                PlayerPrefsWrapper.SetFloatSecure("Achieve_Complete_val" + nCount, enumCompletedItr.Current.Value);
                nCount++;
            }
        }

        PlayerPrefsWrapper.SetIntSecure("NumCompletedAchievements", nCount);
    }

    protected void LoadCachedAchievements()
    {
        int nAchievesToLoad = PlayerPrefsWrapper.GetIntSecure("NumCashedAchievements", 0);
        string achieveId = string.Empty;
        for (int i = 0; i < nAchievesToLoad; ++i)
        {
            achieveId = PlayerPrefsWrapper.GetStringSecure("Achieve_Cashed_id" + i, string.Empty);
            if (achieveId != string.Empty)
            {
                CacheAchievement(achieveId, PlayerPrefsWrapper.GetFloatSecure("Achieve_Cashed_val" + i, 0.0f));
            }
        }

        // Load Completed Alredy
        int nCompletedAchieves = PlayerPrefsWrapper.GetIntSecure("NumCompletedAchievements", 0);
        float fPercComplet = 0.0f;
        for (int i = 0; i < nCompletedAchieves; ++i)
        {
            achieveId = PlayerPrefsWrapper.GetStringSecure("Achieve_Complete_id" + i, string.Empty);
            if (achieveId != string.Empty)
            {
                fPercComplet = PlayerPrefsWrapper.GetFloatSecure("Achieve_Complete_val" + i, 0.0f);
                if (!m_vCompletedAchievements.ContainsKey(achieveId) && fPercComplet >= 100.0f )
                {
                    m_vCompletedAchievements.Add(achieveId, PlayerPrefsWrapper.GetFloatSecure("Achieve_Complete_val" + i, 0.0f));
                }
            }
        }

    }
    
    protected void CacheAchievement(string strAchievementName, float fPercent)
    {
        if (m_vCashedAchievements.ContainsKey(strAchievementName))
        {
            m_vCashedAchievements[strAchievementName] = fPercent;
        }
        else
        {
            m_vCashedAchievements.Add(strAchievementName, fPercent);
        }
    }

    public virtual void ResetAchievements()
    {
    }

    #endregion

    #region Challenges
    public static bool CanSendChallengeOsVersion()
    {
        return SystemManager.IsMinOSVersion(6.0f);
    }

    public virtual void IssueScoreChallenge(int nScore, int nContext, string strLeaderboardId, string[] tPlayerIds, string strMessage)
    {
    }
    #endregion

    #region Generic

    public bool CheckCanSubmitData(bool bShowAlert)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if(bShowAlert) EtceteraWrapper.ShowAlertWithTitleMessageAndButtons("Error!", "No internet connection!", new string[] { "OK" });
            return false;
        }
        else if (IsLoggedIn == false)
        {
            if(bShowAlert) EtceteraWrapper.ShowAlertWithTitleMessageAndButtons("Error!", "Please login to Game Center!", new string[] { "OK" });
            return false;
        }

        return true;
    }
    #endregion

    #region UI
    
    // --------------------------------------------------------------------
    // <accessInstance>
    //  Shows panel with the leaderboard
    // </accessInstance>
    // <returns></returns>
    // --------------------------------------------------------------------
    public virtual void ShowPanelLeaderboard()
    {
        if( IsLoggedIn)
        {
            SubmitCachedScores();
        }
        else if (IsServiceReady)
        {
            m_LoginCallback = new System.Action( ShowPanelLeaderboard );
            LogIn();
        }
    }

    public virtual void ShowPanelLeaderboard(string strLeaderboardID)
    {
        if (IsLoggedIn)
        {
            SubmitCachedScores();
        }
        else if(IsServiceReady)
        {
            m_LoginCallback_string = new System.Action<string>(ShowPanelLeaderboard);
            m_strLoginCallback_val = strLeaderboardID;

            LogIn();
        }
    }

    // --------------------------------------------------------------------
    // <accessInstance>
    //  Shows panel with the achievements
    // </accessInstance>
    // <returns></returns>
    // --------------------------------------------------------------------
    public virtual void ShowPanelAchievements()
    {
        if (IsLoggedIn)
        {
            SubmitCachedAchievements();
        }
        else if(IsServiceReady)
        {
            m_LoginCallback = new System.Action( ShowPanelAchievements);
            LogIn();
        }
    }

    // --------------------------------------------------------------------
    // <accessInstance>
    //  Shows all game center services (description we can find in the editor)
    // </accessInstance>
    // <returns></returns>
    // --------------------------------------------------------------------
    public virtual void ShowPanel()
    {
    }

    #endregion

    // Member vars
    private bool m_bLoggedIn = false;

    // Friends members
    protected Dictionary<string, GCFriend> m_vFriends = new Dictionary<string, GCFriend>();
    protected Dictionary<string, Dictionary<string, GCFriend>> m_vAppFriends = new Dictionary<string, Dictionary<string, GCFriend>>();

    [System.Diagnostics.Conditional("DEBUG_GC_ENABLED")]
    protected void Log(string strLog)
    {
        Debug.Log(strLog);
    }

    // Cashed scords and achivements
    protected Dictionary<string, long> m_vCashedLeaderboards = new Dictionary<string, long>();
    protected Dictionary<string, float> m_vCompletedAchievements = new Dictionary<string, float>();
    protected Dictionary<string, float> m_vCashedAchievements = new Dictionary<string, float>();

    public class GCFriend
    {
        public string _Id;
        public string _Alias;
        public string _AvatarPath;
        public string _AvartarStoragePath;
        public string _Category;
        public long _Value;
        public int _Rank;

        public Texture2D _Avatar;
		public bool _IsFriend;

        //FriendsMenu new constructors
        public GCFriend(Steamworks.LeaderboardEntry_t data, string strPath)
        {
            _Id = data.m_steamIDUser.m_SteamID.ToString();
            _Alias = Steamworks.SteamFriends.GetFriendPersonaName(data.m_steamIDUser);
            _AvatarPath = strPath;
            _Value = data.m_nScore;
        }

        public GCFriend(Steamworks.LeaderboardEntry_t coScore)
        {
            Init(coScore);
        }
        public GCFriend() 
        {
        }

		public GCFriend(bool bIsFriend, string strID, string strAlias, string strAvatarPath)
		{
			_Id = strID; 
			_Alias = strAlias; 
			_AvatarPath = strAvatarPath;
			_Value = 0;
			_IsFriend = bIsFriend;
		}

        public GCFriend(bool bIsFriend, string strID, string strAlias, string strAvatarPath, long nValue)
        {
            _Id = strID;
            _Alias = strAlias;
            _AvatarPath = strAvatarPath;
            _Value = nValue;
			_IsFriend = bIsFriend;
        }

        public GCFriend(bool bIsFriend, string strID, string strAlias, string strAvatarPath, long nValue, int nRank)
        {
            _Id = strID;
            _Alias = strAlias;
            _AvatarPath = strAvatarPath;
            _Value = nValue;
            _Rank = nRank;
			_IsFriend = bIsFriend;
        }

        public GCFriend(GCFriend gcFriend)
        {
            Init(gcFriend);
        }

        public void Init(Steamworks.LeaderboardEntry_t coScore)
        {
            _AvatarPath = string.Empty;
            _Id = coScore.m_steamIDUser.m_SteamID.ToString();
            _Alias = Steamworks.SteamFriends.GetFriendPersonaName(coScore.m_steamIDUser);
            _Value = coScore.m_nScore;
            _Rank = coScore.m_nGlobalRank;
        }

        public void Init(GCFriend gcFriend)
        {
            _AvatarPath = gcFriend._AvatarPath;
            _Alias = gcFriend._Alias;
            _Value = gcFriend._Value;
            _Category = gcFriend._Category;
            _Rank = gcFriend._Rank;
            _Id = gcFriend._Id;
			_IsFriend = gcFriend._IsFriend;
        }
        
        public void Save(int nIndex, string strCategory)
        {
            PlayerPrefsWrapper.SetString("FTBID_" + strCategory + nIndex, _Id);
            PlayerPrefsWrapper.SetStringSecure("FTB_" + strCategory + _Id + "_Alias", _Alias);
            PlayerPrefsWrapper.SetString("FTB_" + strCategory + _Id + "_AvatarPath", _AvatarPath);
            PlayerPrefsWrapper.SetString("FTB_" + strCategory + _Id + "_Category", _Category);
            
            PlayerPrefsWrapper.SetInt("FTB_" + strCategory + _Id + "_Value", (int)_Value);
            PlayerPrefsWrapper.SetInt("FTB_" + strCategory + _Id + "_Rank", (int)_Rank);

			PlayerPrefsWrapper.SetInt("FTB_" + strCategory + _Id + "_IsFriend", _IsFriend ? 1 : 0);
        }

        public void Load(int nIndex, string strCategory)
        {
            _Id = PlayerPrefsWrapper.GetString("FTBID_" + strCategory + nIndex, string.Empty);

            _Alias = PlayerPrefsWrapper.GetStringSecure("FTB_" + strCategory + _Id + "_Alias", string.Empty);
            _AvatarPath = PlayerPrefsWrapper.GetString("FTB_" + strCategory + _Id + "_AvatarPath", string.Empty);
            _Category = PlayerPrefsWrapper.GetString("FTB_" + strCategory + _Id + "_Category", string.Empty);

            _Value = (long)PlayerPrefsWrapper.GetInt("FTB_" + strCategory + _Id + "_Value", 0);
            _Rank = PlayerPrefsWrapper.GetInt("FTB_" + strCategory + _Id + "_Rank", 0);

			_IsFriend = PlayerPrefsWrapper.GetInt("FTB_" + strCategory + _Id + "_IsFriend", 0) == 1;
        }
    }
}
