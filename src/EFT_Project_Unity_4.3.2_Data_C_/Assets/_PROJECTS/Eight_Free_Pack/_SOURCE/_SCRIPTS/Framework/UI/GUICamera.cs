/*
 * Holds the single GUI camera and keeps its orthographic size set. The size is applied from Awake
 * and reapplied whenever SystemManager reports a screen orientation change. Only the instance that
 * became the singleton subscribes to that event, and it unsubscribes in OnDestroy. The class also
 * exposes the camera's world-space corners, an optional vignette object, and a static
 * end-of-animation event that any caller can fire.
 */
using UnityEngine;

public class GUICamera : TSingleton< GUICamera >
{
    #region PUBLIC MEMBERS
    public Camera                   _GUICamera;
    public GameObject               _Vignette;

    public bool                     _Resize;
    public float                    _LandscapeSize          = 3.17f;
    public float                    _PortraitSize           = 3.17f;

    public static float             aspectMultiplier        = 1.0f;
    #endregion

    public static event System.Action   EventEndAnimation; 

    #region PRIVATE/PROTECTED MEMBERS
    protected override void Awake()
    {
        base.Awake();

        // Any instance that is not the singleton skips subscribing, which leaves exactly one
        // handler on the orientation event.
        if ( this == singleton )
        {
            SystemManager.EventScreenOrientationChanged += EvScreenRotated;
            InitCameraOrtographicSize( _Resize );
        }
    }

    protected override void OnDestroy()
    {
        if ( this == singleton )
        {
            SystemManager.EventScreenOrientationChanged -= EvScreenRotated;
        }

        base.OnDestroy();
    }

    public void InitCameraOrtographicSize( bool resize )
    {
        // Stores the flag so the rotation handler reuses it, and resets the static
        // aspectMultiplier to 1. The size is set from _PortraitSize in both orientations.
        _Resize                 = resize;
	    aspectMultiplier        = 1.0f;

        _GUICamera.orthographicSize = _PortraitSize;
    }

    public void ShowVignette( bool bShow = true )
    {
        if ( _Vignette )
        {
            _Vignette.SetActive( bShow );
        }
    }

    public void MinMaxWordlPos( ref Vector3 vMin, ref Vector3 vMax )
    {        
        // Viewport (0,0) and (1,1) map to the world positions of the bottom-left and top-right
        // screen corners at the camera's near plane.
        vMin    = _GUICamera.ViewportToWorldPoint( new Vector3( 0.0f, 0.0f, 0.0f ) );
        vMax    = _GUICamera.ViewportToWorldPoint( new Vector3( 1.0f, 1.0f, 0.0f ) );
    }

    //************************************************************
    public static void    InitCamera( bool resize )
    {
        // A static entry point that acts on whichever instance is the singleton.
        singleton.InitCameraOrtographicSize( resize );
    }

    //*************************************************************
    void    EvScreenRotated( ScreenOrientation eScreenOreintation )
    {     
        InitCameraOrtographicSize( _Resize );   
    }

    void OnDrawGizmos()
    {
        if ( _GUICamera )
        {

        }
    }

    #endregion

    public void FireEventEndAnimation()
    {
        if ( EventEndAnimation != null )
        {
            EventEndAnimation();
        }
    }
}
