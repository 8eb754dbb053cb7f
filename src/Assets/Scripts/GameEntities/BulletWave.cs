/*
 * Drives an expanding damage wave. ActivateBullet marks it player-owned, sets its damage, enables
 * it and registers it in Bullet.m_MegabomsFired. Update then grows its scale by GrowthSpeed per
 * second and counts down ttl. Trigger contacts damage visible enemies not on the ignore list and
 * raise an event for each one destroyed. When ttl runs out EvWaveFinished destroys the object, and
 * OnDestroy unregisters it and raises the destroyed event.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class BulletWave : Bullet
{
    public static event Action<BulletWave> EventBulletWaveCreated;

    public static event Action<BulletWave> EventBulletWaveDestroyed;

    public static event Action<BulletWave, Enemy> EventBulletWaveEnemyDestroyed;

    public float Range
    {
        // Distance grown over the remaining lifetime; for example, GrowthSpeed 4 and Range 20 give
        // ttl 5.
        get { return ttl * GrowthSpeed; }
        set { ttl = value / GrowthSpeed; }
    }

    public float GrowthSpeed;

    public float SqrBulletKillRadius { get { return m_fSqrBulletKillRadius; } }

    public float BulletKillRadius { get { return m_fBulletKillRadius; } }

    public Vector3 ColliderPosition { get { return m_BulletKillTransform.position; } }

    public SphereCollider _BulletKillCollider = null;
    
	public float	_DamageOnEnter = 30.0f;

	protected List<Enemy>	m_IgnoreEnemies = new List<Enemy>();

    private float m_fSqrBulletKillRadius = 0.0f;
    private float m_fBulletKillRadius = 0.0f;
    private Transform m_BulletKillTransform = null;

    protected override void Awake()
    {
        base.Awake();
		
        if (!_BulletKillCollider)
        {
            _BulletKillCollider = gameObject.GetComponent<SphereCollider>();
        }

        // The kill radius and ColliderPosition follow the collider's transform, or this object's
        // own when no sphere collider is found.
        m_BulletKillTransform = _BulletKillCollider ? _BulletKillCollider.transform : transform;
    }

    protected override void Update()
    {
        // base.Update is not called, so this method alone handles growth and expiry.
        m_COTransform.localScale = m_COTransform.localScale + Vector3.one * GrowthSpeed * Time.deltaTime;
        ttl -= Time.deltaTime;

        if (_BulletKillCollider)
        {
            // World radius of the collider under uniform scale; for example, scale 3 and radius
            // 0.5 give 1.5, squared 2.25. Without a collider it stays 0.
            m_fBulletKillRadius = m_COTransform.localScale.x * _BulletKillCollider.radius;
            m_fSqrBulletKillRadius = m_fBulletKillRadius * m_fBulletKillRadius;
        }

        if (ttl <= 0.0f)
        {
            EvWaveFinished();
        }
    }

    protected virtual void EvWaveFinished()
    {
        Destroy(gameObject);
    }
	
	protected override void OnDestroy()
	{
        base.OnDestroy();

		Bullet.m_MegabomsFired.Remove(this);

		if (EventBulletWaveDestroyed != null)
		{
			EventBulletWaveDestroyed(this);
		}
	}

	public void	IgnoreEnemy(Enemy coEnemy)
	{
		if (!m_IgnoreEnemies.Contains(coEnemy))
		{
			m_IgnoreEnemies.Add(coEnemy);
		}
	}

    protected virtual void OnTriggerEnter(Collider other)
    {
        Rigidbody rb = other.attachedRigidbody;
        if (rb)
        {
            Enemy enemy = rb.GetComponent<Enemy>();
			if (enemy != null && enemy.isVisible && !m_IgnoreEnemies.Contains(enemy))
			{
				enemy.TakeDamage(Damage);

                if (enemy.IsDestroyed)
                {
                    LanuchEventBulletWaveEnemyDestroyed(enemy);
                }
			}
        }
    }

    protected void LanuchEventBulletWaveEnemyDestroyed(Enemy coEnemy)
    {
        if (EventBulletWaveEnemyDestroyed != null)
        {
            EventBulletWaveEnemyDestroyed(this, coEnemy);
        }
    }
	
    public virtual void ActivateBullet()
    {
        projectedByPlayer = true;
		Damage = _DamageOnEnter;

        enabled = true;

        Bullet.m_MegabomsFired.Add(this);

        if (EventBulletWaveCreated != null)
        {
            EventBulletWaveCreated(this);
        }
    }
}
