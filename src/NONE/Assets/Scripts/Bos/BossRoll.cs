/*
 * Banks the object around its forward axis in proportion to how far it moved along x since the
 * last frame, easing toward that angle with a fixed per-frame lerp factor.
 */
using UnityEngine;

public class BossRoll : MonoBehaviour 
{
	public float _RotationFactor;
	public float _SmoothSpeed;
	Transform m_CoTransform;
	Vector3 m_vLastPos;
	// Use this for initialization
	void Start()
	{
		m_CoTransform = transform;
		m_vLastPos = m_CoTransform.position;
	}
	
	// Update is called once per frame
	void Update()
	{
		// The target angle is _RotationFactor times (last x minus current x). With a factor of 10
		// and a 0.2 move to the right, the target is -2 degrees. _SmoothSpeed is not scaled by
		// deltaTime, so the easing rate per second depends on the frame rate.
		m_CoTransform.rotation = Quaternion.Lerp(Quaternion.Euler(m_CoTransform.localEulerAngles), Quaternion.Euler(Vector3.forward * _RotationFactor * (m_vLastPos.x - m_CoTransform.position.x)), _SmoothSpeed);
		m_vLastPos = m_CoTransform.position;
	}
}
