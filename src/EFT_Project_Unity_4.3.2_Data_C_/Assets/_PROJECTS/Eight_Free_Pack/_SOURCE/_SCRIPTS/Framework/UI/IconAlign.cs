using UnityEngine;

/// <summary>
/// Pins a transform to a spot on the GUI camera's visible area and can optionally rescale it to
/// fill a fraction of the screen. Awake records the base scale, adjusted for aspect ratio. Start
/// fills in the camera if none was assigned and aligns the object. OnEnable and orientation changes
/// then realign it. All positioning goes through UpdateLepy, which measures the camera's world
/// bounds against the _VirtualBounds layout box.
/// </summary>
public class IconAlign : MonoBehaviour
{
    #region INTERNALS
    public enum EGenericAlignType
    {
        TLEFT_TITLE,
        TLEFT,
        TCENTER,
        TRIGHT,

        BRIGHT,
        BCENTER,
        BLEFT,
    }   
    #endregion

    #region PUBLIC MEMBERS
    public Camera           _GUICamera          = null;
    public bool             _AlignX             = true;
    public bool             _AlignY             = true;

    /// <summary>
    /// The box the layout is authored against. Its size is compared with the camera's visible size
    /// for scaling, and its center and extents offset the position.
    /// </summary>
    public Bounds           _VirtualBounds      = new Bounds( Vector3.zero, Vector3.zero);
    public Vector2          _ParentDelta        = Vector2.zero;
    public Vector2          _LocalDelta         = Vector2.zero;

    public bool             _ScaleX             = false;
    public bool             _ScaleY             = false;

    public float            _SizeX              = 0.5f;
    public float            _SizeY              = 0.5f;
    
    public bool             _ResizeWithAspect   = false;
    public float            _Aspect5_4Scale     = 1.0f;
    #endregion

    #region PRIVATE/PROTECTED MEMBERS
    Transform       m_COTransform       = null;

    Vector3         m_vOriginalScale    = Vector3.one;

    /// <summary>
    /// This flag stops OnEnable from aligning before Start has supplied the camera.
    /// </summary>
    bool            m_bWasStart         = false;
    #endregion


    #region MONO_FUNCTIONS
    void Awake()
    {
        m_COTransform = transform;
        Init();
    }

    void OnEnable()
    {
        // The first enable comes before Start, so alignment then waits for Start.
        if ( m_bWasStart == true )
        {
            UpdateLepy( _GUICamera );
        }

        SystemManager.EventScreenOrientationChanged += EvScreenRotated;
    }

    void Start()
    {
        if ( _GUICamera == null )
        {
            _GUICamera = GUICamera.singleton._GUICamera;
        }

        UpdateLepy( _GUICamera );

        m_bWasStart = true;
    }

    void OnDisable()
    {
        SystemManager.EventScreenOrientationChanged -= EvScreenRotated;
    }
    #endregion

    public void Init()
    {
        // The aspect adjustment multiplies whatever scale is current, so each call to Init applies
        // it again on top.
        m_vOriginalScale = m_COTransform.localScale;

        if ( _ResizeWithAspect == true )
        {
            // Maps aspect ratio 1.25 (5:4) to 0 and 1.6 to 1. Aspect 1.425 gives t = 0.5, a scale
            // midway between _Aspect5_4Scale and 1. Anything 1.6 or wider keeps the original
            // scale.
            float fT = Mathf.Clamp01( Mathf.InverseLerp( 1.25f, 1.6f, ScreenManager.Aspect ) );
            m_vOriginalScale *= Mathf.Lerp( _Aspect5_4Scale, 1.0f, fT );
            m_COTransform.localScale = m_vOriginalScale;
        }
    }

    public void        UpdateLepy( Camera GUICamera )
    {   
        Bounds coCameraBounds     = new Bounds( Vector3.zero, Vector3.zero );
        coCameraBounds.SetMinMax( GUICamera.ViewportToWorldPoint( new Vector3( 0.0f, 0.0f, 0.0f ) ), GUICamera.ViewportToWorldPoint( new Vector3( 1.0f, 1.0f, 0.0f ) ) );

        if ( _ScaleX == true || _ScaleY == true )
        {
			// The ratio of the virtual size to the visible size on each axis.
			float fScaleX = _VirtualBounds.size.x / coCameraBounds.size.x;
			float fScaleY = _VirtualBounds.size.y / coCameraBounds.size.y;

			// This large default means a disabled axis never wins the Mathf.Min below. The scale
			// then follows the enabled axis alone.
			float fX      = 100000.0f;
			float fY      = 100000.0f;

			if( _ScaleX )
			{
				// Equals _SizeX × camera width ÷ virtual width. With a virtual width of 10, a
				// camera width of 20 and _SizeX 0.5, fX is 1.0. Taking the smaller of the two axes
				// keeps the object uniformly scaled.
				fX = _SizeX / fScaleX;
			}

			if( _ScaleY )
			{
				fY = _SizeY / fScaleY;
			}

			m_COTransform.localScale     = m_vOriginalScale * Mathf.Min( fX, fY );
        }

        Vector3 vObjPos     = m_COTransform.position;
        // The position is built up from the camera's bottom-left corner, and the object keeps its
        // own z.
        Vector3 vDestPos    = coCameraBounds.min;
        vDestPos.z          = vObjPos.z;

        if ( _AlignX == true )
        {
            // Adds a fraction of the screen width, plus _LocalDelta times the virtual width (twice
            // its extent), plus the virtual center. For example, with the camera min x at -5, a
            // width of 10, _ParentDelta.x 0.5 and both the other terms at zero, x ends up at 0,
            // the screen center.
            vDestPos.x      += coCameraBounds.size.x * _ParentDelta.x + _LocalDelta.x * 2.0f * _VirtualBounds.extents.x + _VirtualBounds.center.x; 
        }
        else
        {
            // A disabled axis keeps the object's current coordinate.
            vDestPos.x      = vObjPos.x;
        }

        if ( _AlignY == true )
        {
            vDestPos.y      += coCameraBounds.size.y * _ParentDelta.y + _LocalDelta.y * 2.0f * _VirtualBounds.extents.y + _VirtualBounds.center.y; 
        }
        else
        {
            vDestPos.y      = vObjPos.y;
        }
        
        m_COTransform.position = vDestPos;
    }
    //*************************************************************
    void    EvScreenRotated( ScreenOrientation eScreenOreintation )
    {
        UpdateLepy( _GUICamera );
    }
}
