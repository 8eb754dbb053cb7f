/*
 * Shows the player's friends leaderboard and animates each change between a cached ranking and a
 * freshly fetched one. Making the dialog visible runs InitDialog, which chooses between the login
 * prompt, a status text, slots built from the cache, or a new friends request. Loaded friends pass
 * through CheckCorrectData, EvBeatenFriend and RetrieveFriendsProfileImages, and one frame later
 * EvAllAppFriendsLoadedDelayed builds one GUIFriend slot per cached entry. StartAnim then finds
 * the first rank that differs, and Update steps a timed state machine that moves that slot up and
 * refreshes its score. EvEndMovingPlayer calls StartAnim again, and this repeats until the cache
 * matches the live list, when EvAnimationCompleted trims the slots to a window around the player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogStageFriendsRank : TDialog
{
    public const string TEXT_ID_NO_INTERNET = "ID_M_083";
    public const string TEXT_ID_UPDATING = "ID_M_082";
    
    /// <summary>
    /// Status panel: a fading container plus a text line, used for the no internet, updating and
    /// error messages.
    /// </summary>
    [System.Serializable]
    public class StatusInfo
    {
        public DialogFadeInOut _FadeInOut;
        public TextMesh _Info;

        /// <summary>
        /// Sets the text, then changes visibility through DialogFadeInOut.SetVisible; Show below
        /// writes the Visible property instead.
        /// </summary>
        public void SetVisible( bool bVisible, string strText )
        {
            _Info.text = strText;
            _FadeInOut.SetVisible( bVisible );
        }

        public void Show( bool bVisible, string strText )
        {
            _Info.text = strText;
            _FadeInOut.Visible = bVisible;
        }

        public void Show( bool bVisible )
        {
            _FadeInOut.Visible = bVisible;
        }
    }

    /// <summary>
    /// Steps of the per-frame animation run by Update. WAITING_TO_START, COMPLETED and ERROR have
    /// no case in Update, so a frame in one of them does nothing.
    /// </summary>
    protected enum EAnimState
    {
        NOT_ACTIVE,
        WAITING_TO_START,
        MOVING_PLAYER,
        WAIT_AFTER_MOVING_PLAYER,
        MOVING_FOCUS,
        WAIT_TO_REFRESH_SCORE,
        WAIT_AFTER_REFRESH_SCORE,
        COMPLETED,
        ERROR,
    };

    public GameObject _FriendPrefab = null;
    public Transform _AllItems = null;
    public DialogCOScrollerOpt _Scroll = null;
    /// <summary>
    /// Durations in seconds for each timed step of the animation; every step ends as soon as its
    /// own timer reaches its value.
    /// </summary>
    public float _TimeWaitBeforeRefreshScore = 0.5f;
    public float _TimeWaitAfterRefreshScore = 0.5f;
    public float _TimeMovingPlayer = 0.5f;
    public float _TimeWaitAfterMovingPlayer = 0.5f;
    public float _TimeMovingFocus = 0.5f;
    public float _AnimScrollSpeed = -82;
    public Color _PlayerNameColor;
    public Color _PlayerChangedColor;
    public Texture2D _DefaultAvatar = null;
    /// <summary>
    /// Easing curve sampled with a 0..1 time fraction in UpdateMovingPlayer; its value at 1 sets
    /// what fraction of each planned offset is applied in total.
    /// </summary>
    public AnimationCurve _AnimTimeFocus;
    public StatusInfo _Info = null;
    public DialogFadeInOut _DialogSocials = null;
    public TextMesh _DialogSocialsScore = null;
    public GameObject _BtnLogInToGPlus = null;
    
    /// <summary>
    /// When true, the matching animation timers jump straight to their limits, so each timed step
    /// finishes in a single frame.
    /// </summary>
    protected bool m_bWasInternetBeforePause = true;

    /// <summary>
    /// End and start indices of the entry being animated: end is where it lands in the cached list,
    /// start is where it came from. Both are -1 when no move is in progress.
    /// </summary>
    protected int m_nEndAnimIndex = -1;
    protected int m_nStartAnimIndex = -1;
    /// <summary>
    /// Index of the player's own slot in m_vFriendsSlot, or -1 if the player is not in the list.
    /// </summary>
    protected int m_nPlayerIndex = -1;
    /// <summary>
    /// Number of friends who went from below the player to above him, clamped to 0..6 by
    /// CalcNumPlayersBeatedMe. StartAnim can lower it below zero, and UpdateMovingPlayer reads that
    /// case.
    /// </summary>
    protected int m_nNumPlayersBeatedMe = 0;
    protected float m_fUpdateMovingTimer = 0f;
    protected float m_fUpdateWaitToRefreshTimer = 0f;
    protected float m_fUpdateWaitAfterRefreshTimer = 0f;
    protected float m_fUpdateWaitAfterMovingPlayerTimer = 0f;

    protected Coroutine m_CoroutineInit = null;
    protected DialogStageFriendsRank.EAnimState m_eAnimState = EAnimState.NOT_ACTIVE;

    protected bool m_bCreateSlots = true;
    protected bool m_bSkipSlotAnimation = false;
    /// <summary>
    /// Total offsets planned for one move: Align for the entries pushed down, Selected for the
    /// entry moving up, All for the whole list. The Prev fields hold how much of each has already
    /// been applied.
    /// </summary>
    protected float m_fDeltaFocusAlign = 0f;
    protected float m_fDeltaFocusAll = 0f;
    protected float m_fDeltaFocusSelected = 0f;
    protected float m_fPrevDeltaFocusAlign = 0f;
    protected float m_fPrevDeltaFocusAll = 0f;
    protected float m_fPrevDeltaFocusSelected = 0f;
    protected GameObject m_GOTutorialHarvestStars = null;

    /// <summary>
    /// Live sorted ranking, the target of the animation.
    /// </summary>
    protected List<IDGameCenterWrapper.GCFriend> m_vCurrentFriendsList = null;
    /// <summary>
    /// Cached ranking shown on screen. The animation reorders it one entry at a time until it
    /// matches m_vCurrentFriendsList, and m_vFriendsSlot is kept in the same order.
    /// </summary>
    protected List<IDGameCenterWrapper.GCFriend> m_vCashedFriendsList = new List<IDGameCenterWrapper.GCFriend>();
    protected List<GUIFriend> m_vFriendsSlot = new List<GUIFriend>();
    /// <summary>
    /// Slot per friend id, so avatar callbacks can find the right slot.
    /// </summary>
    protected Dictionary<string, GUIFriend> m_vFriendsSlotDictionary = new Dictionary<string, GUIFriend>();
    protected Dictionary<string, IDGameCenterWrapper.GCFriend> m_vCachedFriendsDictionary = new Dictionary<string, IDGameCenterWrapper.GCFriend>();
    protected Dictionary<string, IDGameCenterWrapper.GCFriend> m_vCurrentFriendsDictionary = new Dictionary<string, IDGameCenterWrapper.GCFriend>();
    /// <summary>
    /// Live entries inside the window around the player (see GetStartEndIndex); InitSlots shows
    /// harvestable stars only for these.
    /// </summary>
    protected Dictionary<string, IDGameCenterWrapper.GCFriend> m_vFriendsWithStars = new Dictionary<string, IDGameCenterWrapper.GCFriend>();
    protected AudioSource m_COAudio = null;

    /// <summary>
    /// Dialog components as they were in Awake; InitSlots assigns this array back to _Components.
    /// </summary>
    protected TDialogComponent[] m_tBaseComponents;

    public static event System.Action<List<IDGameCenterWrapper.GCFriend>> EventBeatedFriends;

    public bool IsError
    {
        get
        {
            return m_eAnimState == EAnimState.ERROR;
        }
    }

    /// <summary>
    /// Showing re-subscribes to the fade end event (removing first so it is never added twice) and
    /// rebuilds the dialog. Hiding drops the friends retrieval callback.
    /// </summary>
    public override bool Visible { 
        get
        {
            return base.Visible;
        }
        set
        {
            base.Visible = value;
            if ( value )
            {
                FadeScreen.EventEndHiding -= EvFadeScreenEndHiding;
                FadeScreen.EventEndHiding += EvFadeScreenEndHiding;
                
                InitDialog();
            }
            else
            {
                UnregisterEventsForGameCenter();
            }
        }   
    }

    private bool IsPlayer( int nPlayerIndex )
    {
        // -1 never counts as the player, even when m_nPlayerIndex is also -1.
        return nPlayerIndex != -1 && m_nPlayerIndex == nPlayerIndex;
    }

    private bool IsAnimActive
    {
        get
        {
            return m_nStartAnimIndex != -1 && m_nEndAnimIndex != -1;
        }
    }
 
    /// <summary>
    /// Subscribes to static events. OnDestroy must remove each one, because a static event keeps a
    /// reference to this instance after it is destroyed.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        m_tBaseComponents = _Components;
		FriendsManager.EventFriendAvatarLoaded += EvAvatarLoaded;
		Stage.EventStartGame += EvStartGame;
        RegisterEventsForScore();
        m_COAudio = audio;
    }

    public override void OnDestroy()
    {
        FadeScreen.EventEndHiding -= EvFadeScreenEndHiding;
        Stage.EventStartGame -= EvStartGame;

        FriendsManager.EventFriendAvatarLoaded -= EvAvatarLoaded;
        UnregisterEventsForScore();
        UnregisterEventsForGameCenter();
        base.OnDestroy();
    }

    /// <summary>
    /// The dialog starts hidden and Update is off until an animation begins.
    /// </summary>
    protected override void Start()
    { 
        base.Start();
        Visible = false;
        enabled = false;
    }

    /// <summary>
    /// Clears score callbacks, stops the animation loop and hides old slots, then shows one of four
    /// things: the login prompt when logged out, the no internet text or the cached friends when
    /// offline, the updating text while a request is running or before a new one, or slots rebuilt
    /// from the cache.
    /// </summary>
    protected virtual void InitDialog()
    {
        UnregisterEventsForScore();
        enabled = false;
        _Scroll.ScrollEnabled = false;
        HideAllSlots();

        _DialogSocialsScore.text = Util.FormatScore( GlobalGameData.GlobalHiScore );
        if( !TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn )
        {
            _Info.SetVisible( false, string.Empty );
            _DialogSocials.SetVisible( true );

            _BtnLogInToGPlus.SetActive( true );
        }
        else
        {
            _BtnLogInToGPlus.SetActive( false );

            _DialogSocials.SetVisible( false );
            if ( !SystemManager.IsInternetConnection )
            {
                // Offline with nothing cached leaves only the message; with a cache, the cached
                // friends are fed through the normal loaded path.
                if ( TSingleton<FriendsManager>.singleton.NumCachedSortedAllAppFriends == 0 )
                {
                    _Info.SetVisible( true, TSingleton<LocalizationManager>.singleton.GetText( TEXT_ID_NO_INTERNET ) );
                }
                else
                {
                    _Info.SetVisible( false, string.Empty );
                    EvAllAppFriendsLoaded(TSingleton<FriendsManager>.singleton.GetAllAppFriends());
                }
            }
            else if ( TSingleton<FriendsManager>.singleton.IsRetrievingFriends )// manager already retrive friends
            {
                // show msg updating
                _Info.SetVisible( true, TSingleton<LocalizationManager>.singleton.GetText( TEXT_ID_UPDATING ) );
            }
            else if ( m_vCashedFriendsList.Count > 0 )
            {
                // A cached list from an earlier run is shown again without a new request. The
                // focus index is the player's index minus one plus the beaten count: a player at 8
                // with 2 friends passing him focuses item 9.
                _Info.SetVisible( false, string.Empty );
                InitSlots( m_vCashedFriendsList, m_vFriendsWithStars );
                _Scroll.SetFocusOnItem( m_nPlayerIndex - 1 + m_nNumPlayersBeatedMe ); 
            }
            else
            {
                // wait/or not internet
                _Info.SetVisible( true, TSingleton<LocalizationManager>.singleton.GetText( TEXT_ID_UPDATING ) );

                // The listener is registered before the request is sent, so a reply that comes at
                // once is not missed.
                RegisterEventsForGameCenter();
                TSingleton<FriendsManager>.singleton.RetrieveAllAppFriends( "GlobalHS" );
            }
        }
        // Gamepad focus goes to the "Btn_A" component.
        SetGamePadSetFocus( GetDialogComponent( "Btn_A" ) );
    }

    /// <summary>
    /// Same branching as InitDialog, but it changes panels through Show instead of SetVisible and
    /// shows strError when logged in and online.
    /// </summary>
    protected virtual void ShowError(string strError)
    {
        enabled = false;
        _Scroll.ScrollEnabled = false;
        HideAllSlots();

        if ( !TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn )
        {
            _Info.Show( false );
            _DialogSocials.SetVisible( true );
            
            _BtnLogInToGPlus.SetActive( true );
        }
        else
        {
            _BtnLogInToGPlus.SetActive( false );

            _DialogSocials.SetVisible( false );
            if ( !SystemManager.IsInternetConnection )
            {
                _Info.Show( true, TSingleton<LocalizationManager>.singleton.GetText( TEXT_ID_NO_INTERNET ) );
            }
            else
            {
                _Info.Show( true, strError );
            }
        }
    }

    /// <summary>
    /// Drives the animation one step per frame. Each handler below either advances its timer or
    /// moves m_eAnimState to the next step.
    /// </summary>
    protected void Update()
    {
        switch ( m_eAnimState )
        {
        // Turning the component off stops further Update calls until something sets enabled again.
        case EAnimState.NOT_ACTIVE:
            enabled = false;
            break;
        case EAnimState.MOVING_FOCUS:
            UpdateMovingFocus();
            break;
        case EAnimState.MOVING_PLAYER:
            UpdateMovingPlayer();
            break;
        case EAnimState.WAIT_TO_REFRESH_SCORE:
            UpdateWaitToRefreshScore();
            break;
        case EAnimState.WAIT_AFTER_MOVING_PLAYER:
            UpdateWaitAfterMovingPlayer();
            break;
        case EAnimState.WAIT_AFTER_REFRESH_SCORE:
            UpdateWaitAfterRefreshScore();
            break;
        }
    }
    
    /// <summary>
    /// Last pause of a move; when it ends, EvEndMovingPlayer finishes the move and looks for the
    /// next one.
    /// </summary>
    private void UpdateWaitAfterMovingPlayer()
    {
        if ( !m_bSkipSlotAnimation )
        {
            m_fUpdateWaitAfterMovingPlayerTimer += Time.deltaTime;
        }
        else
        {
            m_fUpdateWaitAfterMovingPlayerTimer = _TimeWaitAfterMovingPlayer;
        }

        if ( m_fUpdateWaitAfterMovingPlayerTimer >= _TimeWaitAfterMovingPlayer )
        {
            m_fUpdateWaitAfterMovingPlayerTimer = 0.0f;
            EvEndMovingPlayer();
        }
    }

    /// <summary>
    /// Eased movement of one entry. Each frame it applies only the change since the last frame:
    /// target = curve(t/T) * total, delta = target - prev. With a linear curve, a total of -40 and
    /// half the time gone, the target is -20; if prev is -12, this frame moves -8. The deltas add
    /// up to curve(1) * total.
    /// </summary>
    private void UpdateMovingPlayer()
    {
        if ( !m_bSkipSlotAnimation )
        {
            m_fUpdateMovingTimer += Time.deltaTime;
        }
        else
        {
            m_fUpdateMovingTimer = _TimeMovingPlayer;
        }

        // The timer is clamped so the last frame samples the curve exactly at 1.
        if ( m_fUpdateMovingTimer >= _TimeMovingPlayer )
        {
            m_fUpdateMovingTimer = _TimeMovingPlayer;
        }
       
        float fDeltaOther = 0f;

        float fNewFocusAlignDelta = _AnimTimeFocus.Evaluate( m_fUpdateMovingTimer / _TimeMovingPlayer ) * m_fDeltaFocusAlign - m_fPrevDeltaFocusAlign;
        m_fPrevDeltaFocusAlign += fNewFocusAlignDelta;
        // Entries from end+1 through start move by the align delta (one slot height) to make room
        // for the rising entry.
        _Scroll.MoveItems(fNewFocusAlignDelta, m_nEndAnimIndex + 1, m_nStartAnimIndex);
        fDeltaOther = fNewFocusAlignDelta;
        
        float fNewFocusSelectedDelta = _AnimTimeFocus.Evaluate( m_fUpdateMovingTimer / _TimeMovingPlayer ) * m_fDeltaFocusSelected - m_fPrevDeltaFocusSelected;
        m_fPrevDeltaFocusSelected += fNewFocusSelectedDelta;     
        // The rising entry itself moves by the selected delta, start minus end slot heights.
        _Scroll.MoveItems(fNewFocusSelectedDelta, m_nEndAnimIndex, m_nEndAnimIndex);

        // When the rising entry is the player, the whole list also shifts by m_fDeltaFocusAll to
        // keep the player in view.
        if ( IsPlayer( m_nEndAnimIndex ) )
        {
            float fNewFocusDelta = _AnimTimeFocus.Evaluate( m_fUpdateMovingTimer / _TimeMovingPlayer ) * m_fDeltaFocusAll - m_fPrevDeltaFocusAll;
            m_fPrevDeltaFocusAll += fNewFocusDelta;
            _Scroll.MoveItems(fNewFocusDelta, 0, _Scroll._Items.Length - 1);
        }
        else
        {
            // A friend jumped from below the player to above him. Once the player is at index 7 or
            // lower and the beaten count has gone negative, the list shifts against the align
            // delta so the player stays put on screen, but only if the scroller allows that shift.
            if ( m_nEndAnimIndex < m_nPlayerIndex && m_nStartAnimIndex >= m_nPlayerIndex )
            {
                if ( m_nPlayerIndex >= 7 && m_nNumPlayersBeatedMe < 0 )
                {
                    if ( _Scroll.CanMoveUp( -fDeltaOther ) )
                    {
                        _Scroll.MoveItems( -fDeltaOther, 0, _Scroll._Items.Length - 1 );
                    }
                }
            }
        }

        // The state change waits until the clamped timer reaches the full duration, so the curve
        // has been sampled at 1 first.
        if ( m_fUpdateMovingTimer >= _TimeMovingPlayer )
        {
            m_fUpdateMovingTimer = 0.0f;
            m_eAnimState = DialogStageFriendsRank.EAnimState.WAIT_AFTER_MOVING_PLAYER;
        }
    }

    private void UpdateAfterMovingPlayer()
    {
        if ( !m_bSkipSlotAnimation )
        {
            m_fUpdateWaitAfterMovingPlayerTimer += Time.deltaTime;
        }
        else
        {
            m_fUpdateWaitAfterMovingPlayerTimer = _TimeWaitAfterMovingPlayer;
        }

        if ( m_fUpdateWaitAfterMovingPlayerTimer >= _TimeWaitAfterMovingPlayer )
        {
            m_fUpdateWaitAfterMovingPlayerTimer = 0.0f;
            m_eAnimState = DialogStageFriendsRank.EAnimState.MOVING_FOCUS;
        }
    }

    /// <summary>
    /// One-frame step: highlights the entry that will move next, then hands over to the score
    /// refresh wait.
    /// </summary>
    private void UpdateMovingFocus()
    {
        m_eAnimState = DialogStageFriendsRank.EAnimState.WAIT_TO_REFRESH_SCORE;
        SelectPlayer( m_nEndAnimIndex );
    }

    /// <summary>
    /// Pause before the moving entry shows its new score. When the pause ends, all timers are reset
    /// and the cached value is overwritten with the live one.
    /// </summary>
    private void UpdateWaitToRefreshScore()
    {
        if ( !m_bSkipSlotAnimation )
        {
            m_fUpdateWaitToRefreshTimer += Time.deltaTime;
        }
        else
        {
            m_fUpdateWaitToRefreshTimer = _TimeWaitBeforeRefreshScore;
        }

        if ( m_fUpdateWaitToRefreshTimer >= _TimeWaitBeforeRefreshScore )
        {
            m_fUpdateWaitAfterRefreshTimer = 0.0f;
            m_fUpdateWaitToRefreshTimer = 0.0f;
            m_fUpdateMovingTimer = 0.0f;
            m_fUpdateWaitAfterMovingPlayerTimer = 0.0f;
            m_eAnimState = DialogStageFriendsRank.EAnimState.WAIT_AFTER_REFRESH_SCORE;

            // After this copy, the cached entry at the end index matches the live entry in id and
            // value, so the next StartAnim searches past this index. That is what makes the loop
            // progress one entry per pass.
            m_vCashedFriendsList[m_nEndAnimIndex]._Value = m_vCurrentFriendsList[m_nEndAnimIndex]._Value;
            m_vFriendsSlot[m_nEndAnimIndex].SetFriendScore( (int)m_vCashedFriendsList[m_nEndAnimIndex]._Value );
        }
    }

    /// <summary>
    /// Pause after the score update. When it ends, the offsets for the MOVING_PLAYER step are
    /// planned: align is one slot down; selected is (start - end) slots up, e.g. start 5, end 2 and
    /// slot height 10 give +30.
    /// </summary>
    private void UpdateWaitAfterRefreshScore()
    {
        if ( !m_bSkipSlotAnimation )
        {
            m_fUpdateWaitAfterRefreshTimer += Time.deltaTime;
        }
        else
        {
            m_fUpdateWaitAfterRefreshTimer = _TimeWaitAfterRefreshScore;
        }

        if ( m_fUpdateWaitAfterRefreshTimer >= _TimeWaitAfterRefreshScore )
        {
            m_fUpdateWaitAfterRefreshTimer = 0.0f;
            m_fUpdateWaitToRefreshTimer = 0.0f;
            m_fUpdateMovingTimer = 0.0f;
            m_fUpdateWaitAfterMovingPlayerTimer = 0.0f;
            m_fPrevDeltaFocusAlign = 0.0f;
            m_fPrevDeltaFocusAll = 0.0f;
            m_fPrevDeltaFocusSelected = 0.0f;
            m_eAnimState = DialogStageFriendsRank.EAnimState.MOVING_PLAYER;
            
            m_fDeltaFocusAlign = -_Scroll._ItemExt.y;
            m_fDeltaFocusSelected = _Scroll._ItemExt.y * ( m_nStartAnimIndex - m_nEndAnimIndex );

            // The whole-list shift is the smaller of the selected delta and the item's offset from
            // a point half a scroll height minus half a slot; it is applied with the opposite
            // sign.
            if ( _Scroll._Items[m_nEndAnimIndex].localPosition.y + m_nStartAnimIndex * _Scroll._ItemExt.y - ( _Scroll._ScrollHeight / 2.0f - _Scroll._ItemExt.y / 2.0f ) < m_fDeltaFocusSelected )
            {
                m_fDeltaFocusAll = -( _Scroll._Items[m_nEndAnimIndex].localPosition.y + m_nStartAnimIndex * _Scroll._ItemExt.y - ( _Scroll._ScrollHeight / 2.0f - _Scroll._ItemExt.y / 2.0f ) );
            }
            else
            {
                m_fDeltaFocusAll = -m_fDeltaFocusSelected;
            }

            // When the player moves and sits at index 7 or lower, the list is shifted so that the
            // player's final y is no higher than half the scroll height minus 3.5 slots below the
            // centre.
            if ( m_nEndAnimIndex == m_nPlayerIndex && m_nPlayerIndex >= 7 )
            {
                if ( _Scroll._Items[m_nEndAnimIndex].localPosition.y + m_fDeltaFocusSelected > -( _Scroll._ScrollHeight * 0.5f - 3.5f * _Scroll._ItemExt.y ) )
                {
                    m_fDeltaFocusAll = -( _Scroll._ScrollHeight * 0.5f - 3.5f * _Scroll._ItemExt.y ) - ( _Scroll._Items[m_nEndAnimIndex].localPosition.y + m_fDeltaFocusSelected );
                }
            }

            // Moves the rising item 4 units along z while it animates; EvEndMovingPlayer adds the
            // 4 units back, so these two offsets must stay paired.
            _Scroll._Items[m_nEndAnimIndex].localPosition += new Vector3(0, 0, -4);
        }
    }

    /// <summary>
    /// Ends one move: clears the highlight, restores the render offsets that StartAnim raised, sets
    /// the rank text from the live list, bumps the ranks of the entries pushed down and undoes the
    /// z offset. Then it looks for the next move or finishes the animation.
    /// </summary>
    private void EvEndMovingPlayer()
    {
        m_vFriendsSlot[m_nEndAnimIndex].SetBgrColor( 0 );
        RenderQueue [] arrMeshColorable = m_vFriendsSlot[m_nEndAnimIndex].GetComponentsInChildren<RenderQueue>();
        for(int n = 0; n < arrMeshColorable.Length; ++n )
        {
            arrMeshColorable[n].Offset = arrMeshColorable[n]._Offset;
        }

        if ( m_nEndAnimIndex < m_vFriendsSlot.Count )
        {
            m_vFriendsSlot[m_nEndAnimIndex]._FriendIndex.text = m_vCurrentFriendsList[m_nEndAnimIndex]._Rank.ToString( "D2" );
        }
        else
        {
            Debug.LogError( "DialogStageFriendsToBeat -> EvEndMovingPlayer -> Nie powinien tu wejsc !" );
        }

        // The entries between the new and the old position each drop one rank.
        SetPositionNr( m_nEndAnimIndex, m_nStartAnimIndex );

        _Scroll._Items[m_nEndAnimIndex].localPosition += new Vector3( 0, 0, 4);

        // StartAnim reorders the next entry at once; the animation continues only if it found one.
        enabled = StartAnim( false );
        _Scroll.ScrollEnabled = false;
        //start anim
        if ( enabled )
        {
            m_eAnimState = DialogStageFriendsRank.EAnimState.MOVING_FOCUS;
        }
        else
        {
            m_eAnimState = DialogStageFriendsRank.EAnimState.NOT_ACTIVE;
            EvAnimationCompleted( false );  
        }
    }
    
    /// <summary>
    /// Dispatches by component name: "Btn_A" leaves the dialog, "BtnAndroidLogInG+" starts the
    /// login.
    /// </summary>
    protected override void ButtonPressed( TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
        switch ( coDialogComponent.name )
        {
            case "Btn_A":
                EvBtnNextPressed();
                break;
            case "BtnAndroidLogInG+":
                EvBtnLoginToGCPressed();
                break;
        }
	}

    /// <summary>
    /// Enter works like "Btn_A"; Y and remote Y work like the login button.
    /// </summary>
    public override void EvGamePadButtonPressed(GamePad.EGamePadButton eButton, int nGamePadId)
	{
		base.EvGamePadButtonPressed (eButton, nGamePadId);
		if ( eButton == GamePad.EGamePadButton.ButtonEnter )
		{
			EvBtnNextPressed ();
		}
        else if ( eButton == GamePad.EGamePadButton.ButtonY || eButton == GamePad.EGamePadButton.ButtonRemoteY )
        {
            EvBtnLoginToGCPressed();
        }
	}
	/// <summary>
	/// Acts only when logged out. It drops any pending re-init, subscribes once to the login
	/// result, shows the updating text and resets the animation to idle before asking
	/// FriendsManager to log in.
	/// </summary>
	protected virtual void EvBtnLoginToGCPressed()
    {
        if ( !TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn )
        {
            PlayerPrefsWrapper.SetInt( "DialogSFRNotLogged", 0 );
            if ( m_CoroutineInit != null )
            {
                m_CoroutineInit = null;
                StopCoroutine( DelayedInit() );
            }

            // Each handler is removed before it is added, so repeated presses never subscribe it
            // twice.
            FriendsManager.EventLogInToGCSuccess -= EvLoggedToGCSuccess;
            FriendsManager.EventLogInToGCSuccess += EvLoggedToGCSuccess;
            IDGameCenterWrapper.EventLogInFailed -= EvLoggedToGCFailed;
            IDGameCenterWrapper.EventLogInFailed += EvLoggedToGCFailed;

            HideAllSlots();
            _Info.Show( true, TSingleton<LocalizationManager>.singleton.GetText( TEXT_ID_UPDATING ) );
            _DialogSocials.Visible = false;
            
            m_eAnimState = DialogStageFriendsRank.EAnimState.NOT_ACTIVE;
            m_nStartAnimIndex = -1;
            m_nEndAnimIndex = -1;
            m_fUpdateMovingTimer = 0.0f;
            enabled = false;
            _BtnLogInToGPlus.SetActive(false);
            TSingleton<DialogManager>.singleton.PlayDefaultSfxBtnPressedDown();
            TSingleton<FriendsManager>.singleton.LogInToGC();
        }
    }

    /// <summary>
    /// After login, state goes to WAITING_TO_START so the delayed load starts the animation. The
    /// high score is reported, and the report callbacks then trigger the friends request. Both
    /// login handlers are one-shot and remove themselves.
    /// </summary>
    private void EvLoggedToGCSuccess()
    {
        m_eAnimState = DialogStageFriendsRank.EAnimState.WAITING_TO_START;
        RegisterEventsForScore();
        RegisterEventsForGameCenter();
        TSingleton<IDGameCenterWrapper>.singleton.ReportScore( GlobalGameData.GlobalHiScore, "GlobalHS", true );

        FriendsManager.EventLogInToGCSuccess -= EvLoggedToGCSuccess;
        IDGameCenterWrapper.EventLogInFailed -= EvLoggedToGCFailed;
    }

    /// <summary>
    /// On a failed login, the dialog is rebuilt one frame later through DelayedInit, and InitDialog
    /// shows the login prompt again.
    /// </summary>
    private void EvLoggedToGCFailed(string strError)
    {
        FriendsManager.EventLogInToGCSuccess -= EvLoggedToGCSuccess;
        IDGameCenterWrapper.EventLogInFailed -= EvLoggedToGCFailed;

        if ( m_CoroutineInit != null )
        {
            StopCoroutine( DelayedInit() );
        }
        m_CoroutineInit = StartCoroutine( DelayedInit() );
    }

    private IEnumerator DelayedInit()
    {
        yield return null;
        InitDialog();
    }
    
    /// <summary>
    /// Unregisters first, so calling this twice never doubles the handlers.
    /// </summary>
    protected virtual void RegisterEventsForScore()
    {
        UnregisterEventsForScore();
        IDGameCenterWrapper.EventReportScoreSuccess += EvReportScoreFinished;
        IDGameCenterWrapper.EventReportScoreFailed += EvReportScoreFailed;
    }
    
    protected virtual void UnregisterEventsForScore()
    {
        IDGameCenterWrapper.EventReportScoreSuccess -= EvReportScoreFinished;
        IDGameCenterWrapper.EventReportScoreFailed -= EvReportScoreFailed;
    }
    
    protected void UnregisterEventsForGameCenter()
    {
        FriendsManager.EventRetrieveAllAppFriendsCompleted -= EvAllAppFriendsLoaded;
    }

    protected void RegisterEventsForGameCenter()
    {
        UnregisterEventsForGameCenter();
        FriendsManager.EventRetrieveAllAppFriendsCompleted += EvAllAppFriendsLoaded;
    }  

    /// <summary>
    /// Empty override: ESC does nothing in this dialog, and the base handling is not called.
    /// </summary>
    public override void EvKeyESCPressed()
    {
        
    }

    /// <summary>
    /// Leaves for "StageSelector": drops the avatar callback, stops every coroutine, puts the
    /// animation to idle and releases avatars before the fade load starts.
    /// </summary>
    public void EvBtnNextPressed()
    {
        FriendsManager.EventFriendAvatarLoaded -= EvAvatarLoaded;
        StopAllCoroutines();
        m_eAnimState = DialogStageFriendsRank.EAnimState.NOT_ACTIVE;
        TSingleton<IDGameCenterWrapper>.singleton.ReleaseAvatars();

        TSingleton<FadeScreen>.singleton.LoadLevel( "StageSelector", true, false , false);
        TSingleton<DialogManager>.singleton.PlayDefaultSfxBtnPressedDown();
    }

    /// <summary>
    /// One-shot fade handler: removes itself, hides this dialog and opens "DialogSelectStage".
    /// </summary>
    public void EvEndFadingToDialogSelectStage()
    {
        FadeScreen.EventEndShowing -= EvEndFadingToDialogSelectStage;
        Visible = false;
        TSingleton<DialogManager>.singleton.ShowDialog( "DialogSelectStage" );
        TSingleton<FadeScreen>.singleton.Visible = false;
    }

    /// <summary>
    /// Rebuilds every slot from the given list in the same order, so slot index equals list index.
    /// The player index and beaten count are reset first and then set again by InitSlot and
    /// CalcNumPlayersBeatedMe. An empty list only hides the old slots.
    /// </summary>
    protected void InitSlots( List<IDGameCenterWrapper.GCFriend> vAllAppFriends, Dictionary<string, IDGameCenterWrapper.GCFriend> vFriendsWithStars )
    {
        m_nPlayerIndex = -1;
        m_nNumPlayersBeatedMe = 0;
        if ( vAllAppFriends.Count > 0 )
        {
            // Old slot objects are destroyed and not reused. The id dictionary is cleared first,
            // because InitSlot adds with Dictionary.Add, which throws on a duplicate id.
            m_vFriendsSlotDictionary.Clear();

            for( int nSlot = 0; nSlot < m_vFriendsSlot.Count; ++nSlot )
            {   
                Destroy( m_vFriendsSlot[nSlot].gameObject );
            }
            m_vFriendsSlot.Clear();

            for(int nFriend = 0; nFriend < vAllAppFriends.Count; ++nFriend )
            {
                // create slots
                CreateSlot();
                // InitSlot must run right after CreateSlot, since it takes the newest slot from
                // the end of m_vFriendsSlot.
                InitSlot( nFriend, m_vFriendsSlot[nFriend], vAllAppFriends[nFriend] );

                if ( m_vFriendsSlot[nFriend].HasStarsToHarvest && vFriendsWithStars.ContainsKey( vAllAppFriends[nFriend]._Id ) )
                {
                    m_vFriendsSlot[nFriend].ShowStarsToharvest();
                }
            }
            _Components = m_tBaseComponents;
            Transform[] arrTmp = new Transform[ m_vFriendsSlot.Count ];
            for( int nSlot = 0; nSlot < arrTmp.Length; ++nSlot )
            {
                arrTmp[nSlot] = m_vFriendsSlot[nSlot].COTransform;
            }
            // The scroller gets the slot transforms in list order and stays disabled during the
            // animation.
            _Scroll.SetItems(arrTmp);
            _Scroll.ScrollEnabled = false;
            CalcNumPlayersBeatedMe( m_nPlayerIndex );
        }
        else
        {
            HideAllSlots();
        }
    }

    /// <summary>
    /// Places the first slot at the prefab's own local position and each later slot one slot height
    /// below the previous one.
    /// </summary>
    protected void CreateSlot()
    {
        Vector3 vLoaclPosition = Vector3.zero;
        if ( m_vFriendsSlot.Count > 0 )
        {
            vLoaclPosition = m_vFriendsSlot[m_vFriendsSlot.Count - 1].LocalPosition - Vector3.up * _Scroll._ItemExt.y;
        }
        else
        {
            vLoaclPosition = _FriendPrefab.transform.localPosition;
        }
        GUIFriend coTmp = (Instantiate( _FriendPrefab ) as GameObject).GetComponent<GUIFriend>();
        m_vFriendsSlot.Add( coTmp );
        coTmp.Parent = _AllItems;
        coTmp.LocalPosition = vLoaclPosition;
        coTmp.LocalRotation = Quaternion.identity;
    }

    /// <summary>
    /// Fills a slot with rank, alias, score and id, sets its avatar (the loaded one or
    /// _DefaultAvatar), and marks the player's slot. Late avatars arrive through EvAvatarLoaded.
    /// </summary>
    protected void InitSlot( int nIndex, GUIFriend coSlot, IDGameCenterWrapper.GCFriend gcFriend )
    {
        coSlot.gameObject.SetActive( true );
        int nNumStarsToHarvest = 0;// not used
        m_vFriendsSlotDictionary.Add( gcFriend._Id, m_vFriendsSlot[m_vFriendsSlot.Count - 1] );
        coSlot.InitForGC( gcFriend._Rank, gcFriend._Alias, (int)gcFriend._Value, 0, nNumStarsToHarvest, gcFriend._Id );
        if ( nNumStarsToHarvest > 0 )
        {
            coSlot.SetFriendID( gcFriend._Id, nIndex );
        }

        print ( "Init sliot -> " + gcFriend._Id + " -> " + ( TSingleton<FriendsManager>.singleton.GetAppFriendAvatar(gcFriend._Id) != null ).ToString() );
        if ( TSingleton<FriendsManager>.singleton.GetAppFriendAvatar(gcFriend._Id) != null )
        {
            coSlot._AvatarRenderer.material.mainTexture = TSingleton<FriendsManager>.singleton.GetAppFriendAvatar(gcFriend._Id) as Texture;
        }
        else
        {
            coSlot._AvatarRenderer.material.mainTexture = _DefaultAvatar;
        }

        // Only the player's slot gets the avatar background and name colour, and this is where
        // m_nPlayerIndex is set.
        if ( TSingleton<FriendsManager>.singleton.IsPlayerID( gcFriend._Id ) )
        {
            coSlot._AvatarBgr.SetActive( true );
            coSlot.SetPlayerColor(_PlayerNameColor);
            m_nPlayerIndex = nIndex;
        }
        else
        {
            m_vFriendsSlot[m_vFriendsSlot.Count - 1]._AvatarBgr.SetActive( false );
        }
    }

    protected void HideAllSlots()
    {
        for( int n = 0; n < m_vFriendsSlot.Count; ++n )
        {
            m_vFriendsSlot[n].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Counts friends now above the player (in the live list) whose cached index was below the
    /// player's cached index nCurrentPlayerPos, checking only indices where live and cached differ.
    /// The count is clamped to 0..6. It indexes the cached list with live indices, so the cached
    /// list must be at least as long as the live one.
    /// </summary>
    protected void CalcNumPlayersBeatedMe( int nCurrentPlayerPos )
    {
        if ( nCurrentPlayerPos > -1 )
        {
            int nFoundCurrentPlayer = -1;
            for ( int a = 0; a < m_vCurrentFriendsList.Count; ++a )
            {
                if ( TSingleton<FriendsManager>.singleton.IsPlayerID( m_vCurrentFriendsList[a]._Id ) )
                {
                    nFoundCurrentPlayer = a;
                    break;
                }
            }
            for ( int a = 0; a < m_vCurrentFriendsList.Count; ++a )
            {
                if ( m_vCurrentFriendsList[a]._Id != m_vCashedFriendsList[a]._Id || 
                    ( m_vCurrentFriendsList[a]._Id == m_vCashedFriendsList[a]._Id && m_vCurrentFriendsList[a]._Value != m_vCashedFriendsList[a]._Value ) )
                {
                    // Searches the cache from the end for the same id; each matching friend adds
                    // at most one, because the loop breaks on a count.
                    for( int c = m_vCashedFriendsList.Count - 1; c >= 0; --c )
                    {
                        if ( m_vCurrentFriendsList[a]._Id == m_vCashedFriendsList[c]._Id && a < nFoundCurrentPlayer )
                        {
                            if ( c > nCurrentPlayerPos )
                            {
                                ++m_nNumPlayersBeatedMe;
                                break;
                            }
                        }
                    }
                }
            }
            m_nNumPlayersBeatedMe = Mathf.Clamp( m_nNumPlayersBeatedMe, 0, 6 );
        }
    }

    /// <summary>
    /// One-shot handler for the end of the screen fade. With slots and a cache ready, it starts the
    /// animation or, if nothing differs, finishes at once.
    /// </summary>
    protected void EvFadeScreenEndHiding()
    {
        FadeScreen.EventEndHiding -= EvFadeScreenEndHiding;
        m_eAnimState = DialogStageFriendsRank.EAnimState.WAITING_TO_START;
        if ( m_vFriendsSlot.Count > 0 && m_vCashedFriendsList.Count > 0 )
        {
            if ( StartAnim( true ) )//bRefresh focus
            {
                SelectPlayer(m_nEndAnimIndex);
                m_eAnimState = DialogStageFriendsRank.EAnimState.WAIT_TO_REFRESH_SCORE;
                enabled = true;
            }
            else
            {
                EvAnimationCompleted(true);
            }
        }
    }

    /// <summary>
    /// Late avatar delivery; ids without a slot, such as slots trimmed by EvAnimationCompleted, are
    /// ignored.
    /// </summary>
    protected void EvAvatarLoaded( string strPlayerID, Texture2D coAvatar )
    {
        if ( !string.IsNullOrEmpty( strPlayerID ) && m_vFriendsSlotDictionary.ContainsKey( strPlayerID ) 
            && coAvatar != null )
        {
            m_vFriendsSlotDictionary[strPlayerID]._AvatarRenderer.material.mainTexture = coAvatar;
        }
    }

    /// <summary>
    /// Merges the two rankings. The lists are kept by reference, so removals and insertions here
    /// change the list objects passed in. Cached friends missing from the live list are dropped,
    /// new live friends are copied into the cache, and the live entries around the player are
    /// recorded for the stars display.
    /// </summary>
    protected void EvBeatenFriend( List<IDGameCenterWrapper.GCFriend> vCachedSortedFriends, List<IDGameCenterWrapper.GCFriend> vCurrentSortedFriends )
    {
        m_vCashedFriendsList = vCachedSortedFriends;
        m_vCurrentFriendsList = vCurrentSortedFriends;
        m_vCachedFriendsDictionary.Clear();
        m_vCurrentFriendsDictionary.Clear();
        m_vFriendsWithStars.Clear();
        // Entries with an empty id stay in the lists but are left out of the dictionaries.
        for ( int i = 0; i < vCachedSortedFriends.Count; ++i )
        {
            if ( System.String.IsNullOrEmpty( vCachedSortedFriends[i]._Id ) == false )
            {
                m_vCachedFriendsDictionary.Add( vCachedSortedFriends[i]._Id, vCachedSortedFriends[i] );
            }
        }

        for ( int i = 0; i < vCurrentSortedFriends.Count; ++i )
        {
            if ( System.String.IsNullOrEmpty( vCurrentSortedFriends[i]._Id ) == false )
            {
                m_vCurrentFriendsDictionary.Add( vCurrentSortedFriends[i]._Id, vCurrentSortedFriends[i] );
            }
        }

        // Dropped only when there is live data; an empty live list instead takes a copy of the
        // cache, so both sides have the same entries.
        if ( m_vCurrentFriendsDictionary.Count > 0 )
        {
            List<IDGameCenterWrapper.GCFriend> vToRemove = new List<IDGameCenterWrapper.GCFriend>();

            Dictionary<string, IDGameCenterWrapper.GCFriend>.Enumerator cit = m_vCachedFriendsDictionary.GetEnumerator();
            while(cit.MoveNext())
            {
                if ( m_vCurrentFriendsDictionary.ContainsKey( cit.Current.Key ) == false )
                {
                    vToRemove.Add( cit.Current.Value );
                }
            }

            for ( int i = 0; i < vToRemove.Count; ++i )
            {
                m_vCashedFriendsList.Remove( vToRemove[i] );
                m_vCachedFriendsDictionary.Remove( vToRemove[i]._Id );
            }
        }
        else if ( m_vCachedFriendsDictionary.Count > 0 )
        {
            m_vCurrentFriendsDictionary = new Dictionary<string, IDGameCenterWrapper.GCFriend>( m_vCachedFriendsDictionary ) ;
            m_vCurrentFriendsList.AddRange( m_vCashedFriendsList );
        }

        // New friends ranked better than the cache's top rank go to the front; the others go to
        // the end. For example, with a cached top rank of 3, new friends at ranks 1 and 2 are
        // inserted in reverse, B then A, giving [A, B, ...].
        if ( m_vCashedFriendsList.Count > 0 )//most likelly there are friends in cache - we add ones which differ to cache
        {
            int nLastTopRank = m_vCashedFriendsList[0]._Rank;
            List<IDGameCenterWrapper.GCFriend> vNewFriendsTop = new List<IDGameCenterWrapper.GCFriend>();
            List<IDGameCenterWrapper.GCFriend> vNewFriendsBottom = new List<IDGameCenterWrapper.GCFriend>();

            for ( int i = 0; i < m_vCurrentFriendsList.Count; ++i )
            {
                if ( m_vCachedFriendsDictionary.ContainsKey( m_vCurrentFriendsList[i]._Id ) == false )
                {
                    if ( m_vCurrentFriendsList[i]._Rank < nLastTopRank )
                    {
                        vNewFriendsTop.Add( m_vCurrentFriendsList[i] );
                    }
                    else
                    {
                        vNewFriendsBottom.Add( m_vCurrentFriendsList[i] );
                    }
                }
            }
            for ( int i = vNewFriendsTop.Count - 1; i >= 0; --i )
            {
                m_vCashedFriendsList.Insert( 0, new IDGameCenterWrapper.GCFriend( vNewFriendsTop[i] ) );
                m_vCachedFriendsDictionary.Add( vNewFriendsTop[i]._Id,  m_vCashedFriendsList[0] );
            }
            for ( int i = 0; i < vNewFriendsBottom.Count; ++i )
            {
                // Each appended friend gets the previous entry's rank plus one, e.g. after a
                // cached last rank of 10 the first new one becomes 11.
                m_vCashedFriendsList.Add( new IDGameCenterWrapper.GCFriend( vNewFriendsBottom[i] ) );
                m_vCachedFriendsDictionary.Add( vNewFriendsBottom[i]._Id,  m_vCashedFriendsList[m_vCashedFriendsList.Count - 1] );

                if ( m_vCashedFriendsList.Count - 2 >= 0 )
                {
                    m_vCashedFriendsList[m_vCashedFriendsList.Count - 1]._Rank = m_vCashedFriendsList[m_vCashedFriendsList.Count - 2]._Rank + 1;
                }
            }
        }
        else
        {
            for ( int nFriend = 0; nFriend < m_vCurrentFriendsList.Count; ++nFriend )
            {
                m_vCashedFriendsList.Add( new IDGameCenterWrapper.GCFriend( m_vCurrentFriendsList[nFriend] ) );//copy of not referenced object
                m_vCachedFriendsDictionary.Add( m_vCurrentFriendsList[nFriend]._Id, m_vCashedFriendsList[m_vCashedFriendsList.Count - 1] );
            }
        }

        int nCurrentFriendIndex = -1;
        for( int m = 0; m < m_vCurrentFriendsList.Count; ++m )
        {
            if ( TSingleton<FriendsManager>.singleton.IsPlayerID( m_vCurrentFriendsList[m]._Id ) )
            {
                nCurrentFriendIndex = m;
                break;
            }
        }
        // The stars window is sized from the cache count but indexes the live list.
        if ( nCurrentFriendIndex > -1 )
        {
            int nStartIndex = 0, nEndIndex = m_vCurrentFriendsList.Count - 1;
            GetStartEndIndex( nCurrentFriendIndex, m_vCashedFriendsList.Count, out nStartIndex, out nEndIndex );

            for( int m = nStartIndex; m <= nEndIndex; ++m )
            {
                m_vFriendsWithStars.Add( m_vCurrentFriendsList[m]._Id, m_vCurrentFriendsList[m] );
            }
        }
    }

    protected void SwitchSlots( int nSlot1, int nSlot2 )
    {
        string strOldNameSlot1 = m_vFriendsSlot[nSlot1]._FriendName.text;
        string strOldNameSlot2 = m_vFriendsSlot[nSlot2]._FriendName.text;
        m_vFriendsSlot[nSlot1]._FriendName.text = strOldNameSlot2;
        m_vFriendsSlot[nSlot2]._FriendName.text = strOldNameSlot1;

        string strOldScoreSlot1 = m_vFriendsSlot[nSlot1]._FriendScore.text;
        string strOldScoreSlot2 = m_vFriendsSlot[nSlot2]._FriendScore.text;
        m_vFriendsSlot[nSlot1]._FriendScore.text = strOldScoreSlot2;
        m_vFriendsSlot[nSlot2]._FriendScore.text = strOldScoreSlot1;

        Texture oldTextureSlot1 = m_vFriendsSlot[nSlot1]._AvatarRenderer.material.mainTexture;
        Texture oldTextureSlot2 = m_vFriendsSlot[nSlot2]._AvatarRenderer.material.mainTexture;
        m_vFriendsSlot[nSlot1]._AvatarRenderer.material.mainTexture = oldTextureSlot2;
        m_vFriendsSlot[nSlot2]._AvatarRenderer.material.mainTexture = oldTextureSlot1;

        bool avatarBgrActiveSlot1 = m_vFriendsSlot[nSlot1]._AvatarBgr.activeSelf;
        bool avatarBgrActiveSlot2 = m_vFriendsSlot[nSlot2]._AvatarBgr.activeSelf;
        m_vFriendsSlot[nSlot1]._AvatarBgr.SetActive( avatarBgrActiveSlot2 );
        m_vFriendsSlot[nSlot2]._AvatarBgr.SetActive( avatarBgrActiveSlot1 );

        Color oldNameColorSlot1 = m_vFriendsSlot[nSlot1]._FriendName.color;
        Color oldNameColorSlot2 = m_vFriendsSlot[nSlot2]._FriendName.color;
        m_vFriendsSlot[nSlot1]._FriendName.color = oldNameColorSlot2;
        m_vFriendsSlot[nSlot2]._FriendName.color = oldNameColorSlot1;

        Color oldScoreColorSlot1 = m_vFriendsSlot[nSlot1]._FriendScore.color;
        Color oldScoreColorSlot2 = m_vFriendsSlot[nSlot2]._FriendScore.color;
        m_vFriendsSlot[nSlot1]._FriendScore.color = oldScoreColorSlot2;
        m_vFriendsSlot[nSlot2]._FriendScore.color = oldScoreColorSlot1;

        if ( m_COAudio )
        {
            m_COAudio.Play();
        }
    }

    /// <summary>
    /// Adds one to the rank of every cached entry from nStartPositionIndex+1 to nEndPositionIndex
    /// and updates its slot. With end 2 and start 5, entries 3, 4 and 5 each drop one place.
    /// </summary>
    protected void SetPositionNr( int nStartPositionIndex, int nEndPositionIndex )
    {
        for ( int nSlot = nStartPositionIndex + 1; nSlot <= nEndPositionIndex; ++nSlot )
        {
            if ( nSlot < m_vCashedFriendsList.Count )
            {
                ++m_vCashedFriendsList[nSlot]._Rank;
                m_vFriendsSlot[nSlot].SetFriendIndex( m_vCashedFriendsList[nSlot]._Rank );
            }
        }
    }

    protected int SortFriendsByValue( IDGameCenterWrapper.GCFriend cFr1, IDGameCenterWrapper.GCFriend cFr2 )
    {
        if ( cFr1._Value < cFr2._Value )
        {
            return 1;
        }
        else if ( cFr1._Value > cFr2._Value )
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Finds the next move: the end index is the first position where live and cached differ in id
    /// or value, and the start index is the last cached position holding that id. The cached entry,
    /// its scroll item and its slot are then moved to the end index. Returns true only if both were
    /// found; otherwise every slot just takes its live rank.
    /// </summary>
    protected bool StartAnim( bool bSetFocus )
    {
        m_nStartAnimIndex = -1;
        m_nEndAnimIndex = -1;
        m_fUpdateMovingTimer = 0.0f;

        for ( int i = 0; i < m_vCurrentFriendsList.Count; ++i )
        {
            if ( m_vCurrentFriendsList[i]._Id != m_vCashedFriendsList[i]._Id || 
                ( m_vCurrentFriendsList[i]._Id == m_vCashedFriendsList[i]._Id && m_vCurrentFriendsList[i]._Value != m_vCashedFriendsList[i]._Value ) )
            {
                m_nEndAnimIndex = i;
                break;
            }
        }

        if ( m_nEndAnimIndex != -1 )
        {
            for( int l = m_vCashedFriendsList.Count - 1; l >= 0; --l )
            {
                if ( ( m_vCurrentFriendsList[m_nEndAnimIndex]._Id == m_vCashedFriendsList[l]._Id ) )// once found and start animations its done
                {
                    m_nStartAnimIndex = l;
                    break;
                }
            }
        }

        if ( m_nStartAnimIndex != -1 && m_nEndAnimIndex != -1 )
        {
            // Raises the render offset of the moving slot by 5; EvEndMovingPlayer resets it once
            // the move is done.
            if ( m_nStartAnimIndex >= 0 && m_nStartAnimIndex < m_vFriendsSlot.Count )
            {
                RenderQueue [] arrQueue = m_vFriendsSlot[m_nStartAnimIndex].GetComponentsInChildren<RenderQueue>();
                for(int n = 0; n < arrQueue.Length; ++n )
                {
                    arrQueue[n].Offset = arrQueue[n]._Offset + 5;
                }
            }
            // When the player is the one rising, his index follows the move, and every live friend
            // ranked in (newRank, oldRank] is sent "ID_PUSH_SCORE". A climb from rank 8 to rank 5
            // notifies the friends at ranks 6, 7 and 8.
            if ( IsPlayer( m_nStartAnimIndex ) )
            {
                m_nPlayerIndex = m_nEndAnimIndex;
                int nStartRank = m_vCashedFriendsList[m_nStartAnimIndex]._Rank;
                int nEndRank = m_vCurrentFriendsList[m_nEndAnimIndex]._Rank;
                // push notif to beaten guy
                List<IDGameCenterWrapper.GCFriend> vRank = new List<IDGameCenterWrapper.GCFriend>();
                for ( int j = 0; j < m_vCurrentFriendsList.Count; ++j )
                {
                    if ( m_vCurrentFriendsList[j]._Rank > nEndRank && m_vCurrentFriendsList[j]._Rank <= nStartRank )
                    {
                        vRank.Add( m_vCurrentFriendsList[j] );
                    }
                }

                if ( vRank.Count > 0 )
                {
                    if ( PushNotifications.singleton != null )
                    {
                        for (int i = 0; i != vRank.Count; ++i)
                        {
                            PushNotifications.singleton.SendPushMessage( vRank[i]._Id, TSingleton<FriendsManager>.singleton.MeAlias, "ID_PUSH_SCORE" );
                        }
                    }
                }
            }
            else if ( m_nEndAnimIndex <= m_nPlayerIndex && m_nStartAnimIndex > m_nPlayerIndex )
            {
                ++m_nPlayerIndex;
                // If the scroller reports these items as not visible, the timed steps run in one
                // frame each.
                m_bSkipSlotAnimation = !_Scroll.ItemsVisible( m_nStartAnimIndex, m_nEndAnimIndex, m_nPlayerIndex, m_nNumPlayersBeatedMe );
                --m_nNumPlayersBeatedMe;
            }
            else
            {
                m_bSkipSlotAnimation = !_Scroll.ItemsVisible( m_nStartAnimIndex, m_nEndAnimIndex, m_nPlayerIndex, m_nNumPlayersBeatedMe );
            }

            // The cached list, the scroller items and the slot list are reordered in the same way,
            // keeping their indices aligned for the steps that follow.
            IDGameCenterWrapper.GCFriend instance = m_vCashedFriendsList[m_nStartAnimIndex];
            m_vCashedFriendsList.RemoveAt(m_nStartAnimIndex);
            m_vCashedFriendsList.Insert(m_nEndAnimIndex, instance);
            _Scroll.MoveItem(m_nStartAnimIndex, m_nEndAnimIndex);
            SwitchFriendSlots( m_nStartAnimIndex, m_nEndAnimIndex );
        }
        else
        {
            for( int a = 0; a < m_vCurrentFriendsList.Count; ++a )
            {
                m_vFriendsSlot[a].SetFriendIndex( m_vCurrentFriendsList[a]._Rank );
            }
        }
        return m_nStartAnimIndex != -1 && m_nEndAnimIndex != -1;
    }

    /// <summary>
    /// Moves the slot object from nFrom to nTo, shifting the ones in between by one place.
    /// </summary>
    protected void SwitchFriendSlots( int nFrom, int nTo )
    {
        GUIFriend coTmp = m_vFriendsSlot[nFrom];
        m_vFriendsSlot.RemoveAt( nFrom );
        m_vFriendsSlot.Insert( nTo, coTmp );
    }

    /// <summary>
    /// The player's slot, matched by the Facebook player id or the Game Center identifier, gets the
    /// player background and colour; any other slot gets _PlayerChangedColor. Either way its
    /// background gets colour 1, which EvEndMovingPlayer sets back to 0.
    /// </summary>
    protected void SelectPlayer( int nPlayerIndex )
    {
        if ( m_vCurrentFriendsList[nPlayerIndex]._Id == TSingleton<IDFacebookWrapper>.singleton.PlayerID 
            || m_vCurrentFriendsList[nPlayerIndex]._Id == TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier )
        {
            m_vFriendsSlot[nPlayerIndex]._AvatarBgr.SetActive( true );
            m_vFriendsSlot[nPlayerIndex].SetPlayerColor( _PlayerNameColor );
        }
        else
        {
            m_vFriendsSlot[nPlayerIndex]._AvatarBgr.SetActive( false );
            m_vFriendsSlot[nPlayerIndex]._FriendName.color = _PlayerChangedColor;
            m_vFriendsSlot[nPlayerIndex]._FriendScore.color = _PlayerChangedColor;
        }
        m_vFriendsSlot[nPlayerIndex].SetBgrColor( 1 );
    }

    /// <summary>
    /// Requests avatars only for a window of the live list: indices 0..11 when the player is above
    /// index 7 or absent, else from player-7 to player+3, clamped to the list. With 30 friends and
    /// the player at 10 that is 3..13; with 5 friends it is 0..4.
    /// </summary>
    protected void RetrieveFriendsProfileImages()
    {
        if ( m_vCurrentFriendsList.Count > 0 )
        {
            int StartIndex = 0, EndIndex = Mathf.Clamp( 11, 0, m_vCurrentFriendsList.Count - 1 );
            for ( int i = 0; i < m_vCurrentFriendsList.Count; ++i )
            {
                if ( TSingleton<FriendsManager>.singleton.IsPlayerID( m_vCurrentFriendsList[i]._Id ) )
                {
                    if ( i >= 7 )
                    {
                        StartIndex = Mathf.Clamp( i - 7, 0, m_vCurrentFriendsList.Count - 1);
                        EndIndex = Mathf.Clamp( i + 3, 0, m_vCurrentFriendsList.Count - 1 );
                    }
                    else
                    {
                        StartIndex = 0;
                        EndIndex = Mathf.Clamp( 11,  0, m_vCurrentFriendsList.Count - 1 );
                    }
                    break;
                }
            }

            string[] arrID = new string[ EndIndex - StartIndex + 1];
            for( int nIndex = StartIndex; nIndex <= EndIndex; ++nIndex )
            {
                arrID[nIndex - StartIndex] = m_vCurrentFriendsList[nIndex]._Id;
            }
            
            TSingleton<FriendsManager>.singleton.LoadAvatars( arrID );
        }
    }

    /// <summary>
    /// Puts the current high score into the live list if it has entries, else into the cache.
    /// Returns false when both are empty, which the caller treats as an error.
    /// </summary>
    protected bool CheckCorrectData()
    {
        if ( TSingleton<FriendsManager>.singleton.NumAllAppFriends > 0 )
        {
            TSingleton<FriendsManager>.singleton.SetPlayerHiScore( GlobalGameData.GlobalHiScore );
            return true;
        }
        else if ( TSingleton<FriendsManager>.singleton.NumCachedSortedAllAppFriends > 0 )
        {
            TSingleton<FriendsManager>.singleton.SetPlayerHiScoreInCache( GlobalGameData.GlobalHiScore );
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Gives a window of up to 10 indices: 6 above nIndex and 3 below, shifted to stay inside
    /// 0..nNumSlots-1. nIndex 2 with 20 slots gives 0..9; nIndex 18 gives 10..19; nIndex 5 with 4
    /// slots gives 0..3.
    /// </summary>
    protected void GetStartEndIndex( int nIndex, int nNumSlots, out int nStartIndex, out int nEndIndex )
    {
        nStartIndex = nIndex - 6; nEndIndex = nIndex + 3;
        if ( nStartIndex < 0 )
        {
            nEndIndex = nEndIndex + Mathf.Abs( nStartIndex );
            nStartIndex = 0;
        }
        if ( nEndIndex >= nNumSlots )
        {
            nStartIndex = nStartIndex - ( nEndIndex - nNumSlots + 1 );
            if ( nStartIndex < 0 )
            {
                nStartIndex = 0;
            }
            nEndIndex = nNumSlots - 1;
        }
    }

    /// <summary>
    /// Ends the animation. When the player has a slot and there are more slots than visible rows,
    /// every slot outside the player's window is destroyed, the tail first and then the head going
    /// down. That keeps the indices still to be removed valid. The scroller then gets the remaining
    /// transforms.
    /// </summary>
    protected void EvAnimationCompleted( bool bShowNowHarvestStars )
    {
        if ( m_nPlayerIndex >= 0 && m_nPlayerIndex < m_vFriendsSlot.Count )
        {
            m_nStartAnimIndex = -1;
            m_nEndAnimIndex = -1;

            int nStartIndex = 0, nEndIndex = 0;
            GetStartEndIndex( m_nPlayerIndex, m_vFriendsSlot.Count, out nStartIndex, out nEndIndex );
            
            if ( m_vFriendsSlot.Count > _Scroll._NumVisibleSlots )
            {
                for( int nSlot = m_vFriendsSlot.Count - 1; nSlot > nEndIndex; --nSlot )
                {
                    m_vFriendsSlotDictionary.Remove( m_vFriendsSlot[nSlot].FriendID );
                    Destroy( m_vFriendsSlot[nSlot].gameObject );
                    m_vFriendsSlot.RemoveAt( nSlot );
                }

                for( int nSlot = nStartIndex - 1; nSlot >= 0; --nSlot )
                {
                    m_vFriendsSlotDictionary.Remove( m_vFriendsSlot[nSlot].FriendID );
                    Destroy( m_vFriendsSlot[nSlot].gameObject );
                    m_vFriendsSlot.RemoveAt( nSlot );
                }
            }

            Transform[] arrTmp = new Transform[ m_vFriendsSlot.Count ];
            for( int nSlot = 0; nSlot < arrTmp.Length; ++nSlot )
            {
                arrTmp[nSlot] = m_vFriendsSlot[nSlot].COTransform;
            }
            _Scroll.SetItems(arrTmp);
        }

        // Set even when the player has no slot; Update has no case for this state.
        m_eAnimState = DialogStageFriendsRank.EAnimState.COMPLETED;
    }

    protected void EvStartGame()
    {
    }

    /// <summary>
    /// Once the score is reported, the friends ranking is requested so it includes the new score.
    /// </summary>
    protected void EvReportScoreFinished( string strCategory )
    {
        RegisterEventsForGameCenter();
        TSingleton<FriendsManager>.singleton.RetrieveAllAppFriends( "GlobalHS" );
    }

    /// <summary>
    /// If the report fails, whatever friends FriendsManager already holds are used instead.
    /// </summary>
    protected void EvReportScoreFailed( string strError )
    {
        EvAllAppFriendsLoaded( TSingleton<FriendsManager>.singleton.GetAllAppFriends() );
    }

    /// <summary>
    /// One-shot handler: both callback groups are removed first. The merge happens now; slot
    /// building waits one frame and only runs while the dialog is visible.
    /// </summary>
    protected void EvAllAppFriendsLoaded( List<IDGameCenterWrapper.GCFriend> vAllAppFriends )
    {
        UnregisterEventsForScore();
        UnregisterEventsForGameCenter();
        if ( CheckCorrectData() )
        {
            // The live list is passed as a new copy, so the AddRange in EvBeatenFriend does not
            // change FriendsManager's list.
            EvBeatenFriend( TSingleton<FriendsManager>.singleton.CachedSortedAllAppFriends, new List<IDGameCenterWrapper.GCFriend>( TSingleton<FriendsManager>.singleton.GetSortedAllAppFriends() ) );
            RetrieveFriendsProfileImages();
        }
        else
        {
            m_eAnimState = DialogStageFriendsRank.EAnimState.ERROR;
        }


        if ( Visible )
        {
            StartCoroutine( EvAllAppFriendsLoadedDelayed( vAllAppFriends ) );
        }
    }

    /// <summary>
    /// Runs one frame after loading. It shows the "ID_M_077" error when loading failed or both
    /// lists are empty; otherwise it builds the slots, sets the focus and starts the animation if
    /// the state is still WAITING_TO_START.
    /// </summary>
    protected IEnumerator EvAllAppFriendsLoadedDelayed( List<IDGameCenterWrapper.GCFriend> vAllAppFriends )
    {
        yield return null;
        _Info.SetVisible( false, string.Empty );

        if ( m_eAnimState == DialogStageFriendsRank.EAnimState.ERROR || ( m_vCashedFriendsList.Count + m_vCurrentFriendsList.Count == 0 ) )
        {
            ShowError( TSingleton<LocalizationManager>.singleton.GetText( "ID_M_077" ) );
        }
        else
        {
            InitSlots( m_vCashedFriendsList, m_vFriendsWithStars );
            _Scroll.SetFocusOnItem( m_nPlayerIndex - 1 + m_nNumPlayersBeatedMe );
            
            if ( m_eAnimState == DialogStageFriendsRank.EAnimState.WAITING_TO_START )// prob never be false
            {
                // Same start sequence as EvFadeScreenEndHiding: highlight the entry that will
                // move, then begin at the score refresh step; if nothing differs, finish at once.
                if ( StartAnim( true ) )
                {
                    SelectPlayer(m_nEndAnimIndex);
                    m_eAnimState = DialogStageFriendsRank.EAnimState.WAIT_TO_REFRESH_SCORE;
                    enabled = true;
                }
                else
                {
                    EvAnimationCompleted(true);
                }
            }
        }
    }
}
