/*
 * Player laser driven by a shared energy stock, where each unit of energy buys one second of beam.
 * Fire spends a unit and turns the beam on. While the button stays held, LateUpdate spends another
 * unit each time the current one runs out. Once the button is released or the stock is empty, the
 * beam runs to the end of its current unit and Stop turns it off. Button events are hooked only
 * once the game starts and are unhooked when it ends, and the stock is mirrored, rounded, into the
 * save data.
 */
using UnityEngine;

public class Weapon_Laser : WeaponPlayer
{
	// Creation data for each weapon dependent god
	[System.Serializable]
	public class WeaponLevel_Laser : WeaponLevel
	{
		public float	_MaxEnergy	;	// maximum amount of energy the laser can fire
	}
	
	public WeaponLevel_Laser[] _WeaponLevels;
	public AnimationCurve _UpgradeProbabilityCurve;
    public float[] _UpgradeProbability;

	public float _MaxEnergy = 3.0f;	// maximum amount of energy the laser can fire

	/// <summary>
	/// Static, so the stock is shared by every laser instance.
	/// </summary>
	private static float m_fTotalEnergy = 0;// sum of collected total engagy

	private float m_fDeltaEnergy = 1.0f;	// added energy when new icon is collected
	
	private bool m_bIsFiring;			// is fire button pressed?
	/// <summary>
	/// Seconds of beam left from the unit currently being spent.
	/// </summary>
	private float m_fCurrentEnergy;		// energy used for current shot in this time

	private BulletLaser m_COLaser;
	private bool m_bIsEquiped;			// has Laser weapon collected?

	public static event System.Action<Weapon_Laser> EventLaserStarted;
	public static event System.Action<Weapon_Laser> EventLaserStopped;
	public static event System.Action<Weapon_Laser> EventLaserReused;




	// Properties
	public float TotalEnergy
	{
		get { return m_fTotalEnergy;}
		set { m_fTotalEnergy = value;}
	}
	public float energyPercent
	{
		// Counts the unit in use too; for example, stock 2 with 0.5 left in use and a max of 3
		// gives 0.83.
		get {return Mathf.Clamp01( (m_fTotalEnergy+m_fCurrentEnergy) /_MaxEnergy );}
		set {m_fTotalEnergy = Mathf.Clamp01(value) * _MaxEnergy;}
	}
	
	public bool IsFiring
	{
		// Stays true after release until the unit in use is spent.
		get { return m_bIsFiring || m_fCurrentEnergy > 0.0f;}
	}
	
	public bool HaveEnergy
	{
		get { return m_fTotalEnergy > 0.0f;}
	}


	// Current Weapon data that sums every level data from WeaponLevel items and it's vevirons production
	private WeaponLevel_Laser CurrentWeaponLevel
	{
		get { return (WeaponLevel_Laser)m_CurrentWeaponLevel;}
	}

	// Events controllers
	public event System.Action EventFireStarted;
	public event System.Action EventFireStopped;

	protected override void Awake()
	{
		base.Awake();
		m_bIsEquiped = SaveGame.UpgradeLevelLaser >= 0;
		
		m_CurrentWeaponLevel = new WeaponLevel_Laser();
		
		SetLevel(0);

        Stage.EventStartGame += EvStartGame;
        BonusLaser.EventLaserCollected += EvCollectedBonusLaser;

		// In editor, this event may have already run.
		// This is caused by the power ups having checkboxes in the editor that can cause the component
		// to awake after the start.
		// So we run this code here in case our start has already occured.
		if(TSingleton<Stage>.IsSingletonCreated && TSingleton<Stage>.singleton.isStarted())
			EvStartGame();
	}

    protected override void OnDestroy()
    {
        Stage.EventStartGame -= EvStartGame;
        BonusLaser.EventLaserCollected -= EvCollectedBonusLaser;

		DialogGamePanel.EventBtnLaserPressed -= EvBtnLaserPressed;
        DialogGamePanel.EventBtnLaserUp -= EvBtnLaserUp;

		base.OnDestroy();
    }

