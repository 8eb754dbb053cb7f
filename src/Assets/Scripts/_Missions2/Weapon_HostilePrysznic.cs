/*
 * Fires rings of _Bullets bullets in rounds. Each round fires every _FireDeltaTime while on
 * screen, rotating the ring by _FireDeltaAngle each time. After _Rounds shots it stops and the
 * particle effect turns off. m_fTimer counts down a round period set by SetFireRate, and on expiry
 * it restarts the rounds if the weapon is on screen. With an FX sequence, firing instead waits
 * until Fire is called.
 */
using UnityEngine;

public class Weapon_HostilePrysznic : WeaponHostile
{
	public int _Bullets;
	public float _Offset;
	public int _Rounds = 1;
	public float _FireDeltaTime = 0.1f;
	public ParticleSystem _OnFireParticleFX;
	public float _FireDeltaAngle;
	/*
	 *	private vars
	 */
	private float m_fRoundTime = Mathf.Infinity;
	/// <summary>
	/// Shots left in the current burst; an off-screen shot zeroes it.
	/// </summary>
	private int m_nRound;
	private float m_fFireDelay;
	/// <summary>
	/// Infinite until SetFireRate or SetDelay sets it, so rounds don't restart automatically.
	/// </summary>
	private float m_fTimer = Mathf.Infinity;
	private bool m_bEnabled;
	private float m_fFireAngle;

	protected override void Awake()
	{
		base.Awake();
		
		// disable at start
		EnableParticleFX(false);
	}

	protected override void Start()
	{
		base.Start();
		
		m_nRound = _Rounds;
		m_fFireRate = _FireDeltaTime;
		// With an FX sequence, nothing fires until Fire enables it.
		m_bEnabled = _FireFxSequence == null;
	}

	protected override void LateUpdate()
	{
		var dTime = Time.deltaTime;
		m_fFireTime += dTime;

		if(m_bEnabled && m_fFireTime >= m_fFireRate)
		{
			// _Rounds of zero or less means the burst never ends.
			if(m_nRound > 0 || _Rounds <= 0)
			{
				m_nRound--;
				m_fFireTime	= 0.0f;
				// add bullet if player is in frustrum
				if(GameCamera.singleton.IsInsideFrustrum(m_COTransform.position))
				{
					FireBullet();
				}
				else
				{
					// disable
					m_nRound = 0;
				}
			} } if(m_nRound<=0){
			EnableParticleFX(false);
		}
		
		// check for timeout
		m_fTimer -= dTime;
		if(m_fTimer <= 0.0f)
		{
			m_fTimer = m_fRoundTime;
			// reset round?
			if(GameCamera.singleton.IsInsideFrustrum(m_COTransform.position))
			{
				if(_FireFxSequence)
				{
					_FireFxSequence.ResetSequence();
					m_bEnabled = false;
					m_fTimer = Mathf.Infinity; // disable, seq will call Fire()
				}
				else
				{
					ResetRounds();
					if (animOnFire)
					{
						OnFire();
						// SetDelay sets the fire timer to -delay and the round timer to delay; the
						// next line then extends the round timer.
						SetDelay(m_fFireDelay);
						m_fTimer = m_fRoundTime + m_fFireDelay;
					}
				}
			}
		}
	}

	public override void SetDelay(float delay)
	{
		base.SetDelay(delay);
		
		m_fTimer = delay;
		m_fFireDelay = delay;
	}
	public override void SetFireRate(float rate)
	{
		// The rate sets the period between round restarts, not the gap between shots.
		m_fTimer = m_fRoundTime = rate;
	} 
	public void ResetRounds()
	{
		m_fFireAngle 	= 0.0f;
		m_fFireTime		= 0.0f;
		m_nRound 		= _Rounds;
	}

	public override void Fire()
	{
        base.Fire();

		m_fTimer = m_fRoundTime;
		ResetRounds();
		m_bEnabled = true;
	}
	private void FireBullet()
	{
		FireSfx();
		EnableParticleFX(true);
		
        Quaternion q = m_COTransform.rotation;
        if (!inheritRotation)	q = Quaternion.Euler(0, 180.0f, 0);


		// Even spacing, e.g. 8 bullets are 45° apart, starting at 90° plus the accumulated ring
		// angle.
		float fAngle =  360.0f / _Bullets;
		Vector3 vOffset = Vector3.forward * _Offset;			    
		for (int i=0; i<_Bullets; ++i)
		{
			// The ring angle is applied around world yaw before the weapon's rotation, and each
			// bullet spawns _Offset along its own heading.
			var qBullet = Quaternion.Euler(0,90.0f + m_fFireAngle + fAngle * i,0) * q;
			CreateBullet(m_COTransform.position + qBullet * vOffset, qBullet * Vector3.forward*_BulletSpeed);
		}
		
		m_fFireAngle += _FireDeltaAngle;
	}
	protected override void EvGameOver()
	{
		base.EvGameOver();
		
		EnableParticleFX(false);
	}
	private void EnableParticleFX(bool bEnable)
	{
		if(_OnFireParticleFX != null)
		{
			_OnFireParticleFX.enableEmission = bEnable;
		}
	}
}
