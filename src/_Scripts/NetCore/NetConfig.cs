/*
 * Holds server-driven feature flags and a region code as statics. On startup, on resume and
 * whenever SystemManager reports a connection, it requests "get_config". It turns each matching
 * name in the returned JSON array into a true flag, then raises EventRefreshedConfig, which
 * Tournament listens to. A Steam login fills region from the country code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NetConfig : TSingleton<NetConfig> 
{
	#region Data
	public static bool GlobalPush = false;
	public static bool Wrecks = false;
	public static bool News = false;
	public static bool Statistics = false;
	public static bool Scores = false;
	public static bool Counters = false;
	public static bool Tournaments = false;
	public static bool IDLeaderboards = false;
	public static string region;
	#endregion
	public static event Action EventRefreshedConfig;
	#region UNITY CALLS
	protected override void Awake ()
	{
		base.Awake ();
		// Only the surviving singleton hooks events and downloads, so duplicates never subscribe
		// twice.
		if (TSingleton<NetConfig>.singleton == this)
		{
			SystemManager.EventEndRefreshingInternetConnection += EvEndRefreshingInternetConnection;

			IDGameCenterWrapper.EventLogInSuccess += EvLogInToSteamSuccess;
			UpdateConfig();
			DownloadConfig();
		}
	}

	protected override void	OnDestroy()
	{
		if (TSingleton<NetConfig>.singleton == this)
		{

			SystemManager.EventEndRefreshingInternetConnection -= EvEndRefreshingInternetConnection;

			IDGameCenterWrapper.EventLogInSuccess -= EvLogInToSteamSuccess;
		}

		base.OnDestroy();
	}

	//-----------------------------------
	void EvLogInToSteamSuccess()
	{
		region = EtceteraWrapper.GetCountryCode();
	}

	public void DownloadConfig()
	{
		// Offline, nothing is requested and the flags keep their current values.
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			NetTransporter.SendData("get_config","",OnGetConfig);
			
		}
	}

	private IEnumerator GetCountry()
	{
		
		WWW www = new WWW("http://game-server.example/getcountry");
		yield return www;
		if (www.error == null && www.text != null && www.text != "error") {
			ProcessCountry(www.text);
		}

	}

	private void OnApplicationPause(bool bPause)
	{
		if ( !bPause )
		{
			DownloadConfig();
		}
	}
	#endregion

	void ProcessCountry(string data)
	{
		Dictionary<string,string> ret = null;
		try {
			ret = Prime31.Json.decode<Dictionary<string,string>>(data);
		}catch (Exception e ) {
			
		}
		if (ret != null) {
			region = ret["country"];
		}
	}
	

	#region Internal Methods
	void UpdateConfig()
	{

	}
	#endregion
	void OnGetConfig(bool result,string data)
	{
		Prime31.JsonArray ja = null;
		try {
			ja = Prime31.Json.decode<Prime31.JsonArray>(data);
		}catch (Exception e) {
			
		}
		// An unparseable or empty reply leaves the flags untouched and raises no event.
		if (ja == null) return;
		// Flags are only ever set true here; an entry missing from a later config does not clear a
		// flag that is already on.
		for (int i=0; i!=ja.Count;i++)
		{
			string entry = ja[i].ToString();
			if (entry == "global") GlobalPush = true;
			if (entry == "wrecks") Wrecks = true;
			if (entry == "news") News = true;
			if (entry == "stats") Statistics = true;
			if (entry == "scores") Scores = true;
			if (entry == "counters") Counters = true;
			if (entry == "tournaments") Tournaments = true;
			if (entry == "leaderboards") IDLeaderboards = true;
		
		}
		UpdateConfig();
		// Listeners run only after every flag in the array has been applied.
		if (EventRefreshedConfig != null)
			EventRefreshedConfig();
	}
		//----------------------------------
	//----------------------------------
	private void EvEndRefreshingInternetConnection(bool bIsInternetConnection)
	{
		if (bIsInternetConnection)
		{
			DownloadConfig();
		}
	}
}
