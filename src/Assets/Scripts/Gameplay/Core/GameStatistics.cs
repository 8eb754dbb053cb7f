using System.Collections.Generic;
using UnityEngine;

public class GameStatistics : TSingleton<GameStatistics>
{
	// General
	private static float m_fTotalGameTime = 0;
	private static int m_nStarsTotalCollected = 0;
	private static int m_nGameSessions = 0;
	private static int m_nGameSessionsAfterTutorial = 0;
	private static int m_nStage1Launched = 0;
	private static float m_fGameCompletedTime = -1;
	private static bool m_bIntroLaunched = false;
	private static bool m_bIntroFinished = false;
	private static bool m_bStage1Finished = false;
	private static bool m_bShopVisited = false;
	private static bool m_bShopTutorialLaunched = false;
	public enum eShipLostAction { Wait, Stars, Ad };
	private static bool m_bAllShipsLost = false;
	private static bool m_bLaunchAfterShipsLost = false;
	private static bool m_bAllShipsLostLogged = false;
	private static bool m_bCloudEnabled = false;

	// Shoot'em Up
	private static int m_nUnitsTotal;
	private static int m_nUnitsDestroyed;
	
	private static int m_nWavesTotal;
	private static int m_nWavesDestroyed;
	
	private static int m_nChainMaxUnitsDestroyed;
	
	private static int m_nBulletsFired;
	private static int m_nBulletsMissed;
	
	private static int m_nMissilesFired;
	private static int m_nMissilesMissed;
	
	private static int m_nMegaBombsFired;
	private static int m_nMegaBombUnitsDestroyed;
	
	private static int m_nLaserFired;
	private static int m_nLaserUnitsDestroyed;
	
	private static int m_nEnergyShieldFired;
	
	// Normal game sessions
	private static int m_nNormalGameSessions = 0;
	private static int m_nNormalSessionsCompleted = 0;
	private static int m_nNormalSessionsFailed = 0;
	private static float m_fNormalTotalDistance = 0.0f;
	private static float m_fNormalTotalTime = 0.0f;
	
	// Cooperative game sessions
	private static int m_nCoopGameSessions = 0;
	private static int m_nCoopSessionsCompleted = 0;
	private static int m_nCoopSessionsFailed = 0;
	private static float m_fCoopTotalDistance = 0.0f;
	private static float m_fCoopTotalTime = 0.0f;
	
	// Tournament game sessions
	private static int m_nTournamentGameSessions = 0;
	private static int m_nTournamentSessionsCompleted = 0;
	private static int m_nTournamentSessionsFailed = 0;
	private static float m_fTournamentTotalDistance = 0.0f;
	private static float m_fTournamentLongestDistance = 0.0f;
	private static float m_fTournamentTotalTime = 0.0f;
	
	// Humans
	private static int m_nHumansTotal = 0;
	private static int m_nHumansRescued = 0;
	
	// Friends
	private static int m_nFriendsTotal = 0;
	private static int m_nFriendsRescued = 0;

	// VIPs
	private static int m_nVIPsTotal = 0;
	private static int m_nVIPsRescued = 0;

	// Mission
	private static float m_fSessionStartTime;			// Session start timestamp. Used to update fTotalGameTime.
	private static float m_fMissionStartTime;			// Mission start timestamp. Used to update the mission session times.
	
