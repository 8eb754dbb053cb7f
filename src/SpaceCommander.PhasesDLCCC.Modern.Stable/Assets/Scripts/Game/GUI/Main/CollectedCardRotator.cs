/*
 * Flips a card 180 degrees with Go tweens when it is tapped or swiped, or when D-pad left or right
 * is pressed. The sign of m_fDist picks the flip direction. Input handlers are attached in
 * EvAnimationShowingCompleted and dropped once the game panel's Next button is pressed. Input
 * arriving mid-flip is queued, only the latest is kept, and it is replayed when the tween
 * completes. Trail renderers are shown and their texture offset is driven while the card is
 * turning.
 */
using UnityEngine;

public class CollectedCardRotator : MonoBehaviour
{
	public float			_RotationTime 		= 1;
	public float			_TouchPressedTime 	= 0.3f;
	public float			_ScreenDistPercent 	= 0.1f;
	public Collider			_Collider;
	public Transform		_RotatedObject;
	public GameObject		_Card;
	public GameObject		_Frame;
	public GameObject		_Rewers;
	public Camera			_Camera;
	public TextMesh			_Number;
	public TextMesh			_Label;
	public GameObject		_Icon;
	public Shader			_TextShaderHack;
	public Texture2D		_GoldFrameTexture;
	public GoEaseType		_EasyType;
	public Renderer[]		_Trails;
	public float			_TrailTextureOffset 	= 0.6f;
	public float			_TrailDampTime			= 0.4f;
	
	private bool 			m_bEnabled;
	private bool			m_bFrontVisible = true;
	private bool			m_bRotatePressed;
	/// <summary>
	/// -1 means no touch is tracked; only one touch is followed at a time, and it must begin on
	/// _Collider.
	/// </summary>
	private int 			m_nTouchID = -1;
	private Vector3			m_vTouchScreenPos = Vector3.zero;
	private float			m_fTouchTime;
	private float			m_fDist;
	private float			m_fNextDist;
	private Material[]		m_TrailMaterials;
	private float			m_fAngle;
	private Quaternion		m_qPrevRotation;
	private float			m_fAngleSmoothDampVelocity;
	private bool			m_bTrailEnabled;
	private bool			m_bDismissed;
	
	private void Awake()
	{
		// Renderer.material yields per-renderer instances, so the offsets set in Update affect
		// only these trails.
		if( _Trails != null && _Trails.Length > 0 )
		{
			m_TrailMaterials = new Material[ _Trails.Length ];
			for( int i=0; i<_Trails.Length; ++i )
			{
				m_TrailMaterials[i] = _Trails[i].material;
				_Trails[i].enabled = false;
			}
		}
	}
	
	private void Start()
	{
		DialogGamePanel.EventBtnNextPressed += EvGamePanelDismissed;
	}
	
	private void Update()
	{
		// Accumulates the angle turned since last frame, capped at 120; at 50 degrees the offset x
		// is 1 - 0.5 = 0.5, times _TrailTextureOffset.
		float fNewAngle = Quaternion.Angle( m_qPrevRotation, _RotatedObject.localRotation );
		m_qPrevRotation = _RotatedObject.localRotation;
		m_fAngle = Mathf.Clamp( m_fAngle + fNewAngle, -120.0f, 120.0f );

		Vector2 vTextureOffset = Vector2.zero;
		vTextureOffset.x = 1.0f - Mathf.Clamp01( m_fAngle / 100.0f );

		for( int i=0; i<m_TrailMaterials.Length; ++i )
		{
			m_TrailMaterials[i].mainTextureOffset = vTextureOffset * _TrailTextureOffset;
		}

		// The angle decays toward zero over about _TrailDampTime. Below 1 degree the trails switch
		// off, and renderers are only touched when that state changes.
		m_fAngle = Mathf.SmoothDamp( m_fAngle, 0, ref m_fAngleSmoothDampVelocity, _TrailDampTime );

		bool bNewTrailEnabled = (Mathf.Abs(m_fAngle) < 1.0f) ? false : true;
		if( bNewTrailEnabled != m_bTrailEnabled )
		{
			m_bTrailEnabled = bNewTrailEnabled;
			for( int i=0; i<_Trails.Length; ++i )
			{
				_Trails[i].enabled = bNewTrailEnabled;
			}
		}
	}
	
	private void OnDestroy()
	{
		UnregisterEvents();
		DialogGamePanel.EventBtnNextPressed -= EvGamePanelDismissed;	
	}
	
	private void RegisterEvents()
	{
		// After dismissal, input stays detached even if a showing animation completes later.
		if( !m_bDismissed )
		{
			GameInput.EventTouchDown 		+= EvTouchPressed;
			GameInput.EventTouchUp   		+= EvTouchUp;
			GameInput.EventGamePadButtonPressed += EvGamePadPressed;		
		}
	}
	
	private void UnregisterEvents()
	{	
		GameInput.EventTouchDown 		-= EvTouchPressed;
		GameInput.EventTouchUp  	 	-= EvTouchUp;
		GameInput.EventGamePadButtonPressed -= EvGamePadPressed;	
	}
	
	private void EvAnimationShowingCompleted()
	{
		m_bRotatePressed = false;
		m_bEnabled = true;
		
		// Unregistering first stops a repeated call from attaching each handler twice.
		UnregisterEvents();
		RegisterEvents();
	}
	
