/*
 * Runs the base for player weapons. It fires whenever the fire timer reaches the rate and
 * TargetFound allows it, and it counts each shot in the stage statistics. SetLevel turns one flat
 * upgrade level into a level branch index, the next branch index, a step within the branch, and a
 * step fraction; subclasses use these to choose a prefab and blend stats. It also counts the live
 * bonuses mapped to its weapon type, through Bonus events subscribed in Start and removed in
 * OnDestroy. isMaxUpgrade combines that count with the fire-rate level.
 */
using UnityEngine;

public class WeaponPlayer : Weapon
{
	#region Classes
	[System.Serializable]
	public class WeaponBullet
	{
		public Bullet _Prefab;
        /// <summary>
        /// Weapon_DoubleShot applies this as the scale of the bullets it spawns.
        /// </summary>
        public float _Size = 1.0f;
    }
    [System.Serializable]
    public class WeaponLevel
    {
        /// <summary>
        /// Indexed by m_nSelectedPrefabIdx, so a branch needs at least _MaxUpgradeVal entries.
        /// </summary>
        public WeaponBullet[] _Prefabs;
        public float _Damage = 10.0f;
	}
	#endregion
	
	public eWeaponType type;

	/// <summary>
	/// -1 means no fire-rate upgrade yet; every set goes through the property, which calls the
	/// UpdateFireRateLevel hook.
	/// </summary>
	int m_nFireRateUpgradeLevel = -1;
	/// <summary>
	/// Upper clamp for SetLevel; Weapon_DoubleShot overwrites it before each SetLevel.
	/// </summary>
	protected int m_nMaxWeaponLevel = 30;

	/// <summary>
	/// GetBulletDamage reads this, so a subclass must assign it, as Weapon_DoubleShot does in
	/// Awake.
	/// </summary>
	protected WeaponLevel m_CurrentWeaponLevel;
	protected int m_nCurrentWeaponLevelIdx;
	protected int m_nNextWeaponLevelIdx;
	protected int m_nBaseWeaponLevelIdx;
	protected int m_nSelectedPrefabIdx;
	
	protected int m_nCurrentWeaponUpgradeIdx;
	protected float m_nCurrentWeaponUpgradeT;
	protected float m_nCurrentWeaponUpgradeMinMaxT;

	public int FireRateUpgradeLevel { get { return m_nFireRateUpgradeLevel; } set { m_nFireRateUpgradeLevel = value; UpdateFireRateLevel(); } }

	/// <summary>
	/// Bonuses of this weapon's type that have been created but not yet destroyed.
	/// </summary>
	protected int			m_nSpawnedPowerups;
	protected float			m_fUpgradeProb = 0.5f;
	private float			m_fUpgradeProbIncrement = 0.0f;

	[HideInInspector] public Player _Player;

	protected override void Start()
	{
		base.Start();
		Bonus.EventCreated += EvBonusCreated;
        Bonus.EventDestroyed += EvBonusDestroyed;
	}
    protected override void OnDestroy()
    {
		base.OnDestroy();
		Bonus.EventCreated -= EvBonusCreated;
		Bonus.EventDestroyed -= EvBonusDestroyed;
	}

