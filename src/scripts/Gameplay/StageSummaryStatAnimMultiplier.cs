/*
 * Builds the summary's score multiplier: it starts at x1, may jump to the difficulty's value, then
 * grows by one per completed mission, each step shown with a medal, a sound and
 * EventMultiplierChanged. Init reads the difficulty and mission state, and the StartAnim overloads
 * pick the first state and enable Update. Its state machine runs UpdateDifficulty once, then
 * UpdateMedals at a fixed interval until no medal remains. ExtraPoints returns the multiplier
 * rather than points, and FastForwardAnim sets the final value and icons directly.
 */
using UnityEngine;

public class StageSummaryStatAnimMultiplier : StageSummaryStatAnim
{
	public event System.Action			EventAnimStarted;
	public event System.Action<int>		EventMultiplierChanged;

	public Renderer			_IconDifficulty;
	public Material[]		_DifficultyIcons;
	public TextMesh			_TextMultiplier;
	public GameObject[]		_MissionsCompletedIcon;
	public GameObject		_FxMissionJustCompleted;
	public float			_TimeBtwMedals = 0.25f;
	public float			_Delay;

	// State-machine enum and variable
	private EState			m_eState;
	public enum EState
	{
		WAITING_TO_START,
		UPDATING_DIFFICULTY,
		UPDATING_MEDALS,
		COMPLETED
	}

	private int		m_nMissionsMultiplier;
	private int		m_nMedalIndex;
	private float	m_fTimer;
	private int		m_nTotalMultiplier = 1;
	private int		m_nDifficultMultiplier = 1;
	/// <summary>
	/// One flag per mission slot; UpdateMedals clears each flag as its medal is shown.
	/// </summary>
	private bool[]	m_tCompletedMissions = new bool[4];

	// ExtraPoints (Overriden) -------------------------------
	public override int ExtraPoints
	{
		// Returns the current multiplier in place of m_nExtraPoints.
		get { return m_nTotalMultiplier; }
	}
	
	// Init (overriden) -----------------------------------------
	public override void Init ()
	{
		base.Init();
		m_nExtraPoints = 0;
		m_nDifficultMultiplier = GetDifficultyMultiplier();

		// The difficulty enum value indexes the icon materials, so the array order must follow the
		// enum.
		_IconDifficulty.material = _DifficultyIcons[(int)GameSettings.SelectedDifficulty];

		for (int i = 0; i < MissionsManager.singleton._Missions.Length; ++i)
		{
			// Missions completed earlier or just now both count, and each adds one to
			// m_nMissionsMultiplier.
			m_tCompletedMissions[i] = MissionsManager.singleton._Missions[i].Completed || MissionsManager.singleton._Missions[i].JustCompleted;
			if (m_tCompletedMissions[i])
			{
				_MissionsCompletedIcon[i].renderer.material = MissionsManager.singleton._Missions[i]._MaterialIconMissionCompleted;
				++m_nMissionsMultiplier;
			}
		}

		m_nTotalMultiplier = 1;
		
		// The difficulty icon starts visible only on Default; otherwise UpdateDifficulty reveals
		// it.
		_IconDifficulty.gameObject.SetActive(GameSettings.SelectedDifficulty == EGameDifficulty.Default);
		_TextMultiplier.text = "x" + m_nTotalMultiplier;
	}

	// StartAnim (overriden) -------------------------------------
	public override void StartAnim (System.Action eventCompleted)
	{
		base.StartAnim(eventCompleted);

		// This overload has no difficulty step, so the multiplier grows only by missions.
		if (m_nMissionsMultiplier > 0)
		{
			m_eState = EState.UPDATING_MEDALS;
			// The timer is preset to the interval so the first medal shows on the first tick after
			// _Delay.
			m_fTimer = _TimeBtwMedals;
			enabled = true;
		}
		else FireEventAnimCompleted();
	}

	// StartAnim (overriden) -------------------------------------
	public override void StartAnim (System.Action eventCompleted, Vector3 vInitPos)
	{
		base.StartAnim(eventCompleted, vInitPos);

		// A non-default difficulty starts with the difficulty step, which continues to medals if
		// any missions were completed.
		if (GameSettings.SelectedDifficulty != EGameDifficulty.Default)
		{
			// Update difficulty
			m_eState = EState.UPDATING_DIFFICULTY;
			m_fTimer = _TimeBtwMedals;
			enabled = true;
			if (EventAnimStarted != null) EventAnimStarted();
		}
		else if (m_nMissionsMultiplier > 0)
		{
			m_eState = EState.UPDATING_MEDALS;
			m_fTimer = _TimeBtwMedals;
			enabled = true;
			if (EventAnimStarted != null) EventAnimStarted();
		}
		else FireEventAnimCompleted();
	}

