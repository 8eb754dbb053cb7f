/*
 * Slides a strip of difficulty icons so the focused icon ends at the strip's starting local
 * position, and swaps each icon's dot material by focus and by mission completion. Init fills the
 * first four DifficultyData entries from per-difficulty mission data; SetFocus then moves focus
 * with animation through Update, SetFocusNow moves it at once. Update runs only while a move is
 * pending: Awake and the arrival check switch the component off, and SetFocus switches it on.
 */
using UnityEngine;

public class DialogDifficultyIconMover : MonoBehaviour {

    [System.Serializable]
    public class DifficultyData
    {
        public Transform _Root;
        public TextMesh _TextStarsMultiplier;
        public TextMesh _TextPtsMultiplier;
        public Renderer _Dot;

        public DialogInOut _InfoInOut;
        private bool m_bAllMissionsCompleted;

        Material m_COMaterialNotSelectedNotCompleted;
        Material m_COMaterialSelectedNotCompleted;
        Material m_COMaterialNotSelectedCompleted;
        Material m_COMaterialSelectedCompleted;

        /// <summary>
        /// Labels are written only for a visible icon; the four materials are copied from the
        /// mover, and the icon ends unfocused without animation.
        /// </summary>
        public void Init(bool bVisible, bool bDotVisible, bool bAllMissionsCompleted, int nPtsMultipier, int nStarsMultipier, DialogDifficultyIconMover coIconMover)
        {
            _Root.gameObject.SetActive(bVisible);
            if (bVisible)
            {
                _TextPtsMultiplier.text = "x" + nPtsMultipier;
                _TextStarsMultiplier.text = "x" + nStarsMultipier;
            }
            m_bAllMissionsCompleted = bAllMissionsCompleted;

            m_COMaterialNotSelectedNotCompleted = coIconMover._MaterialNotSelectedNotCompleted;
            m_COMaterialSelectedNotCompleted = coIconMover._MaterialSelectedNotCompleted;
            m_COMaterialNotSelectedCompleted = coIconMover._MaterialNotSelectedCompleted;
            m_COMaterialSelectedCompleted = coIconMover._MaterialSelectedCompleted;

            _Dot.enabled = bDotVisible;
            SetFocusNow(false);
        }

        /// <summary>
        /// Picks the dot material from completion and focus, and drives the info panel through its
        /// Visible property; SetFocusNow picks the same material but calls SetVisible instead.
        /// </summary>
        public void SetFocus(bool bFocus)
        {
            if (m_bAllMissionsCompleted)
            {
                _Dot.material = bFocus ? m_COMaterialSelectedCompleted : m_COMaterialNotSelectedCompleted;
            }
            else
            {
                _Dot.material = bFocus ? m_COMaterialSelectedNotCompleted : m_COMaterialNotSelectedNotCompleted;
            }
            _InfoInOut.Visible = bFocus;
        }
        public void SetFocusNow(bool bFocus)
        {
            if (m_bAllMissionsCompleted)
            {
                _Dot.material = bFocus ? m_COMaterialSelectedCompleted : m_COMaterialNotSelectedCompleted;
            }
            else
            {
                _Dot.material = bFocus ? m_COMaterialSelectedNotCompleted : m_COMaterialNotSelectedNotCompleted;
            }
            _InfoInOut.SetVisible(bFocus);
        }
    }

    public float _Speed = 10.0f;
    public Material _MaterialNotSelectedNotCompleted;
    public Material _MaterialSelectedNotCompleted;
    public Material _MaterialNotSelectedCompleted;
    public Material _MaterialSelectedCompleted;
    public DifficultyData[] _Icons;

    private int m_nSelectedIcon = 0;

    private Vector3 m_vInitPos;
    private Vector3 m_vDestPos;

    private Transform m_COTransform;

    GoTween m_Tween;

	// Use this for initialization
	void Awake ()
    {
        m_COTransform = transform;
        m_vInitPos = m_COTransform.localPosition;
        // Stays off until SetFocus gives a target.
        enabled = false;
	}

