/*
 * Each request is a short-lived GameObject carrying one NetTransporter: SendData creates it and
 * sets destination, payload and callback, and Send either posts the payload with its SHA1 hash to
 * server_url plus the destination or, when offline, stores it in a ring of 100 secure PlayerPrefs
 * slots and reports failure. ResendCachedData drains those slots and resends each entry through
 * SendData without a callback. The object destroys itself once the request ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public class NetTransporter : MonoBehaviour 
{
	/// <summary>
	/// Destinations are appended directly, so the base URL must end with a slash, as the default
	/// does.
	/// </summary>
	public static string server_url = Environment.GetEnvironmentVariable("GAME_STATS_SERVER_URL") ?? "http://stats-server.example/";
	public string _Destination;
	public string _Data;
	public string _ID;
	public string _Hash;
	
	/// <summary>
	/// Called with (true, body) on success and (false, message) on error or when offline; may be
	/// null.
	/// </summary>
	private Action<bool,string> _onComplete;
	
	// Use this for initialization
	void Awake () 
	{		
		DontDestroyOnLoad(gameObject);
	}
	
	//-------------------------------------------------------------------------------------	
	public static void ResendCachedData()
	{
		// While offline, the cache is left untouched for a later call.
		if( Application.internetReachability == NetworkReachability.NotReachable ) return;
		
		//prepare all stored data by index
		List<string> datas = new List<string>();
		// Each slot read is deleted at once, so an entry is resent once; an entry sent while
		// offline again is cached anew by Send.
		for(int i=0;i!=100;++i)
		{
			string key = "netcache" + i.ToString( "000" );
			if( PlayerPrefsWrapper.HasKeySecure( key ) )
			{
				datas.Add( PlayerPrefsWrapper.GetStringSecure( key , String.Empty) );
				PlayerPrefsWrapper.DeleteKeySecure( key );
			}
		}
		
		//resend
		if(datas.Count > 0)
		{
			for(int i=0;i!=datas.Count;++i)
			{
				Dictionary<string, string> stored = null;
				try
				{
					stored = Json.decode<Dictionary<string,string>>( datas[i] );
				}
				catch( Exception )
				{}
				
				if(stored!=null)
				{
					SendData( stored["dest"], stored["data"], null);
				}
			}
		}
		
	}
		
	//-------------------------------------------------------------------------------------
	public static NetTransporter SendData(string Destination , string Data , Action<bool,string> onCompleteCallback = null )
	{
		//we need immediately different destination in any case
		string uid_random = System.Guid.NewGuid().ToString();
		// The GUID makes each transporter object and its _ID distinct.
		GameObject go = new GameObject("Transporter " + uid_random );
		NetTransporter transporter = go.AddComponent<NetTransporter>();
		
		transporter._Destination = Destination;
		transporter._ID = uid_random;
		transporter._Data = Data;
		transporter._onComplete = onCompleteCallback;
		
		transporter.Send();		
		
		return transporter;
	}

	//-------------------------------------------------------------------------------------
	//no passing because we need instant use
	public void Send()
	{
		//Check InternetReachability first
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{	
			//select current index for caching	
			int cache_index = PlayerPrefsWrapper.GetIntSecure("cache_index",0);
			// The index advances before writing: from 0 the first entry lands in slot 001, and
			// after 099 it wraps to 000, overwriting whatever is stored there.
			cache_index = ( cache_index + 1 ) % 100;
			
			//store destination and data
			Dictionary<string,string> container = new Dictionary<string, string>();
			container.Add("dest" , this._Destination );
			container.Add("data" , this._Data ); 			
			//cache it
			string json_key = "netcache" + cache_index.ToString("000");
			PlayerPrefsWrapper.SetStringSecure(json_key , Json.encode( container ) );
			PlayerPrefsWrapper.SetIntSecure("cache_index",cache_index);
			//notify callback
			if( _onComplete!=null ) _onComplete(false,"InternetReachability = NotReachable");
			//terminate
			Terminate();
		}
		else
		{
			// The coroutine is started by name.
			StartCoroutine( "_Send" );
		}		
	}
	
	private void Terminate()
	{		
		Destroy(gameObject);
	}
	
	//-------------------------------------------------------------------------------------
	private IEnumerator _Send()
	{	
		// Waits a random 0.01 to 0.05 s before posting.
		yield return new WaitForSeconds( UnityEngine.Random.Range(0.01f,0.05f) );
		
		string URL = server_url + _Destination;
		
		WWWForm form = new WWWForm();
		form.AddField("data", _Data);
		form.AddField("hash", SHA1.Hash( _Data ) );
		
		WWW www = new WWW(URL,form);				
		yield return www;
		
				
		// An error takes precedence; a success with an empty body calls no callback at all.
		if(!String.IsNullOrEmpty(www.error) )
		{
			if( _onComplete!=null ) _onComplete(false,"www.error = " + www.error);
		}	
		
		else if(!String.IsNullOrEmpty(www.text) )
		{
			if( _onComplete!=null ) _onComplete(true,www.text);
		}
		// Runs after either outcome, destroying this transporter's GameObject.
		Terminate();
	}
}
