/*
 * Singleton that keeps a local player, a friend list and avatar textures behind a Facebook-style
 * API, and fires static events for login, scores, leaderboards and avatars. Logging in reads
 * friends from a semicolon-separated file under the data folder and builds the player from the
 * device name. It then sets a static logged-in flag and fires the success event, first granting a
 * one-time star reward when the stored flag is unset. Score and leaderboard requests act only
 * after login and answer at once from memory, while score JSON responses are matched against the
 * loaded friends. Avatars are fetched by coroutine, stored on the friend, cached in memory and
 * written to the persistent data folder, and those files are the fallback when a later download
 * fails.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

	/// <summary>
	/// Friends are keyed by player id in m_vFriends, the same key used by the avatar cache, the
	/// avatar file names and the score rows.
	/// </summary>
	public class IDFacebookWrapper : TSingleton<IDFacebookWrapper> {
		
		///////////////////////////////////////////////////////////////////////////////////////////////
		// START SAHRED CROSS PLATFORM**
		protected const string FB_APP_ID = "[Removed] - FACEBOOK APP ID";
		public const string ICON_URL = "http://www.example-game.example/fbicon.png";
		protected bool m_bDownloadAppFriendsAfterLogInSuccess = false;
		protected bool m_bRetrievingPlayerScore = false;
       /// <summary>
       /// Set in Awake to an Avatars folder under persistent data, and each downloaded avatar is
       /// saved there as the player id with a .jpg extension.
       /// </summary>
       private string m_strAvatarsPath = "";
       protected IDGameCenterWrapper.GCFriend m_Player = new IDGameCenterWrapper.GCFriend();
		/// <summary>
		/// Friends by id, replaced as a whole on each login and updated in place by score responses
		/// and avatar downloads.
		/// </summary>
		protected Dictionary<string, IDGameCenterWrapper.GCFriend> m_vFriends = new Dictionary<string, IDGameCenterWrapper.GCFriend>();
		protected string m_strDownloadAppFriendsAfterLogInSuccessLeaderboard = string.Empty;
       /// <summary>
       /// In-memory avatar cache by player id, filled only by DownloadAvatar and emptied by
       /// ClearAvatars.
       /// </summary>
       protected Dictionary<string, Texture2D> m_vPlayersAvatars = new Dictionary<string, Texture2D>();
		
		// END SAHRED CROSS PLATFORM**
		///////////////////////////////////////////////////////////////////////////////////////////////
		///////////////////////////////////////////////////////////////////////////////////////////////
		/////// EVENTS
		public static event Action<string> EventRetrievePlayersDataFailed;
		/// <summary>
		/// These events are static, so handlers stay attached across instances until subscribers
		/// remove them.
		/// </summary>
		public static event Action<Dictionary<string, IDGameCenterWrapper.GCFriend>> EventRetrievePlayersDataSuccess;
		public static event Action<string, Texture2D> EventAvatarLoaded;
		public static event Action<Dictionary<string, IDGameCenterWrapper.GCFriend>> EventLeaderboardLoadedSuccess;
		public static event Action<string> EventLeaderboardLoadedFailed;
		public static event Action EventReportScoreCompleted;
		public static event Action<string> EventReportScoreFailed;
		public static event Action EventLoginSuccess;
		public static event Action<string> EventLogInFailed;
		public static event Action EventLoggedForTheFirstTime;


		/// <summary>
		/// Shares the LoggedToFb pref with the first-login check, so setting this false lets the
		/// next login grant the star reward again.
		/// </summary>
		public static bool HasLoggedToFB {
			 get { return PlayerPrefsWrapper.GetIntSecure("LoggedToFb", 0) > 0; }

			 set { PlayerPrefsWrapper.SetIntSecure("LoggedToFb", value ? 1 : 0); }
		}

		///////////////////////////////////////////////////////////////////////////////////////////////
		///////////////////////////////////////////////////////////////////////////////////////////////
		// PROPERTIES

		public int _FacebookLogInBonus = 200;
		/// <summary>
		/// Starts at -1, so any reported score, including 0, becomes the first best score.
		/// </summary>
		public int BestScore => m_nBestScore;
		public string PlayerID => m_Player != null ? m_Player._Id : string.Empty;
		public string PlayerName => m_Player != null ? m_Player._Alias : string.Empty;
		public Texture2D PlayerFbAvatar => m_Player != null ? m_Player._Avatar : null;
		public IDGameCenterWrapper.GCFriend LocalPlayer => m_Player;
		/// <summary>
		/// The flag is static, so every instance reports the same login state.
		/// </summary>
		public static bool IsLoggedIn => m_bLoggedIn;
		public int NumFriends => m_vFriends.Count;
		/// <summary>
		/// Returns a new dictionary holding the same friend objects, so adding or removing keys
		/// leaves the wrapper untouched, but edits to a friend are shared.
		/// </summary>
		public Dictionary<string, IDGameCenterWrapper.GCFriend> GetFriends() {
			return new Dictionary<string, IDGameCenterWrapper.GCFriend>(m_vFriends);
		}

  /* ********************************************************************************************** */
  /* ************************ UNITY PIPELINE ****************************************************** */
  /* ********************************************************************************************** */
	protected override void Awake()
		{
			base.Awake();
			
       m_strAvatarsPath = Application.persistentDataPath + "/Avatars";
       try
       {
           // A failure to create the folder is only logged, and later avatar saves to this folder
           // then fail and log on their own.
           if(!Directory.Exists(m_strAvatarsPath))
           {
               Directory.CreateDirectory(m_strAvatarsPath);
           }
       }
       catch(System.Exception e)
       {
           Debug.LogWarning("Nie udalo sie utworzyc katalogu " + m_strAvatarsPath + "\n" + e.Message);         
       }				
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

  /* ********************************************************************************************** */
  /* ************************ FACEBOOK LOGIN ****************************************************** */
  /* ********************************************************************************************** */

       private static bool m_bLoggedIn = false;
       protected virtual void LoginSuccess()
       {
           // The flag is set before the friend file is read, so an exception from
           // LoadUsersFromFile leaves it set without firing the success event.
           m_bLoggedIn = true;
           m_vFriends = new Dictionary<string, IDGameCenterWrapper.GCFriend>(LoadUsersFromFile("FacebookLeaderboard.txt"));
           // Id and alias come from the device name; a device named Laptop gives the id
           // FB_ID_Laptop and the alias Laptop.
           m_Player._Id = "FB_ID_" + SystemInfo.deviceName;
           m_Player._Alias = SystemInfo.deviceName;
           // The avatar path requests a 128x128 picture for that id, and DownloadAvatar uses it.
           m_Player._AvatarPath = "http://graph.facebook.com/" + m_Player._Id + "/picture?width=128&height=128";
           
           FireEventLoginSuccess();           
       }
		
       protected virtual void LoginFailed(P31Error error)
       {
       }
       
       protected virtual void ReauthSuccess()
       {
			Debug.Log(" *** Facebook >> ReauthSuccess ***  permissionIsValid: ");
           // CheckPermissions returns true in this class, so a successful reauth always goes on to
           // GetPlayerData unless a subclass overrides either method.
           if(CheckPermissions(false))
           {
               GetPlayerData();
           }   
       }
       
       protected virtual void ReauthFailed(P31Error error)
       {
			Debug.Log(" *** Facebook >> ReauthFailed ***  permissionIsValid: ");

           FireEventLoginFailed("ReauthFailed");
       }

  /* ********************************************************************************************** */
  /* ************************ EVENT FIRES ********************************************************* */
  /* ********************************************************************************************** */
       protected void FireEventLoginSuccess()
       {
           // The pref is read before the success event fires, so on the first login the star
           // reward and the first-time event come ahead of EventLoginSuccess.
           if(PlayerPrefsWrapper.GetIntSecure("LoggedToFb", 0) == 0)	// FIRST LOG IN  -- thanks for loggin!
           {
               EvLoggedToFbForTheFirstTime(); 
           }                
           
           if(EventLoginSuccess != null)
			   EventLoginSuccess();                
       }
       
       protected void EvLogInFailed(string strError)
       {
        FireEventLoginFailed(strError);
       }
       
       protected void FireEventLoginFailed(string strError)
       {
           if(EventLogInFailed != null)
			   EventLogInFailed(strError);
       }
       
  /* ********************************************************************************************** */
  /* ************************ PUBLIC METHODS ****************************************************** */
  /* ********************************************************************************************** */
       public virtual void Login()
       {
           // Login completes synchronously, so EventLoginSuccess has already fired when this
           // returns.
           LoginSuccess();
       }
       
       public virtual void Logout()
       {
           m_bLoggedIn = false;
       }

       /// <summary>
       /// Returns true whatever requestIfNeeded is, and overrides decide the real check.
       /// </summary>
       public virtual bool CheckPermissions(bool requestIfNeeded = true)
       {
         return true;
       }

  /* ********************************************************************************************** */
  /* ************************ REPORT SCORE ******************************************************** */
  /* ********************************************************************************************** */

       protected int m_nBestScore = -1;
       public virtual void ReportScore(int nScore, string strLeaderboardID)
       {
           if(!IsLoggedIn)
               return;
    
           if(!CheckPermissions(true))
           {
               return;
           }
           
           // Only a higher score replaces the best: from -1, reporting 0 gives 0, then 500 gives
           // 500, then 300 leaves 500.
           if(nScore > BestScore)
               m_nBestScore = nScore;
           
           // Reports success right after the best-score update, and the leaderboard id plays no
           // part.
           EvReportScoreCompleted(true, "Editor");
       }
       
   		protected void EvReportScoreCompleted(bool bResult, string strData)
   		{
			// Success and failure go to different events, and the failure event carries a fixed
			// message rather than strData.
			if(bResult) {
				if(EventReportScoreCompleted != null) {
					EventReportScoreCompleted();
				}
			}
			else {
				if(EventReportScoreFailed != null) {
					EventReportScoreFailed("Facebook >> EventReportScoreFailed");
				}
			}

   		}		
		
  /* ********************************************************************************************** */
	/* ***************** LOAD PLAYER DATA ********************************************* */
	/* ********************************************************************************************** */

		public virtual void GetPlayerData() {
		}

		// Load the app friends and his scores
		public virtual void RetrieveAppFriends(string strLeaderboardID)
   		{
       		if(!IsLoggedIn) {
				return;
			}

			// Answers at once with a copy of every loaded friend; the leaderboard id does not
			// filter them, and nothing fires while logged out.
			if(EventLeaderboardLoadedSuccess != null)
				EventLeaderboardLoadedSuccess(new Dictionary<string, IDGameCenterWrapper.GCFriend>(m_vFriends));
   		}
   		
   		 /// <summary>
   		 /// Routes a score response by its success flag, and on failure the failed event still gets
   		 /// a fixed message instead of the text.
   		 /// </summary>
   		 protected void EvRetrieveFBScoresCompleted(bool bSuccess, string jSon) {
            if(bSuccess) {
		 		EvRetrieveFBScoreSuccess(jSon);
   		 	}
   		 	else {
				EvRetrieveFBScoresFailed(jSon);
   		 	}
   		 }        
		/// <summary>
		/// Expects a JSON array whose rows each carry an id and a val field.
		/// </summary>
		protected void EvRetrieveFBScoreSuccess(string jSon)
		{
			JsonArray arrRsp = null;
			try 
			{
				arrRsp = (JsonArray)Prime31.Json.decode(jSon);
			} 
			catch(Exception e) 
			{
				arrRsp = null;
				Debug.LogError("DialogTurnamentFriendsToBeat -> EvRetrieveTournamentScoreSuccess -> jsonDecode -> Failed " + e.Message);
			}
			
			// An undecodable response is logged and dropped, and neither leaderboard event fires.
			if(arrRsp == null)
			{
				return;
			}
			
			var friends = new Dictionary<string, IDGameCenterWrapper.GCFriend>();

			foreach (var row in arrRsp as List<object>) 
			{
				JsonObject objRow = null;
				try 
				{
					// Each row is turned back into text and decoded again as an object, and a row
					// that fails is logged and skipped.
					objRow = (JsonObject)Prime31.Json.decode(row.ToString());
				} 
				catch(Exception e) 
				{
					objRow = null;
					Debug.LogError("DialogTurnamentFriendsToBeat -> EvRetrieveTournamentScoreSuccess -> jsonDecode -> Failed " + e.Message);
				}
		
				if(objRow == null)
				{
					continue;
				}
				
		       string FriendID = objRow["id"].ToString();
		       Int32 FriendValue;  
		       bool bA = !string.IsNullOrEmpty(FriendID);
		       bool bB = Int32.TryParse(objRow["val"].ToString(), out FriendValue);
				
		       // A row counts only with a non-empty id, an integer val and a matching loaded
		       // friend: id 42 with val 1500 sets friend 42's _Value to 1500 and adds it, while an
		       // unknown id is ignored. A repeated id in one response makes Add throw.
		       if(bA && bB && m_vFriends.ContainsKey(FriendID))
		       {
		           m_vFriends[FriendID]._Value = FriendValue;
		           friends.Add(FriendID, m_vFriends[FriendID]);
		       }
			}

       // Listeners get only the matched friends, and these are the same objects held in
       // m_vFriends.
       if(EventLeaderboardLoadedSuccess != null) {
				EventLeaderboardLoadedSuccess(friends);
			}
		}     

		protected void EvRetrieveFBScoresFailed(string strError) {
			if(EventLeaderboardLoadedFailed != null) {
        		EventLeaderboardLoadedFailed("EvRetrieveFBScoresFailed");
			}
		}
		
   /// <summary>
   /// Starts a download without checking the memory cache, unlike LoadAvatar(string, string).
   /// </summary>
   public void Precache(IDGameCenterWrapper.GCFriend cFbFriend)
   {
       StartCoroutine(	DownloadAvatar(cFbFriend._Id, cFbFriend._AvatarPath));       
   }
   
   public void LoadAvatar(IDGameCenterWrapper.GCFriend cFbFriend)
   {
       StartCoroutine(	DownloadAvatar(cFbFriend._Id, cFbFriend._AvatarPath));
   }   
   
   /// <summary>
   /// Each friend goes through the overload that checks the cache.
   /// </summary>
   public void LoadAvatar(IDGameCenterWrapper.GCFriend[] cFbFriends)
   {
       for(int i = 0; i < cFbFriends.Length; ++i)
       {
           LoadAvatar(cFbFriends[i]._Id, cFbFriends[i]._AvatarPath);
       }
   }     
	
   public void LoadAvatar(string strPlayerID, string strAvatarPath)
   {
       // An empty id or path does nothing and fires no event.
       if(!string.IsNullOrEmpty(strAvatarPath) && !string.IsNullOrEmpty(strPlayerID))
       {
           // A cache miss starts a download that fires the event later, while a hit fires it at
           // once inside this call.
           if(!m_vPlayersAvatars.ContainsKey(strPlayerID))
           {
               StartCoroutine(	DownloadAvatar(strPlayerID, strAvatarPath));           
               return;
           }
           
           FireEventLoadUserAvatarSuccess(strPlayerID, m_vPlayersAvatars[strPlayerID]);                                         
       }   
   }
	
		
   public Texture2D LoadUserAvatar(string strImagePath) {
        Texture2D loadTexture = null;
       if (!string.IsNullOrEmpty(strImagePath) && File.Exists(strImagePath)) {
           try
           {
               byte[] bytes = File.ReadAllBytes(strImagePath);
               if (bytes != null) {
                   // The 128x128 size is only a starting point, since LoadImage resizes the
                   // texture to the decoded image.
                   loadTexture = new Texture2D (128, 128, TextureFormat.RGB24, false);
                   loadTexture.LoadImage (bytes);
                }
              
              // Check for placeholder
              if(loadTexture != null && loadTexture.width < 64) {
                Destroy(loadTexture);
                loadTexture = null;
              }
           }
           catch(System.Exception e)
           {
               Debug.LogWarning ("Nie udalo sie zaladowac zdjecie gracza " + strImagePath + "\n" + e.Message);
               // A read or decode error is logged and gives null, the same result as a missing
               // file.
               return null;
           }
        }
        return loadTexture;
    }   
   
   protected IEnumerator	DownloadAvatar(string strPlayerID, string strAvatarPath)
    {
        WWW www = new WWW(strAvatarPath);
        yield return www;
        
        float elapsedTime = 0.0f;

        // Yielding the request already waits for it, and this loop waits further only while it is
        // still not done, for up to about 4 seconds of frame time.
        while(!www.isDone)  
        { 
            elapsedTime += Time.deltaTime;
            if (elapsedTime >= 4.0f) 
            {
                break;
            }
            yield return null;
        }
       

    	Texture2D textAvatar = null;

        // A downloaded texture is used only for ids already in m_vFriends, and other ids get
        // neither a texture nor an event.
        if(string.IsNullOrEmpty(www.error) && www.texture && !string.IsNullOrEmpty(strPlayerID) && m_vFriends.ContainsKey(strPlayerID))
        {
            textAvatar = www.texture;
            m_vFriends[strPlayerID]._Avatar = textAvatar;

            // The raw downloaded bytes overwrite any earlier file for this id, and the storage
            // path is recorded on the friend before the write, so it is set even if the write
            // fails.
            var image_path = m_strAvatarsPath + "/" + strPlayerID + ".jpg";
            try
            {
                m_vFriends[strPlayerID]._AvartarStoragePath = image_path;
                File.WriteAllBytes(image_path, www.bytes);
            }
            catch(System.Exception e)
            {
                Debug.LogWarning("Nie udalo sie zapisac zdjecie gracza " + image_path + "\n" + e.Message);
            }
        }
        else if(!string.IsNullOrEmpty(strPlayerID) && m_vFriends.ContainsKey(strPlayerID))
        {
            // If the download fails, the file saved by an earlier download is loaded; that texture
            // goes into the cache but not onto the friend's _Avatar.
            textAvatar = LoadUserAvatar(m_strAvatarsPath + "/" + strPlayerID + ".jpg");
        }
        
        // Did we load the avatar?
        if(textAvatar != null)
        {
            // A later load for the same id replaces the cached texture.
            if(!m_vPlayersAvatars.ContainsKey(strPlayerID))
            {
                m_vPlayersAvatars.Add(strPlayerID, textAvatar);
            }
            else
            {
                m_vPlayersAvatars[strPlayerID] = textAvatar;
            }
            

            // The event fires only when a download or a saved file produced a texture.
            FireEventLoadUserAvatarSuccess(strPlayerID, textAvatar);            
        }        
    } 
    
    private void FireEventLoadUserAvatarSuccess(string strPlayerID, Texture2D avatarTexture)
    {
        if(EventAvatarLoaded != null)
        {
            EventAvatarLoaded(strPlayerID, avatarTexture);
        }       
    }

     public Dictionary<string, IDGameCenterWrapper.GCFriend> GetAppFbFriends()
     {
         return new Dictionary<string, IDGameCenterWrapper.GCFriend>(m_vFriends);
     }
   
   /// <summary>
   /// Grants 250 stars to the save and to the statistics, then sets the flag so
   /// FireEventLoginSuccess skips this on later logins.
   /// </summary>
   protected void EvLoggedToFbForTheFirstTime()
   {
       int nStars = 250;
       
           // Award the stars
       SaveGame.CurrentNumCollectedStars += nStars;

           // Increase the stats
       GameStatistics.StarsTotalCollected += nStars;      

       PlayerPrefsWrapper.SetIntSecure("LoggedToFb", 1);
       if(EventLoggedForTheFirstTime != null) {
           EventLoggedForTheFirstTime();
       }        
   }
   
    public void  ClearAvatars()
    {
        m_vPlayersAvatars.Clear();
        // Clears the cache and destroys the textures held by friends, while the files on disk stay
        // for the fallback load.
        foreach(KeyValuePair<string, IDGameCenterWrapper.GCFriend> entry in m_vFriends)
        {
            if(entry.Value._Avatar)
            {
                Destroy(entry.Value._Avatar);
                entry.Value._Avatar = null;
            } 
        }        
    }

    public void RetrievePlayersData(string[] tPlayersId)
    {

    }
   
   private Dictionary<string, IDGameCenterWrapper.GCFriend> LoadUsersFromFile(string strFileName)
   {
       var vLoadedUsers = new Dictionary<string, IDGameCenterWrapper.GCFriend>();
        // Each non-blank line is read as id;alias;int;int from the debug folder under the data
        // path. Fewer than four fields, a non-integer third or fourth field, or a repeated id
        // throws, and the exception propagates out of LoginSuccess.
        string[] strLine = Util.ReadAllLines(Application.dataPath + "/#DebugStuff/" + strFileName);
        foreach(string ln in strLine) {
            if(ln.Length > 0) {
                string[] tData = ln.Split(';');
                vLoadedUsers.Add(tData[0], new IDGameCenterWrapper.GCFriend(true, tData[0], tData[1], string.Empty, int.Parse(tData[2]), int.Parse(tData[3])));
            }
        }
        
        return vLoadedUsers;       
   }

     public virtual bool HasToken {
         get { return false; }
     }

	} // End Of Class IDFacebookWrapper
