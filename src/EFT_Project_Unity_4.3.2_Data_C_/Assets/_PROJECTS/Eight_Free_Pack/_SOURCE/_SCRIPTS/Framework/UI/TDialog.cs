/*
 * A base dialog that forwards pointer and gamepad input to its child TDialogComponents and shows
 * or hides itself. Showing and hiding go through an optional DialogInOut animator or, without one,
 * through GameObject activation. End-of-show, end-of-hide and destroy notifications are raised as
 * Action<string> events carrying the GameObject's name. With an animator, those notifications
 * arrive through the handlers that Awake subscribes to it. Without one, they fire at once.
 * Components report presses back through the ButtonPressed callback, and they move gamepad focus
 * through SetGamePadSetFocus. Subclasses override these virtual hooks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TDialog : MonoBehaviour
{
    #region INTERNALS
    public enum EButtonType
    {
        YES = 0,
        NO,
    }

    /// <summary>
    /// Bundles one pointer sample into a single value for TDialogComponent.EvBtn.
    /// </summary>
    public struct InputData {
        public Ray      coRay;
        public int      nID;
        public Vector3  vPos;
        public Camera   coCamera;
        public TDialog  coDialog;
    }

    public DialogInOut _DialogInOut;
    public TDialogComponent[] _Components;
    #endregion

    public Transform            _Background;
    public bool                 _ScaleScreenSize        = false;
    public bool                 _ScaleScreenSizeOnHide  = false;
    public bool                 _ActivateDOF            = false;

    #region EVENTS
    public Action<string>       EvDialogEndShowing;
    public Action<string>       EvDialogEndHiding;
    public Action<string>       EvDialogDestroyed;

    #endregion

    #region PROPERTIES
    public bool IsModal
    {
        get
        {
            return _IsModal;
        }

        set
        {
            _IsModal = value;
        }
    }

    public virtual bool Visible
    {
        get
        {
            // With an animator, visibility is its state, which may be mid-animation. Otherwise it
            // is whether the object itself is active.
            if ( _DialogInOut )
            {
                return _DialogInOut.Visible;
            }
            else
            {
                return gameObject.activeSelf;
            }            
        }

        set
        {
            if ( _DialogInOut == null )
            {
                // Without an animator, the object is toggled first and the end event fires right
                // after, in the same call.
                gameObject.SetActive( value );
            }

            if ( _DialogInOut )
            {                
                _DialogInOut.Visible    = value;                
            }
            else                             
            {
                if ( value == true )
                {
                    EvEndShowing();                    
                }
                else
                {
                    EvEndHiding();                    
                }
            }             
        }
    }

    public virtual bool IsActive
    {
        get
        {
            if ( _DialogInOut )
            {
                return _DialogInOut.IsActive;
            }
            else
            {
                return gameObject.activeSelf;
            }
        }
    }
    public virtual bool IsDraging
    {
        get
        {
            return false;
        }

        set
        {
            
        }
    }
    #endregion

    public bool _IsModal        = false;
    public bool _IsTransparent  = false;

    /// <summary>
    /// The component that currently has gamepad focus, or null. Gamepad button events go to this
    /// component only.
    /// </summary>
    protected TDialogComponent m_COSelectedDialogComponent = null;
    
    #region MONO
    //*************************************************************
	public virtual void Awake()
	{
        // Wires the animator's completion callbacks to this dialog's handlers. This is how
        // EvDialogEndShowing and EvDialogEndHiding get raised in the animated case.
        if ( _DialogInOut )
        {
            _DialogInOut._EvEndHiding   += EvEndHiding;
            _DialogInOut._EvEndShowing  += EvEndShowing;
            _DialogInOut._EvPreEndHiding += _EvPreEndHiding;
        }

        // _Components must be assigned, since the loop reads its Length. Any component can move
        // gamepad focus through its EvSelectNextComponent event.
        for ( int a = 0 ; a < _Components.Length ; ++a )
        {            
            _Components[ a ].EvSelectNextComponent += SetGamePadSetFocus;
        }
	}

    protected virtual void Start()
    {
       
    }
    #endregion

    #region INPUT DISPATCHER
    protected virtual bool	CheckMouseBtnDown( int nID, Vector3 vPos, Camera coCamera ) 
    {
        bool bOnDialogComponent = false;
        // A press counts only once the dialog is fully shown, so it is ignored during a show or
        // hide animation.
        if ( IsActive )
        {
            Ray coRay = coCamera.ScreenPointToRay( vPos );

            for ( int a = 0 ; a < _Components.Length ; ++a )
            {    
                // Every component in turn may claim the press. One that claims it and has
                // _LockInput set returns true at once, so the components after it never see the
                // press.
                if ( _Components[ a ].EvBtnDown( coRay, nID, vPos, coCamera, ButtonPressed ) )
                {
                    bOnDialogComponent = true;
                    if ( _Components[a]._LockInput )
                    {
                        return true;
                    }
                }
            }
        }

        return bOnDialogComponent;                
    }

    protected virtual int	CheckMouseBtn( int nID, Vector3 vPos, Camera coCamera ) 
    {
	    // Every component receives the same held-button sample, and none can stop it. The return
	    // value is always -1.
	    InputData coInputData   = new InputData();

	    coInputData.coRay       = coCamera.ScreenPointToRay( vPos );
	    coInputData.nID         = nID;
	    coInputData.vPos        = vPos;
	    coInputData.coCamera    = coCamera;
	    coInputData.coDialog    = this;

	    for ( int a = 0 ; a < _Components.Length ; ++a )
	    {    
		    _Components[ a ].EvBtn( coInputData ); 
        }

	    return -1;
    }

    protected virtual bool	    CheckMouseBtnUp( int nID, Vector3 vPos, Camera coCamera ) {
        bool bOnDialogComponent = false;
        // Unlike button-down, release is not gated on IsActive. A press that began before a hide
        // can still be released.
        Ray coRay = coCamera.ScreenPointToRay( vPos );
        for ( int a = 0 ; a < _Components.Length ; ++a )
        {    
            if ( _Components[ a ].EvBtnUp( coRay, nID, vPos, coCamera, ButtonPressed ) )
            {
                bOnDialogComponent = true;
                if ( _Components[a]._LockInput )
                {
                    return true;
                }
            }
        }  

        return bOnDialogComponent;         
	}

    protected virtual int	CheckMouseClicked( int nID, Vector3 vPos, Camera coCamera ) 
    {    
        for ( int a = 0 ; a < _Components.Length ; ++a )
        {    
            // Returns the index of the first component that handles the click, or -1 when none
            // does. EvMouseClick turns this into true or false.
            if ( _Components[ a ].EvBtnClick( nID, vPos, coCamera, ButtonPressed ) )
            {
                return a ;
            }
        }  

        return -1;        
	}
    #endregion
    
    #region USER INPUT HANDLER
    public virtual bool EvMouseButtonDown( int nID, Vector3 vPos, Camera coCamera ) 
	{
		return CheckMouseBtnDown( nID, vPos, coCamera );
	}

	//-----------------------------------------------------
	public virtual bool EvMouseClick( int nID, Vector3 vPos, Camera coCamera ) 
	{
        return ( CheckMouseClicked( nID, vPos, coCamera ) != -1 );
    }

	//-----------------------------------------------------
	public virtual void EvMouseButtonUp( int nID, Vector3 vPos, Camera coCamera ) 
	{
		CheckMouseBtnUp( nID, vPos, coCamera );
	}

	//-----------------------------------------------------
	public virtual void EvMouseButton( int nID, Vector3 vPos, Camera coCamera ) 
	{
		CheckMouseBtn( nID, vPos, coCamera );
    }

    //-----------------------------------------------------
    public virtual void EvGotFocus() 
    {

    }

    //-----------------------------------------------------
    public virtual void EvLostFocus() 
    {

    }

    public virtual void EvKeyESCPressed()
    {
        // The base behavior only plays the shared back-button sound. Closing the dialog, if any,
        // is left to overrides.
        TSingleton<DialogManager>.singleton.PlayDefaultSfxBtnBackPressed();
    }

    public virtual void EvKeyNextPressed()
    {

    }
    #endregion

    #region EVENTS
    public virtual void EvEndShowing()
    {
        if ( EvDialogEndShowing != null ) 
        {
			// Subscribers get the GameObject's name, which identifies which dialog finished.
			EvDialogEndShowing( name );
        }
    }

    public virtual void _EvPreEndHiding()
    {
        // Runs just before the animator finishes hiding. When _ScaleScreenSizeOnHide is set, it
        // turns low resolution off through ScreenManager.
        if ( _DialogInOut )
        {
            if( _ScaleScreenSizeOnHide )
            {
                ScreenManager.SetLowResolution( false );
            }
        }
    }

    public virtual void EvEndHiding()
    {
        if ( EvDialogEndHiding != null ) 
        {
			EvDialogEndHiding( name );
        }
    }

    protected virtual void ButtonPressed( TDialogComponent coDialogComponent, int nTouchID, Camera coCamera )
    {
        // Components call this back when they are activated, and overrides react by component
        // name. In this class the Button_Back case does nothing.
        switch ( coDialogComponent.name )
        {
            case "Button_Back":
                
                break;
        }
    }
    #endregion
    
    #region GAMEPAD
    public void EvGamePadGUIButtonSelected( TDialogComponent coDialogComponent )
    {
    }

    public virtual void EvGamePadButtonPressed( GamePad.EGamePadButton eButton, int nGamePadId )
    {
        // Gamepad buttons go only to the focused component. With no focus set, they are dropped.
        if ( m_COSelectedDialogComponent != null )
        {
            m_COSelectedDialogComponent.EvGamePadButtonPressed( eButton , ButtonPressed );
        }
    }

    public virtual void EvGamePadButtonReleased( GamePad.EGamePadButton eButton, int nGamePadId )
    {
        if ( m_COSelectedDialogComponent != null )
        {
            m_COSelectedDialogComponent.EvGamePadButtonReleased( eButton, ButtonPressed );
        }
    }

    public virtual void EvGamePadAnalogButtonUpdated( GamePad.EGamePadButton eButton, float fValue, int nGamePadId )
    {
    }

    public virtual void SetGamePadSetFocus( TDialogComponent coSelected )
    {
        // Re-selecting the current component does nothing. Otherwise the old one is deselected and
        // the new one selected.
        if ( coSelected != m_COSelectedDialogComponent )
        {
            if ( m_COSelectedDialogComponent != null )
            {
                m_COSelectedDialogComponent.IsSelected = false;

                // The switch sound plays only when focus moves from one component to another, not
                // when it is cleared to null. For example, moving focus from A to B plays A's
                // switch sound, while moving from A to null is silent.
                if ( coSelected != null )
                {
                    m_COSelectedDialogComponent.PlaySwitchGamePadFocus();
                }
            }
            
            m_COSelectedDialogComponent = coSelected;

            if ( m_COSelectedDialogComponent != null )
            {
                m_COSelectedDialogComponent.IsSelected = true;
            }
        }
    }

    #endregion

    #region MONO
    public virtual void OnDestroy()
    {
        // Raised from Unity's OnDestroy, so listeners hear of the dialog's destruction by name.
        if ( EvDialogDestroyed != null )
        {
            EvDialogDestroyed( name );
        }
    }
    #endregion

    protected virtual void SetButtonsVisible( bool bVisible )
    {
        for ( int a = 0 ; a < _Components.Length ; ++a )
        {
            _Components[ a ].Visible = bVisible;
        }
    }

    public TDialogComponent GetDialogComponent( string strName )
    {
        for ( int a = 0 ; a < _Components.Length ; ++a )
        {
			// Matches on GameObject name. If several components share a name, the first in the
			// array wins. The method returns null when none match.
			if ( _Components[ a ].name == strName )
			{
				return _Components[ a ];
			}
        }

		return null;
    }

    public virtual void SetVisible( bool bVisible )
    {
        if ( _DialogInOut )
        {
            // The instant counterpart to the Visible setter. An animator jumps straight to the
            // shown or hidden state, and without one the object is toggled and the end event
            // fires.
            _DialogInOut.SetVisible( bVisible );
        }
        else
        {
            gameObject.SetActive( bVisible );

            if ( bVisible == true )
            {
                EvEndShowing();
            }
            else
            {
                EvEndHiding();
            }
        }
    }

    /// <summary>
    /// Run from the editor's context menu to fill _Components with every TDialogComponent on this
    /// object and its children. GetComponentsInChildren's default skips inactive children.
    /// </summary>
    [ContextMenu( "Set Components" )]
    public void SetComponents()
    {
        List<TDialogComponent> coDialogs    = new List<TDialogComponent>( GetComponentsInChildren<TDialogComponent>() );
        this._Components                    = coDialogs.ToArray();
    }
}
