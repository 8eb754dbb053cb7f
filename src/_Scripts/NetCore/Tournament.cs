/*
 * Tracks tournament timing from the server. RefreshServerData runs on login, on config refresh, at
 * start and on pause, and requests "get_tournament_timers_steam". OnServerData parses the server
 * times and stamps the local clock. getTimeSpan projects server time forward to decide whether a
 * tournament is running and how long until the next change.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class Tournament : MonoBehaviour
{
	//-----------------------------------
	public static System.Action EventTournamentStatusChanged;
	public static Tournament singleton;
	[HideInInspector]
	public bool isDownloading;
	[HideInInspector]
	public bool isReady;

	[HideInInspector]
	public bool isUpgradeNeeded;
	DateTime now;
	DateTime start;
	DateTime end;

	DateTime endprev;
	DateTime startnext;
	string config;
	DateTime local_now;
	/// <summary>
	/// -1 until first computed; after that, 1 while a tournament runs and 0 otherwise.
	/// </summary>
	int _isTournamentActive = -1;


	public static event Action<bool> EventServerDataCompleted;
	int isTournamentActive
	{
		get{ return _isTournamentActive;}
		set{
			// Fires the status event only on a real change, so repeated getTimeSpan calls stay
			// quiet.
			if (_isTournamentActive != value) {
				_isTournamentActive = value;
				if (EventTournamentStatusChanged != null)
					EventTournamentStatusChanged();
			}
		}
	}
	int leaderboard_id = -1;
	public int _DebugScore;
	public string _DebugLeaderboard = "t2ournamentSTEAM:1";
	public string _DebugFriend = "ID_TESTPLAYER";
	[ContextMenu("Report Debug Score")]
	public void DebugReport()
	{
		IDLeaderboards.DEBUGreportScore(_DebugScore,_DebugLeaderboard + ":GLOB",_DebugFriend);
		IDLeaderboards.DEBUGreportScoreRegional(_DebugScore,_DebugLeaderboard + ":" ,_DebugFriend);
	}
	#region UNITY CALLS
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		singleton = this;
		IDGameCenterWrapper.EventLogInSuccess  += EvLogInToGCSuccess;
		NetConfig.EventRefreshedConfig += EvRefreshConfigCompleted;
	}

	void EvRefreshConfigCompleted ()
	{
		RefreshServerData();
	}
	
	// Use this for initialization
	void Start()
	{

		if (TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn && NetConfig.Tournaments)
		{
			RefreshServerData();
		}
	}
	
	void OnDestroy()
	{
		IDGameCenterWrapper.EventLogInSuccess  -= EvLogInToGCSuccess;
		NetConfig.EventRefreshedConfig -= EvRefreshConfigCompleted;
	}
	
	//-----------------------------------
	void OnEnable()
	{
	}
	
	//-----------------------------------
	void OnDisable()
	{
	}
	
	//-----------------------------------
	private void OnApplicationPause(bool bPause)
	{
		if ( bPause )
		{
			if (singleton != null)
				RefreshServerData();
		}
	}
	#endregion
	
	
	
	#region Events
	public void RefreshServerData() 
	{
		isReady = false;
		isDownloading = true;

		// No request is sent when tournaments are disabled, so isDownloading stays true until a
		// later call gets a reply.
		if(NetConfig.Tournaments)
			NetTransporter.SendData("get_tournament_timers_steam","",OnServerData);
	}
	
	
	
	private void OnServerData(bool result,string data)
	{
		isUpgradeNeeded = false;
		isDownloading = false;
		
		//if the game was updated on the server -> the old client will get this output - NO tournament support in client old version!
		if (data == "upgrade") 
		{
			isUpgradeNeeded = true;
			isReady = false;
			return;
		}
		
		if (!result) return; // something going wrong
		if (data == null) return;
		Dictionary<string,string> ret = null;
		try {
			ret = Prime31.Json.decode<Dictionary<string,string>>(data);
		}catch (Exception e) {
		}
		
		if (ret == null) return;
		
		try {
			
			// Each field is required: a missing key throws into the catch and a bad date returns,
			// both before the event fires.
			if (!DateTime.TryParse(ret["start"], out start)) return;
			if (!DateTime.TryParse(ret["end"], out end)) return;
			
			if (!DateTime.TryParse(ret["now"],out now)) return;
			if (!DateTime.TryParse(ret["endprev"],out endprev)) return;
			if (!DateTime.TryParse(ret["startnext"],out startnext)) return;
			
			if (ret.ContainsKey("config"))
				config = ret["config"];
		}catch (Exception e) {
			return;
		}
		getTimeSpan();
		// Stamps the local clock so later calls add DateTime.Now - local_now to the server's
		// "now".
		local_now = System.DateTime.Now;


		TimeSpan tt = getTimeSpan();
		if (tt.TotalSeconds > 0)

		{
			isReady = true;
			

		}else
		{
			isReady = false;
		}

		if (EventServerDataCompleted != null)
					EventServerDataCompleted(isReady);

	}

	public TimeSpan getTotalTimeSpan()
	{
			
		TimeSpan plus = new TimeSpan();

		plus = DateTime.Now - local_now;
		DateTime rnow = now.Add(plus);

		TimeSpan left = new TimeSpan();
		left  = startnext - end;

		// Inside the window this returns the tournament's length; otherwise it returns the gap
		// from the previous end to the coming start.
		if (rnow > start && rnow < end) {
			left = end - start;
		}else
		{


			left = start - endprev;
		}
		return left;
	}

	public TimeSpan getTimeSpan()
	{
		

		TimeSpan plus = new TimeSpan();

		plus = DateTime.Now - local_now;
		// Example: server now is 12:00 and 90 s of local time have passed since the reply, so rnow
		// is 12:01:30; with end at 13:00 and inside the window, 58.5 minutes remain.
		DateTime rnow = now.Add(plus);


		TimeSpan left = new TimeSpan();


		if (rnow >= start &&rnow <=  end) 
		{
			isTournamentActive = 1;
			left = end - rnow;
		}
		if (rnow < start) 
		{
			isTournamentActive = 0;
			left = start - rnow;
		}
		// After the window the countdown targets startnext; at exactly start or end, only the
		// first branch applies.
		if (rnow > end)
		{
			isTournamentActive = 0;
			left = startnext - rnow;
		}

		return left;
	}
	
	
	public bool getTournamentisActive()
	{
		getTimeSpan();
		if (isTournamentActive == 1)
			return true;
		
		return false;
	}
	#endregion
	
	#region Main logics and player participation
	void Participate()
	{
		int curr = LevelID();
		if (leaderboard_id != curr)
		{
			leaderboard_id = curr;
			PlayerPrefsWrapper.SetInt("Tournament_part",curr);
		}
	}
	public string LeaderboardID()
	{
		
		int act = LevelID();
		// Between tournaments the previous id is used, and 0 or less wraps to 4, so config "1"
		// while inactive gives "t2ournamentSTEAM:4".
		if (!getTournamentisActive()) act--;
		if (act <=0) act = 4;
		return "t2ournamentSTEAM:"+ act;
	}
	public int LevelID()
	{
		
		int ret = 1;
		
		// TryParse sets ret to 0 when config is null or not a number, so the default of 1 does not
		// survive.
		int.TryParse(config,out ret);
		
		
		
		return ret;
	}
	#endregion

	void EvLogInToGCSuccess()
	{
		RefreshServerData();
	}

}
