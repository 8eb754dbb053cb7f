/*
 * A homing enemy projectile that disables the weapons of the player it touches. Init picks a
 * target, then Update drives a state machine: LAUNCH climbs to ground level while steering,
 * TRACKING turns toward the target for trackingTime seconds, and IDLE flies straight on.
 * FindPlayerTarget chooses among the players in m_vPlayers; this list is filled in Start, kept
 * current by the player created and destroyed events, and shrunk on each hit. Every state adds the
 * camera scroll to the bullet's own velocity when it moves.
 */
using System.Collections.Generic;

using UnityEngine;

public class BulletMissileEMP : Bullet
{
	/// <summary>
	/// IDLE is also the default branch in Update; DETONATION does nothing there.
	/// </summary>
	protected enum EState : int
	{
		IDLE = 0,
		LAUNCH = 1,
		TRACKING = 2,
		DETONATION = 3,
	}

	/// <summary>
	/// Lower speed bound in TrackTarget, after scaling by Bullet.speedMultiplier.
	/// </summary>
	[HideInInspector]
	public float	startSpeed;

	[Space(10)]
	[Header("Tracking")]
	public float	endSpeed;
	public float	accel;
	public float	startDRot;
	public float	deltaDRot;
	public float	returnDRot;
	public float	maxDRot;
	public float	trackingTime = 1.0f;

	[Space(10)]
	[Header("Targeting")]
	public float	_ChangeTargetTime = 10.0f;
	public float	_InitialProbability = 0.5f;
	public float	_KeepTargetProbability = 0.6f;

	private Transform       target;
	private Enemy           targetEnemy;
	private float           angularSpeed;
	private float           m_fAccel;
	private float           m_fTrackingTime;
	private float           m_fTrackingDelay;
    private EState          m_eState;
    private float           m_fChangeTargetTime;
	/// <summary>
	/// Scalar speed used only by Launch; TrackTarget reads its speed back from m_vSpeed.
	/// </summary>
	private float			m_fSpeed = 1.0f;

	private List<Player>	m_vPlayers = new List<Player>();
	/// <summary>
	/// -1 means no player has been chosen yet; otherwise 0 or 1 into m_vPlayers.
	/// </summary>
	private int				m_nPlayerTargetIdx = -1;
	
	protected override void Start()
	{
		base.Start();

		// Scaled once here, so endSpeed already includes the stage multiplier in every later
		// comparison.
		endSpeed *= TSingleton<Stage>.singleton._BulletsSpeedMultipier;
		m_fAccel = accel;

		inheritScrollSpeed = true;
		m_bDestroyOutsideView = false;
		m_bDestroyByMegabomb = false;

		// Only players that exist and are not destroyed become candidates at start; later arrivals
		// come through EvPlayerCreated.
		if (Player.singleton != null && !Player.singleton.IsDestroyed )
		{
			m_vPlayers.Add(Player.singleton);
		}

		if (Player.secondPlayer != null && !Player.secondPlayer.IsDestroyed )
		{
			m_vPlayers.Add(Player.secondPlayer);
		}

        // Paired with UnregisterEvents in OnDestroy so the static player events do not keep
        // calling a destroyed bullet.
        RegisterEvents();
    }
	
    public override void    Init()
	{
		base.Init();

		// A bullet fired by a player gets no player target; enemy bullets aim at a player from the
		// first frame.
		if (!projectedByPlayer)
		{
			FindPlayerTarget();
		}
		else
		{
			target = null;
		}

        angularSpeed = startDRot;
        m_fTrackingTime = trackingTime;

		m_eState = EState.LAUNCH;
		// Initial velocity is one unit straight up; Launch replaces it with the blended forward
		// direction.
		m_vSpeed = Vector3.up * 1.0f;
	}

	protected override void	Update()
	{
		base.Update();

		// Reset every frame, so the off-screen countdown never gets the chance to run out.
		m_fOffscreenTtl = 1000;

		switch(m_eState)
		{
			case EState.LAUNCH:
				Launch();
				break;
			case EState.TRACKING:
				Tracking();
				break;
			case EState.DETONATION:
				break;
			default:
				Idle();
				break;
		}

		// The facing follows the total motion including camera scroll, not only the bullet's own
		// velocity.
		Vector3	speed = m_vSpeed + GameCamera.scrollSpeed * scrollSpeedModifier;
		Rotation = Quaternion.LookRotation(speed.normalized);
	}

