/*
 * Base MonoBehaviour that keeps a leaderboard dialog's status text and score scroller in step with
 * login and connection state. Init clears the completion flag, subscribes handlers to static
 * events, then sets the status message. Show runs the same login and connection checks, but in the
 * normal case it picks its message from the stored error. Subclasses fill the empty hooks, such as
 * RetrieveScores and the alias and internet handlers, and call RetrieveScoresSuccess to reveal the
 * scroller.
 */
using UnityEngine;

/*
 This class is a Base class for controlling the data in the Leaderboard Dialog.
 Use Init() to initialize and to clear previous data.
 Use Visible Property or SetVisible() to update the slot animations.
 */
public class LeaderboardControler : MonoBehaviour
{
	// default localized texts
	protected const string LOCALIZATION_NO_INTERNET = "ID_M_083";
	protected const string LOCALIZATION_NO_ENTRIES = "ID_M_078";
	protected const string LOCALIZATION_UNKNOWN = "ID_ERROR_PROMPT";
	protected const string LOCALIZATION_UPDATING = "ID_M_082";
	protected const string LOCALIZATION_LOGGING = "ID_GM_028";	
	
	public TextMesh _Status;
	
	public DialogFadeInOut _Fade;
	public DialogCOScrollerOpt _Scroll;

	public float _DeltaScroll = 0.2f;
	
	/// <summary>
	/// Starts as NONE explicitly, because UNKNOWN is the enum's zero value and would otherwise be
	/// the default.
	/// </summary>
	protected EErrors m_eError = EErrors.NONE;
	protected int m_nPlayerIndex = -1;
	
	protected enum EErrors
	{
		UNKNOWN = 0,
		NONE,
		NO_INTERNET,
		NO_ENTRIES, 
		NOT_LOG_IN
	}
	
	/// <summary>
	/// The getter reports the GameObject's active state, while the setter works only through Show
	/// or Hide, which drive _Fade.
	/// </summary>
	public virtual bool Visible
	{
		get { return gameObject.activeInHierarchy; }
		set
		{
			if (value)
				Show();
			else
				Hide();
		}
	}
	
	#region Unity Functions
	protected virtual void Awake()
	{
		
	}
	
	/// <summary>
	/// The handlers hang off static events, so they are removed here to stop them firing on a
	/// destroyed object.
	/// </summary>
	protected virtual void OnDestroy()
	{
		UnregisterEvents();
	}
	#endregion
	#region Public Operations
	protected bool m_bRetrieveAllDataCompleted;
	public virtual void Init()
	{
		m_bRetrieveAllDataCompleted = false;		
		RegisterEvents();
		
		InitStatus();
	}
	protected virtual void InitStatus()
	{
		// When not logged in, status text appears only while a login is in progress. Otherwise the
		// label is hidden.
		if (!(TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn))
		{
			m_eError = EErrors.NOT_LOG_IN;
			if (TSingleton<IDGameCenterWrapper>.singleton.IsLoggingIn)
			{
				_Status.gameObject.SetActive(true);
				_Status.text = TSingleton<LocalizationManager>.singleton.GetText(LOCALIZATION_LOGGING);
			}
			else
				_Status.gameObject.SetActive(false);
		}	
		else if (!(SystemManager.IsInternetConnection) && 
			TSingleton<FriendsManager>.singleton.NumCachedSortedAllAppFriends < 2)
		{
			// Being offline alone is not enough for this branch. With two or more cached friends,
			// control falls through to the updating case.
			m_eError = EErrors.NO_INTERNET;
			_Status.gameObject.SetActive(true);
			_Status.text = TSingleton<LocalizationManager>.singleton.GetText(LOCALIZATION_NO_INTERNET);
		}
		else
		{
			m_eError = EErrors.NONE;
			// The label shows only when the scroller is empty, so rows already loaded are not
			// covered while an update runs.
			_Status.gameObject.SetActive( 0 == _Scroll.NumItems );
			_Status.text  = TSingleton<LocalizationManager>.singleton.GetText(LOCALIZATION_UPDATING);
		}
		// Every branch hides the scroller, and only RetrieveScoresSuccess shows it again.
		_Scroll.SetVisible(false);
	}
	
	public virtual void ScrollUp()
	{
		// The step is scaled by frame time, so scrolling speed per second stays the same when this
		// is called every frame. For example, 0.2 × 0.016 gives 0.0032 per frame at 60 fps. A
		// negative step moves up.
		_Scroll.MoveItems(-_DeltaScroll * Time.deltaTime);
	}
	
	public virtual void ScrollDown()
	{
		_Scroll.MoveItems(_DeltaScroll * Time.deltaTime);
	}
	
	protected virtual void RetrieveScores()
	{}
	
	protected virtual void RetrieveScoresSuccess()
	{
		_Status.gameObject.SetActive(false);
		_Scroll.SetVisible(true);
	}
	
