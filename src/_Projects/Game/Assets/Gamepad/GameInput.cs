/*
 * Turns the mouse, the Escape key, and the keyboard and joysticks wrapped as GamePad objects into
 * static events and calls on the DialogManager. Each frame Update rebuilds the gamepad list when
 * the engine's joystick names change, handles Escape, lets every gamepad raise its button and axis
 * events, and then tracks the left mouse button as touch 0. Most paths send to the dialogs first
 * and then to the game's events, unless IsActive or LockDialogManagerInput stops them; skip events
 * are raised before those checks. All state is static and shared, kept by the one instance that
 * Awake accepts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class GameInput : MonoBehaviour
{
    /// <summary>
    /// The mouse is the only touch tracked, always under ID 0.
    /// </summary>
    private const int MOUSE_TOUCH_ID = 0;
    /// <summary>
    /// The keyboard pad always has ID 1; joysticks get 2, 3 and so on in list order.
    /// </summary>
    private const int KEYBOARD_GAMEPAD_ID = 1;
    private const string KEYBOARD_NAME = "Keyboard";

    // A release farther than this (in pixels) from where the touch went down is a drag, not a click.
    private const float CLICK_MAX_DISTANCE = 20.0f;

    #region EVENTS
    public static event Action<int> EventTouchDown;             // a touch went down outside the dialogs
    public static event Action<int> EventTouchDownEx;           // a touch went down, also on a dialog
    public static event Action<int> EventTouchPressed;          // a touch is held
    public static event Action<int> EventTouchUp;
    public static event Action EventBtnBackPressed;
    public static event Action<bool> EventSkipPressed;          // true: mouse/touch, false: gamepad or keyboard
    public static event Action EventSkipReleased;
    public static event Action<int> EventGamePadConnected;      // the number of gamepads
    public static event Action<int> EventGamePadDisconnected;
    public static event Action EventGamePadActivated;           // the player took the gamepad (after the mouse)
    public static event Action EventGamePadDeactivated;
    public static event Action<GamePad.EGamePadButton, int> EventGamePadButtonPressed;
    public static event Action<GamePad.EGamePadButton, int> EventGamePadButtonReleased;
    public static event Action<float, float, bool, int> EventGamePadAxisUpdated;
    public static event Action<int> EventDefaultGamePadChanged;
    #endregion

    /// <summary>
    /// The instance that owns the static state; a later copy disables itself.
    /// </summary>
    private static GameInput m_coInstance = null;

    private static List<int> m_vTouchIDs = new List<int>();
    /// <summary>
    /// Where each held touch went down, for the click-or-drag test on release.
    /// </summary>
    private static Dictionary<int, Vector3> m_vTouchStartPositions = new Dictionary<int, Vector3>();
    /// <summary>
    /// Held gamepad buttons, each as gamepad ID times 100 plus the button value, so pad 2 with
    /// button 5 is 205.
    /// </summary>
    private static List<int> m_vSkipKeys = new List<int>();

    private static List<GamePad> m_vGamePads = new List<GamePad>();
    private static string[] m_vJoystickNames = new string[0];
    /// <summary>
    /// The default pad changes on use unless locked, while the last-used pad follows every use.
    /// </summary>
    private static int m_nDefaultGamePadID = KEYBOARD_GAMEPAD_ID;
    private static int m_nLastUsedGamePadID = KEYBOARD_GAMEPAD_ID;
    private static bool m_bDefaultGamePadLocked = false;
    private static bool m_bGamePadActive = false;

    #region PROPERTIES
    // While false the game and the dialogs get no input; skipping (cutscenes, loading) still works.
    public static bool IsActive = true;

    // While true the input is locked to the dialogs (the equip dialog): the game's events do not come.
    public static bool LockDialogManagerInput = false;

    public static int touchCount
    {
        get
        {
            return m_vTouchIDs.Count;
        }
    }

    public static int GamePadsNum
    {
        get
        {
            return m_vGamePads.Count;
        }
    }

    public static int DefaultGamePadID
    {
        get
        {
            return m_nDefaultGamePadID;
        }
    }

    public static GamePad.GamePadControllerType DefaultGamePadType
    {
        get
        {
            GamePad coGamePad = FindGamePad(m_nDefaultGamePadID);

            if (coGamePad == null)
            {
                return GamePad.GamePadControllerType.Unknown;
            }

            return coGamePad.IsRemote ? GamePad.GamePadControllerType.Remote : GamePad.GamePadControllerType.GamePad;
        }
    }
    #endregion

    #region QUERIES
    public static Vector3 GetPosition(int nTouchID)
    {
        // Every touch ID gives the mouse position, as the mouse is the only touch.
        return Input.mousePosition;
    }

    public static int GetTouchID(int nIndex)
    {
        // nIndex must be below touchCount.
        return m_vTouchIDs[nIndex];
    }

    public static bool GetMouseButton(int nButton)
    {
        return Input.GetMouseButton(nButton);
    }

    // nGamePadId -1: any gamepad.
    public static bool GetGamePadKey(GamePad.EGamePadButton eButton, int nGamePadId)
    {
        for (int a = 0; a < m_vGamePads.Count; ++a)
        {
            if ((nGamePadId == -1 || m_vGamePads[a].ID == nGamePadId) && m_vGamePads[a].IsButtonPressed(eButton))
            {
                return true;
            }
        }

        return false;
    }

    public static bool IsGamePadActive(int nGamePadId)
    {
        GamePad coGamePad = FindGamePad(nGamePadId);
        return coGamePad != null && coGamePad.Active;
    }

    public static bool IsRemote(int nGamePadId)
    {
        GamePad coGamePad = FindGamePad(nGamePadId);
        return coGamePad != null && coGamePad.IsRemote;
    }
    #endregion

    #region DEFAULT GAMEPAD
    // While locked, a press on another gamepad does not make it the default one.
    public static void LockDefaultGamePad(bool bLock)
    {
        m_bDefaultGamePadLocked = bLock;
    }

    // The gamepad used last becomes the default one, locked or not.
    public static void UpdateDefaultGamePad()
    {
        SetDefaultGamePad(m_nLastUsedGamePadID);
    }

    // The players take the forced gamepad even if it is the default one already (PlayerIntro).
    public static void ForceGamepad(int nGamePadId)
    {
        m_nLastUsedGamePadID = nGamePadId;
        SetDefaultGamePad(nGamePadId, true);
    }

    private static void SetDefaultGamePad(int nGamePadId, bool bForce = false)
    {
        // Unknown IDs are ignored, and the same ID again raises no event unless forced.
        if (FindGamePad(nGamePadId) == null || (nGamePadId == m_nDefaultGamePadID && !bForce))
        {
            return;
        }

        m_nDefaultGamePadID = nGamePadId;

        if (EventDefaultGamePadChanged != null)
        {
            EventDefaultGamePadChanged(m_nDefaultGamePadID);
        }
    }
    #endregion

    #region MONO
    void Awake()
    {
        // The static state already belongs to another instance, so this copy stays idle.
        if (m_coInstance != null && m_coInstance != this)
        {
            enabled = false;
            return;
        }

        m_coInstance = this;
        DontDestroyOnLoad(gameObject);

        // The lists are static and outlive instances, so they are cleared when a new owner takes
        // over.
        m_vTouchIDs.Clear();
        m_vTouchStartPositions.Clear();
        m_vSkipKeys.Clear();

        // The first build of the list raises no connect events.
        RefreshGamePads(false);
    }

    void OnDestroy()
    {
        if (m_coInstance == this)
        {
            m_coInstance = null;
        }
    }

    void Update()
    {
        // The list is refreshed before the pads are read, so button events come from the current
        // pads.
        RefreshGamePads(true);

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BtnBackPressed();
        }

        for (int a = 0; a < m_vGamePads.Count; ++a)
        {
            m_vGamePads[a].UpdateGamePad(true);
        }

        UpdateMouse();
    }
    #endregion

    #region TOUCH / MOUSE
    private static void UpdateMouse()
    {
        Vector3 vPos = Input.mousePosition;
        int nID = MOUSE_TOUCH_ID;

        // A press starts a touch only if the mouse touch is not already held.
        if (Input.GetMouseButtonDown(0) && !m_vTouchIDs.Contains(nID))
        {
            m_vTouchIDs.Add(nID);
            m_vTouchStartPositions[nID] = vPos;
            TouchDown(nID, vPos);
        }
        else if (m_vTouchIDs.Contains(nID))
        {
            // A button still down but released this same frame counts as a release.
            if (Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0))
            {
                TouchPressed(nID, vPos);
            }
            else
            {
                Vector3 vStartPos = m_vTouchStartPositions[nID];
                m_vTouchIDs.Remove(nID);
                m_vTouchStartPositions.Remove(nID);
                // Example: a press at (100, 100) released at (112, 116) moved exactly 20 pixels
                // and is a click; released at (130, 100) it is a drag.
                TouchUp(nID, vPos, Vector3.Distance(vStartPos, vPos) <= CLICK_MAX_DISTANCE);
            }
        }
    }

    private static void TouchDown(int nID, Vector3 vPos)
    {
        // Raised before the IsActive test, so skipping works while the input is off.
        if (EventSkipPressed != null)
        {
            EventSkipPressed(true);
        }

        if (!IsActive)
        {
            return;
        }

        // Using the mouse makes the keyboard pad the last used one and turns the gamepad control
        // off.
        if (GameSettings.MouseEnabled)
        {
            m_nLastUsedGamePadID = KEYBOARD_GAMEPAD_ID;

            if (!m_bDefaultGamePadLocked)
            {
                SetDefaultGamePad(KEYBOARD_GAMEPAD_ID);
            }

            SetGamePadActive(false);
        }

        bool bOnDialog = false;

        if (DialogsTakeInput())
        {
            // The dialogs see the touch first and report whether it landed on one of them.
            bOnDialog = DialogManager.singleton.EvMouseButtonDown(nID, vPos);
        }

        // Under the lock neither touch-down event is raised.
        if (LockDialogManagerInput)
        {
            return;
        }

        if (EventTouchDownEx != null)
        {
            EventTouchDownEx(nID);
        }

        // EventTouchDownEx comes for every touch; EventTouchDown only for one that missed the
        // dialogs.
        if (!bOnDialog && EventTouchDown != null)
        {
            EventTouchDown(nID);
        }
    }

    private static void TouchPressed(int nID, Vector3 vPos)
    {
        if (!IsActive)
        {
            return;
        }

        if (DialogsTakeInput())
        {
            DialogManager.singleton.EvMouseButton(nID, vPos);
        }

        if (!LockDialogManagerInput && EventTouchPressed != null)
        {
            EventTouchPressed(nID);
        }
    }

    private static void TouchUp(int nID, Vector3 vPos, bool bClicked)
    {
        // Raised before the IsActive test, matching the skip press in TouchDown.
        if (EventSkipReleased != null)
        {
            EventSkipReleased();
        }

        if (!IsActive)
        {
            return;
        }

        if (DialogsTakeInput())
        {
            DialogManager.singleton.EvMouseButtonUp(nID, vPos, bClicked);
        }

        if (!LockDialogManagerInput && EventTouchUp != null)
        {
            EventTouchUp(nID);
        }
    }
    #endregion

    #region KEYS / GAMEPADS
    private static void BtnBackPressed()
    {
        if (!IsActive)
        {
            return;
        }

        if (DialogsTakeInput())
        {
            DialogManager.singleton.EvKeyBackPressed();
        }

        if (!LockDialogManagerInput && EventBtnBackPressed != null)
        {
            EventBtnBackPressed();
        }
    }

    // The keyboard is always gamepad 1; the joysticks that the engine reports follow it.
    private static void RefreshGamePads(bool bEvents)
    {
        string[] vNames = Input.GetJoystickNames();

        // An empty list means no refresh has run yet, so the first call always builds it.
        if (m_vGamePads.Count > 0 && vNames.SequenceEqual(m_vJoystickNames))
        {
            return;
        }

        int nPrevNum = m_vGamePads.Count;

        m_vJoystickNames = vNames;
        // The pads are built again from scratch, so IDs follow the current order: when the pad
        // with ID 2 goes away, the pad that had ID 3 gets ID 2.
        m_vGamePads.Clear();

        AddGamePad(new GamePad(KEYBOARD_GAMEPAD_ID, KEYBOARD_NAME, 0));

        for (int a = 0; a < vNames.Length; ++a)
        {
            // Empty names are skipped, yet each pad keeps its index a in the engine's list.
            if (!string.IsNullOrEmpty(vNames[a]))
            {
                AddGamePad(new GamePad(m_vGamePads.Count + 1, vNames[a], a));
            }
        }

        // When the default pad is gone the keyboard becomes the default again.
        if (FindGamePad(m_nDefaultGamePadID) == null)
        {
            SetDefaultGamePad(KEYBOARD_GAMEPAD_ID);
        }

        if (FindGamePad(m_nLastUsedGamePadID) == null)
        {
            // A vanished last-used pad is replaced by the default one.
            m_nLastUsedGamePadID = m_nDefaultGamePadID;
        }

        if (!bEvents)
        {
            return;
        }

        // Only the count is compared: a swap of one joystick for another raises neither event.
        if (m_vGamePads.Count > nPrevNum && EventGamePadConnected != null)
        {
            EventGamePadConnected(m_vGamePads.Count);
        }
        else if (m_vGamePads.Count < nPrevNum && EventGamePadDisconnected != null)
        {
            EventGamePadDisconnected(m_vGamePads.Count);
        }
    }

    private static void AddGamePad(GamePad coGamePad)
    {
        coGamePad.EventButtonPressed += EvGamePadButtonPressed;
        coGamePad.EventButtonReleased += EvGamePadButtonReleased;
        coGamePad.EventAxisUpdated += EvGamePadAxisUpdated;
        coGamePad.EventAnalogButtonUpdated += EvGamePadAnalogButtonUpdated;
        m_vGamePads.Add(coGamePad);
    }

    // The dialogs get the input unless the dialog manager is switched off (cutscenes).
    private static bool DialogsTakeInput()
    {
        return DialogManager.IsSingletonCreated && DialogManager.singleton.gameObject.activeInHierarchy;
    }

    private static GamePad FindGamePad(int nGamePadId)
    {
        for (int a = 0; a < m_vGamePads.Count; ++a)
        {
            if (m_vGamePads[a].ID == nGamePadId)
            {
                return m_vGamePads[a];
            }
        }

        return null;
    }

    private static void GamePadUsed(int nGamePadId)
    {
        m_nLastUsedGamePadID = nGamePadId;

        if (!m_bDefaultGamePadLocked)
        {
            // While locked, only the last-used ID changes; UpdateDefaultGamePad can apply it
            // later.
            SetDefaultGamePad(nGamePadId);
        }

        // The control switch waits while the input is off.
        if (IsActive)
        {
            SetGamePadActive(true);
        }
    }

    // The ship follows the device that the player took last.
    private static void SetGamePadActive(bool bActive)
    {
        // No change means no settings write and no event.
        if (m_bGamePadActive == bActive)
        {
            return;
        }

        m_bGamePadActive = bActive;
        // The gamepad and the touch control exclude each other in the settings.
        GameSettings.ControlType = bActive ? GameSettings.EControlType.JOYSTICK : GameSettings.EControlType.TOUCH;

        if (bActive && EventGamePadActivated != null)
        {
            EventGamePadActivated();
        }
        else if (!bActive && EventGamePadDeactivated != null)
        {
            EventGamePadDeactivated();
        }
    }

    private static void EvGamePadButtonPressed(GamePad.EGamePadButton eButton, int nGamePadId)
    {
        GamePadUsed(nGamePadId);

        int nSkipKey = nGamePadId * 100 + (int)eButton;

        // A button held over several pressed events raises the skip press only once.
        if (!m_vSkipKeys.Contains(nSkipKey))
        {
            m_vSkipKeys.Add(nSkipKey);

            if (EventSkipPressed != null)
            {
                EventSkipPressed(false);
            }
        }

        if (!IsActive)
        {
            return;
        }

        // Back on a gamepad also goes through BtnBackPressed, then still reaches the dialogs and
        // listeners as a normal button.
        if (eButton == GamePad.EGamePadButton.ButtonBack)
        {
            BtnBackPressed();
        }

        if (DialogsTakeInput())
        {
            DialogManager.singleton.EvGamePadButtonPressed(eButton, nGamePadId);
        }

        if (!LockDialogManagerInput && EventGamePadButtonPressed != null)
        {
            EventGamePadButtonPressed(eButton, nGamePadId);
        }
    }

    private static void EvGamePadButtonReleased(GamePad.EGamePadButton eButton, int nGamePadId)
    {
        int nSkipKey = nGamePadId * 100 + (int)eButton;

        // The skip release comes only for a button whose press was recorded.
        if (m_vSkipKeys.Remove(nSkipKey) && EventSkipReleased != null)
        {
            EventSkipReleased();
        }

        if (!IsActive)
        {
            return;
        }

        if (DialogsTakeInput())
        {
            DialogManager.singleton.EvGamePadButtonReleased(eButton, nGamePadId);
        }

        if (!LockDialogManagerInput && EventGamePadButtonReleased != null)
        {
            EventGamePadButtonReleased(eButton, nGamePadId);
        }
    }

    private static void EvGamePadAxisUpdated(float fHorizontal, float fVertical, bool bMoved, int nGamePadId)
    {
        // Only real movement marks the pad as used; idle axis updates still reach the listeners.
        if (bMoved)
        {
            GamePadUsed(nGamePadId);
        }

        if (IsActive && !LockDialogManagerInput && EventGamePadAxisUpdated != null)
        {
            EventGamePadAxisUpdated(fHorizontal, fVertical, bMoved, nGamePadId);
        }
    }

    private static void EvGamePadAnalogButtonUpdated(GamePad.EGamePadButton eButton, float fValue, int nGamePadId)
    {
        // Analog button values go only to the dialogs, never to the game's events.
        if (IsActive && DialogsTakeInput())
        {
            DialogManager.singleton.EvGamePadAnalogButtonUpdated(eButton, fValue, nGamePadId);
        }
    }
    #endregion
}