	protected override void Awake()
	{
		base.Awake();
		
		m_fSessionStartTime = Time.realtimeSinceStartup;
		
		// Load general
		m_fTotalGameTime = PlayerPrefsWrapper.GetFloatSecure( "Stats_TotalGameTime", 0.0f );
		m_nStarsTotalCollected = PlayerPrefsWrapper.GetIntSecure( "Stats_TotalXP", 0 );
		m_nGameSessions = PlayerPrefsWrapper.GetIntSecure( "Stats_Sessions", 0 );
		m_nGameSessionsAfterTutorial = PlayerPrefsWrapper.GetIntSecure( "Stats_SessionsAfterTutorial", 0 );
		m_nStage1Launched = PlayerPrefsWrapper.GetIntSecure( "Stats_Stage1Launched", 0 );
		m_bIntroLaunched = PlayerPrefsWrapper.GetIntSecure( "Stats_IntroStarted", 0 ) != 0;
		m_bIntroFinished = PlayerPrefsWrapper.GetIntSecure( "Stats_IntroFinished", 0 ) != 0;
		m_bStage1Finished = PlayerPrefsWrapper.GetIntSecure( "Stats_Stage1Finished", 0 ) != 0;
		m_bShopVisited = PlayerPrefsWrapper.GetIntSecure( "Stats_ShopVisited", 0 ) != 0;
		m_bShopTutorialLaunched = PlayerPrefsWrapper.GetIntSecure( "Stats_ShopTutorialLaunched", 0 ) != 0;
		m_bAllShipsLostLogged = PlayerPrefsWrapper.GetIntSecure( "Stats_AllShipsLostLogged", 0 ) != 0;
		m_bAllShipsLost = PlayerPrefsWrapper.GetIntSecure( "Stats_AllShipsLost", 0 ) != 0;
		m_bLaunchAfterShipsLost = PlayerPrefsWrapper.GetIntSecure( "Stats_LaunchAfterShipsLost", 0 ) != 0;
		m_bCloudEnabled = PlayerPrefsWrapper.GetIntSecure( "Stats_CloudEnabled", 0 ) != 0;
		m_nUnitsTotal = PlayerPrefsWrapper.GetInt("Stats_UnitsTotal", 0);
		m_nUnitsDestroyed = PlayerPrefsWrapper.GetInt("Stats_UnitsDestroyed", 0);
		m_nWavesTotal = PlayerPrefsWrapper.GetInt("Stats_WavesTotal", 0);
		m_nWavesDestroyed = PlayerPrefsWrapper.GetInt("Stats_WavesDestroyed", 0);
		m_nChainMaxUnitsDestroyed = PlayerPrefsWrapper.GetInt("Stats_ChainMaxUnitsDestroyed", 0);
		m_nBulletsFired = PlayerPrefsWrapper.GetInt("Stats_BulletsFired", 0);
		m_nBulletsMissed = PlayerPrefsWrapper.GetInt("Stats_BulletsMissed", 0);
		m_nMissilesFired = PlayerPrefsWrapper.GetInt("Stats_MissilesFired", 0);
		m_nMissilesMissed = PlayerPrefsWrapper.GetInt("Stats_MissilesMissed", 0);
		m_nMegaBombsFired = PlayerPrefsWrapper.GetInt("Stats_MegaBombsFired", 0);
		m_nMegaBombUnitsDestroyed = PlayerPrefsWrapper.GetInt("Stats_MegaBombUnitsDestroyed", 0);
		m_nLaserFired = PlayerPrefsWrapper.GetInt("Stats_LaserFired", 0);
		m_nLaserUnitsDestroyed = PlayerPrefsWrapper.GetInt("Stats_LaserUnitsDestroyed", 0);
		m_nEnergyShieldFired = PlayerPrefsWrapper.GetInt("Stats_EnergyShieldFired", 0);
		m_nNormalGameSessions = PlayerPrefsWrapper.GetInt("Stats_NormalGameSessions", 0);
		m_nNormalSessionsCompleted = PlayerPrefsWrapper.GetInt("Stats_NormalSessionsCompleted", 0);
		m_nNormalSessionsFailed = PlayerPrefsWrapper.GetInt("Stats_NormalSessionsFailed", 0);
		m_fNormalTotalDistance = PlayerPrefsWrapper.GetFloat("Stats_NormalTotalDistance", 0.0f);
		m_fNormalTotalTime = PlayerPrefsWrapper.GetFloat("Stats_NormalTotalTime", 0.0f);
		m_nCoopGameSessions = PlayerPrefsWrapper.GetInt("Stats_CoopGameSessions", 0);
		m_nCoopSessionsCompleted = PlayerPrefsWrapper.GetInt("Stats_CoopSessionsCompleted", 0);
		m_nCoopSessionsFailed = PlayerPrefsWrapper.GetInt("Stats_CoopSessionsFailed", 0);
		m_fCoopTotalDistance = PlayerPrefsWrapper.GetFloat("Stats_CoopTotalDistance", 0.0f);
		m_fCoopTotalTime = PlayerPrefsWrapper.GetFloat("Stats_CoopTotalTime", 0.0f);
		m_fGameCompletedTime = PlayerPrefsWrapper.GetFloat("Stats_GameCompletedTime", -1);
		m_nTournamentGameSessions = PlayerPrefsWrapper.GetInt("Stats_TournamentGameSessions", 0);
		m_nTournamentSessionsCompleted = PlayerPrefsWrapper.GetInt("Stats_TournamentSessionsCompleted", 0);
		m_nTournamentSessionsFailed = PlayerPrefsWrapper.GetInt("Stats_TournamentSessionsFailed", 0);
		m_fTournamentTotalDistance = PlayerPrefsWrapper.GetFloat("Stats_TournamentTotalDistance", 0.0f);
		m_fTournamentLongestDistance = PlayerPrefsWrapper.GetFloat("Stats_TournamentLongestDistance", 0.0f);
		m_fTournamentTotalTime = PlayerPrefsWrapper.GetFloat("Stats_TournamentTotalTime", 0.0f);
		m_nHumansTotal = PlayerPrefsWrapper.GetInt("Stats_HumansTotal", 0);
		m_nHumansRescued = PlayerPrefsWrapper.GetInt("Stats_HumansRescued", 0);
		m_nFriendsTotal = PlayerPrefsWrapper.GetInt("Stats_FriendsTotal", 0);
		m_nFriendsRescued = PlayerPrefsWrapper.GetInt("Stats_FriendsRescued", 0);
		m_nVIPsTotal = PlayerPrefsWrapper.GetInt("Stats_VIPsTotal", 0);
		m_nVIPsRescued = PlayerPrefsWrapper.GetInt("Stats_VIPsRescued", 0);

		// Subscribe to game center login event
		#if !UNITY_EDITOR && !UNITY_STANDALONE_WIN && ( UNITY_IOS || UNITY_ANDROID )
		IDGameCenterWrapper.EventLogInSuccess += EvPlayerAuthenticated;
		#endif //!UNITY_EDITOR && ( UNITY_IOS || UNITY_ANDROID )
	}

