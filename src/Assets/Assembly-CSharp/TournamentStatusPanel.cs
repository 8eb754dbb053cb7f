/*
 * Shows one of four fade dialogs (log in, tournament active, tournament not active, no
 * connection), picked from stage progress, internet connection, login status and whether the
 * tournament is active. Init hides every dialog and picks the starting state. While the component
 * is enabled, Update re-checks that state every frame and runs the countdown for the active and
 * not-active states. When the state changes, Update hides the old dialog and shows the new one
 * through Visible. Selected toggles visibility and subscribes to the login and connection events,
 * which switch dialogs directly without waiting for Update.
 */
using UnityEngine;

public class TournamentStatusPanel : MonoBehaviour
{
	public enum EState
	{
		HIDE,
		LOG_IN,
		ACTIVE,
		NOT_ACTIVE,
		NO_INTERNET_CONNECTION
	}

	public DialogFadeInOut _LogInFadeInOut;

	public DialogFadeInOut _ActiveFadeInOut;

	public DialogFadeInOut _NoInternetConnection;

	public DialogFadeInOut _NotActiveFadeInOut;

	public TextMesh _TextTimerActive;

	public Renderer _ProgressRingActive;

	public TextMesh _TextTimerNotActive;

	public Renderer _ProgressRingNotActive;

	public GameObject _TextUpdatingActive;

	public GameObject _TextUpdatingNotActive;

	public Animation _AnimIntro;

	private bool m_bSelected;

	/// <summary>
	/// Decides which dialog the Visible setter drives and which branch Update runs.
	/// </summary>
	private EState m_eState;

	private StageDataTournamentConsole m_TournamentData;

	private void OnDestroy()
	{
		UnregisterEvents();
	}

	/// <summary>
	/// Shows or hides only the current state's dialog. The intro animation starts only when
	/// showing, when it is not already playing and when that dialog is not already visible, so
	/// setting true again does not restart it. In HIDE the setter does nothing.
	/// </summary>
	public bool Visible
	{
		set
		{
			switch (m_eState)
			{
			case EState.HIDE:
				break;
			case EState.LOG_IN:
				if (value && !_AnimIntro.isPlaying && !_LogInFadeInOut.Visible)
				{
					_AnimIntro.Play();
				}
				_LogInFadeInOut.Visible = value;
				break;
			case EState.ACTIVE:
				if (value && !_AnimIntro.isPlaying && !_ActiveFadeInOut.Visible)
				{
					_AnimIntro.Play();
				}
				_ActiveFadeInOut.Visible = value;
				break;
			case EState.NOT_ACTIVE:
				if (value && !_AnimIntro.isPlaying && !_NotActiveFadeInOut.Visible)
				{
					_AnimIntro.Play();
				}
				_NotActiveFadeInOut.Visible = value;
				break;
			case EState.NO_INTERNET_CONNECTION:
				if (value && !_AnimIntro.isPlaying && !_NoInternetConnection.Visible)
				{
					_AnimIntro.Play();
				}
				_NoInternetConnection.Visible = value;
				break;
			default:
				if (value && !_AnimIntro.isPlaying)
				{
					_AnimIntro.Play();
				}
				break;
			}
		}
	}

	/// <summary>
	/// Deselecting unsubscribes, and OnDestroy also unsubscribes, because the events are static and
	/// would otherwise keep calling this panel.
	/// </summary>
	public bool Selected
	{
		set
		{
			m_bSelected = value;
			Visible = value;
			if (value)
			{
				RegisterEvents();
			}
			else
			{
				UnregisterEvents();
			}
		}
	}

	/// <summary>
	/// Init must run before the panel is selected or updated, because InitState, UpdateTimer and
	/// the event handlers read m_TournamentData.
	/// </summary>
	public void Init(StageDataTournamentConsole cTournamentData)
	{
		_LogInFadeInOut.SetVisible(false);
		_ActiveFadeInOut.SetVisible(false);
		_NotActiveFadeInOut.SetVisible(false);
		_NoInternetConnection.SetVisible(false);
		m_TournamentData = cTournamentData;
		InitState();
	}

