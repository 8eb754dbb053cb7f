/*
 * Drag-scrolls _Root along local y, with overscroll, momentum and easing back into _MinMaxPosY.
 * Presses record the start point and disable Update, moves shift the root, and a release enables
 * coasting and settling. Focus targets are measured from the root's initial y captured in Awake.
 * The last three overrides report y as the axis this mover changes.
 */
using UnityEngine;
using System;

public class StagesMoverVertical : TStagesMover
{
	/// <summary>
	/// Only x is read, as the overscroll added at both ends of the y range.
	/// </summary>
	public	Vector2			_MinMaxDrag;
	public	Vector2			_MinMaxPosY;

	public	float			_BackSpeed	= 5.0f;
	public	float			_DampingSpeed	= 7.0f;

	public	float			_SpeedMultiplierOnTouchUp = 1.0f;

	public	Transform		_Root;

	protected	Vector3		m_vDestPosition;
	protected	Vector3		m_vPrevPosition;
	protected	Vector3		m_vDeltaSpeed;

	protected	Camera		m_COGUICamera;
	/// <summary>
	/// Captured in Awake, so _Root must be assigned before then.
	/// </summary>
	protected	Vector3		m_vInitPos;

	protected override void	Awake	(	)
	{
		base.Awake ();
		
		this.enabled	= false;
		m_vInitPos		= _Root.localPosition;
	}

	public override bool	EvBtnDown	(	Ray					coRay,
											int					nID,
											Vector3				vPos,
											Camera				coCamera,
											Action<TDialogComponent, int, Camera>	performAction	)
	{
		bool	IsSuccess		= base.EvBtnDown (coRay, nID, vPos, coCamera, performAction);
		
		if (IsSuccess)
		{
			m_vPrevPosition		= vPos;
			// The resting target starts at the current spot, and Update stays off while the finger
			// drives the root.
			m_vDestPosition		= _Root.localPosition;
			this.enabled		= false;
		}
		
		return IsSuccess;
	}
	
	public override void	EvBtn		(	TDialog.InputData	cInputData	)
	{
		if (m_nTouchID == cInputData.nID)
		{
			// World y delta since the last point, with x and z zeroed; steps under 0.2 units are
			// ignored.
			m_vDeltaSpeed		= cInputData.coCamera.ScreenToWorldPoint (cInputData.vPos) - cInputData.coCamera.ScreenToWorldPoint (m_vPrevPosition);
			m_vDeltaSpeed.x		= 0.0f;
			m_vDeltaSpeed.z		= 0.0f;
			
			if (Mathf.Abs (m_vDeltaSpeed.y) < 0.2f)
			{
				m_vDeltaSpeed.y	= 0.0f;
			}
			
			Vector3	vPos		= _Root.localPosition + m_vDeltaSpeed;
			vPos.y	= Mathf.Clamp (vPos.y, _MinMaxPosY.x - _MinMaxDrag.x, _MinMaxPosY.y + _MinMaxDrag.x);
			_Root.localPosition	= vPos;
			
			m_vPrevPosition		= cInputData.vPos;
			
			m_vDestPosition		= vPos;
		}
	}
	
	public override bool	EvBtnUp		(	Ray					coRay,
											int					nID,
											Vector3				vPos,
											Camera				coCamera,
											Action<TDialogComponent, int, Camera>	performAction	)
	{
		bool	IsSuccess		= base.EvBtnUp (coRay, nID, vPos, coCamera, performAction);
		
		if (IsSuccess)
		{
			// Outside the range on release: no momentum, and the root eases back to the clamped
			// target.
			if (m_vDestPosition.y < _MinMaxPosY.x || m_vDestPosition.y > _MinMaxPosY.y)
			{
				m_vDeltaSpeed	= Vector3.zero;
			}
			else
			{
				// Inside the range, momentum is scaled, so 1.5 turns a 0.4 step into 0.6 per
				// frame.
				m_vDeltaSpeed.y *= _SpeedMultiplierOnTouchUp;
			}
			
			m_vDestPosition.y	= Mathf.Clamp (m_vDestPosition.y, _MinMaxPosY.x, _MinMaxPosY.y);
			
			this.enabled		= true;
			m_vPrevPosition		= vPos;
		}
		
		return IsSuccess;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// While speed exceeds 0.002, the y step decays toward zero and moves the root. Hitting the
		// overscroll limit stops it, and the target follows the position, clamped into range.
		if (m_vDeltaSpeed.magnitude > 0.002f)
		{
			m_vDeltaSpeed.y			= Mathf.Lerp (m_vDeltaSpeed.y, 0.0f, _DampingSpeed * Time.deltaTime);
			
			Vector3	vPos			= _Root.localPosition + m_vDeltaSpeed;
			
			if (vPos.y < _MinMaxPosY.x - _MinMaxDrag.x || vPos.y > _MinMaxPosY.y + _MinMaxDrag.x)
			{
				m_vDeltaSpeed		= Vector3.zero;
			}
			
			vPos.y					= Mathf.Clamp (vPos.y, _MinMaxPosY.x - _MinMaxDrag.x,
			                                       _MinMaxPosY.y + _MinMaxDrag.x);
			
			_Root.localPosition		= vPos;
			
			m_vDestPosition			= vPos;
			
			m_vDestPosition.y		= Mathf.Clamp (m_vDestPosition.y, _MinMaxPosY.x, _MinMaxPosY.y);
		}
		else
		{
			// Once momentum is gone, eases toward the target at _BackSpeed and disables within
			// 0.002.
			_Root.localPosition		= Vector3.Lerp (_Root.localPosition, m_vDestPosition, _BackSpeed * Time.deltaTime);
			
			
			if ((m_vDestPosition - _Root.localPosition).magnitude < 0.002f)
			{
				this.enabled		= false;
			}
		}
	}

	public override void	SetFocus	(	Vector3				vLocalPos	)
	{
		vLocalPos.x				= 0.0f;
		vLocalPos.z				= 0.0f;

		vLocalPos.y				*= -1.0f;

		Vector3					vPos	= _Root.localPosition;
		// The target is initial y minus the item's y: with initial y 1 and item y -4 the root
		// jumps to 5, clamped to range.
		vPos.y					= Mathf.Clamp (m_vInitPos.y + vLocalPos.y, _MinMaxPosY.x, _MinMaxPosY.y);
		_Root.localPosition		= vPos;
		m_vDestPosition			= vPos;

		this.enabled			= false;
	}

	public override void	MoveTo		(	Vector3				vLocalPos	)
	{
		vLocalPos.x				= 0.0f;
		vLocalPos.z				= 0.0f;
		
		vLocalPos.y				*= -1.0f;
		
		Vector3					vPos	= _Root.localPosition;
		// Same target as SetFocus, reached by easing in Update.
		vPos.y					= Mathf.Clamp (m_vInitPos.y + vLocalPos.y, _MinMaxPosY.x, _MinMaxPosY.y);
		m_vDestPosition			= vPos;
		
		this.enabled			= true;
	}

	protected override float GetChangingValue(ref Vector3 vValue)
	{
		// Y is the single axis this mover changes.
		return vValue.y;
	}

	protected override void SetChangingValue(ref Vector3 vValue, float fValue)
	{
		vValue.y	= fValue;
	}

	protected override void ClearNotChangingValue(ref Vector3 vValue)
	{
		// X and z are cleared so only y remains.
		vValue.x	= 0.0f;
		vValue.z	= 0.0f;
	}
}
