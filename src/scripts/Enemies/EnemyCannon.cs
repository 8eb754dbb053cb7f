/*
 * Aims a cannon turret at one of the players, leading the shot against the camera scroll, and
 * turns it a limited amount each frame. Start and OnEnable pick a target, and the player created
 * and destroyed events retarget through SwitchTarget. With a tracking delay, OnEnable holds
 * weapons and tracking off until _ActivateTacking runs by Invoke. Activate keeps the base
 * activation off while tracking is disabled.
 */
using UnityEngine;

public class EnemyCannon : Enemy
{
	public bool rotateToPlayer = false;
	public Transform turret;
	public float trackingDelay = 0f;
	public Vector2 trackingAngularSpdMinMax = new Vector2(160, 180);
	public Vector2 trackingSmoothTimeMinMax = new Vector2( 0.4f, 0.6f );
	public bool _TrackInWorldSpace = false;

	Transform target;
	/// <summary>
	/// This is the first weapon slot's pivot when tracking in world space and the turret itself
	/// otherwise. Aim directions are measured in its local frame.
	/// </summary>
	Transform m_FirePivot;
	//--
	float angularSpeed = 0f;
	/// <summary>
	/// This is the turn rate in degrees per second, kept by SmoothDampAngle. angularSpeed stays 0
	/// unless rotateToPlayer is set, so without that flag this stays 0 and the turret never turns.
	/// </summary>
	float angularVelocity = 0f;//
	float smoothTime = 0.5f; //-- значение 0.5 даёт неплохой отклик на разворот корабля
	Animation m_COAnimation;
	bool tracking_enabled = true;
	//--
	public bool debug = false;
	Vector3 targetPos;

	public override void Start()
	{
		base.Start();
		
		m_COAnimation = animation;
		//для стреляющих в мировой системе координат, необходимо использовать вычисления оружия,
		//в локальной системе координат, где FirePivot является поворотным
		m_FirePivot = _TrackInWorldSpace ? weaponSlots[0].pivot : turret;
		
		if( rotateToPlayer )
		{
			angularSpeed = Random.Range( trackingAngularSpdMinMax.x, trackingAngularSpdMinMax.y );
			smoothTime = Random.Range( trackingSmoothTimeMinMax.x, trackingSmoothTimeMinMax.y );
			target = FindPlayerTarget();
		}
		
		Player.EventPlayerDestroyed += EvPlayerDestroyed;
		Player.EventPlayerCreated += EvPlayerCreated;
	}
	
	public override void OnEnable()
	{
		base.OnEnable();
		if( trackingDelay > 0 )
		{
			EnableWeapons( false );
			tracking_enabled = false;
			// The string has to match the method name exactly. OnDisable cancels the call so that
			// it does not fire while the cannon is inactive.
			Invoke( "_ActivateTacking", trackingDelay );
		}
		target = FindPlayerTarget();
	}
	
	public override void OnDisable()
	{
		base.OnDisable();
		CancelInvoke( "_ActivateTacking" );
	}
	
	protected override void OnDestroy()
	{
		Player.EventPlayerDestroyed -= EvPlayerDestroyed;
		Player.EventPlayerCreated -= EvPlayerCreated;
		base.OnDestroy();
	}

	/// <summary>
	/// Leads the aim point by the distance the camera scrolls while the bullet flies. Example:
	/// start at origin, target (0,0,10), barrel 1, speed 9, scroll (0,0,1). The flight distance is
	/// 9, giving an offset of (0,0,1) and a shifted target at (0,0,11). That target is 10 units
	/// beyond the barrel, so the offset scales by 10/9 and the result is (0,0,11.11).
	/// </summary>
	Vector3 UpdateTrajectory(Vector3 start_pos, Vector3 target_pos, float bullet_spd, float barrel_length)
	{
		Vector3 target_pos_new = target_pos;
		Vector3 direction = target_pos_new - start_pos;
		float distance_old = direction.magnitude - barrel_length;
		
		direction.y = 0; 
		Vector3 target_pos_offset = GameCamera.scrollSpeed * (distance_old / bullet_spd);
		target_pos_new += target_pos_offset;
		
		direction = target_pos_new - start_pos;
		target_pos_offset *= (direction.magnitude - barrel_length) / distance_old;
		target_pos_new = target_pos + target_pos_offset;
		
		return target_pos_new;
	}

