/*
 * Shows a fading input hint at a fixed screen position and dismisses it when the player responds.
 * In the intro stage, Start subscribes to game-over, game-completed and default-pad changes and
 * starts the sequence at once. Otherwise the sequence waits for the start-game event.
 * StartSequence registers input handlers, may schedule Hide after _Timeout, and schedules
 * StartTutorial, which picks the hint and enters slow mode. Input then calls TutorialFinished,
 * which arms a short button timer checked in Update and schedules Hide.
 */
using System.Diagnostics;
using UnityEngine;

public class GamepadTutorial : MonoBehaviour
{
    public Camera _GuiCamera;
    public Vector3 _ScreenPosition;
    public float _TutorialDelay = 5.0f;
    public float _Timeout;

    public FadeAnimation _FadeAnimationIntro;
    public FadeAnimation _FadeAnimationGamepad;
    public FadeAnimation _FadeAnimationKeyboard;

    bool m_Hiding;
    bool m_bSlowMode;
    float m_fTargetTimeScale = 1.0f;
    float m_fButtonTimer;
    bool m_bButtonPressed;
    float m_fSlowModeValue = 1.0f;
    FadeAnimation m_FadeAnimation;
    bool m_bIntroStage;

    [Conditional("UNITY_EDITOR")]
    [Conditional("ENABLE_LOGS")]
    public static void Log(string strLog)
    {
    }

    void Awake()
    {
        // _ScreenPosition x and y are fractions of the screen and z is depth; e.g. (0.5, 0.1, 10)
        // on a 1920x1080 screen maps pixel (960, 108) at distance 10 through the GUI camera.
        transform.position = _GuiCamera.ScreenToWorldPoint(new Vector3(Screen.width * _ScreenPosition.x, Screen.height * _ScreenPosition.y, _ScreenPosition.z));
        GameInput.UpdateDefaultGamePad();
        // UnregisterEvents also removes this handler, and StartSequence calls it through
        // RegisterEvents, so the sequence starts only on the first start-game event.
        Stage.EventStartGame += EvStartGame;
    }

    void Start()
    {
        // Read once here; EvGameOver and EvGameCompleted later clear it, so Hide and
        // TutorialFinished then destroy the object instead of re-arming it.
        m_bIntroStage = Stage._IntroStage;

        if (m_bIntroStage)
        {
            Stage.EventGameOver += EvGameOver;
            Stage.EventGameCompleted += EvGameCompleted;
            GameInput.EventDefaultGamePadChanged += EvDefaultGamePadChanged;
            StartSequence();
        }
    }

    void OnDestroy()
    {
        // UnregisterEvents covers start-game and input handlers; the three intro-stage
        // subscriptions are removed separately. Removing a handler that was never added does
        // nothing.
        UnregisterEvents();
        Stage.EventGameOver -= EvGameOver;
        Stage.EventGameCompleted -= EvGameCompleted;
        GameInput.EventDefaultGamePadChanged -= EvDefaultGamePadChanged;
    }

    void Update()
    {
        if (m_bButtonPressed)
        {
            m_fButtonTimer += Time.deltaTime;
            // Once TutorialFinished or a pad change sets the flag, StopTutorial runs after about
            // 0.03 s, unless releasing A or R2 clears the flag first.
            if (m_fButtonTimer >= 0.03f)
            {
                StopTutorial();
            }
        }
    }

    /// <summary>
    /// The m_Hiding guard stops a second fade-out. In the intro stage EvEndHiding clears it after 2
    /// s and re-registers input; in other stages the object is destroyed after 2 s.
    /// </summary>
    void Hide()
    {
        if (!m_Hiding)
        {
            m_Hiding = true;
            if (m_FadeAnimation != null)
            {
                m_FadeAnimation.FadeOut();
            }

            if (!m_bIntroStage)
            {
                Destroy(base.gameObject, 2.0f);
            }
            else
            {
                Invoke("EvEndHiding", 2.0f);
            }
        }
    }

    /// <summary>
    /// All three hints are hidden first, so at most one is shown. Intro stage: with more than one
    /// pad, the intro hint appears only when the default pad ID is above 1; otherwise the keyboard
    /// hint appears. Other stages: there is no hint for a remote pad and the gamepad hint
    /// otherwise.
    /// </summary>
    void StartTutorial()
    {
        _FadeAnimationGamepad.gameObject.SetActive(false);
        _FadeAnimationIntro.gameObject.SetActive(false);
        _FadeAnimationKeyboard.gameObject.SetActive(false);
        if (m_bIntroStage)
        {
            if (GameInput.GamePadsNum > 1)
            {
                if (GameInput.DefaultGamePadID > 1)
                {
                    _FadeAnimationIntro.gameObject.SetActive(true);
                    m_FadeAnimation = _FadeAnimationIntro;
                }
                else
                {
                    m_FadeAnimation = null;
                }
            }
            else
            {
                m_FadeAnimation = _FadeAnimationKeyboard;
                _FadeAnimationKeyboard.gameObject.SetActive(true);
            }
        }
        else
        {
            if (GameInput.IsRemote(GameInput.DefaultGamePadID))
            {
                m_FadeAnimation = null;
            }
            else
            {
                m_FadeAnimation = _FadeAnimationGamepad;
                _FadeAnimationGamepad.gameObject.SetActive(true);
            }
        }

        // Without a hint, slow mode is cleared and input handlers are dropped, so no input can
        // finish the tutorial.
        if (m_FadeAnimation != null)
        {
            SlowMode(true);
            RegisterEvents();
            m_FadeAnimation.FadeIn();
        }
        else
        {
            SlowMode(false);
            UnregisterEvents();
        }
    }

