/*
 * Keeps the player's progress in static fields mirrored to PlayerPrefs through PlayerPrefsWrapper:
 * stars, per-weapon upgrade levels, collected pickup counts, shop spending, and intro and tutorial
 * state. The static constructor loads each value once, mostly through the property setters, so the
 * first access to any member performs the load. Setters write storage as they change memory, and
 * the three collected-count setters also raise change events. ResetSave wipes all prefs except a
 * few carried-over settings and returns memory and storage to starting values.
 */
using UnityEngine;

public static class SaveGame
{
	static SaveGame()
	{
		// These upgrades start at -1 because their setters only accept a higher value: a field
		// left at 0 would ignore a stored or default -1 and keep 0. With the preset, a missing key
		// gives -1, -1 < -1 is false, and nothing is written.
		m_nUpgradeLevelDoubleShotFrequency 	= -1;
		m_nUpgradeLevelMissileShotFrequency = -1;
		m_nUpgradeLevelLaserEnergy 			= -1;
		m_nUpgradeLevelEnergyShield			= -1;
		m_nUpgradeLevelMagnet 				= -1;
		m_nUpgradeLevelMegaBomb 			= -1;
		
		// Set on the field rather than through IsIntroPlayed, so loading does not trigger that
		// setter's tutorial change.
		m_bIntroPlayed 					= 1 == PlayerPrefsWrapper.GetIntSecure("PlayedIntro", 0);
		CurrentNumCollectedStars 		= PlayerPrefsWrapper.GetIntSecure("PlayerXP", 0);
		UpgradeLevelShield 				= PlayerPrefsWrapper.GetIntSecure("UShield", 0);
		UpgradeLevelSingleShot 			= PlayerPrefsWrapper.GetIntSecure("USingle", 0);
		UpgradeLevelDoubleShot 			= PlayerPrefsWrapper.GetIntSecure("UDouble", -1);
		UpgradeLevelMissile 			= PlayerPrefsWrapper.GetIntSecure("UMissile", -1);
		UpgradeLevelLaser 				= PlayerPrefsWrapper.GetIntSecure("ULaser", -1);
		UpgradeLevelEnergyShield  		= PlayerPrefsWrapper.GetIntSecure("UEShield", -1);
		UpgradeLevelMagnet 				= PlayerPrefsWrapper.GetIntSecure("UMagnet", -1);
		UpgradeLevelMegaBomb 			= PlayerPrefsWrapper.GetIntSecure("UMBomb", -1);

		CollectedNumLaser 				= PlayerPrefsWrapper.GetIntSecure("CollectedLaser", 0);
		CollectedNumMegaBomb 			= PlayerPrefsWrapper.GetIntSecure("CollectedMegaBomb", 0);
		CollectedNumEnergyShield 		= PlayerPrefsWrapper.GetIntSecure("CollectedEnergyShield", 0);

		// Plain GetInt rather than GetIntSecure, matching the SetInt their setters use.
		StarsSpentInShop				= PlayerPrefsWrapper.GetInt("StarsSpentInShop", 0);
		ShowTutorial					= PlayerPrefsWrapper.GetInt("ShowTutorial", 0);
	}

	/// <summary>
	/// Writes storage on every set, even when the value is unchanged.
	/// </summary>
	public static int CurrentNumCollectedStars
	{
		get
		{
			return m_nCurrentNumCollectedStars;
		}
		set
		{
			m_nCurrentNumCollectedStars = value;
			PlayerPrefsWrapper.SetIntSecure("PlayerXP", m_nCurrentNumCollectedStars);
		}
	}

	/// <summary>
	/// Changes the same field without saving; storage keeps the older count until
	/// CurrentNumCollectedStars is next set.
	/// </summary>
	public static int CurrentNumCollectedStarsNotSafe
	{
		get
		{
			return m_nCurrentNumCollectedStars;
		}
		set
		{
			m_nCurrentNumCollectedStars = value;
		}
	}

	/// <summary>
	/// Upgrade levels only rise: a value not above the current one is ignored and not saved, e.g.
	/// level 3 set to 1 stays 3. Every upgrade property follows this rule; ResetSave lowers levels
	/// by writing the fields directly.
	/// </summary>
	public static int UpgradeLevelShield
	{
		get
		{
			return m_nUpgradeLevelShield;
		}
		set
		{
			if (m_nUpgradeLevelShield < value)
			{
				m_nUpgradeLevelShield = value;
				PlayerPrefsWrapper.SetIntSecure("UShield", value);
			}
		}
	}

	public static int UpgradeLevelSingleShot
	{
		get
		{
			return m_nUpgradeLevelSingleShootFrequency;
		}
		set
		{
			if (m_nUpgradeLevelSingleShootFrequency < value)
			{
				m_nUpgradeLevelSingleShootFrequency = value;
				PlayerPrefsWrapper.SetIntSecure("USingle", value);
			}
		}
	}