	/// <summary>
	/// Checks run in priority order: stage requirement, connection, login, then tournament
	/// activity. For example, a player who is not logged in and has no connection gets
	/// NO_INTERNET_CONNECTION, because the connection check comes first. Every state except HIDE
	/// enables the component. HIDE leaves it as it is, and Update then disables it.
	/// </summary>
	private void InitState()
	{
		if (!m_TournamentData.HasRequiredNumCompletedStages)
		{
			m_eState = EState.HIDE;
		}
		else if (!SystemManager.IsInternetConnection)
		{
			m_eState = EState.NO_INTERNET_CONNECTION;
			base.enabled = true;
		}
		else if (!TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn)
		{
			m_eState = EState.LOG_IN;
			base.enabled = true;
		}
		else if (m_TournamentData.IsTournamentActive)
		{
			m_eState = EState.ACTIVE;
			base.enabled = true;
		}
		else
		{
			m_eState = EState.NOT_ACTIVE;
			base.enabled = true;
		}
	}

	private void Update()
	{
		switch (m_eState)
		{
		case EState.HIDE:
			base.enabled = false;
			break;
		case EState.LOG_IN:
			UpdateLogIn();
			break;
		case EState.ACTIVE:
			UpdateActive();
			break;
		case EState.NOT_ACTIVE:
			UpdateNotActive();
			break;
		case EState.NO_INTERNET_CONNECTION:
			UpdateNoInternerConnection();
			break;
		default:
			Debug.LogWarning("TournamentStatus -> Update -> Unknown State = " + m_eState);
			base.enabled = false;
			break;
		}
	}

	/// <summary>
	/// While the Tournament singleton is missing or not ready, the "updating" object replaces the
	/// timer text and the ring goes back to its start offset (-0.5 when active, 0.5 when not
	/// active).
	/// </summary>
	private void UpdateTimer()
	{
		if (Tournament.singleton == null || !Tournament.singleton.isReady)
		{
			if (m_TournamentData.IsTournamentActive)
			{
				_TextTimerActive.gameObject.SetActive(false);
				_TextUpdatingActive.SetActive(true);
				_ProgressRingActive.material.SetTextureOffset("_MainTex", new Vector2(-0.5f, 0f));
			}
			else
			{
				_TextTimerNotActive.gameObject.SetActive(false);
				_TextUpdatingNotActive.SetActive(true);
				_ProgressRingNotActive.material.SetTextureOffset("_MainTex", new Vector2(0.5f, 0f));
			}
			return;
		}
		if (m_TournamentData.IsTournamentActive)
		{
			_TextTimerActive.gameObject.SetActive(true);
			_TextUpdatingActive.SetActive(false);
		}
		else
		{
			_TextTimerNotActive.gameObject.SetActive(true);
			_TextUpdatingNotActive.SetActive(false);
		}
		float a = (float)Tournament.singleton.getTimeSpan().TotalSeconds;
		float b = (float)Tournament.singleton.getTotalTimeSpan().TotalSeconds;
		// This ratio is getTimeSpan over getTotalTimeSpan, with the total floored at 1 second to
		// avoid dividing by zero. For example, 1800 of 3600 seconds gives 0.5, so the active ring
		// offset is -0.5 + 0.5 = 0.
		float num = a / Mathf.Max(1f, b);
		// The time is rounded up to whole seconds; 3725.2 becomes 3726, which displays as
		// "01:02:06". Hours come from the floor of TotalHours, so times over a day show for
		// example "26:00:00" instead of wrapping into days.
		System.TimeSpan timeSpan = new System.TimeSpan(0, 0, Mathf.CeilToInt(a));
		if (m_TournamentData.IsTournamentActive)
		{
			_ProgressRingActive.material.SetTextureOffset("_MainTex", new Vector2(-0.5f + num, 0f));
			// When the rounded time is zero or negative, the text keeps its last value.
			if (timeSpan.TotalSeconds > 0.0)
			{
				_TextTimerActive.text = Mathf.FloorToInt((float)timeSpan.TotalHours).ToString("D2") + ":" + timeSpan.Minutes.ToString("D2") + ":" + timeSpan.Seconds.ToString("D2");
			}
		}
		else
		{
			_ProgressRingNotActive.material.SetTextureOffset("_MainTex", new Vector2(0.5f - num, 0f));
			if (timeSpan.TotalSeconds > 0.0)
			{
				_TextTimerNotActive.text = Mathf.FloorToInt((float)timeSpan.TotalHours).ToString("D2") + ":" + timeSpan.Minutes.ToString("D2") + ":" + timeSpan.Seconds.ToString("D2");
			}
		}
	}

