/*
 * Alternates the colour of the listed renderers and text meshes between an active and a not-active
 * colour every _TimeBtwBlink seconds, after an optional delay. Alpha is scaled by _FadeInOut's
 * Alpha when one is set. The component's enabled flag is the running state, so Update only ticks
 * while blinking. Once the blink limit is hit, or Stop is called, it disables itself and raises
 * EventStoppedBlinking.
 */
using System;
using UnityEngine;

public class BlinkRenderer : MonoBehaviour
{
	public int				_NumBlinks = 3;
	public bool				_Loop;
	public float			_TimeBtwBlink;
	public GameObject 		_Root;
	public Renderer[]		_Renderer;
	public TextMesh[]		_TextRenderer;
	public Color			_ActiveColor 	= Color.white;
	public Color			_NotActiveColor = Color.white;
	public DialogFadeInOut	_FadeInOut;
	public float			_Delay;
	public bool				_PlayOnAwake;
	
	public event Action		EventStoppedBlinking;
	
	private float			m_fTimer;
	private float			m_fDelay;
	private int				m_nCurrNumBlinks;
	private bool			m_bActiveBlink = true;	
	private Color			m_vColorActive;
	private Color			m_vColorNotActive;
	
	public	bool IsBlinking
	{
		get{ return enabled; }
	}
	
	public bool IsActiveBlink
	{
		get{ return m_bActiveBlink; }
	}
	
	public float Timer
	{
		get{ return m_fTimer; }
	}
	
	public float CurrentDelay
	{
		get{ return m_fDelay; }
	}
	
	private void Awake()
	{
		if( _Loop ){
			// Looping raises the limit to int.MaxValue, so the count in Update never practically
			// reaches it.
			_NumBlinks = int.MaxValue;
		}
		
		enabled = _PlayOnAwake;
		
		if( _PlayOnAwake )
		{
			StartAnim();
		}
	}
	
	private void Update()
	{
		// The delay counts down first, and the blink timer only starts once it reaches zero; delay
		// 0.5 with interval 0.2 puts the first toggle at about 0.7 seconds.
		if( m_fDelay <= 0 )
		{
			m_fTimer += Time.deltaTime;
		
			if( m_fTimer >= _TimeBtwBlink ) 
			{
				m_bActiveBlink = !m_bActiveBlink;
				
				Color vColor = m_bActiveBlink ? m_vColorActive : m_vColorNotActive;
				if( _FadeInOut ){
				vColor.a *= _FadeInOut.Alpha;
				}
				SetColor( vColor );
				
				m_fTimer = 0;
		
				// Only a switch back to active counts as a blink, so 3 blinks starting from active
				// means six colour changes.
				if( m_bActiveBlink )
				{
					++m_nCurrNumBlinks;		
					if( m_nCurrNumBlinks >= _NumBlinks )
					{
						enabled = false;
						
						if( EventStoppedBlinking != null )
						{
							EventStoppedBlinking();
						}
					}
				}		
			}
		}
		else
		{
			m_fDelay -= Time.deltaTime;
		}
	}
	
	public void StartAnim()
	{
		StartAnim( _ActiveColor, _NotActiveColor );
	}
	
	public void StartAnim( Color vColorActive, Color vColorNotActive )
	{
		// Unlike the five-argument overload, this keeps the current active flag and applies no
		// colour until the first toggle.
		m_vColorActive 	= vColorActive;
		m_vColorNotActive = vColorNotActive;
		m_nCurrNumBlinks = 0;
		m_fTimer = 0;
		m_fDelay = _Delay;
		enabled = true;
	}
	
	public void StartAnim( float fTimer, bool bActive, Color vColorActive, Color vColorNotActive, float fDelay )
	{
		m_vColorActive 	= vColorActive;
		m_vColorNotActive = vColorNotActive;
		m_nCurrNumBlinks = 0;
		m_fTimer 	= fTimer;
		m_bActiveBlink = bActive;
		m_fDelay 	= fDelay;
		
		Color vColor = m_bActiveBlink ? m_vColorActive : m_vColorNotActive;
		if( _FadeInOut ){
			vColor.a *= _FadeInOut.Alpha;
		}
		SetColor( vColor );
		
		enabled 	= true;
	}
	
	public void Stop()
	{
		if( enabled )
		{
			m_bActiveBlink = true;
			Color vColor = m_vColorActive;
			if( _FadeInOut ){
				vColor.a *= _FadeInOut.Alpha;
			}
			SetColor( vColor );
			
			enabled = false;
			
			if( EventStoppedBlinking != null )
			{
				EventStoppedBlinking();
			}			
		}
	}
	
	/// <summary>
	/// Unlike Stop(), this runs even when not blinking, so it applies the colour and raises
	/// EventStoppedBlinking regardless.
	/// </summary>
	public void Stop( Color cStopColor )
	{
		m_bActiveBlink = true;
		if( _FadeInOut ){
			cStopColor.a *= _FadeInOut.Alpha;
		}
		SetColor( cStopColor );
		
		enabled = false;
		
		if( EventStoppedBlinking != null )
		{
			EventStoppedBlinking();
		}
	}
	
	private void SetColor( Color vColor )
	{
		foreach( Renderer ren in _Renderer )
		{
			ren.material.SetColor( vColor);
		}	
		
		foreach( TextMesh txtMesh in _TextRenderer )
		{
			txtMesh.color = vColor;
		}
	}
}
