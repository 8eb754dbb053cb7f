/*
 * Keeps the object _Offset units from _Pivot on the line toward the main camera, updated every
 * frame and in the editor; a negative offset puts it on the far side.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FixedGlow : MonoBehaviour
{
	public Transform _Pivot;
	public float _Offset;
	
	private Transform m_CoTransform;
	private Transform m_CameraTransform;
	
	private Transform CoTransform
	{
		get
		{
			if (!m_CoTransform)
			{
				m_CoTransform = transform;
			}
			
			return m_CoTransform;
		}
	}
	
	private Transform CameraTransform
	{
		get
		{
			if (!m_CameraTransform)
			{
				m_CameraTransform = Camera.main.transform;
			}
			
			return m_CameraTransform;
		}
	}
	
	void Update()
	{
		Vector3 dir = (CameraTransform.position - _Pivot.position).normalized;
		Vector3 offset = dir * _Offset;
		
		CoTransform.position = _Pivot.position + offset;
	}
}
