/*
 * Tracks a logical resolution separately from the native screen size, which is captured when the
 * type is first used. Before the singleton exists, SetResolution only records the logical size,
 * and Awake applies it. On the instance, SetResolution replaces sizes of 128 or less with the
 * native size, rescales DPI, persists the size and starts ChangeResolution. ChangeResolution keeps
 * the clear camera enabled around Screen.SetResolution and then raises ResolutionChangedEvent.
 * FixedResolution is always true, so the instance path changes anything only when bForce is set.
 */
using UnityEngine;
using System;
using System.Collections;

public class ScreenManager : TSingleton< ScreenManager >
{
	private Camera								m_CoClearCamera;

	static private int							m_nWidth;
	static private int							m_nHeight;
	static private float						m_fDPI;
	static private float						m_fAspectRatio = 1.0f;

	static private int							m_nScreenWidth;
	static private int							m_nScreenHeight;
	static private float						m_fScreenDPI;
	/// <summary>
	/// This is the multiplier SetLowResolution(true) applies to the native size; QualityManager
	/// sets it to 1.0.
	/// </summary>
	static private float						m_fScreenScaleLow = 1.0f;
	static private float						m_fScreenScale = 1.0f;

	static public event Action< int, int >		ResolutionChangedEvent;

	static public bool							FixedResolution { get { return true; } }
	static public int							Width { get { return m_nWidth; } }
	static public int							Height { get { return m_nHeight; } }
	static public float							Aspect { get { return m_fAspectRatio; } }
	static public float							DPI { get { return m_fDPI; } }

	static public int							ScreenWidth { get { return m_nScreenWidth; } }
	static public int							ScreenHeight { get { return m_nScreenHeight; } }
	static public float							ScreenDPI { get { return m_fScreenDPI; } }
	static public float							ScreenScale { get { return m_fScreenScale; } } 
	static public float							ScreenScaleLow
	{
		get { return m_fScreenScaleLow; }
		set { m_fScreenScaleLow = value; }
	}

	/// <summary>
	/// The camera attached to this object is looked up once and cached.
	/// </summary>
	private Camera								ClearCamera
	{
		get
		{
			if( m_CoClearCamera == null )
			{
				m_CoClearCamera = camera;
			}

			return m_CoClearCamera;
		}
	}

	/// <summary>
	/// Runs before the first static access and snapshots the native size as both the native and the
	/// logical size.
	/// </summary>
	static ScreenManager()
	{
		m_nWidth = m_nScreenWidth = Screen.width;
		m_nHeight = m_nScreenHeight = Screen.height;
		m_fAspectRatio = (float)m_nWidth / (float)m_nHeight;
	}

	/// <summary>
	/// The clear camera stays disabled until a resolution change. A size recorded by SetResolution
	/// before the instance existed differs from the native size and is applied here.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		DontDestroyOnLoad( gameObject );

		if( ClearCamera )
		{
			ClearCamera.enabled = false;
		}

		if( m_nWidth != m_nScreenWidth || m_nHeight != m_nScreenHeight )
		{
			Screen.SetResolution( m_nWidth, m_nHeight, true );
		}
		
