/*
 * Scrolls a root transform along x by touch drag, with overscroll, momentum and snap-back. A press
 * records the start point and turns Update off, and each move shifts _Root directly. A release
 * turns Update on to coast and then ease into range. SetFocus jumps to the negated local x of a
 * target and MoveTo glides there. m_vDestPosition is the resting target, clamped into _MinMaxPosX
 * on release and while coasting.
 */
using UnityEngine;
using System;

public class StagesMover : TStagesMover
{
	/// <summary>
	/// Only x is read: it widens both ends of the range while dragging or coasting.
	/// </summary>
	public	Vector2			_MinMaxDrag;
	public	Vector2			_MinMaxPosX;

	public	float			_BackSpeed	= 5.0f;
	public	float			_DampingSpeed	= 7.0f;

	public	float			_SpeedMultiplierOnTouchUp = 1.0f;

	public	Transform		_Root;

	protected	Vector3		m_vDestPosition;
	protected	Vector3		m_vPrevPosition;
	/// <summary>
	/// World x movement of the last drag step, reused as per-frame momentum after release.
	/// </summary>
	protected	Vector3		m_vDeltaSpeed;

	protected	Camera		m_COGUICamera;

	protected override void	Awake	(	)
	{
		base.Awake ();

		this.enabled	= false;
	}

	public override bool	EvBtnDown	(	Ray					coRay,
											int					nID,
											Vector3				vPos,
											Camera				coCamera,
											Action<TDialogComponent, int, Camera>	performAction	)
	{
		bool IsSuccess	= base.EvBtnDown (coRay, nID, vPos, coCamera, performAction);

		if (IsSuccess)
		{
			m_vPrevPosition		= vPos;
			m_vDestPosition		= _Root.localPosition;
			this.enabled		= false;
		}

		return IsSuccess;
	}

	/// <summary>
	/// For each move of the pressing touch, the world x delta from the last point moves the root,
	/// ignoring steps under 0.2 units. The result is clamped to the range widened by _MinMaxDrag.x.
	/// </summary>
	public override void	EvBtn		(	TDialog.InputData	cInputData	)
	{
		if (m_nTouchID == cInputData.nID)
		{
			m_vDeltaSpeed		= cInputData.coCamera.ScreenToWorldPoint (cInputData.vPos) - cInputData.coCamera.ScreenToWorldPoint (m_vPrevPosition);
			m_vDeltaSpeed.y		= 0.0f;
			m_vDeltaSpeed.z		= 0.0f;

			if (Mathf.Abs (m_vDeltaSpeed.x) < 0.2f)
			{
				m_vDeltaSpeed.x	= 0.0f;
			}

			Vector3	vPos		= _Root.localPosition + m_vDeltaSpeed;
			vPos.x	= Mathf.Clamp (vPos.x, _MinMaxPosX.x - _MinMaxDrag.x, _MinMaxPosX.y + _MinMaxDrag.x);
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
			// Released outside the resting range: momentum is dropped, so the root only eases
			// back.
			if (m_vDestPosition.x < _MinMaxPosX.x || m_vDestPosition.x > _MinMaxPosX.y)
			{
				m_vDeltaSpeed	= Vector3.zero;
			}
			else
			{
				m_vDeltaSpeed.x *= _SpeedMultiplierOnTouchUp;
			}
			
			m_vDestPosition.x	= Mathf.Clamp (m_vDestPosition.x, _MinMaxPosX.x, _MinMaxPosX.y);
			
			// Hands control to Update for coasting and settling.
			this.enabled		= true;
			m_vPrevPosition		= vPos;
		}

		return IsSuccess;
	}

	// Update is called once per frame
	void Update ()
	{
		// Coasting: the x speed decays by lerp, so with _DampingSpeed 7 at 60 fps about 11.7% is
		// lost each frame. Reaching the widened limit zeroes momentum, and the target follows the
		// position, clamped into range.
		if (m_vDeltaSpeed.magnitude > 0.002f)
		{
			m_vDeltaSpeed.x			= Mathf.Lerp (m_vDeltaSpeed.x, 0.0f, _DampingSpeed * Time.deltaTime);
			
			Vector3	vPos			= _Root.localPosition + m_vDeltaSpeed;
			
			if (vPos.x < _MinMaxPosX.x - _MinMaxDrag.x || vPos.x > _MinMaxPosX.y + _MinMaxDrag.x)
			{
				m_vDeltaSpeed		= Vector3.zero;
			}
			
			vPos.x					= Mathf.Clamp (vPos.x, _MinMaxPosX.x - _MinMaxDrag.x,
				_MinMaxPosX.y + _MinMaxDrag.x);
			
			_Root.localPosition		= vPos;
			
			m_vDestPosition			= vPos;
			
			m_vDestPosition.x		= Mathf.Clamp (m_vDestPosition.x, _MinMaxPosX.x, _MinMaxPosX.y);
		}
		else
		{
			// Settling: eases toward the target and stops updating once within 0.002.
			_Root.localPosition		= Vector3.Lerp (_Root.localPosition, m_vDestPosition, _BackSpeed * Time.deltaTime);
			
			
			if ((m_vDestPosition - _Root.localPosition).magnitude < 0.002f)
			{
				this.enabled		= false;
			}
		}
	}

	public override void	SetFocus	(	Vector3				vLocalPos	)
	{
		vLocalPos.y				= 0.0f;
		vLocalPos.z				= 0.0f;

		// Negating places a target at local x 3 under a root x of -3, clamped to range.
		vLocalPos.x				*= -1.0f;

		Vector3					vPos	= _Root.localPosition;
		vPos.x					= Mathf.Clamp (vLocalPos.x, _MinMaxPosX.x, _MinMaxPosX.y);
		_Root.localPosition		= vPos;
		m_vDestPosition			= vPos;

		this.enabled			= false;
	}

	/// <summary>
	/// Same target as SetFocus but reached by easing in Update; remaining momentum above 0.002 runs
	/// first and resets the target.
	/// </summary>
	public override void	MoveTo	(	Vector3				vLocalPos	)
	{
		vLocalPos.y				= 0.0f;
		vLocalPos.z				= 0.0f;
		
		vLocalPos.x				*= -1.0f;
		
		Vector3					vPos	= _Root.localPosition;
		vPos.x					= Mathf.Clamp (vLocalPos.x, _MinMaxPosX.x, _MinMaxPosX.y);
		m_vDestPosition			= vPos;
		
		this.enabled			= true;
	}
}
