/*
 * Runs a leaderboard dialog that shows one of two views, chosen by IDGameCenterWrapper's login
 * state: leaderboard selection buttons when logged in, or a social login panel and login button
 * when logged out. Awake gathers four selection buttons and subscribes to login and logout events,
 * and Start hands those buttons to the buttons mover and hides the dialog. Setting Visible to true
 * runs InitAndShow, which either refreshes at once if the user is already logged in or waits for
 * the login event. The login and logout handlers act only while the dialog is visible, and they
 * defer the GUI refresh by one frame through coroutines.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class DialogLeaderboards : TDialog
{
    public GameObject _BtnLogIn;
    public GameObject _BtnLogOut;
    public DialogInOut _DialogSocials;
    public LeaderboardControler _LeaderboardGlobal;
    public LeaderboardControler _LeaderboardGlobalTournament;
    public LeaderboardControler _LeaderboardLocalTournament;
    public LeaderboardControler _LeaderboardFriendsTournament;
    public TButtonsMover _ButtonsMover;
    
    /// <summary>
    /// Keys are the component names passed to GetDialogComponent, and Start looks the buttons up by
    /// the same strings, so a renamed key must change in both places or the lookup throws
    /// KeyNotFoundException. The as cast stores null when a component is not a BtnSelectOption.
    /// </summary>
    private Dictionary<string, BtnSelectOption> m_vAllButtons = new Dictionary<string, BtnSelectOption>();

    /// <summary>
    /// Informs subscribers of login success.
    /// </summary>
    public static event Action EventLogInSuccess;
    
    public override bool Visible
    {
        set
        {
            // base.Visible is set before InitAndShow runs, so EvLogInSuccess sees the dialog as
            // visible and starts its coroutine; in the reverse order an already-logged-in user
            // would get no refresh.
            base.Visible = value;
            if (value)
            {
                InitAndShow();   
            }
        }
        get
        {
            return base.Visible;
        }
    }
    
    public override void Awake()
    {
        base.Awake();
        
        m_vAllButtons.Add("Btn_Global", GetDialogComponent("Btn_Global") as BtnSelectOption);
        m_vAllButtons.Add("Btn_Tournament_Global", GetDialogComponent("Btn_Tournament_Global") as BtnSelectOption);
        m_vAllButtons.Add("Btn_Tournament_Local", GetDialogComponent("Btn_Tournament_Local") as BtnSelectOption);
        m_vAllButtons.Add("Btn_Tournament_Friends", GetDialogComponent("Btn_Tournament_Friends") as BtnSelectOption);
        
        // These subscriptions last until OnDestroy; later code uses a remove-then-add pattern so
        // neither handler ends up registered twice.
        IDGameCenterWrapper.EventLogInSuccess += EvLogInSuccess;
        IDGameCenterWrapper.EventLogOutCompleted += EvLogOutCompleted;
    }

    public override void OnDestroy()
    {
        IDGameCenterWrapper.EventLogInSuccess -= EvLogInSuccess;
        IDGameCenterWrapper.EventLogOutCompleted -= EvLogOutCompleted;
        base.OnDestroy();
    }

    protected override void Start ()
	{
		base.Start();
		
		_ButtonsMover.Init(GUICamera.singleton);		
		_ButtonsMover.AddButton(m_vAllButtons["Btn_Global"].transform);		
		_ButtonsMover.AddButton(m_vAllButtons["Btn_Tournament_Global"].transform);		
		_ButtonsMover.AddButton(m_vAllButtons["Btn_Tournament_Local"].transform);		
		_ButtonsMover.AddButton(m_vAllButtons["Btn_Tournament_Friends"].transform);
		
		// Goes through the property setter, which calls InitAndShow only for true, so hiding here
		// does no initialization.
		Visible = false;
	}

    /// <summary>
    /// Init dialog live.
    /// </summary>
    private void InitAndShow()
    {
        Init();
        
        // Upon showing, set an event for loggin in, or refresh the GUI if the user logged in already.
        if (IDGameCenterWrapper.singleton.IsLoggedIn)
        {
            // Reuses the login handler so an existing session takes the same one-frame-delayed
            // refresh path as a fresh login.
            EvLogInSuccess();
        }
        else
        {
            // Removing before adding keeps exactly one registration: Awake already added the
            // handler, and removing a handler that is absent does nothing, so repeated shows never
            // stack duplicate calls.
            IDGameCenterWrapper.EventLogInSuccess -= EvLogInSuccess;
            IDGameCenterWrapper.EventLogInSuccess += EvLogInSuccess;
        }
    }
    
    /// <summary>
    /// Init dialog.
    /// </summary>
    private void Init()
    {
        // Set GUI stuff.
        _BtnLogIn.SetActive(!(IDGameCenterWrapper.singleton.IsLoggedIn));
        _BtnLogOut.SetActive(IDGameCenterWrapper.singleton.IsLoggedIn);

        _ButtonsMover.SetVisible(IDGameCenterWrapper.singleton.IsLoggedIn);
        _DialogSocials.SetVisible(!IDGameCenterWrapper.singleton.IsLoggedIn);

        // Init leaderboards.
        _LeaderboardGlobal.Init();
        _LeaderboardGlobalTournament.Init();
        _LeaderboardLocalTournament.Init();
        _LeaderboardFriendsTournament.Init();

        // Init all buttons.
        foreach(KeyValuePair<string, BtnSelectOption> entry in m_vAllButtons)
        {
            entry.Value.Init();
        }
        
        // The buttons mover gets gamepad focus only when the user is logged in and the mover is
        // shown; otherwise null is passed.
        SetGamePadSetFocus(IDGameCenterWrapper.singleton.IsLoggedIn ? _ButtonsMover : null);
        _ButtonsMover.SetFoucus("Btn_Global");
    }

    public override void EvKeyESCPressed()
    {
		base.EvKeyESCPressed();
		
		// The handler is attached before the fade starts and detaches itself when called, so it
		// runs once for this fade.
		FadeScreen.EventEndShowing += EvFadeToMainMenuCompleted;
		TSingleton<FadeScreen>.singleton.Visible = true;
    }

	private void EvFadeToMainMenuCompleted()
	{
		// Detaches first, then swaps dialogs while the fade covers the screen, and only then hides
		// the fade.
		FadeScreen.EventEndShowing -= EvFadeToMainMenuCompleted;
		Visible = false;
		TSingleton<DialogManager>.singleton.ShowDialog("DialogMainMenu");
		TSingleton<FadeScreen>.singleton.Visible = false;
	}
	
	
    public override void EvGamePadButtonPressed(GamePad.EGamePadButton eButton, int nGamePadId)
    {
        base.EvGamePadButtonPressed(eButton, nGamePadId);
        
        // Enter starts a login only while logged out; once logged in it gets only the base
        // handling.
        if (eButton == GamePad.EGamePadButton.ButtonEnter && IDGameCenterWrapper.singleton.IsLoggedIn == false)
        {
            IDGameCenterWrapper.singleton.LogIn();
        }
    }
    
    /// <summary>
    /// Informs event of successful login.
    /// </summary>
    private void EvLogInSuccess()
    {
        // A hidden dialog skips the refresh; the next show calls Init, which reads the login state
        // again.
        if (Visible)
        {
            StartCoroutine(DelayedEvLogInSuccess());
        }
        
        // The same remove-then-add pattern keeps a single logout registration, however many times
        // login succeeds.
        IDGameCenterWrapper.EventLogOutCompleted -= EvLogOutCompleted;
        IDGameCenterWrapper.EventLogOutCompleted += EvLogOutCompleted;
    }
    
    /// <summary>
    /// Informs event of successful login.
    /// </summary>
    private IEnumerator DelayedEvLogInSuccess()
    {
        // Wait a frame.
        yield return null;
        
        // Runs one frame after the login event. The stored flag is cleared to 0 on every
        // successful login.
        PlayerPrefsWrapper.SetInt("DialogSFRNotLogged", 0);

        // Set GUI stuff.
        _BtnLogIn.SetActive(!(IDGameCenterWrapper.singleton.IsLoggedIn));
        _BtnLogOut.SetActive(IDGameCenterWrapper.singleton.IsLoggedIn);

        // The GUI is rebuilt from IsLoggedIn at this point rather than being assumed true, so a
        // state change during the wait is still reflected.
        _ButtonsMover.Visible = IDGameCenterWrapper.singleton.IsLoggedIn;
        _DialogSocials.Visible = !IDGameCenterWrapper.singleton.IsLoggedIn;

        SetGamePadSetFocus(IDGameCenterWrapper.singleton.IsLoggedIn ? _ButtonsMover : null);

        // Call the event.
        if (EventLogInSuccess != null)
        {
            // Raised after the GUI is updated, so subscribers see the logged-in view already in
            // place.
            EventLogInSuccess();
        }
        
        // Retrieve all user friends now
        FriendsManager.singleton.RetrieveAllAppFriends("GlobalHS");
    }

    /// <summary>
    /// Informs event of successful logout.
    /// </summary>
    private void EvLogOutCompleted()
    {
        // Like login, the refresh happens only while the dialog is visible; a hidden dialog
        // catches up in Init on its next show.
        if (Visible)
        {
            StartCoroutine(DelayedEvLogOutCompleted());
        }
    }
    
    /// <summary>
    /// Mirrors the login coroutine's GUI refresh, without the saved-flag reset, the static event or
    /// the friends request.
    /// </summary>
    private IEnumerator DelayedEvLogOutCompleted()
    {
        // Wait a frame.
        yield return null;
        
        // Set GUI stuff.
        _BtnLogIn.SetActive(!(IDGameCenterWrapper.singleton.IsLoggedIn));
        _BtnLogOut.SetActive(IDGameCenterWrapper.singleton.IsLoggedIn);
        
        _ButtonsMover.Visible = IDGameCenterWrapper.singleton.IsLoggedIn;
        _DialogSocials.Visible = !IDGameCenterWrapper.singleton.IsLoggedIn;

        SetGamePadSetFocus(IDGameCenterWrapper.singleton.IsLoggedIn ? _ButtonsMover : null);
    }
}
