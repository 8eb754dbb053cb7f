/*
 * Moves a homing projectile that steers on the horizontal plane toward a locked target and damages
 * what it touches. Init sets the first target. Enemy-fired missiles get a player, and player-fired
 * ones get none and instead search the stage's enemy list every 0.25 s from Update. Each frame
 * Update runs the tracking timer and TrackTarget adjusts speed and turns the velocity. The
 * position then advances by that velocity plus the camera scroll. OnHit deals damage and destroys
 * the missile as a hit, and DestroyBullet counts misses of player missiles.
 */
using System.Collections.Generic;

using UnityEngine;

public class BulletMissile : Bullet
{
	[HideInInspector]
	public float	startSpeed;
	public float	endSpeed;
	public float	accel;
	public float	startDRot;
	public float	deltaDRot;
	public float	returnDRot;
	public float	maxDRot;
	public float	trackingTime = 1.0f;

	private Transform    target;
	private Enemy        targetEnemy;
	/// <summary>
	/// Turn step in degrees per 1/60 s. While a target is held it grows from startDRot toward
	/// maxDRot times Bullet.speedMultiplier.
	/// </summary>
	private float        angularSpeed;
	private float        m_fAccel;
	private float        m_fTrackingTime;
	/// <summary>
	/// Seconds until the next target search. It starts at 0, so the first search runs on the first
	/// frame without a target.
	/// </summary>
	private float        m_fTrackingDelay;
	
	protected override void Start()
	{
		base.Start();

		endSpeed *= TSingleton<Stage>.singleton._BulletsSpeedMultipier;
		// Used per second in TrackTarget as a fraction of the current speed. For example, accel
		// 1.02 gives about 1.81, so speed grows by roughly 181% per second until endSpeed.
		m_fAccel = Mathf.Pow(accel, 30);
		m_bDestroyOutsideView = false;
		Damage *= TSingleton<CardsManager>.singleton.MissileForceModificator;
	}

	public override void Init()
	{
		base.Init();

		// Enemy missiles lock a player at once, while player missiles start without a target and
		// wait for FindTarget.
		if (!projectedByPlayer)
		{
			target = FindPlayerTarget();
		}
		else
		{
			target = null;
		}

		angularSpeed = startDRot;
		m_fTrackingTime = trackingTime;
	}

	protected override void	Update()
	{
		base.Update();

		float	dt = Time.deltaTime;

		// Once trackingTime runs out, enemy missiles stop homing, but player missiles keep their
		// target.
		if (m_fTrackingTime > 0)
		{
			m_fTrackingTime -= dt;
		}
		else if (!projectedByPlayer)
		{
			target = null;
		}

		TrackTarget();

		if (!target)
		{
			m_fTrackingDelay -= dt;

			if (m_fTrackingDelay <= float.Epsilon)
			{
				m_fTrackingDelay = 0.25f;
				FindTarget();

				// A player missile that finds nothing gets a delay that stops further searches and
				// at most 0.5 s left to live.
				if (!target && projectedByPlayer)
				{
					//	Rocket has lost it's target - explode ASAP
					m_fTrackingDelay = 1000.0f;
					m_fTtl = Mathf.Min(m_fTtl, 0.5f);
				}
			}
		}

		// Facing follows the combined velocity, so the scroll also bends the visible heading.
		Vector3	speed = m_vSpeed + GameCamera.scrollSpeed * scrollSpeedModifier;

		Position += speed * Time.deltaTime;

		Rotation = Quaternion.LookRotation(speed.normalized);
	}

	private void    TrackTarget()
	{
		float	speed = m_vSpeed.magnitude;
		Vector3	dir = m_vSpeed.normalized;
		float	dt = Time.deltaTime;

		//	Adjust speed

		if (accel > 1.0f)
		{
			// With accel above 1 the missile speeds up toward endSpeed, otherwise it slows toward
			// it. The clamp below keeps speed between startSpeed and endSpeed, both scaled by
			// Bullet.speedMultiplier.
			if (speed < endSpeed)
			{
				speed += speed * m_fAccel * dt;
			}
		}
		else
		{
			if (speed > endSpeed)
			{
				speed -= speed * m_fAccel * dt;
			}
		}

		//	Adjust direction

		if (target != null)
		{
			Vector3	targetPos = target.position;
			if (targetEnemy != null && targetEnemy.colliderTransform)
			{
				targetPos = targetEnemy.colliderTransform.position;
			}

			// The height difference is dropped so steering happens only around the Y axis.
			Vector3	newDir = (targetPos - m_COTransform.position);
			newDir.y = 0.0f; newDir.Normalize();

			// Negative when the target lies to the right, where a positive Y rotation turns right.
			// At angularSpeed 2 and 60 fps the heading turns 2 degrees per frame, or 120 per
			// second.
			float	targetAngle = -Vector3.Dot(newDir, m_COTransform.right);

			if (targetAngle < -float.Epsilon)
			{
				dir = Quaternion.Euler(0.0f, angularSpeed * 60.0f * dt, 0.0f) * dir;
			}
			else if (targetAngle > float.Epsilon)
			{
				dir = Quaternion.Euler(0.0f, -angularSpeed * 60.0f * dt, 0.0f) * dir;
			}

			if (angularSpeed < maxDRot * Bullet.speedMultiplier)
			{
				angularSpeed += deltaDRot * Bullet.speedMultiplier * dt;
			}
			angularSpeed = Mathf.Clamp(angularSpeed, 0, maxDRot * Bullet.speedMultiplier);
		}

		speed = Mathf.Clamp(speed, startSpeed * Bullet.speedMultiplier, endSpeed * Bullet.speedMultiplier);

		m_vSpeed = dir * speed;
	}

