/*
 * Connects the shared game-center wrapper to Steamworks. Login state is simply whether
 * SteamManager has initialized. Once it has, Start, or Update polling each frame until then, looks
 * up the "GlobalHS" leaderboard, subscribes to persona changes and runs the login-success path.
 * Found leaderboard handles go into two maps kept in step, which gate score uploads and
 * friend-score downloads and turn asynchronous results back into names. Scores and achievements go
 * into inherited caches before sending and leave them only on confirmed success, so the
 * SubmitCached methods can replay them. Alias and avatar lookups answer at once when Steam already
 * holds the data; otherwise they request it and answer later through static events raised from the
 * persona-change callback.
 */
using UnityEngine;
using Steamworks;

using System.Collections;
using System.Collections.Generic;
using System;

public class IDGameCenterWrapperSteam : IDGameCenterWrapper
{
    #region EVENTS

    /// <summary>
    /// Static, so subscribers attach to the type rather than to an instance; it carries a decimal
    /// Steam ID and the new persona name.
    /// </summary>
    public static event System.Action<string, string> EventRetrieveAliasCompleted;
    /// <summary>
    /// Raised with a decimal Steam ID and a 184 by 184 RGBA32 texture once Steam reports an avatar
    /// change for that user.
    /// </summary>
    public static event System.Action<string, Texture2D> EventRetrieveAvatarCompleted;
    #endregion

    public override string ServiceName { get { return "Steam"; } }
    public override string ShortServiceName { get { return "Steam"; } }

    #region CALLBACKS
    /// <summary>
    /// Created when login is first seen; a Steam Callback receives every persona change Steam
    /// reports, not only the ones this class requested.
    /// </summary>
    protected Callback<PersonaStateChange_t> EventRetrieveUserInformationCompleted;
    /// <summary>
    /// Each CallResult here is recreated before each request of its kind and then bound to the
    /// SteamAPICall_t that the request returns.
    /// </summary>
    protected CallResult<LeaderboardScoresDownloaded_t> EventRetrieveLeaderboardEntriesCompleted;
    protected CallResult<LeaderboardFindResult_t> EventFindLeaderboardCompleted;
    protected CallResult<LeaderboardFindResult_t> EventFindLeaderboardCompleted2;
    protected CallResult<LeaderboardScoreUploaded_t> EventReportScoreCompleted;
    #endregion

    #region LEADERBOARDS

    /// <summary>
    /// Leaderboard name to Steam handle; a name is present only after EvFindLeaderboardsCompleted
    /// succeeds for it.
    /// </summary>
    private Dictionary<string, SteamLeaderboard_t> m_vLeaderboards = new Dictionary<string, SteamLeaderboard_t>();
    /// <summary>
    /// Handle to name, for async results that carry only the handle; EvFindLeaderboardsCompleted
    /// updates it together with m_vLeaderboards.
    /// </summary>
    private Dictionary<SteamLeaderboard_t, string> m_vLeaderboards_INV = new Dictionary<SteamLeaderboard_t, string>();
    #endregion

    #region AVATAR LOAD DEFINES
    /// <summary>
    /// Width and height of the textures built from large-avatar RGBA data; the pixel buffers are
    /// sized from it.
    /// </summary>
    private const int AVATAR_SIZE = 184;
    #endregion

    protected override void Awake()
    {
        base.Awake();


        if (IDGameCenterWrapper.singleton == this)
        {
        }
    }

    protected override void OnDestroy()
    {
        if (IDGameCenterWrapper.singleton == this)
        {
        }
        base.OnDestroy();
    }

    /// <summary>
    /// When Steam is already initialized, setup runs here once; otherwise setup waits for Update.
    /// </summary>
    private void Start()
    {
        if (IsLoggedIn == true)
        {
            EvLogInSuccess(PlayerIdentifier);
            EventFindLeaderboardCompleted = CallResult<LeaderboardFindResult_t>.Create(EvFindLeaderboardsCompleted);
            EventFindLeaderboardCompleted.Set(SteamUserStats.FindLeaderboard("GlobalHS"));
            EventRetrieveUserInformationCompleted = Callback<PersonaStateChange_t>.Create(EvRetrieveUserInformationCompleted);
        }

        // Keeps Update running only while Steam is not yet initialized, so Update acts as a poll
        // for login.
        enabled = !IsLoggedIn;
    }