	private static void SaveLocalStats()
	{
		PlayerPrefsWrapper.SetInt("Stats_UnitsTotal", m_nUnitsTotal);
		PlayerPrefsWrapper.SetInt("Stats_UnitsDestroyed", m_nUnitsDestroyed);
		PlayerPrefsWrapper.SetInt("Stats_WavesTotal", m_nWavesTotal);
		PlayerPrefsWrapper.SetInt("Stats_WavesDestroyed", m_nWavesDestroyed);
		PlayerPrefsWrapper.SetInt("Stats_ChainMaxUnitsDestroyed", m_nChainMaxUnitsDestroyed);
		PlayerPrefsWrapper.SetInt("Stats_BulletsFired", m_nBulletsFired);
		PlayerPrefsWrapper.SetInt("Stats_BulletsMissed", m_nBulletsMissed);
		PlayerPrefsWrapper.SetInt("Stats_MissilesFired", m_nMissilesFired);
		PlayerPrefsWrapper.SetInt("Stats_MissilesMissed", m_nMissilesMissed);
		PlayerPrefsWrapper.SetInt("Stats_MegaBombsFired", m_nMegaBombsFired);
		PlayerPrefsWrapper.SetInt("Stats_MegaBombUnitsDestroyed", m_nMegaBombUnitsDestroyed);
		PlayerPrefsWrapper.SetInt("Stats_LaserFired", m_nLaserFired);
		PlayerPrefsWrapper.SetInt("Stats_LaserUnitsDestroyed", m_nLaserUnitsDestroyed);
		PlayerPrefsWrapper.SetInt("Stats_EnergyShieldFired", m_nEnergyShieldFired);
		PlayerPrefsWrapper.SetInt("Stats_NormalGameSessions", m_nNormalGameSessions);
		PlayerPrefsWrapper.SetInt("Stats_NormalSessionsCompleted", m_nNormalSessionsCompleted);
		PlayerPrefsWrapper.SetInt("Stats_NormalSessionsFailed", m_nNormalSessionsFailed);
		PlayerPrefsWrapper.SetFloat("Stats_NormalTotalDistance", m_fNormalTotalDistance);
		PlayerPrefsWrapper.SetFloat("Stats_NormalTotalTime", m_fNormalTotalTime);
		PlayerPrefsWrapper.SetInt("Stats_CoopGameSessions", m_nCoopGameSessions);
		PlayerPrefsWrapper.SetInt("Stats_CoopSessionsCompleted", m_nCoopSessionsCompleted);
		PlayerPrefsWrapper.SetInt("Stats_CoopSessionsFailed", m_nCoopSessionsFailed);
		PlayerPrefsWrapper.SetFloat("Stats_CoopTotalDistance", m_fCoopTotalDistance);
		PlayerPrefsWrapper.SetFloat("Stats_CoopTotalTime", m_fCoopTotalTime);
		PlayerPrefsWrapper.SetFloat("Stats_GameCompletedTime", m_fGameCompletedTime);
		PlayerPrefsWrapper.SetInt("Stats_TournamentGameSessions", m_nTournamentGameSessions);
		PlayerPrefsWrapper.SetInt("Stats_TournamentSessionsCompleted", m_nTournamentSessionsCompleted);
		PlayerPrefsWrapper.SetInt("Stats_TournamentSessionsFailed", m_nTournamentSessionsFailed);
		PlayerPrefsWrapper.SetFloat("Stats_TournamentTotalDistance", m_fTournamentTotalDistance);
		PlayerPrefsWrapper.SetFloat("Stats_TournamentLongestDistance", m_fTournamentLongestDistance);
		PlayerPrefsWrapper.SetFloat("Stats_TournamentTotalTime", m_fTournamentTotalTime);
		PlayerPrefsWrapper.SetInt("Stats_HumansTotal", m_nHumansTotal);
		PlayerPrefsWrapper.SetInt("Stats_HumansRescued", m_nHumansRescued);
		PlayerPrefsWrapper.SetInt("Stats_FriendsTotal", m_nFriendsTotal);
		PlayerPrefsWrapper.SetInt("Stats_FriendsRescued", m_nFriendsRescued);
		PlayerPrefsWrapper.SetInt("Stats_VIPsTotal", m_nVIPsTotal);
		PlayerPrefsWrapper.SetInt("Stats_VIPsRescued", m_nVIPsRescued);
	}
	