		m_fDPI = m_fScreenDPI = Screen.dpi;
	}

	/// <summary>
	/// Writes the logical size under both key pairs; QualityManager.Start reads the "Screenmanager
	/// Resolution" pair back.
	/// </summary>
	static public void		SaveConfig()
	{
		PlayerPrefs.SetInt( "Default Screen Width", m_nWidth );
		PlayerPrefs.SetInt( "Default Screen Height", m_nHeight );

		PlayerPrefs.SetInt( "Screenmanager Resolution Width", m_nWidth );
		PlayerPrefs.SetInt( "Screenmanager Resolution Height", m_nHeight );
	}

	/// <summary>
	/// This changes the screen immediately, without the clear camera and without updating the
	/// logical size. Both dimensions must differ, so a change from 1920x1080 to 1920x720 does
	/// nothing.
	/// </summary>
	static public void 		SetResolutionNow( int nWidth, int nHeight )
	{
		if( IsSingletonCreated && nWidth != Screen.width && nHeight != Screen.height )
		{
			Screen.SetResolution( nWidth, nHeight, true );

			if( ResolutionChangedEvent != null )
			{
				ResolutionChangedEvent( nWidth, nHeight );
			}
		}
	}

	static public void 		SetResolution( int nWidth, int nHeight )
	{
		if( IsSingletonCreated )
		{
			singleton.SetResolution( nWidth, nHeight, true );
		}
		else
		{
			m_nWidth = nWidth;
			m_nHeight = nHeight;
		}
	}

	/// <summary>
	/// A forced call scales the native size, so 0.5 on a 1920x1080 screen gives 960x540. A
	/// non-forced call goes through SetScreenScale instead.
	/// </summary>
	static public void 		SetLowResolution( bool bForce = false )
	{
		if( bForce )
		{
			if( IsSingletonCreated )
			{
				singleton.SetResolution( Mathf.RoundToInt( m_fScreenScaleLow * m_nScreenWidth ), Mathf.RoundToInt( m_fScreenScaleLow * m_nScreenHeight ), true );
			}
		}
		else
		{
			SetScreenScale( m_fScreenScaleLow );
		}
	}

	/// <summary>
	/// This passes bForce false, so with FixedResolution true only m_fScreenScale changes.
	/// </summary>
	static public void 		SetFullResolution()
	{
		m_fScreenScale = 1.0f;

		if( IsSingletonCreated )
		{
			singleton.SetResolution( m_nScreenWidth, m_nScreenHeight, false );
		}
	}

	static public void  SetScreenScale( float fScale )
	{
		if( IsSingletonCreated )
		{
			singleton.ChangeScreenScale( fScale );
		}
	}

	void ChangeScreenScale( float fScale )
	{
	}

	/// <summary>
	/// DPI scales with the square of the width ratio: 960 wide on a 1920 native screen gives 0.5²,
	/// which quarters the DPI. Without a clear camera, the size is stored and saved but the screen
	/// is not changed.
	/// </summary>
	void	SetResolution( int nWidth, int nHeight, bool bForce )
	{
		if( !FixedResolution || bForce )
		{	
			if( nWidth <= 128 || nHeight <= 128 )
			{
				nWidth = m_nScreenWidth;
				nHeight = m_nScreenHeight;
			}

			if( m_nWidth != nWidth || m_nHeight != nHeight )
			{
				m_nWidth = nWidth;
				m_nHeight = nHeight;

				float fScale = (float)nWidth / (float)m_nScreenWidth;

				m_fDPI = m_fScreenDPI * ( fScale * fScale );

				PlayerPrefs.SetInt( "Default Screen Width", nWidth );
				PlayerPrefs.SetInt( "Default Screen Height", nHeight );
				
				PlayerPrefs.SetInt( "Screenmanager Resolution Width", nWidth );
				PlayerPrefs.SetInt( "Screenmanager Resolution Height", nHeight );

				if( ClearCamera != null )
				{
					StartCoroutine( ChangeResolution( nWidth, nHeight ) );
				}
			}
		}
	}

	/// <summary>
	/// The clear camera stays enabled for three frame ends before and after the switch, and for one
	/// more frame after the event is raised.
	/// </summary>
	private IEnumerator		ChangeResolution( int nWidth, int nHeight )
	{
		ClearCamera.enabled = true;
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		Debug.Log( "----> SetResolution: " + nWidth + "x" + nHeight );

		Screen.SetResolution( nWidth, nHeight, true );
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		if( ResolutionChangedEvent != null )
		{
			ResolutionChangedEvent( nWidth, nHeight );
		}

		yield return new WaitForEndOfFrame();

		ClearCamera.enabled = false;
	}
}