	// Update is called once per frame
	protected override void LateUpdate ()
	{		
		m_fFireTime += Time.deltaTime;
		// While TargetFound is false the timer keeps growing, so the weapon fires on the first
		// frame a target appears.
		if (m_fFireTime >= m_fFireRate && TargetFound())
		{
			m_fFireTime = 0.0f;
			Fire();
			OnFire();
		}
	}
	public override void Fire()
	{
		base.Fire();
		TSingleton<Stage>.singleton._Stats_ShotsFired++;
	}
	protected virtual bool TargetFound()
	{
		return true;
	}
	public virtual void SetLevel(int level)
	{
		var maxVal=TSingleton<GlobalGameData>.singleton._MaxUpgradeVal;
		var maxIdx = GetMaxLevel()-1;
		level = Mathf.Clamp(level, -1, m_nMaxWeaponLevel);
		
		if(level>=0)
		{
			// Example with _MaxUpgradeVal 5 and level 7: branch 1, step 2, fraction 0.4, prefab
			// index (7%5)-1 = 1, prefab fraction 1/4. Level 10 gives branch 2, step 0 and prefab
			// index -1, which wraps to 4 (fraction 4/4). Base branch drops to 1, so the last
			// prefab of branch 1 is shown with branch 2 stats.
			m_nCurrentWeaponLevelIdx 	= level/maxVal;
			m_nNextWeaponLevelIdx 		= Mathf.Clamp(m_nCurrentWeaponLevelIdx+1, 0, maxIdx);
			m_nCurrentWeaponUpgradeIdx 	= level % maxVal;
			m_nCurrentWeaponUpgradeT 	= (float)m_nCurrentWeaponUpgradeIdx/(float)maxVal;
			if(level<TSingleton<GlobalGameData>.singleton._MaxUpgradeVal){
				m_nSelectedPrefabIdx       = level;
				m_nCurrentWeaponUpgradeMinMaxT = (float)level/(float)TSingleton<GlobalGameData>.singleton._MaxUpgradeVal;
			}
			else	{
				int selectedIdx = (level % TSingleton<GlobalGameData>.singleton._MaxUpgradeVal) - 1;
				if(selectedIdx<0)
					selectedIdx = TSingleton<GlobalGameData>.singleton._MaxUpgradeVal - 1;
				m_nSelectedPrefabIdx       = selectedIdx;
				m_nCurrentWeaponUpgradeMinMaxT = (float)(selectedIdx)/(float)(TSingleton<GlobalGameData>.singleton._MaxUpgradeVal-1);
			}
			m_nBaseWeaponLevelIdx = m_nCurrentWeaponLevelIdx;
			if(level%TSingleton<GlobalGameData>.singleton._MaxUpgradeVal==0 && level>=TSingleton<GlobalGameData>.singleton._MaxUpgradeVal)
				m_nBaseWeaponLevelIdx--;
		}
		else	{
			m_nCurrentWeaponUpgradeIdx  = -1;
			m_nCurrentWeaponUpgradeIdx  = 0;
			m_nNextWeaponLevelIdx     	= 0;
		}
	}
	private void UpgradeWeapon()
	{
		// Rebuilds the flat level from branch and step, e.g. branch 1 and step 2 with max 5 give
		// 7, and applies 8.
		var lvl = m_nCurrentWeaponLevelIdx * TSingleton<GlobalGameData>.singleton._MaxUpgradeVal + m_nCurrentWeaponUpgradeIdx;
		SetLevel(++lvl);
	}
	protected virtual int GetMaxLevel()
	{
		return 0;
	}
	protected virtual void UpdateFireRateLevel()
	{
	}
	protected virtual void UpgradeFireRateProb()
	{
	}
	public void UpgradeFireRate()
	{
		// Caps at _MaxUpgradeVal-1, e.g. 4 when the max is 5.
		FireRateUpgradeLevel = Mathf.Min(FireRateUpgradeLevel + 1, TSingleton<GlobalGameData>.singleton._MaxUpgradeVal-1);
	}
	
	public void incrementUpgradeProbability()
	{
		// Increments accumulate until resetUpgradeProbability, and getUpgradeProbability adds them
		// to the base chance.
		m_fUpgradeProbIncrement += TSingleton<GlobalGameData>.singleton._FireRateUpgradeProbabilityIncrement;
	}
	public void resetUpgradeProbability()
	{
		m_fUpgradeProbIncrement = 0.0f;
	}
	public virtual float getUpgradeProbability()
	{
		return this.m_fUpgradeProb + m_fUpgradeProbIncrement;
	}

	public bool isMaxUpgrade()
	{
		// Spawned but uncollected powerups count as pending upgrades, e.g. max 5, level 2 and 2
		// powerups out give 4 >= 4, which is true.
		return FireRateUpgradeLevel + m_nSpawnedPowerups >= TSingleton<GlobalGameData>.singleton._MaxUpgradeVal-1;
	}

	public void setPower(float new_power)
	{
		if (new_power >= 0.0f)
		{
			// Maps a 0..1 power to a level; RoundToInt rounds halves to even, so 0.5×5 = 2.5 gives
			// 2. Negative power is ignored.
			int lvl = Mathf.RoundToInt(new_power*TSingleton<GlobalGameData>.singleton._MaxUpgradeVal);
			SetLevel(lvl);
		}
	}
	public override bool IsPlayerWeapon()
	{
		return true;
	}
	public override float GetBulletDamage()
	{
		return m_CurrentWeaponLevel._Damage;
	}

	protected void SetBulletPrefab(Bullet coBullet, Bullet coBulletLowQuality)
	{
		m_coBulletPrefab = coBullet;

		// The low-quality prefab is used only if it exists and the selected quality setting asks
		// for low-quality bullets.
		if(coBulletLowQuality != null && QualityManager._Selected != null
		 && QualityManager._Selected._LowQualityBullets)
		{
			m_coBulletPrefab = coBulletLowQuality;
		}
	}

	private void EvBonusCreated(Bonus bonus)
	{
		// Only bonus types that map to this weapon's type count; each change reruns the
		// UpgradeFireRateProb hook.
		if(BonusManager.singleton.bonus2weapon.ContainsKey(bonus.Type) && this.type==BonusManager.singleton.bonus2weapon[bonus.Type])
		{
			m_nSpawnedPowerups++;
			UpgradeFireRateProb();
		}
	}
	private void EvBonusDestroyed(Bonus bonus)
	{
		if(BonusManager.singleton.bonus2weapon.ContainsKey(bonus.Type) && this.type==BonusManager.singleton.bonus2weapon[bonus.Type])
		{
			m_nSpawnedPowerups--;
			UpgradeFireRateProb();
		}
	}
}
