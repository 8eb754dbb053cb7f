/*
 * Runs a tank enemy that treats the Enemy components found on its tower slots as turrets and
 * ignores collisions while any of them remain. When the kill handler empties that list, the tank
 * takes collisions again and eases its speed to zero. Start must build the turret list with
 * CreateTowers before the kill handler can run, because the handler reads that list.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyTank : Enemy 
{
	public Transform[] towerSlots;
	private List<Enemy> turrets;
	
	private float accel = 0;
	private float targetSpeed;
	
	// initialization
	// --------------------------------------------------
	public override void Start()
	{
		base.Start();

		// Update eases Speed toward this value. It starts at the configured Speed, so the tank
		// keeps moving until the turret list empties.
		targetSpeed = Speed;
		
		CreateTowers();	
		rigidbody.detectCollisions = false;
		
		onKilledEvent += EventEnemyKilled;
	}
	
	// --
	// --------------------------------------------------
	protected override void OnDestroy()
	{
		onKilledEvent -= EventEnemyKilled;
		base.OnDestroy();
	}

	// --
	// --------------------------------------------------
	public override void Update()
	{
		base.Update();
		// accel carries the damping velocity from frame to frame, and 0.5 s is the smoothing time.
		Speed = Mathf.SmoothDamp( Speed, targetSpeed, ref accel, 0.5f );
	}
	
	// --
	// --------------------------------------------------
	public void CreateTowers()
	{
		turrets = new List<Enemy>();
	
		if( towerSlots != null )
		{
			foreach(Transform slot in towerSlots)
			{
				// The Unity null check skips empty or destroyed slots, and slots without an Enemy
				// component add nothing.
				if(slot)
				{
					Enemy turret = slot.GetComponent<Enemy>();
					if(turret != null)
					{
						turret.ignoreStats = true;
						turrets.Add( turret );
					}
				}
			}
		}
	}

	private void EventEnemyKilled(Enemy enemy)
	{
		// Remove does nothing for an enemy that is not in the list, but the count check still
		// runs. If no slots were filled, the first kill event makes the tank collidable and stops
		// it.
		turrets.Remove(enemy);
		if(turrets.Count <= 0) 
		{
			rigidbody.detectCollisions = true;
			targetSpeed = 0;
		}
	}

	/// ------------------------------------------------------------------------
	/// ------------------------------------------------------------------------
	void OnDrawGizmos()
	{
		if(towerSlots != null)
		{
			Gizmos.color = Color.red;
			foreach(Transform slot in towerSlots)
			{
				if(slot)
				{
					Gizmos.DrawWireSphere(slot.position, 0.1f);
					Gizmos.DrawLine(slot.position, slot.position + slot.forward * 0.5f);				
				}
			}
		}
	}
}