	protected override void OnDestroy()
	{
		UnregisterEvents();
	}

	private void    Launch()
	{
        float	dt = Time.deltaTime;
        Vector3	dir = m_COTransform.forward;

        //	In the first phase, the bullet is going straight forward lying on the ground
        //	From then on, the final speed is interpolated with the inverse of the bullet distance from the ground (#ASTRO-763)
        float finalSpeedLerp = 1.0f;
        if (m_COTransform.position.y < 0.0f)
        {
            // The lerp falls by 0.2 per unit below ground, e.g. y = -2 gives 1 - 0.4 = 0.6, and y
            // = -5 or lower gives 0. It passes 0.99 only within 0.05 of the ground, or at once if
            // y is not negative.
            finalSpeedLerp = 1 - Mathf.Clamp01(Mathf.Abs(m_COTransform.position.y) * 0.2f);
        }

        if (finalSpeedLerp > 0.99f)
        {
            m_eState = EState.TRACKING;
            FindPlayerTarget();

            //	Stay on the ground

            Vector3 p = m_COTransform.position;
            // Snapping y to 0 and flattening the heading makes tracking start level, since
            // TrackTarget only turns around the Y axis.
            p.y = 0.0f;
            m_COTransform.position = p;

            dir.y = 0.0f;
            dir.Normalize();
            m_COTransform.LookAt(m_COTransform.position + dir);
        }

        if (target != null)
        {
            dir = (target.position - m_COTransform.position).normalized;
        }
        // Each frame moves only 30% of the way from the current forward toward the desired
        // direction, which smooths the turn.
        dir = Vector3.Lerp(m_COTransform.forward, dir, 0.3f);

        //	Adjust speed

        if (accel > 1.0f)
        {
            if (m_fSpeed < endSpeed)
            {
                // Growth is proportional to current speed, e.g. speed 2, rate 3, dt 0.02 gives
                // 2.12.
                m_fSpeed += m_fSpeed * m_fAccel * dt;
            }
        }
        else
        {
            if (m_fSpeed > endSpeed)
            {
                m_fSpeed -= m_fSpeed * m_fAccel * dt;
            }
        }

        Position += m_vSpeed * dt;
        // The clamp and new heading take effect next frame, as the position step above uses the
        // previous velocity.
        m_fSpeed = Mathf.Clamp(m_fSpeed, 1.0f * Bullet.speedMultiplier, endSpeed * Bullet.speedMultiplier);
        m_vSpeed = dir * m_fSpeed;
    }
	
	private void	Idle()
	{
		Vector3	speed = m_vSpeed + GameCamera.scrollSpeed * scrollSpeedModifier;

		Position += speed * Time.deltaTime;
	}

    private void	Tracking()
    {
        float	dt = Time.deltaTime;

        if (m_eState == EState.TRACKING && m_fTrackingTime > 0)
        {
            m_fTrackingTime -= dt;
            // When the time runs out, enemy bullets drop their target and fall to IDLE, flying
            // straight from then on.
            if (m_fTrackingTime <= float.Epsilon)
            {
                if (!projectedByPlayer)
                {
                    target = null;
                }

                m_fTrackingTime = 0.0f;
                m_eState = EState.IDLE;
            }
        }

        if (m_eState == EState.TRACKING)
        {
			TrackTarget();

			m_fTrackingDelay -= dt;
			// Every _ChangeTargetTime seconds the target is picked again, which may switch
			// players.
			if (m_fTrackingDelay <= float.Epsilon)
			{
				// Check for switching targets
				FindPlayerTarget();
			}
		}

		Vector3	speed = m_vSpeed + GameCamera.scrollSpeed * scrollSpeedModifier;

		Position += speed * dt;
	}

