/*
 * Static store of the player's selections and options. The static constructor loads them from
 * PlayerPrefsWrapper once, and each setter updates the cached field and writes it back. The volume
 * and control-type setters also raise change events. Stage names and keys are built from the stage
 * type and number. The control type is not saved: it is derived from the mouse flag at load time
 * and switched at runtime.
 */
using UnityEngine;

public static class GameSettings
{
	public enum EControlType
	{
		TOUCH = 0,
		RELATIVE_TOUCH,
		JOYSTICK,
	}

	public enum EStageType
	{
		NORMAL = 0,
		BONUS,
		TOURNAMENT,
	}

	static GameSettings()
	{
		// Defaults on a fresh install: stage 1, normal type, default difficulty, ship 0, full
		// volumes, mouse on.
		m_nSelectedStage		= PlayerPrefsWrapper.GetInt("SelectedStage", 1);
		m_eSelectedStageType	= (EStageType)PlayerPrefsWrapper.GetInt("SelectedStageType", (int)EStageType.NORMAL);
		m_eSelectedDifficulty	= (EGameDifficulty)PlayerPrefsWrapper.GetInt("SelectedDifficulty", (int)EGameDifficulty.Default);
		m_nSelectedShip			= PlayerPrefsWrapper.GetInt("SelectedShip", 0);

		m_fMusicVolume			= PlayerPrefsWrapper.GetFloat("MusicVolume", 1.0f);
		m_fSfxVolume			= PlayerPrefsWrapper.GetFloat("SfxVolume", 1.0f);
		m_bMouseEnabled			= PlayerPrefsWrapper.GetInt("MouseEnabled", 1) == 1;
		// Only the mouse flag is saved: with it on, play starts with TOUCH, otherwise with
		// JOYSTICK.
		m_eControlType			= m_bMouseEnabled ? EControlType.TOUCH : EControlType.JOYSTICK;
	}

	public static event System.Action<EControlType> EventControlTypeChanged;
	public static event System.Action<float> EventMusicMaxVolumeChanged;
	public static event System.Action<float> EventSfxMaxVolumeChanged;

	#region SELECTED STAGE
	public static int SelectedStage
	{
		get
		{
			return m_nSelectedStage;
		}
		set
		{
			m_nSelectedStage = value;
			// These setters save on every set, even when the value is unchanged.
			PlayerPrefsWrapper.SetInt("SelectedStage", m_nSelectedStage);
		}
	}

	public static EStageType SelectedStageType
	{
		get
		{
			return m_eSelectedStageType;
		}
		set
		{
			m_eSelectedStageType = value;
			PlayerPrefsWrapper.SetInt("SelectedStageType", (int)m_eSelectedStageType);
		}
	}

	public static EGameDifficulty SelectedDifficulty
	{
		get
		{
			return m_eSelectedDifficulty;
		}
		set
		{
			m_eSelectedDifficulty = value;
			PlayerPrefsWrapper.SetInt("SelectedDifficulty", (int)m_eSelectedDifficulty);
		}
	}

	public static int SelectedShip
	{
		get
		{
			return m_nSelectedShip;
		}
		set
		{
			m_nSelectedShip = value;
			PlayerPrefsWrapper.SetInt("SelectedShip", m_nSelectedShip);
		}
	}

	public static bool IsSelectedNormalStage
	{
		get
		{
			return m_eSelectedStageType == EStageType.NORMAL;
		}
	}

	public static bool IsSelectedBonusStage
	{
		get
		{
			return m_eSelectedStageType == EStageType.BONUS;
		}
	}

	public static bool IsSelectedTournamentStage
	{
		get
		{
			return m_eSelectedStageType == EStageType.TOURNAMENT;
		}
	}

	// "Stage_3": the name that the statistics use ("Stats_Stage_3_Hard_Failed").
	public static string SelectedStageName
	{
		get
		{
			// Example: tournament stage 2 gives "StageT_2".
			return GetStageStatusPrefix(m_eSelectedStageType) + "_" + m_nSelectedStage;
		}
	}

	// The scene of the selected stage; a tournament is flown on a normal stage.
	public static string SelectedStageFileName
	{
		get
		{
			// Example: tournament stage 2 loads the scene "Stage_2", while bonus stage 2 loads
			// "StageB_2".
			EStageType eSceneType = (m_eSelectedStageType == EStageType.TOURNAMENT) ? EStageType.NORMAL : m_eSelectedStageType;
			return GetStageStatusPrefix(eSceneType) + "_" + m_nSelectedStage;
		}
	}

	// "S3": the prefix of the keys of the selected stage ("S3_HiS").
	public static string ShortSelectedStageName
	{
		get
		{
			return GetShortStageNamePrefix(m_eSelectedStageType) + m_nSelectedStage;
		}
	}

	public static string GetShortStageNamePrefix(EStageType eStageType)
	{
		// NORMAL and any other value fall through to "S"; bonus stage 3 gives "SB3".
		switch (eStageType)
		{
			case EStageType.BONUS:
				return "SB";
			case EStageType.TOURNAMENT:
				return "ST";
		}

		return "S";
	}

	// "Stage" + number + "Status" are the keys of the stages' states ("Stage1Status", "StageB1Status").
	public static string GetStageStatusPrefix(EStageType eStageType)
	{
		switch (eStageType)
		{
			case EStageType.BONUS:
				return "StageB";
			case EStageType.TOURNAMENT:
				return "StageT";
		}

		return "Stage";
	}

