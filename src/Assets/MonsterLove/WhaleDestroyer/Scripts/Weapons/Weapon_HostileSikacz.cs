/*
 * Enemy weapon that fires in bursts. LateUpdate spaces the shots of a burst by the fire rate. A
 * second countdown starts a new burst every round period; when an fx sequence is assigned, it
 * restarts that sequence instead and shooting waits for Fire to turn it back on. Shots are fired
 * only while the emitter is inside the camera frustum.
 */
using UnityEngine;

public class Weapon_HostileSikacz : WeaponHostile
{
    public float _Spread;
    public int _Rounds = 1;
    public float _FireDeltaTime = 0.1f;

    private int m_nRound;			// current round of fire
    /// <summary>
    /// Round period set by SetFireRate; infinity keeps the round countdown idle until then.
    /// </summary>
    private float m_fRoundTime = float.PositiveInfinity;	// this weapon rounds timer
	private float m_fTimer = float.PositiveInfinity;	//internal timer
	private float m_fFireDelay;
    private bool m_bEnabled;

    protected override void Start()
    {
        base.Start();

        m_nRound = _Rounds;
		m_fFireRate = _FireDeltaTime;
		m_bEnabled = _FireFxSequence == null;
    }

	protected override void LateUpdate()
	{
		float dt = Time.deltaTime;
        m_fFireTime += dt;
        
        if(m_bEnabled && m_fFireTime >= m_fFireRate)
		{
			// A _Rounds of zero or less means no shot limit. Example: with _Rounds 3 and a rate of
			// 0.1, shots after ResetRounds come at 0.1, 0.2 and 0.3 seconds, then stop. Off
			// screen, the rest of the burst is dropped.
			if (m_nRound > 0 || _Rounds <= 0)
			{
				m_nRound--;
				m_fFireTime = 0.0f;
				
				if(GameCamera.singleton.IsInsideFrustrum(m_COTransform.position))
					FireBullet();
				else
					m_nRound = 0;
			}
		}
		
		m_fTimer -= dt;
		
		if(m_fTimer <= 0.0f)
		{
			m_fTimer = m_fRoundTime;
			
			if(GameCamera.singleton.IsInsideFrustrum(m_COTransform.position))
			{
				if(_FireFxSequence)		//handle fx sequence
				{
					_FireFxSequence.ResetSequence();
					m_bEnabled = false;
					m_fTimer = float.PositiveInfinity;
				}
				else
				{
					ResetRounds();
					
					if(animOnFire)
					{
						OnFire();
						SetDelay(m_fFireDelay);
						// Overrides the timer that SetDelay just set, so the next round comes one
						// full period plus the delay later.
						m_fTimer = m_fRoundTime + m_fFireDelay;
					}
				}
			}
		} //if(m_fTimer <= 0.0f)
    }



	public override void SetDelay(float delay)
	{
		base.SetDelay(delay);
		m_fTimer = delay;
		m_fFireDelay = delay;
	}

	public override void SetFireRate(float rate)
	{
		m_fTimer = m_fRoundTime = rate;
	}

    public void ResetRounds()
    {
        m_fFireTime = 0.0f;
        m_nRound = _Rounds;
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
		
		Quaternion qRotation = m_COTransform.rotation;
        if (!inheritRotation)
        {
            qRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
        }
		// Adds a random yaw within half the spread on each side; for example, 30 gives up to 15
		// degrees either way.
		if(_Spread > float.Epsilon)
			qRotation = Quaternion.Euler(0.0f, Random.Range(-_Spread * 0.5f, _Spread * 0.5f), 0.0f) * qRotation;
		
		CreateBullet(m_COTransform.position, qRotation * (Vector3.forward * _BulletSpeed));
	}
} //class Weapon_HostileSikacz