	private static void DumpLocalStats()
	{
		Debug.Log("*****************************************");
		Debug.Log("* Local Stats                           *");
		Debug.Log("*****************************************");
		Debug.Log("Stats_TotalXP: "+m_nStarsTotalCollected);
		Debug.Log("-----------------------------------------");
		Debug.Log("Stats_UnitsTotal: "+m_nUnitsTotal);
		Debug.Log("Stats_UnitsDestroyed: "+m_nUnitsDestroyed);
		Debug.Log("Stats_WavesTotal: "+m_nWavesTotal);
		Debug.Log("Stats_WavesDestroyed: "+m_nWavesDestroyed);
		Debug.Log("Stats_ChainMaxUnitsDestroyed: "+m_nChainMaxUnitsDestroyed);
		Debug.Log("-----------------------------------------");
		Debug.Log("Stats_BulletsFired: "+m_nBulletsFired);
		Debug.Log("Stats_BulletsMissed: "+m_nBulletsMissed);
		Debug.Log("Stats_MissilesFired: "+m_nMissilesFired);
		Debug.Log("Stats_MissilesMissed: "+m_nMissilesMissed);
		Debug.Log("Stats_MegaBombsFired: "+m_nMegaBombsFired);
		Debug.Log("Stats_MegaBombUnitsDestroyed: "+m_nMegaBombUnitsDestroyed);
		Debug.Log("Stats_LaserFired: "+m_nLaserFired);
		Debug.Log("Stats_LaserUnitsDestroyed: "+m_nLaserUnitsDestroyed);
		Debug.Log("Stats_EnergyShieldFired: "+m_nEnergyShieldFired);
		Debug.Log("-----------------------------------------");
		Debug.Log("Stats_NormalGameSessions: "+m_nNormalGameSessions);
		Debug.Log("Stats_NormalSessionsCompleted: "+m_nNormalSessionsCompleted);
		Debug.Log("Stats_NormalSessionsFailed: "+m_nNormalSessionsFailed);
		Debug.Log("Stats_NormalTotalDistance: "+m_fNormalTotalDistance);
		Debug.Log("Stats_NormalTotalTime: "+m_fNormalTotalTime);
		Debug.Log("-----------------------------------------");
		Debug.Log("Stats_CoopGameSessions: "+m_nCoopGameSessions);
		Debug.Log("Stats_CoopSessionsCompleted: "+m_nCoopSessionsCompleted);
		Debug.Log("Stats_CoopSessionsFailed: "+m_nCoopSessionsFailed);
		Debug.Log("Stats_CoopTotalDistance: "+m_fCoopTotalDistance);
		Debug.Log("Stats_CoopTotalTime: "+m_fCoopTotalTime);
		Debug.Log("-----------------------------------------");
		Debug.Log("Stats_GameCompletedTime: "+m_fGameCompletedTime);
		Debug.Log("Stats_TournamentGameSessions: "+m_nTournamentGameSessions);
		Debug.Log("Stats_TournamentSessionsCompleted: "+m_nTournamentSessionsCompleted);
		Debug.Log("Stats_TournamentSessionsFailed: "+m_nTournamentSessionsFailed);
		Debug.Log("Stats_TournamentTotalDistance: "+m_fTournamentTotalDistance);
		Debug.Log("Stats_TournamentLongestDistance: "+m_fTournamentLongestDistance);
		Debug.Log("Stats_TournamentTotalTime: "+m_fTournamentTotalTime);
		Debug.Log("-----------------------------------------");
		Debug.Log("Stats_HumansTotal: "+m_nHumansTotal);
		Debug.Log("Stats_HumansRescued: "+m_nHumansRescued);
		Debug.Log("Stats_FriendsTotal: "+m_nFriendsTotal);
		Debug.Log("Stats_FriendsRescued: "+m_nFriendsRescued);
		Debug.Log("Stats_VIPsTotal: "+m_nVIPsTotal);
		Debug.Log("Stats_VIPsRescued: "+m_nVIPsRescued);
		Debug.Log("*****************************************");
	}
	
	protected override void OnDestroy()
	{
		#if !UNITY_EDITOR && ( UNITY_IOS || UNITY_ANDROID )
		IDGameCenterWrapper.EventLogInSuccess -= EvPlayerAuthenticated;
		#endif //!UNITY_EDITOR && ( UNITY_IOS || UNITY_ANDROID )

		base.OnDestroy();
	}

	void OnApplicationQuit()
	{
		Save();
	}
	
	void OnApplicationPause( bool bPause )
	{
		if ( bPause ) {
			Save();
		}
		else {
			m_fSessionStartTime = Time.realtimeSinceStartup;
		}
	}

	public static void Save()
	{
		// General
		PlayerPrefsWrapper.SetIntSecure( "Stats_TotalXP", m_nStarsTotalCollected );
		
		// Calculate total game time
		float fTimestamp = Time.realtimeSinceStartup;
		m_fTotalGameTime += fTimestamp - m_fSessionStartTime;
		m_fSessionStartTime = fTimestamp;
		PlayerPrefsWrapper.SetFloatSecure( "Stats_TotalGameTime", m_fTotalGameTime );
		
		SaveLocalStats();
		HerokuStatistics.singleton.SendStats( Prime31.Json.encode( new Dictionary<string,int>(){{ "SC", m_nStarsTotalCollected }, { "HR", m_nHumansRescued }, { "UD", m_nUnitsDestroyed }, { "GT", (int)m_fTotalGameTime }} ) );
	}

