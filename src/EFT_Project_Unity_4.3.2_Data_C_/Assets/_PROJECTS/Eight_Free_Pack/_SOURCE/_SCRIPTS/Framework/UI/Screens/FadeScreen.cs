/*
 * Runs a full-screen fade that covers level changes and survives scene loads. LoadLevel records
 * which extras to show and then fades in. Each later step subscribes a one-shot handler that
 * removes itself and starts the next step: statistics dialog, loading text, the level load, a
 * four-frame wait, hiding the loading text, an optional Next button waiting for a skip press,
 * hiding statistics, and the fade-out. Every handler reads the same option flags, so calling
 * LoadLevel again before a chain ends changes the steps that remain. Game input is off while the
 * screen is shown and comes back on hide unless LockInput is set.
 */
using UnityEngine;
using System.Collections;
using System;

public class FadeScreen : TSingleton<FadeScreen>
{
    public DialogInOut  _DialogInOut;
    public DialogNews   _DialogNews;
    public DialogInOut  _ButtonNext;
    public BlinkRenderer    _BtnNextBlinking;
    public DialogFadeInOut  _TextLoadingFade;

    /// <summary>
    /// The new modifier hides the inherited camera member. This camera is enabled before a fade-in
    /// and disabled only when the fade-out ends.
    /// </summary>
    public new Camera              _Camera;

    public static event Action EventEndHiding;
    public static event Action EventEndShowing;
    public static event Action EventBtnNextPressed;

    /// <summary>
    /// These flags are set by LoadLevel and read by every later handler in the chain to pick the
    /// next step.
    /// </summary>
    bool    m_bShowBtnNext       = false;
    bool    m_bShowStatistics    = false;
    bool    m_bShowLoadingText   = false;

    /// <summary>
    /// When true, input stays disabled after the screen hides, in both EvEndHiding and SetVisble.
    /// </summary>
    bool    m_bLockInput         = false;

    /// <summary>
    /// Holds the dialog's fade time captured in Awake, so DefaultFadeTime can restore it after
    /// SetFadeTime.
    /// </summary>
    float   m_fDefaultFadeTime      = 1.0f;

    string  m_strLoadingLvlName  = string.Empty;
   
    public bool LockInput
    {
        get
        {
            return m_bLockInput;
        }
        set
        {
            m_bLockInput = value;            
        }
    }

    public bool Visible
    {
        get
        {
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
            // Only showing turns the camera on. Hiding leaves it on until EvEndHiding runs at the
            // end of the fade.
            if ( value == true )
            {
                _Camera.enabled = true;
            }

			if ( _DialogInOut )
			{
				_DialogInOut.Visible = value;
                if ( value == true )
                {
                    GameInput.IsActive = false;
                }
			}
			else
			{
                // Without a dialog there is no fade, so the end events are raised at once.
                gameObject.SetActive( value );
                if ( value == true )
                {
                    if ( EventEndShowing != null )
                    {                
                        EventEndShowing();
                    }
                }
                else
                {
                    if ( EventEndHiding != null )
                    {                
                        EventEndHiding();
                    }
                }
			}                        
        }
    }

    public float DefaultFadeTime
    {
        get
        {
            return m_fDefaultFadeTime;
        }
    }
    protected override void Awake()
    {
        base.Awake();
		
        // Only the singleton instance wires the dialog callbacks and is kept across loads.
        if ( this == singleton )
        {            
			_DialogInOut.gameObject.SetActive( true );
            _DialogInOut._EvEndHiding   = EvEndHiding;
            _DialogInOut._EvEndShowing  = EvEndShowing;
            m_fDefaultFadeTime = _DialogInOut.FadeTime;
            DontDestroyOnLoad( gameObject );
        }
    }

    #region FADE IN/OUT
    public void SetVisble( bool bVisible )
	{		
        _DialogInOut.SetVisible( bVisible );
        // Example: with bVisible false and LockInput false, input becomes active. With either one
        // true, it stays inactive.
        GameInput.IsActive = ( bVisible == false && !m_bLockInput );
        _Camera.enabled = bVisible;        
	}

