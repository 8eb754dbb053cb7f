/*
 * Runs a timed enemy laser. The laser stays off until the fire timer reaches zero and the weapon
 * is on screen. It then switches on the main and additional lasers, directly or through the FX
 * sequence. After _FireTime seconds it switches them off and rewinds the timer to -fireRate as a
 * cooldown. Every frame the laser is placed on the main plane at the first pivot and turned to the
 * weapon's horizontal heading.
 */
using UnityEngine;

public class Weapon_HostileLaserMulti : WeaponHostile
{
	public float  _FireTime				= 2.0f;
	
	public ParticleLaser _ParticleLaser;
	public ParticleLaser[] _AdditionalLasers;

	private AudioSource	m_CoAudio;	
	private Transform	m_LaserTransform;
	private bool		m_bLaserEnabled	=	false;

	protected override void Awake()
	{
		base.Awake();
		
		m_CoAudio	= audio;
		m_LaserTransform = _ParticleLaser.transform;
	}

	protected override void Start()
	{
		base.Start();
	
		EnableLaser(false);
	}

	protected override void LateUpdate()
	{
		float fTime = Time.deltaTime;
		// The timer runs while waiting, or while the laser is actually on; it pauses between
		// enabling and the laser switching on.
		if(_ParticleLaser.LaserEnabled || !m_bLaserEnabled)
			m_fFireTime += fTime; 	// fire timer starts immediatelly
		
		if (!m_bLaserEnabled)
		{
			// wait for fire rate delay
			if (m_fFireTime >= 0.0f)
			{
				if(GameCamera.singleton.IsInsideFrustrum(m_COTransform.position, 0.0f, true))
				{
					m_bLaserEnabled = true;
					if(_FireFxSequence)
						_FireFxSequence.ResetSequence();
					else
	                {
	                    Fire();
	                    OnFire();
	                }
				}
				else
				{
					// Off screen, the cooldown restarts, e.g. fire rate 3 sets the timer to -3.
					m_fFireTime = -m_fFireRate;
				}
			}
		}
		else if (_ParticleLaser.LaserEnabled && m_fFireTime >= _FireTime)
		{
			// on timeout, disable laser
			ResetRounds();
		}

		// laser transform...
		// align laser position/rotation to ship
		m_LaserTransform.position = GameCamera.singleton.GetMainPlanePosition(_FirePivots[0].position);
		// Zeroing y keeps the laser turning only around the vertical axis.
		Vector3 dir = m_COTransform.forward;
		dir.y = 0.0f;

		m_LaserTransform.rotation = Quaternion.LookRotation(dir.normalized);
	}

	public override void SetDelay(float delay)
	{
		// A negative timer delays the first shot, since firing waits for the timer to reach zero.
		m_fFireTime = -delay;
	}
	public override void SetFireRate(float rate)
	{
		m_fFireRate = rate;
	}
	public void ResetRounds()
	{
		EnableLaser(false);
		m_fFireTime = -m_fFireRate;
	}
	private void EnableLaser(bool enable)
	{
		// The sound plays only when the laser switches on.
		if(m_CoAudio && enable)	m_CoAudio.Play();
		if (_ParticleLaser)		_ParticleLaser.LaserEnabled = enable;
		foreach(var laser in _AdditionalLasers){
			laser.LaserEnabled = enable;
		}
		m_bLaserEnabled = enable;
	}

	public override void Fire()
	{
		EnableLaser(true);
		
		base.Fire();
	}
	public override void Detonate()
	{
		base.Detonate();
		
		EnableLaser(false);		
		// Disabling the component stops LateUpdate, and the weapon is moved under the pool
		// manager's transform.
		enabled = false;
		m_COTransform.parent = TSingleton<PoolManager>.singleton.transform;
	}
	protected override void EvGameOver()
	{
		EnableLaser(false);
		
		base.EvGameOver();
	}
	protected override void EvGameCompleted()
	{
		EnableLaser(false);
		
		base.EvGameOver();
	}
}