	public static void Reset()
	{
		// General
		m_nStarsTotalCollected = 0;
		m_fTotalGameTime = 0.0f;
		m_fSessionStartTime = Time.realtimeSinceStartup;
		
		// Shoot'em Up
		m_nUnitsTotal = 0;
		m_nUnitsDestroyed = 0;
		
		m_nWavesTotal = 0;
		m_nWavesDestroyed = 0;
		
		m_nChainMaxUnitsDestroyed = 0;

		m_nBulletsFired = 0;
		m_nBulletsMissed = 0;
		
		m_nMissilesFired = 0;
		m_nMissilesMissed = 0;
		
		m_nMegaBombsFired = 0;
		m_nMegaBombUnitsDestroyed = 0;
		
		m_nLaserFired = 0;
		m_nLaserUnitsDestroyed = 0;
		
		m_nEnergyShieldFired = 0;
		
		// Normal game sessions
		m_nNormalGameSessions = 0;
		m_nNormalSessionsCompleted = 0;
		m_nNormalSessionsFailed = 0;
		m_fNormalTotalDistance = 0.0f;
		m_fNormalTotalTime = 0.0f;

		// Cooperative game sessions
		m_nCoopGameSessions = 0;
		m_nCoopSessionsCompleted = 0;
		m_nCoopSessionsFailed = 0;
		m_fCoopTotalDistance = 0.0f;
		m_fCoopTotalTime = 0.0f;

		// Tournament game sessions
		m_nTournamentGameSessions = 0;
		m_nTournamentSessionsCompleted = 0;
		m_nTournamentSessionsFailed = 0;
		m_fTournamentTotalDistance = 0.0f;
		m_fTournamentLongestDistance = 0.0f;
		m_fTournamentTotalTime = 0.0f;

		// Humans
		m_nHumansTotal = 0;
		m_nHumansRescued = 0;
		
		// Friends
		m_nFriendsTotal = 0;
		m_nFriendsRescued = 0;
		
		// VIPs
		m_nVIPsTotal = 0;
		m_nVIPsRescued = 0;
		
		// Other
		m_fGameCompletedTime = -1;
	}

	static void LogEvent( string sEvent, string sKey, string sValue )
	{
		LogEvent( sEvent, new Dictionary<string,string>(){{ sKey, sValue }} );
	}
	
	static void LogEvent( string sEvent, Dictionary<string, string> parameters )
	{
		FlurryWrapper.logEvent( sEvent, parameters, false );
	}
	
	static void LogEvent( string sEvent )
	{
		FlurryWrapper.logEvent( sEvent, false );
	}

	//***********************************************************************************
	// General
	//***********************************************************************************
	public static float TotalGameTime
	{
		get { return m_fTotalGameTime + Time.realtimeSinceStartup - m_fSessionStartTime; }
	}
	
	public static int StarsTotalCollected
	{
		get { return m_nStarsTotalCollected; }
		set {
			if ( SaveGame.IsIntroPlayed ) {
				m_nStarsTotalCollected = value;
			}
		}
	}
	
	public static int GameSessions
	{
		get { return m_nGameSessions; }
		set {
			m_nGameSessions = value;
			PlayerPrefsWrapper.SetIntSecure( "Stats_Sessions", m_nGameSessions );

			string sParam = string.Empty;
			if ( m_nGameSessions == 10 ) {
				if ( m_nStarsTotalCollected < 100 ) {
					sParam = "0-99";
				}
				else if ( m_nStarsTotalCollected < 250 ) {
					sParam = "100-249";
				}
				else if ( m_nStarsTotalCollected < 500 ) {
					sParam = "250-499";
				}
				else if ( m_nStarsTotalCollected < 1000 ) {
					sParam = "500-999";
				}
				else if ( m_nStarsTotalCollected < 2000 ) {
					sParam = "1000-1999";
				}
				else {
					sParam = "2000+";
				}
			}
			if ( sParam != string.Empty ) {
				LogEvent( "Stars_Collected", "num", sParam );
			}

			sParam = string.Empty;
			if ( m_nGameSessions == 1 ) {
				sParam = "1T";
				LogEvent( "FirstLaunch" );
			}
			else if ( m_nGameSessions == 2 ) {
				sParam = "2T";
			}
			else if ( m_nGameSessions == 3 ) {
				sParam = "3T-5T";
			}
			else if ( m_nGameSessions == 6 ) {
				sParam = "6T-10T";
			}
			else if ( m_nGameSessions == 11 ) {
				sParam = "11T-20T";
			}
			else if ( m_nGameSessions == 21 ) {
				sParam = "21T+";
			}
			if ( sParam != string.Empty ) {
				LogEvent( "Stage_Started", "launches", sParam );
			}
			
			if ( m_bAllShipsLostLogged ) {
				LaunchAfterShipsLost();
			}

			// Update number of launches of the first stage
			if ( GameSettings.SelectedStage == 1 ) Stage1Launched++;
		}
	}

