/*
 * Each frame, moves this object to the game camera's main-plane position for _Anchor, optionally
 * turning it about Y from the anchor's rotation and scaling it with the anchor's height.
 */
using UnityEngine;

public class ColliderAdjust : MonoBehaviour
{
	public			Transform						_Anchor					= null;
	public			bool							_MimicRotation;
	public			Vector3							_MimicVector;
	public			float							_ScaleChangeFactor;

	private			Transform						m_CoTransform;
	private			Transform						m_Target;


	void Start()
	{
		if(GameCamera.singleton == null)
		{
			enabled = false;
			return;
		}
		
		if(Camera.main)
		{
			m_Target = Camera.main.transform;
		}
		
		m_CoTransform = transform;
		if(!_Anchor			&&
		   collider)
		{
			_Anchor = m_CoTransform;
		}
	}
	void LateUpdate()
	{
		if(	 !TSingleton<Stage>.singleton._BonusStage)
		{
			Vector3			vPos1	= _Anchor.position;
			vPos1.z					+= GameCamera.GetFastPosOffset(vPos1);
			float			fDist	= vPos1.z - GameCamera.singleton.Position.z;
			// Outside bonus stages, anchors more than 10 units behind or 11 units ahead of the
			// camera along z are skipped.
			if(fDist < -10.0f ||
			   fDist > 11.0f)
			{
				return;
			}
		}

		if(m_Target)
		{
			m_CoTransform.position	= GameCamera.singleton.GetMainPlanePosition(_Anchor.position);
			
			if(_MimicRotation)
			{
				Vector3		vRot1	= _Anchor.eulerAngles;
				// Maps each angle into -180..180, so 350 becomes -10, before weighting it by
				// _MimicVector.
				if(vRot1.x > 180.0f)
				{
					vRot1.x	-= 360.0f;
				}
				if(vRot1.y > 180.0f)
				{
					vRot1.y	-= 360.0f;
				}
				if(vRot1.z > 180.0f)
				{
					vRot1.z	-= 360.0f;
				}
				m_CoTransform.eulerAngles	= Vector3.up * (vRot1.x * _MimicVector.x +
															vRot1.y * _MimicVector.y +
															vRot1.z * _MimicVector.z);
			}
			if(_ScaleChangeFactor != 0.0f)
			{
				// Example: a height of 2 and a factor of 0.1 give a scale of 1.2.
				m_CoTransform.localScale	= Vector3.one + Vector3.one * (_Anchor.position.y * _ScaleChangeFactor);
			}
		}
		else if(Camera.main)
		{
			m_Target				= Camera.main.transform;
		}
	}
}