    void StopTutorial()
    {
        // Acts only while one of the flags is set, so calls from Update and from pad changes do
        // nothing after the first one.
        if (m_bSlowMode || m_bButtonPressed)
        {
            UnregisterEvents();
            SlowMode(false);
            m_bButtonPressed = false;
        }
    }

    void RegisterEvents()
    {
        // Unregistering first means repeated calls do not add duplicate subscriptions.
        UnregisterEvents();
        GameInput.EventGamePadButtonPressed += EvGamePadButtonPressed;
        GameInput.EventGamePadButtonReleased += EvGamePadButtonReleased;
        GameInput.EventTouchDown += EvTouchDown;
    }

    void UnregisterEvents()
    {
        //remove all registered references
        Stage.EventStartGame -= EvStartGame;
        GameInput.EventGamePadAxisUpdated -= EvGamePadAxisUpdated;
        GameInput.EventGamePadButtonPressed -= EvGamePadButtonPressed;
        GameInput.EventGamePadButtonReleased -= EvGamePadButtonReleased;
        GameInput.EventTouchDown -= EvTouchDown;
    }

    void StartSequence()
    {
        RegisterEvents();
        if (_Timeout > 0.0f)
        {
            // A _Timeout of zero or less disables automatic hiding.
            Invoke("Hide", _Timeout);
        }

        Invoke("StartTutorial", _TutorialDelay);
    }

    void SlowMode(bool bSlowMode)
    {
        m_bSlowMode = bSlowMode;
        // Outside slow mode the target time scale is always 1.
        m_fTargetTimeScale = bSlowMode ? m_fSlowModeValue : 1.0f;
    }

    void EvGamePadAxisUpdated(float fHorizontal, float fVertical, bool bMoved, int nGamePadId)
    {
        if (bMoved && m_bSlowMode)
        {
            StopTutorial();
        }
    }

    /// <summary>
    /// In slow mode this arms the button timer and hides after 1 s. Otherwise it destroys the
    /// object at once outside the intro stage, and in the intro stage it only unregisters.
    /// </summary>
    void TutorialFinished()
    {
        UnregisterEvents();
        if (m_bSlowMode)
        {
            m_bButtonPressed = true;
            m_fButtonTimer = 0.0f;
            Invoke("Hide", 1.0f);
        }
        else if (!m_bIntroStage)
        {
            Destroy(base.gameObject);
        }
    }

    void EvGamePadButtonPressed(GamePad.EGamePadButton eButton, int nGamePadId)
    {
        // Pad IDs above 1 finish the tutorial on A or R2; IDs of 1 or less finish it on any d-pad
        // direction.
        if (nGamePadId > 1)
        {
            if (eButton == GamePad.EGamePadButton.ButtonA || eButton == GamePad.EGamePadButton.ButtonR2)
            {
                TutorialFinished();
            }
        }
        else
        {
            if (eButton == GamePad.EGamePadButton.DPadUp
             || eButton == GamePad.EGamePadButton.DPadDown
             || eButton == GamePad.EGamePadButton.DPadRight
             || eButton == GamePad.EGamePadButton.DPadLeft)
            {
                TutorialFinished();
            }
        }
    }

    void EvGamePadButtonReleased(GamePad.EGamePadButton eButton, int nGamePadId)
    {
        // Clearing the flag stops Update from reaching StopTutorial; the Hide scheduled by
        // TutorialFinished still runs.
        if (eButton == GamePad.EGamePadButton.ButtonA || eButton == GamePad.EGamePadButton.ButtonR2)
        {
            if (m_bButtonPressed)
            {
                m_bButtonPressed = false;
                m_fButtonTimer = 0.0f;
            }
        }
    }

    void EvDefaultGamePadChanged(int nId)
    {
        if (nId > 1)
        {
            // The sequence restarts on the new pad only when neither A nor R2 is currently held on
            // it.
            if (!GameInput.GetGamePadKey(GamePad.EGamePadButton.ButtonA, nId) && !GameInput.GetGamePadKey(GamePad.EGamePadButton.ButtonR2, nId))
            {
                m_bButtonPressed = false;
                StartSequence();
            }
        }
        else
        {
            // Setting the flag forces StopTutorial to run even outside slow mode. It unregisters
            // input, leaves slow mode and clears the flag again, and Hide follows after 1 s.
            m_bButtonPressed = true;
            m_fButtonTimer = 0.0f;
            StopTutorial();
            Invoke("Hide", 1.0f);
        }
    }

    void EvTouchDown(int nTouchID)
    {
        // Only touch ID 0 counts.
        if (nTouchID == 0)
        {
            TutorialFinished();
        }
    }

    void EvStartGame()
    {
        if (!m_bIntroStage)
        {
            StartSequence();
        }
    }

    void EvGameOver()
    {
        m_bIntroStage = false;
        TutorialFinished();
    }

    void EvGameCompleted()
    {
        m_bIntroStage = false;
        TutorialFinished();
    }

    void EvEndHiding()
    {
        m_Hiding = false;
        m_FadeAnimation = null;
        // Cancels any pending timeout Hide, so a stale timer cannot hide the re-armed hint.
        CancelInvoke("EvEndHiding");
        CancelInvoke("Hide");
        RegisterEvents();
    }
}