    public void SetFadeTime( float fFadeTime )
	{
		_DialogInOut.FadeTime = fFadeTime;
	}

    /// <summary>
    /// Fades in first. The level itself is loaded later from the end-of-showing chain.
    /// </summary>
    public void LoadLevel( string strLevelName, bool bShowLoadingText = true, bool bShowStatistics = false, bool bShowBtnNext = false ) 
	{        
        m_strLoadingLvlName  = strLevelName;
        m_bShowLoadingText   = bShowLoadingText;
        m_bShowStatistics    = bShowStatistics;
        m_bShowBtnNext       = bShowBtnNext;

        _DialogNews.SetVisible( false );
       
        // Removing before adding keeps a single subscription if LoadLevel is called twice. The
        // handler removes itself when it runs.
        EventEndShowing -= EvEndShowingToLoadStage;
        EventEndShowing += EvEndShowingToLoadStage;

        Visible = true;
	}

	/// <summary>
	/// Called by the dialog when its fade-out completes.
	/// </summary>
	void    EvEndHiding() 
	{
        GameInput.IsActive  = !m_bLockInput;
        _Camera.enabled     = false;

        if ( EventEndHiding != null )
        {
            EventEndHiding();
        }
	}

	void    EvEndShowing() 
	{
        if ( EventEndShowing != null )
	    {
            EventEndShowing();
	    }
	}

    void    EvEndShowingToLoadStage()
    {
        EventEndShowing -= EvEndShowingToLoadStage;

        // Statistics come first, then loading text. If neither is requested, the level loads
        // straight away.
        if ( m_bShowStatistics == true )
        {            
            _DialogNews.EvDialogEndShowing -= EvEndShowingElements;
            _DialogNews.EvDialogEndShowing += EvEndShowingElements;
            _DialogNews.Visible = true;                  
        }
        else if ( m_bShowLoadingText == true )
        {
            _TextLoadingFade._EvEndShowing -= EvEndShowingLoadingText;
            _TextLoadingFade._EvEndShowing += EvEndShowingLoadingText;
            _TextLoadingFade.Visible = true;
        }
        else
		{
            GameInput.UpdateDefaultGamePad();
            GameInput.LockDefaultGamePad( true );
            AppLoadLevel();
            // The coroutine runs on this persistent object, so it keeps going after the level
            // load.
            StartCoroutine(DelayFadeOut(4));
		}
    }
    
    /// <summary>
    /// Called when the news dialog has shown. The dialog name is ignored.
    /// </summary>
    void    EvEndShowingElements( string strDialogName )
    {
        _DialogNews.EvDialogEndShowing -= EvEndShowingElements;

        if ( m_bShowLoadingText == true )
        {
            _TextLoadingFade._EvEndShowing -= EvEndShowingLoadingText;
            _TextLoadingFade._EvEndShowing += EvEndShowingLoadingText;
            _TextLoadingFade.Visible = true;
        }
        else
        {
            GameInput.UpdateDefaultGamePad();
            GameInput.LockDefaultGamePad(true);
            AppLoadLevel();
            StartCoroutine(DelayFadeOut(4));
        }
    }
    
    /// <summary>
    /// Once statistics are hidden, the last step is fading the screen out.
    /// </summary>
    void    EvEndHidingsElements( string strDialogName )
    {        
        Visible = false;
    }

	void    EvEndShowingLoadingText()
	{
        _TextLoadingFade._EvEndShowing -= EvEndShowingLoadingText;

        GameInput.UpdateDefaultGamePad();
        GameInput.LockDefaultGamePad(true);
        AppLoadLevel();
		StartCoroutine(DelayFadeOut( 4 ));
	}

