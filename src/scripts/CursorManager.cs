/*
 * Singleton that shows, hides and restyles the mouse cursor in response to game events. The
 * ShowCursor setter combines the request with the mouse setting, fires show or hide events on
 * change, locks or unlocks the cursor and enables the component, so Update runs only while the
 * cursor is active. Update swaps pressed and released textures with the left button. Under
 * joystick control it also hides the pointer after a few idle seconds and brings it back when the
 * mouse moves. Only the instance holding the singleton slot subscribes to game events in Awake and
 * removes them in OnDestroy.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class CursorManager : TSingleton<CursorManager>
{
    bool m_bActive;
    public bool ShowCursor
    {
        set
        {
            // The cursor is active only when mouse input is enabled in settings and the caller
            // asks for it, so asking for true with the mouse disabled acts like false.
            bool is_active = GameSettings.MouseEnabled && value;
            // Events fire only when the state changes, but the lock, visibility, enabled flag and
            // idle timer below are reset on every assignment.
            if(m_bActive != is_active)
            {
                if(is_active && EventShowCursor != null)
                {
                    EventShowCursor();
                }
                else if(!is_active && EventHideCursor != null)
                {
                    EventHideCursor();
                }
            }

            m_bActive = is_active;

            Screen.lockCursor = !is_active;
            Screen.showCursor = is_active;
            enabled = is_active;

            // Resetting the timer and the last position restarts the idle countdown from this
            // moment.
            m_fTimer = 0;
            m_vLastMousePos = Vector3.zero;
        }
        get
        {
            return m_bActive;
        }
    }

    /// <summary>
    /// Rectangle in screen pixels for the native ClipCursor call, laid out as the Win32 RECT of
    /// four ints.
    /// </summary>
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    /// <summary>
    /// Windows call that confines the pointer to a rectangle, reached only through the
    /// resolution-change handler.
    /// </summary>
    [DllImport("user32.dll")]
    static extern bool ClipCursor(ref RECT lpRect);

    void SetCursorLimit()
    {
        int nWidth = ScreenManager.ScreenWidth;
        int nHeight = ScreenManager.ScreenHeight;

        RECT oRect;
        oRect.Left = 0;
        oRect.Top = 0;
        // Right and bottom are size minus one, so at 1920x1080 the pointer is clamped to 0..1919
        // across and 0..1079 down.
        oRect.Right = nWidth - 1;
        oRect.Bottom = nHeight - 1;
        ClipCursor(ref oRect);
    }

    public float _TimeToDisableCursor = 3.0f;
    public Texture2D _TexturePressed;
    public Texture2D _TextureReleased;

    float m_fTimer;
    Vector3 m_vLastMousePos = Vector3.zero;
    bool m_bShowPressed;
    Vector2 m_vCursorCenter = new Vector2(32, 32);

    public static event Action EventShowCursor;
    public static event Action EventHideCursor;

    protected override void Awake()
    {
        base.Awake();

        // Any instance other than the stored singleton stops here, so it neither subscribes nor
        // touches the cursor.
        if(TSingleton<CursorManager>.singleton != this)
        {
            return;
        }

        ShowCursor = false;

        Player.EventEndAnimFlyIntoStage += EvEndAnimPlayerFlyIntoStage;
        Player.EventPlayerDestroyed += EvPlayerDestroyed;
        Stage.EventGameOver += EvGameOver;
        Stage.EventGameCompleted += EvGameCompleted;
        DialogGamePanel.EventBtnPausePressed += EvBtnPausePressed;
        DialogPauseMenu.EventBtnResumePressed += EvBtnResumePressed;
        ScreenManager.ResolutionChangedEvent += EvResolutionChanged;

        // _TextureReleased must be assigned, since its size sets the hotspot: 64x64 gives 32,32,
        // and the pressed texture reuses the same hotspot.
        m_vCursorCenter = new Vector2(_TextureReleased.width * 0.5f, _TextureReleased.height * 0.5f);
        Cursor.SetCursor(_TextureReleased, m_vCursorCenter, GetCursorMode());
    }

    protected override void OnDestroy()
    {
        // The guard matches Awake, so only the instance that subscribed unsubscribes.
        if(TSingleton<CursorManager>.singleton == this)
        {
            Player.EventEndAnimFlyIntoStage -= EvEndAnimPlayerFlyIntoStage;
            Player.EventPlayerDestroyed -= EvPlayerDestroyed;
            Stage.EventGameOver -= EvGameOver;
            Stage.EventGameCompleted -= EvGameCompleted;
            DialogGamePanel.EventBtnPausePressed -= EvBtnPausePressed;
            DialogPauseMenu.EventBtnResumePressed -= EvBtnResumePressed;
            ScreenManager.ResolutionChangedEvent -= EvResolutionChanged;
        }

        base.OnDestroy();
    }

    // Use this for initialization
    public void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // While the button is held, the pressed texture is set once, the pointer is forced visible
        // and the idle timer stays at zero.
        if(GameInput.GetMouseButton(0))
        {
            if(!m_bShowPressed)
            {
                m_bShowPressed = true;
                Cursor.SetCursor(_TexturePressed, m_vCursorCenter, GetCursorMode());
            }

            if(!Screen.showCursor)
            {
                Screen.showCursor = true;
            }

            m_fTimer = 0;
        }
        else
        {
            if(m_bShowPressed)
            {
                m_bShowPressed = false;
                Cursor.SetCursor(_TextureReleased, m_vCursorCenter, GetCursorMode());
            }

            if(Screen.showCursor)
            {
                m_fTimer += Time.deltaTime;

                // Auto-hide applies only under joystick control, after _TimeToDisableCursor idle
                // seconds (3 by default). The position is saved so any later mouse movement shows
                // the pointer again.
                if(m_fTimer >= _TimeToDisableCursor && GameSettings.ControlType == GameSettings.EControlType.JOYSTICK)
                {
                    Screen.showCursor = false;
                    m_vLastMousePos = Input.mousePosition;
                }
            }
            else
            {
                // If the mouse has changed position and it's not already showing
                if(Input.mousePosition != m_vLastMousePos)
                {
                    m_fTimer = 0;
                    Screen.showCursor = true;
                }
            }
        }
    }

    #region UTILITY_FUNCTIONS
    /// <summary>
    /// Every SetCursor call in this class uses the mode returned here, which is ForceSoftware.
    /// </summary>
    CursorMode GetCursorMode()
    {
        CursorMode eCursorMode = CursorMode.Auto;

        // https://docs.unity3d.com/ScriptReference/Cursor-visible.html
        // Unity Editor can change the HW cursor, regardless.
        eCursorMode = CursorMode.ForceSoftware;

        return eCursorMode;
    }

    void EvPlayerDestroyed(Player coPlayer)
    {
        // Only a destroyed player on controller 1 hides the cursor, and not while the co-op ghost
        // card is enabled.
        if(coPlayer.ControllerIdx == 1)
        {
            // We are not player 1, we don't want to control the cursor when player 1 is destroyed
            if(!CardsManager.singleton.HasCoopModeGhostEnabled)
            {
                ShowCursor = false;
            }
        }
    }

    void EvEndAnimPlayerFlyIntoStage()
    {
        // Starts at the screen centre and then takes whichever player uses controller 1. The y
        // value is flipped because WorldToScreenPoint counts from the bottom.
        Vector2 vLastPlayerScreenPos = new Vector2(ScreenManager.ScreenWidth * 0.5f, ScreenManager.ScreenHeight * 0.5f);;
        if(Player.singleton.ControllerIdx == 1)
        {
            vLastPlayerScreenPos = Camera.main.WorldToScreenPoint(Player.singleton.Position);
        }
        else if(Player.secondPlayer != null && Player.secondPlayer.ControllerIdx == 1)
        {
            vLastPlayerScreenPos = Camera.main.WorldToScreenPoint(Player.secondPlayer.Position);
        }

        // The position call runs on both sides of ShowCursor, because that setter changes the lock
        // state in between.
        SetCursorPosition((int)vLastPlayerScreenPos.x, (int) (ScreenManager.ScreenHeight - vLastPlayerScreenPos.y));
        ShowCursor = true;
        SetCursorPosition((int)vLastPlayerScreenPos.x, (int) (ScreenManager.ScreenHeight - vLastPlayerScreenPos.y));
    }

    void EvGameOver()
    {
        ShowCursor = false;
    }

    void EvGameCompleted()
    {
        ShowCursor = false;
    }

    void EvBtnPausePressed()
    {
        ShowCursor = false;
    }

    void EvBtnResumePressed()
    {
        // Resume asks to show the cursor, which still stays hidden if the mouse is disabled in
        // settings.
        ShowCursor = true;
    }

    void EvResolutionChanged(int nWidth, int nHeight)
    {
        // Re-clips the pointer using ScreenManager's current size rather than the passed values.
        SetCursorLimit();
    }

    void SetCursorPosition(int x, int y)
    {
        Screen.lockCursor = true;
        Screen.lockCursor = false;
    }
    #endregion
}
