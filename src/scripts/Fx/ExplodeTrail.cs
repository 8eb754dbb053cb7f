/*
 * Moves a trail forward while turning it at a fixed rate and slowing it each frame. Once its speed
 * runs out, it stops updating and destroys itself after its particle system's start lifetime.
 */
using UnityEngine;

public class ExplodeTrail : MonoBehaviour 
{
	public float _Speed;
	public float _Deceleration;
	public float _TurnAngle;
	
	Transform m_CoTransform;
	
	void Start()
	{
		m_CoTransform = transform;
	}
	
	void Update()
	{
		
		if( _Speed <= 0 ) 
		{
			Invoke("DestroyTrail", particleSystem.startLifetime);
			enabled = false;
		}
		
		m_CoTransform.Rotate( Vector3.up * _TurnAngle * Time.deltaTime );
		m_CoTransform.Translate( m_CoTransform.forward * _Speed * Time.deltaTime );
		_Speed -= _Deceleration * Time.deltaTime;
	}
	
	void DestroyTrail()
	{
		Destroy(gameObject);
	}
}