    /// <summary>
    /// After the loading text: a Next button, otherwise hiding statistics, otherwise fading out.
    /// </summary>
    void    EvEndHidingLoadingText()
    {
        _TextLoadingFade._EvEndHiding -= EvEndHidingLoadingText;

        if ( m_bShowBtnNext == true )
        {
            _ButtonNext.Visible = true;
            _BtnNextBlinking.StartAnim();

            GameInput.EventSkipPressed -= EvBtnSkipPressed;
            GameInput.EventSkipPressed += EvBtnSkipPressed;
        }
        else if ( m_bShowStatistics == true )
        {
            _DialogNews.EvDialogEndHiding -= EvEndHidingsElements;
            _DialogNews.EvDialogEndHiding += EvEndHidingsElements;
            _DialogNews.Visible = false;
        }
        else
        {
            Visible = false;
        }
    }

    /// <summary>
    /// Stays subscribed until a skip press arrives while the Next button is active. Presses at
    /// other times are ignored.
    /// </summary>
    void    EvBtnSkipPressed( bool bUnityInput )
    {
        GameInput.UpdateDefaultGamePad();

        if ( _ButtonNext.IsActive == true )
        {
            GameInput.EventSkipPressed -= EvBtnSkipPressed;

            _ButtonNext._EvEndHiding -= EvEndHidngBtnNext;
            _ButtonNext._EvEndHiding += EvEndHidngBtnNext;
            _ButtonNext.Visible = false;
            _BtnNextBlinking.Stop();
            
            PlaySfxMenuSelect();
            
            if ( EventBtnNextPressed != null )
            {
                EventBtnNextPressed();
            }
        }
    }

    /// <summary>
    /// After the Next button hides, hide statistics if they were shown, then fade out.
    /// </summary>
    void    EvEndHidngBtnNext()
    {
        _ButtonNext._EvEndHiding -= EvEndHidngBtnNext;

        if ( m_bShowStatistics == true )
        {
            _DialogNews.EvDialogEndHiding -= EvEndHidingsElements;
            _DialogNews.EvDialogEndHiding += EvEndHidingsElements;
            _DialogNews.Visible = false;
        }
        else
        {
            Visible = false;
        }
    }

    /// <summary>
    /// Waits nNumFrames frames (4 from every caller) before removing the overlays.
    /// </summary>
    IEnumerator DelayFadeOut( int nNumFrames )
    {           
        for ( int a = 0; a < nNumFrames; ++a )
        {
            yield return null;
        }

        // The order matches the show order reversed: loading text, Next button, statistics, then
        // the fade.
        if ( m_bShowLoadingText == true )
        {
            _TextLoadingFade._EvEndHiding -= EvEndHidingLoadingText;
            _TextLoadingFade._EvEndHiding += EvEndHidingLoadingText;
            _TextLoadingFade.Visible = false;
        }
        else if ( m_bShowBtnNext == true )
        {
            _ButtonNext.Visible = true;
            _BtnNextBlinking.StartAnim();

            GameInput.EventSkipPressed -= EvBtnSkipPressed;
            GameInput.EventSkipPressed += EvBtnSkipPressed;
        }
        else if ( m_bShowStatistics == true )
        {
            _DialogNews.EvDialogEndHiding -= EvEndHidingsElements;
            _DialogNews.EvDialogEndHiding += EvEndHidingsElements;
            _DialogNews.Visible = false;
        }
        else
        {
            Visible = false;
        }
    }

    #endregion

    public void PlaySfxMenuSelect()
    {
        audio.Play();
    }

    /// <summary>
    /// For "StageSelector" or "MainMenu", cloud data is consumed before the level loads.
    /// </summary>
    void AppLoadLevel()
    {        
        if(m_strLoadingLvlName == "StageSelector" || m_strLoadingLvlName == "MainMenu")
        {
            
            TSingleton<IDCloudManager>.singleton.ConsumeCloudData();
        }
        
		Application.LoadLevel( m_strLoadingLvlName );
    }
}
