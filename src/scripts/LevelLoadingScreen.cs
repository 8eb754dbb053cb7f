/*
 * Runs the loading screen between scenes as a chain of fade callbacks. Setting Visible to true
 * turns on the loading camera and background fade, hooks _BgrFade's end events and starts hiding
 * the fade. When _EvEndHiding arrives, EvBgrEndHidingMenu loads the selected stage. For normal
 * stages the fade is then shown again, so _EvEndShowing reaches EvDialogItemsEndHiding, which
 * takes the screen down. Stage 0 is the intro: it skips the statistics dialog and calls the
 * teardown directly. It also keeps the camera on until Intro.EventIntroStarted, and switches it
 * off about one second after that.
 */
using UnityEngine;

public class LevelLoadingScreen : TSingleton<LevelLoadingScreen>
{
    public Camera _LoadingCamera;
    public GameObject _DialogStatistics;
    public GameObject _LoadingStuff;
    public DialogInOut _BgrFade;
    public LoadingIcon _LoadingIcon;

    private bool m_bObbReady = false;

    //---------------------------------------------------------------------------------------------
    public static event System.Action EventStartNewGame;

    public bool Visible
    {
	    // Only true has an effect. Assigning false does nothing.
	    set
	    {
		    if( value )
		    {
			    OnActivate();
		    }
	    }
    }
    //------------------------------------------------------------------------------
    protected override void Awake()
    {
	    base.Awake();
	    // Only the instance still set as singleton after base.Awake survives scene loads.
	    if( singleton == this )
		    DontDestroyOnLoad( gameObject );
    }
    //---------------------------------------------------------------------------------------------
    void OnActivate()
    {
	    _LoadingCamera.enabled = true;

	    _BgrFade.SetVisible( true );

	    _DialogStatistics.SetActive( GameSettings.SelectedStage != 0 );

	    if( GameSettings.SelectedStage == 0 )
	    {
		    Intro.EventIntroStarted += EvIntroStarted;
		    _LoadingIcon.Show( true );
	    }

	    // Removing the handlers before adding them stops repeated activations from stacking
	    // duplicate callbacks.
	    _BgrFade._EvEndShowing -= EvDialogItemsEndHiding;
	    _BgrFade._EvEndHiding -= EvBgrEndHidingMenu;

	    _BgrFade._EvEndShowing += EvDialogItemsEndHiding;
	    _BgrFade._EvEndHiding += EvBgrEndHidingMenu;

	    _BgrFade.Visible = false;
    }
    //---------------------------------------------------------------------------------------------
    void Deactivate()
    {
	    _BgrFade._EvEndShowing -= EvDialogItemsEndHiding;
	    _BgrFade._EvEndHiding -= EvBgrEndHidingMenu;

	    if( GameSettings.SelectedStage == 0 )
	    {
		    // We can disable intro loading camera only when 
		    // intro camera is ready
	    }
	    else
	    {
		    DisableCamera();
	    }

	    _DialogStatistics.SetActive( false );

	    if( _BgrFade.Visible )
		    _BgrFade.SetVisible( false );
    }
    //---------------------------------------------------------------------------------------------
    void DisableCamera()
    {
	    _LoadingCamera.enabled = false;
    }
    //---------------------------------------------------------------------------------------------
    public void EvDialogItemsEndHiding()
    {
	    _BgrFade._EvEndShowing -= EvDialogItemsEndHiding;

	    Deactivate();

	    if( GameSettings.SelectedStage != 0 )
	    {
		    FadeScreen.singleton.SetVisble( true );
		    FadeScreen.singleton.Visible = false;
	    }
	    else
		    FadeScreen.singleton.SetVisble( false );
    }
    //---------------------------------------------------------------------------------------------
    void LoadStage()
    {
	    // Stage numbers above 9 wrap back to stage 1 of the normal type. Stage 0 loads the intro
	    // asynchronously, -1 returns to MainMenu, and any other value loads its stage and raises
	    // EventStartNewGame.
	    if( GameSettings.SelectedStage > 9 )
	    {
		    GameSettings.SelectedStage = 1;
		    GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
	    }

	    if( GameSettings.SelectedStage == 0 )
	    {
		    Application.LoadLevelAsync( GameSettings.SelectedStageFileName );
	    }
	    else if( GameSettings.SelectedStage == -1 ) 
	    {
		    Application.LoadLevel( "MainMenu" );
	    }
	    else
	    {
		    Application.LoadLevel( GameSettings.SelectedStageFileName );

		    if( EventStartNewGame != null )
		    {
			    EventStartNewGame();
		    }
	    }

	    if( GameSettings.SelectedStage != 0 )
	    {
		    _BgrFade.Visible = true;
	    }
	    else
	    {
		    EvDialogItemsEndHiding();
	    }
    }
    //---------------------------------------------------------------------------------------------
    void EvBgrEndHidingMenu()
    {
	    _BgrFade._EvEndHiding -= EvBgrEndHidingMenu;

	    FadeScreen.singleton.SetVisble( true );

	    LoadStage();

	    m_bObbReady = true;
    }
    //---------------------------------------------------------------------------------------------
    void EvIntroStarted()
    {
	    // Timed chain: the icon hides 0.5 s after the intro starts, and the camera turns off 0.5 s
	    // after that.
	    Invoke( "HideAnimatedIcon", 0.5f );
    }
    //---------------------------------------------------------------------------------------------
    void HideAnimatedIcon()
    {
	    Intro.EventIntroStarted -= EvIntroStarted;

	    _LoadingIcon.Show( false );
	    Invoke( "DisableCamera", 0.5f );
    }
}
