/*
 * Swings the object about its local Z axis by up to _Angle degrees, _Frequency cycles per second,
 * from a random start phase.
 */
using UnityEngine;

public class WindNode : MonoBehaviour
{
	public float _Angle = 5.0f;
	public float _Frequency = 1.0f;

	private Quaternion m_qRestRotation;
	private float m_fPhase;

	void Start()
	{
		m_qRestRotation = transform.localRotation;
		m_fPhase = Random.value * Mathf.PI * 2.0f;
	}

	void Update()
	{
		float fAngle = _Angle * Mathf.Sin(Time.time * _Frequency * Mathf.PI * 2.0f + m_fPhase);
		transform.localRotation = m_qRestRotation * Quaternion.AngleAxis(fAngle, Vector3.forward);
	}
}
