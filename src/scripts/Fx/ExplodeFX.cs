/*
 * Spawns an explosion: a random number of trail objects with random yaw, speed and turn rate, plus
 * an optional explosion prefab. After _SelfDestructTime the object destroys itself.
 */
using UnityEngine;

public class ExplodeFX : MonoBehaviour 
{
	public ExplodeTrail _TrailFX;
	public GameObject _ExplosionFX;
	public float _MinTurnAngle;
	public float _MaxTurnAngle;
	public int _MinTrails = 2;
	public int _MaxTrails = 5;
	public float _MinSpeed = 0.1f;
	public float _MaxSpeed = 1.0f;
	public float _TrailDeceleration = 0.1f;
	public float _SelfDestructTime = 1.0f;

	void Start()
	{
		// The integer Random.Range excludes its upper bound, so the defaults give 2 to 4 trails.
		int iTrails = Random.Range( _MinTrails, _MaxTrails );
		for( int i=0; i<iTrails; ++i )
		{
			// Trails are created unparented, so they outlive this object and remove themselves.
			ExplodeTrail coTrail = Instantiate( _TrailFX,
											    transform.position + Vector3.up * 0.1f,
											    Quaternion.Euler(0, Random.Range(0,360), 0) ) as ExplodeTrail;
			
			coTrail._Speed = Random.Range( _MinSpeed, _MaxSpeed );
			coTrail._Deceleration = _TrailDeceleration;
			coTrail._TurnAngle = Random.Range( _MinTurnAngle, _MaxTurnAngle );
		}
		
		//--
		//--
		if( _ExplosionFX )
		{
			Instantiate( _ExplosionFX,
					     transform.position,
					     transform.rotation );
		}		
		
		//--
		//--
		Invoke("DestroyExplodeFX", _SelfDestructTime);
	}

	void DestroyExplodeFX()
	{
		Destroy( gameObject );
	}
}
