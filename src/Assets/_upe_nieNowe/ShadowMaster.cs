/*
 * Makes this object follow a parent's position and yaw with fixed offsets, optionally narrowing
 * its x scale as the parent rolls. SwitchToSecondary changes the followed transform when a
 * secondary is set.
 */
using UnityEngine;

public class ShadowMaster : MonoBehaviour
{
	public Transform		_Parent;
	public Transform		_SecondaryParent;
	public Vector3			_Offset;
	public Vector3			_RotationOffset;
	public bool				_ControlScale;
	public bool				IsTank;

	private Transform		m_CurrentParent;

	private Transform		m_CoTransform;
	private Vector3			m_vScale = Vector3.one;

	// Use this for initialization
	void Start()
	{
		m_CoTransform = transform;
		m_CurrentParent = _Parent;
		m_vScale = m_CoTransform.localScale;
	}

	// Update is called once per frame
	void Update()
	{
		Vector3 position = m_CurrentParent.position + _Offset;
		if (!IsTank)
			position.y = Mathf.Min(m_CurrentParent.position.y, _Offset.y);
		m_CoTransform.position = position;
		m_CoTransform.eulerAngles = Vector3.up * m_CurrentParent.eulerAngles.y + _RotationOffset;

		if (_ControlScale)
		{
			float fZAngle = m_CurrentParent.eulerAngles.z;
			fZAngle = fZAngle > 180 ? fZAngle - 360 : fZAngle;
			// Roll is mapped to ±180 and measured from 10 degrees, e.g. z = 350 gives -10, then
			// 20.
			fZAngle = Mathf.Abs(fZAngle - 10);

			Vector3 vNewScale = m_vScale;
			// With a base x scale of 1 and 20 degrees, x becomes 1 - 20/180 ≈ 0.89.
			vNewScale.x = 1 - vNewScale.x * fZAngle / 180.0f;
			m_CoTransform.localScale = vNewScale;
		}
	}

	public void SwitchToSecondary()
	{
		if (_SecondaryParent)
		{
			m_CurrentParent = _SecondaryParent;
		}
	}
}
