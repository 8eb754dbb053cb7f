/*
 * Shows the player's friends leaderboard after a stage and animates, one friend at a time, every
 * change between the previously cached ranking and the freshly fetched one. Showing the dialog
 * runs InitDialog, which shows an error or the social prompt, waits for a score report, or feeds
 * cached friends straight in. A finished report fetches all app friends, and EvAllAppFriendsLoaded
 * hands the cached and current lists to EvBeatenFriend, which aligns them, builds one GUIFriend
 * slot per cached entry and starts the first move. Each move is applied at once by StartAnim to
 * m_vCashedFriendsList, m_vFriendsSlot and the scroller, after which Update walks the EAnimState
 * sequence to refresh the score, slide the slots and call StartAnim again until nothing differs.
 * EvAnimationCompleted then trims the slots to a window around the player.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class DialogStageFriendsToBeat : TDialog
{
	//->prefabs
	public GameObject		_FriendPrefab;

	//->gui
	public Transform		_AllItems;
	public DialogCOScrollerOpt	_Scroll;
	public Color			_PlayerNameColor;
	public Color			_PlayerChangedColor;
	public Texture2D		_DefaultAvatar;
	public AnimationCurve	_AnimTimeFocus;
	public TextMesh			_Info;
	public GameObject		_TutorialHarvestStar;
	public DialogSocials	_DialogSocials;

	//->
	public float _TimeWaitBeforeRefreshScore = 0.5f;
	public float _TimeWaitAfterRefreshScore = 0.5f;
	public float _TimeMovingPlayer = 0.5f;
	public float _TimeWaitAfterMovingPlayer = 0.5f;
	public float _TimeMovingFocus = 0.5f;
	public float _AnimScrollSpeed = -82.0f;

	private Coroutine m_CoroutineInit;

	/// <summary>
	/// States of the per-frame animation run by Update. The normal loop is WAIT_TO_REFRESH_SCORE,
	/// WAIT_AFTER_REFRESH_SCORE, MOVING_PLAYER, WAIT_AFTER_MOVING_PLAYER, then MOVING_FOCUS back to
	/// WAIT_TO_REFRESH_SCORE for as long as StartAnim finds another move. UPDATING_SCORES has no
	/// case in Update, so it idles until EvBeatenFriend moves it on.
	/// </summary>
	enum EAnimState
	{
		NOT_ACTIVE	= 0,
		MOVING_PLAYER,
		WAIT_AFTER_MOVING_PLAYER,
		MOVING_FOCUS,
		WAIT_TO_REFRESH_SCORE,
		WAIT_AFTER_REFRESH_SCORE,
		UPDATING_SCORES
	};

    static public event Action<List<IDGameCenterWrapper.GCFriend>> EventBeatedFriends;

	private EAnimState m_eAnimState;

	protected bool			m_bError							= false;

	protected bool						m_bReportScoreCompleted		 = false;
	protected bool						m_bWasInternetBeforePause	 = true;

	/// <summary>
	/// Index of the player's slot in m_vFriendsSlot and m_vCashedFriendsList. InitSlots resets it
	/// to -1 and InitSlot sets it to the slot whose id FriendsManager reports as the player's;
	/// StartAnim shifts it as friends pass.
	/// </summary>
	protected int						m_nPlayerIndex				 = 0;
	/// <summary>
	/// How many friends went from below the player in the cached list to above the player in the
	/// current list, clamped to 0..6 by CalcNumPlayersBeatedMe. StartAnim subtracts one for each
	/// such move it plays, so the value can drop below zero.
	/// </summary>
	protected int						m_nNumPlayersBeatedMe		 = 0;
	/// <summary>
	/// When true, every timed state completes in the frame it is entered; StartAnim sets it when
	/// _Scroll.ItemsVisible returns false for the move.
	/// </summary>
	protected bool						m_bSkipSlotAnimation		 = false;
    /// <summary>
    /// Target and source positions of the current move in the cached list; -1 in either means no
    /// move is pending, which is what IsAnimActive checks.
    /// </summary>
    protected int						m_nEndAnimIndex				 = -1;
	protected int						m_nStartAnimIndex			 = -1;
	protected bool						m_bShowCollectCoins			 = true;
	protected int						m_nTutorialHarvestIndex		 = -1;

	protected float						m_fUpdateMovingTimer		 = 0.0f;
	protected float						m_fUpdateWaitToRefreshTimer  = 0.0f;
	protected float						m_fUpdateWaitAfterRefreshTimer = 0.0f;
	protected float						m_fUpdateWaitAfterMovingPlayerTimer = 0.0f;
	/// <summary>
	/// Total offsets for one move: Align for the slots pushed down, Selected for the slot moving
	/// up, All for the whole list. The Prev fields hold how much of each has been applied so far,
	/// so UpdateMovingPlayer can move by the difference each frame.
	/// </summary>
	protected float						m_fDeltaFocusAlign = 0.0f;
	protected float						m_fDeltaFocusAll = 0.0f;
	protected float						m_fDeltaFocusSelected = 0.0f;
	protected float						m_fPrevDeltaFocusAlign = 0.0f;
	protected float						m_fPrevDeltaFocusAll = 0.0f;
	protected float						m_fPrevDeltaFocusSelected = 0.0f;
	protected bool						m_bShowHarvestTutorial		 = false;

	protected GameObject				m_GOTutorialHarvestStars		 = null;

	/// <summary>
	/// Slot objects in display order, kept parallel to m_vCashedFriendsList until
	/// EvAnimationCompleted trims them; the dictionary maps a friend id to its slot for avatar
	/// updates.
	/// </summary>
	protected List<GUIFriend>										m_vFriendsSlot					 = new List<GUIFriend>();
	protected Dictionary<string, GUIFriend>							m_vFriendsSlotDictionary		 = new Dictionary<string, GUIFriend>();

	/// <summary>
	/// Previous ranking, reordered one move at a time by StartAnim until it matches
	/// m_vCurrentFriendsList; each moved entry takes its score from the current list in
	/// UpdateWaitToRefreshScore.
	/// </summary>
	protected List<IDGameCenterWrapper.GCFriend>					m_vCashedFriendsList			 = null;
	protected Dictionary<string, IDGameCenterWrapper.GCFriend>		m_vCachedFriendsDictionary		 = new Dictionary<string, IDGameCenterWrapper.GCFriend>();

	/// <summary>
	/// Latest ranking. During the animation it is only read, and it decides which friend moves
	/// next.
	/// </summary>
	protected List<IDGameCenterWrapper.GCFriend>					m_vCurrentFriendsList			 = null;
	protected Dictionary<string, IDGameCenterWrapper.GCFriend>		m_vCurrentFriendsDictionary		 = new Dictionary<string, IDGameCenterWrapper.GCFriend>();

	protected AudioSource				m_COAudio						 = null;

	// Base

	protected TDialogComponent[]	m_tBaseComponents							= null;
	
	//properties

	public bool IsError
	{
		get { return m_bError; }
	}

	/// <summary>
	/// Showing re-subscribes to the end of the fade with remove-then-add, so the handler is
	/// attached once, then locks scrolling and runs InitDialog. Hiding only drops the friends
	/// retrieval subscription.
	/// </summary>
	public override bool Visible
	{
		set
		{
			base.Visible	=	value;
			
			if(value == true)
			{
				FadeScreen.EventEndHiding -= EvFadeScreenEndHiding;
				FadeScreen.EventEndHiding += EvFadeScreenEndHiding;

				_Scroll.ScrollEnabled = false;
				InitDialog();
			}
            else
            {
                UnregisterEventsForGameCenter();
            }
		}
		get { return base.Visible; }
	}

	private bool IsPlayer(int nPlayerIndex)
	{
		// -1 means no player slot, so the check fails even when m_nPlayerIndex is also -1.
		return nPlayerIndex != -1 && m_nPlayerIndex == nPlayerIndex;
	}

	private bool IsAnimActive
	{
		get { return m_nStartAnimIndex != -1 && m_nEndAnimIndex != -1; }
	}

	public override void Awake()
	{
		base.Awake();

		_DialogSocials.Init();
		ShowSocial(false);

		// Keeps the designer-set components so InitSlots and EvAnimationCompleted can rebuild
		// _Components from this base.
		m_tBaseComponents			=	_Components;

		_Info.gameObject.SetActive(true);

		// EvStartGame clears m_bReportScoreCompleted whenever a new game starts.
		Stage.EventStartGame += EvStartGame;

		// The score report handlers stay subscribed for the component's whole lifetime and are
		// removed in OnDestroy.
		RegisterEventsForScore();

		m_COAudio = audio;
		_DialogSocials.gameObject.SetActive(false);
	}

	public override void OnDestroy()
	{
		Stage.EventStartGame -= EvStartGame;
		FriendsManager.EventFriendAvatarLoaded -= EvAvatarLoaded;

		UnregisterEventsForScore();
        UnregisterEventsForGameCenter();
        
		base.OnDestroy();
	}

	protected override void Start()
	{
		base.Start();

		// The dialog starts hidden with Update switched off; the Visible setter and the animation
		// code turn these on.
		this.Visible	=	false;
		this.enabled	=	false;
		
		_Info.text		= TSingleton<LocalizationManager>.singleton.GetText("ID_M_082");
	}

	protected virtual void InitDialog()
	{
        // Nothing can be listed when neither account is logged in, or when offline with no cached
        // friends. The inner test separates the two cases: offline without a cache shows an error,
        // otherwise the info text is hidden and ShowSocial(true) is called.
        if ((!IDFacebookWrapper.IsLoggedIn && !TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn) || (!SystemManager.IsInternetConnection && TSingleton<FriendsManager>.singleton.NumCachedSortedAllAppFriends == 0))
        {
            if (!SystemManager.IsInternetConnection && TSingleton<FriendsManager>.singleton.NumCachedSortedAllAppFriends == 0)
            {
                ShowError("No Internet Connection");
            }
            else
            {
                {
                    _Info.gameObject.SetActive(false);

                    ShowSocial(true);
                }
            }
		}
		else
        {

            // While FriendsManager is still fetching, the loading text stays up until
            // EvAllAppFriendsLoaded hides it.
            if (TSingleton<FriendsManager>.singleton.IsRetrievingFriends)
            {
                _Info.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_082");
                _Info.gameObject.SetActive(true);
            }
            else
            {
                _Info.gameObject.SetActive(false);
            }
            if (m_vFriendsSlot.Count == 0)
            {
                ShowSocial(false);
            }

			this.enabled = false;


            // A pending move means slots are already built, so the loading text is hidden.
            if (m_nEndAnimIndex != -1 && m_nStartAnimIndex != -1)
            {
                _Info.gameObject.SetActive(false);
            }


			// Offline with a cache there is no score report to wait for, so the cached friends go
			// straight into the normal loading path.
			if (!SystemManager.IsInternetConnection && TSingleton<FriendsManager>.singleton.NumCachedSortedAllAppFriends > 0)
			{
					EvAllAppFriendsLoaded(TSingleton<FriendsManager>.singleton.GetAllAppFriends());
			}
		}

		SetGamePadSetFocus(GetDialogComponent("BtnNext"));
	}

	void Update()
	{
		// Runs one animation step per frame. NOT_ACTIVE switches the component off, so Update
		// stops until something sets enabled again.
		switch (m_eAnimState)
		{
			case EAnimState.NOT_ACTIVE: this.enabled = false; break;
			case EAnimState.MOVING_FOCUS: UpdateMovingFocus(); break;
			case EAnimState.MOVING_PLAYER: UpdateMovingPlayer(); break;
			case EAnimState.WAIT_TO_REFRESH_SCORE: UpdateWaitToRefreshScore(); break;
			case EAnimState.WAIT_AFTER_MOVING_PLAYER: UpdateWaitAfterMovingPlayer(); break;
			case EAnimState.WAIT_AFTER_REFRESH_SCORE: UpdateWaitAfterRefreshScore(); break;
		}
	}

	void OnApplicationPause(bool bPause)
	{
		// The connection state is stored at pause. On resume, a connection that came back while
		// paused triggers a full reload: InitDialog, then, if logged in, the old slots are hidden
		// and all friends are fetched again.
		if (bPause == true)
		{
			m_bWasInternetBeforePause = SystemManager.IsInternetConnection;
		}
		else
		{
			if (!m_bWasInternetBeforePause && SystemManager.IsInternetConnection && this.Visible)
			{
				InitDialog();

                if (IDFacebookWrapper.IsLoggedIn || TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn)
                {
                    HideAllSlots();

                    _Info.gameObject.SetActive(true);
                    _Info.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_082");

                    ShowSocial(false);

                    RegisterEventsForGameCenter();
                    
                    TSingleton<FriendsManager>.singleton.RetrieveAllAppFriends("GlobalHS");
                }
			}
		}
	}

	//->HARDTOBEAT

	private void UpdateWaitAfterMovingPlayer()
	{
		// Accumulates frame time, or jumps to the limit when animation is skipped. At the limit
		// the timer resets and EvEndMovingPlayer finishes this move and looks for the next one.
		if (m_bSkipSlotAnimation == false)
		{
			m_fUpdateWaitAfterMovingPlayerTimer = m_fUpdateWaitAfterMovingPlayerTimer + Time.deltaTime;
		}
		else
		{
			m_fUpdateWaitAfterMovingPlayerTimer = _TimeWaitAfterMovingPlayer;
		}

		if (m_fUpdateWaitAfterMovingPlayerTimer >= _TimeWaitAfterMovingPlayer)
		{
			m_fUpdateWaitAfterMovingPlayerTimer = 0;
			EvEndMovingPlayer();
		}
	}

	private void UpdateMovingPlayer()
	{
		if (m_bSkipSlotAnimation == false)
		{
			m_fUpdateMovingTimer = m_fUpdateMovingTimer + Time.deltaTime;
		}
		else
		{
			m_fUpdateMovingTimer = _TimeMovingPlayer;
		}

		// Clamping makes the last frame evaluate the curve at exactly 1, so the full offsets are
		// reached.
		if (m_fUpdateMovingTimer >= _TimeMovingPlayer)
		{
			m_fUpdateMovingTimer = _TimeMovingPlayer;
		}
	    
	    float fMoveBy = 0.0f;

		// Each offset is applied in steps: the curve value times the total, minus what was already
		// applied. With a total of -40 and curve values 0.6 then 1.0 on two frames, the first
		// frame moves -24 and the second -16, so the slots end exactly -40 away whatever the frame
		// rate. _TimeMovingPlayer is a divisor and must be above zero.
		float fCurrentMove	= _AnimTimeFocus.Evaluate(m_fUpdateMovingTimer / _TimeMovingPlayer) * m_fDeltaFocusAlign - m_fPrevDeltaFocusAlign;

		m_fPrevDeltaFocusAlign += fCurrentMove;

		// Slots from just below the target to the old position (end+1 through start) slide by the
		// align delta, one row down, to make room.
		_Scroll.MoveItems(fCurrentMove, m_nEndAnimIndex + 1, m_nStartAnimIndex);

		fMoveBy = fCurrentMove;

		fCurrentMove = _AnimTimeFocus.Evaluate(m_fUpdateMovingTimer / _TimeMovingPlayer) * m_fDeltaFocusSelected - m_fPrevDeltaFocusSelected;

		m_fPrevDeltaFocusSelected += fCurrentMove;

		// The moving slot, already stored at the end index by StartAnim, slides by the selected
		// delta.
		_Scroll.MoveItems(fCurrentMove, m_nEndAnimIndex, m_nEndAnimIndex);

		// When the moving slot is the player's, the whole list also scrolls by the All delta.
		if (IsPlayer(m_nEndAnimIndex) == true)
		{
			fCurrentMove = _AnimTimeFocus.Evaluate(m_fUpdateMovingTimer / _TimeMovingPlayer) * m_fDeltaFocusAll - m_fPrevDeltaFocusAll;

			m_fPrevDeltaFocusAll += fCurrentMove;

			_Scroll.MoveItems(fCurrentMove, 0, _Scroll._Items.Length - 1);
		}
		else
        {
			// Otherwise the whole list is shifted by the opposite of this frame's align step. This
			// happens only when the player sits between target and old position at index 7 or
			// more, m_nNumPlayersBeatedMe has dropped below zero, and _Scroll.CanMoveUp accepts
			// the step.
			if (m_nEndAnimIndex < m_nPlayerIndex && m_nStartAnimIndex >= m_nPlayerIndex && m_nPlayerIndex >= 7 && m_nNumPlayersBeatedMe < 0 && _Scroll.CanMoveUp(-fMoveBy) == true)
			{
				_Scroll.MoveItems(-fMoveBy, 0, _Scroll._Items.Length - 1);
			}
        }

		// Once the full time has elapsed, the timer resets and the pause after the move begins.
		if (m_fUpdateMovingTimer >= _TimeMovingPlayer)
		{
			m_fUpdateMovingTimer = 0.0f;
			m_eAnimState = EAnimState.WAIT_AFTER_MOVING_PLAYER;
		}
	}

	private void UpdateAfterMovingPlayer()
	{
		if (m_bSkipSlotAnimation == false)
		{
			m_fUpdateWaitAfterMovingPlayerTimer = m_fUpdateWaitAfterMovingPlayerTimer + Time.deltaTime;
		}
		else
		{
			m_fUpdateWaitAfterMovingPlayerTimer = _TimeWaitAfterMovingPlayer;
		}

        if (m_fUpdateWaitAfterMovingPlayerTimer >= _TimeWaitAfterMovingPlayer)
        {
            m_fUpdateWaitAfterMovingPlayerTimer = 0.0f;
            m_eAnimState = EAnimState.MOVING_FOCUS;
        }
    }

	private void UpdateMovingFocus()
	{
		// MOVING_FOCUS lasts one frame: it switches to the score wait and highlights the slot at
		// the new target index.
		m_eAnimState = EAnimState.WAIT_TO_REFRESH_SCORE;

		SelectPlayer(m_nEndAnimIndex);
	}

	private void UpdateWaitToRefreshScore()
	{
		if (m_bSkipSlotAnimation == false)
		{
			m_fUpdateWaitToRefreshTimer = m_fUpdateWaitToRefreshTimer + Time.deltaTime;
		}
		else
		{
			m_fUpdateWaitToRefreshTimer = _TimeWaitBeforeRefreshScore;
		}

		// After the wait, every timer is zeroed and the moving friend's cached score is replaced
		// by the current one and shown. StartAnim has already reordered the cached list, so index
		// m_nEndAnimIndex holds the same friend in both lists.
		if ((m_fUpdateWaitToRefreshTimer >= _TimeWaitBeforeRefreshScore))
		{
			m_fUpdateWaitAfterRefreshTimer = 0.0f;
			m_fUpdateWaitToRefreshTimer = 0.0f;
			m_fUpdateMovingTimer = 0.0f;
			m_fUpdateWaitAfterMovingPlayerTimer = 0.0f;
			m_eAnimState = EAnimState.WAIT_AFTER_REFRESH_SCORE;
		    
            m_vCashedFriendsList[m_nEndAnimIndex]._Value = m_vCurrentFriendsList[m_nEndAnimIndex]._Value;
			m_vFriendsSlot[m_nEndAnimIndex].SetFriendScore((int)m_vCashedFriendsList[m_nEndAnimIndex]._Value);
		}
	}

	private void UpdateWaitAfterRefreshScore()
	{
		if (m_bSkipSlotAnimation == false)
		{
			m_fUpdateWaitAfterRefreshTimer = m_fUpdateWaitAfterRefreshTimer + Time.deltaTime;
		}
		else
		{
			m_fUpdateWaitAfterRefreshTimer = _TimeWaitAfterRefreshScore;
		}

		if ((m_fUpdateWaitAfterRefreshTimer >= _TimeWaitAfterRefreshScore))
		{
			m_fUpdateWaitAfterRefreshTimer = 0;
			m_fUpdateWaitToRefreshTimer = 0.0f;
			m_fUpdateMovingTimer = 0.0f;
			m_fUpdateWaitAfterMovingPlayerTimer = 0.0f;
			
			// The Prev fields must be zeroed before the new totals are set, because
			// UpdateMovingPlayer measures each frame's step against them.
			m_fPrevDeltaFocusAlign = 0.0f;
			m_fPrevDeltaFocusAll = 0.0f;
			m_fPrevDeltaFocusSelected = 0.0f;
			
			m_eAnimState = EAnimState.MOVING_PLAYER;
			// Displaced slots move one row (minus _ItemExt.y), and the moving slot moves up one
			// row per place gained. With _ItemExt.y 40, start 5 and end 2, the selected delta is
			// 120.
			m_fDeltaFocusAlign = -_Scroll._ItemExt.y;
			m_fDeltaFocusSelected = _Scroll._ItemExt.y * (m_nStartAnimIndex - m_nEndAnimIndex);

			// m_fDeltaFocusAll is minus the smaller of two values: the selected delta, or the
			// slot's local y plus start rows minus (half the scroll height less half a row).
			if (_Scroll._Items[m_nEndAnimIndex].localPosition.y + m_nStartAnimIndex * _Scroll._ItemExt.y - (_Scroll._ScrollHeight / 2 - _Scroll._ItemExt.y / 2) < m_fDeltaFocusSelected)
			{
				m_fDeltaFocusAll = -(_Scroll._Items[m_nEndAnimIndex].localPosition.y + m_nStartAnimIndex * _Scroll._ItemExt.y - (_Scroll._ScrollHeight / 2 - _Scroll._ItemExt.y / 2));
			}
			else
			{
				m_fDeltaFocusAll = -m_fDeltaFocusSelected;
			}

			// For the player at index 7 or more whose slot would end above y = -(half scroll
			// height - 3.5 rows), All is replaced by the offset that lands the slot exactly on
			// that line.
			if (m_nEndAnimIndex == m_nPlayerIndex && m_nPlayerIndex >= 7)
			{
				if (_Scroll._Items[m_nEndAnimIndex].localPosition.y + m_fDeltaFocusSelected > -(_Scroll._ScrollHeight * 0.5f - 3.5f * _Scroll._ItemExt.y))
				{
					m_fDeltaFocusAll = -(_Scroll._ScrollHeight * 0.5f - 3.5f * _Scroll._ItemExt.y) - (_Scroll._Items[m_nEndAnimIndex].localPosition.y + m_fDeltaFocusSelected);
				}
			}

			// The moving slot is shifted 4 units along -z for the length of the move;
			// EvEndMovingPlayer adds them back.
			_Scroll._Items[m_nEndAnimIndex].localPosition += new Vector3(0.0f, 0.0f, -4.0f);
		}
	}

	// Network

	private void ShowSocial(bool bShow)
	{
		if (bShow == true)
		{
		}
		else
		{
			_DialogSocials.Hide();
		}
	}

	private void EvEndMovingPlayer()
	{
		// Clears the highlight that SelectPlayer set (colour 1) and writes the friend's current
		// rank into the slot as two digits.
		m_vFriendsSlot[m_nEndAnimIndex].SetBgrColor(0);

		if (m_nEndAnimIndex < m_vFriendsSlot.Count)
		{
			m_vFriendsSlot[m_nEndAnimIndex]._FriendIndex.text = m_vCurrentFriendsList[m_nEndAnimIndex]._Rank.ToString("D2");
		}
		else
		{
			Debug.LogError("DialogStageFriendsToBeat -> EvEndMovingPlayer -> Nie powinien tu wejsc !");
		}

		// The friends pushed down by this move, positions end+1 to start, each gain one rank.
		SetPositionNr(m_nEndAnimIndex, m_nStartAnimIndex);

		_Scroll._Items[m_nEndAnimIndex].localPosition += new Vector3(0.0f, 0.0f, 4.0f);

		// StartAnim looks for the next difference and reorders the lists right away. If it finds
		// one, the loop continues with MOVING_FOCUS; otherwise the run ends and
		// EvAnimationCompleted trims the slots.
		this.enabled = StartAnim(false);
		_Scroll.ScrollEnabled = false;

		if (this.enabled == true)
		{
			m_eAnimState = EAnimState.MOVING_FOCUS;
		}
		else
		{
			m_eAnimState = EAnimState.NOT_ACTIVE;
			EvAnimationCompleted(false);
		}
	}

	protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
		// Fixed buttons are matched by name. Any other component whose name parses as an integer
		// is compared with GUIFriend.GetIndex, and every matching slot harvests its stars. While
		// the tutorial is on, a harvest stores 0 under the tutorial key, and the tutorial marker
		// is destroyed when it pointed at that slot.
		switch (coDialogComponent.name)
		{
			case "BtnNext":
                EvBtnNextPressed();
				break;
            case "BtnAndroidLogInFb":
                EvBtnLogInToFBPressed();
                break;
            case "BtnAndroidLogInG+":
                EvBtnLoginToGCPressed();
                break;
			default:
				{
					int nIndex = -1;
					
					if (int.TryParse(coDialogComponent.name, out nIndex))
					{
						for (int i = 0; i != m_vFriendsSlot.Count; i++)
						{
							if (m_vFriendsSlot[i].GetIndex() == nIndex)
							{
								m_vFriendsSlot[i].HarvestStars();
								if (m_bShowHarvestTutorial == true)
								{
									PlayerPrefsWrapper.SetInt("ShowHarestStarTutorial", 0);
									if (nIndex == m_nTutorialHarvestIndex && m_GOTutorialHarvestStars != null)
									{
										Destroy(m_GOTutorialHarvestStars);
										m_nTutorialHarvestIndex = -1;
									}
								}
							}
						}
					}
				}
			break;
		}
	}

    protected virtual void EvBtnLoginToGCPressed()
    {
		// A pending delayed re-init is dropped first. Success and failure handlers are attached
		// with remove-then-add so each fires once. Slots are hidden, the loading text is shown,
		// and the move indices and timer are reset before login starts, so a half-played move
		// cannot run against the new lists.
		if (m_CoroutineInit != null)
		{
			m_CoroutineInit = null;
			StopCoroutine(DelayedInit());
		}

        FriendsManager.EventLogInToGCSuccess -= EvLoggedToGCSuccess;
        FriendsManager.EventLogInToGCSuccess += EvLoggedToGCSuccess;

        IDGameCenterWrapper.EventLogInFailed -= EvLoggedToGCFailed;
        IDGameCenterWrapper.EventLogInFailed += EvLoggedToGCFailed;

        HideAllSlots();

        _Info.gameObject.SetActive(true);
        _Info.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_082");

        ShowSocial(false);
		
		m_eAnimState = EAnimState.NOT_ACTIVE;
		m_nStartAnimIndex = -1;
		m_nEndAnimIndex = -1;
		m_fUpdateMovingTimer = 0;
		enabled = false;

        TSingleton<FriendsManager>.singleton.LogInToGC();
    }

	private void EvLoggedToGCSuccess()
	{
		// After login the state idles in UPDATING_SCORES, the friends retrieval handler is
		// attached, and the stored global high score is reported; the report's success event then
		// fetches friends. Both login handlers detach themselves, so they fire once per button
		// press.
		m_eAnimState = EAnimState.UPDATING_SCORES;

        RegisterEventsForGameCenter();
        TSingleton<IDGameCenterWrapper>.singleton.ReportScore(GlobalGameData.GlobalHiScore, "GlobalHS", true);
		
        FriendsManager.EventLogInToGCSuccess -= EvLoggedToGCSuccess;
        IDGameCenterWrapper.EventLogInFailed -= EvLoggedToGCFailed;
	}

	/// <summary>
	/// On failure the handlers are detached and InitDialog runs again through DelayedInit, which
	/// picks the error or social view from the new login state.
	/// </summary>
	private void EvLoggedToGCFailed(string strError)
	{
		//->Error flags
		FriendsManager.EventLogInToGCSuccess -= EvLoggedToGCSuccess;
		IDGameCenterWrapper.EventLogInFailed -= EvLoggedToGCFailed;

        if (m_CoroutineInit != null)
        {
            StopCoroutine(DelayedInit());
        }
        m_CoroutineInit = StartCoroutine(DelayedInit());
	}

    /// <summary>
    /// Follows the same sequence as the Game Center login but uses the Facebook events; on success
    /// the score is still reported through IDGameCenterWrapper.
    /// </summary>
    protected virtual void EvBtnLogInToFBPressed()
    {
		if (m_CoroutineInit != null)
		{
			m_CoroutineInit  = null;
			StopCoroutine(DelayedInit());
		}

        FriendsManager.EventLogInToFBSuccess -= EvLoggedToFbSuccess;
        FriendsManager.EventLogInToFBSuccess += EvLoggedToFbSuccess;

        IDFacebookWrapper.EventLogInFailed -= EvLoggedToFbFailed;
        IDFacebookWrapper.EventLogInFailed += EvLoggedToFbFailed;

        HideAllSlots();

        _Info.gameObject.SetActive(true);
        _Info.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_082");

        ShowSocial(false);
		
		m_eAnimState = EAnimState.NOT_ACTIVE;
		m_nStartAnimIndex = -1;
		m_nEndAnimIndex = -1;
		m_fUpdateMovingTimer = 0;
		enabled = false;
		
        TSingleton<FriendsManager>.singleton.LogInToFb();
    }

    private void EvLoggedToFbSuccess()
    {
        m_eAnimState = EAnimState.UPDATING_SCORES;
		
        RegisterEventsForGameCenter();

        TSingleton<IDGameCenterWrapper>.singleton.ReportScore(GlobalGameData.GlobalHiScore, "GlobalHS", true);
        
        FriendsManager.EventLogInToFBSuccess -= EvLoggedToFbSuccess;
        IDFacebookWrapper.EventLogInFailed -= EvLoggedToFbFailed;
    }

    private void EvLoggedToFbFailed(string strError)
    {
        //->Error flags
        FriendsManager.EventLogInToFBSuccess -= EvLoggedToFbSuccess;
        IDFacebookWrapper.EventLogInFailed -= EvLoggedToFbFailed;

        if (m_CoroutineInit != null)
        {
            StopCoroutine(DelayedInit());
        }
        m_CoroutineInit = StartCoroutine(DelayedInit());
    }

	private IEnumerator DelayedInit()
	{
		// InitDialog therefore runs on the next frame, outside the login failure callback.
		yield return null;
		InitDialog();
	}

	protected virtual void RegisterEventsForScore()
	{
		// Unregistering first keeps exactly one subscription per handler even if this is called
		// more than once.
		UnregisterEventsForScore();

        IDGameCenterWrapper.EventReportScoreSuccess += EvReportScoreFinished;
        IDGameCenterWrapper.EventReportScoreFailed += EvReportScoreFailed;

        IDFacebookWrapper.EventReportScoreCompleted += EvFbReportScoreFinished;
        IDFacebookWrapper.EventReportScoreFailed += EvFbReportScoreFailed;
	}

	protected virtual void UnregisterEventsForScore()
	{
        IDGameCenterWrapper.EventReportScoreSuccess -= EvReportScoreFinished;
        IDGameCenterWrapper.EventReportScoreFailed -= EvReportScoreFailed;

        IDFacebookWrapper.EventReportScoreCompleted -= EvFbReportScoreFinished;
        IDFacebookWrapper.EventReportScoreFailed -= EvFbReportScoreFailed;
	}

    private void UnregisterEventsForGameCenter()
    {
        FriendsManager.EventRetrieveAllAppFriendsCompleted -= EvAllAppFriendsLoaded;
    }

    private void RegisterEventsForGameCenter()
    {
        UnregisterEventsForGameCenter();
        
        FriendsManager.EventRetrieveAllAppFriendsCompleted += EvAllAppFriendsLoaded;
    }

	public override void EvKeyESCPressed()
	{
		// Escape behaves like the Next button.
		EvBtnNextPressed();
	}

	// Click

	public void EvBtnNextPressed()
	{
        // Leaving drops the login and avatar handlers, stops every coroutine on this component,
        // halts Update's state machine, releases the loaded avatars and fades to the StageSelector
        // scene.
        FriendsManager.EventLogInToFBSuccess -= EvLoggedToFbSuccess;
        IDFacebookWrapper.EventLogInFailed -= EvLoggedToFbFailed;

		FriendsManager.EventFriendAvatarLoaded -= EvAvatarLoaded;
		
		StopAllCoroutines();
		
		m_eAnimState = EAnimState.NOT_ACTIVE;

		TSingleton<IDGameCenterWrapper>.singleton.ReleaseAvatars();
		TSingleton<FadeScreen>.singleton.LoadLevel("StageSelector", true);
	}

    public void EvEndFadingToDialogSelectStage()
    {
		FadeScreen.EventEndShowing -= EvEndFadingToDialogSelectStage;
        this.Visible = false;
        TSingleton<DialogManager>.singleton.ShowDialog("DialogSelectStage");

        TSingleton<FadeScreen>.singleton.Visible = false;
    }

	// Network

	private void InitSlots(List<IDGameCenterWrapper.GCFriend> vAllAppFriends, Dictionary<string, IDGameCenterWrapper.GCFriend> vFriendsWithStars)
	{	
		// Rebuilds the slot list from scratch for the given list. Old slot objects are destroyed,
		// then one slot is created and filled per friend, and stars are shown only on slots that
		// have some and whose friend is in the star window from EvBeatenFriend. m_nPlayerIndex
		// stays -1 unless InitSlot finds the player.
		FriendsManager.EventFriendAvatarLoaded -= EvAvatarLoaded;
		FriendsManager.EventFriendAvatarLoaded += EvAvatarLoaded;

		m_nPlayerIndex = -1;
		m_nNumPlayersBeatedMe = 0;

		// An empty list keeps the old slots but hides them.
		if (vAllAppFriends.Count > 0)
		{
			m_vFriendsSlotDictionary.Clear();
			for (int i = 0; i < m_vFriendsSlot.Count; i++)
			{
				Destroy(m_vFriendsSlot[i].gameObject);
			}
			m_vFriendsSlot.Clear();

			for (int i = 0; i < vAllAppFriends.Count; i++)
			{
				CreateSlot();
				InitSlot(i, m_vFriendsSlot[i], vAllAppFriends[i]);

				if (m_vFriendsSlot[i].HasStarsToHarvest == true && vFriendsWithStars.ContainsKey(vAllAppFriends[i]._Id) == true)
				{
					m_vFriendsSlot[i].ShowStarsToharvest();
				}
			}

			// Restores the base component set, dropping slot components added by an earlier
			// EvAnimationCompleted.
			_Components = m_tBaseComponents;

			Transform[] tSlots = new Transform[m_vFriendsSlot.Count];

			for (int i = 0; i < tSlots.Length; i++)
			{
				tSlots[i] = m_vFriendsSlot[i].COTransform;
			}

			_Scroll.SetItems(tSlots);
			_Scroll.ScrollEnabled = false;
			CalcNumPlayersBeatedMe(m_nPlayerIndex);
		}
		else
		{
			HideAllSlots();
		}
	}

	private void CreateSlot()
	{
		Vector3 coOffset = Vector3.zero;

		// Each new slot is placed one row (_ItemExt.y) below the previous one; the first takes the
		// prefab's own local position.
		if (m_vFriendsSlot.Count > 0)
		{
			coOffset = m_vFriendsSlot[m_vFriendsSlot.Count - 1].LocalPosition - (Vector3.up * _Scroll._ItemExt.y);
		}
		else
		{
			coOffset = _FriendPrefab.transform.localPosition;
		}

		GUIFriend coGUIFriend = (Instantiate(_FriendPrefab) as GameObject).GetComponent<GUIFriend>();

		m_vFriendsSlot.Add(coGUIFriend);
		coGUIFriend.Parent = _AllItems;
		coGUIFriend.LocalPosition = coOffset;
	}

	private void InitSlot(int nIndex, GUIFriend coSlot, IDGameCenterWrapper.GCFriend gcFriend)
	{
		coSlot.gameObject.SetActive(true);
		
		int nNumStarsToHarvest = 0;
		
		// InitSlot must follow CreateSlot, because the last slot in the list is taken to be the
		// one just created. Dictionary.Add throws if two friends share an id.
		m_vFriendsSlotDictionary.Add(gcFriend._Id, m_vFriendsSlot[m_vFriendsSlot.Count - 1]);
		
		coSlot.InitForGC(gcFriend._Rank, gcFriend._Alias, (int)gcFriend._Value, 0, nNumStarsToHarvest, gcFriend._Id);
		
		if (nNumStarsToHarvest > 0)
		{
			coSlot.SetFriendID(gcFriend._Id, nIndex);
		}
		
		// Uses the avatar FriendsManager already holds, otherwise the default; EvAvatarLoaded
		// replaces it when the avatar arrives.
		if (TSingleton<FriendsManager>.singleton.GetAppFriendAvatar(gcFriend._Id) != null)
		{
			coSlot._AvatarRenderer.material.mainTexture = TSingleton<FriendsManager>.singleton.GetAppFriendAvatar(gcFriend._Id);
		}
		else
		{
			coSlot._AvatarRenderer.material.mainTexture = _DefaultAvatar;
		}
		
		// The player's slot gets its avatar background and the player colour, and its index is
		// stored.
		if (TSingleton<FriendsManager>.singleton.IsPlayerID(gcFriend._Id) == true)
		{
			coSlot._AvatarBgr.SetActive(true);

			coSlot._FriendName.color = _PlayerNameColor;
			coSlot._FriendScore.color = _PlayerNameColor;

			m_nPlayerIndex = nIndex;
		}
		else
		{
			m_vFriendsSlot[m_vFriendsSlot.Count - 1]._AvatarBgr.SetActive(false);
		}
	}

	private void HideAllSlots()
	{
		for (int i = 0; i < m_vFriendsSlot.Count; i++)
		{
			m_vFriendsSlot[i].gameObject.SetActive(false);
		}
	}

	private void CalcNumPlayersBeatedMe(int nCurrentPlayerPos)
	{
		// Counts friends who were below the player in the cached list but are above the player in
		// the current one. Positions where both lists agree are skipped. Otherwise the friend's
		// last cached index f is found, and it counts when its current index is above the player's
		// current index and f is below nCurrentPlayerPos. Example: cached [A,P,B,C] and current
		// [B,C,A,P] give 2, for B and C.
		if (nCurrentPlayerPos > -1)
		{
			int nCurrentPlayerIt = -1;
			for (int i = 0; i < m_vCurrentFriendsList.Count; i++)
			{
				if (TSingleton<FriendsManager>.singleton.IsPlayerID(m_vCurrentFriendsList[i]._Id))
				{
					nCurrentPlayerIt = i;
					break;
				}
			}

			for (int i = 0; i < m_vCurrentFriendsList.Count; i++)
			{
				if (m_vCurrentFriendsList[i]._Id != m_vCashedFriendsList[i]._Id || 
				    (m_vCurrentFriendsList[i]._Id == m_vCashedFriendsList[i]._Id &&
				    m_vCurrentFriendsList[i]._Value != m_vCashedFriendsList[i]._Value))
				{
					for (int f = m_vCashedFriendsList.Count - 1; f >= 0; f--)
                    {
						if ((m_vCurrentFriendsList[i]._Id == m_vCashedFriendsList[f]._Id) &&
						    i < nCurrentPlayerIt && f > nCurrentPlayerPos)
						{
							m_nNumPlayersBeatedMe++;
							break;
						}
					}
				}
			}
			m_nNumPlayersBeatedMe = Mathf.Clamp(m_nNumPlayersBeatedMe, 0, 6);
		}
	}

	// FadeScreen and Animations

	private void EvFadeScreenEndHiding()
	{	    
		// Runs once per show because the handler detaches itself. If a move is already prepared,
		// Update starts at the score wait and the slots are re-enabled next frame. With no slots
		// at all, the dialog waits in UPDATING_SCORES with Update off.
		FadeScreen.EventEndHiding -= EvFadeScreenEndHiding;

		if (m_nStartAnimIndex != -1 && m_nEndAnimIndex != -1)
		{
			_Scroll.ScrollEnabled = false;
			enabled = true;
			m_eAnimState = EAnimState.WAIT_TO_REFRESH_SCORE;
			_Info.gameObject.SetActive(false);

			StartCoroutine(DelayedShowSlots());
		}
		else if (m_vFriendsSlot.Count == 0)
		{
			_Scroll.ScrollEnabled = false;
			m_eAnimState = EAnimState.UPDATING_SCORES;
			enabled = false;
		}
	}

	// Avatars

	private void EvAvatarLoaded(string strPlayerID, Texture2D coAvatar)
	{
		// Avatars for ids without a slot, such as friends trimmed by EvAnimationCompleted, are
		// ignored.
		if (string.IsNullOrEmpty(strPlayerID) == false && m_vFriendsSlotDictionary.ContainsKey(strPlayerID) == true && coAvatar != null)
		{
			m_vFriendsSlotDictionary[strPlayerID]._AvatarRenderer.material.mainTexture = coAvatar;
		}
	}

	public void EvBeatenFriend(List<IDGameCenterWrapper.GCFriend> vCachedSortedFriends, List<IDGameCenterWrapper.GCFriend> vCurrentSortedFriends)
	{
		// Coin-collection wiring is enabled only when SaveGame.ShowTutorial is 0. The harvest
		// tutorial runs while the stored key is 1, which is also its default.
		m_bShowCollectCoins = SaveGame.ShowTutorial == 0;
		m_bShowHarvestTutorial = PlayerPrefsWrapper.GetInt("ShowHarestStarTutorial", 1) == 1;

		// The cached list is kept as given and edited in place below. Entries with an empty id are
		// left out of both dictionaries.
		m_vCashedFriendsList = vCachedSortedFriends;
		m_vCurrentFriendsList = vCurrentSortedFriends;

		m_vCachedFriendsDictionary.Clear();
		m_vCurrentFriendsDictionary.Clear();

        for (int i = 0; i < vCachedSortedFriends.Count; i++)
        {
            if (string.IsNullOrEmpty(vCachedSortedFriends[i]._Id) == false)
            {
			    m_vCachedFriendsDictionary.Add(vCachedSortedFriends[i]._Id, vCachedSortedFriends[i]);
            }
        }

		for (int i = 0; i < vCurrentSortedFriends.Count; i++)
		{
            if (string.IsNullOrEmpty(vCurrentSortedFriends[i]._Id) == false)
            {
			    m_vCurrentFriendsDictionary.Add(vCurrentSortedFriends[i]._Id, vCurrentSortedFriends[i]);
            }
		}

		// Friends no longer in the current list are removed from the cached list. They are
		// collected first because a dictionary cannot change while it is being enumerated. If the
		// current list is empty, it is filled from the cache instead.
		if (m_vCurrentFriendsDictionary.Count > 0)
		{
		    List<IDGameCenterWrapper.GCFriend> vNotExistingFriends = new List<IDGameCenterWrapper.GCFriend>();

			Dictionary<string, IDGameCenterWrapper.GCFriend>.Enumerator coEnum = m_vCachedFriendsDictionary.GetEnumerator();
		    while (coEnum.MoveNext() == true)
		    {
			    if (m_vCurrentFriendsDictionary.ContainsKey(coEnum.Current.Key) == false)
			    {
			        vNotExistingFriends.Add(coEnum.Current.Value);
			    }
		    }

		    for (int i = 0; i < vNotExistingFriends.Count; i++)
		    {
			    m_vCashedFriendsList.Remove(vNotExistingFriends[i]);
			    m_vCachedFriendsDictionary.Remove(vNotExistingFriends[i]._Id);
		    }
		}
        else if (m_vCachedFriendsDictionary.Count > 0)
        {
            m_vCurrentFriendsDictionary = new Dictionary<string, IDGameCenterWrapper.GCFriend>(m_vCachedFriendsDictionary);
            m_vCurrentFriendsList.AddRange(m_vCashedFriendsList);
        }

		// Friends new to the cache are copied into it. Those ranked better than the first cached
		// friend go to the front in their current order (inserted at 0 from last to first). The
		// rest are appended, each with the rank after the previous last entry. Example: cached
		// ranks 3, 4, 5 and new friends ranked 1 and 9 give 1, 3, 4, 5, 6.
		if (m_vCashedFriendsList.Count > 0)
        {
            int nFirstCashedFriendRank = m_vCashedFriendsList[0]._Rank;

			List<IDGameCenterWrapper.GCFriend> vFriendsBetterThanTheLastCashed = new List<IDGameCenterWrapper.GCFriend>();
            List<IDGameCenterWrapper.GCFriend> vFriendsWorseThanTheLastCached = new List<IDGameCenterWrapper.GCFriend>();

            for (int i = 0; i < m_vCurrentFriendsList.Count; i++)
            {
                if (m_vCachedFriendsDictionary.ContainsKey(m_vCurrentFriendsList[i]._Id) == false)
                {
                    if (m_vCurrentFriendsList[i]._Rank < nFirstCashedFriendRank)
                    {
                        vFriendsBetterThanTheLastCashed.Add(m_vCurrentFriendsList[i]);
                    }
                    else
                    {
                        vFriendsWorseThanTheLastCached.Add(m_vCurrentFriendsList[i]);
                    }
                }
            }

            for (int i = vFriendsBetterThanTheLastCashed.Count - 1; i >= 0; i--)
            {
                m_vCashedFriendsList.Insert(0, new IDGameCenterWrapper.GCFriend(vFriendsBetterThanTheLastCashed[i]));
                m_vCachedFriendsDictionary.Add(vFriendsBetterThanTheLastCashed[i]._Id, m_vCashedFriendsList[0]);
            }

            for (int i = 0; i < vFriendsWorseThanTheLastCached.Count; i++)
            {
                m_vCashedFriendsList.Add(new IDGameCenterWrapper.GCFriend(vFriendsWorseThanTheLastCached[i]));
                m_vCachedFriendsDictionary.Add(vFriendsWorseThanTheLastCached[i]._Id, m_vCashedFriendsList[m_vCashedFriendsList.Count - 1]);
				
                if (m_vCashedFriendsList.Count - 2 >= 0)
                {
                    m_vCashedFriendsList[m_vCashedFriendsList.Count - 1]._Rank = m_vCashedFriendsList[m_vCashedFriendsList.Count - 2]._Rank + 1;
                }
            }
        }
        else
        {
            // With an empty cache, the cache is filled with copies of every current entry.
            for (int i = 0; i < m_vCurrentFriendsList.Count; i++)
            {
                m_vCashedFriendsList.Add(new IDGameCenterWrapper.GCFriend(m_vCurrentFriendsList[i]));
                m_vCachedFriendsDictionary.Add(m_vCurrentFriendsList[i]._Id, m_vCashedFriendsList[m_vCashedFriendsList.Count - 1]);
            }
        }

		Dictionary<string, IDGameCenterWrapper.GCFriend> vFriendsWithStars = new Dictionary<string, IDGameCenterWrapper.GCFriend>();

		// Stars are offered only to friends in the window that GetStartEndIndex computes around
		// the player's current position; with no player found, no friend gets them.
		int nPlayerIndex = -1;
		for (int i = 0; i < m_vCurrentFriendsList.Count; i++)
		{
			if (TSingleton<FriendsManager>.singleton.IsPlayerID(m_vCurrentFriendsList[i]._Id))
			{
				nPlayerIndex = i;
				break;
			}
		}
		
		if (nPlayerIndex > -1)
		{
			int m_nStartIndex = 0;
			int m_nEndIndex = m_vCurrentFriendsList.Count - 1;
			GetStartEndIndex(nPlayerIndex, m_vCashedFriendsList.Count, out m_nStartIndex, out m_nEndIndex);
			
			for (int i = m_nStartIndex; i <= m_nEndIndex; i++)
			{
				vFriendsWithStars.Add(m_vCurrentFriendsList[i]._Id, m_vCurrentFriendsList[i]);
			}
		}
		
		InitSlots(m_vCashedFriendsList, vFriendsWithStars);
		// Focuses the row at m_nPlayerIndex - 1 + m_nNumPlayersBeatedMe; with the player at 8 and
		// two friends about to pass, that is row 9.
		_Scroll.SetFocusOnItem(m_nPlayerIndex - 1 + m_nNumPlayersBeatedMe);

		// A found move is highlighted at once, and the state moves on to the score wait only if it
		// is idling in UPDATING_SCORES. With no move, the finishing step runs straight away.
		if (StartAnim(true))
		{			
			SelectPlayer(m_nEndAnimIndex);
			
			if (m_eAnimState == EAnimState.UPDATING_SCORES)
			{
				m_eAnimState = EAnimState.WAIT_TO_REFRESH_SCORE;
				this.enabled = true;
			}
		}
		else
        {
            EvAnimationCompleted(true);
		}
	}

	// Animations: Slot/Medals showing

	private void SwitchSlots(int nSlot1, int nSlot2)
	{
		string strName1 = m_vFriendsSlot[nSlot1]._FriendName.text;
		string strName2 = m_vFriendsSlot[nSlot2]._FriendName.text;

		m_vFriendsSlot[nSlot1]._FriendName.text = strName2;
		m_vFriendsSlot[nSlot2]._FriendName.text = strName1;

		string strScore1 = m_vFriendsSlot[nSlot1]._FriendScore.text;
		string strScore2 = m_vFriendsSlot[nSlot2]._FriendScore.text;

		m_vFriendsSlot[nSlot1]._FriendScore.text = strScore2;
		m_vFriendsSlot[nSlot2]._FriendScore.text = strScore1;

		Texture tAvatar1 = m_vFriendsSlot[nSlot1]._AvatarRenderer.material.mainTexture;
		Texture tAvatar2 = m_vFriendsSlot[nSlot2]._AvatarRenderer.material.mainTexture;

		m_vFriendsSlot[nSlot1]._AvatarRenderer.material.mainTexture = tAvatar2;
		m_vFriendsSlot[nSlot2]._AvatarRenderer.material.mainTexture = tAvatar1;

		bool bAvatarBgr1 = m_vFriendsSlot[nSlot1]._AvatarBgr.activeSelf;
		bool bAvatarBgr2 = m_vFriendsSlot[nSlot2]._AvatarBgr.activeSelf;

		m_vFriendsSlot[nSlot1]._AvatarBgr.SetActive(bAvatarBgr2);
		m_vFriendsSlot[nSlot2]._AvatarBgr.SetActive(bAvatarBgr1);


		Color coNameColor1 = m_vFriendsSlot[nSlot1]._FriendName.color;
		Color coNameColor2 = m_vFriendsSlot[nSlot2]._FriendName.color;

		m_vFriendsSlot[nSlot1]._FriendName.color = coNameColor2; 
		m_vFriendsSlot[nSlot2]._FriendName.color = coNameColor1; 
		
		Color coScoreColor1 = m_vFriendsSlot[nSlot1]._FriendScore.color;
		Color coScoreColor2 = m_vFriendsSlot[nSlot2]._FriendScore.color;
		
		m_vFriendsSlot[nSlot1]._FriendScore.color = coScoreColor2; 
		m_vFriendsSlot[nSlot2]._FriendScore.color = coScoreColor1; 

		if (m_COAudio)
		{
			m_COAudio.Play();
		}
	}

	private void SetPositionNr(int nStartPositionIndex, int nEndPositionIndex)
	{
		for (int i = nStartPositionIndex + 1; i <= nEndPositionIndex; i++)
		{
			if (i < m_vCashedFriendsList.Count)
			{
				m_vCashedFriendsList[i]._Rank = m_vCashedFriendsList[i]._Rank + 1;
				m_vFriendsSlot[i].SetFriendIndex(m_vCashedFriendsList[i]._Rank);
			}
		}
	}

	private int SortFriendsByValue(IDGameCenterWrapper.GCFriend cFr1, IDGameCenterWrapper.GCFriend cFr2)
	{
		if (cFr1._Value < cFr2._Value)
		{
			return 1;
		}
		else if (cFr1._Value > cFr2._Value)
		{
			return -1;
		}
		return 0;
	}

	public bool StartAnim(bool bSetFocus)
	{
		// Finds and applies the next move. The end index is the first position where the lists
		// differ in id or score; the start index is the last cached position holding that current
		// friend. Both lists are read with the same i, so the cached list must be at least as long
		// as the current one.
		m_nStartAnimIndex = -1;
		m_nEndAnimIndex = -1;
		
		m_fUpdateMovingTimer = 0;

		//->FindEndAnimIndex
		for (int i = 0; i < m_vCurrentFriendsList.Count; i++)
		{
			if (m_vCurrentFriendsList[i]._Id != m_vCashedFriendsList[i]._Id || 
			    (m_vCurrentFriendsList[i]._Id == m_vCashedFriendsList[i]._Id &&
				m_vCurrentFriendsList[i]._Value != m_vCashedFriendsList[i]._Value))
			{
				m_nEndAnimIndex = i;
				break;
			}
		}

		//->FindStartAnimIndex
		if (m_nEndAnimIndex != -1)
		{	
			for (int i = m_vCashedFriendsList.Count - 1; i >= 0; i--)
			{
				if (m_vCurrentFriendsList[m_nEndAnimIndex]._Id == m_vCashedFriendsList[i]._Id)
				{
					m_nStartAnimIndex = i;
					break;
				}
			}
		}

		//->Start anim
		if (m_nStartAnimIndex != -1 && m_nEndAnimIndex != -1)
		{
			//->Handle player rank
			if (m_nStartAnimIndex == m_nPlayerIndex)
			{
				// When the player is the one moving up, the player index follows. Each friend
				// whose current rank is below the new rank and no lower than the old one is sent a
				// push message: moving from rank 8 to 5 notifies those now ranked 6, 7 and 8.
				m_nPlayerIndex = m_nEndAnimIndex;

				int nStartRank = m_vCashedFriendsList[m_nStartAnimIndex]._Rank;
				int nEndRank = m_vCurrentFriendsList[m_nEndAnimIndex]._Rank;

				List<IDGameCenterWrapper.GCFriend> vFriendsIds = new List<IDGameCenterWrapper.GCFriend>();
				for (int i = 0; i < m_vCurrentFriendsList.Count; i++)
				{
					if (m_vCurrentFriendsList[i]._Rank > nEndRank && m_vCurrentFriendsList[i]._Rank <= nStartRank)
					{
						vFriendsIds.Add(m_vCurrentFriendsList[i]);
					}
				}

				if (vFriendsIds.Count > 0 && PushNotifications.singleton != null)
				{
					for (int i = 0; i != vFriendsIds.Count; i++)
					{
						PushNotifications.singleton.SendPushMessage(vFriendsIds[i]._Id, TSingleton<FriendsManager>.singleton.MeAlias, "ID_PUSH_SCORE");
					}
				}
			}
			else if (m_nEndAnimIndex <= m_nPlayerIndex && m_nStartAnimIndex > m_nPlayerIndex)
			{
				// A friend jumping from below the player to at or above the player pushes the
				// player one slot down and uses up one counted overtake.
				m_nPlayerIndex = m_nPlayerIndex + 1;
				m_bSkipSlotAnimation = _Scroll.ItemsVisible(m_nStartAnimIndex, m_nEndAnimIndex, m_nPlayerIndex, m_nNumPlayersBeatedMe) == false;
				m_nNumPlayersBeatedMe = m_nNumPlayersBeatedMe - 1;
			}
			else
			{
				m_bSkipSlotAnimation = _Scroll.ItemsVisible(m_nStartAnimIndex, m_nEndAnimIndex, m_nPlayerIndex, m_nNumPlayersBeatedMe) == false;
			}

			
			//->Replace current friend to correct rank
			IDGameCenterWrapper.GCFriend coOldFriend = m_vCashedFriendsList[m_nStartAnimIndex];
			
			// The cached entry, the scroller item and the slot all move from start to end now,
			// before any animation plays, so the three keep the same order. Example: cached
			// [A,B,P,C] and current [A,C,B,P] give end 1 and start 3; the cache becomes [A,C,B,P]
			// and the player index goes from 2 to 3.
			m_vCashedFriendsList.RemoveAt(m_nStartAnimIndex);
			m_vCashedFriendsList.Insert(m_nEndAnimIndex, coOldFriend);

			_Scroll.MoveItem(m_nStartAnimIndex, m_nEndAnimIndex);
			SwitchFriendSlots(m_nStartAnimIndex, m_nEndAnimIndex);
		}
		else
		{
			// With no move left, every slot shows its rank from the current list.
			for (int i = 0; i < m_vCurrentFriendsList.Count; i++)
			{
				m_vFriendsSlot[i].SetFriendIndex(m_vCurrentFriendsList[i]._Rank);
			}
		}

		return m_nStartAnimIndex != -1 && m_nEndAnimIndex != -1;
	}

	private void SwitchFriendSlots(int nFrom, int nTo)
	{
		GUIFriend coOldSlot = m_vFriendsSlot[nFrom];

		m_vFriendsSlot.RemoveAt(nFrom);
		m_vFriendsSlot.Insert(nTo, coOldSlot);
	}

	private void SelectPlayer(int nPlayerIndex)
	{
		// Highlights the slot at the given index. The player's own slot, matched by its Facebook
		// or Game Center id, keeps the player colour and background; any other friend gets
		// _PlayerChangedColor. SetBgrColor(1) marks the slot until EvEndMovingPlayer sets 0.
		if (m_vCurrentFriendsList[nPlayerIndex]._Id == TSingleton<IDFacebookWrapper>.singleton.PlayerID ||
		    m_vCurrentFriendsList[nPlayerIndex]._Id == TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier)
		{
			m_vFriendsSlot[nPlayerIndex]._AvatarBgr.SetActive(true);
			m_vFriendsSlot[nPlayerIndex]._FriendName.color = _PlayerNameColor;
			m_vFriendsSlot[nPlayerIndex]._FriendScore.color = _PlayerNameColor;
		}
		else
		{
			m_vFriendsSlot[nPlayerIndex]._AvatarBgr.SetActive(false);
			m_vFriendsSlot[nPlayerIndex]._FriendName.color = _PlayerChangedColor;
			m_vFriendsSlot[nPlayerIndex]._FriendScore.color = _PlayerChangedColor;



		}
		
		m_vFriendsSlot[nPlayerIndex].SetBgrColor(1);
	}

	protected void RetrieveFriendsProfileImages()
	{
		// Requests avatars for a window of the current list: indices 0 through 11 by default, or
		// from 7 above to 3 below the player when the player sits at index 7 or later, all clamped
		// to the list. With 30 friends and the player at 10 that is 3 through 13; with 5 friends
		// it is 0 through 4.
		if (m_vCurrentFriendsList.Count > 0)
		{
			int nStartIndex = 0;
			int nEndIndex = Mathf.Clamp(11, 0, m_vCurrentFriendsList.Count - 1);

			for (int i = 0; i < m_vCurrentFriendsList.Count; i++)
			{
				if (TSingleton<FriendsManager>.singleton.IsPlayerID(m_vCurrentFriendsList[i]._Id) == true)
				{
					if (i >= 7)
					{
						nStartIndex = Mathf.Clamp(i - 7, 0, m_vCurrentFriendsList.Count - 1);
						nEndIndex = Mathf.Clamp(i + 3, 0, m_vCurrentFriendsList.Count - 1);
					}
					else
                    {
						nStartIndex = 0;
						nEndIndex = Mathf.Clamp(11, 0, m_vCurrentFriendsList.Count - 1);
                    }
					break;
				}
			}
			
			string[] vIDs = new string[nEndIndex - nStartIndex + 1];
			for (int i = nStartIndex; i <= nEndIndex; i++)
			{
				vIDs[i - nStartIndex] = m_vCurrentFriendsList[i]._Id;
			}
			
			TSingleton<FriendsManager>.singleton.LoadAvatars(vIDs);
		}
	}

    protected virtual void ShowError(string strError)
    {
        // Sets the error flag, then picks the text. Offline always shows the ID_M_083 text.
        // Online, ShowSocial(true) is used when _DialogSocials.CanShowDialog allows it; otherwise
        // the passed message is shown.
        m_bError = true;

        if (_DialogSocials.CanShowDialog() == true)
        {
            if (!SystemManager.IsInternetConnection)
            {
                _Info.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_083");
                _Info.gameObject.SetActive(true);

                ShowSocial(false);
            }
            else
            {
                //->Handle login to FB
				_Info.gameObject.SetActive(false);
				
                ShowSocial(true);
            }
        }
        else
        {
            if (!SystemManager.IsInternetConnection)
            {
                _Info.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_083");
                _Info.gameObject.SetActive(true);

                ShowSocial(false);
            }
            else
            {
				_Info.gameObject.SetActive(true);
				_Info.text = strError;

				ShowSocial(false);
            }
        }
    }

	private bool CheckCorrectData()
	{
		// Writes the stored global high score into the live friend list if it has entries, else
		// into the cached one. Returns false when both are empty, which EvAllAppFriendsLoaded
		// treats as an error.
		if (TSingleton<FriendsManager>.singleton.NumAllAppFriends > 0)
		{
			TSingleton<FriendsManager>.singleton.SetPlayerHiScore(GlobalGameData.GlobalHiScore);
			return true;
		}
		else if (TSingleton<FriendsManager>.singleton.NumCachedSortedAllAppFriends > 0)
		{
			TSingleton<FriendsManager>.singleton.SetPlayerHiScoreInCache(GlobalGameData.GlobalHiScore);
			return true;
		}
		return false;
	}

	// Animation

	protected IEnumerator DelayedShowSlots()
	{
		// One frame later, each active slot, the info text and the socials dialog are deactivated
		// and reactivated, which re-runs their OnDisable and OnEnable handlers; inactive ones stay
		// inactive.
		yield return null;

		for (int i = 0; i < m_vFriendsSlot.Count; i++)
		{
			GameObject coSlot = m_vFriendsSlot[i].gameObject;
			if (coSlot.activeSelf == true)
			{
				coSlot.SetActive(false);
				coSlot.SetActive(true);
			}
		}

		if (_Info.gameObject.activeSelf == true)
		{
			_Info.gameObject.SetActive(false);
			_Info.gameObject.SetActive(true);
		}

		if (_DialogSocials.gameObject.activeSelf == true)
		{
			_DialogSocials.gameObject.SetActive(false);
			_DialogSocials.gameObject.SetActive(true);
		}
	}

	private IEnumerator StartAnimShowingMedals(int nStartIndex, int nEndIndex)
	{
		int i = nStartIndex;

		while (i <= nEndIndex)
		{
			yield return new WaitForSeconds(0.1f);
			while (i <= nEndIndex && m_vFriendsSlot[i].HasStarsToHarvest == false)
			{
				i++;
			}
			if (i <= nEndIndex)
			{
				m_vFriendsSlot[i].ShowStarsToharvest();

				if (m_bShowHarvestTutorial == true)
				{
					if (i == m_nTutorialHarvestIndex)
					{
						m_GOTutorialHarvestStars = Instantiate(_TutorialHarvestStar) as GameObject;
						m_GOTutorialHarvestStars.transform.localPosition = _TutorialHarvestStar.transform.position;
					}
				}
			}

			i++;
		}
	}

	private void GetStartEndIndex(int nIndex, int nNumSlots, out int nStartIndex, out int nEndIndex)
	{
		// Produces a window of up to ten indices, from 6 before to 3 after nIndex, shifted to stay
		// within 0..nNumSlots-1. Index 2 with 20 slots gives -4..5, shifted to 0..9; index 18 with
		// 20 slots gives 12..21, shifted to 10..19; with 5 slots the window is 0..4.
		nStartIndex = nIndex - 6;
		nEndIndex = nIndex + 3;
		

		if (nStartIndex < 0)
		{
			nEndIndex = nEndIndex + Mathf.Abs(nStartIndex);
			nStartIndex = 0;
		}
		
		if (nEndIndex >= nNumSlots)
		{
			nStartIndex = nStartIndex - (nEndIndex - nNumSlots + 1);
			if (nStartIndex < 0)
			{
				nStartIndex = 0;
			}
			nEndIndex = nNumSlots - 1;
		}
	}

    private void EvAnimationCompleted(bool bShowNowHarvestStars)
    {
        // Runs only when the player has a slot.
        if (m_nPlayerIndex >= 0 && m_nPlayerIndex < m_vFriendsSlot.Count)
        {
			// Clearing the move indices lets IsAnimActive and EvFadeScreenEndHiding see that no
			// move is pending. The window taken next is the same one GetStartEndIndex gives around
			// the player.
			m_nStartAnimIndex = -1;
			m_nEndAnimIndex = -1;

			int m_nStartIndex = 0;
			int m_nEndIndex = 0;
			GetStartEndIndex(m_nPlayerIndex, m_vFriendsSlot.Count, out m_nStartIndex, out m_nEndIndex);

			// The harvest tutorial marks the nearest slot with stars, searching from the player up
			// to the window start, then down to the window end.
			if (m_bShowHarvestTutorial == true && _TutorialHarvestStar)
			{
				//-----------------Tutorial-----------------

				m_nTutorialHarvestIndex = -1;

				//->Search backwards for first slot with bonus star to shown +
				for (int i = m_nPlayerIndex; i >= m_nStartIndex; i--)
				{
					if (m_vFriendsSlot[i].HasStarsToHarvest == true)
					{
						m_nTutorialHarvestIndex = i;
						break;
					}
				}

				//->If slot wasn't found backward, go forward
				if (m_nTutorialHarvestIndex == -1)
				{
					for (int i = m_nPlayerIndex; i <= m_nEndIndex; i++)
					{
						if (m_vFriendsSlot[i].HasStarsToHarvest == true)
						{
							m_nTutorialHarvestIndex = i;
							break;
						}
					}
				}

				if (m_nTutorialHarvestIndex > -1 && m_vFriendsSlot[m_nTutorialHarvestIndex].HasStarsToHarvest == true)
				{
					m_GOTutorialHarvestStars = Instantiate(_TutorialHarvestStar) as GameObject;
					m_GOTutorialHarvestStars.transform.localPosition = _TutorialHarvestStar.transform.position;
				}
			}

			// With more slots than the scroller shows, slots outside the window are destroyed and
			// removed from the dictionary. The tail goes first, then the slots from the window
			// start down to 0, so each removal index stays valid. After this, m_vFriendsSlot no
			// longer lines up index for index with the friend lists.
			if (m_vFriendsSlot.Count > _Scroll._NumVisibleSlots)
			{
				for (int i = m_vFriendsSlot.Count - 1; i > m_nEndIndex; i--)
				{
					m_vFriendsSlotDictionary.Remove(m_vFriendsSlot[i].FriendID);

					Destroy(m_vFriendsSlot[i].gameObject);
					m_vFriendsSlot.RemoveAt(i);
				}
				for (int i = m_nStartIndex - 1; i >=0 ; i--)
				{
					m_vFriendsSlotDictionary.Remove(m_vFriendsSlot[i].FriendID);
					
					Destroy(m_vFriendsSlot[i].gameObject);
					m_vFriendsSlot.RemoveAt(i);
				}
			}

			if (m_bShowCollectCoins == true)
			{
				List<TDialogComponent> vNonZeroStarSlots = new List<TDialogComponent>();

				for (int i = 0; i < m_vFriendsSlot.Count; i++)
				{
					if (m_vFriendsSlot[i].HasStarsToHarvest == true)
					{
					}
				}

				if (vNonZeroStarSlots.Count > 0)
				{
					TDialogComponent coDialogComponentBtnNext = GetDialogComponent("BtnNext");
					List<TDialogComponent> vPadsBeforeUp = new List<TDialogComponent>();
					List<TDialogComponent> vPadsAfterDown = new List<TDialogComponent>();

					for (int i = vNonZeroStarSlots.Count - 1; i >= 0; i--)
					{
						vPadsBeforeUp.Add(vNonZeroStarSlots[i]);
						coDialogComponentBtnNext._PadData._OnPressedUp = vPadsBeforeUp.ToArray();
					}

					for (int i = 0; i < vNonZeroStarSlots.Count; i++)
					{
						vPadsBeforeUp.Clear();
						vPadsAfterDown.Clear();

						if (i > 0)
						{
							for (int j = i - 1; j >= 0; j--)
							{
								vPadsBeforeUp.Add(vNonZeroStarSlots[j]);
							}
							vNonZeroStarSlots[i]._PadData._OnPressedUp = vPadsBeforeUp.ToArray();
						}

						for (int j = i + 1; j < vNonZeroStarSlots.Count; j++)
						{
							vPadsAfterDown.Add(vNonZeroStarSlots[j]);
						}
						vPadsAfterDown.Add(coDialogComponentBtnNext);
						vNonZeroStarSlots[i]._PadData._OnPressedDown = vPadsAfterDown.ToArray();

						vPadsBeforeUp.AddRange(vPadsAfterDown);
						vNonZeroStarSlots[i]._PadData._OnActionPerform = vPadsBeforeUp.ToArray();
					}

					List<TDialogComponent> vTotalComponents = new List<TDialogComponent>(vNonZeroStarSlots);
					vTotalComponents.AddRange(m_tBaseComponents);
					_Components = vTotalComponents.ToArray();

				}
			}
			Transform[] tSlots = new Transform[m_vFriendsSlot.Count];
			for (int i = 0; i < tSlots.Length; i++)
			{
				tSlots[i] = m_vFriendsSlot[i].COTransform;
			}
			_Scroll.SetItems(tSlots);
        }
    }

	// Events

	private void EvStartGame()
	{
		m_bReportScoreCompleted				 = false;
	}

	protected void EvReportScoreFinished(string strCategory)
	{
		// A finished Game Center report marks the report done and fetches all app friends with the
		// "GlobalHS" argument; the result arrives in EvAllAppFriendsLoaded.
		m_bReportScoreCompleted				 = true;
        
        RegisterEventsForGameCenter();
        TSingleton<FriendsManager>.singleton.RetrieveAllAppFriends("GlobalHS");
	}

	private void EvReportScoreFailed(string strError)
	{
        // On failure the friends are shown anyway when there is more than one live friend or any
        // cached friend; only with neither is the ID_M_076 error shown.
        if (TSingleton<FriendsManager>.singleton.NumAllAppFriends > 1 || TSingleton<FriendsManager>.singleton.NumCachedSortedAllAppFriends > 0)
        {
            EvAllAppFriendsLoaded(TSingleton<FriendsManager>.singleton.GetAllAppFriends());
        }
        else
        {
            ShowError(TSingleton<LocalizationManager>.singleton.GetText("ID_M_076"));
        }
	}

    private void EvFbReportScoreFinished()
    {
		// Facebook results are acted on only when Game Center is not logged in; otherwise the Game
		// Center score events above handle the refresh.
		if (!TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn)
		{
			m_bReportScoreCompleted = true;

			RegisterEventsForGameCenter();
			TSingleton<FriendsManager>.singleton.RetrieveAllAppFriends("GlobalHS");
		}
    }

    private void EvFbReportScoreFailed(string strError)
    {
        if (!TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn)
        {
            if (TSingleton<FriendsManager>.singleton.NumAllAppFriends > 1 || TSingleton<FriendsManager>.singleton.NumCachedSortedAllAppFriends > 0)
            {
                EvAllAppFriendsLoaded(TSingleton<FriendsManager>.singleton.GetAllAppFriends());
            }
            else
            {
                ShowError(TSingleton<LocalizationManager>.singleton.GetText("ID_M_076"));
            }
        }
    }

	protected void EvAllAppFriendsLoaded(List<IDGameCenterWrapper.GCFriend> vAllAppFriends)
	{
		// Detaches itself so one retrieval feeds the dialog once. With valid data, EvBeatenFriend
		// gets the cached sorted list and a copy of the current sorted list from FriendsManager,
		// and avatars are requested. The ID_M_077 error is shown only when both lists end up
		// empty, and while the dialog is visible the slots are re-enabled next frame.
		UnregisterEventsForGameCenter();

		if (CheckCorrectData() == true)
		{
			EvBeatenFriend(TSingleton<FriendsManager>.singleton.CachedSortedAllAppFriends, new List<IDGameCenterWrapper.GCFriend>(TSingleton<FriendsManager>.singleton.GetSortedAllAppFriends()));
			RetrieveFriendsProfileImages();

			if (m_vCashedFriendsList.Count + m_vCurrentFriendsList.Count == 0)
			{
				ShowError(TSingleton<LocalizationManager>.singleton.GetText("ID_M_077"));
			}
			else
			{
				_Info.gameObject.SetActive(false);
			}

			if (Visible == true)
			{
				StartCoroutine(DelayedShowSlots());
			}
		}
		else
		{
			ShowError(TSingleton<LocalizationManager>.singleton.GetText("ID_M_077"));
		}
	}
}
