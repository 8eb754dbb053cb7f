/*
 * Fetches friends' gameplay statistics from the server once the app-friends list arrives, keeps
 * them per user id, and builds a random player-versus-friend comparison (aliases, values, avatars,
 * title) or a news item for display. onGCLogin schedules DownloadFriendsStats, which posts the
 * friend ids through NetTransporter; EvGetStatsComplete parses the reply into friends_stats and
 * updates per-friend harvest values in PlayerPrefs. PrepareNextStatistics must run after that
 * reply has been parsed; it sets the static stats_friend and news, which isReady checks. The class
 * also uploads the player's own stats and increments, decrements or reads named server counters,
 * copying known poll counters into PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

public class HerokuStatistics : MonoBehaviour 
{	
	/// <summary>
	/// Keyed by user id; cleared at each download, filled by EvGetStatsComplete, and
	/// PrepareRandomFriend takes the player's own entry out of it into player_stats.
	/// </summary>
	private Dictionary<string,FriendStatistic> friends_stats = new Dictionary<string,FriendStatistic>(); 	
	/// <summary>
	/// DownloadFriendsStats does not reset this, so an entry moved here by an earlier
	/// PrepareRandomFriend stays set across downloads.
	/// </summary>
	private FriendStatistic player_stats = null;
	/// <summary>
	/// Friend picked for the current comparison; null when none is prepared, which isReady relies
	/// on.
	/// </summary>
	public static IDGameCenterWrapper.GCFriend stats_friend = null;
	public static cNewsData news = null;
	/// <summary>
	/// ValueL and AliasL describe the player and ValueR and AliasR the friend; PrepareNews also
	/// writes AliasL and AvatarL.
	/// </summary>
	public string AliasL;
	public string AliasR;
	public float ValueL;
	public float ValueR;
	public string Title;
	/// <summary>
	/// Both avatars hold pixel copies made by CloneTexture.
	/// </summary>
	public static Texture2D AvatarL;
	public static Texture2D AvatarR;
	public bool statsReady = false;
	[HideInInspector]
	public eStatsType type;
	private bool one_time_guard = false;
	private static Dictionary<string,int> dq = null; 
	private int requests = 0;
	
	/// <summary>
	/// Filled by DownloadFriendsStats; PrepareRandomFriend maps a chosen id back to its friend
	/// object through this list.
	/// </summary>
	List<IDGameCenterWrapper.GCFriend> neighbour_friends = new List<IDGameCenterWrapper.GCFriend>();
	List<String> friends = new List<String>();
	
	/// <summary>
	/// Set by GetRandomFriendText from the chosen stat key: SC gives stars, HR humans, UD kills,
	/// PL_S1..PL_S8 deaths.
	/// </summary>
	public enum eStatsType{
		kills=0,deaths,humans,stars
	} 
	
	#region singleton implementation
	private static HerokuStatistics _singleton = null;
	/// <summary>
	/// Creates a new GameObject with this component when no instance exists yet; Awake then assigns
	/// it, so the getter never returns null.
	/// </summary>
	public static HerokuStatistics singleton
	{
		get
		{
			if(_singleton == null)
			{				
				GameObject ko = new GameObject("#Heroku Statistics");
				_singleton = ko.AddComponent<HerokuStatistics>();
				return _singleton;
			}
			return _singleton;
		}
		set
		{
			_singleton = value;
		}
	}
	#endregion	

	private void Awake()
	{		
		// Any instance that wakes becomes the singleton, and DontDestroyOnLoad keeps it across
		// scene loads.
		singleton = this;
		DontDestroyOnLoad(gameObject);		
	}
			
		
	
	// Use this for initialization
	void Start () 
	{					
	}
	
	//-------------------------------------------------------------------------------------
	void OnEnable()
	{
		// Subscribing here and unsubscribing in OnDisable stops a disabled or destroyed instance
		// from receiving the event.
		FriendsManager.EventRetrieveAllAppFriendsCompleted += onGCLogin;
	}
	//-------------------------------------------------------------------------------------
	void OnDisable()
	{
		FriendsManager.EventRetrieveAllAppFriendsCompleted -= onGCLogin;
	}	

	void OnApplicationPause( bool pauseStatus )
	{
		// Re-reads server counters when the app resumes, not when it pauses.
		if(!pauseStatus)
		{
			CountersGet();
		}
	}



	private void onGCLogin( List<IDGameCenterWrapper.GCFriend> a)
	{
		// The list argument is ignored; after a 0.1 s delay DownloadFriendsStats reads the sorted
		// friend list itself.
		Invoke("DownloadFriendsStats",0.1f);
	}
	
	private void DownloadFriendsStats()
	{
		//prepare
		friends_stats.Clear();
		// Clearing both statics makes isReady false until PrepareNextStatistics runs again.
		stats_friend = null;
		news = null;

		// Returns early only when a social singleton exists and is logged out; with no singleton
		// the download and news fetch still go ahead.
		if( (IDSocial.singleton != null) && (!IDSocial.singleton.isLoggedIn()) )
		{			
			return;
		}
		
		neighbour_friends = TSingleton<FriendsManager>.singleton.GetSortedAllAppFriends();
		if( neighbour_friends.Count > 0 )
		{
			List<string> any_friends = new List<string>();
			
			for(int i=0;i!=neighbour_friends.Count;++i)
			{
				//create list
				any_friends.Add( neighbour_friends[i]._Id );
			}

			// The friend ids go out as a JSON array of strings, and the reply comes back to
			// EvGetStatsComplete.
			if( NetConfig.Statistics )
				NetTransporter.SendData( "get_stats", Json.encode( any_friends.ToArray() ), EvGetStatsComplete );
		}
		
		//start download news
		if( GameNews.singleton != null )
		{
			GameNews.singleton.DownloadNews();
		}
	}

	//-------------------------------------------------------------------------------------
	private void EvGetStatsComplete( bool ok , string data )
	{
		// On a failed request or undecodable JSON, friends_stats stays empty, since
		// DownloadFriendsStats cleared it.
		if( !ok ) return;
		string friend = null;
		List<System.Object> arr = null;
		try
		{
			arr = (List<System.Object>)Json.decode( data );
		}
		catch(Exception){ return;}
		FriendStatistic fs = null;
		// Each element holds "user" and "value", where "value" is itself a JSON string mapping
		// stat names to numbers; a user listed twice is merged into one entry, and values that do
		// not parse as int are skipped.
		foreach(JsonObject js in arr)
		{
			//user
			friend = ((Dictionary<string,System.Object>)js)["user"].ToString();
			//statistics
			if( friends_stats.ContainsKey( friend ) )
			{
				fs = friends_stats[ friend ];
			}
			else
			{
				fs = new FriendStatistic( friend );
				friends_stats.Add( friend ,fs );
			}
			Dictionary<string,System.Object> dictionary = Json.decode( ((Dictionary<string,System.Object>)js)["value"].ToString() ) as Dictionary<string,System.Object>;
			foreach( KeyValuePair<string,System.Object> pair in dictionary )
            {				
				string s_key = (string)pair.Key;
				int s_value = 0;
				bool parsed = int.TryParse(pair.Value.ToString() , out s_value );
				if( parsed ) fs.server_stats[s_key] = s_value;				
			}
			//compute harvested stars
			if( fs != null  )
			{
				// On first sight of a friend the current SC count is stored as a baseline; later
				// replies turn the growth since the last stored count into harvest percent, one
				// percent per 100 stars.
				string key = "SaveStarsCollected_" + friend;
				int now = fs.GetStat("SC");
				//initialize if first time
				if(!PlayerPrefsWrapper.HasKey(key))
				{//initizlizes save stars collected
					PlayerPrefsWrapper.SetInt(key,now);
				}
				else
				{
					// Example: stored 1200, now 1480, delta 280, rounded to 3 percent, so a
					// harvest of 40 becomes 43; negative deltas count as 0 and the harvest total
					// is capped at 100.
					int before = PlayerPrefsWrapper.GetInt(key,0);
					PlayerPrefsWrapper.SetInt(key,now);
					//calculate delta
					int delta = Mathf.Clamp(now - before,0,10000);
					//100percent equal to 10000 stars, so 1percent equals to 100 stars
					delta = Mathf.RoundToInt(delta*0.01f);		
					//set new harvest value											
					PlayerPrefsWrapper.SetInt( "harvest_"+friend,  Mathf.Clamp( PlayerPrefsWrapper.GetInt("harvest_"+friend,0)+delta,0,100) );					
				}
			}
		}
	}
	
	//-------------------------------------------------------------------------------------
	public int GetFriendStat(string friend_id , string stat_id )
	{
		// Returns 0 both for an unknown friend and for a missing stat, so callers cannot tell
		// these from a real zero.
		FriendStatistic fs = null;
		if(friends_stats.ContainsKey(friend_id))
			fs = (FriendStatistic)friends_stats[friend_id];
		if( fs == null) return 0;//not found
		return fs.GetStat(stat_id);
	}
	
	/// <summary>
	/// True when either a friend comparison or a news item is prepared.
	/// </summary>
	public bool isReady()
	{				
		if( stats_friend != null || news != null )
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Each step clears its own static before trying, so a failed step leaves that part empty.
	/// </summary>
	public void PrepareNextStatistics()
	{
		PrepareRandomFriend();
		PrepareNews();
	}
	//-------------------------------------------------------------------------------------	
	private bool PrepareRandomFriend()
	{
		// Removes the player's own entry, looked up by Game Center id and then by Facebook id, so
		// the player can never be picked as the friend.
		stats_friend = null;
		if( friends_stats.Count > 0 )
		{
			//find player own statistics
			if( TSingleton<IDGameCenterWrapper>.IsSingletonCreated && !string.IsNullOrEmpty( TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier ) )
			{
				if(friends_stats.ContainsKey(TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier))
				{
					player_stats = (FriendStatistic)friends_stats[ TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier ];
					friends_stats.Remove( TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier );
				}
			}
			
			if( TSingleton<IDFacebookWrapper>.singleton != null && TSingleton<IDFacebookWrapper>.singleton.PlayerID!=null && friends_stats.ContainsKey(TSingleton<IDFacebookWrapper>.singleton.PlayerID) )
			{
				player_stats = (FriendStatistic)friends_stats[ TSingleton<IDFacebookWrapper>.singleton.PlayerID ];
				friends_stats.Remove( TSingleton<IDFacebookWrapper>.singleton.PlayerID );
			}
			
			// Without the player's stats there is nothing to compare against.
			if(player_stats==null) return false;
			
			//pick random one, find one who stats we have
			List<string> list = new List<string>( friends_stats.Keys );			
			if( list.Count > 0 )
			{
				// Only one random id is tried; if it has no matching friend object the method
				// returns false without trying the others.
				int id = UnityEngine.Random.Range( 0, list.Count );
				for(int i=0;i!=neighbour_friends.Count;++i)
				{
					if( neighbour_friends[i]._Id == list[id] )
					{
						stats_friend = neighbour_friends[i];
						// This can still clear stats_friend when the two share no stats, and true
						// is returned anyway.
						GetRandomFriendText();
						return true;
					}
				}
			}			
		}
		return false;
	}
	
	//-------------------------------------------------------------------------------------	
	private bool PrepareNews()
	{
		// Needs the news uid to match an app friend; as this runs after PrepareRandomFriend, its
		// AliasL and AvatarL are the values left when both succeed.
		news = null;		
		if( GameNews.singleton == null )
		{
			return false;
		}
		news = GameNews.singleton.getNextNews();
		if( news==null ) return false;
		
		//let find friend
		IDGameCenterWrapper.GCFriend friend = TSingleton<FriendsManager>.singleton.GetAppFriend( news.uid );
		// news stays assigned here, so isReady still reports true.
		if(friend==null) return false;
					
		AvatarL = CloneTexture( friend._Avatar );
		AliasL = friend._Alias;							
		return true;
	}
	
	//-------------------------------------------------------------------------------------	
	private Texture2D CloneTexture(Texture2D src)
	{
		// Copies pixels into a new texture of the same size; a null source gives null.
		Texture2D clone = null;
		if( src != null )
		{
			clone = new Texture2D(src.width, src.height);			
			clone.SetPixels32(src.GetPixels32() );
			clone.Apply();
		}
		return clone;
	}

	//-------------------------------------------------------------------------------------	
	//-------------------------------------------------------------------------------------	
	private void GetRandomFriendText()
	{
		// Candidate keys are the player's stat names, minus GT, that the friend also has; stage
		// keys PL_S0..PL_S9 other than the selected stage are then dropped. Example: with stage 3
		// selected and shared keys SC, PL_S2, PL_S3, the candidates are SC and PL_S3.
		FriendStatistic fs_player = player_stats;
		FriendStatistic fs_friend = null;
		if(friends_stats.ContainsKey(stats_friend._Id))
			fs_friend = (FriendStatistic)friends_stats[stats_friend._Id];		
		
		//just in case
		if(fs_friend!=null && fs_player!=null)
		{			
			List<string> player_keys = fs_player.GetAvailableStats();
			List<string> friend_keys = fs_friend.GetAvailableStats();
			List<string> keys = new List<string>();
			
			//there could be radical build-in statistic the player hasnt got
			//skipt it
			if(player_keys.Contains("GT")) player_keys.Remove("GT");
			
			int len = player_keys.Count;			
			for(int i=0;i!=len;++i)
			{				
				if(friend_keys.Contains( player_keys[i] ) )
					keys.Add( player_keys[i] ) ;
				
			}
			
			int sel_cur_stage_id = GameSettings.SelectedStage;
			//remove unplayed stages than
			for(int i=0;i!=10;++i)
			{
				string key = "PL_S"+i.ToString();								
				if( i != sel_cur_stage_id && keys.Contains(key) ) 
					keys.Remove(key);		
			}
			
			
			//player and friend dont have stats in common?
			if( keys.Count == 0 ) 
			{ 
				// With no shared stats, the friend comparison is cancelled and isReady depends on
				// news alone.
				stats_friend = null;
				fs_friend = null; 
				return;
			}
			
			int key_index = UnityEngine.Random.Range(0 , keys.Count );
			string key_name = keys[ key_index ];//has to be valid
			
			int friend_stat = fs_friend.GetStat(key_name);
			int player_stat = fs_player.GetStat(key_name);
			// Raw values; the per-hour branches below may divide them.
			ValueL = player_stat;
			ValueR = friend_stat;

			AliasL = IDSocial.singleton.Alias();
			AliasR = stats_friend._Alias;
			TSingleton<FriendsManager>.singleton.LoadAvatar(stats_friend);
			// Both avatars are cloned so the stored textures are separate from their sources.
			AvatarL = CloneTexture( IDSocial.singleton.Avatar() );
			AvatarR = CloneTexture( TSingleton<IDGameCenterWrapper>.singleton.GetUserAvatar( stats_friend._Id ) );
			
			// Hours of play for player and friend, used as divisors in the per-hour titles.
			float cX = 1;
			float cY = 1;
			
			// When the friend's value is 0, or the key is not handled below (such as PL_S9), Title
			// and type keep their earlier values.
			if( friend_stat > 0 )
			{
				switch( key_name )
				{
				default: break;
				case "SC" ://stars collected
				{
					if( UnityEngine.Random.value > 0.5f )
					{
						Title = TSingleton<LocalizationManager>.singleton.GetText("ID_STATS_STARS_COLLECTED");				
					}
					else
					{
						Title = TSingleton<LocalizationManager>.singleton.GetText("ID_STATS_STARSPERHOUR");
						
						// GT is divided by 3600 and rounded to whole hours, at least 1. Example:
						// GT 7200 gives 2 hours, so 500 stars become 250 per hour; GT 1000 rounds
						// to 0, becomes 1, and the value stays unchanged.
						cX = Mathf.RoundToInt( fs_player.GetStat("GT") / 60.0f / 60.0f );
						cY = Mathf.RoundToInt( fs_friend.GetStat("GT") / 60.0f / 60.0f );
						cX = Mathf.Max(cX,1);
						cY = Mathf.Max(cY,1);

						ValueL = Mathf.RoundToInt( ValueL / cX );
						ValueR = Mathf.RoundToInt( ValueR / cY );
					}
					type = eStatsType.stars;
					break;
				}
				case "HR" ://humans rescued
				{
					Title = TSingleton<LocalizationManager>.singleton.GetText("ID_STATS_HUMAN_RESCUED");
					type = eStatsType.humans;
					break;
				}
				case "UD" ://uints destructed
				{
					if( UnityEngine.Random.value > 0.5f )
					{
						Title = TSingleton<LocalizationManager>.singleton.GetText("ID_STATS_UNITS_DESTROYED");
					}
					else
					{
						Title = TSingleton<LocalizationManager>.singleton.GetText("ID_STATS_UNITSPERHOUR");
						
						cX = Mathf.RoundToInt( fs_player.GetStat("GT") / 60.0f / 60.0f );
						cY = Mathf.RoundToInt( fs_friend.GetStat("GT") / 60.0f / 60.0f );
						cX = Mathf.Max(cX,1);
						cY = Mathf.Max(cY,1);

						ValueL = Mathf.RoundToInt( ValueL / cX );
						ValueR = Mathf.RoundToInt( ValueR / cY );
					}
					type = eStatsType.kills;
					break;
				}					
				case "PL_S1": case "PL_S2": case "PL_S3": case "PL_S4":
				case "PL_S5": case "PL_S6": case "PL_S7": case "PL_S8":
				{
					// The stage number taken from the key, e.g. "5" from PL_S5, fills the
					// localized format; a missing text gives an empty title.
					string stage = key_name.Replace("PL_S","");					
					string refstr = TSingleton<LocalizationManager>.singleton.GetText( "ID_STATS_DEATHS_STAGE");
					if( string.IsNullOrEmpty(refstr )==false )
					{
						Title = string.Format( refstr , stage ) ;
					}
					else
					{
						Title = string.Empty;
					}					
					type = eStatsType.deaths;
					break;
				}
				}
			}
		}//if 
	}	
	//-------------------------------------------------------------------------------------	
	private static int Object2Int(object o)
	{
		// Any value whose text is not an int yields 0.
		int v = 0;
		bool ok = int.TryParse( o.ToString() , out v );
		if( ok) return v;
		return 0;
	}
	//-------------------------------------------------------------------------------------
	public void SendStats(string data)
	{		
		// Uploads only for a logged-in player with statistics enabled; the reply is not handled.
		if( (IDSocial.singleton != null)&&(IDSocial.singleton.isLoggedIn()) )
		{
			Hashtable h = new Hashtable();
			h.Add("uid",IDSocial.singleton.ID());
			h.Add("stats",data);			
			if( NetConfig.Statistics )
				NetTransporter.SendData( "send_stats",Json.encode(h) , null ) ;

		}
	}	
	//-------------------------------------------------------------------------------------
	public static void CounterInc(string name)
	{		
		// Fire-and-forget, and skipped entirely when counters are disabled.
		if(!NetConfig.Counters) return;	
		
		Hashtable h = new Hashtable();
		h.Add("id",name);		
		NetTransporter.SendData( "counter_inc",Json.encode(h), null ) ;
    }
	//-------------------------------------------------------------------------------------
	public static void CounterDec(string name)
	{
		if(!NetConfig.Counters) return;		
		
		Hashtable h = new Hashtable();
		h.Add("id",name);		
		NetTransporter.SendData( "counter_dec",Json.encode(h), null ) ;
	}
	//-------------------------------------------------------------------------------------
	public void CounterGet(string name)
	{
		if(!NetConfig.Counters) return;
		
		Hashtable h = new Hashtable();
		h.Add("id",name);		
		// CounterGet and CountersGet share onCounterRecived.
		NetTransporter.SendData( "counter_get",Json.encode(h), onCounterRecived ) ;
    }

	public void CountersGet()
	{
		if(!NetConfig.Counters) return;
		// Requests every counter, so the payload is empty.
		NetTransporter.SendData( "counters_get",string.Empty, onCounterRecived ) ;
	}

	private void onCounterRecived(bool ok, string data)
	{
		if(!ok) return;		
		
		try{
			// Expects an array of objects with "id" and "val"; only the listed poll ids are copied
			// to PlayerPrefs under the id without its "counter:" prefix, and other ids are
			// ignored. Any exception, such as a missing "id", abandons the remaining items.
			JsonArray json = Json.decode<JsonArray>( data );
			if(json!=null)
			{
				for(int i = 0 ; i != json.Count ; ++i )
				{
					Dictionary<string, string> item = null;
					item = Json.decode<Dictionary<string,string>>( json[i].ToString() );
					if(item!=null)
					{
						if(item["id"]=="counter:poll_iap_yes")
						{
							PlayerPrefsWrapper.SetString("poll_iap_yes",item["val"]);
						}

						if(item["id"]=="counter:poll_iap_no")
						{
							PlayerPrefsWrapper.SetString("poll_iap_no",item["val"]);
						}

						if(item["id"]=="counter:poll_level6")
						{
							PlayerPrefsWrapper.SetString("poll_level6",item["val"]);
						}
						if(item["id"]=="counter:poll_level7")
						{
							PlayerPrefsWrapper.SetString("poll_level7",item["val"]);
						}

						if(item["id"]=="counter:poll_level8")
						{
							PlayerPrefsWrapper.SetString("poll_level8",item["val"]);
						}

						if(item["id"]=="counter:poll_level9")
						{
							PlayerPrefsWrapper.SetString("poll_level9",item["val"]);
						}

						if(item["id"]=="counter:poll_level10")
						{
							PlayerPrefsWrapper.SetString("poll_level10",item["val"]);
						}

						if(item["id"]=="counter:poll_level11")
						{
							PlayerPrefsWrapper.SetString("poll_level11",item["val"]);
						}

						if(item["id"]=="counter:poll_level12")
						{
							PlayerPrefsWrapper.SetString("poll_level12",item["val"]);
						}
							
						
					}
				}
			}
		}
		catch( Exception ){ }				
	}

	//-------------------------------------------------------------------------------------	
	//-------------------------------------------------------------------------------------	
	//-------------------------------------------------------------------------------------	
	//-------------------------------------------------------------------------------------	
	public class FriendStatistic
	{
		private	string id;
		public Dictionary<string,int> server_stats = new Dictionary<string, int>();

		public FriendStatistic() {}

		public FriendStatistic(string user_id)
		{
			id = user_id;				
		}
		
		
		/// <summary>
		/// Returns a copy of the keys, so GetRandomFriendText can remove GT without altering the
		/// stored stats.
		/// </summary>
		public List<string> GetAvailableStats()
		{
			if( server_stats != null)
			{
				return new List<string>(server_stats.Keys);
			}
			return null;
		}
		
		//loader needs
		public void SetStat(string key, int value)
		{
			server_stats[key] = value;
		}

		/// <summary>
		/// A missing key gives 0.
		/// </summary>
		public int GetStat(string key)
		{
			if( server_stats != null)
			{
				if( server_stats.ContainsKey(key) )
				{
					 int i = (int)server_stats[key];
					return i;
				}
			}
			return 0;
		}
	}	
}