	public static int UpgradeLevelDoubleShot
	{
		get
		{
			return m_nUpgradeLevelDoubleShotFrequency;
		}
		set
		{
			if (m_nUpgradeLevelDoubleShotFrequency < value)
			{
				m_nUpgradeLevelDoubleShotFrequency = value;
				PlayerPrefsWrapper.SetIntSecure("UDouble", value);
			}
		}
	}

	public static int UpgradeLevelMagnet
	{
		get
		{
			return m_nUpgradeLevelMagnet;
		}
		set
		{
			if (m_nUpgradeLevelMagnet < value)
			{
				m_nUpgradeLevelMagnet = value;
				PlayerPrefsWrapper.SetIntSecure("UMagnet", value);
			}
		}
	}

	public static int UpgradeLevelMissile
	{
		get
		{
			return m_nUpgradeLevelMissileShotFrequency;
		}
		set
		{
			if (m_nUpgradeLevelMissileShotFrequency < value)
			{
				m_nUpgradeLevelMissileShotFrequency = value;
				PlayerPrefsWrapper.SetIntSecure("UMissile", value);
			}
		}
	}

	public static int UpgradeLevelLaser
	{
		get
		{
			return m_nUpgradeLevelLaserEnergy;
		}
		set
		{
			if (m_nUpgradeLevelLaserEnergy < value)
			{
				m_nUpgradeLevelLaserEnergy = value;
				PlayerPrefsWrapper.SetIntSecure("ULaser", value);
			}
		}
	}

	public static int UpgradeLevelEnergyShield
	{
		get
		{
			return m_nUpgradeLevelEnergyShield;
		}
		set
		{
			if (m_nUpgradeLevelEnergyShield < value)
			{
				m_nUpgradeLevelEnergyShield = value;
				PlayerPrefsWrapper.SetIntSecure("UEShield", value);
			}
		}
	}

	public static int UpgradeLevelMegaBomb
	{
		get
		{
			return m_nUpgradeLevelMegaBomb;
		}
		set
		{
			if (m_nUpgradeLevelMegaBomb < value)
			{
				m_nUpgradeLevelMegaBomb = value;
				PlayerPrefsWrapper.SetIntSecure("UMBomb", value);
			}
		}
	}

	/// <summary>
	/// Saves and raises EventNumLaserChanged with the new count only when the count changes. The
	/// mega bomb and energy shield counts work the same way with their own keys and events.
	/// </summary>
	public static int CollectedNumLaser
	{
		get
		{
			return m_nCurrentNumCollectedLaser;
		}
		set
		{
			if (m_nCurrentNumCollectedLaser != value)
			{
				m_nCurrentNumCollectedLaser = value;
				PlayerPrefsWrapper.SetIntSecure("CollectedLaser", value);
				if (EventNumLaserChanged != null)
					EventNumLaserChanged(m_nCurrentNumCollectedLaser);
			}
		}
	}

	public static int CollectedNumMegaBomb
	{
		get
		{
			return m_nCurrentNumCollectedMegaBomb;
		}
		set
		{
			if (m_nCurrentNumCollectedMegaBomb != value)
			{
				m_nCurrentNumCollectedMegaBomb = value;
				PlayerPrefsWrapper.SetIntSecure("CollectedMegaBomb", value);
				if (EventNumMegabombsChanged != null)
					EventNumMegabombsChanged(m_nCurrentNumCollectedMegaBomb);
			}
		}
	}

	public static int CollectedNumEnergyShield
	{
		get
		{
			return m_nCurrentNumCollectedEnergyShield;
		}
		set
		{
			if (m_nCurrentNumCollectedEnergyShield != value)
			{
				m_nCurrentNumCollectedEnergyShield = value;
				PlayerPrefsWrapper.SetIntSecure("CollectedEnergyShield", value);
				if (SaveGame.EventNumEnergyShieldChanged != null)
					SaveGame.EventNumEnergyShieldChanged(m_nCurrentNumCollectedEnergyShield);
			}
		}
	}

	/// <summary>
	/// Saved only on change, with plain SetInt.
	/// </summary>
	public static int StarsSpentInShop
	{
		get
		{
			return m_nStarsSpentInShop;
		}
		set
		{
			if (m_nStarsSpentInShop != value)
			{
				m_nStarsSpentInShop = value;
				PlayerPrefsWrapper.SetInt("StarsSpentInShop", value);
			}
		}
	}

	public static bool IsIntroPlayed
	{
		get
		{
			return m_bIntroPlayed;
		}
		set
		{
			if (value != m_bIntroPlayed)
			{
				m_bIntroPlayed = value;
				PlayerPrefsWrapper.SetIntSecure("PlayedIntro", (value ? 1 : 0));
				// Marking the intro played while the shield upgrade is still 0 sets ShowTutorial
				// to 2; clearing the flag leaves the tutorial mode alone.
				if (value && UpgradeLevelShield == 0)
					ShowTutorial = 2;
			}
		}
	}