	public static int GameSessionsAfterTutorial
	{
		get { return m_nGameSessionsAfterTutorial; }
		set {
			if ( m_bShopTutorialLaunched ) {
				m_nGameSessionsAfterTutorial = value;
				if ( m_nGameSessionsAfterTutorial == 1 ) {
					LogEvent( "FirstLaunch_After_Tutorial" );
				}
				PlayerPrefsWrapper.SetIntSecure( "Stats_SessionsAfterTutorial", m_nGameSessionsAfterTutorial );
			}
		}
	}

	public static int Stage1Launched
	{
		get { return m_nStage1Launched; }
		set {
			m_nStage1Launched = value;
			PlayerPrefsWrapper.SetIntSecure( "Stats_Stage1Launched", m_nStage1Launched );
		}
	}

	public static void IntroLaunched()
	{
		if ( !m_bIntroLaunched ) {
			m_bIntroLaunched = true;
			LogEvent( "Intro_Started" );
			PlayerPrefsWrapper.SetIntSecure( "Stats_IntroStarted", 1 );
		}
	}

	public static void IntroFinished()
	{
		if ( !m_bIntroFinished ) {
			m_bIntroFinished = true;
			LogEvent( "Intro_Finished" );
			PlayerPrefsWrapper.SetIntSecure( "Stats_IntroFinished", 1 );
		}
	}

	public static void Stage1Finished()
	{
		if ( !m_bStage1Finished ) {
			m_bStage1Finished = true;
			PlayerPrefsWrapper.SetIntSecure( "Stats_Stage1Finished", 1 );

			string sParam = string.Empty;
			if ( m_nStage1Launched <= 3 ) {
				sParam = "1-3";
			}
			else if ( m_nStage1Launched <= 9 ) {
				sParam = "4-9";
			}
			else if ( m_nStage1Launched <= 20 ) {
				sParam = "10-20";
			}
			else {
				sParam = "21+";
			}
			if ( sParam != string.Empty ) {
				LogEvent( "Stage1_Completed", "launches", sParam );
			}
		}
	}

	public static void ShopVisited()
	{
		if ( !m_bShopVisited && m_nGameSessionsAfterTutorial > 0 ) {
			m_bShopVisited = true;
			PlayerPrefsWrapper.SetIntSecure( "Stats_ShopVisited", 1 );

			string sParam = string.Empty;
			if ( m_nGameSessionsAfterTutorial == 1 ) {
				sParam = "1";
			}
			else if ( m_nGameSessionsAfterTutorial == 2 ) {
				sParam = "2";
			}
			else if ( m_nGameSessionsAfterTutorial <= 5 ) {
				sParam = "3-5";
			}
			else {
				sParam = "6+";
			}
			if ( sParam != string.Empty ) {
				LogEvent( "Shop_Revisited", "launches", sParam );
			}
		}
	}

	public static void ShopTutorialLaunched()
	{
		if ( !m_bShopTutorialLaunched ) {
			m_bShopTutorialLaunched = true;
			m_nGameSessionsAfterTutorial = 0;
			PlayerPrefsWrapper.SetIntSecure( "Stats_ShopTutorialLaunched", 1 );
		}
	}
	
	public static void AllShipsLost( bool bLost )
	{
		if ( !m_bAllShipsLostLogged && bLost ) {
			m_bAllShipsLostLogged = true;
			PlayerPrefsWrapper.SetIntSecure( "Stats_AllShipsLostLogged", 1 );

			string sParam = string.Empty;
			if ( TotalGameTime <= 3600 ) { // 1 hour
				sParam = "0-1";
			}
			else if ( TotalGameTime <= 5*3600 ) { // 5 hours
				sParam = "1-5";
			}
			else {
				sParam = "5+";
			}
			if ( sParam != string.Empty ) {
				LogEvent( "ShipsLost", "hours", sParam );
			}
		}
		if ( m_bAllShipsLost != bLost ) {
			m_bAllShipsLost = bLost;
			PlayerPrefsWrapper.SetIntSecure( "Stats_AllShipsLost", bLost ? 1 : 0 );
		}
	}

	public static void ActionAfterShipsLost( eShipLostAction action )
	{
		if ( m_bAllShipsLost ) {
			LogEvent( "ShipsLost_Action", "type", action.ToString() );
			AllShipsLost( false );
		}
	}

	private static void LaunchAfterShipsLost()
	{
		if ( !m_bLaunchAfterShipsLost ) {
			m_bLaunchAfterShipsLost = true;
			PlayerPrefsWrapper.SetIntSecure( "Stats_LaunchAfterShipsLost", 1 );
			LogEvent( "Launch_After_ShipsLost" );
		}
	}

	public static int StagesCompleted
	{
		get
		{
			string sKey = "Stats_" + GameSettings.SelectedStageName + "_" + GameSettings.SelectedDifficulty.ToString() + "_Completed";
			return PlayerPrefsWrapper.GetIntSecure( sKey, 0 );
		}
		set
		{
			string sKey = GameSettings.SelectedStageName + "_" + GameSettings.SelectedDifficulty.ToString() + "_Completed";
			PlayerPrefsWrapper.SetIntSecure("Stats_"+sKey, value);

			if ( GameSettings.SelectedStage > 0 ) {
				Stage1Finished();
			}

			string sStageEvent = ( GameSettings.IsSelectedBonusStage ? "Bonus" : string.Empty ) + GameSettings.SelectedStage.ToString("D2") + "_" + GameSettings.SelectedDifficulty.ToString();
			LogEvent( "Stage_Completed", "stage", sStageEvent );
		}
	}

