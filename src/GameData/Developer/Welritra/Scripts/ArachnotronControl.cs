/*
 * Moves a walking rig. With input enabled, the axes move and turn the body and the camera trails
 * the target group. The target group is smoothed toward a point ahead of the body's latest motion.
 * Limb effectors are told, one at a time in turn, to test their positions. Awake hands each
 * effector _EffectorJumpSpeed before any stepping.
 */
using UnityEngine;

public class ArachnotronControl : MonoBehaviour
{
	public Transform _Camera;

	public float _CameraTime;

	public Transform _Targets;

	public float _ShiftFactor;

	public float _MoveSpeed;

	public float _TurnSpeed;

	public IKTargetJump[] _LimbEffectors;

	public float _EffectorJumpInterval;

	public float _EffectorJumpSpeed;

	public bool _EnablePlayerInput;

	private Vector3 m_vLastPosition;

	private Transform m_CoTransform;

	private Vector3 m_vCameraOffset;

	private Vector3 m_vRefCamPos;

	private Vector3 m_vRefTargetPos;

	private float m_fEffectorPhase;

	private int m_nCurrentEffector;

	private void Awake()
	{
		for (int i = 0; i < _LimbEffectors.Length; i++)
		{
			_LimbEffectors[i]._Speed = _EffectorJumpSpeed;
		}
	}

	private void Start()
	{
		m_CoTransform = base.transform;
		if ((bool)_Camera)
		{
			// The offset is fixed at startup and later added to the target group's position, not
			// the body's.
			m_vCameraOffset = _Camera.position - m_CoTransform.position;
		}
	}

	private void Update()
	{
		if (_EnablePlayerInput)
		{
			m_CoTransform.position += (m_CoTransform.forward * Input.GetAxis("Vertical") + m_CoTransform.right * Input.GetAxis("Horizontal")) * Time.deltaTime * _MoveSpeed;
			m_CoTransform.localEulerAngles += Vector3.up * Input.GetAxis("HorizontalRight") * Time.deltaTime * _TurnSpeed;
			_Camera.position = Vector3.SmoothDamp(_Camera.position, _Targets.position + m_vCameraOffset, ref m_vRefCamPos, _CameraTime);
		}
		// Leads by the last frame's displacement times _ShiftFactor: a 0.1-unit step with factor 5
		// puts the goal 0.5 units ahead.
		_Targets.position = Vector3.SmoothDamp(_Targets.position, m_CoTransform.position + (m_CoTransform.position - m_vLastPosition) * _ShiftFactor, ref m_vRefTargetPos, 0.25f);
		m_vLastPosition = m_CoTransform.position;
		UpdateEffectors();
	}

	private void UpdateEffectors()
	{
		m_fEffectorPhase += Time.deltaTime / _EffectorJumpInterval;
		// Every _EffectorJumpInterval seconds the next effector is tested in round-robin order.
		// The index advances before use, so index 1 goes first. With 4 limbs at 0.2 s, each limb
		// is tested every 0.8 s. Resetting the phase to 0 drops any overshoot.
		if (m_fEffectorPhase >= 1f)
		{
			m_fEffectorPhase = 0f;
			m_nCurrentEffector++;
			if (m_nCurrentEffector == _LimbEffectors.Length)
			{
				m_nCurrentEffector = 0;
			}
			_LimbEffectors[m_nCurrentEffector].TestPosition();
		}
	}
}