	// Update -------------------------------------------------
	void Update ()
	{
		switch (m_eState)
		{
			case EState.WAITING_TO_START:
				enabled = false;
				break;
				
			case EState.UPDATING_DIFFICULTY:
				UpdateDifficulty();
				break;

			case EState.UPDATING_MEDALS:
				UpdateMedals();
				break;

			case EState.COMPLETED:
				enabled = false;
				break;
				
			default:
				enabled = false;
				break;
		}
	}

	void UpdateDifficulty ()
	{
		if (_Delay > 0)
		{
			_Delay -= Time.deltaTime;
			return;
		}

		// Update multiplier with difficult multiplier
		m_nTotalMultiplier = m_nDifficultMultiplier;
		_TextMultiplier.text = "x" + m_nTotalMultiplier;
		_IconDifficulty.gameObject.SetActive(true);
		_IconDifficulty.audio.Play();
		// Fire event
		if (EventMultiplierChanged != null) EventMultiplierChanged(m_nTotalMultiplier);

		// Go to update medals if there are any completed missions
		if (m_nMissionsMultiplier > 0)
		{
			m_eState = EState.UPDATING_MEDALS;
			// Reset to 0, so the first medal comes a full _TimeBtwMedals after the difficulty
			// jump.
			m_fTimer = 0;
			enabled = true;
		}
		else
		{
			m_fTimer = 0;
			enabled = false;
			m_eState = EState.COMPLETED;
			FireEventAnimCompleted();
		}
	}

	void UpdateMedals ()
	{
		if (_Delay > 0)
		{
			_Delay -= Time.deltaTime;
			return;
		}

		m_fTimer += Time.deltaTime;
		if (m_fTimer >= _TimeBtwMedals)
		{
			// Takes the lowest-index mission still flagged and clears its flag; -1 means every
			// medal is already shown.
			m_nMedalIndex = -1;
			for (int i = 0; i < m_tCompletedMissions.Length; ++i)
			{
				if (m_tCompletedMissions[i])
				{
					m_tCompletedMissions[i] = false;
					m_nMedalIndex = i;
					break;
				}
			}

			if (m_nMedalIndex > -1)
			{
				// Show update the next medal
				m_fTimer = 0;
				_MissionsCompletedIcon[m_nMedalIndex].SetActive(true);
				if (MissionsManager.singleton._Missions[m_nMedalIndex].JustCompleted)
				{
					// Fire just completed animation
					GameObject go = Instantiate(_FxMissionJustCompleted) as GameObject;
					go.transform.SetParent(_MissionsCompletedIcon[m_nMedalIndex].transform, false);
				}
				// Update multiplier
				++m_nTotalMultiplier;
				_TextMultiplier.text = "x" + m_nTotalMultiplier;
				// Audio
				_MissionsCompletedIcon[m_nMedalIndex].audio.Play();
				// Fire event
				if (EventMultiplierChanged != null) EventMultiplierChanged(m_nTotalMultiplier);
			}
			else
			{
				// Completion comes one interval after the last medal, when the scan finds nothing
				// left.
				m_eState = EState.COMPLETED;
				FireEventAnimCompleted();
			}
		}
	}

	/// <summary>
	/// Default and any unlisted difficulty give 1.
	/// </summary>
	int GetDifficultyMultiplier ()
	{
		switch (GameSettings.SelectedDifficulty)
		{
		case EGameDifficulty.Default:	return 1;
		case EGameDifficulty.Hard:		return 6;
		case EGameDifficulty.Insane:	return 11;
		case EGameDifficulty.Nightmare:	return 16;
		default:
			return 1;
		}
	}

	// FastForwardAnim (overridden) ------------------------------------------
	public override void FastForwardAnim (System.Action eventCompleted, StageSummaryStatAnim[] tItemsBefore)
	{
		base.FastForwardAnim(eventCompleted, tItemsBefore);
		if (IsActive && m_eState != EState.COMPLETED)
		{
			// This matches the animated result: Nightmare (16) with three missions gives x19, and
			// Default gives 1 plus the missions.
			m_nTotalMultiplier = m_nDifficultMultiplier + m_nMissionsMultiplier;

			// Flags still set are medals not yet shown; the ones already shown were cleared by
			// UpdateMedals and their icons stay active.
			for (int i = 0; i < m_tCompletedMissions.Length; ++i)
			{
				if (m_tCompletedMissions[i])
				{
					_MissionsCompletedIcon[i].SetActive(true);
					// The childCount check skips spawning the effect on an icon that already has a
					// child.
					if (_MissionsCompletedIcon[i].transform.childCount == 0 && MissionsManager.singleton._Missions[i].JustCompleted)
					{
						// Fire just completed animation
						GameObject go = Instantiate(_FxMissionJustCompleted) as GameObject;
						go.transform.SetParent(_MissionsCompletedIcon[i].transform, false);
					}
				}
			}

			_TextMultiplier.text = "x" + m_nTotalMultiplier;
			// Shown whatever the difficulty, unlike in Init.
			_IconDifficulty.gameObject.SetActive(true);
			
			m_eState = EState.COMPLETED;
		}
	}
}