	// Nightmare opens once the last normal stage has been completed.
	public static bool NightmareUnlocked
	{
		get
		{
			// A missing key reads as LOCKED, so a fresh save keeps it closed. The saved status is
			// read on each access rather than cached.
			int nStatus = PlayerPrefsWrapper.GetInt(GetStageStatusPrefix(EStageType.NORMAL) + GlobalGameData.TOTAL_NUM_STAGES + "Status", (int)StageDataConsole.EStageStatus.LOCKED);
			return nStatus == (int)StageDataConsole.EStageStatus.COMPLETED;
		}
	}
	#endregion

	#region PLAY
	/// <summary>
	/// Plain static field: unlike the other settings it is neither loaded nor saved.
	/// </summary>
	public static bool CooperativeMode = false;

	public static bool GodMode
	{
		get
		{
			// Read from and written to PlayerPrefsWrapper on each access, with no cached copy.
			return PlayerPrefsWrapper.GetInt("GodMode", 0) == 1;
		}
		set
		{
			PlayerPrefsWrapper.SetInt("GodMode", value ? 1 : 0);
		}
	}

	// 0: not yet; a mission of the 3rd stage sets it to 2 and the game asks for a review.
	public static int AskForReviewActivated
	{
		get
		{
			return PlayerPrefsWrapper.GetInt("AskForReview", 0);
		}
		set
		{
			PlayerPrefsWrapper.SetInt("AskForReview", value);
		}
	}

	// The ship follows the mouse (TOUCH) or the gamepad and the keyboard (JOYSTICK):
	// GameInput switches it to the device that the player uses.
	public static EControlType ControlType
	{
		get
		{
			return m_eControlType;
		}
		set
		{
			// The event fires only on a real change, and the new type is not saved.
			if (m_eControlType != value)
			{
				m_eControlType = value;

				if (EventControlTypeChanged != null)
				{
					EventControlTypeChanged(m_eControlType);
				}
			}
		}
	}

	public static bool MouseEnabled
	{
		get
		{
			return m_bMouseEnabled;
		}
		set
		{
			m_bMouseEnabled = value;
			PlayerPrefsWrapper.SetInt("MouseEnabled", m_bMouseEnabled ? 1 : 0);

			// Turning the mouse off forces JOYSTICK; turning it on does not switch back to TOUCH.
			if (!m_bMouseEnabled)
			{
				ControlType = EControlType.JOYSTICK;
			}
		}
	}
	#endregion

	#region SOUND
	public static float MusicVolume
	{
		get
		{
			return m_fMusicVolume;
		}
		set
		{
			// Clamping comes before the comparison: setting 1.4 when the volume is already 1.0
			// writes nothing and raises no event.
			value = Mathf.Clamp01(value);

			if (m_fMusicVolume != value)
			{
				m_fMusicVolume = value;
				PlayerPrefsWrapper.SetFloat("MusicVolume", m_fMusicVolume);

				if (EventMusicMaxVolumeChanged != null)
				{
					EventMusicMaxVolumeChanged(m_fMusicVolume);
				}
			}
		}
	}

	public static float SfxVolume
	{
		get
		{
			return m_fSfxVolume;
		}
		set
		{
			// Same as the music volume: the value is clamped to 0..1, then saved and announced
			// only when it changes.
			value = Mathf.Clamp01(value);

			if (m_fSfxVolume != value)
			{
				m_fSfxVolume = value;
				PlayerPrefsWrapper.SetFloat("SfxVolume", m_fSfxVolume);

				if (EventSfxMaxVolumeChanged != null)
				{
					EventSfxMaxVolumeChanged(m_fSfxVolume);
				}
			}
		}
	}
	#endregion

	// Writes the options (volumes, mouse) again, as after PlayerPrefs were cleared.
	public static void SaveConfig()
	{
		// The stage selection and the control type are not written here.
		PlayerPrefsWrapper.SetFloat("MusicVolume", m_fMusicVolume);
		PlayerPrefsWrapper.SetFloat("SfxVolume", m_fSfxVolume);
		PlayerPrefsWrapper.SetInt("MouseEnabled", m_bMouseEnabled ? 1 : 0);
	}

	#region UNITS AND LAYERS
	// The statistics count distances in metres; they are shown in kilometres.
	public const string SystemUnitsName = "km";
	/// <summary>
	/// Example: 2500 metres times 0.001 shows as 2.5 km.
	/// </summary>
	public const float SystemUnitsMultiplier = 0.001f;

	public const int DefaultLayer = 0;

	public static int EnemyLayer
	{
		get
		{
			// Looked up by name on every read; LayerMask.NameToLayer returns -1 if no layer has
			// that name.
			return LayerMask.NameToLayer("Enemy");
		}
	}

	public static int DynamicShadowsLayer
	{
		get
		{
			return LayerMask.NameToLayer("DynamicShadows");
		}
	}
	#endregion

	/// <summary>
	/// Backing fields of the properties above, filled by the static constructor.
	/// </summary>
	private static int				m_nSelectedStage;
	private static EStageType		m_eSelectedStageType;
	private static EGameDifficulty	m_eSelectedDifficulty;
	private static int				m_nSelectedShip;
	private static EControlType		m_eControlType;
	private static bool				m_bMouseEnabled;
	private static float			m_fMusicVolume;
	private static float			m_fSfxVolume;
}
