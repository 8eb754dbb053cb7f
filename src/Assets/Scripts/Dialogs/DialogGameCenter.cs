/*
 * Runs a menu dialog that lists friends' leaderboard scores after a Facebook or game-center
 * sign-in, and also offers login, logout, push-notification, leaderboard and achievement buttons.
 * Setting Visible to true subscribes static event handlers, resets the UI and calls
 * RetrieveFriends. RetrieveFriends then asks FriendsManager for the "GlobalHS" scores, refreshes
 * Facebook player data first, or downloads the net config; the refresh and config callbacks come
 * back through InitDialog and RetrieveFriends. Score results reach DelayedShowSlots, which ranks
 * and trims them, and InitSlots, which rebuilds one GUIFriend row per unique id and hands the rows
 * to the scroller. The _Components array is shared with the base dialog and is edited in place
 * when rows are rebuilt, and hiding or destroying the dialog removes the handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DialogGameCenter : TDialog 
{
	/// <summary>
	/// Put into the {0} placeholder of _TextLogToFBFirstTime once, in Awake, so changing it later
	/// at runtime does not update the shown text.
	/// </summary>
	public int _NumStarsForLogInToFB = 250;

    /// <summary>
    /// Login is used when signed out, Logging is set by EvStartLogginToFb while a Facebook login
    /// runs, and Logout is set when IDFacebookWrapper reports a login.
    /// </summary>
    private enum FBLoginState
    {
        Login,
        Logging,
        Logout
    }

    public GameObject _FriendPrefab;
    public GameObject _InviteFriendPrefab;

    public Transform _AllItems;
    /// <summary>
    /// Receives the row transforms in InitSlots. Its _ItemExt.y is the vertical gap between rows,
    /// and its _Slider is hidden whenever the list is reset.
    /// </summary>
    public DialogCOScrollerOpt _Scroll;

    public Color _PlayerNameColor;

    private FBLoginState m_FBLoginState;
    /// <summary>
    /// SetLoginStateFB hides each of these Facebook widgets whatever state it is given.
    /// </summary>
    public TButton _LoginToFbFirstTime_iOS;    
    public TButton _LoginToFb_iOS;    
    public GameObject _LoggingToFb_iOS;
    public TButton _LoginOutFb_iOS;

    public GameObject _LoggingToFb;
    public TButton _LoginOutFb;

    public TButton _BtnLogInToGoogle;
    public TButton _LoginOutGoogle;

	public GameObject _ActivatePushButton;
    public TextMesh _TextLogToFBFirstTime;

	/// <summary>
	/// Recorded when the app pauses. On resume, the dialog reloads only if this was false, so a
	/// dialog that was online before the pause is not refreshed.
	/// </summary>
	private bool m_bWasInternetBeforePause = true;

    public Transform _ScrollBar;
    public float _ScrollBarScaleYGCNotActive = 110.87f;
    public float _PosYItemsGCNotActive;
    public float _HeightItemsGCNotActive;

    public TButton _BtnBack;

    public TextMesh _DialogStatus;

    public DialogAnimInOutNormalized _PushInfoPopup;

    public DialogSocials _DialogSocial;

    public int _MaxNumFriendsToInvite = 5;
    /// <summary>
    /// Size of the window of rows that DelayedShowSlots keeps around the local player when the
    /// score list is longer than this.
    /// </summary>
    public int _MaxNumFriendsToShow = 10;

    public GameObject _TopLine;

    /// <summary>
    /// Row index of the local player in m_vFriendsSlot, or -1 when that player has no row.
    /// InitSlots sets it and DelayedShowSlots uses it to focus the scroller.
    /// </summary>
    private int m_nPlayerIndex = -1;

    /// <summary>
    /// Copy of the dialog's own components taken in Awake, before any row buttons are added to or
    /// removed from _Components.
    /// </summary>
    private List<TDialogComponent> m_vDefaultButtons = new List<TDialogComponent>();

    // Override Dialog functions
    #region DIALOG_FUNCTIONS

    public static event Action EventBtnLoginToFbPressed;
    /// <summary>
    /// Raised after the login request has been passed to FriendsManager. The events are static, so
    /// listeners need no reference to this instance.
    /// </summary>
    public static event Action EventBtnLoginToGCPressed;

    public override bool Visible 
    {
        get
        {
            return base.Visible;
        }
        set
        {
            // Each show runs the full sequence again. Handlers are registered before
            // RetrieveFriends sends its request so the completion callbacks are not missed.
            base.Visible = value;
            if(value == true)
            {
                RegisterEvents();
                InitDialog();
                RetrieveFriends();
            }
            else
            {
                UnregisterEvents();
            }
        }
    }

    // Use this for initialization
    public override void Awake()
    {
        base.Awake();
        // Stored before slot rebuilding starts changing _Components, so later splices start from
        // the dialog's own buttons.
        m_vDefaultButtons.AddRange(_Components);
        _DialogSocial.gameObject.SetActive(false);
        // Formatting runs once on the authored text: "Get {0} stars" with 250 becomes "Get 250
        // stars". A second call would find no placeholder to fill.
        _TextLogToFBFirstTime.text = string.Format(_TextLogToFBFirstTime.text, _NumStarsForLogInToFB);
    }

    // Destroy the object
    public override void OnDestroy()
    {
        UnregisterEvents();
        base.OnDestroy();
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
        // Going through the Visible setter also unsubscribes the handlers. The dialog stays hidden
        // until something else sets Visible to true.
        Visible = false;

        SetGamePadSetFocus(GetDialogComponent("BtnBack"));
    }

    private void RegisterEvents()
    {
        // Removing the handlers first keeps repeated shows from stacking duplicate handlers. In
        // C#, -= on a handler that is not subscribed does nothing.
        UnregisterEvents();
        FriendsManager.EventLogInToGCSuccess += EvLogInToGCSuccess;
        FriendsManager.EventLogInToFBSuccess += EvLoggedToFbSuccess;
        IDGameCenterWrapper.EventLogInFailed += EvLogInToGCFailed;
        IDFacebookWrapper.EventLogInFailed += EvLogInToFacebookFailed;
        FriendsManager.EventStartLoggingToFb += EvStartLogginToFb;
        FriendsManager.EventRetrieveAllAppFriendsCompleted += EvRetrieveAllAppFriendsCompleted;
        FriendsManager.EventLogoutFromFb += EvLogOutFromFb;
        FriendsManager.EventLogoutFromGC += EvLogOutFromGC;
        FriendsManager.EventStartLoggingToGC += EvStartLogginToGC;
        NetConfig.EventRefreshedConfig += EvRefreshedNetConfig;            
    }

    /// <summary>
    /// Also removes handlers that only some paths add (FadeScreen.EventEndHiding and the one-shot
    /// Facebook refresh handlers), so a pending refresh is dropped when the dialog hides.
    /// </summary>
    private void UnregisterEvents()
    {
        IDGameCenterWrapper.EventLogInFailed -= EvLogInToGCFailed;
        IDFacebookWrapper.EventLogInFailed -= EvLogInToFacebookFailed;
        FriendsManager.EventLogInToFBSuccess -= EvLoggedToFbSuccess;
        FriendsManager.EventLogInToGCSuccess -= EvLogInToGCSuccess;
        FriendsManager.EventStartLoggingToFb -= EvStartLogginToFb;
        FriendsManager.EventRetrieveAllAppFriendsCompleted -= EvRetrieveAllAppFriendsCompleted;
        FriendsManager.EventLogoutFromFb -= EvLogOutFromFb;
        FriendsManager.EventLogoutFromGC -= EvLogOutFromGC;
        FriendsManager.EventStartLoggingToGC -= EvStartLogginToGC;
        FadeScreen.EventEndHiding -= EvShowNotificationDialog;
        NetConfig.EventRefreshedConfig -= EvRefreshedNetConfig;
        IDFacebookWrapper.EventLoginSuccess -= EvRefreshedFBSuccess;
        IDFacebookWrapper.EventLogInFailed -= EvRefreshedFBFailed;
        // Re-enables the logout buttons, which RetrieveFriends disables while a request is
        // pending.
        SetBtnLogOutEnabled(true);
    }

    /// <summary>
    /// Rebuilds the button state from the wrappers. The Facebook state follows IsLoggedIn. Exactly
    /// one of the two Google buttons is visible. The logout buttons stay disabled while
    /// FriendsManager is still retrieving friends.
    /// </summary>
    private void InitFBButtons()
    {
        if (IDFacebookWrapper.IsLoggedIn == true)
        {
            SetLoginStateFB(FBLoginState.Logout);
        }
        else
        {
            SetLoginStateFB(FBLoginState.Login);
        }
        _LoginOutGoogle.Visible = IDGameCenterWrapper.singleton.IsLoggedIn;
        _BtnLogInToGoogle.Visible = !IDGameCenterWrapper.singleton.IsLoggedIn;

        SetBtnLogOutEnabled(FriendsManager.singleton.IsRetrievingFriends == false);
    }

    /// <summary>
    /// Offline, both branches go to ShowError. Online, they differ only in that the second branch
    /// forces the Facebook state to Logout.
    /// </summary>
    private void InitSocialDialog()
    {
        if (_DialogSocial.CanShowDialog() == true)
        {
            if (SystemManager.IsInternetConnection == false)
            {
                // When offline, ShowError replaces this text with the localized ID_M_083, so
                // "Error" itself is not displayed here.
                ShowError("Error");
            }
            else
            {
                _DialogStatus.gameObject.SetActive(false);
                ShowSocial(true);
            }
        }
        else
        {
            if (SystemManager.IsInternetConnection == false)
            {
                ShowError("Error");
            }
            else
            {
                _DialogStatus.gameObject.SetActive(false);
                SetLoginStateFB(FBLoginState.Logout);
                ShowSocial(false);
            }
        }
    }

    /// <summary>
    /// Puts the list into its empty state by hiding the existing rows without destroying them;
    /// InitSlots destroys them later. This runs on each show, each login button press and each
    /// refresh callback.
    /// </summary>
    private void InitDialog()
    {
        InitFBButtons();
        InitSocialDialog();

        _TopLine.SetActive(false);

        m_vFriendsSlotDictionary.Clear();
        m_vFriendsScores.Clear();
        m_nPlayerIndex = -1;
        for (int i = 0; i < m_vFriendsSlot.Count; i++)
        {
            m_vFriendsSlot[i].gameObject.SetActive(false);
        }
        _Scroll._Slider.Visible = false;

        // The activate-push button is hidden only when PushAllowed is stored and non-zero. A
        // missing key or 0 leaves it as it is, and nothing in this class turns it back on.
        if (PlayerPrefsWrapper.HasKey("PushAllowed"))
        {
            int nAllowed = PlayerPrefsWrapper.GetInt("PushAllowed", 0);
            if (nAllowed != 0)
            {
                _ActivatePushButton.SetActive(false);
            }
        }
    }

    // Init the slot wigets with the friends data
    // coFriends: Facebook friends that have logged in this game
    private List<GUIFriend> m_vFriendsSlot = new List<GUIFriend>();
    /// <summary>
    /// Keyed by friend _Id. It is used to skip repeated ids while the rows are built.
    /// </summary>
    private Dictionary<string, GUIFriend> m_vFriendsSlotDictionary = new Dictionary<string, GUIFriend>();
    private void InitSlots(List<IDGameCenterWrapper.GCFriend> vAllAppFriends)
    {
        _DialogStatus.gameObject.SetActive(false);
        _DialogSocial.ResetPos();
        // If the last row's invite button is still in _Components, that button is removed from
        // input routing and its row is destroyed before the general loop below runs.
        if (m_vFriendsSlot.Count > 0 && RemoveBtn(m_vFriendsSlot[m_vFriendsSlot.Count - 1]._InviteButton))
        {
            GameObject.Destroy(m_vFriendsSlot[m_vFriendsSlot.Count - 1].gameObject);
            m_vFriendsSlot.RemoveAt(m_vFriendsSlot.Count - 1);
        }

        // Each button is removed from _Components before its row is destroyed, so the dialog no
        // longer routes input to it. Unity's Destroy takes effect at the end of the frame, so the
        // list can still be walked here; it is cleared right after.
        for (int i = 0; i < m_vFriendsSlot.Count; i++)
        {
            RemoveBtn(m_vFriendsSlot[i]._InviteButton);
            GameObject.Destroy(m_vFriendsSlot[i].gameObject);
        }

        m_vFriendsSlot.Clear();
        m_vFriendsSlotDictionary.Clear();
        _DialogStatus.gameObject.SetActive(false); 
        _TopLine.SetActive(true);

        // Rows start at the prefab's authored y, and each next row is placed _ItemExt.y lower. For
        // example, with a prefab y of 0 and an extent of 60, rows sit at 0, -60 and -120.
        Vector3 vSpotPos = Vector3.zero;
        vSpotPos.y = _FriendPrefab.transform.localPosition.y;
        for (int i = 0; i < vAllAppFriends.Count; i++)
        {
            // When an id repeats, the first occurrence wins and later ones are logged and skipped.
            // That can leave fewer rows than input entries.
            if (m_vFriendsSlotDictionary.ContainsKey(vAllAppFriends[i]._Id) == false)
            {
                GameObject poGO = Instantiate(_FriendPrefab) as GameObject;
                m_vFriendsSlot.Add(poGO.GetComponent<GUIFriend>());

                Transform poSpotTransform = poGO.transform;
                poSpotTransform.parent = _AllItems;

                poSpotTransform.localPosition = vSpotPos;
                vSpotPos -= Vector3.up * _Scroll._ItemExt.y;

                m_vFriendsSlotDictionary.Add(vAllAppFriends[i]._Id, m_vFriendsSlot[m_vFriendsSlot.Count - 1]);
                // The (i + 1) % 2 argument alternates 1, 0, 1 and follows the input index, not the
                // row index.
                m_vFriendsSlot[m_vFriendsSlot.Count - 1].InitForGC(vAllAppFriends[i]._Rank, vAllAppFriends[i]._Alias, (int)vAllAppFriends[i]._Value, (i + 1) % 2, true, vAllAppFriends[i]._Id);
                if (vAllAppFriends[i]._Avatar)
                {
                	m_vFriendsSlot[m_vFriendsSlot.Count - 1]._AvatarRenderer.material.mainTexture = vAllAppFriends[i]._Avatar;
                }

                // Highlights the local player's row with _PlayerNameColor and records its row
                // position for the scroller focus.
                if (FriendsManager.singleton.IsPlayerID(vAllAppFriends[i]._Id) == true)
                {
                    m_vFriendsSlot[m_vFriendsSlot.Count - 1]._AvatarBgr.SetActive(true);
                    m_vFriendsSlot[m_vFriendsSlot.Count - 1]._FriendName.color = _PlayerNameColor;
                    m_vFriendsSlot[m_vFriendsSlot.Count - 1]._FriendScore.color = _PlayerNameColor;
                    m_vFriendsSlot[m_vFriendsSlot.Count - 1]._FriendIndex.color = _PlayerNameColor;
                    m_nPlayerIndex = m_vFriendsSlot.Count - 1;
                }
                else
                {
                    m_vFriendsSlot[m_vFriendsSlot.Count - 1]._AvatarBgr.SetActive(false);
                }
            }
            else
            {
                print("Dany Wpis juz istnieje -> " + vAllAppFriends[i]._Id + " -> " + vAllAppFriends[i]._Alias);
            }
        }

        bool test = true;
        test = false; 
        if (test == true)
        {
            GameObject poGO = Instantiate(_InviteFriendPrefab) as GameObject;
            m_vFriendsSlot.Add(poGO.GetComponent<GUIFriend>());

            Transform poSpotTransform = poGO.transform;
            poSpotTransform.parent = _AllItems;

            poSpotTransform.localPosition = vSpotPos;
            vSpotPos -= Vector3.up * _Scroll._ItemExt.y;

            // Add Invite A Friend Button
            int index = m_vFriendsSlot.Count - 1;
            List<TDialogComponent> m_vDialogs = new List<TDialogComponent>();
            m_vFriendsSlot[index]._InviteButton.name = "0";
            m_vDialogs.AddRange(m_vDefaultButtons);
            m_vDialogs.Insert(10, m_vFriendsSlot[index]._InviteButton);
            _Components = m_vDialogs.ToArray();
        }

        // Transforms are handed over in row order, which matches the m_nPlayerIndex passed to
        // SetFocusOnItemNoOffset.
        Transform[] semaforo = new Transform[m_vFriendsSlot.Count];
        for (int i = 0; i < semaforo.Length; ++i)
        {
            semaforo[i] = m_vFriendsSlot[i].transform;
        }
        _Scroll.SetItems(semaforo);
    }

    // Start login to the Facebook if the user is not loged in
    private bool RetrieveFriends()
    {
        {
            // Returns true once a request is started. Returns false, leaving the UI untouched,
            // when no account is logged in or there is no internet. While a request is pending,
            // the status text ID_M_082 shows and the logout buttons stay disabled until
            // EvRetrieveAllAppFriendsCompleted or UnregisterEvents enables them again.
            if (IDFacebookWrapper.IsLoggedIn == true || IDGameCenterWrapper.singleton.IsLoggedIn == true)
            {
                if (SystemManager.IsInternetConnection == true)
                {
                    _DialogStatus.gameObject.SetActive(true);
					_DialogStatus.text = LocalizationManager.singleton.GetText("ID_M_082");

                    SetBtnLogOutEnabled(false);
                    ShowSocial(false);
                    if (NetConfig.IDLeaderboards == true)
                    {
                        // Error a la hora de descargar los datos del friends cuando creas un usuario de Facebook
                        if (IDFacebookWrapper.IsLoggedIn == true && IDFacebookWrapper.singleton.NumFriends == 0)
                        {
                            // Pairing -= with += keeps exactly one subscription even if this path
                            // runs more than once.
                            IDFacebookWrapper.EventLoginSuccess -= EvRefreshedFBSuccess;
                            IDFacebookWrapper.EventLoginSuccess += EvRefreshedFBSuccess;
                            IDFacebookWrapper.EventLogInFailed -= EvRefreshedFBFailed;
                            IDFacebookWrapper.EventLogInFailed += EvRefreshedFBFailed;
                            IDFacebookWrapper.singleton.GetPlayerData();
                            return true;
                        }
                        else
                        {
                            // "GlobalHS" is the same leaderboard id that DelayShowLeaderboard
                            // opens.
                            FriendsManager.singleton.RetrieveAllAppFriends("GlobalHS");
                            return true;
                        }
                    }
                    else
                    {
                        // EvRefreshedNetConfig, subscribed to NetConfig.EventRefreshedConfig in
                        // RegisterEvents, continues the load after the download.
                        NetConfig.singleton.DownloadConfig();
                        return true;
                    }
                }
            }
            return false;
        }
    }

    private void SetLoginStateFB(FBLoginState state)
    {
        // Stores the state and then hides every Facebook widget.
        m_FBLoginState = state;

        _LoginOutFb_iOS.Visible = false;   
        _LoginToFb_iOS.Visible = false;    
        _LoggingToFb_iOS.SetActive(false); 
        _LoginToFbFirstTime_iOS.Visible = false;   
        _LoginOutFb.Visible = false;           
        _LoggingToFb.SetActive(false);
    }

    // Btn comand controls
    protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
    {
        // Dispatches on the GameObject name, so the names in the scene must match these strings
        // exactly.
        switch (coDialogComponent.name)
        {
            case "BtnNext":
                EvBtnNextPressed();
                break;
            case "BtnBack":
                EvBtnBackPressed();
                break;
            case "BtnLogOutFromFB":
                EvBtnLogOutFromFB();
                break;
            case "BtnLogInToGC":
                EvBtnLoginToGCPressed();
                break;
            case "BtnLogOutFromGoogle":
                EvBtnLogOutFromGC();
                break;
            case "BtnGameCenter":
                EvBtnGameCenterPressed();
                break;
            case "BtnActivatePush":
                EvBtnActivatePushPressed();
                break;                      
            case "BtnNotificationNo":
                EvBtnNotificationNoPressed();
                break;                
            case "BtnNotificationYes":
                EvBtnNotificationYesPressed();
                break;
            case "BtnAchievements":
                EvBtnAchievementsPressed();
                break;
            case "BtnAndroidLogInFb":
                EvBtnLogInToFB();
                break;
            case "BtnAndroidLogInG+":
                EvBtnLoginToGCPressed();
                break;
            case "BtnLogInToFB":
            case "BtnLogInFristTime":
                EvBtnLogInToFB();
                break;
            case "BtnScrollerUp":
            case "BtnScrollerDown":
                break;
            default:
                // Any numeric name, such as the "0" given to the invite button, goes to
                // EvBtnChallengePressed. Other unknown names are ignored.
                int nBtnIndex = 0;
                if (int.TryParse(coDialogComponent.name, out nBtnIndex) == true)
                {
                    EvBtnChallengePressed(nBtnIndex);
                }
                break;
        }
    }

    private void EvBtnAchievementsPressed()
    {
        // StopAllCoroutines also cancels any pending DelayedShowSlots, DelayedInitFBButtons or
        // other delayed panel, so only this panel opens. The panel appears 0.5 s later, after the
        // music fade has started.
        StopAllCoroutines();
        MainMenuMusicManager.singleton.FadeOut();
        StartCoroutine(DelayShowAchievements());
    }

    private void SetBtnLogOutEnabled(bool bEnabled)
    {
        // Both logout buttons are enabled or disabled together.
        _LoginOutFb.Enabled = bEnabled;
        _LoginOutGoogle.Enabled = bEnabled;
    }

    // Log in to Fb
    private void EvBtnLogInToFB()
    {
        // Clears the list and shows the status text before the login request goes out. The static
        // event is raised only after the request has been made.
        InitDialog();
        _DialogStatus.gameObject.SetActive(true);
		_DialogStatus.text = LocalizationManager.singleton.GetText("ID_M_082");
        ShowSocial(false);
        FriendsManager.singleton.LogInToFb();

        if (EventBtnLoginToFbPressed != null)
        {
            EventBtnLoginToFbPressed();
        }
    }

    // Log in to GC
    private void EvBtnLoginToGCPressed()
    {
        InitDialog();
        _DialogStatus.gameObject.SetActive(true);
        _DialogStatus.text = LocalizationManager.singleton.GetText("ID_M_082");
        ShowSocial(false);
        FriendsManager.singleton.LogInToGC();

        if (EventBtnLoginToGCPressed != null)
        {
            EventBtnLoginToGCPressed();
        }
    }

    // Log out from GC
    private void EvBtnLogOutFromGC()
    {
        _DialogSocial.ResetPos();
        FriendsManager.singleton.LogOutFromGC();        

        // Re-showing runs register, init and retrieve again. With no account logged in,
        // RetrieveFriends returns false and the list stays empty.
        Visible = true;
    }

    private void EvUserLogedOutFromGC()
    {
        // Waits one frame and then does the same as pressing the Google logout button.
        StartCoroutine(DelayLogOutFromGC());
    }

    private IEnumerator DelayLogOutFromGC()
    {
        yield return null;
        EvBtnLogOutFromGC();
    }

    // Log out from FB
    private void EvBtnLogOutFromFB()
    {
        _DialogSocial.ResetPos();
        FriendsManager.singleton.LogOutFromFB();

        Visible = true;
    }
    
    private void EvBtnNextPressed()
    {
        StopAllCoroutines();
        // Pairing -= with += keeps repeated presses from queuing the handler twice. The handler
        // runs once the fade screen has fully shown.
        FadeScreen.EventEndShowing -= EvFadeScreenEndShowingBtnNext;
        FadeScreen.EventEndShowing += EvFadeScreenEndShowingBtnNext;
        FadeScreen.singleton.Visible = true;
    }

    private void EvBtnBackPressed()
    {
        StopAllCoroutines();
        FadeScreen.EventEndShowing -= EvFadeScreenEndShowingBtnBack;
        FadeScreen.EventEndShowing += EvFadeScreenEndShowingBtnBack;
        FadeScreen.singleton.Visible = true;
    }

    private void EvBtnNotificationNoPressed()
    {        
        _PushInfoPopup.Visible = false;        
    }

    private void EvBtnNotificationYesPressed()
    {        
        // Stores PushAllowed as 1, which InitDialog reads to keep the activate button hidden on
        // later shows. Registration is skipped when no PushNotifications instance exists.
        PlayerPrefsWrapper.SetInt("PushAllowed", 1);
        if (PushNotifications.singleton != null)
        {
            PushNotifications.singleton.Register();
        }
        _PushInfoPopup.Visible = false;
        _ActivatePushButton.SetActive(false);
    }

    private void EvBtnActivatePushPressed()
    {
        // Sets this key to 1 each time the popup opens.
        PlayerPrefsWrapper.SetInt("DGC_SNoti",1);
        _PushInfoPopup.Visible = true;
    }

    private void EvBtnGameCenterPressed()
    {   
        StopAllCoroutines();
        MainMenuMusicManager.singleton.FadeOut();
        StartCoroutine(DelayShowLeaderboard());  
    }

    private void EvBtnChallengePressed(int nBntIndex)
    {
        // Any numeric button opens the invite email composer after a 0.5 s delay.
        StartCoroutine(DelaysChallengeFriends());
    }
    #endregion

    // Events funcs
    #region EVENTS

    public override void EvKeyESCPressed()
    {
        // Escape closes the push popup if it is open; otherwise it acts as the back button.
        if (_PushInfoPopup.Visible == true)
        {
            EvBtnNotificationNoPressed();
        }
        else
        {
            EvBtnBackPressed();
        }
    }

    public  void EvFadeScreenEndShowingBtnNext()
    {
        // Runs once the fade has fully covered the screen. It hides this dialog, drops the
        // one-shot handler, shows the loading screen and then fades back in.
        Visible     = false;
        FadeScreen.EventEndShowing -= EvFadeScreenEndShowingBtnNext;
        LevelLoadingScreen.singleton.Visible = true;
        FadeScreen.singleton.Visible = false;
    }

    public  void EvFadeScreenEndShowingBtnBack()
    {
        Visible = false;
        FadeScreen.EventEndShowing -= EvFadeScreenEndShowingBtnBack;
        DialogManager.singleton.ShowDialog("DialogMainMenu");
        FadeScreen.singleton.Visible = false;
    }

    private void EvShowNotificationDialog()
    {
        // Opens the push popup and moves gamepad focus to its No button.
        EvBtnActivatePushPressed();
        SetGamePadSetFocus(GetDialogComponent("BtnNotificationNo"));
    }

    private void EvLoggedToFbSuccess()
    {
        // Success or failure on either service ends the same way: the buttons are rebuilt one
        // frame later in DelayedInitFBButtons, after the wrapper state has updated.
        StopCoroutine("DelayedInitFBButtons");
        //Delay esperando a que FB esté listo para pedirte el estado
        StartCoroutine(DelayedInitFBButtons());
    }

    private void EvLogInToFacebookFailed(string strError)
    {
        StopCoroutine("DelayedInitFBButtons");
        //Delay esperando a que FB esté listo para pedirte el estado
        StartCoroutine(DelayedInitFBButtons());
    }

    private void EvLogInToGCSuccess()
    {
        StopCoroutine("DelayedInitFBButtons");
        //Delay esperando a que FB esté listo para pedirte el estado
        StartCoroutine(DelayedInitFBButtons());
    }

    private void EvLogInToGCFailed(string strError)
    {
        StopCoroutine("DelayedInitFBButtons");
        //Delay esperando a que FB esté listo para pedirte el estado
        StartCoroutine(DelayedInitFBButtons());
    }

    private void EvStartLogginToGC()
    {
        // Resets the list data like InitDialog does, but also hides both Google buttons while the
        // login runs. InitFBButtons later shows one of them again.
        m_vFriendsSlotDictionary.Clear();
        m_vFriendsScores.Clear();
        m_nPlayerIndex = -1;
        for (int i = 0; i < m_vFriendsSlot.Count; i++)
        {
            m_vFriendsSlot[i].gameObject.SetActive(false);
        }
        _Scroll._Slider.Visible = false;
        _LoginOutGoogle.SetVisible(false);
        _BtnLogInToGoogle.SetVisible(false);
        
        _DialogStatus.gameObject.SetActive(true);
		_DialogStatus.text = LocalizationManager.singleton.GetText("ID_M_082");
    }

    private void EvStartLogginToFb()
    {
        m_vFriendsSlotDictionary.Clear();
        m_vFriendsScores.Clear();
        m_nPlayerIndex = -1;
        for (int i = 0; i < m_vFriendsSlot.Count; i++)
        {
            m_vFriendsSlot[i].gameObject.SetActive(false);
        }
        _Scroll._Slider.Visible = false;

        // Hides all Facebook widgets while the login is running.
        SetLoginStateFB(FBLoginState.Logging);
        
        _DialogStatus.gameObject.SetActive(true);
		_DialogStatus.text = LocalizationManager.singleton.GetText("ID_M_082");
    }

    private void EvLogOutFromFb()
    {
        SetLoginStateFB(FBLoginState.Login);
    }

    private void EvLogOutFromGC()
    {
        StartCoroutine(DelayEvLogOutFromGC());
    }

    private IEnumerator DelayEvLogOutFromGC()
    {
        // Waits one frame, restores the Google login button and reopens the dialog, which reloads
        // the list.
        yield return null;

        _LoginOutGoogle.Visible = false;
        _BtnLogInToGoogle.Visible = true;

        _DialogSocial.ResetPos();
        Visible = true;
    }

    // GC and Fb callbacks
    private List<IDGameCenterWrapper.GCFriend> m_vFriendsScores = new List<IDGameCenterWrapper.GCFriend>();
    /// <summary>
    /// An empty result shows the localized ID_M_078 error one frame later and builds no rows.
    /// Otherwise the friends are copied into this class's own list, so the trimming in
    /// DelayedShowSlots does not touch the caller's list.
    /// </summary>
    private void EvRetrieveAllAppFriendsCompleted(List<IDGameCenterWrapper.GCFriend> vAllAppFriends)
    {
        SetBtnLogOutEnabled(true);
        if (vAllAppFriends.Count == 0)
        {
            StartCoroutine(DelayShowError(LocalizationManager.singleton.GetText("ID_M_078")));
            return;
        }

        m_vFriendsScores.Clear();
        m_vFriendsScores.AddRange(vAllAppFriends);
        StartCoroutine(DelayedShowSlots());
    }

    #endregion

    // Helper funcs
    #region HELPER_FUNCTIONS

    private bool RemoveBtn(TDialogComponent coButton)
    {
        List<TDialogComponent> m_vDialogs = new List<TDialogComponent>(_Components);
        if (m_vDialogs.Contains(coButton) == true)
        {
            m_vDialogs.Remove(coButton);
            _Components = m_vDialogs.ToArray();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Clears the scores. Offline, the status always shows ID_M_083. Online, the status is hidden
    /// when the social dialog can be shown, and shows strError otherwise.
    /// </summary>
    private void ShowError(string strError)
    {
        m_vFriendsScores.Clear();
        if (_DialogSocial.CanShowDialog() == true)
        {
            if (SystemManager.IsInternetConnection == false)
            {
                _DialogStatus.gameObject.SetActive(true);
				_DialogStatus.text = LocalizationManager.singleton.GetText("ID_M_083");
                ShowSocial(false);
            }
            else
            {
                _DialogStatus.gameObject.SetActive(false);
                ShowSocial(true);
            }
        }
        else
        {
            if (SystemManager.IsInternetConnection == false)
            {
                _DialogStatus.gameObject.SetActive(true);
				_DialogStatus.text = LocalizationManager.singleton.GetText("ID_M_083");
                ShowSocial(false);
            }
            else
            {
                _DialogStatus.gameObject.SetActive(true);
                ShowSocial(false);
                _DialogStatus.text = strError;
            }
        }
    }

    // Sort function
    private int SortFriendsByValue(IDGameCenterWrapper.GCFriend cFr1, IDGameCenterWrapper.GCFriend cFr2)
    {
        if (cFr1._Value < cFr2._Value)
        {
            return 1;
        }
        
        if (cFr1._Value > cFr2._Value)
        {
            return -1;
        }
 
        return 0;
    }

    /// <summary>
    /// Unity calls this on pause and on resume. A reload happens only on resume, when the dialog is
    /// visible and was offline before the pause. The music fades back in on every resume if its
    /// manager exists.
    /// </summary>
    private void OnApplicationPause(bool bPause)
    {
        if (bPause == true)
        {
            m_bWasInternetBeforePause = SystemManager.IsInternetConnection;
        }
        else
        {
            // Estavamos sin internet
            if (m_bWasInternetBeforePause == false)
            {
                if (Visible == true)
                {
                    if (SystemManager.IsInternetConnection == true)
                    {
                        InitDialog();
                        RetrieveFriends();
                    }
                    else
                    {
                        // Still offline, so the reload is deferred to a polling coroutine.
                        StartCoroutine(WaitForInternetConnection());
                    }
                }
            }
        }

        if (!bPause && MainMenuMusicManager.IsSingletonCreated)
        {
            MainMenuMusicManager.singleton.FadeIn();
        }
    }

    /// <summary>
    /// Checks the connection every 0.1 s with no timeout. The StopAllCoroutines call in the menu
    /// buttons cancels it.
    /// </summary>
    private IEnumerator WaitForInternetConnection()
    {
        while (SystemManager.IsInternetConnection == false)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (NetConfig.IDLeaderboards == true)
        {
            if (IDFacebookWrapper.IsLoggedIn == true && IDFacebookWrapper.singleton.NumFriends == 0)
            {
                IDFacebookWrapper.EventLoginSuccess -= EvRefreshedFBSuccess;
                IDFacebookWrapper.EventLoginSuccess += EvRefreshedFBSuccess;
                IDFacebookWrapper.singleton.GetPlayerData();

                yield break;
            }
            else
            {
                InitDialog();
                RetrieveFriends();
            }
        }
        else
        {
            NetConfig.singleton.DownloadConfig();
        }
    }

    private void ShowSocial(bool bShow)
    {
    }
    #endregion

    // Ienumerators funcs
    #region IENUMERATORS
    private IEnumerator DelayShowError(string strError)
    {
        yield return null;
        ShowError(strError);
    }

    private IEnumerator DelaysChallengeFriends()
    {
        yield return new WaitForSeconds(0.5f);
        // Opens the composer with an empty recipient string and the localized invite title and
        // body.
        EtceteraWrapper.ShowEmailComposer(string.Empty, LocalizationManager.singleton.GetText("ID_INVITE_EMAIL_TITLE"), LocalizationManager.singleton.GetText("ID_INVITE_EMAIL_BODY"), true);
    }

    private IEnumerator DelayShowLeaderboard()
    {
        yield return new WaitForSeconds(0.5f);
        IDGameCenterWrapper.singleton.ShowPanelLeaderboard("GlobalHS");
    }

    private IEnumerator DelayShowAchievements()
    {
        print("Show Achievements");
        yield return new WaitForSeconds(0.5f);
        IDGameCenterWrapper.singleton.ShowPanelAchievements();
    }

    private IEnumerator DelayedInit()
    {
        // This yield is here to wait until the FacebookWrapper or GameCenter authenticates
        yield return null;
        // Waits one frame and then shows the dialog, which starts the full reload.
        Visible = true;
    }

    private IEnumerator DelayedShowSlots()
    {
        yield return null;
        // By default the whole list is shown. It is trimmed only when the local player is found
        // past the first _MaxNumFriendsToShow entries of a longer list.
        int nStartIndex = 0;
        int nEndIndex = m_vFriendsScores.Count-1;
        int nPlayerIndex = -1;
        for (int i = 0; i < m_vFriendsScores.Count; i++)
        {
            // Ranks come from the incoming order and are set before trimming, so the shown rows
            // keep their global positions; the first row might show rank 7, for example.
            m_vFriendsScores[i]._Rank = i + 1;
            if (FriendsManager.singleton.IsPlayerID(m_vFriendsScores[i]._Id) == true)
            {
                nPlayerIndex = i;
                if(m_vFriendsScores.Count - 1 > _MaxNumFriendsToShow)
                {
                    if (nPlayerIndex + 1 > _MaxNumFriendsToShow)
                    {
                        // With 20 entries, a limit of 10 and the player at index 14, start is 6
                        // and end is 15. That gives 10 rows, with the player second from the
                        // bottom and one row below.
                        nStartIndex = Mathf.Clamp(nPlayerIndex - _MaxNumFriendsToShow + 2, 0, m_vFriendsScores.Count - 1);
                        nEndIndex = Mathf.Clamp(nPlayerIndex + 1, 0, m_vFriendsScores.Count - 1);
                    }
                    else
                    {
                        nStartIndex = 0;
                        nEndIndex = m_vFriendsScores.Count - 1;   
                    }
                }
                else
                {
                    nStartIndex = 0;
                    nEndIndex = m_vFriendsScores.Count - 1;
                }
                break;
            }
        }
        // The list is replaced by the window. When the player is missing or in the top window,
        // GetRange(0, Count) keeps every entry.
        m_vFriendsScores = m_vFriendsScores.GetRange(nStartIndex, nEndIndex - nStartIndex + 1);
        InitSlots(m_vFriendsScores);

        // The row index can differ from the score index when InitSlots skipped repeated ids.
        if(m_nPlayerIndex > -1)
        {
            _Scroll.SetFocusOnItemNoOffset(m_nPlayerIndex);
        }

        if (m_vFriendsScores.Count > 0)
        {
            string[] profileImagesID = new string[m_vFriendsScores.Count];
            for (int i = 0; i < m_vFriendsScores.Count; i++)
            {
                profileImagesID[i] = m_vFriendsScores[i]._Id;
            }
        }

        // Expects _Components to hold at least 11 entries; otherwise indexing throws. Turning the
        // element off and on again re-runs its OnDisable and OnEnable.
        if(_Components[10].gameObject.activeSelf == true)
        {
            _Components[10].gameObject.SetActive(false);
            _Components[10].gameObject.SetActive(true);
        }
    }

    private IEnumerator DelayedInitFBButtons()
    {
        // This yield is here to wait until Fb comes back to see the state (FB is in another thread)
        yield return null;
        InitFBButtons();
    }
    #endregion

    private void EvRefreshedNetConfig()
    {
        // With friends already loaded, the dialog reloads right away. Otherwise it first refreshes
        // the Facebook player data and reloads from whichever callback fires.
        if (IDFacebookWrapper.singleton.NumFriends > 0)
        {
            InitDialog();
            RetrieveFriends();
        }
        else
        {
            IDFacebookWrapper.EventLoginSuccess -= EvRefreshedFBSuccess;
            IDFacebookWrapper.EventLoginSuccess += EvRefreshedFBSuccess;
            IDFacebookWrapper.EventLogInFailed -= EvRefreshedFBFailed;
            IDFacebookWrapper.EventLogInFailed += EvRefreshedFBFailed;
            IDFacebookWrapper.singleton.GetPlayerData();
        }
    }

    private void EvRefreshedFBSuccess()
    {
        // A one-shot handler that removes itself. The failure handler stays subscribed until its
        // own call, the next -= and += pair, or UnregisterEvents.
        IDFacebookWrapper.EventLoginSuccess -= EvRefreshedFBSuccess;
        InitDialog();
        RetrieveFriends();
    }

    private void EvRefreshedFBFailed(string strError)
    {
        // A failed refresh still reloads, so the list falls back to whatever RetrieveFriends can
        // fetch.
        IDFacebookWrapper.EventLogInFailed -= EvRefreshedFBFailed;
        InitDialog();
        RetrieveFriends();
    }

    // Update function
    public override void EvGamePadAnalogButtonUpdated(GamePad.EGamePadButton eButton, float fValue, int nGamePadId)
    {
        base.EvGamePadAnalogButtonUpdated(eButton, fValue, nGamePadId);
        
        // Scrolls only while a dialog component holds gamepad focus. With DPadDown at fValue 1 and
        // 60 frames per second, the list moves about -2.5 units per frame.
        if(m_COSelectedDialogComponent != null)
        {
            if (eButton == GamePad.EGamePadButton.DPadDown)
            {
                _Scroll.MoveItems(-150.0f * fValue * Time.deltaTime);
            }
            else if (eButton == GamePad.EGamePadButton.DPadUp)
            {
                _Scroll.MoveItems(-150.0f * fValue * Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// An editor context-menu helper that rotates _Components so the last element comes first: [A,
    /// B, C] becomes [C, A, B].
    /// </summary>
    [ContextMenu("MoveLastToFirst")]
    public void MovelastToFirst()
    {
        List<TDialogComponent> m_vDialogs = new List<TDialogComponent>(_Components);
        m_vDialogs.Insert(0, m_vDialogs[m_vDialogs.Count - 1]);
        m_vDialogs.RemoveAt(m_vDialogs.Count - 1);
        _Components = m_vDialogs.ToArray();
    }
}
