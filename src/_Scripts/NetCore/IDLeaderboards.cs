/*
 * Sends and fetches leaderboard scores through NetTransporter as JSON hashtables with score, uid
 * and lid fields. Init resolves a region code from NetConfig, the Steam country code or "US", and
 * regional reports append that code to the leaderboard id. When NetConfig.IDLeaderboards is off,
 * nothing is sent and the callback gets a failure message instead.
 */
using System;
using System.Collections;

public class IDLeaderboards : UnityEngine.MonoBehaviour 
{
	static bool initialized = false;
	public static string region = string.Empty;
	public static void Init()
	{		
		// NetConfig.region wins when it is set; otherwise the Steam country code is used, or "US"
		// when Steam is not initialized.
		if (string.IsNullOrEmpty(NetConfig.region)) {
			if (SteamManager.Initialized) {
				region = EtceteraWrapper.GetCountryCode();
			}
			else
				region = "US"; //default
		}else
		{
			region = NetConfig.region;
		}
		initialized = true;
	}
	#region Send
	public static void DEBUGreportScore(int score, string leaderboardID, string strPlayerID)
	{
		Hashtable h = new Hashtable();
		h.Add("score",score);
		h.Add("uid",strPlayerID);
		h.Add("lid",leaderboardID);
		
		NetTransporter.SendData("set_highscore",Prime31.Json.encode(h),null);
	}	
    
	public static void DEBUGreportScoreRegional(int score, string leaderboardID, string strPlayerID)
	{
		Hashtable h = new Hashtable();
		h.Add("score",score);
		h.Add("uid",strPlayerID);
		h.Add("lid",leaderboardID);
		
		NetTransporter.SendData("set_highscore",Prime31.Json.encode(h),null);
	}
	
	public static void reportScoreRegional(int score, string leaderboardID, Action<bool,string> onComplete)
	{
		// Without a logged-in social singleton nothing is sent, and onComplete is never called.
		if (IDSocial.singleton != null && IDSocial.singleton.isLoggedIn())
		{
			if (!initialized) Init();
			// The region is concatenated with no separator, e.g. "board" + "DE" gives "boardDE".
			reportScore(score, leaderboardID+ region, IDSocial.singleton.ID(), onComplete);
		}
	}

	public static void reportScore(int score, string leaderboardID, string strPlayerID, Action<bool,string> onComplete)
	{		
		
		if (NetConfig.IDLeaderboards)
		{
			Hashtable h = new Hashtable();
			h.Add("score",score);
			h.Add("uid",strPlayerID);
			h.Add("lid",leaderboardID);
			
			NetTransporter.SendData("set_highscore",Prime31.Json.encode(h),onComplete);
		}else
		{
			if (onComplete != null) {
				onComplete(false,"IDLeaderboards Disabled");
			}
		}
	}
	#endregion
	
	#region Request
	public static void getScore (string leaderboardID, string friends, Action<bool,string> onComplete)
	{
		// Runs Init on every call, so the region follows later changes to NetConfig.region.
		Init();
		if (NetConfig.IDLeaderboards)
		{
			Hashtable h = new Hashtable();
			h.Add("uids",friends);
			h.Add("lid",leaderboardID);

			NetTransporter.SendData("get_highscores",Prime31.Json.encode(h),onComplete);			
		}
		else
		{
			if (onComplete != null) {
				onComplete(false,"IDLeaderboards Disabled");
			}
		}
	}

	public static void getAllScore (string leaderboardID, string friends, Action<bool,string> onComplete)
	{
		Init();
		// Also needs IDSocial for the player id; the failure message here reads "Tournaments
		// Disabled".
		if (NetConfig.IDLeaderboards && IDSocial.singleton != null)
		{
			Hashtable h = new Hashtable();
			h.Add("uids",friends);
			h.Add("lid",leaderboardID);
			h.Add("reg",region);
			h.Add("playerid",IDSocial.singleton.ID());

			NetTransporter.SendData("get_highallscores",Prime31.Json.encode(h),onComplete);			
		}
		else
		{
			if (onComplete != null) {
				onComplete(false,"Tournaments Disabled");
			}
		}
		
	}
	#endregion
}
