/*
 * Chooses and applies graphics quality presets. On first run, Awake calls DetectQuality, which
 * picks a Unity quality index and possibly a lower resolution from the GPU fill rate and screen
 * size. It hands that resolution to ScreenManager and records in PlayerPrefs that detection
 * happened. Awake then indexes the inspector-provided QualityOption array by both level enums and
 * selects the preset that matches Unity's current quality index. SelectQuality pushes the preset's
 * texture limit, dithering keyword and shader LOD into Unity and raises EventQualityChanged. Start
 * restores a previously saved resolution through ScreenManager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One quality preset. _QualityLevel and _EditorQualityLevel are keys in the two lookup
/// dictionaries, so each must be unique across _QualityOptions, or Awake's Dictionary.Add throws.
/// In this file, SelectQuality applies _MasterTextureLimit, _PostproColorCorrection and
/// _ShaderMaximumLOD.
/// </summary>
[Serializable]
public class QualityOption
{
	public CustomQualityLevel				_QualityLevel;
	public EditorQualityLevel				_EditorQualityLevel;
	public bool								_LowQualityExplosions;
	public bool								_LowQualityBullets;
	public bool								_FXAA;
	public bool								_RenderClouds = true;
	public bool								_RenderShadows = true;
	public int								_ShadowsResolution = 256;
	public bool								_RenderVignette = true;
	public bool								_EnableHitFx = true;
	public bool								_RenderTrails = true;
	public bool								_AnimatedVegetation = true;
	public bool								_ParticlePixelScore = true;
	public bool								_PostproColorCorrection = true;
	public bool								_MainMenuDOF = true;
	public int								_MasterTextureLimit;
	public WaterRenderMode					_WaterMode = WaterRenderMode.Detailed;
	public int								_WaterRefractionResolution = 512;
	public float							_GlobalMipmapBias;
	public int								_ShaderMaximumLOD = 1000;
	public int								_TargetFrameRate = 60;
}

[Serializable]
public class PlatformCustomMaterials
{
	public string							_GraphicsDeviceName;
	public Material							_WaterMaterial;
}

/// <summary>
/// One row of the DetectQuality table. Rows are scanned in array order and the first row whose
/// fill-rate threshold and megapixel limit fit wins, so more demanding rows must come first. A
/// _MegapixelLimit below 0.1 means no limit, and _QualityLevel is cast to an int and used as a
/// Unity quality index.
/// </summary>
[Serializable]
public class QualityAutodetectSetup
{
	public int								_FillrateThreshold;				// minimalna wartosc Fillrate dla danej rozdzielczosci i urzadzeniu
	public float							_MegapixelLimit;				// maksymalna ilosc MPix dla opcji danego urzadzenia
	public EditorQualityLevel				_QualityLevel;					// proponowana jakosc grafiki
	public int								_MaxHeight;						// maksymalna wysokosc ekranu dla jakosci grafiki
}

/// <summary>
/// Most state is static so that SelectQuality can be called through the class. The
/// EditorQualityLevel overload still reads singleton._DefaultQualityLevel when a level has no
/// preset.
/// </summary>
public class QualityManager : TSingleton< QualityManager >
{
	public QualityOption[]					_QualityOptions;

	public PlatformCustomMaterials[]		_AndroidCustomShaders;
	public Material							_WP8WaterMaterial;
	public Shader[]							_PreloadShaders;
	public QualityAutodetectSetup[]			_AutodetectSetup;

	static public bool						_ForceReparentObjects = false;
	static public bool						_TilesActivation = true;
	static public bool						_ForceDisableTiles = false;
	static public bool						_EnableBullets = true;
	static public bool						_EnableExplosions = true;
	static public bool						_SpawnBonuses = true;
	static public bool						_SpawnWaves = true;
	static public bool						_RenderCubeFonts = true;
	static public bool						_ShowHumans = true;
	static public bool						_ShowCannons = true;
	static public bool						_BulletCollisions = true;
	static public bool						_BulletParticleFX = true;
	static public bool						_ScaleBullets = true;
	static public bool						_AnimateBullets = true;
	static public bool						_EnableColliders = true;

	/// <summary>
	/// SelectQuality sets this to the preset for the requested level, or to m_DefaultQualityOption
	/// when no preset matches.
	/// </summary>
	static public QualityOption				_Selected;

	static public CustomQualityLevel 		_CurrentQualityLevel;

	static public int						_ShaderMaximumLOD;
	static public float						_ResolutionMult;
	static public int						_Width;
	static public int						_Height;
	static public RenderTextureFormat		_RenderTextureDefaultFormat;	// Format of temporary rendertex used for full screen effects
	static public event Action				EventQualityChanged;

	private	 int							m_nFrames;
	private  int							m_nFPS;
	private  float							m_fFPSRefreshTime;

	private Material[]						m_ShaderCacheMaterials;

	/// <summary>
	/// These dictionaries are filled once in Awake and hold the same presets keyed two ways.
	/// Because they are static, they outlive the instance.
	/// </summary>
	static private Dictionary< CustomQualityLevel, QualityOption >	m_QualityOptionsDict = new Dictionary< CustomQualityLevel, QualityOption >();
	static private Dictionary< EditorQualityLevel, QualityOption >	m_EditorQualityOptionsDict = new Dictionary< EditorQualityLevel, QualityOption >();

	/// <summary>
	/// The setter persists the flag as 1 or 0 under "QualityPostpro".
	/// </summary>
	public bool								Postpro
	{
		get { return m_bPostpro; }
		set 
		{ 
			m_bPostpro = value;
			PlayerPrefs.SetInt( "QualityPostpro", m_bPostpro ? 1 : 0 );
		}
	}

	public AntiAliasingMode					AntiAliasing
	{
		get { return m_AntiAliasing; }
		set 
		{ 
			m_AntiAliasing = value;
			PlayerPrefs.SetInt( "QualityAntiAliasing", (int)AntiAliasing );
		}
	}

	/// <summary>
	/// The setter persists the level and re-applies it with force true, so EventQualityChanged
	/// fires even when the level is unchanged.
	/// </summary>
	public CustomQualityLevel				CustomQuality
	{
		get { return m_CustomQualityLevel; }
		set 
		{ 
			m_CustomQualityLevel = value;
			PlayerPrefs.SetInt( "QualityLevel", (int)m_CustomQualityLevel );
			
			SelectQuality( m_CustomQualityLevel, true );
		}
	}

	/// <summary>
	/// This is the fallback preset used when a CustomQualityLevel has no entry. It is reassigned
	/// after every EditorQualityLevel selection to whatever that selection produced.
	/// </summary>
	static private QualityOption			m_DefaultQualityOption = null;
	public CustomQualityLevel				_DefaultQualityLevel = CustomQualityLevel.High;
	private string							m_strConfigPath = "http://server.example/news/quality_sky_force_androidtv.json";

	private bool							m_bPostpro = true;
	private AntiAliasingMode				m_AntiAliasing;

	private CustomQualityLevel				m_CustomQualityLevel = CustomQualityLevel.High;
	static private EditorQualityLevel		m_eEditorQuality;

	/// <summary>
	/// Awake derives this from case-insensitive substring matches on the GPU name.
	/// </summary>
	public enum GraphicsDeviceFamily
	{
		Unknown = 0,
		Mali,
		Tegra,
		PowerVR,
		Adreno
	}

	static public GraphicsDeviceFamily		GPUFamily { get { return m_GraphicsDeviceFamily; } }
	static private GraphicsDeviceFamily		m_GraphicsDeviceFamily = GraphicsDeviceFamily.Unknown;
	static private string					m_GraphicsDeviceName;
	static private int						m_GraphicsDeviceGeneration;
	static public int						GPUGeneration { get { return m_GraphicsDeviceGeneration; } }
	
	static private Material					m_CurrentPlatformWaterMaterial;
	static public Material					WaterMaterial { get { return m_CurrentPlatformWaterMaterial; } }

	/// <summary>
	/// The order here matters: the lookup dictionaries must be filled before SelectQuality runs,
	/// and DetectQuality runs first so that the quality index it sets is the one read back below.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		DontDestroyOnLoad( gameObject );
		
		m_GraphicsDeviceName = SystemInfo.graphicsDeviceName.ToLower();

		// The name is lowercased above, and the checks run in this order with the first match
		// winning.
		if( m_GraphicsDeviceName.Contains( "adreno" ) )
		{
			m_GraphicsDeviceFamily = GraphicsDeviceFamily.Adreno;
		}
		else if( m_GraphicsDeviceName.Contains( "powervr" ) )
		{
			m_GraphicsDeviceFamily = GraphicsDeviceFamily.PowerVR;
		}
		else if( m_GraphicsDeviceName.Contains( "tegra" ) )
		{
			m_GraphicsDeviceFamily = GraphicsDeviceFamily.Tegra;
		}
		else if( m_GraphicsDeviceName.Contains( "mali" ) )
		{
			m_GraphicsDeviceFamily = GraphicsDeviceFamily.Mali;
		}
		else
		{
			m_GraphicsDeviceFamily = GraphicsDeviceFamily.Unknown;
		}

		// DetectQuality writes this flag itself, so detection runs only until that flag exists in
		// PlayerPrefs.
		if( !PlayerPrefs.HasKey( "QualityDetected" ) )
		{
			DetectQuality();
		}

		m_GraphicsDeviceGeneration = 0;

		_RenderTextureDefaultFormat = RenderTextureFormat.Default;

		foreach( var pQualityOption in _QualityOptions )
		{
			m_QualityOptionsDict.Add( pQualityOption._QualityLevel, pQualityOption );
			m_EditorQualityOptionsDict.Add( pQualityOption._EditorQualityLevel, pQualityOption );
		}

		// After first-run detection, this is the index DetectQuality just passed to
		// QualitySettings.SetQualityLevel.
		EditorQualityLevel eLevel = (EditorQualityLevel)QualitySettings.GetQualityLevel();
		// Force makes the settings apply even if _CurrentQualityLevel already holds the matching
		// value.
		SelectQuality( eLevel, true );

		ScreenManager.ScreenScaleLow = 1.0f;
	}

	/// <summary>
	/// Start reads the same "Screenmanager Resolution" keys that ScreenManager writes. A zero in
	/// either one means nothing was saved, so no change is made.
	/// </summary>
	private void	Start()
	{
		m_fFPSRefreshTime = Time.realtimeSinceStartup;

		int nWidth = PlayerPrefs.GetInt( "Screenmanager Resolution Width",  0 );
		int nHeight = PlayerPrefs.GetInt( "Screenmanager Resolution Height", 0 );

		if( nWidth > 0 && nHeight > 0 )
		{
			ScreenManager.SetResolutionNow( nWidth, nHeight );
		}
	}

	public void		CacheShaders()
	{
	}

	/// <summary>
	/// Each element is checked because an already destroyed Unity object tests false.
	/// </summary>
	protected override void OnDestroy()
	{
		if( m_ShaderCacheMaterials != null )
		{
			for( int nIndex = 0; nIndex < m_ShaderCacheMaterials.Length; nIndex++ )
			{
				if( m_ShaderCacheMaterials[ nIndex ] )
				{
					DestroyImmediate( m_ShaderCacheMaterials[ nIndex ] );	
					m_ShaderCacheMaterials[ nIndex ] = null;
				}
			}
		}

		base.OnDestroy();
	}

	/// <summary>
	/// The editor level is mapped to its preset's custom level; unmapped levels use the singleton's
	/// _DefaultQualityLevel. For example, an unmapped level with a default of High selects the High
	/// preset, and that preset then becomes m_DefaultQualityOption for later misses.
	/// </summary>
	static public void		SelectQuality( EditorQualityLevel eQualityLevel, bool bForce = false )
	{
		m_eEditorQuality = eQualityLevel;

		if( m_EditorQualityOptionsDict.ContainsKey( eQualityLevel ) )
		{
			SelectQuality( m_EditorQualityOptionsDict[ eQualityLevel ]._QualityLevel, bForce );
		}
		else
		{
			SelectQuality( singleton._DefaultQualityLevel, bForce );
		}

		m_DefaultQualityOption = _Selected;
	}

	static public void		SelectQuality( CustomQualityLevel quality_level )
	{
		SelectQuality( quality_level, false );
	}

	/// <summary>
	/// Settings are applied only when the level differs from _CurrentQualityLevel or force is set.
	/// _CurrentQualityLevel takes the selected preset's level, which is the fallback's level when
	/// quality_level has no preset.
	/// </summary>
	static public void		SelectQuality( CustomQualityLevel quality_level, bool force )
	{
		if( m_QualityOptionsDict.ContainsKey( quality_level ) )
		{
			_Selected = m_QualityOptionsDict[ quality_level ];
		}
		else
		{
			_Selected = m_DefaultQualityOption;
		}

		if( _CurrentQualityLevel != quality_level || force )
		{
			_CurrentQualityLevel = _Selected._QualityLevel;

			// A value of -1 leaves the frame rate at the platform default.
			Application.targetFrameRate = -1;

			QualitySettings.masterTextureLimit = _Selected._MasterTextureLimit;

			if( _Selected._PostproColorCorrection )
			{
				Shader.EnableKeyword( "ENABLE_DITHERING" );
			}
			else
			{
				Shader.DisableKeyword( "ENABLE_DITHERING" );
			}

			// This sets Unity's global shader LOD and keeps a static copy in the same statement.
			Shader.globalMaximumLOD = _ShaderMaximumLOD = _Selected._ShaderMaximumLOD;

			if( EventQualityChanged != null )
			{
				EventQualityChanged();
			}
		}
	}

	/// <summary>
	/// The key is the same one DetectQuality writes its suggested index to.
	/// </summary>
	static public void  SaveConfig()
	{
		PlayerPrefs.SetInt( "UnityGraphicsQuality", (int)m_eEditorQuality );
	}

	/// <summary>
	/// Example: a 1920x1080 screen gives fMpixels of 2.0736 and fAspect of about 1.778. Only
	/// resolutions within 0.01 of that aspect are collected. A non-positive fill rate skips the
	/// table entirely, leaving quality index 0 and the current size.
	/// </summary>
	private void	DetectQuality()
	{
		int nPixelFillrate = SystemInfo.graphicsPixelFillrate;
		int nQualitySuggestion = 0;
		int nWidth = Screen.width;
		int nHeight = Screen.height;
		float fMpixels = (nWidth * nHeight) / 1000000.0f;
		float fAspect = (float)nWidth / (float)nHeight;

		List< Resolution > aCloseAspects = new List< Resolution >();

		foreach( Resolution res in Screen.resolutions )
		{
			float fLocalAspect = (float)res.width / (float)res.height;
			
			if( Mathf.Abs( fAspect - fLocalAspect ) < 0.01f )
			{
				// Inserting at the front stores the matches in the reverse of Screen.resolutions
				// order.
				aCloseAspects.Insert( 0, res );
			}
		}

		if( nPixelFillrate > 0 )
		{
			foreach( QualityAutodetectSetup pSetup in _AutodetectSetup )
			{
				if( nPixelFillrate >= pSetup._FillrateThreshold )
				{
					if( fMpixels < pSetup._MegapixelLimit || pSetup._MegapixelLimit < 0.1f )
					{
						nQualitySuggestion = (int)pSetup._QualityLevel;

						int nMaxHeight = pSetup._MaxHeight;

						if( nHeight > nMaxHeight )
						{
							// Example: matches listed as 1280x720, 1920x1080, 2560x1440 are stored
							// reversed. With _MaxHeight 1080, the code first takes the last entry,
							// 1280x720, as a fallback. The loop then picks 1920x1080, the first
							// entry whose height fits. If no entry fits, the fallback stays; if
							// the list is empty, the size is unchanged.
							if( aCloseAspects.Count > 0 )
							{
								int nLast = aCloseAspects.Count - 1;
								nWidth = aCloseAspects[ nLast ].width;
								nHeight = aCloseAspects[ nLast ].height;
							}

							foreach( Resolution res in aCloseAspects )
							{
								if( res.height <= nMaxHeight )
								{
									nWidth = res.width;
									nHeight = res.height;
									break;
								}
							}
						}

						// Only the first row that fits is applied.
						break;
					}
				}
			}
		}

		// If ScreenManager has no instance yet, this only stores the size, which ScreenManager's
		// Awake applies later. SaveConfig then persists that size.
		ScreenManager.SetResolution( nWidth, nHeight );
		ScreenManager.SaveConfig();

		if( ( nWidth != Screen.width ) || ( nHeight != Screen.height ) )
		{
			Screen.SetResolution( nWidth, nHeight, true );
		}

		// The suggestion is used directly as a Unity quality index.
		QualitySettings.SetQualityLevel( nQualitySuggestion );

		PlayerPrefs.SetInt( "QualityDetected", 1 );
		PlayerPrefs.SetInt( "Default is Fullscreen", 1 );
		PlayerPrefs.SetInt( "UnityGraphicsQuality", nQualitySuggestion );
	}
}
