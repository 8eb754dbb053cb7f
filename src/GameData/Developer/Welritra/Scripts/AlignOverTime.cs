/*
 * Over _AlignmentTime seconds, eases the local position from its start to y = 0 (and x = _TargetX
 * when overridden) and the local rotation to identity, shaped by _AlignmentCurve. It then disables
 * itself.
 */
using UnityEngine;

public class AlignOverTime : MonoBehaviour
{
	public float _AlignmentTime;

	public AnimationCurve _AlignmentCurve;

	public bool _OverrideX;

	public float _TargetX;

	private Vector3 m_vOriginalPosition;

	private Vector3 m_vTargetPosition;

	private Quaternion m_OriginalRotation;

	private float m_fTimer;

	private Transform m_CoTransform;

	private void Start()
	{
		m_CoTransform = base.transform;
		m_vOriginalPosition = m_CoTransform.localPosition;
		m_vTargetPosition = m_vOriginalPosition;
		m_vTargetPosition.y = 0f;
		if (_OverrideX)
		{
			m_vTargetPosition.x = _TargetX;
		}
		m_OriginalRotation = m_CoTransform.localRotation;
	}

	private void Update()
	{
		// The timer is normalized progress: with _AlignmentTime 2, one second gives 0.5. Both
		// Lerps clamp the curve output to 0–1.
		m_fTimer += Time.deltaTime / _AlignmentTime;
		m_CoTransform.localPosition = Vector3.Lerp(m_vOriginalPosition, m_vTargetPosition, _AlignmentCurve.Evaluate(m_fTimer));
		m_CoTransform.localRotation = Quaternion.Lerp(m_OriginalRotation, Quaternion.identity, _AlignmentCurve.Evaluate(m_fTimer));
		if (m_fTimer >= 1f)
		{
			base.enabled = false;
		}
	}
}