	// Update is called once per frame
	void Update ()
    {
        // Covers the fraction _Speed times deltaTime of the remaining distance each frame, so
        // motion slows near the end; within about 0.12 units (squared distance 0.015) it snaps and
        // stops updating.
        m_COTransform.localPosition = Vector3.Lerp(m_COTransform.localPosition, m_vDestPos, _Speed * Time.deltaTime);
        if ((m_COTransform.localPosition - m_vDestPos).sqrMagnitude < 0.015f)
        {
            m_COTransform.localPosition = m_vDestPos;
            enabled = false;
        }
	}

    public void Init(StageDataConsole.MissionsData[] tMissions)
    {
        // Needs at least four entries in tMissions and _Icons. Each harder icon is visible only if
        // the previous difficulty is all completed, the last one also needs NightmareUnlocked, and
        // only the first icon's dot depends on completion. Points read base plus completed
        // missions: Hard with 3 done shows "x9".
        _Icons[0].Init(true, tMissions[0].AllCompleted, tMissions[0].AllCompleted, GetDifficultyPointsMultiplier(EGameDifficulty.Default) + tMissions[0].NumCompleted, Mathf.RoundToInt(TSingleton<GlobalGameData>.singleton.difficultyNormal.starsMultiplier), this);
        _Icons[1].Init(tMissions[0].AllCompleted, true, tMissions[1].AllCompleted, GetDifficultyPointsMultiplier(EGameDifficulty.Hard) + tMissions[1].NumCompleted, Mathf.RoundToInt(TSingleton<GlobalGameData>.singleton.difficultyHard.starsMultiplier), this);
        _Icons[2].Init(tMissions[1].AllCompleted, true, tMissions[2].AllCompleted, GetDifficultyPointsMultiplier(EGameDifficulty.Insane) + tMissions[2].NumCompleted, Mathf.RoundToInt(TSingleton<GlobalGameData>.singleton.difficultyInsane.starsMultiplier), this);
        _Icons[3].Init(GameSettings.NightmareUnlocked && tMissions[2].AllCompleted, true, tMissions[3].AllCompleted, GetDifficultyPointsMultiplier(EGameDifficulty.Nightmare) + tMissions[3].NumCompleted, Mathf.RoundToInt(TSingleton<GlobalGameData>.singleton.difficultyNightmare.starsMultiplier), this);
    }

    /// <summary>
    /// Base points per difficulty; any other value falls back to 1.
    /// </summary>
    private int GetDifficultyPointsMultiplier(EGameDifficulty eDifficulty)
    {
        switch (eDifficulty)
        {
            case EGameDifficulty.Default:
                return 1;
            case EGameDifficulty.Hard:
                return 6;
            case EGameDifficulty.Insane:
                return 11;
            case EGameDifficulty.Nightmare:
                return 16;
        }
        return 1;
    }

    public void SetFocus(EGameDifficulty eDifficulty)
    {
        // The difficulty's integer value is the icon index. The old icon loses focus only if it
        // differs, so focusing the same icon again keeps it focused. The target is the start
        // position minus the icon's local offset: an icon at (3,0,0) with start (0,0,0) gives
        // (-3,0,0).
        if (m_nSelectedIcon != (int)eDifficulty)
        {
            _Icons[m_nSelectedIcon].SetFocus(false);
        }

        m_nSelectedIcon = (int)eDifficulty;
        m_vDestPos = m_vInitPos - _Icons[m_nSelectedIcon]._Root.localPosition;
        _Icons[m_nSelectedIcon].SetFocus(true);
        enabled = true;
    }

    public void SetFocusNow(EGameDifficulty eDifficulty)
    {
        // Same choice of icon and target, but the position is set directly and the icons use their
        // instant focus.
        if (m_nSelectedIcon != (int)eDifficulty)
        {
            _Icons[m_nSelectedIcon].SetFocusNow(false);
        }

        m_nSelectedIcon = (int)eDifficulty;
        m_COTransform.localPosition = m_vInitPos - _Icons[m_nSelectedIcon]._Root.localPosition;
        _Icons[m_nSelectedIcon].SetFocusNow(true);
    }
}