	private void    OnTriggerEnter(Collider other)
	{
		OnHit(other);
	}

	protected override void  OnHit(Collider other, Player player = null)
	{
		// onHitFxIdx is one-based, and 0 means no hit effect.
		if (onHitFxIdx > 0)
		{
			TSingleton<FXManager>.singleton.HitFX(onHitFxIdx - 1, this);
		}

		if (projectedByPlayer)
		{
			//  Enemy
			Rigidbody   rb = other.attachedRigidbody;
			if (rb)
			{
				Enemy   enemy = rb.GetComponent<Enemy>();
				if (enemy != null)
				{
					enemy.TakeDamage(Damage, m_COTransform.position);
				}
			}
		}
		else
		{
			//  Player
			if (player == null)
				player = other.gameObject.GetComponent<Player>();

			if (player != null)
			{
				player.TakeBulletDamage(this);
			}
		}

		// Reached for every trigger contact, even colliders that carry neither an Enemy nor a
		// Player.
		DestroyBullet(true);
	}
	
	private void	FindTarget()
	{
		if (projectedByPlayer)
		{
			//	Find possibles targets and lock the nearest one

			List<Enemy>	enemies = TSingleton<Stage>.singleton.GetEnemyUnitsList();

			float	durability = 0;
			// The highest _LockByMissilesPriority wins, and ties go to strictly higher durability,
			// so the earlier listed enemy keeps an exact tie. The current lock takes part in the
			// comparison, but durability restarts at 0 on each search. Any same-priority enemy
			// with positive durability therefore replaces a lock kept from an earlier search.
			foreach (Enemy enemy in enemies)
			{
				if (enemy != null && enemy.isVisible && enemy.lockByMissiles)
				{
					float	enemyDurability = enemy.GetDurabilityForMissiles();

					bool	replaceTarget = false;

					if (targetEnemy != null)
					{
						if (enemy._LockByMissilesPriority > targetEnemy._LockByMissilesPriority)
						{
							//	Missile has found a unit with higher priority - lock her
							replaceTarget = true;

						}
						else if (enemy._LockByMissilesPriority == targetEnemy._LockByMissilesPriority && enemyDurability > durability)
						{
							//	Missile has found a unit with the same priority but with higher durability - lock her
							replaceTarget = true;
						}
					}
					else
					{
						replaceTarget = true;
					}

					if (replaceTarget)
					{
						target = enemy.transform;
						targetEnemy = enemy;
						durability = enemy.GetDurabilityForMissiles();
					}
				}
			}
		}
	}

	public override void	DestroyBullet(bool bHit)
	{
		base.DestroyBullet(bHit);
		
		if (!bHit && projectedByPlayer)
		{
			GameStatistics.MissilesMissed++;
		}
	}
	
	private Transform	FindPlayerTarget()
	{
		Player	player = Player.singleton;

		// With both players alive a coin flip picks one. If only the second is alive it is chosen;
		// otherwise the first player is returned.
		if (Player.secondPlayer)
		{
			if (!Player.singleton.IsDestroyed && !Player.secondPlayer.IsDestroyed)
			{
				if (UnityEngine.Random.value >= 0.5f)
				{
					player = Player.secondPlayer;
				}
			}
			else if (!Player.secondPlayer.IsDestroyed)
			{
				player = Player.secondPlayer;
			}
		}

		return player.transform;
	}

	private void	OnDrawGizmos()
	{
		if (target)
		{
			Gizmos.color = Color.red;
			Vector3	targetPos = target.position;
			if (targetEnemy != null && targetEnemy.colliderTransform)
			{
				targetPos = targetEnemy.colliderTransform.position;
			}
			Gizmos.DrawWireSphere(transform.position, 0.2f);
			Gizmos.DrawWireCube(targetPos, Vector3.one * 0.5f);
			Gizmos.DrawLine(transform.position, targetPos);
		}
		else
		{
			Gizmos.color = Color.green;
			Gizmos.DrawWireSphere(transform.position, 0.2f);
		}
	}
}