	public static int ShowTutorial
	{
		get
		{
			return m_nShowTutorial;
		}
		set
		{
			if (value != m_nShowTutorial)
			{
				m_nShowTutorial = value;
				PlayerPrefsWrapper.SetInt("ShowTutorial", value);

				// Derives two tutorial keys from the mode: 0 gives TutFirstPlay 0 and TutHangar 0,
				// 1 gives 0 and 1, 2 gives 1 and 1, and any other value acts like 0.
				switch (m_nShowTutorial)
				{
					case 0:
						PlayerPrefsWrapper.SetInt("TutFirstPlay", 0);
						PlayerPrefsWrapper.SetInt("TutHangar", 0);
						break;

					case 1:
						PlayerPrefsWrapper.SetInt("TutFirstPlay", 0);
						PlayerPrefsWrapper.SetInt("TutHangar", 1);
						break;

					case 2:
						PlayerPrefsWrapper.SetInt("TutFirstPlay", 1);
						PlayerPrefsWrapper.SetInt("TutHangar", 1);
						break;

					default:
						PlayerPrefsWrapper.SetInt("TutFirstPlay", 0);
						PlayerPrefsWrapper.SetInt("TutHangar", 0);
						break;
				}
			}
		}
	}

	/// <summary>
	/// Empty; calling it only forces the static constructor to run, so saved values load at a
	/// chosen moment.
	/// </summary>
	public static void Init()
	{
	}

	/// <summary>
	/// Fields are set directly, bypassing the setters, so upgrade levels can drop and no change
	/// events fire.
	/// </summary>
	public static void ResetSave()
	{
		m_nCurrentNumCollectedStars 		= 0;
		m_nUpgradeLevelShield 				= 0;
		m_nUpgradeLevelSingleShootFrequency	= 0;
		m_nUpgradeLevelDoubleShotFrequency	= -1;
		m_nUpgradeLevelMissileShotFrequency = -1;
		m_nUpgradeLevelLaserEnergy			= -1;
		m_nUpgradeLevelEnergyShield			= -1;
		m_nUpgradeLevelMagnet				= -1;
		m_nUpgradeLevelMegaBomb				= -1;
		m_nCurrentNumCollectedLaser 		= 0;
		m_nCurrentNumCollectedMegaBomb 		= 0;
		m_nCurrentNumCollectedEnergyShield 	= 0;
		m_nStarsSpentInShop					= 0;
		m_nShowTutorial						= 2;


		// Read before DeleteAll wipes every key and written back afterwards, so a reset keeps
		// them; ShowNightmareUnlocked defaults to 1 when absent.
		int nDGCSending 	 				= PlayerPrefsWrapper.GetInt("DGC_SNoti", 0);
		int nPushAllowed 	 				= PlayerPrefsWrapper.GetInt("PushAllowed", 0); 
		int nShowNightmare					= PlayerPrefsWrapper.GetInt("ShowNightmareUnlocked", 1);
		PlayerPrefs.DeleteAll();

		// Keys not rewritten here, such as stars and upgrades, are absent afterwards and load as
		// their defaults on the next start.
		PlayerPrefsWrapper.SetInt("ShowTutorial", m_nShowTutorial);
		PlayerPrefsWrapper.SetInt("Stage1Status", 2);
		PlayerPrefsWrapper.SetIntSecure("PlayedIntro", 1);
		PlayerPrefsWrapper.SetInt("ShowStageSelector", 1);
		PlayerPrefsWrapper.SetInt("DGC_SNoti", nDGCSending);
		PlayerPrefsWrapper.SetInt("PushAllowed", nPushAllowed);
		PlayerPrefs.SetInt("BtnCloudPressed", 1);
		PlayerPrefsWrapper.SetInt("ShowNightmareUnlocked", nShowNightmare);
	}

	public static event System.Action<int> EventNumMegabombsChanged;
	public static event System.Action<int> EventNumEnergyShieldChanged;
	public static event System.Action<int> EventNumLaserChanged;

	public static event System.Action EventInAppUnlocked;

	private static bool 	m_bIntroPlayed;
	private static int 		m_nCurrentNumCollectedStars;
	private static int		m_nUpgradeLevelShield;
	private static int 		m_nUpgradeLevelSingleShootFrequency;
	private static int		m_nUpgradeLevelDoubleShotFrequency;
	private static int		m_nUpgradeLevelMissileShotFrequency;
	private static int		m_nUpgradeLevelLaserEnergy;
	private static int		m_nUpgradeLevelEnergyShield;
	private static int 		m_nUpgradeLevelMagnet;
	private static int 		m_nUpgradeLevelMegaBomb;
	private static int 		m_nCurrentNumCollectedLaser;
	private static int 		m_nCurrentNumCollectedMegaBomb;
	private static int		m_nCurrentNumCollectedEnergyShield;
	private static int		m_nStarsSpentInShop;
	// 0: nie pokazuj, 1: pokaż tutka w hangarze, jeśli nie grano, 2: pokaż pierwszy raz grając
	private static int		m_nShowTutorial;
}