	/// <summary>
	/// If InitState moved the panel out of ACTIVE, the active dialog is hidden and Visible = true
	/// then targets the new state's dialog; that does nothing if the new state is HIDE.
	/// </summary>
	private void UpdateActive()
	{
		InitState();
		if (m_eState == EState.ACTIVE)
		{
			UpdateTimer();
		}
		else if (_ActiveFadeInOut.Visible)
		{
			_ActiveFadeInOut.Visible = false;
			Visible = true;
		}
	}

	private void UpdateNotActive()
	{
		InitState();
		if (m_eState == EState.NOT_ACTIVE)
		{
			UpdateTimer();
		}
		else if (_NotActiveFadeInOut.Visible)
		{
			_NotActiveFadeInOut.Visible = false;
			Visible = true;
		}
	}

	/// <summary>
	/// Same pattern as UpdateActive, but without a timer.
	/// </summary>
	private void UpdateLogIn()
	{
		InitState();
		if (m_eState != EState.LOG_IN && _LogInFadeInOut.Visible)
		{
			_LogInFadeInOut.Visible = false;
			Visible = true;
		}
	}

	private void UpdateNoInternerConnection()
	{
		InitState();
		if (m_eState != EState.NO_INTERNET_CONNECTION && _NoInternetConnection.Visible)
		{
			_NoInternetConnection.Visible = false;
			Visible = true;
		}
	}

	/// <summary>
	/// Unsubscribing first means that selecting the panel twice does not add the handlers twice.
	/// </summary>
	private void RegisterEvents()
	{
		UnregisterEvents();
		IDGameCenterWrapper.EventLogInSuccess += EvLoggedInSuccess;
		SystemManager.EventEndRefreshingInternetConnection += EvInternetStatusChanged;
	}

	private void UnregisterEvents()
	{
		IDGameCenterWrapper.EventLogInSuccess -= EvLoggedInSuccess;
		SystemManager.EventEndRefreshingInternetConnection -= EvInternetStatusChanged;
	}

	/// <summary>
	/// Acts only in LOG_IN and picks the next dialog without rechecking the stage requirement.
	/// </summary>
	private void EvLoggedInSuccess()
	{
		if (m_eState == EState.LOG_IN)
		{
			_LogInFadeInOut.Visible = false;
			if (!SystemManager.IsInternetConnection)
			{
				m_eState = EState.NO_INTERNET_CONNECTION;
				_NoInternetConnection.Visible = true;
			}
			else if (m_TournamentData.IsTournamentActive)
			{
				m_eState = EState.ACTIVE;
				_ActiveFadeInOut.Visible = true;
				base.enabled = true;
			}
			else
			{
				m_eState = EState.NOT_ACTIVE;
				_NotActiveFadeInOut.Visible = true;
				base.enabled = true;
			}
		}
	}

	/// <summary>
	/// Ignored while the panel is not selected. A regained connection matters only in
	/// NO_INTERNET_CONNECTION. A lost connection moves only ACTIVE or NOT_ACTIVE to the
	/// no-connection dialog.
	/// </summary>
	private void EvInternetStatusChanged(bool bIsActive)
	{
		if (!m_bSelected)
		{
			return;
		}
		if (bIsActive)
		{
			if (m_eState == EState.NO_INTERNET_CONNECTION)
			{
				_NoInternetConnection.Visible = false;
				if (!TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn)
				{
					m_eState = EState.LOG_IN;
					_LogInFadeInOut.Visible = true;
				}
				else if (m_TournamentData.IsTournamentActive)
				{
					m_eState = EState.ACTIVE;
					_ActiveFadeInOut.Visible = true;
					base.enabled = true;
				}
				else
				{
					m_eState = EState.NOT_ACTIVE;
					_NotActiveFadeInOut.Visible = true;
					base.enabled = true;
				}
			}
			return;
		}
		if (m_eState == EState.ACTIVE)
		{
			_ActiveFadeInOut.Visible = false;
			m_eState = EState.NO_INTERNET_CONNECTION;
			_NoInternetConnection.Visible = true;
		}
		else if (m_eState == EState.NOT_ACTIVE)
		{
			_NotActiveFadeInOut.Visible = false;
			m_eState = EState.NO_INTERNET_CONNECTION;
			_NoInternetConnection.Visible = true;
		}
	}
}