	public static int StagesFailed
	{
		get
		{
			string sKey = "Stats_"+GameSettings.SelectedStageName+"_"+GameSettings.SelectedDifficulty.ToString()+"_Failed";
			return PlayerPrefsWrapper.GetIntSecure(sKey, 0);
		}
		set
		{
			string sKey = GameSettings.SelectedStageName+"_"+GameSettings.SelectedDifficulty.ToString()+"_Failed";
			PlayerPrefsWrapper.SetIntSecure("Stats_"+sKey, value);

			string sStageEvent = ( GameSettings.IsSelectedBonusStage ? "Bonus" : string.Empty ) + GameSettings.SelectedStage.ToString("D2") + "_" + GameSettings.SelectedDifficulty.ToString();
			LogEvent( "Stage_Failed", "stage", sStageEvent );
		}
	}
	
	public static void CloudEnabled()
	{
		if ( !m_bCloudEnabled ) {
			m_bCloudEnabled = true;
			LogEvent( "CloudEnabled" );
			PlayerPrefsWrapper.SetIntSecure( "Stats_CloudEnabled", 1 );
		}
	}

	//***********************************************************************************
	// Shoot'em Up
	//***********************************************************************************
	public static int UnitsTotal
	{
		get { return m_nUnitsTotal; }
		set { m_nUnitsTotal = value; }
	}
	
	public static int UnitsDestroyed
	{
		get { return m_nUnitsDestroyed; }
		set { m_nUnitsDestroyed = value; }
	}
	
	public static int WavesSpawned
	{
		get { return m_nWavesTotal; }
		set { m_nWavesTotal = value; }
	}
	
	public static int WavesDestroyed
	{
		get { return m_nWavesDestroyed; }
		set { m_nWavesDestroyed = value; }
	}
	
	public static int ChainMaxUnitsDestroyed
	{
		get { return m_nChainMaxUnitsDestroyed; }
		set { if(value > m_nChainMaxUnitsDestroyed) m_nChainMaxUnitsDestroyed = value; }
	}
	
	public static int BulletsFired
	{
		get { return m_nBulletsFired; }
		set { m_nBulletsFired = value; }
	}
	
	public static int BulletsMissed
	{
		get { return m_nBulletsMissed; }
		set { m_nBulletsMissed = value; }
	}
	
	public static int MissilesFired
	{
		get { return m_nMissilesFired; }
		set { m_nMissilesFired = value; }
	}
	
	public static int MissilesMissed
	{
		get { return m_nMissilesMissed; }
		set { m_nMissilesMissed = value; }
	}
	
	public static int MegaBombsFired
	{
		get { return m_nMegaBombsFired; }
		set { m_nMegaBombsFired = value; }
	}
	
	public static int MegaBombUnitsDestroyed
	{
		get { return m_nMegaBombUnitsDestroyed; }
		set { m_nMegaBombUnitsDestroyed = value; }
	}
	
	public static int LaserFired
	{
		get { return m_nLaserFired; }
		set { m_nLaserFired = value; }
	}
	
	public static int LaserUnitsDestroyed
	{
		get { return m_nLaserUnitsDestroyed; }
		set { m_nLaserUnitsDestroyed = value; }
	}
	
	public static int EnergyShieldFired
	{
		get { return m_nEnergyShieldFired; }
		set { m_nEnergyShieldFired = value; }
	}
	
	//***********************************************************************************
	// Rescues
	//***********************************************************************************
	public static int HumansTotal
	{
		get { return m_nHumansTotal; }
	}
	
	public static int VIPsTotal
	{
		get { return m_nVIPsTotal; }
	}

	public static int HumansRescued
	{
		get { return m_nHumansRescued; }
	}
	
	public static int VIPsRescued
	{
		get { return m_nVIPsRescued; }
	}
	
	public static void IncHumanSpawned( bool bIsVip )
	{
		if ( bIsVip ) {
			m_nVIPsTotal++;
		}
		else {
			m_nHumansTotal++;
		}
	}
	
	public static void IncHumanRescued( bool bIsVip )
	{
		if ( bIsVip ) {
			m_nVIPsRescued++;
		}
		else {
			m_nHumansRescued++;
		}
	}

	public static int FriendsSpawned
	{
		get { return m_nFriendsTotal; }
		set { m_nFriendsTotal = value; }
	}
	
	public static int FriendsRescued
	{
		get { return m_nFriendsRescued; }
		set { m_nFriendsRescued = value; }
	}
	
	//***********************************************************************************
	// Game Sessions
	//***********************************************************************************
	public static int TournamentGameSessions
	{
		get { return m_nTournamentGameSessions; }
	}
	