	#endregion
	#region Protected Operations
	protected virtual void StartLogginToGC()
	{
		_Status.gameObject.SetActive(true);
		_Status.text = TSingleton<LocalizationManager>.singleton.GetText(LOCALIZATION_LOGGING);
	}
	protected virtual void RegisterEvents()
	{
		// Removing the handlers first keeps repeated Init calls from subscribing twice. Removing a
		// handler that was never added does nothing.
		UnregisterEvents();
		DialogLeaderboards.EventLogInSuccess += EvLogiInSuccess;
		
		IDGameCenterWrapper.EventLogOutCompleted += EvLogOutCompleted;
		IDGameCenterWrapper.EventStartLoggingIn	+= StartLogginToGC;
		IDGameCenterWrapperSteam.EventRetrieveAliasCompleted += EvRetrieveAliasCompleted;
		SystemManager.EventEndRefreshingInternetConnection += EvInternetStatusChanged;
	}
	
	protected virtual void UnregisterEvents()
	{
		DialogLeaderboards.EventLogInSuccess -= EvLogiInSuccess;
		
		IDGameCenterWrapper.EventLogOutCompleted -= EvLogOutCompleted;
		IDGameCenterWrapper.EventStartLoggingIn	-= StartLogginToGC;
		IDGameCenterWrapperSteam.EventRetrieveAliasCompleted -= EvRetrieveAliasCompleted;
		SystemManager.EventEndRefreshingInternetConnection -= EvInternetStatusChanged;
	}

	protected virtual void Show()
	{
		_Fade.Visible = true;
		if (!(TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn))
		{
			m_eError = EErrors.NOT_LOG_IN;
			if (TSingleton<IDGameCenterWrapper>.singleton.IsLoggingIn)
			{
				_Status.gameObject.SetActive(true);
				_Status.text = TSingleton<LocalizationManager>.singleton.GetText(LOCALIZATION_LOGGING);
			}
			else
			{
				_Status.gameObject.SetActive(false);
			}
		}	
		else if (!(SystemManager.IsInternetConnection) && 
		         TSingleton<FriendsManager>.singleton.NumCachedSortedAllAppFriends < 2)
		{
			m_eError = EErrors.NO_INTERNET;
			_Status.gameObject.SetActive(true);
			_Status.text = TSingleton<LocalizationManager>.singleton.GetText(LOCALIZATION_NO_INTERNET);
		}
		else
		{
			_Status.gameObject.SetActive( 0 == _Scroll.NumItems );			
			// Unlike InitStatus, this branch keeps m_eError unchanged. An error set earlier, such
			// as NO_ENTRIES from a subclass, therefore still picks the message.
			switch (m_eError)
			{
			case EErrors.UNKNOWN:
				_Status.text = TSingleton<LocalizationManager>.singleton.GetText(LOCALIZATION_UNKNOWN);
				break;
			case EErrors.NONE:
				_Status.text = TSingleton<LocalizationManager>.singleton.GetText(LOCALIZATION_UPDATING);
				break;
			case EErrors.NO_INTERNET:
				_Status.text = TSingleton<LocalizationManager>.singleton.GetText(LOCALIZATION_NO_INTERNET);
				break;
			case EErrors.NO_ENTRIES:
				_Status.text = TSingleton<LocalizationManager>.singleton.GetText(LOCALIZATION_NO_ENTRIES);
				break;
			// A stale NOT_LOG_IN from an earlier check still shows the logging text after login
			// succeeds.
			case EErrors.NOT_LOG_IN:
				_Status.text = TSingleton<LocalizationManager>.singleton.GetText(LOCALIZATION_LOGGING);
				break;
			default:
				_Status.text = TSingleton<LocalizationManager>.singleton.GetText(LOCALIZATION_UNKNOWN);
				break;
			}
		}
		
		_Scroll.SetVisible(false);
	}

	protected virtual void Hide()
	{
		_Fade.Visible = false;
	}
	
	public virtual void SetVisible( bool bVisible )
	{
		// This passes straight to _Fade, with none of the status checks that Show performs.
		_Fade.SetVisible(bVisible);
	}
	

	protected virtual void EvLogiInSuccess()
	{
		// After login the status is re-evaluated, but handlers are not re-registered and the
		// completion flag is not reset.
		InitStatus ();
	}
	
	protected virtual void EvLogOutCompleted()
	{
		// Goes through the Visible setter, so logging out fades the dialog out through Hide.
		Visible = false;
	}
	
	protected virtual void EvInternetStatusChanged( bool bIsActive )
	{
		
	}
	
	protected virtual void EvRetrieveAliasCompleted( string strPlayerID, string strAlias )
	{
		
	}
	
	protected virtual void EvRetrieveAvatarCompleted( string strPlayerID, Texture2D coAvatar )
	{
		
	}
	#endregion
}
