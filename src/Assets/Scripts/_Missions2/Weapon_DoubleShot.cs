/*
 * Fires two parallel bullets, one on each side of the muzzle, each scaled by the current prefab
 * size. SetLevel runs the base level maths and then takes the prefab and size from the base
 * branch. It then lerps damage, fire rate, speed and offset between the current and next branch by
 * the step fraction, and pushes speed and rate into the firing fields.
 */
using System;
using UnityEngine;

public class Weapon_DoubleShot : WeaponPlayer
{

	#region Classes
	[Serializable]
	public class WeaponLevel_DobleShot : WeaponPlayer.WeaponLevel
	{
		public float _FireRate;
		public float _Speed;
		
		public WeaponPlayer.WeaponBullet[] _SideBulletPrefabs;
		public float _SideBulletDamage;
		public float	_SideBulletFireRate;
		public float	_SideBulletSpeed;
		
		public float	_Offset = 0.1f;
		public float	_SideBulletOffset = 0.1f;
		public float	_SideBulletAngle = 15.0f;
	}
	#endregion

	public WeaponLevel_DobleShot[] _WeaponLevels;
	
	private WeaponLevel_DobleShot CurrentWeaponLevel		{ get { return (WeaponLevel_DobleShot)m_CurrentWeaponLevel; } }
	
	private Vector3				 m_vSpeed = Vector3.forward;

	private float		m_fScale = 1.0f;
	
	protected override void Awake()
	{
		base.Awake();

        // Gives CurrentWeaponLevel's cast a real object and gives GetBulletDamage something to
        // read before the first SetLevel.
        m_CurrentWeaponLevel = new WeaponLevel_DobleShot();
	}
	
	// Update is called once per frame
	protected override void LateUpdate ()
	{
		base.LateUpdate();
	}
	public override void Fire()
	{
		base.Fire();
		
		Quaternion q = m_COTransform.rotation;
		// Without inherited rotation the bullets always face a fixed 180° yaw.
		if(!inheritRotation)	q = Quaternion.Euler(0,180.0f,0);
		
		// The two bullets spawn at plus and minus this offset along the firing frame's right axis.
		Vector3 vOffset = q * Vector3.right * CurrentWeaponLevel._Offset;
		Vector3 vSpeed = q * m_vSpeed;
		
		var bullet = CreateBullet(m_COTransform.position + vOffset, vSpeed, m_coBulletPrefab);
		if (bullet != null){		
			var anim = bullet.GetComponent<BulletScaleAnimation>();
			if (anim != null)
				anim.Scale = m_fScale;
			
			bullet = CreateBullet(m_COTransform.position - vOffset, vSpeed, m_coBulletPrefab);
			anim = bullet.GetComponent<BulletScaleAnimation>();
			if (anim != null)
				anim.Scale = m_fScale;
		}
    
	}
	public override void SetLevel(int level)
	{
		// With no levels configured, SetLevel leaves every field unchanged.
		if(_WeaponLevels.Length>0)
		{
			m_nMaxWeaponLevel = UpgradeManager._MaxUpgradeDoubleShotLvl;
			base.SetLevel(level);

			// Blend example: damage 10 in the current branch, 20 in the next and t 0.4 give 14.
			var t = m_nCurrentWeaponUpgradeT;			
			var branch = _WeaponLevels[m_nBaseWeaponLevelIdx];
			var prefab = branch._Prefabs[m_nSelectedPrefabIdx];
			m_coBulletPrefab = prefab._Prefab;
			m_fScale = prefab._Size;
			 
			{
				var current = _WeaponLevels[m_nCurrentWeaponLevelIdx];
				var next = _WeaponLevels[m_nNextWeaponLevelIdx];
	
				CurrentWeaponLevel._Damage = 	Mathf.Lerp(current._Damage, next._Damage, t);
				CurrentWeaponLevel._FireRate = 	Mathf.Lerp(current._FireRate, next._FireRate, t);
				CurrentWeaponLevel._Speed = 	Mathf.Lerp(current._Speed, next._Speed, t);
				CurrentWeaponLevel._Offset = 	Mathf.Lerp(current._Offset, next._Offset, t);
				
				{
					m_vSpeed 	= Vector3.forward * CurrentWeaponLevel._Speed;
					m_fFireRate = CurrentWeaponLevel._FireRate;
				}
			}
		}
	}
	protected override int GetMaxLevel()
	{
		return _WeaponLevels.Length;
	}
}
