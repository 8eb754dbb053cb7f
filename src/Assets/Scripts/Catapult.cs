/*
 * Flies a spawned projectile along a simple ballistic arc and blows it up once it is falling,
 * damaging the player according to horizontal distance. Start sets the starting velocity and spin,
 * optionally tilting the shot toward the player; LateUpdate moves it each frame until Explode
 * spawns the effect and destroys the object.
 */
using UnityEngine;

public class Catapult : MonoBehaviour
{
	public				Vector3			_Direction			= Vector3.up;
	public				float			_Force				= 60.0f;
	public				float			_Mass				= 10.0f;
	public				float			_Damp				= 1.0f;
	public				bool			_AimPlayer			= false;

	public				Vector3			_TorqueMin;
	public				Vector3			_TorqueMax;

	public				float			_ExplosionRadius	= 3.0f;
	public				float			_ExplosionDamage	= 5.0f;
	public				GameObject		_DetonationFX;
	public				Transform		_Smoke;


	private				Vector3			m_vGravity			= new Vector3(0.0f, -9.81f, 0.0f);
	private				Vector3			m_vVelocity;
	private				Vector3			m_vAccel;
	private				Vector3			m_vAngularVelocity;
	private				Vector3			m_vAngularAccel;
	private				Transform		m_coTransform;
	private				Vector3			m_vAngularDampSpeed;


	private Transform CoTransform
	{
		get
		{
			if(!m_coTransform)
			{
				m_coTransform = transform;
			}
			return(m_coTransform);
		}
	}


	// Use this for initialization
	void Start()
	{
		Vector3			vDir	= _Direction;
		if(_AimPlayer)
		{
			// Mixes the direction to the player with three times _Direction, so the shot leans
			// toward the player but mostly follows _Direction.
			vDir				= (Player.singleton.Position - CoTransform.position).normalized;
			vDir				= (vDir + _Direction * 3.0f).normalized;
			CoTransform.rotation	= Quaternion.Euler(270.0f, 0.0f, 0.0f) * Quaternion.LookRotation(vDir);
		}

		// Force over mass is used once as the starting velocity: force 60 and mass 10 give 6 units
		// per second along vDir.
		m_vAccel			= vDir * _Force * (1.0f / _Mass);
		m_vVelocity			= m_vAccel;

		Vector3 vTorque		= new Vector3(Random.Range(_TorqueMin.x, _TorqueMax.x), Random.Range(_TorqueMin.y, _TorqueMax.y), Random.Range(_TorqueMin.z, _TorqueMax.z));
		m_vAngularVelocity	= vTorque * (1.0f / _Mass);

		CoTransform.localRotation = Quaternion.Euler(Random.Range(-10.0f, 10.0f), Random.Range(-10.0f, 10.0f), Random.Range(-10.0f, 10.0f)) * CoTransform.localRotation;
	}
	void LateUpdate()
	{
		float	fElapsedTime	= Time.deltaTime;

		CoTransform.position		+= m_vVelocity * fElapsedTime;
		// Position moves by the old velocity first, then gravity scaled by _Damp is added.
		m_vVelocity					+= m_vGravity * fElapsedTime * _Damp;

		// Spin decays toward zero with a smoothing time of _Damp times _Mass seconds.
		m_vAngularVelocity			= Vector3.SmoothDamp(m_vAngularVelocity, Vector3.zero, ref m_vAngularDampSpeed, _Damp * _Mass);
		CoTransform.localRotation	*= Quaternion.Euler(m_vAngularVelocity);

		// With a starting upward speed of 6 and _Damp 1, this triggers after about (6 + 2) / 9.81
		// ≈ 0.82 s.
		if(m_vVelocity.y <= -2.0f)
		{
			Explode();
		}
	}

	void Explode()
	{
		// Smoke
		_Smoke.parent								= transform.parent;
		// The smoke is reparented so it outlives the projectile; stopping emission lets the
		// particles already emitted play out.
		_Smoke.particleSystem.enableEmission		= false;

		// Damage Check Player
		Vector3			vCenter2	= Player.singleton.Position - CoTransform.position;
		vCenter2.y					= 0.0f;
		// Damage falls linearly with horizontal distance: radius 3 and damage 5 give 2.5 at
		// distance 1.5 and nothing at 3 or more.
		float			fRadiusL	= (1.0f - Mathf.Clamp01(vCenter2.magnitude / _ExplosionRadius)) * _ExplosionDamage;
		if(fRadiusL > float.Epsilon)
		{
			Player.singleton.TakeDamage(fRadiusL, CoTransform.position, 0.0f);
		}

		// Destruction FX
		Instantiate(_DetonationFX, CoTransform.position, _DetonationFX.transform.rotation);

		// Delete
		Destroy(gameObject);
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawRay(transform.position, _Direction * 2.0f);
	}
}
