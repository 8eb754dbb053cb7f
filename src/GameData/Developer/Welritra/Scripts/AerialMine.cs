/*
 * Homes in on a Player- or Wingman-tagged collider while it is inside this object's trigger. Once
 * within _KillDistance it damages the player singleton, spawns the optional effect, shakes the
 * camera and destroys itself. The trigger callbacks turn Update on and off.
 */
using UnityEngine;

public class AerialMine : MonoBehaviour
{
	public float _Damage;

	public float _Speed;

	public float _KillDistance;

	public GameObject _DestroyFX;

	private Transform m_CoTransform;

	private Transform m_PlayerTransform;

	private void Start()
	{
		m_CoTransform = base.transform;
		// Stays idle until a trigger enter supplies a target.
		base.enabled = false;
	}

	private void Update()
	{
		if ((bool)m_CoTransform && (bool)m_PlayerTransform)
		{
			// The factor _Speed over distance moves about _Speed units per frame, not per second:
			// speed 0.5 at distance 10 gives t 0.05, a 0.5-unit step. Nearer than _Speed, the
			// clamped Lerp lands on the target.
			m_CoTransform.position = Vector3.Lerp(m_CoTransform.position, m_PlayerTransform.position, _Speed / Vector3.Distance(m_CoTransform.position, m_PlayerTransform.position));
			if (Vector3.Distance(m_CoTransform.position, m_PlayerTransform.position) < _KillDistance)
			{
				// Damage goes to Player.singleton even when the tracked collider is a Wingman.
				Player.singleton.TakeDamage(_Damage, m_CoTransform.position, 0f);
				if ((bool)_DestroyFX)
				{
					Object.Instantiate(_DestroyFX, m_CoTransform.position, Quaternion.identity);
				}
				TSingleton<CameraFX>.singleton.CallMediumShake();
				Object.Destroy(base.gameObject);
			}
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player" || other.tag == "Wingman")
		{
			m_PlayerTransform = other.transform;
			m_CoTransform = base.transform;
			base.enabled = true;
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player" || other.tag == "Wingman")
		{
			m_PlayerTransform = null;
			base.enabled = false;
		}
	}
}
