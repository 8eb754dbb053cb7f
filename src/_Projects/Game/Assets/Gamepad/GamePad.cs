/*
 * Turns one Unity input device, a keyboard or a numbered PC gamepad, into game-level button and
 * axis events. The constructor uses the device name and index to build the Input Manager axis
 * names that each logical button reads, plus a KeyCode-to-button map shifted to the device's
 * joystick block. UpdateGamePad must run once per frame. It collects this frame's presses and
 * releases from key codes and from axis-backed buttons into scratch lists, reads the sticks, then
 * updates the held-button list and raises events. IsButtonPressed, GetAssignedButtons and
 * GetButtonKeyCode read the state built there and return empty results while the pad is inactive.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GamePad
{
    /// <summary>
    /// Logical buttons the game reacts to. None (0) means no button; ButtonPressed and
    /// ButtonReleased drop it, so it never reaches the events or the held list.
    /// </summary>
    public enum EGamePadButton
    {
        None = 0,
        ButtonA,
        ButtonB,
        ButtonX,
        ButtonY,
        DPadRight,
        DPadLeft,
        DPadUp,
        DPadDown,
        ButtonSelect,
        ButtonStart,
        ButtonESC,
        ButtonL1,
        ButtonR1,
        ButtonL2,
        ButtonR2,
        ButtonL3,
        ButtonR3,
        ButtonRemoteX,
        ButtonRemoteY,
        ButtonEnter,
        ButtonBack,
        ButtonHangar,
    }

    /// <summary>
    /// Result of GamePadAnalogButton.CheckState for one call. None means no edge happened, so a
    /// held button reports None on every call after its press.
    /// </summary>
    public enum EGamePadButtonState
    {
        None = 0,
        Pressed,
        Released
    }

    /// <summary>
    /// Selects which KeyCode map Init copies; see the switch there.
    /// </summary>
    private enum GamePadType
    {
        Default = 0,
        PC_PS2,
        Android_Moga,
        Android_GamePad,
        IOS_GamePad
    }

    public enum GamePadControllerType
    {
        Unknown = 0,
        GamePad,
        Remote
    }

    /// <summary>
    /// One two-axis stick read by name from the Input Manager. The signs flip each axis, and
    /// _DeadZone is the length below which the stick does not count as pressed. Setting _Analog to
    /// false snaps each axis to -1, 0 or 1. _Direction holds the vector computed on the latest
    /// UpdateGamePad.
    /// </summary>
    public class GamePadStick
    {
        public string _HorizontalAxisName;
        public string _VerticalAxisName;
        public bool _Analog = true;
        public Vector2 _Direction = Vector2.zero;
        public float _HorizontalSign = 1.0f;
        public float _VerticalSign = 1.0f;
        public float _DeadZone = 0.001f;

        public GamePadStick(string strHorizontalAxisName, string strVerticalAxisName, float fHorizontalSign, float fVerticalSign, float fDeadZone = 0.001f, bool bAnalog = true)
        {
            _HorizontalAxisName = strHorizontalAxisName;
            _VerticalAxisName = strVerticalAxisName;
            _HorizontalSign = fHorizontalSign;
            _VerticalSign = fVerticalSign;
            _DeadZone = fDeadZone;
            _Analog = bAnalog;
        }
    }

    /// <summary>
    /// Turns one Input Manager axis or button name into press and release edges for one or two
    /// logical buttons. UpdateAxis tracks a continuous value for EventAnalogButtonUpdated, while
    /// CheckState tracks the held direction and reports edges; each reads the axis itself.
    /// </summary>
    public class GamePadAnalogButton
    {
        public EGamePadButton _PositiveButton;
        public EGamePadButton _NegativeButton;
        public float _Sign = 1.0f;
        public float _Value;

        /// <summary>
        /// Press threshold used by CheckState. UpdateAxis uses its own lower band of 0.1, so a
        /// trigger at 0.3 streams values without counting as pressed.
        /// </summary>
        private float m_fThreshold = 0.5f;
        public string _AxisName;
        /// <summary>
        /// 0 when idle, 1 while the positive button is held, -1 while the negative one is held; a
        /// press is only reported from 0.
        /// </summary>
        private int m_nDirection = 0;
        private float m_fValue = 0f;
        private EGamePadButton m_ActiveButton = EGamePadButton.None;
        /// <summary>
        /// True for axes, where release is judged from the value; false for buttons, where Unity's
        /// GetButtonUp decides release.
        /// </summary>
        private bool m_bIsAxis = false;

        public GamePadAnalogButton(string strAxisName, EGamePadButton ePositiveButton, EGamePadButton eNegativeButton = EGamePadButton.None, float fSign = 1.0f, bool bAxis = false)
        {
            _AxisName = strAxisName;
            _PositiveButton = ePositiveButton;
            _NegativeButton = eNegativeButton;
            _Sign = fSign;
            m_bIsAxis = bAxis;
        }

        public float Value { get { return m_fValue; } }
        public EGamePadButton ActiveButton { get { return m_ActiveButton; } }

        /// <summary>
        /// Beyond ±0.1 the matching button becomes active with that value. When the axis comes back
        /// inside the band, the previous button stays active for exactly one more call with value
        /// 0, so listeners get a closing zero. For example, 0.8 then 0.05 gives (button, 0), and
        /// the next call gives None.
        /// </summary>
        public void UpdateAxis()
        {
            float fValue = Input.GetAxisRaw(_AxisName) * _Sign;
            EGamePadButton eActiveButton = EGamePadButton.None;
            float fThreshold = 0.1f;

            if (fValue < -fThreshold)
            {
                eActiveButton = _NegativeButton;
            }
            else if (fValue > fThreshold)
            {
                eActiveButton = _PositiveButton;
            }
            else if (Mathf.Abs(m_fValue) > fThreshold)
            {
                // Because m_fValue becomes 0, the next call that stays inside the band falls
                // through to None.
                fValue = m_fValue = 0.0f;
                eActiveButton = m_ActiveButton;
            }

            m_fValue = fValue;
            m_ActiveButton = eActiveButton;
        }

        /// <summary>
        /// Reports at most one edge per call and writes the affected button through eGameButton, or
        /// None when no edge occurs. A release reports the button that was pressed, not the one the
        /// axis points at now.
        /// </summary>
        public EGamePadButtonState CheckState(ref EGamePadButton eGameButton)
        {
            float fValue = Input.GetAxisRaw(_AxisName) * _Sign;
            EGamePadButton eActiveButton = EGamePadButton.None;
            EGamePadButtonState ePadButtonState = EGamePadButtonState.None;

            // A one-sided axis counts either sign as its positive button: a reading of -0.7
            // becomes 0.7 and presses the positive button.
            if (m_bIsAxis && _NegativeButton == EGamePadButton.None)
            {
                fValue = Mathf.Abs(fValue);
            }
            // For axes, buttonDown only feeds buttonUp: the axis is released once |value| is 0.5
            // or less. Swinging straight from +0.7 to -0.7 therefore keeps the positive button
            // held and reports no new press.
            bool buttonDown = m_bIsAxis ? Mathf.Abs(fValue) > m_fThreshold : (Input.GetButtonDown(_AxisName) || Input.GetButton(_AxisName));
            bool buttonUp = m_bIsAxis ? !buttonDown : Input.GetButtonUp(_AxisName);

            // Presses are reported only on this idle path, so holding an input does not repeat
            // Pressed.
            if (m_nDirection == 0)
            {
                if (fValue > m_fThreshold)
                {
                    m_nDirection = 1;
                    eActiveButton = _PositiveButton;
                    ePadButtonState = EGamePadButtonState.Pressed;
                }
                else if (fValue < -m_fThreshold)
                {
                    m_nDirection = -1;
                    eActiveButton = _NegativeButton;
                    ePadButtonState = EGamePadButtonState.Pressed;
                }
            }
            else if (buttonUp)
            {
                ePadButtonState = EGamePadButtonState.Released;
                if (m_nDirection > 0)
                {
                    eActiveButton = _PositiveButton;
                }
                else if (m_nDirection < 0)
                {
                    eActiveButton = _NegativeButton;
                }
                // Returning to idle lets the next crossing of the threshold report a new press.
                m_nDirection = 0;
            }

            eGameButton = eActiveButton;
            return ePadButtonState;
        }
    }

    private string m_strName;
    /// <summary>
    /// True for names containing "remote" or "keyboard", and for an empty name. In Init it only
    /// affects the choice of the Android remote map.
    /// </summary>
    private bool m_bIsRemote = false;
    private string m_strGamePadId = "";
    /// <summary>
    /// Passed as the last argument of every event so listeners can tell pads apart.
    /// </summary>
    private int m_nPadIdx;

    private bool m_bActive = true;
    /// <summary>
    /// Set only for a pad created with an empty name; it keeps Active true whatever the setter is
    /// given.
    /// </summary>
    private bool m_bAlwaysActive = false;

    /// <summary>
    /// True after an update in which at least one button was newly pressed; buttons that are merely
    /// held do not keep it true.
    /// </summary>
    private bool m_bAnyKey = false;

    /// <summary>
    /// Axis-backed buttons, processed in this order every frame.
    /// </summary>
    private List<GamePadAnalogButton> m_vAnalogButtonsList = new List<GamePadAnalogButton>();
    private List<GamePadStick> m_vAnalogSticksList = new List<GamePadStick>();

    /// <summary>
    /// Key codes polled each frame, already shifted to this device's joystick block by Init.
    /// </summary>
    private Dictionary<KeyCode, EGamePadButton> m_ButtonsDictionary = new Dictionary<KeyCode, EGamePadButton>();
    /// <summary>
    /// First key code found for each button; read by GetButtonKeyCode.
    /// </summary>
    private Dictionary<EGamePadButton, KeyCode> m_ButtonsDictionaryInv = new Dictionary<EGamePadButton, KeyCode>();

    /// <summary>
    /// Axis names that drive each button as its positive button. Negative buttons such as DPadLeft
    /// are not entered, so lookups for them return null.
    /// </summary>
    private Dictionary<EGamePadButton, List<string>> m_AnalogButtonsDictionaryInv = new Dictionary<EGamePadButton, List<string>>();

    /// <summary>
    /// Buttons currently held, kept across frames and changed only at the end of UpdateGamePad.
    /// </summary>
    private List<EGamePadButton> m_vButtonsPressedList = new List<EGamePadButton>();

    private List<string> m_vAllButtons = new List<string>();

    /// <summary>
    /// Scratch lists cleared at the start of each UpdateGamePad and filled during it. ButtonPressed
    /// and ButtonReleased keep out duplicates.
    /// </summary>
    private List<EGamePadButton> m_TempButtonsPressed = new List<EGamePadButton>();
    private List<EGamePadButton> m_TempButtonsReleased = new List<EGamePadButton>();

    /// <summary>
    /// Three different keys map to ButtonEnter, so any of them presses it.
    /// </summary>
    private Dictionary<KeyCode, EGamePadButton> m_vGamePadButtonsDictionary_Keyboard = new Dictionary<KeyCode, EGamePadButton>()
    {
        { KeyCode.KeypadEnter, EGamePadButton.ButtonEnter},
        { KeyCode.Space, EGamePadButton.ButtonEnter},
        { KeyCode.Return, EGamePadButton.ButtonEnter} , 
        { KeyCode.Escape, EGamePadButton.ButtonESC},
        { KeyCode.Backspace, EGamePadButton.ButtonBack},
        { KeyCode.DownArrow, EGamePadButton.ButtonHangar},
    };

    private Dictionary<KeyCode, EGamePadButton> m_vGamePadButtonsDictionary_Empty = new Dictionary<KeyCode, EGamePadButton>()
    {

    };

    private Dictionary<KeyCode, EGamePadButton> m_vGamePadButtonsDictionary_Default = new Dictionary<KeyCode, EGamePadButton>()
    {
        
    };

    /// <summary>
    /// Platform maps are written with Joystick1 codes; Init moves them to the device's own block.
    /// </summary>
    private Dictionary<KeyCode, EGamePadButton> m_vGamePadButtonsDictionary_iOS = new Dictionary<KeyCode, EGamePadButton>()
    {
        { KeyCode.Joystick1Button14, EGamePadButton.ButtonA},
        { KeyCode.Joystick1Button13, EGamePadButton.ButtonB},
        { KeyCode.Joystick1Button15, EGamePadButton.ButtonX},
        { KeyCode.Joystick1Button12, EGamePadButton.ButtonY},
        { KeyCode.Joystick1Button8, EGamePadButton.ButtonL1},
        { KeyCode.Joystick1Button9, EGamePadButton.ButtonR1},
        { KeyCode.Joystick1Button10, EGamePadButton.ButtonL2},
        { KeyCode.Joystick1Button11, EGamePadButton.ButtonR2},
        { KeyCode.Joystick1Button0, EGamePadButton.ButtonStart},

        { KeyCode.Joystick1Button6, EGamePadButton.DPadUp},
        { KeyCode.Joystick1Button7, EGamePadButton.DPadDown},
        { KeyCode.Joystick1Button4, EGamePadButton.DPadLeft},
        { KeyCode.Joystick1Button5, EGamePadButton.DPadRight},
    };

    private Dictionary<KeyCode, EGamePadButton> m_vGamePadButtonsDictionary_AndroidRemote = new Dictionary<KeyCode, EGamePadButton>()
    {
        { KeyCode.Joystick1Button0, EGamePadButton.ButtonA},
        { KeyCode.Escape, EGamePadButton.ButtonESC},
    };

    private Dictionary<KeyCode, EGamePadButton> m_vGamePadButtonsDictionary_Android = new Dictionary<KeyCode, EGamePadButton>()
    {
        { KeyCode.Joystick1Button0, EGamePadButton.ButtonA},
        { KeyCode.Joystick1Button1, EGamePadButton.ButtonB},
        { KeyCode.Joystick1Button2, EGamePadButton.ButtonX},
        { KeyCode.Joystick1Button3, EGamePadButton.ButtonY},
        { KeyCode.Joystick1Button4, EGamePadButton.ButtonL1},
        { KeyCode.Joystick1Button5, EGamePadButton.ButtonR1},
        { KeyCode.Joystick1Button6, EGamePadButton.ButtonL2},
        { KeyCode.Joystick1Button7, EGamePadButton.ButtonR2},
        { KeyCode.Joystick1Button10, EGamePadButton.ButtonStart},
        { KeyCode.Joystick1Button11, EGamePadButton.ButtonSelect},
        { KeyCode.Escape, EGamePadButton.ButtonESC},
    };

    private Dictionary<KeyCode, EGamePadButton> m_vGamePadButtonsDictionary_AndroidPS4 = new Dictionary<KeyCode, EGamePadButton>() //PS4
    {
        { KeyCode.Joystick1Button1, EGamePadButton.ButtonA},
        { KeyCode.Joystick1Button13, EGamePadButton.ButtonB},
        { KeyCode.Joystick1Button0, EGamePadButton.ButtonX},
        { KeyCode.Joystick1Button2, EGamePadButton.ButtonY},
        { KeyCode.Joystick1Button3, EGamePadButton.ButtonL1},
        { KeyCode.Joystick1Button14, EGamePadButton.ButtonR1},
        { KeyCode.Joystick1Button4, EGamePadButton.ButtonL2},
        { KeyCode.Joystick1Button5, EGamePadButton.ButtonR2},
        { KeyCode.Joystick1Button7, EGamePadButton.ButtonStart},
        { KeyCode.Joystick1Button6, EGamePadButton.ButtonSelect},
        { KeyCode.Escape, EGamePadButton.ButtonESC},
    };

    private Dictionary<KeyCode, EGamePadButton> m_vGamePadButtonsDictionary_AndroidMoga = new Dictionary<KeyCode, EGamePadButton>()
    {
        { KeyCode.Joystick1Button14, EGamePadButton.ButtonA},
        { KeyCode.Joystick1Button13, EGamePadButton.ButtonB},
        { KeyCode.Joystick1Button15, EGamePadButton.ButtonX},
        { KeyCode.Joystick1Button12, EGamePadButton.ButtonY},
        { KeyCode.Joystick1Button8, EGamePadButton.ButtonL1},
        { KeyCode.Joystick1Button9, EGamePadButton.ButtonR1},
        { KeyCode.Joystick1Button1, EGamePadButton.ButtonSelect},
        { KeyCode.Joystick1Button0, EGamePadButton.ButtonStart},
        { KeyCode.Joystick1Button2, EGamePadButton.ButtonL3},
        { KeyCode.Joystick1Button3, EGamePadButton.ButtonR3},
        { KeyCode.Joystick1Button10, EGamePadButton.ButtonL2},
        { KeyCode.Joystick1Button11, EGamePadButton.ButtonR2},

        { KeyCode.Joystick1Button6, EGamePadButton.DPadUp},
        { KeyCode.Joystick1Button7, EGamePadButton.DPadDown},
        { KeyCode.Joystick1Button4, EGamePadButton.DPadLeft},
        { KeyCode.Joystick1Button5, EGamePadButton.DPadRight},
    };

    /// <summary>
    /// Raised for each newly pressed button with the pad index, after the held list is updated.
    /// </summary>
    public event Action<EGamePadButton, int> EventButtonPressed;

    public event Action<EGamePadButton, int> EventButtonReleased;

    /// <summary>
    /// Raised on every update while events are on, even with the stick at rest. It passes the
    /// strongest stick's x and y, whether any stick passed its dead zone, and the pad index.
    /// </summary>
    public event Action<float, float, bool, int> EventAxisUpdated;

    /// <summary>
    /// Raised on each update for every axis-backed button with an active direction, with its value
    /// and the pad index.
    /// </summary>
    public event Action<EGamePadButton, float, int> EventAnalogButtonUpdated;

    public string Name
    {
        get { return m_strName; }
    }

    public bool IsRemote
    {
        get { return m_bIsRemote; } 
    }

    public int ID
    {
        get { return m_nPadIdx; } 
    }

    public bool AnyKey
    {
        get { return m_bAnyKey; }
    }

    /// <summary>
    /// Setting false stops updates and empties query results, but has no effect on an always-active
    /// pad. The held list is not cleared, so its contents reappear when the pad is reactivated.
    /// </summary>
    public bool Active
    {
        get { return m_bActive || m_bAlwaysActive; }
        set { m_bActive = value; }
    }

    /// <summary>
    /// True only for a pad created with an empty name.
    /// </summary>
    public bool IRRemote
    {
        get { return m_bAlwaysActive; }
    }

    /// <summary>
    /// An empty name is kept out of m_vAllButtons but still gets a button object.
    /// </summary>
    private void AddAnalogButton(string strAxisName, EGamePadButton ePositiveButton, EGamePadButton eNegativeButton = EGamePadButton.None, float fSign = 1.0f, bool bAxis = false)
    {
        if (!string.IsNullOrEmpty(strAxisName))
        {
            m_vAllButtons.Add(strAxisName);
        }
        m_vAnalogButtonsList.Add(new GamePadAnalogButton(strAxisName, ePositiveButton, eNegativeButton, fSign, bAxis));
    }

    public GamePad(int nPadIdx, string strName, int nDeviceIdx)
    {
        Init(nPadIdx, strName, nDeviceIdx);
    }

    /// <summary>
    /// A null or empty name skips the keyboard branch and is set up as a gamepad, besides being
    /// marked remote and always active.
    /// </summary>
    private void Init(int nPadIdx, string strName, int nDeviceIdx)
    {
        m_nPadIdx = nPadIdx;
        m_strName = strName;
        bool bIsKeyboard = false;

        if (!string.IsNullOrEmpty(strName))
        {
            // Name matching is case-insensitive through ToLower, and a keyboard also counts as
            // remote.
            m_bIsRemote = strName.ToLower().Contains("remote");           
            bIsKeyboard = strName.ToLower().Contains("keyboard");
            m_bIsRemote |= bIsKeyboard;
        }
        else
        {
            m_bIsRemote = true;
            m_bAlwaysActive = true;
        }

        if (bIsKeyboard)
        {
            // Axis names carry the device id as a prefix, for example "<Keyboard> Shield". Each
            // name must exist in Unity's Input Manager, or Input.GetAxisRaw throws when it is
            // read.
            m_strGamePadId = "<Keyboard>";
            var sPrefix = m_strGamePadId + " ";

            // Digital stick with a 0.2 dead zone, so keys give full -1, 0 or 1 axes.
            m_vAnalogSticksList.Add(new GamePadStick(sPrefix + "Horizontal", sPrefix + "Vertical", 1f, 1f, 0.2f, false));

            AddAnalogButton(sPrefix + "Shield", EGamePadButton.ButtonX);
            AddAnalogButton(sPrefix + "Laser", EGamePadButton.ButtonY);
            AddAnalogButton(sPrefix + "Mega Bomb", EGamePadButton.ButtonB);

            // Horizontal and Vertical also serve as D-pad buttons, with right and up positive and
            // left and down negative.
            AddAnalogButton(sPrefix + "Horizontal", EGamePadButton.DPadRight, EGamePadButton.DPadLeft, 1, true);
            AddAnalogButton(m_strGamePadId + " Vertical", EGamePadButton.DPadUp, EGamePadButton.DPadDown, 1, true);
        }
        else
        {
            var sGamePadTypeSuffix = "PC";
            // The device index is shown one-based: nDeviceIdx 0 gives "<Gamepad1_PC>", so fire
            // reads "<Gamepad1_PC> Fire".
            m_strGamePadId = string.Format("<Gamepad{0}_{1}>", nDeviceIdx+1, sGamePadTypeSuffix);
            var sPrefix = m_strGamePadId + " ";

            m_vAnalogSticksList.Add(new GamePadStick(sPrefix + "Horizontal", sPrefix + "Vertical", 1f, 1f, 0.001f, true));
            AddAnalogButton(sPrefix + "Fire", EGamePadButton.ButtonA);
            // The trigger axis is one-sided, so either sign past 0.5 presses ButtonR2.
            AddAnalogButton(sPrefix + "Fire Axis", EGamePadButton.ButtonR2, EGamePadButton.None, 1, true);
            AddAnalogButton(sPrefix + "Start", EGamePadButton.ButtonStart);
            AddAnalogButton(sPrefix + "Hangar", EGamePadButton.ButtonHangar);
            AddAnalogButton(sPrefix + "Shield", EGamePadButton.ButtonX);
            AddAnalogButton(sPrefix + "Laser", EGamePadButton.ButtonY);
            AddAnalogButton(sPrefix + "Mega Bomb", EGamePadButton.ButtonB);
            AddAnalogButton(sPrefix + "Horizontal", EGamePadButton.DPadRight, EGamePadButton.DPadLeft, 1, true);
            AddAnalogButton(sPrefix + "Vertical", EGamePadButton.DPadUp, EGamePadButton.DPadDown, 1, true);
            // "Fire" is registered a second time, so one press raises both ButtonA and
            // ButtonEnter.
            AddAnalogButton(sPrefix + "Fire", EGamePadButton.ButtonEnter, EGamePadButton.None);
            AddAnalogButton(sPrefix + "Back", EGamePadButton.ButtonBack, EGamePadButton.None);
        }

        GamePadType ePadType = GamePadType.Default;
        
        // Indexes each positive button to all of its axis names, so "Fire" ends up under both
        // ButtonA and ButtonEnter.
        foreach (var iterButton in m_vAnalogButtonsList)
        {
            if (m_AnalogButtonsDictionaryInv.ContainsKey(iterButton._PositiveButton))
            {
                m_AnalogButtonsDictionaryInv[iterButton._PositiveButton].Add(iterButton._AxisName);
            }
            else
            {
                var ButtonsList = new List<string>();
                ButtonsList.Add(iterButton._AxisName);
                m_AnalogButtonsDictionaryInv.Add(iterButton._PositiveButton, ButtonsList);
            }
        }

        // With ePadType set to PC_PS2, the switch takes the Default/PC_PS2 case: the keyboard map
        // for keyboard names and the empty map otherwise.
        ePadType = GamePadType.PC_PS2;

        Dictionary<KeyCode, EGamePadButton> vGamePadButtonsDictionary = m_vGamePadButtonsDictionary_Default;

        switch (ePadType)
        {
            case GamePadType.IOS_GamePad:
                vGamePadButtonsDictionary = m_vGamePadButtonsDictionary_iOS;
                break;
            case GamePadType.Android_GamePad:
                if (!string.IsNullOrEmpty(strName) && strName.ToLower().Contains("controller") && strName.ToLower().Contains("sony"))
                {
                    vGamePadButtonsDictionary = m_vGamePadButtonsDictionary_AndroidPS4;
                }
                else
                {
                    vGamePadButtonsDictionary = m_bIsRemote ? m_vGamePadButtonsDictionary_AndroidRemote : m_vGamePadButtonsDictionary_Android;
                }
                break;
            case GamePadType.Default:
            case GamePadType.PC_PS2:
                vGamePadButtonsDictionary = bIsKeyboard ? m_vGamePadButtonsDictionary_Keyboard : m_vGamePadButtonsDictionary_Empty;
                break;
            case GamePadType.Android_Moga:
                vGamePadButtonsDictionary = m_vGamePadButtonsDictionary_AndroidMoga;
                break;
        }

        // Unity numbers joystick button key codes in blocks of 20 per joystick, so adding
        // nDeviceIdx*20 moves a Joystick1 code into this device's block. With nDeviceIdx 1,
        // Joystick1Button0 becomes Joystick2Button0. Keyboard codes lie outside the checked range
        // and stay unchanged.
        int nMiddle = nDeviceIdx * 20;

        // Clearing lets Init rebuild the maps, since Add throws on a key that is already present.
        m_ButtonsDictionary.Clear();

        m_ButtonsDictionaryInv.Clear();
        
        foreach (KeyValuePair<KeyCode, EGamePadButton> iter in vGamePadButtonsDictionary)
        {
            KeyCode eButtonCode = iter.Key;
            if ((int)eButtonCode >= (int)KeyCode.Joystick1Button0 && (int)eButtonCode <= (int)KeyCode.Joystick1Button19)
            {
                eButtonCode = (KeyCode)((int)eButtonCode + nMiddle);
            }

            EGamePadButton eAction = iter.Value;
            m_ButtonsDictionary.Add(eButtonCode, eAction);
            // When several keys give one button, only the first met while enumerating is kept for
            // GetButtonKeyCode.
            if (!m_ButtonsDictionaryInv.ContainsKey(eAction))
            {
                m_ButtonsDictionaryInv.Add(eAction, eButtonCode);
            }
        }
    }

    /// <summary>
    /// Calls are removed at compile time unless ENABLE_LOGS is defined.
    /// </summary>
    [System.Diagnostics.Conditional("ENABLE_LOGS")]
    private static void Log(string log)
    {
        Debug.Log("GamePad: " + log);
    }

    /// <summary>
    /// Returns true when any stick passed its dead zone, or when A, Start or a D-pad button was
    /// newly pressed. An inactive pad returns false and clears AnyKey. With bEvents false the state
    /// is still updated, but no event is raised.
    /// </summary>
    public bool UpdateGamePad(bool bEvents = true)
    {
        if (!Active)
        {
            m_bAnyKey = false;
            return false;
        }

        bool anyAxis = false;

        m_TempButtonsPressed.Clear();
        m_TempButtonsReleased.Clear();
        // GetKeyDown and GetKeyUp report only this frame's edges, so held keys add nothing here.
        foreach (var iterButton in m_ButtonsDictionary)
        {
            KeyCode keyCode = (KeyCode)iterButton.Key;
            EGamePadButton eAction = iterButton.Value;

            if (Input.GetKeyDown(keyCode))
            {
                ButtonPressed(eAction);
            }
            else if (Input.GetKeyUp(keyCode))
            {
                ButtonReleased(eAction);
            }
        }

       

        Vector2 maxDir = Vector2.zero;
        bool bAxesPressed = false;
        for (int i = 0; i < m_vAnalogSticksList.Count; ++i)
        {
            GamePadStick gamePadStick = m_vAnalogSticksList[i];

            Vector2 dir = Vector2.zero;

            // The horizontal reading is stored in y and the vertical reading in x, and
            // EventAxisUpdated passes them on in x, y order.
            dir.y = Input.GetAxis(gamePadStick._HorizontalAxisName) * gamePadStick._HorizontalSign;
            dir.x = Input.GetAxis(gamePadStick._VerticalAxisName) * gamePadStick._VerticalSign;
            if (!gamePadStick._Analog)
            {
                // Each axis outside the dead zone becomes its sign, so (0.6, -0.3) with a dead
                // zone of 0.2 becomes (1, -1).
                dir.x = Mathf.Abs(dir.x) > gamePadStick._DeadZone ? Mathf.Sign(dir.x) : 0.0f;
                dir.y = Mathf.Abs(dir.y) > gamePadStick._DeadZone ? Mathf.Sign(dir.y) : 0.0f;
            }
            // Length is capped at 1 while direction is kept. A digital diagonal (1, 1) of length
            // 1.414 becomes (0.707, 0.707), while an analog (0.3, 0.4) keeps its length of 0.5.
            float fLength = Mathf.Clamp01(dir.magnitude);
            dir = dir.normalized * fLength;

            // Both flags accumulate, so once one stick passes its dead zone they stay true for the
            // rest of the call.
            bAxesPressed |= fLength > gamePadStick._DeadZone;
            anyAxis |= bAxesPressed;

            // Keeps the longest vector among the sticks; on a tie the later stick wins.
            maxDir = maxDir.sqrMagnitude > dir.sqrMagnitude ? maxDir : dir;

            gamePadStick._Direction = dir;
        }

        if (bEvents && EventAxisUpdated != null)
        {
            EventAxisUpdated(maxDir.x, maxDir.y, bAxesPressed, m_nPadIdx);
        }


        foreach (var iterAnalogButton in m_vAnalogButtonsList)
        {
            EGamePadButton eButton = EGamePadButton.None;

            // UpdateAxis feeds the analog event below, and CheckState feeds the press and release
            // edges.
            iterAnalogButton.UpdateAxis();

            EGamePadButtonState ePadButtonState = iterAnalogButton.CheckState(ref eButton);

            if (eButton != EGamePadButton.None)
            {
                if (ePadButtonState == EGamePadButtonState.Pressed)
                {
                    ButtonPressed(eButton);
                }
                else if(ePadButtonState == EGamePadButtonState.Released)
                {
                    ButtonReleased(eButton);
                }
            }

            if (iterAnalogButton.ActiveButton != EGamePadButton.None && bEvents && EventAnalogButtonUpdated != null)
            {
                EventAnalogButtonUpdated(iterAnalogButton.ActiveButton, iterAnalogButton.Value, m_nPadIdx);
            }
        }

        // Pressed edges are applied before released ones. A button both pressed and released in
        // the same frame therefore ends up not held, though both events are raised.
        foreach (var iterAction in m_TempButtonsPressed)
        {
            // The Contains check keeps each button in the held list at most once.
            if (!m_vButtonsPressedList.Contains(iterAction))
            {
                m_vButtonsPressedList.Add(iterAction);
            }

            if (bEvents && EventButtonPressed != null)
            {
                EventButtonPressed(iterAction, m_nPadIdx);
            }
        }

        foreach (var iterAction in m_TempButtonsReleased)
        {
            if (m_vButtonsPressedList.Contains(iterAction))
            {
                m_vButtonsPressedList.Remove(iterAction);
            }
            if (bEvents && EventButtonReleased != null)
            {
                EventButtonReleased(iterAction, m_nPadIdx);
            }
        }

        // Presses of A, Start and the D-pad count toward the return value just like stick
        // movement.
        if (
                m_TempButtonsPressed.Contains(EGamePadButton.ButtonA) ||
                m_TempButtonsPressed.Contains(EGamePadButton.ButtonStart) ||
                m_TempButtonsPressed.Contains(EGamePadButton.DPadUp) ||
                m_TempButtonsPressed.Contains(EGamePadButton.DPadDown) ||
                m_TempButtonsPressed.Contains(EGamePadButton.DPadRight) ||
                m_TempButtonsPressed.Contains(EGamePadButton.DPadLeft)
           )
        {
            anyAxis = true;
        }

        // Counts only this frame's new presses.
        m_bAnyKey = m_TempButtonsPressed.Count > 0;

        return anyAxis;
    }

    /// <summary>
    /// Both helpers ignore None, which CheckState reports when no edge occurred, and drop repeats
    /// within a frame.
    /// </summary>
    private void ButtonPressed(EGamePadButton eButton)
    {
        if (eButton != EGamePadButton.None && !m_TempButtonsPressed.Contains(eButton))
        {
            m_TempButtonsPressed.Add(eButton);
        }
    }

    private void ButtonReleased(EGamePadButton eButton)
    {
        if (eButton != EGamePadButton.None && !m_TempButtonsReleased.Contains(eButton))
        {
            m_TempButtonsReleased.Add(eButton);
        }
    }

    /// <summary>
    /// Reads the held list from the latest UpdateGamePad; returns false while inactive.
    /// </summary>
    public bool IsButtonPressed(EGamePadButton eButton)
    {
        if (Active)
        {
            return m_vButtonsPressedList.Contains(eButton);
        }

        return false;
    }

    /// <summary>
    /// Returns the stored list itself, so changes made by the caller alter the mapping. Returns
    /// null when inactive or when no axis has the button as its positive button.
    /// </summary>
    public List<string> GetAssignedButtons(EGamePadButton eButton)
    {
        if (Active && m_AnalogButtonsDictionaryInv.ContainsKey(eButton))
        {
            return m_AnalogButtonsDictionaryInv[eButton];
        }

        return null;
    }

    /// <summary>
    /// Returns KeyCode.None when inactive or when no key is mapped. A non-keyboard pad gets the
    /// empty map in Init, so it always receives None here.
    /// </summary>
    public KeyCode GetButtonKeyCode(EGamePadButton eButton)
    {
        if (!Active)
        {
            return KeyCode.None;
        }

        KeyCode eKeyCode = KeyCode.None;
        if (m_ButtonsDictionaryInv.ContainsKey(eButton))
        {
            eKeyCode = m_ButtonsDictionaryInv[eButton];
        }

        return eKeyCode;
    }
}