	protected override void LateUpdate()
	{
		if(IsFiring)
		{
			m_fCurrentEnergy -= Time.deltaTime;
			// Example: with stock 3 and the button held for 2.5 s, Fire spends one unit and
			// another is spent at 1 s. On release 0.5 s remains, and at 3 s Stop runs with 1 unit
			// left.
			if(m_fCurrentEnergy <= 0.0f)
			{
				if(HaveEnergy && m_bIsFiring)
				{
					m_fCurrentEnergy += m_fDeltaEnergy;
					m_fTotalEnergy = Mathf.Clamp(m_fTotalEnergy - m_fDeltaEnergy, 0.0f, _MaxEnergy);
					SaveGame.CollectedNumLaser = Mathf.RoundToInt(m_fTotalEnergy);
					GameStatistics.LaserFired++;

					if(EventLaserReused != null)
						EventLaserReused(this);
				}
				else
				{
					Stop();
				}
			}
		}
		
		// The beam follows the emitter each frame while it is active.
		if(m_COLaser && m_COLaser.gameObject.activeSelf)
		{
			m_COLaser.Position = m_COTransform.position;
			m_COLaser.Rotation = m_COTransform.rotation;
		}
	}
	
	public override void Fire()
	{
		if(!m_bIsFiring && HaveEnergy && m_fCurrentEnergy <= 0.0f)		//do not interrupt current fire
		{
			// The audio source that the empty branch plays is silenced while the beam fires.
			audio.enabled = false;
			base.Fire();
			m_bIsFiring = true;
			m_COLaser.Position = m_COTransform.position;
			m_COLaser.Rotation = m_COTransform.rotation;
			m_COLaser.TurnOn();
				
			m_fCurrentEnergy = m_fDeltaEnergy;
			m_fTotalEnergy = Mathf.Clamp(m_fTotalEnergy - m_fDeltaEnergy, 0.0f, _MaxEnergy);
			SaveGame.CollectedNumLaser = Mathf.RoundToInt(m_fTotalEnergy);
			GameStatistics.LaserFired++;

			if(EventFireStarted != null)
				EventFireStarted();

			if(EventLaserStarted != null)
				EventLaserStarted(this);
		}
		else if(m_fCurrentEnergy > 0.0f)		//current discharging cycle not ended.. continue
		{
			// Pressing again mid-unit just re-arms the hold, so the next unit is chained.
			m_bIsFiring = true;
		}
		else if(!m_bIsFiring && !HaveEnergy && m_bIsEquiped)
		{
			// Equipped but out of energy: plays audible empty feedback.
			audio.enabled = true;
			audio.Play();
		}
	}


	//! \brief Set collectable item and bullet item level
	//!
	//! \param level Weapon level index
	public override void SetLevel(int level)
	{
		m_nMaxWeaponLevel = UpgradeManager._MaxUpgradeLaserLvl;
		base.SetLevel(level);
		
		float t = m_nCurrentWeaponUpgradeT;
		
		WeaponLevel_Laser BaseWeaponLevel = _WeaponLevels[m_nBaseWeaponLevelIdx];
		WeaponBullet BaseWeaponBullet = BaseWeaponLevel._Prefabs[m_nSelectedPrefabIdx];
		m_coBulletPrefab = BaseWeaponBullet._Prefab;
		
		WeaponLevel_Laser CurrentWL = _WeaponLevels[m_nCurrentWeaponLevelIdx];
		WeaponLevel_Laser NextWL = _WeaponLevels[m_nNextWeaponLevelIdx];
		// Stats are blended between the current and next level entries by the upgrade fraction t.
		// InstantiateLaser then rebuilds the beam so it picks up the new prefab and damage.
		CurrentWeaponLevel._Damage = Mathf.Lerp(CurrentWL._Damage, NextWL._Damage, t);
		CurrentWeaponLevel._MaxEnergy = Mathf.Lerp(CurrentWL._MaxEnergy, NextWL._MaxEnergy, t);
		
		InstantiateLaser();
	}


	protected override int GetMaxLevel()
	{
		return _WeaponLevels.Length;
	}
	
