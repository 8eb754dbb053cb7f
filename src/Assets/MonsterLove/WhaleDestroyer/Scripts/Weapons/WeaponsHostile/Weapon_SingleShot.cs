/*
 * Player gun that fires one bullet per call, along the emitter's heading or a fixed reversed one,
 * with the bullet sized by its prefab entry. SetLevel picks the prefab and blends speed, damage
 * and fire interval from the level entries. UpdateFireRateLevel then shortens the interval by
 * fire-rate upgrades and refreshes m_fUpgradeProb from the curve.
 */
using UnityEngine;
using System.Collections.Generic;					// Since we'll be using lists


public class Weapon_SingleShot : WeaponPlayer 
{
	// Creation data for each weapon dependent god
	[System.Serializable]
	public class WeaponLevel_SingleShot : WeaponLevel
	{
		public float	_FireRate;		// how frequent bullements will be fired - in seconds
		public float	_Speed;			// Bullet speed
	}
	
	public WeaponLevel_SingleShot[] _WeaponLevels;
	public AnimationCurve _UpgradeProbabilityCurve;
    public float[] _UpgradeProbability;

    private int m_nUpgradeProbabilityLevels = 10; // upgrade probability lvl controller. Percentage level can be described as lvl/nUpgradeProbabilityLevels
    private float m_fScale = 1.0f;
    /// <summary>
    /// Cached bullet velocity, rebuilt by SetLevel.
    /// </summary>
    Vector3 m_vSpeed = Vector3.forward;

    // Current Weapon data that sums every level data from WeaponLevel items and it's veriations production
	private WeaponLevel_SingleShot CurrentWeaponLevel
	{
		get { return (WeaponLevel_SingleShot)m_CurrentWeaponLevel;}
	}
	
	protected override void Awake()
	{
		base.Awake();
		m_CurrentWeaponLevel = new WeaponLevel_SingleShot();
	}

	public override void Fire()
	{
		base.Fire();
        Quaternion r = m_COTransform.rotation;
        if (!inheritRotation)
        {
            r = Quaternion.Euler(0.0f, 180.0f, 0.0f);
        }
		Bullet coBullet = CreateBullet(m_COTransform.position, r * m_vSpeed);
		
		if (coBullet != null)
		{
			GameStatistics.BulletsFired++;
			coBullet.useStats = true;

            // Scale comes from the prefab entry's _Size.
            BulletScaleAnimation coBSA = coBullet.GetComponent<BulletScaleAnimation>();
			if (coBSA != null)
			{
                coBSA.Scale = m_fScale;
			}
		}
	}

    //! \brief Set collectable item and bullet item level
    //!
    //! \param level Weapon level index
    public override void SetLevel(int level)
	{
		// Without level entries, nothing changes.
		if(_WeaponLevels.Length > 0)
		{
		
			m_nMaxWeaponLevel = UpgradeManager._MaxUpgradeSingleShotLvl;
			base.SetLevel(level);
			
			float t = m_nCurrentWeaponUpgradeT;	// interval between current and the best weapon value
			
			// The prefab index is clamped into the base entry's array range before use.
			WeaponLevel_SingleShot BaseWeaponLevel = _WeaponLevels[m_nBaseWeaponLevelIdx];

			// bug catcher
			int idx_prefab = Mathf.Clamp(m_nSelectedPrefabIdx,0,BaseWeaponLevel._Prefabs.Length-1);

			WeaponBullet BaseWeaponBullet = BaseWeaponLevel._Prefabs[idx_prefab];
			m_coBulletPrefab = BaseWeaponBullet._Prefab;
            m_fScale = BaseWeaponBullet._Size;

			WeaponLevel_SingleShot CurrentWL = _WeaponLevels[m_nCurrentWeaponLevelIdx];
			WeaponLevel_SingleShot NextWL = _WeaponLevels[m_nNextWeaponLevelIdx];

			CurrentWeaponLevel._Damage = Mathf.Lerp(CurrentWL._Damage, NextWL._Damage, t);
			CurrentWeaponLevel._FireRate = Mathf.Lerp(CurrentWL._FireRate, NextWL._FireRate, t);
			CurrentWeaponLevel._Speed = Mathf.Lerp(CurrentWL._Speed, NextWL._Speed, t);
            // The velocity vector is cached here, so Fire only has to rotate it.
            m_vSpeed = Vector3.forward * CurrentWeaponLevel._Speed;

			// Base interval, replaced right away by the upgraded one.
			m_fFireRate = CurrentWeaponLevel._FireRate;
            UpdateFireRateLevel();
		}
	}

    protected override int GetMaxLevel()
	{
		return _WeaponLevels.Length;
	}

    protected override void UpdateFireRateLevel()
    {
        // The interval factor falls linearly from 1 toward 1/multiplier over ten steps. Example:
        // multiplier 2 and upgrade level 4 give lvl 5, t 0.5 and factor 0.75, so 0.2 s becomes
        // 0.15 s; at lvl 10 the factor is 0.5.
        float mult = 1.0f / TSingleton<GlobalGameData>.singleton._UpgradedFireRateMultipier;
        int lvl = Mathf.Clamp(FireRateUpgradeLevel + 1, 0, 10);
        float t = (float)lvl / 10.0f;
        float factor = 1.0f - (1.0f - mult) * t;

        m_fFireRate = CurrentWeaponLevel._FireRate * factor;

        UpgradeFireRateProb();
    }

    protected override void UpgradeFireRateProb()
    {
        // Spawned power-ups count toward the level too. Example: upgrade level 2 with 3 spawned
        // gives 6, so the curve is read at 0.6; a level of 10 gives 0.
        int lvl = Mathf.Clamp(FireRateUpgradeLevel + 1 + m_nSpawnedPowerups, 0, m_nUpgradeProbabilityLevels);

        if (m_nUpgradeProbabilityLevels > 0 && lvl <= m_nUpgradeProbabilityLevels - 1)
        {
            float t = (float)(lvl) / m_nUpgradeProbabilityLevels;
            m_fUpgradeProb = _UpgradeProbabilityCurve.Evaluate(t);
        }
        else
            m_fUpgradeProb = 0.0f;
    }

    [ContextMenu("Build Upgrade Probability Curve")]
    void BuildUpgrProbCurve()
    {
        if (_UpgradeProbability != null && _UpgradeProbability.Length > 0)
        {
            // Keys start at 0 and step by 1/count, so the last key sits below 1.
            float step = 1.0f / _UpgradeProbability.Length;
            _UpgradeProbabilityCurve.keys = new Keyframe[0];
            for (int lvl = 0; lvl < _UpgradeProbability.Length; lvl++ )
                _UpgradeProbabilityCurve.AddKey(step*lvl, _UpgradeProbability[lvl]);
        }
    }
}
