/*
 * Animates a BorderedGUI's Szerokosc between _WidthFrom and _WidthTo over _ScaleTime unscaled
 * seconds, shaped by the _Anim curve. Setting Visible only requests MOVE_IN or MOVE_OUT. Update
 * then advances the timer each frame and, at either end, settles into ACTIVE or HIDE and raises
 * _EvEndShowing or _EvEndHiding. SetVisible jumps straight to the end state and raises neither
 * event.
 */
using UnityEngine;

public class BorderedGUIScaleFromTo : DialogInOut 
{
	protected enum EState
	{
		HIDE,
		MOVE_IN,
		ACTIVE,
		MOVE_OUT,   
	}	
	public float			_WidthFrom;
	public float			_WidthTo;
	public AnimationCurve	_Anim;
	
	public float			_ScaleTime 			= 0.50f;
	
	public BorderedGUI		_BorderGUI;
	
	protected EState		m_eState;
	protected float			m_fTimer;
	
	protected float			m_fDelta;
	
	public override bool Visible
	{
		get
		{
			return m_eState != EState.HIDE;
		}
		
		set
		{
			if( value )
			{
				if( m_eState == EState.HIDE || m_eState == EState.MOVE_OUT )
				{
					m_eState = EState.MOVE_IN;
				}
			}
			else
			{
				if( m_eState == EState.ACTIVE || m_eState == EState.MOVE_IN )
				{
					m_eState = EState.MOVE_OUT;
				}
			}
		}
	}
	
	public override bool IsActive
	{
		get{ return m_eState == EState.ACTIVE; }
	}
	
	protected override void Awake()
	{
		// The range is cached once here, so changing _WidthFrom or _WidthTo after Awake does not
		// change what SetPos uses.
		m_fDelta = _WidthTo - _WidthFrom;
		
		base.Awake();
	}
	
	private void Update()
	{
		switch( m_eState )
		{
			case EState.HIDE :
			{
				break;	
			}
			
			case EState.MOVE_IN :
			{
				UpdateMoveIn();
				break;	
			}
			
			case EState.ACTIVE :
			{
				break;	
			}
			
			case EState.MOVE_OUT :
			{
				UpdateMoveOut();
				break;	
			}
		}	
	}
	
	private void UpdateMoveOut()
	{
		// Hiding counts down from the current timer, so a hide requested midway through showing
		// shrinks back from the width already reached.
		m_fTimer -= Time.unscaledDeltaTime;		
		
		if( m_fTimer > 0.0f )
		{
			SetPos( m_fTimer / _ScaleTime );
		}
		else
		{
			m_fTimer = 0.0f;
			SetPos( 0.0f );
			
			m_eState = EState.HIDE;
			
			if( _EvEndHiding != null )
			{
				_EvEndHiding();

			}
		}
	}
	
	private void UpdateMoveIn()
	{
		m_fTimer += Time.unscaledDeltaTime;

		if( m_fTimer < _ScaleTime )
		{
			SetPos( m_fTimer / _ScaleTime );
		}
		else
		{
			m_fTimer = _ScaleTime;
			SetPos( 1.0f );
			
			m_eState = EState.ACTIVE;
			
			if( _EvEndShowing != null )
			{
				_EvEndShowing();
			}
		}
	}
	
	protected virtual void SetPos( float fPos )
	{
		// Example: from 100 to 300 with a curve value of 0.5 gives a width of 200.
		_BorderGUI.Szerokosc = _WidthFrom + m_fDelta * _Anim.Evaluate( fPos );
	}	
	
	public override void SetVisible( bool bVisible )
	{
		if( bVisible )
		{
			SetPos(1.0f);
			
			m_eState = EState.ACTIVE;
			m_fTimer = _ScaleTime;
		}
		else
		{
			SetPos(0.0f);
			
			m_eState = EState.HIDE;
			m_fTimer = 0.0f;
		}
	}
	
	public override void ResetComponent()
	{
		SetVisible( false );
	}
}