	private void EvGamePanelDismissed()
	{
		m_bDismissed = true;
		UnregisterEvents();
		UnregisterEvents();
	}
	
	private void EvGamePadPressed(  GamePad.EGamePadButton eButton, int nGamePadId )
	{
		if( eButton == GamePad.EGamePadButton.DPadLeft || eButton == GamePad.EGamePadButton.DPadRight )
		{
			if( m_bEnabled )
			{
				// The D-pad gives a fixed -1 or 1, since StartRotation only uses the sign.
				m_fDist = (eButton == GamePad.EGamePadButton.DPadLeft) ? -1 : 1;
				
				StartRotation();
				
				m_bEnabled 		= false;
				m_bFrontVisible = !m_bFrontVisible;
				m_bRotatePressed 	= false;
				
				audio.Play();
			}
			else
			{
				m_fNextDist = (eButton == GamePad.EGamePadButton.DPadLeft) ? -1 : 1;
				
				m_bRotatePressed = true;
			}
		}
	}
	
	private void EvTouchPressed( int nTouchID )
	{
		if( m_nTouchID == -1 )
		{
			Ray ray = _Camera.ScreenPointToRay( GameInput.GetPosition(nTouchID) );
			RaycastHit hit;
			
			if( _Collider.Raycast(ray, out hit, Mathf.Infinity) )
			{
				m_nTouchID = nTouchID;
				m_vTouchScreenPos = GameInput.GetPosition(m_nTouchID);
				m_fTouchTime = Time.time;
			}
		}
	}
	
	private void EvTouchUp( int nTouchID )
	{
		if( nTouchID == m_nTouchID )
		{
			if( m_bEnabled )
			{
				// This is horizontal travel as a share of screen width: 80 px on an 800 px screen
				// is 0.1, which passes the default threshold if released within 0.3 s. A weaker or
				// slower gesture keeps the old m_fDist, yet the card still flips.
				float fDist = (GameInput.GetPosition(m_nTouchID).x - m_vTouchScreenPos.x) / Screen.width;
					
				if( Mathf.Abs(fDist) >= _ScreenDistPercent && Time.time - m_fTouchTime < _TouchPressedTime )
				{
					m_fDist = fDist;
				}
				
				StartRotation();
				
				m_bEnabled 			= false;
				m_bFrontVisible 	= !m_bFrontVisible;
				m_bRotatePressed 	= false;
				
				audio.Play();
			}
			else
			{
				// During a flip the release is queued; a weak gesture leaves m_fNextDist at its
				// previous value.
				float fDist = (GameInput.GetPosition(m_nTouchID).x - m_vTouchScreenPos.x) / Screen.width;
					
				if( Mathf.Abs(fDist) >= _ScreenDistPercent && Time.time - m_fTouchTime < _TouchPressedTime )
				{
					m_fNextDist = fDist;
				}

				m_bRotatePressed = true;
			}
			
			m_nTouchID = -1;
		}
	}
	
	private void StartRotation()
	{
		for( int i=0; i<_Trails.Length; ++i )
		{
			float	fSign	= m_fDist >= 0 ? 1.0f : -1.0f;
			Vector3 vScale	= _Trails[i].gameObject.transform.localScale;
			vScale.x		= fSign * Mathf.Abs( vScale.x );
			_Trails[i].gameObject.transform.localScale = vScale;
		}
		
		if( m_bFrontVisible )
		{
			// From the front, the card snaps to 180 around Y and tweens Z to +180 or -180. From
			// the back, it tweens from its current rotation to Z of +0.1 or -0.1, by direction.
			_RotatedObject.localRotation = Quaternion.Euler( 0, 180, 0 );
			
			if( m_fDist >= 0 )
			{				
				Go.to( _RotatedObject, _RotationTime, new GoTweenConfig().localRotation(Quaternion.Euler(0, 180, 180), false).setEaseType(_EasyType).onComplete(EvRotationCompleted));
			}
			else
			{				
				Go.to( _RotatedObject, _RotationTime, new GoTweenConfig().localRotation(Quaternion.Euler(0, 180, -180), false).setEaseType(_EasyType).onComplete(EvRotationCompleted));
			}
		}
		else
		{
			if( m_fDist >= 0 )
			{
				Go.to( _RotatedObject, _RotationTime, new GoTweenConfig().localRotation(Quaternion.Euler(0, 180, 0.1f), false).setEaseType(_EasyType).onComplete(EvRotationCompleted));
			}
			else
			{
				Go.to( _RotatedObject, _RotationTime, new GoTweenConfig().localRotation(Quaternion.Euler(0, 180, -0.1f), false).setEaseType(_EasyType).onComplete(EvRotationCompleted));
			}
		}
	}
	
	private void EvRotationCompleted( AbstractGoTween coTween)
	{
		// This re-enables input, then replays at most one queued flip.
		m_bEnabled = true;
		
		Go.removeTween( coTween );
		
		if( m_bRotatePressed )
		{
			m_fDist = m_fNextDist;
			m_bRotatePressed = false;
			
			StartRotation();
			
			m_bEnabled 		= false;
			m_bFrontVisible = !m_bFrontVisible;
			m_bRotatePressed = false;
			
			audio.Play();
		}
	}
}