    /// <summary>
    /// Runs only while Start found Steam uninitialized; on the first frame where it is, performs
    /// Start's setup once and disables itself so polling stops.
    /// </summary>
    private void Update()
    {
        if (IsLoggedIn == true)
        {
            EventFindLeaderboardCompleted = CallResult<LeaderboardFindResult_t>.Create(EvFindLeaderboardsCompleted);
            EventFindLeaderboardCompleted.Set(SteamUserStats.FindLeaderboard("GlobalHS"));
            EventRetrieveUserInformationCompleted = Callback<PersonaStateChange_t>.Create(EvRetrieveUserInformationCompleted);
            EvLogInSuccess(PlayerIdentifier);
            enabled = false;
        }
    }

    public override string PlayerIdentifier
    {
        get
        {
            // The ID is kept as a decimal string; RetrieveAliases and GetUserAvatar parse it back
            // with UInt64.
            return IsLoggedIn == true ? SteamUser.GetSteamID().ToString() : string.Empty;
        }
    }

    public override string PlayerAlias
    {
        get
        {
            return IsLoggedIn == true ? SteamFriends.GetPersonaName() : string.Empty;
        }
    }

    public override void LoadProfilePhotoForLocalPlayer()
    {
        if (IsLoggedIn == true)
        {
            GetUserAvatar(PlayerIdentifier);
        }
    }

    /// <summary>
    /// "Logged in" means the Steam API has initialized, which is why LogIn and LogOut have nothing
    /// to do here.
    /// </summary>
    public override bool IsLoggedIn
    {
        get 
        { 
            return SteamManager.Initialized; 
        }
    }

    #region CONNECT / DISCONNECT

    public override void LogIn()
    {
    }

    public override void LogOut()
    {

    }

    /// <summary>
    /// Refreshes the friend map without profile images. Cloud is enabled only when the cloud
    /// manager exists and the BtnCloudPressed preference is still 0, which is also its value when
    /// unset. Then the base login-success event is raised.
    /// </summary>
    protected void EvLogInSuccess(string strPlayedID)
    {
        RetrieveFriends(false, false);
        if (IDCloudManager.IsSingletonCreated == true && PlayerPrefs.GetInt("BtnCloudPressed", 0) == 0)
        {
            IDCloudManager.singleton.EnableCloud();
        }

        base.EvLogInSuccess();
    }

    protected override void EvPlayerLogInFailed(string strError)
    {
        base.EvPlayerLogInFailed(strError);
    }
    #endregion