	public void Stop()
	{
		m_bIsFiring = false;
		if(m_COLaser != null)
		{
			m_COLaser.TurnOff();
		}
		
		m_fCurrentEnergy = 0.0f;
		if(EventFireStopped != null)
			EventFireStopped();

		if(EventLaserStopped != null)
			EventLaserStopped(this);
	}
	
	void EvBtnLaserPressed(int nTouchID, Player player)
	{
		if(_Player == player)
		{
			Fire();
			OnFire();
		}
	}
	
	void EvBtnLaserUp(Player player)
	{
		if(_Player == player)
			m_bIsFiring = false;
	}
	
	void EvStartGame()
	{
        if (SaveGame.CollectedNumLaser > 0)
            m_fTotalEnergy = SaveGame.CollectedNumLaser;
        InstantiateLaser();
        // Button handlers are added only here, so input is ignored before the game starts.
        DialogGamePanel.EventBtnLaserPressed += EvBtnLaserPressed;
        DialogGamePanel.EventBtnLaserUp += EvBtnLaserUp;
	}
	
	protected override void EvGameCompleted()
	{
		DialogGamePanel.EventBtnLaserPressed -= EvBtnLaserPressed;
		DialogGamePanel.EventBtnLaserUp -= EvBtnLaserUp;
		m_fTotalEnergy = 0.0f;
		// Game completion stops only a held beam, while game over below also stops a beam still
		// running out its unit; both clear the stock.
		if(m_bIsFiring)
			Stop();
	}
	
	protected override void EvGameOver()
	{
		DialogGamePanel.EventBtnLaserPressed -= EvBtnLaserPressed;
		DialogGamePanel.EventBtnLaserUp -= EvBtnLaserUp;
		m_fTotalEnergy = 0.0f;
		if(IsFiring)
			Stop();
	}

	void EvCollectedBonusLaser(BonusLaser coLaser, Player coPlayer)
	{
		if(_Player == coPlayer)
		{
			// player must have the laser
			if (Player.singleton.EquippedLaser() && energyPercent < 1.0f)
			{
				m_fTotalEnergy = Mathf.Clamp(m_fTotalEnergy + m_fDeltaEnergy, 0.0f, _MaxEnergy);
				SaveGame.CollectedNumLaser = Mathf.RoundToInt(m_fTotalEnergy);
			}
		}
	}

	private void InstantiateLaser()
	{
		// A new instance is made when the held reference differs from the prefab, and it replaces
		// the old one.
		if(m_COLaser != m_coBulletPrefab)
		{
			if(m_COLaser != null)
				Destroy(m_COLaser.gameObject);
			
			m_COLaser = (BulletLaser)Instantiate(m_coBulletPrefab, Vector3.zero, Quaternion.identity);
		}

		if(m_COLaser)
		{
			m_COLaser.projectedByPlayer = IsPlayerWeapon();
			m_COLaser.transform.rotation = m_COTransform.rotation;
			m_COLaser.Damage = m_CurrentWeaponLevel._Damage;
			// The instance is configured with the current damage and left inactive.
			m_COLaser.gameObject.SetActive(false);
		}
	}
	
	public void DebugLaser()
	{
		EvBtnLaserPressed(0, Player.singleton);
	}
	
	/// <summary>
	/// Calls to this method are compiled only in editor builds.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	void DebugUpdate()
	{
		if(Input.GetKeyDown(KeyCode.Alpha4))
		{
			EvCollectedBonusLaser(null, Player.singleton);
		}
	}

    [ContextMenu("Build Upgrade Probability Curve")]
    void BuildUpgrProbCurve()
    {
        if (_UpgradeProbability != null && _UpgradeProbability.Length > 0)
        {
            // Keys are spaced evenly from 0; for example, four values land at 0, 0.25, 0.5 and
            // 0.75.
            float step = 1.0f / _UpgradeProbability.Length;
            _UpgradeProbabilityCurve.keys = new Keyframe[0];
            for (int lvl = 0; lvl < _UpgradeProbability.Length; lvl++)
                _UpgradeProbabilityCurve.AddKey(step * lvl, _UpgradeProbability[lvl]);
        }
    }
} //class Weapon_Laser
