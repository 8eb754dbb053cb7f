/*
 * Shows a tournament ranking dialog with three pages of scores (world, local with surrounding
 * entries, and friends) for the current tournament leaderboard. Making the dialog visible runs
 * InitDialog, which sends the Game Center friend IDs to IDLeaderboards.getAllScore. The JSON reply
 * is parsed into four list/dictionary pairs, and user data and aliases are then requested for
 * every ID seen. Each of those two replies writes display names into the shared entries, drops
 * entries the reply lacks, and one frame later hands the lists to the ranking pages. Errors go
 * through ShowError, and the Back, push-notification, Game Center and Facebook login buttons are
 * handled through ButtonPressed and event callbacks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;

public class DialogTournamentGC : TDialog 
{
	#region public
	// Page 1
	public RankingMover			_RankingMover;
	// Push
	public DialogAnimInOutNormalized 	_PushInfoPopup;
	public GameObject 					_ActivatePushButton;
	// Info
	public TextMesh				_DialogStatus;
	// Popups
	public DialogSocials		_DialogSocials;
	public GamePadTournamentMover _GamePadLeaderboardMover;
	#endregion
	#region private
	/// <summary>
	/// Each list keeps entries in display order, and the dictionary of the same name indexes the
	/// same GCFriend objects by ID, so an alias written through a dictionary is what the page
	/// shows. The pairs are cleared, filled and pruned together and must stay in step.
	/// </summary>
	private List<IDGameCenterWrapper.GCFriend> 					m_vWorldLeaderboardsList 	= new List<IDGameCenterWrapper.GCFriend>();
	private List<IDGameCenterWrapper.GCFriend> 					m_vLocalLeaderboardsList 	= new List<IDGameCenterWrapper.GCFriend>();
	/// <summary>
	/// Filled from the "local_surrounding" array and passed to page 1 together with the local list.
	/// </summary>
	private List<IDGameCenterWrapper.GCFriend> 					m_vLocalLeaderboardsSurroundingList = new List<IDGameCenterWrapper.GCFriend>();
	private List<IDGameCenterWrapper.GCFriend> 					m_vFriendsLeaderboardsList 	= new List<IDGameCenterWrapper.GCFriend>();
	private Dictionary<string, IDGameCenterWrapper.GCFriend>	m_vWorldLeaderboardsDictionary 	= new Dictionary<string, IDGameCenterWrapper.GCFriend>();
	private Dictionary<string, IDGameCenterWrapper.GCFriend>	m_vLocalLeaderboardsDictionary 	= new Dictionary<string, IDGameCenterWrapper.GCFriend>();
	private Dictionary<string, IDGameCenterWrapper.GCFriend>	m_vLocalLeaderboardsSurroundingDictionary = new Dictionary<string, IDGameCenterWrapper.GCFriend>();
	private Dictionary<string, IDGameCenterWrapper.GCFriend>	m_vFriendsLeaderboardsDictionary = new Dictionary<string, IDGameCenterWrapper.GCFriend>();
	#endregion
	#region static
	#endregion

	#region DECLARATION
	/// <summary>
	/// InitDialog reruns every time the dialog is made visible, so the scores are fetched again on
	/// each opening. Hiding does no cleanup here.
	/// </summary>
	public override bool	Visible
	{
	  get { return( base.Visible );}
	  set {
		  	base.Visible = value;
			if( value )
				InitDialog();
		}
	}
	#endregion
	
	#region INHERITED
	/// <summary>
	/// Hides the dialog through the Visible setter, which skips InitDialog for false. It then hooks
	/// the gamepad mover's page-switch and focus events and puts initial focus on BtnBack.
	/// </summary>
	protected override void	Start()
	{
		base.Start();
		
		_DialogSocials.Init();
		Visible = false;
		
		_GamePadLeaderboardMover.EventSwitchLeaderboard += EvSwitchLeaderboard;
		_GamePadLeaderboardMover.EvSelectNextComponent += SetGamePadSetFocus;
		SetGamePadSetFocus(GetDialogComponent("BtnBack"));
	}
	
	
	/// <summary>
	/// Detaches the Game Center and Facebook data handlers so the static events keep no reference
	/// to a destroyed dialog.
	/// </summary>
	public override void OnDestroy()
	{
		base.OnDestroy();
		IDGameCenterWrapper.EventRetrieveUsersDataSuccess 	-= EvRetrievePlayersDataCompleted;
		IDGameCenterWrapper.EventRetrieveUsersDataFailed 	-= EvRetrievePlayersDataFailed;
		IDFacebookWrapper.EventRetrievePlayersDataSuccess 	-= EvRetrievePlayersDataCompleted;
		IDFacebookWrapper.EventRetrievePlayersDataFailed 	-= EvRetrievePlayersDataFailed;
		IDGameCenterWrapper.EventRetrieveAliasesSuccess		-= EvRetrieveAliasesSuccess;
		IDGameCenterWrapper.EventRetrieveAliasesFailed 		-= EvRetrievePlayersDataFailed;
	}
	
	/// <summary>
	/// Moving gamepad focus onto any component other than BtnBack presses it at once, so focusing a
	/// tab or dot switches the page without a confirm button. The touch ID -1 and null camera are
	/// passed because no touch is involved.
	/// </summary>
	public override void SetGamePadSetFocus(TDialogComponent coSelected) 
	{
		base.SetGamePadSetFocus(coSelected);
		if (m_COSelectedDialogComponent != null && m_COSelectedDialogComponent.name != "BtnBack")
		{
			ButtonPressed(m_COSelectedDialogComponent,-1,null);
		}
	}
	#endregion

	#region DIALOG FUNCS
	/// <summary>
	/// The score request needs at least one friend ID; with a null or empty friend set no request
	/// is sent and ShowError picks the message. The push button is hidden only when the
	/// "PushAllowed" preference exists and is nonzero, which EvBtnNotificationYesPressed sets.
	/// </summary>
	private void	InitDialog()
	{
		_RankingMover.Init();
		SetGamePadSetFocus(GetDialogComponent("BtnBack"));
		
		Dictionary<string, IDGameCenterWrapper.GCFriend> vAllFriends = TSingleton<IDGameCenterWrapper>.singleton.GetAllFriends();
		if( vAllFriends != null && vAllFriends.Count > 0)
		{
			SetDialogSocialsVisible(false);
			
			// Return all score
			string[] vPlayerIDs = new List<string>( vAllFriends.Keys ).ToArray();
			_DialogStatus.gameObject.SetActive(true);
			_DialogStatus.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_082");
			
			// The IDs are sent as a JSON array string. The reply arrives in
			// EvRetrieveTournamentAllScoresCompleted, and the status text stays shown until
			// DelayInitScroll or ShowError changes it.
			IDLeaderboards.getAllScore( Tournament.singleton.LeaderboardID(),  Json.encode(vPlayerIDs),
                                                                                                EvRetrieveTournamentAllScoresCompleted);
		}
		else
		{
			SetDialogSocialsVisible(false);
			ShowError(TSingleton<LocalizationManager>.singleton.GetText("ID_M_077"));
		}
		
		if( PlayerPrefsWrapper.HasKey("PushAllowed"))
		{
			int nAllowed = PlayerPrefsWrapper.GetInt("PushAllowed");
			if( nAllowed != 0 )
			{
				_ActivatePushButton.SetActive(false);
			}
		}
	}
	#endregion
	
	#region INPUT
	/// <summary>
	/// Dots and tab buttons map to the same page indices: 0 world, 1 local, 2 friends. This matches
	/// the order in which DelayInitScroll fills _RankingMover._Pages. Unknown names are ignored.
	/// </summary>
	override protected void 	ButtonPressed( TDialogComponent coDialogComponent, int nTouchID, Camera coCamera )
	{
		switch( coDialogComponent.name )
		{
			case "BtnBack"				: EvBtnBackPressed(); break;
			case "BtnActivatePush"		: EvBtnActivatePushPressed();	break;
			case "BtnNotificationNo"	: EvBtnNotificationNoPressed();	break;
			case "BtnNotificationYes"	: EvBtnNotificationYesPressed(); break;
			case "BtnGameCenter"		: EvBtnGameCenterPressed(); 	break;
			case "Dot_1"				: _RankingMover.MoveTo(0);			break;
			case "Dot_2"				: _RankingMover.MoveTo(1);			break;
			case "Dot_3"				: _RankingMover.MoveTo(2);			break;
			case "BtnAndroidLogInFb"	: EvBtnLogInToFB(); break;
			case "BtnWorld"				: _RankingMover.MoveTo(0);			break;
			case "BtnLocal"				: _RankingMover.MoveTo(1);			break;
			case "BtnFriends"			: _RankingMover.MoveTo(2);			break;
		}
	}
	#endregion
	
	#region FUNCTIONS
	/// <summary>
	/// Chooses one message in this order: no internet connection wins, then the socials dialog if
	/// it can be shown, and only otherwise the given error text. Each branch leaves exactly one of
	/// the status text and the socials dialog showing.
	/// </summary>
	private void 	ShowError( string strError )
	{
		if( !SystemManager.IsInternetConnection )
		{
			_DialogStatus.gameObject.SetActive(true);
			_DialogStatus.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_083");
			SetDialogSocialsVisible(false);
		}
		else if( _DialogSocials.CanShowDialog() )
		{
			_DialogStatus.gameObject.SetActive(false);
			SetDialogSocialsVisible(true);
		}
		else
		{
			_DialogStatus.gameObject.SetActive(true);
			_DialogStatus.text = strError;
			SetDialogSocialsVisible(false);
		}
	}

	/// <summary>
	/// On success the reply must contain "friends", "regional", "local_surrounding" and "global"
	/// arrays. m_vUsersDictionary collects each distinct ID across all four, and its keys drive the
	/// follow-up user-data and alias requests. If no IDs are found, or the request failed,
	/// ShowError runs instead.
	/// </summary>
	private void EvRetrieveTournamentAllScoresCompleted(bool bSuccess, string jSon)
	{
		if(bSuccess)
		{
			Dictionary<string, IDGameCenterWrapper.GCFriend> m_vUsersDictionary = new Dictionary<string, IDGameCenterWrapper.GCFriend>();
			var usersData = Json.decode<JsonObject>(jSon);
			
			
			JsonArray vRawData = (JsonArray) usersData["friends"];
			m_vFriendsLeaderboardsDictionary.Clear();
			m_vFriendsLeaderboardsList.Clear();
			string strId = string.Empty;
			// Each friends item is an object with "id" and "val". A "val" that does not parse as
			// long still adds the entry, with value 0. Empty IDs and IDs already added are
			// skipped, so the first occurrence wins.
			foreach(var item in vRawData)
			{
				var itemDictionary = Json.decode<JsonObject>(item.ToString());
				long lValue = 0;
				if( long.TryParse( itemDictionary["val"].ToString(), out lValue ) )
				{
			        strId = itemDictionary["id"].ToString();
					if( !string.IsNullOrEmpty(strId) &&
						!m_vFriendsLeaderboardsDictionary.ContainsKey(strId))
					{
						// The rank passed here is only the insertion position; it is replaced
						// after sorting below.
						IDGameCenterWrapper.GCFriend cFr = new IDGameCenterWrapper.GCFriend( true, strId, strId, string.Empty, lValue, m_vFriendsLeaderboardsList.Count+1);
						m_vFriendsLeaderboardsList.Add(cFr);
						m_vFriendsLeaderboardsDictionary.Add(cFr._Id, cFr);
						if( !m_vUsersDictionary.ContainsKey(cFr._Id) )
								m_vUsersDictionary.Add(cFr._Id, cFr);
					}
				}
				else
				{
					strId =  itemDictionary["id"].ToString();
					if( !string.IsNullOrEmpty(strId) &&
					    !m_vFriendsLeaderboardsDictionary.ContainsKey(strId))
					{
						IDGameCenterWrapper.GCFriend cFr = new IDGameCenterWrapper.GCFriend( true, strId, strId, string.Empty, 0, m_vFriendsLeaderboardsList.Count+1);
						m_vFriendsLeaderboardsList.Add(cFr);
						m_vFriendsLeaderboardsDictionary.Add(cFr._Id, cFr);
						if( !m_vUsersDictionary.ContainsKey(cFr._Id) )
							m_vUsersDictionary.Add(cFr._Id, cFr);
					}
				}
			}
			// Order friends
			if( m_vFriendsLeaderboardsList.Count > 0)
			{
				// Sorts by value, highest first, then renumbers ranks from 1. For example, values
				// 5, 12, 9 become 12, 9, 5 with ranks 1, 2, 3. Equal values get consecutive ranks
				// in whatever order the sort leaves them.
				m_vFriendsLeaderboardsList.Sort(SortFriends);
				for(int i = 0; i < m_vFriendsLeaderboardsList.Count; ++i)
				{
					m_vFriendsLeaderboardsList[i]._Rank = i+1;
				}
			}
			
			JsonArray vRawDataReg = (JsonArray) usersData["regional"];
			int nConut = 0;
			string strNonSurroundingId = string.Empty;
			m_vLocalLeaderboardsDictionary.Clear();
			m_vLocalLeaderboardsList.Clear();
			// The regional array is flat pairs: even positions hold an ID and odd positions hold
			// its score. For ["a","10","b","x"], a gets 10 with rank 1 and b gets 0 (unparseable)
			// with rank 2. These ranks follow array order and are not re-sorted, and a trailing ID
			// without a score never produces an entry.
			foreach(var item in vRawDataReg)
			{
				if( nConut%2 == 0 )
				{
					strNonSurroundingId = item.ToString();
				}
				else
				{
					int nValue = 0;
					if(int.TryParse(item.ToString(), out nValue ))
					{
						if( !string.IsNullOrEmpty(strNonSurroundingId) &&
							!m_vLocalLeaderboardsDictionary.ContainsKey(strNonSurroundingId))
						{
							IDGameCenterWrapper.GCFriend cFr = new IDGameCenterWrapper.GCFriend( false, strNonSurroundingId, strNonSurroundingId, string.Empty, nValue, m_vLocalLeaderboardsList.Count+1);
							m_vLocalLeaderboardsList.Add(cFr);
							m_vLocalLeaderboardsDictionary.Add(cFr._Id, cFr);
							if( !m_vUsersDictionary.ContainsKey(cFr._Id) )
								m_vUsersDictionary.Add(cFr._Id, cFr);
						}
					}
					else
					{
						if( !string.IsNullOrEmpty(strNonSurroundingId) &&
						    !m_vLocalLeaderboardsDictionary.ContainsKey(strNonSurroundingId))
						{
							IDGameCenterWrapper.GCFriend cFr = new IDGameCenterWrapper.GCFriend( false, strNonSurroundingId, strNonSurroundingId, string.Empty, 0, m_vLocalLeaderboardsList.Count+1);
							m_vLocalLeaderboardsList.Add(cFr);
							m_vLocalLeaderboardsDictionary.Add(cFr._Id, cFr);
							if( !m_vUsersDictionary.ContainsKey(cFr._Id) )
								m_vUsersDictionary.Add(cFr._Id, cFr);
						}
					}
				}
				++nConut;
			}
			
			
			// Uses the same pair layout and rules as the regional array, feeding the surrounding
			// list shown with the local page.
			JsonArray vRawDataRegSur = (JsonArray) usersData["local_surrounding"];
			nConut = 0;
			strNonSurroundingId = string.Empty;
			m_vLocalLeaderboardsSurroundingDictionary.Clear();
			m_vLocalLeaderboardsSurroundingList.Clear();
			foreach(var item in vRawDataRegSur)
			{
				if( nConut%2 == 0 )
				{
					strNonSurroundingId = item.ToString();
				}
				else
				{
					int nValue = 0;
					if(int.TryParse(item.ToString(), out nValue ))
					{
						if( !string.IsNullOrEmpty(strNonSurroundingId) &&
						    !m_vLocalLeaderboardsSurroundingDictionary.ContainsKey(strNonSurroundingId))
						{
							IDGameCenterWrapper.GCFriend cFr = new IDGameCenterWrapper.GCFriend( false, strNonSurroundingId, strNonSurroundingId, string.Empty, nValue, m_vLocalLeaderboardsSurroundingList.Count+1);
							m_vLocalLeaderboardsSurroundingList.Add(cFr);
							m_vLocalLeaderboardsSurroundingDictionary.Add(cFr._Id, cFr);
							if( !m_vUsersDictionary.ContainsKey(cFr._Id) )
								m_vUsersDictionary.Add(cFr._Id, cFr);
						}
					}
					else
					{
						if( !string.IsNullOrEmpty(strNonSurroundingId) &&
						    !m_vLocalLeaderboardsSurroundingDictionary.ContainsKey(strNonSurroundingId))
						{
							IDGameCenterWrapper.GCFriend cFr = new IDGameCenterWrapper.GCFriend( false, strNonSurroundingId, strNonSurroundingId, string.Empty, 0, m_vLocalLeaderboardsSurroundingList.Count+1);
							m_vLocalLeaderboardsSurroundingList.Add(cFr);
							m_vLocalLeaderboardsSurroundingDictionary.Add(cFr._Id, cFr);
							if( !m_vUsersDictionary.ContainsKey(cFr._Id) )
								m_vUsersDictionary.Add(cFr._Id, cFr);
						}
					}
				}
				++nConut;
			}
			
			
			// Uses the same pair layout again, for the world page. Scores here parse as int, while
			// the friends loop parses long.
			JsonArray vRawDataGlo = (JsonArray) usersData["global"];
			nConut = 0;
			strNonSurroundingId = string.Empty;
			m_vWorldLeaderboardsDictionary.Clear();
			m_vWorldLeaderboardsList.Clear();
			foreach(var item in vRawDataGlo)
			{
				if( nConut%2 == 0 )
				{
					strNonSurroundingId = item.ToString();
				}
				else
				{
					int nValue = 0;
					if(int.TryParse(item.ToString(), out nValue ))
					{
						if( !string.IsNullOrEmpty(strNonSurroundingId) &&
							!m_vWorldLeaderboardsDictionary.ContainsKey(strNonSurroundingId))
						{
							IDGameCenterWrapper.GCFriend cFr = new IDGameCenterWrapper.GCFriend( false, strNonSurroundingId, strNonSurroundingId, string.Empty, nValue, m_vWorldLeaderboardsList.Count+1);
							m_vWorldLeaderboardsList.Add(cFr);
							m_vWorldLeaderboardsDictionary.Add(cFr._Id, cFr);
							if( !m_vUsersDictionary.ContainsKey(cFr._Id) )
								m_vUsersDictionary.Add(cFr._Id, cFr);
						}
					}
					else
					{
						if( !string.IsNullOrEmpty(strNonSurroundingId) &&
						    !m_vWorldLeaderboardsDictionary.ContainsKey(strNonSurroundingId))
						{
							IDGameCenterWrapper.GCFriend cFr = new IDGameCenterWrapper.GCFriend( false, strNonSurroundingId, strNonSurroundingId, string.Empty, 0, m_vWorldLeaderboardsList.Count+1);
							m_vWorldLeaderboardsList.Add(cFr);
							m_vWorldLeaderboardsDictionary.Add(cFr._Id, cFr);
							if( !m_vUsersDictionary.ContainsKey(cFr._Id) )
								m_vUsersDictionary.Add(cFr._Id, cFr);
						}
					}
				}
				++nConut;
			}
			
			if( m_vUsersDictionary.Count == 0)
			{
				ShowError(TSingleton<LocalizationManager>.singleton.GetText("ID_M_077"));
			}
			else
			{
				// Handlers are attached only now, just before both requests are sent, and each
				// success handler detaches its own event when it runs. Both requests get the same
				// IDs, and each reply is processed on its own.
				IDGameCenterWrapper.EventRetrieveUsersDataSuccess 	+= EvRetrievePlayersDataCompleted;
				IDGameCenterWrapper.EventRetrieveUsersDataFailed 	+= EvRetrievePlayersDataFailed;
				IDGameCenterWrapper.EventRetrieveAliasesSuccess		+= EvRetrieveAliasesSuccess;
				IDGameCenterWrapper.EventRetrieveAliasesFailed 		+= EvRetrievePlayersDataFailed;
				string[] vUserIDs = new List<string>( m_vUsersDictionary.Keys ).ToArray();
				TSingleton<IDGameCenterWrapper>.singleton.RetrieveUsersData(vUserIDs, true, false);
				TSingleton<IDGameCenterWrapper>.singleton.RetrieveAliases(vUserIDs);
			}
		}
		else
		{
			ShowError(TSingleton<LocalizationManager>.singleton.GetText("ID_M_077"));
		}

	}
	/// <summary>
	/// For each returned user, the alias comes from the linked Facebook friend when FriendsManager
	/// maps the Game Center ID to one; otherwise it comes from the returned data. The alias is
	/// written into every dictionary that holds that ID.
	/// </summary>
	private void	EvRetrievePlayersDataCompleted( Dictionary<string, IDGameCenterWrapper.GCFriend> gcFriends )
	{
		IDGameCenterWrapper.EventRetrieveUsersDataSuccess -= EvRetrievePlayersDataCompleted;
		IDFacebookWrapper.EventRetrievePlayersDataSuccess -= EvRetrievePlayersDataCompleted;
		foreach( KeyValuePair<string, IDGameCenterWrapper.GCFriend> c in gcFriends )
		{
			IDGameCenterWrapper.GCFriend bIsSocial = null;
			if(TSingleton<FriendsManager>.singleton.HasGCidFBid(c.Value._Id))
			{
				bIsSocial = TSingleton<FriendsManager>.singleton.GetAppFbFriend(TSingleton<FriendsManager>.singleton.GetGCidToFBid(c.Value._Id));
			}
			
			if( m_vFriendsLeaderboardsDictionary.ContainsKey( c.Value._Id ))
			{
				m_vFriendsLeaderboardsDictionary[c.Value._Id]._Alias = (bIsSocial == null)? c.Value._Alias : bIsSocial._Alias;
			}
			if( m_vLocalLeaderboardsDictionary.ContainsKey( c.Value._Id ))
			{
				m_vLocalLeaderboardsDictionary[c.Value._Id]._Alias = (bIsSocial == null)? c.Value._Alias : bIsSocial._Alias;
			}
			if( m_vLocalLeaderboardsSurroundingDictionary.ContainsKey( c.Value._Id ))
			{
				m_vLocalLeaderboardsSurroundingDictionary[c.Value._Id]._Alias = (bIsSocial == null)? c.Value._Alias : bIsSocial._Alias;
			}
			if( m_vWorldLeaderboardsDictionary.ContainsKey( c.Value._Id ))
			{
				m_vWorldLeaderboardsDictionary[c.Value._Id]._Alias = (bIsSocial == null)? c.Value._Alias : bIsSocial._Alias;
			}
		}
			// Remove not found friends
			for(int i = m_vFriendsLeaderboardsList.Count-1; i >= 0; --i)
			{
				// Walking backwards lets RemoveAt run without skipping the next entry. Any ID
				// missing from the reply is removed from both the list and its dictionary.
				if( !gcFriends.ContainsKey(m_vFriendsLeaderboardsList[i]._Id))
				{
					m_vFriendsLeaderboardsDictionary.Remove(m_vFriendsLeaderboardsList[i]._Id);
					m_vFriendsLeaderboardsList.RemoveAt(i);
				}
			}
			for(int i = m_vLocalLeaderboardsList.Count-1; i >= 0; --i)
			{
				if( !gcFriends.ContainsKey(m_vLocalLeaderboardsList[i]._Id))
				{
					m_vLocalLeaderboardsDictionary.Remove(m_vLocalLeaderboardsList[i]._Id);
					m_vLocalLeaderboardsList.RemoveAt(i);
				}
			}
			for(int i = m_vLocalLeaderboardsSurroundingList.Count-1; i >= 0; --i)
			{
				if( !gcFriends.ContainsKey(m_vLocalLeaderboardsSurroundingList[i]._Id))
				{
					m_vLocalLeaderboardsSurroundingDictionary.Remove(m_vLocalLeaderboardsSurroundingList[i]._Id);
					m_vLocalLeaderboardsSurroundingList.RemoveAt(i);
				}
			}
			for(int i = m_vWorldLeaderboardsList.Count-1; i >= 0; --i)
			{
				if( !gcFriends.ContainsKey(m_vWorldLeaderboardsList[i]._Id))
				{
					
					m_vWorldLeaderboardsDictionary.Remove(m_vWorldLeaderboardsList[i]._Id);
					m_vWorldLeaderboardsList.RemoveAt(i);
				}
			}
		
		// The pages are filled through DelayInitScroll. Because this also runs after the alias
		// reply, the pages can be initialised twice.
		StartCoroutine( DelayInitScroll() );
	}
		
	
	/// <summary>
	/// Performs the same merge as EvRetrievePlayersDataCompleted, keyed by the alias map. The alias
	/// is the map value unless a linked Facebook friend supplies one, and entries whose ID is
	/// absent from the map are removed from all four lists.
	/// </summary>
	private void	EvRetrieveAliasesSuccess( Dictionary<string, string> vAliases )
	{
		IDGameCenterWrapper.EventRetrieveAliasesSuccess-= EvRetrieveAliasesSuccess;
		foreach( KeyValuePair<string, string> c in vAliases )
		{
			IDGameCenterWrapper.GCFriend bIsSocial = null;
			if(TSingleton<FriendsManager>.singleton.HasGCidFBid(c.Key))
			{
				bIsSocial = TSingleton<FriendsManager>.singleton.GetAppFbFriend(TSingleton<FriendsManager>.singleton.GetGCidToFBid(c.Key));
			}
			
			if( m_vFriendsLeaderboardsDictionary.ContainsKey( c.Key ))
			{
				m_vFriendsLeaderboardsDictionary[c.Key]._Alias = (bIsSocial == null)? c.Value : bIsSocial._Alias;
			}
			if( m_vLocalLeaderboardsDictionary.ContainsKey( c.Key ))
			{
				m_vLocalLeaderboardsDictionary[c.Key]._Alias = (bIsSocial == null)? c.Value : bIsSocial._Alias;
			}
			if( m_vLocalLeaderboardsSurroundingDictionary.ContainsKey( c.Key ))
			{
				m_vLocalLeaderboardsSurroundingDictionary[c.Key]._Alias = (bIsSocial == null)? c.Value : bIsSocial._Alias;
			}
			if( m_vWorldLeaderboardsDictionary.ContainsKey( c.Key ))
			{
				m_vWorldLeaderboardsDictionary[c.Key]._Alias = (bIsSocial == null)? c.Value : bIsSocial._Alias;
			}
		}
		
			// Remove not found friends
			for(int i = m_vFriendsLeaderboardsList.Count-1; i >= 0; --i)
			{
				if( !vAliases.ContainsKey(m_vFriendsLeaderboardsList[i]._Id))
				{
					m_vFriendsLeaderboardsDictionary.Remove(m_vFriendsLeaderboardsList[i]._Id);
					m_vFriendsLeaderboardsList.RemoveAt(i);
				}
			}
			for(int i = m_vLocalLeaderboardsList.Count-1; i >= 0; --i)
			{
				if( !vAliases.ContainsKey(m_vLocalLeaderboardsList[i]._Id))
				{
					m_vLocalLeaderboardsDictionary.Remove(m_vLocalLeaderboardsList[i]._Id);
					m_vLocalLeaderboardsList.RemoveAt(i);
				}
			}
			for(int i = m_vLocalLeaderboardsSurroundingList.Count-1; i >= 0; --i)
			{
				if( !vAliases.ContainsKey(m_vLocalLeaderboardsSurroundingList[i]._Id))
				{
					m_vLocalLeaderboardsSurroundingDictionary.Remove(m_vLocalLeaderboardsSurroundingList[i]._Id);
					m_vLocalLeaderboardsSurroundingList.RemoveAt(i);
				}
			}
			for(int i = m_vWorldLeaderboardsList.Count-1; i >= 0; --i)
			{
				if( !vAliases.ContainsKey(m_vWorldLeaderboardsList[i]._Id))
				{
					
					m_vWorldLeaderboardsDictionary.Remove(m_vWorldLeaderboardsList[i]._Id);
					m_vWorldLeaderboardsList.RemoveAt(i);
				}
			} 
			
		StartCoroutine( DelayInitScroll() );
		
	}
	
	/// <summary>
	/// Yields one frame, then hides the status text and socials dialog and gives each page its
	/// lists. The friends page also receives _DialogSocials.
	/// </summary>
	private IEnumerator DelayInitScroll()
	{
		yield return null;
		
		_DialogStatus.gameObject.SetActive(false);
		SetDialogSocialsVisible(false);
		_RankingMover._Pages[0].InitScroll(m_vWorldLeaderboardsList);
		_RankingMover._Pages[1].InitScroll(m_vLocalLeaderboardsList, m_vLocalLeaderboardsSurroundingList);
		_RankingMover._Pages[2].InitScroll(m_vFriendsLeaderboardsList,_DialogSocials);
	}
	
	/// <summary>
	/// A failure of either follow-up request clears the status text, detaches the failure handlers
	/// and falls back to ShowError. The lists parsed earlier are left as they are, and this path
	/// does not hand them to the pages.
	/// </summary>
	private void	EvRetrievePlayersDataFailed( string strError )
	{
		_DialogStatus.gameObject.SetActive(false);
		// Unsuscribe to events
		IDGameCenterWrapper.EventRetrieveUsersDataFailed 	-= EvRetrievePlayersDataFailed;
		IDFacebookWrapper.EventRetrievePlayersDataFailed 	-= EvRetrievePlayersDataFailed;
		IDGameCenterWrapper.EventRetrieveAliasesFailed 		-= EvRetrievePlayersDataFailed;
		ShowError(TSingleton<LocalizationManager>.singleton.GetText("ID_M_077"));
	}
	
	
	// Push Button press
	private void	EvBtnActivatePushPressed()
	{
		// "DGC_SNoti" is only written here; the popup then asks for confirmation.
		PlayerPrefsWrapper.SetInt("DGC_SNoti", 1);
		_PushInfoPopup.Visible = true;
	}
	
	private void	EvBtnNotificationNoPressed()
	{
		_PushInfoPopup.Visible = false;
	}
	
	private void	EvBtnNotificationYesPressed()
	{
		// Storing "PushAllowed" makes later InitDialog calls keep the activate button hidden.
		// Registration is skipped when no PushNotifications instance exists.
		PlayerPrefsWrapper.SetInt("PushAllowed", 1);
		if( PushNotifications.singleton != null )
			PushNotifications.singleton.Register();
		_PushInfoPopup.Visible = false;
		_ActivatePushButton.SetActive(false);
	}
	
	/// <summary>
	/// Escape closes the push popup first if it is open; only a second press leaves the dialog.
	/// </summary>
	public override void EvKeyESCPressed()
	{
		if(_PushInfoPopup.Visible)
		{
			EvBtnNotificationNoPressed();
		}
		else
			EvBtnBackPressed();
	}
	private void	EvBtnBackPressed()
	{
		// Stopping coroutines cancels any pending page fill or leaderboard display. Removing the
		// handler before adding it keeps one subscription when Back is pressed repeatedly. The
		// Facebook login handlers are detached so a late login reply does not call InitDialog on a
		// dialog being left.
		StopAllCoroutines();
		FadeScreen.EventEndShowing 	-= EvFadeScreenEndShowingBtnBack;
		FadeScreen.EventEndShowing 	+= EvFadeScreenEndShowingBtnBack;
		TSingleton<FadeScreen>.singleton.Visible	= true;
		
		// Unsuscribe
		FriendsManager.EventLogInToFBSuccess 	-= EvLoggedToFbSuccess;
		IDFacebookWrapper.EventLogInFailed		-= EvLoggedToFbFailed;
	}
	
	/// <summary>
	/// Runs once the fade has finished showing. It hides this dialog, detaches the handler, shows
	/// the stage selection dialog and lifts the fade.
	/// </summary>
	public void		EvFadeScreenEndShowingBtnBack()
	{
		Visible	= false;
		FadeScreen.EventEndShowing 	-= EvFadeScreenEndShowingBtnBack;
		TSingleton<DialogManager>.singleton.ShowDialog( "DialogSelectStage" );
		TSingleton<FadeScreen>.singleton.Visible	= false;
	}
	
	/// <summary>
	/// Fades the music out, and DelayShowLeaderboard opens the native leaderboard panel 0.5 seconds
	/// later. The panel uses the fixed ID "GlobalHS", not the tournament leaderboard ID.
	/// </summary>
	private void		EvBtnGameCenterPressed()
	{
		StopAllCoroutines();
		TSingleton<MainMenuMusicManager>.singleton.FadeOut();
		StartCoroutine(DelayShowLeaderboard());
	}
	
	public IEnumerator	DelayShowLeaderboard()
	{
		yield return new WaitForSeconds(0.5f);
		TSingleton<IDGameCenterWrapper>.singleton.ShowPanelLeaderboard("GlobalHS");
	}
	
	/// <summary>
	/// Comparison for List.Sort that orders by _Value, highest first. It returns 1 when the first
	/// value is smaller, so comparing 9 with 12 yields 1 and 12 goes first.
	/// </summary>
	private int	SortFriends( IDGameCenterWrapper.GCFriend cFr1, IDGameCenterWrapper.GCFriend cFr2 )
	{
		if( cFr1._Value < cFr2._Value )
			return 1;
		else if( cFr1._Value > cFr2._Value )
			return -1;
		else
			return 0;
	}
	
	/// <summary>
	/// Removing each handler before adding it keeps one subscription per event even after repeated
	/// taps. The socials dialog is hidden while login runs.
	/// </summary>
	private void	EvBtnLogInToFB()
	{
		FriendsManager.EventLogInToFBSuccess 	-= EvLoggedToFbSuccess;
		FriendsManager.EventLogInToFBSuccess 	+= EvLoggedToFbSuccess;
		IDFacebookWrapper.EventLogInFailed		-= EvLoggedToFbFailed;
		IDFacebookWrapper.EventLogInFailed		+= EvLoggedToFbFailed;
		SetDialogSocialsVisible(false);
		TSingleton<FriendsManager>.singleton.LogInToFb();
	}
	
	/// <summary>
	/// Success and failure both rerun InitDialog one frame later, so either outcome refreshes the
	/// friend check and the scores.
	/// </summary>
	private void	EvLoggedToFbSuccess()
	{
		StopCoroutine("DelayedInit");
		StartCoroutine(DelayedInit());
	}
	private void	EvLoggedToFbFailed( string strError)
	{
		StopCoroutine("DelayedInit");
		StartCoroutine(DelayedInit());
	}
	
	/// <summary>
	/// Moves to the next page for true and the previous page for false.
	/// </summary>
	private void	EvSwitchLeaderboard( bool bNextLeaderboard )
	{
		if( bNextLeaderboard )
			_RankingMover.MoveToNextPage();
		else
			_RankingMover.MoveToPrevPage();
	}
	
	private IEnumerator	DelayedInit()
	{
		yield return null;
		InitDialog();
	}
	
	private void	SetDialogSocialsVisible( bool bVisible )
	{
		if( bVisible )
		{
			_DialogSocials.Show();
		}else
		{
			_DialogSocials.Hide();
		}
	}
	
	/// <summary>
	/// Scrolling happens only while some component has gamepad focus. The offset scales with the
	/// stick value and frame time: fValue 1 at deltaTime 0.02 gives -150 × 1 × 0.02 = -3.
	/// </summary>
	public override void EvGamePadAnalogButtonUpdated( GamePad.EGamePadButton eButton, float fValue, int nGamePadId )
	{
		base.EvGamePadAnalogButtonUpdated(eButton, fValue, nGamePadId);
		if (this.m_COSelectedDialogComponent != null)
		{
        	if(eButton == GamePad.EGamePadButton.DPadDown)
				_RankingMover.MoveSelectedPage(-150.0f * fValue * Time.deltaTime);
			else if(eButton == GamePad.EGamePadButton.DPadUp)
				_RankingMover.MoveSelectedPage(-150.0f * fValue * Time.deltaTime);
		}
	}
	#endregion
	/// <summary>
	/// Editor context-menu helper that rotates _Components so the last item becomes first. [A, B,
	/// C] becomes [C, A, B, C] after the insert and [C, A, B] after removing the tail. An empty
	/// array throws at the index.
	/// </summary>
	[ContextMenu("MoveLastToFirst")]
	public void MovelastToFirst()
	{
		List<TDialogComponent> _TmpComponents = new List<TDialogComponent>(_Components);
		_TmpComponents.Insert(0, _TmpComponents[_TmpComponents.Count-1]);
		_TmpComponents.RemoveAt(_TmpComponents.Count-1);
		_Components = _TmpComponents.ToArray();
	}
}
