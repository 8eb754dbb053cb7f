/*
 * Shows and hides a dialog by sliding its local position between two points along an animation
 * curve. A four-state machine, advanced each frame in Update, drives the movement. The Visible
 * setter only changes the state; UpdateMoveIn and UpdateMoveOut advance the timer, place the
 * object and raise the end-of-showing or end-of-hiding event when a move completes.
 */
using UnityEngine;

public class DialogMoveFromTo : DialogInOut
{
	protected enum EState
	{
		HIDE,
		MOVE_IN,
		ACTIVE,
		MOVE_OUT
	}
	
	public float		_MoveTime = 0.5f;
	public Vector3		_PositionFrom;
	public Vector3		_PositionTo;
	public AnimationCurve	_Anim;
	public bool	_DeactivateObjectOnHide = false;
	
	protected EState 	m_eState = EState.HIDE;
	protected float		m_fTimer = 0.0f;
	protected Transform	m_COTransform;
	protected Vector3	m_vDir;
	
	// Set or Get if is Dialog visible
	public override bool Visible 
	{ 
		get { return m_eState != EState.HIDE;} 
		set
		{
			// Turning around mid-move keeps the timer, so a dialog that is half slid out slides
			// back in from where it is.
			if (value == true)
			{
				gameObject.SetActive(true);
				if (m_eState == EState.HIDE || m_eState == EState.MOVE_OUT)
				{
					m_eState = EState.MOVE_IN;
				}
			} else {
				
				if (m_eState == EState.ACTIVE || m_eState == EState.MOVE_IN)
				{
					m_eState = EState.MOVE_OUT;					
				}
			}
		}
	}
	
	// Return TRUE if Dialog is fully shown
	public override bool IsActive 
	{ 
		get { return m_eState == EState.ACTIVE; } 
	}
	
	protected override void Awake()
	{
		m_COTransform = transform;
		// The direction is cached before base.Awake runs; changing the endpoints later needs
		// SetFromTo to keep it in step.
		m_vDir = _PositionTo - _PositionFrom;
		base.Awake();
	}

	void Update () 
	{
		switch (m_eState)
		{
			case EState.HIDE:		break;
			case EState.MOVE_IN:	UpdateMoveIn();		break;
			case EState.ACTIVE:		break;
			case EState.MOVE_OUT:	UpdateMoveOut();	break;
		}
	}

	void UpdateMoveOut()
	{
		// Unscaled time keeps dialogs moving while the game's time scale is zero.
		m_fTimer -= Time.unscaledDeltaTime;
		if (m_fTimer > 0.0f)
		{
			// Example: a _MoveTime of 0.5 and a timer of 0.2 give a curve input of 0.4.
			SetPos(m_fTimer / _MoveTime);
		} else {
			m_fTimer = 0.0f;
			
			SetPos(0.0f);
			m_eState = EState.HIDE;
			gameObject.SetActive(!_DeactivateObjectOnHide);
		
			if (_EvEndHiding != null)
				_EvEndHiding();
		}
	}
	
	void UpdateMoveIn()
	{
		m_fTimer += Time.unscaledDeltaTime;
		if (m_fTimer < _MoveTime)
		{
			SetPos(m_fTimer / _MoveTime);
		} else {

			m_fTimer = _MoveTime;
			
			SetPos(1.0f);
			
			m_eState = EState.ACTIVE;
			
			if (_EvEndShowing != null)
				_EvEndShowing();
			
		}
	}

	protected virtual void SetPos(float fPos)
	{
		m_COTransform.localPosition =  _PositionFrom + m_vDir * _Anim.Evaluate(fPos);
	}
	
	/// <summary>
	/// Places the object by plain linear interpolation, skipping the curve and leaving the state
	/// and timer unchanged.
	/// </summary>
	public virtual void SetPosNow(float fPercent)
	{
		m_COTransform.localPosition = Vector3.Lerp(_PositionFrom, _PositionTo, fPercent);
	}
	
	/// <summary>
	/// Jumps straight to the end state without raising the end-of-showing or end-of-hiding event.
	/// </summary>
	public override void SetVisible(bool bVisible)
	{
			// Special instance -> set visible / not visible
			if (bVisible)
			{
				SetPos(1.0f);
				m_eState = EState.ACTIVE;
				gameObject.SetActive(true);
				m_fTimer = _MoveTime;
			} else {
				SetPos(0.0f);
				m_eState = EState.HIDE;
				gameObject.SetActive(!_DeactivateObjectOnHide);
				m_fTimer = 0.0f;
			}
	}
	
	public override void ResetComponent()
	{
		SetVisible(false);
	}
	
	public void SetFromTo(Vector3 vFrom, Vector3 vTo)
	{
		_PositionFrom = vFrom;
		_PositionTo = vTo;
		
		m_vDir = _PositionTo - _PositionFrom;		
	}
}