	public override void Update()
	{
		base.Update();
		
		if( turret && target )
		{
			//-- if object is visible on screen
			Vector3 posScr = Position;
			posScr.z += GameCamera.GetFastPosOffset( posScr );
			if( !Stage.singleton._BonusStage )
			{
				// Outside bonus stages, the cannon skips all aiming when it is more than 12 units
				// from the target along z. This early return also skips the position refresh at
				// the end of Update.
				if( Mathf.Abs( target.position.z - posScr.z ) > 12 )
					return;
			}
			
			//--
			if( tracking_enabled == true && weaponSlots.Length > 0 && weaponSlots[0].weapon != null )
			{
				Vector3 firePivotPos = GameCamera.singleton.GetMainPlanePosition( turret.position );
				float barrel_length = ( weaponSlots[0].pivot.position - turret.position ).magnitude;
				
				//-- направление на цель
				if( !weaponSlots[0].inheritScrollSpeed )
				{
					targetPos = UpdateTrajectory( firePivotPos, target.position, weaponSlots[0].weapon.DefaultSpeed, barrel_length );
				}
				else
				{
					targetPos = target.position;
				}
				
				Vector3 targetDirection = targetPos - firePivotPos;
				// In the pivot's flattened local frame, x after Normalize is the sideways share of
				// the aim direction, from -1 to 1.
				targetDirection = m_FirePivot.InverseTransformDirection( targetDirection );
				targetDirection.y = 0;
				targetDirection.Normalize();
				//-- если позиция цыли сзади орудия, то делать разворот на ровный угол на 90град.
				if( targetDirection.z < 0 ) targetDirection.x = Mathf.Sign( targetDirection.x );
				
				// SmoothDampAngle is used only for its effect on angularVelocity, which eases
				// toward angularSpeed·x. Its return value is not used.
				float targetAngle = angularSpeed * targetDirection.x;
				float dmp_velocity = Mathf.SmoothDampAngle( 0, targetAngle, ref angularVelocity, smoothTime );
				
				//-- поворачиваем  орудия
				if( Mathf.Abs( angularVelocity ) > Mathf.Epsilon )
				{
					float deltatime = Time.deltaTime;
					float cannonAngle = angularVelocity * deltatime;
					// On long frames or steps of at least 5°, the step is capped at Atan(x) in
					// degrees. For example, x=0.5 gives about 26.6°, so a 30° step becomes 26.6°.
					if( deltatime >= 0.1f || Mathf.Abs(cannonAngle) >= 5f )
					{
						float targetCannonAngle = Mathf.Atan( targetDirection.x ) * Mathf.Rad2Deg;
						
						if( cannonAngle >= 0 )
						{
							cannonAngle = Mathf.Min( cannonAngle, targetCannonAngle );
						}
						else
						{
							cannonAngle = Mathf.Max( cannonAngle, targetCannonAngle );
						}
					}
					
					// Multiplying on the left turns about the world up axis in world mode and
					// about the parent's up axis in local mode.
					if( _TrackInWorldSpace )
						turret.rotation = Quaternion.Euler( 0f, cannonAngle, 0f ) * turret.rotation;
					else
						turret.localRotation = Quaternion.Euler( 0f, cannonAngle, 0f ) * turret.localRotation;
				}
			}
		}
		
		//-- Force to recalculate position if object has standart Move Controller...
		//--
		if( !m_COAnimation || !m_COAnimation.isPlaying )
		{
			// Assigning Position to itself makes the base class recompute placement whenever no
			// animation is driving the object.
			Position = Position;
		}
	}
	
	public void _ActivateTacking()
	{
		tracking_enabled = true;
		base.Activate( true );
	}
	
	public override void Activate( bool activate )
	{
		// While tracking is held off, the base stays inactive even if activation is asked for. The
		// turret object still follows the argument. _ActivateTacking calls the base directly, so
		// it leaves the turret object as it is.
		if( !tracking_enabled )
		{
			base.Activate( false );
		}
		else
		{
			base.Activate( activate );
		}
		//--
		turret.gameObject.SetActive( activate );
	}

	Transform FindPlayerTarget()
	{
		if( !Player.singleton ) return null;
		Player future_target = Player.singleton;
		// With both players alive, each is picked with 50% odds. If only the second is alive, it
		// is picked. Otherwise the first player is returned even if destroyed.
		if( Player.secondPlayer )
		{
			if( !Player.singleton.IsDestroyed && !Player.secondPlayer.IsDestroyed )
			{
				if( Random.value >= 0.5f ) future_target = Player.secondPlayer;
			}
			else if( !Player.secondPlayer.IsDestroyed ) future_target = Player.secondPlayer;
		}
		return future_target.transform;
	}

	//-------------------------------------------------------------------------
	public override void onDestroyed(Vector3 fxPos, bool playerHit) 
	{
		Player.EventPlayerDestroyed -= EvPlayerDestroyed;
		Player.EventPlayerCreated -= EvPlayerCreated;
		base.onDestroyed(fxPos, playerHit);

		// Only cannons that do not belong to a wave make the two Stage point calls.
		if( parent_wave == null )
		{
			Stage.singleton.AddPornoPoints(1);
			Stage.singleton.UsePornoPoints();
		}
	}

	private void EvPlayerCreated(Player player)
	{
		SwitchTarget();
	}

	private void EvPlayerDestroyed(Player player) 
	{
		SwitchTarget();
	}

	private void SwitchTarget()
	{
		Transform player_tf = FindPlayerTarget();
		// If no player exists, the previous target is kept.
		if( player_tf )
		{
			target = player_tf;
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawWireCube( targetPos, Vector3.one * 0.2f );
	}
}
