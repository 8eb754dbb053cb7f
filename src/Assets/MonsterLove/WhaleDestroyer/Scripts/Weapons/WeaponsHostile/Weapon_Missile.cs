using UnityEngine;
using System.Collections.Generic;

public class Weapon_Missile : WeaponPlayer
{
	[System.Serializable]
	public class WeaponLevel_Missile : WeaponLevel
	{
		public float	_FireRate;				// how frequent missiles will be fired - in seconds
		public float	_StartSpeed;			// missile fire speed
		public float	_EndSpeed;				// missile return back speed
		public float	_AngularSpeedDelta = 2;	// missile speed change rate
		public float	_AngularSpeedMax = 9;	// maximum angular speed
		public float	_FireAngle = 45;		// fire angle on both sides of missile launcher
	}
	
	public WeaponLevel_Missile[] _WeaponLevels;
	
	// runtime
	private bool m_bLeftSide;		// missiles are launched from different position, so we need to keep eye on left-right position switch
	private bool m_bBothSides;		// this upgrade can fire from both sides

	// Current Weapon data that sums every level data from WeaponLevel items and it's vevirons production
	private WeaponLevel_Missile CurrentWeaponLevel
	{
		get { return (WeaponLevel_Missile)m_CurrentWeaponLevel;}
	}
	
	protected override void Awake()
	{
		base.Awake();
		m_CurrentWeaponLevel = new WeaponLevel_Missile();
	}
	
	public override void Fire()
	{
		base.Fire();
		
		float fDeltaX = CurrentWeaponLevel._FireAngle;
		Quaternion rot = m_COTransform.rotation;
        if (!inheritRotation)
        {
            rot = Quaternion.Euler(0.0f, 180.0f, 0.0f);
        }

		//when bought, can fire missiles in both directions, otherwise every step one direction, second, other direction...
		if(m_bBothSides)
		{
			FireMissile(Quaternion.Euler(0.0f, -fDeltaX, 0.0f) * rot);
			FireMissile(Quaternion.Euler(0.0f, +fDeltaX, 0.0f) * rot);
		}
		else
		{
			if(m_bLeftSide)
				FireMissile(Quaternion.Euler(0.0f, -fDeltaX, 0.0f) * rot);
			else
                FireMissile(Quaternion.Euler(0.0f, +fDeltaX, 0.0f) * rot);
			m_bLeftSide = !m_bLeftSide;
		}
	}


	private void FireMissile(Quaternion qRotation)
	{
		BulletMissile coBullet = (BulletMissile)CreateBullet(m_COTransform.position, qRotation * (Vector3.forward * CurrentWeaponLevel._StartSpeed));
		
		if(coBullet != null)
		{
			GameStatistics.MissilesFired++;
			coBullet.startSpeed = CurrentWeaponLevel._StartSpeed;
			coBullet.endSpeed = CurrentWeaponLevel._EndSpeed;
			coBullet.deltaDRot = coBullet.returnDRot = CurrentWeaponLevel._AngularSpeedDelta;
			coBullet.maxDRot = CurrentWeaponLevel._AngularSpeedMax;
		}
	}


	
	protected override bool TargetFound()
	{
		bool bFound = false;
		
		List<Enemy> _EnemyArray = Stage.singleton.GetEnemyUnitsList();

		foreach(Enemy enemy in _EnemyArray)
		{
            if (enemy != null && enemy.isVisible && enemy.lockByMissiles)
			{
				bFound = true;
				break;
			}
		}
		
		return bFound;
	}

	//! \brief Set collectable item and bullet item level
	//!
	//! \param level Weapon level index
	public override void SetLevel(int level)
	{
		if(_WeaponLevels.Length > 0)
		{
			m_bBothSides = level > 30;
			float scale = m_bBothSides ? 0.5f : 1.0f;

			m_nMaxWeaponLevel = UpgradeManager._MaxUpgradeMissileLvl;
			base.SetLevel(level);
			float t = m_nCurrentWeaponUpgradeT;
			
			WeaponLevel_Missile BaseWeaponLevel = _WeaponLevels[m_nBaseWeaponLevelIdx];
			WeaponBullet BaseWeaponBullet = BaseWeaponLevel._Prefabs[m_nSelectedPrefabIdx];
			m_coBulletPrefab = BaseWeaponBullet._Prefab;
			
			WeaponLevel_Missile CurrentWL = _WeaponLevels[m_nCurrentWeaponLevelIdx];
			WeaponLevel_Missile NextWL = _WeaponLevels[m_nNextWeaponLevelIdx];
			CurrentWeaponLevel._Damage = Mathf.Lerp(CurrentWL._Damage, NextWL._Damage, t) * scale;		//when bought, half missiles on both revolver sides, otherwise 100%
			CurrentWeaponLevel._FireRate = Mathf.Lerp(CurrentWL._FireRate, NextWL._FireRate, t);
			CurrentWeaponLevel._StartSpeed = Mathf.Lerp(CurrentWL._StartSpeed, NextWL._StartSpeed, t);
			CurrentWeaponLevel._EndSpeed = Mathf.Lerp(CurrentWL._EndSpeed, NextWL._EndSpeed, t);
			CurrentWeaponLevel._AngularSpeedDelta = Mathf.Lerp(CurrentWL._AngularSpeedDelta, NextWL._AngularSpeedDelta, t);
			CurrentWeaponLevel._AngularSpeedMax = Mathf.Lerp(CurrentWL._AngularSpeedMax, NextWL._AngularSpeedMax, t);
			CurrentWeaponLevel._FireAngle = CurrentWL._FireAngle;

            m_fFireRate = CurrentWeaponLevel._FireRate * TSingleton<CardsManager>.singleton.MissileFrequencyModificator;
		}
	}
	
	protected override int GetMaxLevel()
	{
		return _WeaponLevels.Length;
	}
} //class Weapon_Missile
