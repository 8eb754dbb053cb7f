/*
 * Pushes rigidbodies that enter this object's trigger away from its position, with force falling
 * off by distance raised to _AttenuationExponent. The collider starts off in Awake and is switched
 * on in Start, or _ActivationTime seconds later if that is positive. If _Timeout is positive, it
 * is switched off again _Timeout seconds after Start.
 */
using UnityEngine;

public class AddExplosionForce : MonoBehaviour
{
	public enum ExplodeePivot
	{
		TransformPivot = 0,
		CenterOfMass = 1
	}

	public float _Force;

	public float _ActivationTime;

	public ExplodeePivot _ForcePivot;

	public Vector3 _ForceOffset;

	public float _Timeout;

	public float _AttenuationExponent = 3f;

	private void Awake()
	{
		base.collider.enabled = false;
	}

	private void Start()
	{
		if (_ActivationTime > 0f)
		{
			Invoke("Activate", _ActivationTime);
		}
		else
		{
			base.collider.enabled = true;
		}
		if (_Timeout > 0f)
		{
			Invoke("Deactivate", _Timeout);
		}
	}

	private void Activate()
	{
		base.collider.enabled = true;
	}

	private void Deactivate()
	{
		base.collider.enabled = false;
	}

	private void OnTriggerEnter(Collider other)
	{
		if ((bool)other.rigidbody)
		{
			Vector3 vector = ((_ForcePivot != ExplodeePivot.TransformPivot) ? other.rigidbody.worldCenterOfMass : other.transform.position);
			// The direction uses the pivot plus _ForceOffset, but the falloff distance uses the
			// bare pivot, clamped to 0.5–1000. With _Force 1000 and exponent 3, a distance of 2
			// gives 1000/8 = 125, and 0.2 clamps to 0.5, giving 8000.
			other.rigidbody.AddForceAtPosition((vector + _ForceOffset - base.transform.position).normalized * _Force / Mathf.Pow(Mathf.Clamp(Vector3.Distance(vector, base.transform.position), 0.5f, 1000f), _AttenuationExponent), vector + _ForceOffset);
		}
	}

	private void OnDrawGizmos()
	{
		if ((bool)GetComponent<SphereCollider>())
		{
			Gizmos.DrawWireSphere(base.transform.position, GetComponent<SphereCollider>().radius * base.transform.lossyScale.x);
		}
	}
}