	private void	TrackTarget()
	{
		float	speed = m_vSpeed.magnitude;
		Vector3	dir = m_vSpeed.normalized;
		float	dt = Time.deltaTime;

		//	Adjust speed

		if (accel > 1.0f)
		{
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

			Vector3	newDir = (targetPos - m_COTransform.position);
			newDir.y = 0.0f; newDir.Normalize();

			// The negated dot with the right axis is negative when the target lies to the right;
			// the bullet then yaws positively, turning right toward it.
			float	targetAngle = -Vector3.Dot(newDir, m_COTransform.right);

			if (targetAngle < -float.Epsilon)
			{
				// angularSpeed is in degrees per 1/60 s, e.g. 2 at dt = 1/60 turns 2 degrees this
				// frame.
				dir = Quaternion.Euler(0.0f, angularSpeed * 60.0f * dt, 0.0f) * dir;
			}
			else if (targetAngle > float.Epsilon)
			{
				dir = Quaternion.Euler(0.0f, -angularSpeed * 60.0f * dt, 0.0f) * dir;
			}

			// Turn rate grows by deltaDRot per second until it reaches maxDRot, both scaled by the
			// bullet speed multiplier.
			if (angularSpeed < maxDRot * Bullet.speedMultiplier)
			{
				angularSpeed += deltaDRot * Bullet.speedMultiplier * dt;
			}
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
		if (projectedByPlayer)
		{
			Debug.LogWarning("TODO - EMP support for Player");

			DestroyBullet(true);
		}
		else
		{
			//  Player
			if (other.CompareTag("Player"))
			{
				// onHitFxIdx is one-based here; 0 means no effect.
				if (onHitFxIdx > 0)
				{
					TSingleton<FXManager>.singleton.HitFX(onHitFxIdx - 1, this);
				}

				if (player == null)
				{
					player = other.gameObject.GetComponent<Player>();
				}

				if (player != null)
				{
					// A touched player is dropped from the chase list so the bullet moves on to
					// the other one.
					m_vPlayers.Remove(player);
					player.EnableWeapons(false, true);
				}

				if (m_vPlayers.Count == 0)
				{
					//	No players left to chase - give up
					DestroyBullet(true);
				}
				else
				{
					FindPlayerTarget();
				}
			}
		}
	}
	
	private void	FindPlayerTarget()
	{
		//	Toggle the target we're going to track
		Transform	newTarget = null;
		// Every call restarts the retarget timer, whatever the outcome.
		m_fTrackingDelay = _ChangeTargetTime;

		// With no players, or more than two, newTarget stays null and the bullet stops steering.
		if (m_vPlayers.Count == 1)
		{
			m_nPlayerTargetIdx = 0;
			newTarget = m_vPlayers[0].transform;
		}
		else if (m_vPlayers.Count == 2)
		{
			//	Randomly target one of the players
			int	newTargetIdx = 0;

			if (m_nPlayerTargetIdx < 0)
			{
				//	We haven't set any targets yet
				newTargetIdx = UnityEngine.Random.value >= _InitialProbability ? 1 : 0;
			}
			else
			{
				//	"Toggle" the current target
				int	currentTargetIdx = m_nPlayerTargetIdx ^ 1;

				//	Then chance to keep the current target
				newTargetIdx = UnityEngine.Random.value < _KeepTargetProbability ? m_nPlayerTargetIdx : currentTargetIdx;
			}

			newTargetIdx = Mathf.Clamp(newTargetIdx, 0, 1);
			m_nPlayerTargetIdx = newTargetIdx;
			newTarget = m_vPlayers[newTargetIdx].transform;
		}
		
		target = newTarget;
    }

    protected override void RegisterEvents()
    {
        base.RegisterEvents();

        Player.EventPlayerCreated += this.EvPlayerCreated;
		Player.EventPlayerDestroyed += this.EvPlayerDestroyed;
    }

    protected override void UnregisterEvents()
    {
        base.UnregisterEvents();

        Player.EventPlayerCreated -= this.EvPlayerCreated;
		Player.EventPlayerDestroyed -= this.EvPlayerDestroyed;
    }

    protected override void EvGameOver()
    {
        // Game over and completion both give the bullet a short time to live.
        m_fTtl = 0.1f;
    }

    protected override void EvGameCompleted()
    {
        m_fTtl = 0.1f;
    }

    private void EvPlayerCreated(Player coPlayer)
    {
        // Only objects tagged Player are added, and never twice.
        if (coPlayer.CompareTag("Player") && !m_vPlayers.Contains(coPlayer))
        {
            m_vPlayers.Add(coPlayer);
        }
    }

    private void EvPlayerDestroyed(Player coPlayer)
    {
        m_vPlayers.Remove(coPlayer);
        // Retargeting at once avoids chasing a removed player's transform.
        FindPlayerTarget();
    }

    private void OnDrawGizmos()
	{
		// Red marks the current target and the line to it; green means the bullet has no target.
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
