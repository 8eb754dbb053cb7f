/*
 * GameNews counts game overs per stage and difficulty in a dictionary saved under "News". When
 * that stage is completed, the count is sent to the player's app friends as a news record and the
 * entry is dropped. DownloadNews fetches news for this player and appends it to a queue saved
 * under "NewsQueue". getNextNews then pulls random entries from that queue. Awake sets the
 * singleton, Start loads both stores, and OnEnable/OnDisable attach the handlers to the stage
 * events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Record sent to friends and decoded back from the queue: sender id, type, stage, 1-based
/// difficulty and game-over count.
/// </summary>
public class cNewsData {
	public string uid;
	public int typ;
	public int s;
	public int d;
	public int n;
}

public class GameNews : MonoBehaviour 
{
	public static GameNews singleton;
	private Dictionary<string, object> entries = new Dictionary<string, object>();

	List<string> news_queue = new List<string>(); 
	#region UNITY CALLS
	void Awake()
	{
		singleton = this;
	}
	
	// Use this for initialization
	void Start()
	{
		LoadPlayerData();
		LoadQueue();
	}
	
	void OnEnable()
	{
		Stage.EventGameOver += EvGameOver;
		Stage.EventGameCompleted += EvGameCompleted;
	}
	
	void OnDisable()
	{
		Stage.EventGameOver -= EvGameOver;
		Stage.EventGameCompleted -= EvGameCompleted;
	}
	#endregion
	
	#region private local methods
	/// <summary>
	/// Keys follow "S{stage}D{difficulty}D" for stages 1-4, 7 and 8 and difficulties 1-3. Only
	/// these keys are ever counted, because the handlers never add new keys.
	/// </summary>
	private void InitEmpty()
	{
		entries.Add("S1D1D", 0);
		entries.Add("S1D2D", 0);
		entries.Add("S1D3D", 0);

		entries.Add("S2D1D", 0);
		entries.Add("S2D2D", 0);
		entries.Add("S2D3D", 0);

		entries.Add("S3D1D", 0);
		entries.Add("S3D2D", 0);
		entries.Add("S3D3D", 0);

		entries.Add("S4D1D", 0);
		entries.Add("S4D2D", 0);
		entries.Add("S4D3D", 0);

		entries.Add("S7D1D", 0);
		entries.Add("S7D2D", 0);
		entries.Add("S7D3D", 0);

		entries.Add("S8D1D", 0);
		entries.Add("S8D2D", 0);
		entries.Add("S8D3D", 0);

	}

	private void LoadQueue()
	{
		if (PlayerPrefsWrapper.HasKey("NewsQueue"))
		{
			try {
				news_queue = Prime31.Json.decode<List<string>>(PlayerPrefsWrapper.GetString(("NewsQueue"),string.Empty));
			}catch (Exception ) {
				
			}
			// Reached only when decoding returned null; if it threw, the list keeps its earlier
			// value.
			if (news_queue == null)
			{
				PlayerPrefsWrapper.DeleteKey("NewsQueue");
				news_queue = new List<string>();
			}
			
		}
	}

	private void SaveQueue()
	{
		string json = Prime31.Json.encode(news_queue);
		PlayerPrefsWrapper.SetString("NewsQueue",json);
	}

	private void LoadPlayerData()
	{
		if (PlayerPrefsWrapper.HasKey("News"))
		{
			string json = PlayerPrefsWrapper.GetString("News",string.Empty);
			
			entries = Prime31.Json.decode(json) as Dictionary<string, object>;
			// With entries null, both game handlers and SavePlayerData return early, so nothing is
			// counted for the rest of the session.
			if (entries == null)
			{
				PlayerPrefsWrapper.DeleteKey("News");
			}
		}else
		{
			InitEmpty();
		}
	}
	
	private void SavePlayerData()
	{
		if (entries == null) return;
		
		string json = Prime31.Json.encode(entries);
		PlayerPrefsWrapper.SetString("News",json);
	}
	
	private void EvGameOver()
	{
	
		int diff = 0;
		diff = (int)GameSettings.SelectedDifficulty +1;
		// Difficulty is shifted to 1-based, e.g. stage 2 with SelectedDifficulty cast to 0 gives
		// "S2D1D".
		string key = string.Format("S{0}D{1}D",GameSettings.SelectedStage,diff);
	
		if (entries == null) return;

		int val = 0;
		if (entries.ContainsKey(key)) {
			if (int.TryParse(entries[key].ToString(),out val)){
				val++;
				entries[key] = val;
			}
		}
		SavePlayerData();
		
	}

	public void DownloadNews() {
		if (NetConfig.News) {
			Hashtable h = new Hashtable();
			h.Add("uid",IDSocial.singleton.ID());
			NetTransporter.SendData("get_news",Prime31.Json.encode(h),EvGetNewsComplete);
		}
	}

	private void EvGameCompleted()
	{
		

		int diff = 0;
		diff = (int)GameSettings.SelectedDifficulty +1;
		
		string key = string.Format("S{0}D{1}D",GameSettings.SelectedStage,diff);
		if (entries == null) return;
		
		// Without friends the count is kept. Once removed, the key is never recreated, so later
		// game overs on this stage and difficulty are not counted.
		if (entries.ContainsKey(key)) {
			int val = 0;
			if (!int.TryParse( entries[key].ToString(),out val)) return;



			List<IDGameCenterWrapper.GCFriend> friends = FriendsManager.singleton.GetSortedAllAppFriends();
			if (friends == null ) {
				return;
			}
			if (friends.Count == 0) {
				return;
			}

			entries.Remove(key); //clear news after completed

			
			if (val > 0) //don't send empty news
			{
				
				Dictionary<string,string> h = new Dictionary<string, string>( );

				string curr_uid = IDSocial.singleton.ID();
				cNewsData ndat = new cNewsData();
				ndat.uid =  curr_uid;
				ndat.typ = 0;
				ndat.s =  GameSettings.SelectedStage;
				ndat.d = diff;
				ndat.n = val;
				
				
				string current_user_id = IDSocial.singleton.ID();
				for (int i=0; i!= friends.Count; i++)
				{
					if (friends[i]._Id != current_user_id)
						h.Add("news:"+ friends[i]._Id + ":" + curr_uid, Prime31.Json.encode(ndat));
				}
				
				if (NetConfig.News)
					NetTransporter.SendData("send_news",Prime31.Json.encode(h),null);
			}
			// Saved even when the count was zero, so the removal persists.
			SavePlayerData();
		}

	}

	private void EvGetNewsComplete(bool ok, string data) 
	{
		if (!ok) return;
		if (data == "empty")
			return;

		// The first successful non-"empty" reply only sets this flag, and its news is discarded.
		if (!PlayerPrefsWrapper.HasKey("NewsFirstTime")) {
			PlayerPrefsWrapper.SetInt("NewsFirstTime",1);
			return;
		}

		List<string> ret = null;
		try {
			ret = Prime31.Json.decode<List<string>>(data);
		}catch (Exception e) {
			
		}
		if (ret == null ) return;

		for (int i=0; i!=ret.Count;i++)
		{
			news_queue.Add(ret[i]);
		}
		SaveQueue();
	}

	public cNewsData getNextNews() 
	{
		if (news_queue != null && news_queue.Count > 0) 
		{
			List<string> sel = new List<string>();
		
			// A single undecodable entry makes the whole call return null and stays in the queue.
			// Entries of other types are skipped and never removed.
			for (int i =0; i!= news_queue.Count;i++){
				cNewsData cur = null;
				try {
					cur = Prime31.Json.decode<cNewsData>(news_queue[i]);
				}catch (Exception e) {
					//somehow corrupted data
					return null;

				}
				if (cur != null) 
				{
					if (cur.typ == 0) {
						sel.Add(news_queue[i]);
					}
					if (cur.typ == 1) {
						sel.Add(news_queue[i]);
					}
				}
				
			}
			
			if (sel.Count == 0) return null;
			// Random.Range with ints excludes the upper bound, so with 3 candidates the index is
			// 0, 1 or 2.
			string sval = sel[UnityEngine.Random.Range(0,sel.Count)];
			cNewsData ret = null;
			try {
				ret = Prime31.Json.decode<cNewsData>(sval);
			}catch (Exception e) {
			//somehow corrupted data
				return null;
				
			}
			// Removes only the first matching string, so duplicates stay queued.
			news_queue.Remove(sval);
			SaveQueue();
			if (ret != null) 
				return ret;
		}

		return null;
	}

	#endregion
}