	public static int CoopGameSessions
	{
		get { return m_nCoopGameSessions; }
	}
	
	public static int NormalGameSessions
	{
		get { return m_nNormalGameSessions; }
	}
	
	public static void IncStartStage()
	{
		// Timestamp
		m_fMissionStartTime = Time.time;
		
		// Inc game session
		if ( GameSettings.IsSelectedTournamentStage ) {
			m_nTournamentGameSessions++;
		}
		else if ( GameSettings.CooperativeMode ) {
			m_nCoopGameSessions++;
		}
		else {
			m_nNormalGameSessions++;
		}
	}
	
	public static int TournamentSessionsCompleted
	{
		get { return m_nTournamentSessionsCompleted; }
	}
	
	public static int CoopSessionsCompleted
	{
		get { return m_nCoopSessionsCompleted; }
	}
	
	public static int NormalSessionsCompleted
	{
		get { return m_nNormalSessionsCompleted; }
	}
	
	public static void IncStageCompleted()
	{
		if ( m_fMissionStartTime > float.Epsilon ) {
			// Inc completed game session
			if ( GameSettings.IsSelectedTournamentStage ) {
				m_nTournamentSessionsCompleted++;
			}
			else if ( GameSettings.CooperativeMode ) {
				m_nCoopSessionsCompleted++;
			}
			else {
				m_nNormalSessionsCompleted++;
			}
		}
	}
	
	public static void IncMissionDistance( float fDistance )
	{
		if ( m_fMissionStartTime > float.Epsilon ) {
			// Add mission's time
			float fTime = Time.time - m_fMissionStartTime;
			m_fMissionStartTime = 0.0f;
			
			// Add game session time
			if ( GameSettings.IsSelectedTournamentStage ) {
				m_fTournamentTotalTime += fTime;
			}
			else if ( GameSettings.CooperativeMode ) {
				m_fCoopTotalTime += fTime;
			}
			else {
				m_fNormalTotalTime += fTime;
			}
			
			// Set distance
			SetStageDistance( fDistance );
		}
	}
	
	public static int TournamentSessionsFailed
	{
		get { return m_nTournamentSessionsFailed; }
	}
	
	public static float TournamentTotalTime
	{
		get { return m_fTournamentTotalTime; }
	}
	
	public static int CoopSessionsFailed
	{
		get { return m_nCoopSessionsFailed; }
	}
	
	public static float CoopTotalTime
	{
		get { return m_fCoopTotalTime; }
	}
	
	public static int NormalSessionsFailed
	{
		get { return m_nNormalSessionsFailed; }
	}
	
	public static float NormalTotalTime
	{
		get { return m_fNormalTotalTime; }
	}
	
	public static void IncStageFailed()
	{
		if ( m_fMissionStartTime > float.Epsilon ) {
			// Inc failed game session
			if ( GameSettings.IsSelectedTournamentStage ) {
				m_nTournamentSessionsFailed++;
			}
			else if ( GameSettings.CooperativeMode ) {
				m_nCoopSessionsFailed++;
			}
			else {
				m_nNormalSessionsFailed++;
			}
		}
	}
	
	public static void GameCompleted()
	{
		float fTotalGameTime = TotalGameTime;
		if ( m_fGameCompletedTime < 0.0f || fTotalGameTime<m_fGameCompletedTime ) {
			m_fGameCompletedTime = fTotalGameTime;
			PlayerPrefsWrapper.SetFloat( "Stats_GameCompletedTime", m_fGameCompletedTime );
		}
	}
	
	public static float TournamentTotalDistance
	{
		get { return m_fTournamentTotalDistance; }
	}
	
	public static float TournamentLongestDistance
	{
		get { return m_fTournamentLongestDistance; }
	}
	
	public static float CoopTotalDistance
	{
		get { return m_fCoopTotalDistance; }
	}
	
	public static float NormalTotalDistance
	{
		get { return m_fNormalTotalDistance; }
	}
	
	private static void SetStageDistance( float fDistance )
	{
		if ( GameSettings.IsSelectedTournamentStage ) {
			m_fTournamentTotalDistance += fDistance;
			m_fTournamentLongestDistance = Mathf.Max( m_fTournamentLongestDistance, fDistance );
			PlayerPrefsWrapper.SetFloat( "Stats_TournamentTotalDistance", m_fTournamentTotalDistance );
			PlayerPrefsWrapper.SetFloat( "Stats_TournamentLongestDistance", m_fTournamentLongestDistance );
		}
		else if ( GameSettings.CooperativeMode ) {
			m_fCoopTotalDistance += fDistance;
			PlayerPrefsWrapper.SetFloat( "Stats_CoopTotalDistance", m_fCoopTotalDistance );
		}
		else {
			m_fNormalTotalDistance += fDistance;
			PlayerPrefsWrapper.SetFloat( "Stats_NormalTotalDistance", m_fNormalTotalDistance );
		}
	}
	
	//***********************************************************************************
	// Game Center
	//***********************************************************************************
	void EvPlayerAuthenticated()
	{
		// Set current player ID
		FlurryWrapper.SetUserID( TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier );
	}
}