    #region GLOBAL FRIENDS
    /// <summary>
    /// Synchronous: rebuilds the map from Steam's immediate-friend list, adds the local player
    /// after the loop, and raises success with the same dictionary instance.
    /// </summary>
    public override void RetrieveFriends(bool bLoadProfileImages, bool bLoadLargeProfileImages)
    {
        if (IsLoggedIn == true)
        {
            // Cleared first so friends removed since the last call do not linger.
            m_vFriends.Clear();
            int iFriendCount = SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagImmediate);
            for (int i = 0; i < iFriendCount; i++)
            {
                // Get Friend Steam ID
                CSteamID convFriendCSteamID = SteamFriends.GetFriendByIndex(i, EFriendFlags.k_EFriendFlagImmediate);
                string id = convFriendCSteamID.ToString();
                m_vFriends.Add(id, new GCFriend(true, id, SteamFriends.GetFriendPersonaName(convFriendCSteamID), string.Empty));
            }

            m_vFriends.Add(PlayerIdentifier, new GCFriend(true, PlayerIdentifier, PlayerAlias, string.Empty));
            this.FireEventRetrieveFriendsSuccess(m_vFriends);
        }
    }
    #endregion

    #region APP FRIENDS
    /// <summary>
    /// Needs both an initialized Steam and a found leaderboard handle. Until the GlobalHS lookup
    /// completes, calls land in the failure branch.
    /// </summary>
    public override void RetrieveAppFriends(string strLeadernboardID)
    {
        if (IsLoggedIn == true && m_vLeaderboards.ContainsKey(strLeadernboardID) == true)
        {
            if (m_vAppFriends.ContainsKey(strLeadernboardID) == false)
                m_vAppFriends.Add(strLeadernboardID, new Dictionary<string, GCFriend>());

            m_vAppFriends[strLeadernboardID].Clear();

            // The local player is seeded first, then the downloaded entries below merge into this
            // per-leaderboard map.
            m_vAppFriends[strLeadernboardID].Add(PlayerIdentifier, new GCFriend(true, PlayerIdentifier, PlayerAlias, string.Empty));
            EventRetrieveLeaderboardEntriesCompleted = CallResult<LeaderboardScoresDownloaded_t>.Create(EvRetrievedLeaderboardEntriesCompleted);
            // Asks for the friends' entries on this leaderboard; the answer arrives in
            // EvRetrievedLeaderboardEntriesCompleted.
            SteamAPICall_t steamCall = SteamUserStats.DownloadLeaderboardEntries
                                                        (m_vLeaderboards[strLeadernboardID],
                                                        ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends,
                                                        0,
                                                        0);
            EventRetrieveLeaderboardEntriesCompleted.Set(steamCall);
        }
        else
        {
            // The message tells the two failure causes apart: Steam not initialized, or
            // leaderboard not found yet.
            FireEventRetrieveAppFriendsFailed(IsLoggedIn == true ? "RetrieveAppFriendsFailed: No Leaderboard" : "RetrieveAppFriendsFailed: Not Logged In");
        }
    }

    private void EvRetrievedLeaderboardEntriesCompleted(LeaderboardScoresDownloaded_t vEntries, bool bIOFailed)
    {

        LeaderboardEntry_t vEntry = new LeaderboardEntry_t();
        if (bIOFailed == false)
        {
            if (vEntries.m_cEntryCount > 0)
            {
                // The download result identifies the leaderboard only by handle, so the inverse
                // map gives back the name used as the m_vAppFriends key.
                string strLeaderboard = m_vLeaderboards_INV[vEntries.m_hSteamLeaderboard];
                for (int i = 0; i < vEntries.m_cEntryCount; i++)
                {
                    // Entries that fail to read are skipped; no detail values are requested, hence
                    // the null buffer and length 0.
                    if (SteamUserStats.GetDownloadedLeaderboardEntry(vEntries.m_hSteamLeaderboardEntries, i, out vEntry, null, 0) == true)
                    {
                        string id = vEntry.m_steamIDUser.m_SteamID.ToString();
                        // A known player's record is updated in place with Init, keeping the same
                        // GCFriend instance, and an unknown one is added.
                        if (m_vAppFriends[strLeaderboard].ContainsKey(id) == false)
                        {
                            m_vAppFriends[strLeaderboard].Add(id, new GCFriend(vEntry));
                        }
                        else
                        {
                            m_vAppFriends[strLeaderboard][id].Init(vEntry);
                        }

                        // Each entry is also merged into the global friend map, so leaderboard
                        // players show up there as well.
                        if (m_vFriends.ContainsKey(id) == false)
                        {
                            m_vFriends.Add(id, new GCFriend(vEntry));
                        }
                        else
                        {
                            m_vFriends[id].Init(vEntry);
                        }

                    }
                }
                FireEventRetrieveAppFriendsSuccess(m_vLeaderboards_INV[vEntries.m_hSteamLeaderboard], m_vAppFriends[m_vLeaderboards_INV[vEntries.m_hSteamLeaderboard]]);
            }
            else
            {
                // A successful download with zero entries raises the no-app-friends event rather
                // than success.
                FireEventNoAppFriendsRetrieved();
            }
        }
        else
        {
            FireEventRetrieveAppFriendsFailed("RetrieveAppFriendsFailed: IOFailed");
        }
    } 
    #endregion

    #region LEADERBOARDS
    /// <summary>
    /// Retries the GlobalHS lookup after two seconds. Together with the failure branch below, this
    /// repeats with no limit until Steam finds the leaderboard.
    /// </summary>
    IEnumerator DelayedRetrieveLeaderboards()
    {
        yield return new WaitForSeconds(2.0f);
        EventFindLeaderboardCompleted = CallResult<LeaderboardFindResult_t>.Create(EvFindLeaderboardsCompleted);
        EventFindLeaderboardCompleted.Set(SteamUserStats.FindLeaderboard("GlobalHS"));
    }

    /// <summary>
    /// Stores the handle under the name Steam reports for it. A repeated find for the same
    /// leaderboard overwrites both maps instead of throwing on a duplicate key.
    /// </summary>
    private void EvFindLeaderboardsCompleted(LeaderboardFindResult_t result, bool bIOFailed)
    {
        // m_bLeaderboardFound is a byte flag in which 0 means not found.
        if (result.m_bLeaderboardFound == 0 || bIOFailed == true)
        {
            StartCoroutine(DelayedRetrieveLeaderboards());
            return;
        }
        string strLeadeboard = SteamUserStats.GetLeaderboardName(result.m_hSteamLeaderboard);
        if (m_vLeaderboards.ContainsKey(strLeadeboard) == true)
        {
            m_vLeaderboards[strLeadeboard] = result.m_hSteamLeaderboard;
        }
        else
        {
            m_vLeaderboards.Add(strLeadeboard, result.m_hSteamLeaderboard);
        }

        if (m_vLeaderboards_INV.ContainsKey(result.m_hSteamLeaderboard) == true)
        {
            m_vLeaderboards_INV[result.m_hSteamLeaderboard] = strLeadeboard;
        }
        else
        {
            m_vLeaderboards_INV.Add(result.m_hSteamLeaderboard, strLeadeboard);
        }


    } 
    #endregion

    #region SCORES

    public override void ReportScore(long lScore, string strLeaderboardName, bool bReportOnFacebook)
    {
        // The score is cached before any check, so a blocked or pending upload stays in
        // m_vCashedLeaderboards until EvReportScoreSuccess removes it.
        CacheScore(lScore, strLeaderboardName);
        // For example, 1200 on a known leaderboard uploads, while 40000000 stays cached and goes
        // straight to the failure path. The upper bound also keeps the int cast below from
        // overflowing.
        if (IsLoggedIn == true && m_vLeaderboards.ContainsKey(strLeaderboardName) == true && lScore <= 38567890)
        {
            EventReportScoreCompleted = CallResult<LeaderboardScoreUploaded_t>.Create(EvReportScoreCompleted);
            // KeepBest has Steam keep the player's better score, so a lower upload does not
            // replace a higher one.
            SteamAPICall_t steamCall = SteamUserStats.UploadLeaderboardScore(m_vLeaderboards[strLeaderboardName], ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, (int)lScore, null, 0);
            EventReportScoreCompleted.Set(steamCall);
        }
        else
        {
            EvReportScoreFailed(strLeaderboardName, "IsLoggedIn = " + IsLoggedIn + " -> Has Leaderboard = " + m_vLeaderboards.ContainsKey(strLeaderboardName));
        }
    }

    /// <summary>
    /// The upload result names its leaderboard only by handle, so the name is fetched from Steam;
    /// on success that name is the key that clears the cache.
    /// </summary>
    private void EvReportScoreCompleted(LeaderboardScoreUploaded_t result, bool bIOFailed)
    {
        if (result.m_bSuccess == 0 || bIOFailed == true)
        {
            EvReportScoreFailed(SteamUserStats.GetLeaderboardName(result.m_hSteamLeaderboard), "Report Score Failed for " + SteamUserStats.GetLeaderboardName(result.m_hSteamLeaderboard) + " = " + result.m_nScore);
        }
        else
        {
            EvReportScoreSuccess(SteamUserStats.GetLeaderboardName(result.m_hSteamLeaderboard));
        }
    }

    /// <summary>
    /// Removing the cached score ends retries through SubmitCachedScores for that leaderboard.
    /// </summary>
    private void EvReportScoreSuccess(string strCathegory)
    {
        if (m_vCashedLeaderboards.ContainsKey(strCathegory) == true)
        {
            m_vCashedLeaderboards.Remove(strCathegory);
        }

        FireEventReportScoreSuccess(strCathegory);
    }

    private void EvReportScoreFailed(string strLeaderboardID, string strError)
    {
        FireEventReportScoreFailed(strError);
    }

    /// <summary>
    /// Replays each cached score through ReportScore. Entries leave the cache only later, when an
    /// upload confirms, so a failed replay stays cached for the next call.
    /// </summary>
    public override void SubmitCachedScores()
    {
        if (IsLoggedIn == true)
        {
            Dictionary<string, long>.Enumerator enumerator = m_vCashedLeaderboards.GetEnumerator();
            while (enumerator.MoveNext())
            {
                ReportScore(enumerator.Current.Value, enumerator.Current.Key, false);
            }
        }
    }
    #endregion

    #region ACHIEVEMENTS
    public override void ReportAchievement(string strAchievementID)
    {
        ReportAchievement(strAchievementID, 100.0f);
    }

    /// <summary>
    /// An ID is marked completed before the Steam call, so later reports of it are ignored. A
    /// failed SetAchievement is cached for retry instead. For example, ReportAchievement("A", 50)
    /// while logged out caches 50 and does not mark A completed.
    /// </summary>
    public override void ReportAchievement(string strAchievementID, float fPercent)
    {
        if (m_vCompletedAchievements.ContainsKey(strAchievementID) == false)
        {
            if (fPercent >= 100.0f)
                m_vCompletedAchievements.Add(strAchievementID, fPercent);

            if (IsLoggedIn == true)
            {
                // Partial progress while logged in is neither sent nor cached.
                if (fPercent >= 100.0f)
                {
                    if (SteamUserStats.SetAchievement(strAchievementID) == true)
                    {
                        EvAwardAchievementSucceeded(strAchievementID);
                    }
                    else
                    {
                        CacheAchievement(strAchievementID, fPercent);
                    }
                }
            }
            else
            {
                // Logged out, the percent is cached as given. A value under 100 stays cached,
                // because SubmitCachedAchievements only sends completed ones.
                CacheAchievement(strAchievementID, fPercent);
            }
        }
    }

    /// <summary>
    /// Sends only cached entries at 100 or more. Keys are collected and removed after the loop,
    /// because removing from a Dictionary while enumerating it throws InvalidOperationException.
    /// </summary>
    protected override void SubmitCachedAchievements()
    {
        if (IsLoggedIn == true)
        {
            Dictionary<string, float>.Enumerator enumerator = m_vCashedAchievements.GetEnumerator();
            List<string> toremove = new List<string>();
            while (enumerator.MoveNext() == true)
            {
                if (enumerator.Current.Value >= 100.0f)
                {
                    if (SteamUserStats.SetAchievement(enumerator.Current.Key) == true)
                    {
                        toremove.Add(enumerator.Current.Key);
                    }
                }
            }

            for (int i = 0; i < toremove.Count; i++)
            {
                m_vCashedAchievements.Remove(toremove[i]);
            }
        }
    }

    /// <summary>
    /// Clears every achievement Steam defines for the app by turning each index into its name.
    /// Login is checked on the singleton instance.
    /// </summary>
    public override void ResetAchievements()
    {
        if (IDGameCenterWrapper.singleton.IsLoggedIn == true)
        {
            uint iAchCount = SteamUserStats.GetNumAchievements();
            for (uint u = 0; u < iAchCount; u++)
            {
                SteamUserStats.ClearAchievement(SteamUserStats.GetAchievementName(u));
            }
        }
    }

    private void EvAwardAchievementSucceeded(string strAchievementID)
    {
        if (m_vCashedAchievements.ContainsKey(strAchievementID) == true)
        {
            m_vCashedAchievements.Remove(strAchievementID);
        }
    }
    #endregion



    /// <summary>
    /// Each panel method does nothing unless Steam is initialized and its overlay is enabled, and
    /// each opens a named Steam overlay dialog.
    /// </summary>
    public override void ShowPanelLeaderboard()
    {
        if (IsLoggedIn == true && SteamUtils.IsOverlayEnabled() == true)
        {
            SteamFriends.ActivateGameOverlay("Settings");
        }
    }

    /// <summary>
    /// The leaderboard ID is not used; cached scores are flushed before the Stats dialog opens.
    /// </summary>
    public override void ShowPanelLeaderboard(string strLeaderboardID)
    {
        if (IsLoggedIn == true && SteamUtils.IsOverlayEnabled() == true)
        {
            SubmitCachedScores();
            SteamFriends.ActivateGameOverlay("Stats");
        }
    }

    public override void ShowPanelAchievements()
    {
        if (IsLoggedIn == true && SteamUtils.IsOverlayEnabled() == true)
        {
            // Cached achievements are flushed first, so the dialog can show ones set while offline
            // or after an earlier failure.
            SubmitCachedAchievements();
            SteamFriends.ActivateGameOverlay("Achievements");
        }
    }

    public override void ShowPanel()
    {
        if (IsLoggedIn == true && SteamUtils.IsOverlayEnabled() == true)
        {
            SteamFriends.ActivateGameOverlay("Achievements");
        }
    }

    #region REQUEST GC USER ALIAS

    /// <summary>
    /// Sends the alias only when it is non-empty and differs from the last alias the server
    /// accepted. That alias is stored under GC_Alias only on success, so a failed send is retried
    /// on the next call.
    /// </summary>
    protected override void SendGCAlias()
    {
        string myPrevАlias = PlayerPrefsWrapper.GetString("GC_Alias", string.Empty);
        if (string.IsNullOrEmpty(PlayerAlias) == false &&
            PlayerAlias != myPrevАlias)
        {
            Hashtable data = new Hashtable();
            data.Add("id", PlayerIdentifier);
            data.Add("alias", PlayerAlias);

            NetTransporter.SendData("send_ggsalias", Prime31.Json.encode(data), EvSendAliasCompleted);
        }
    }

    private void EvSendAliasCompleted(bool bSuccess, string json)
    {
        if (bSuccess == true)
        {
            PlayerPrefsWrapper.SetString("GC_Alias", PlayerAlias);
        }
    }

    /// <summary>
    /// Answers synchronously from Steam's persona data for each distinct non-empty ID; for example
    /// {"5", "", "5"} yields one entry. IDs must be decimal 64-bit numbers, since UInt64.Parse
    /// throws on anything else.
    /// </summary>
    public override void RetrieveAliases(string[] tPlayersID)
    {
        Dictionary<string, string> vAliases = new Dictionary<string, string>();
        for (int i = 0; i < tPlayersID.Length; i++)
        {
            if (string.IsNullOrEmpty(tPlayersID[i]) == false && vAliases.ContainsKey(tPlayersID[i]) == false)
            {
                // Steam IDs and aliases
                vAliases.Add(tPlayersID[i], SteamFriends.GetFriendPersonaName(new CSteamID(UInt64.Parse(tPlayersID[i]))));
            }
        }

        FireEventRetrieveAliasesSuccess(vAliases);
    }

    public override void RetrieveAliases(string[] tPlayersID, System.Action<bool, string> EventRetrieveAliasesCompleted)
    {
        Dictionary<string, string> vAliases = new Dictionary<string, string>();
        for (int i = 0; i < tPlayersID.Length; i++)
        {
            if (string.IsNullOrEmpty(tPlayersID[i]) == false && vAliases.ContainsKey(tPlayersID[i]) == false)
            {
                var convertedSteamID = new CSteamID(UInt64.Parse(tPlayersID[i]));
                // Names of immediate friends and of the local player are read at once with no
                // request.
                if (SteamFriends.HasFriend(convertedSteamID, EFriendFlags.k_EFriendFlagImmediate) || tPlayersID[i] == PlayerIdentifier)
                {
                    vAliases.Add(tPlayersID[i], SteamFriends.GetFriendPersonaName(convertedSteamID));
                }
                else
                {
                    // With true, RequestUserInformation asks for the name only. A false return
                    // means the data is already present, so the name is read now. A true return
                    // starts a download: that ID is left out of the JSON, and its name arrives
                    // later through EventRetrieveAliasCompleted.
                    if (!SteamFriends.RequestUserInformation(convertedSteamID, true))
                    {
                        vAliases.Add(tPlayersID[i], SteamFriends.GetFriendPersonaName(convertedSteamID));
                    }
                    else
                    {
                        Debug.Log("Downloading player alias -> " + tPlayersID[i]);
                    }
                }
            }
        }

        // Completion is always reported as success, with the names that were available immediately
        // encoded as JSON.
        EventRetrieveAliasesCompleted(true, Prime31.Json.encode(vAliases));
    }

    private void EvRetrieveUserInformationCompleted(PersonaStateChange_t userInfo)
    {
        // A single change can carry both the name flag and the avatar flag, so both checks run
        // independently.
        if ((userInfo.m_nChangeFlags & EPersonaChange.k_EPersonaChangeName) == EPersonaChange.k_EPersonaChangeName)
        {
            // Request user alias success
            if (EventRetrieveAliasCompleted != null)
            {
                EventRetrieveAliasCompleted(userInfo.m_ulSteamID.ToString(), SteamFriends.GetFriendPersonaName(new CSteamID(userInfo.m_ulSteamID)));
            }
        }
        
        if ((userInfo.m_nChangeFlags & EPersonaChange.k_EPersonaChangeAvatar) == EPersonaChange.k_EPersonaChangeAvatar)
        {
            // Request user avatar success
            int bufferLength = 135424;
            byte[] buffer = new byte[bufferLength];
            // When GetImageRGBA returns false, no texture is built and no avatar event is raised.
            if (SteamUtils.GetImageRGBA(SteamFriends.GetLargeFriendAvatar(new CSteamID(userInfo.m_ulSteamID)), buffer, bufferLength))
            {
                Texture2D img = new Texture2D(AVATAR_SIZE, AVATAR_SIZE, TextureFormat.RGBA32, false);
                img.LoadRawTextureData(buffer);
                img.Apply();

                if (EventRetrieveAvatarCompleted != null)
                {
                    EventRetrieveAvatarCompleted(userInfo.m_ulSteamID.ToString(), img);
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Returns a texture only when Steam already holds the avatar data; otherwise it returns null.
    /// Empty or non-numeric IDs also give null.
    /// </summary>
    public override Texture2D GetUserAvatar(string strUserID)
    {
        Texture2D res = null;

        if (string.IsNullOrEmpty(strUserID) == false)
        {
            UInt64 result = 0;
            if (UInt64.TryParse(strUserID, out result) == true)
            {
                CSteamID convertedSteamID = new CSteamID(result);
                // Short-circuit order means RequestUserInformation runs only for non-friends other
                // than the player. Its false return means the data is present; true starts a
                // download whose avatar arrives via EventRetrieveAvatarCompleted while this call
                // returns null.
                if (SteamFriends.HasFriend(convertedSteamID, EFriendFlags.k_EFriendFlagImmediate) || strUserID == PlayerIdentifier ||
                    !SteamFriends.RequestUserInformation(convertedSteamID, false))
                {
                    int bufferLength = 135424;
                    byte[] buffer = new byte[bufferLength];
                    if (SteamUtils.GetImageRGBA(SteamFriends.GetLargeFriendAvatar(convertedSteamID), buffer, bufferLength))
                    {
                        res = new Texture2D(AVATAR_SIZE, AVATAR_SIZE, TextureFormat.RGBA32, false);
                        res.LoadRawTextureData(buffer);
                        res.Apply();
                    }
                }
            }
        }

        return res;
    }
}
