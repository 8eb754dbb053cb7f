/*
 * Switches the main menu between a default camera and a help camera as the help, options and stats
 * dialogs finish showing or hiding. Start looks each dialog up by name through
 * DialogManager.singleton and subscribes the same two handlers to all three dialogs; the handlers
 * ignore which dialog raised the event.
 */
using UnityEngine;

public class MainMenuCamerasManager : MonoBehaviour
{
    public GameObject _DefaultCamera;
    public GameObject _HelpCamera;

    //-------------------------------------------------------------------
    void Start()
    {
	    // Relies on DialogManager.singleton and these three named dialogs already existing when
	    // Start runs.
	    DialogManager.singleton.GetDialog( "DialogHelp" ).EvDialogEndShowing += EvDialogOpened;
	    DialogManager.singleton.GetDialog( "DialogHelp" ).EvDialogEndHiding  += EvDialogClosed;
	    DialogManager.singleton.GetDialog( "DialogOptions" ).EvDialogEndShowing += EvDialogOpened;
	    DialogManager.singleton.GetDialog( "DialogOptions" ).EvDialogEndHiding  += EvDialogClosed;
	    DialogManager.singleton.GetDialog( "DialogStats" ).EvDialogEndShowing += EvDialogOpened;
	    DialogManager.singleton.GetDialog( "DialogStats" ).EvDialogEndHiding  += EvDialogClosed;
    }
    //-------------------------------------------------------------------
    void Ondestroy()
    {
	    // Each removal matches one subscription made in Start, with the same dialog, event and
	    // handler.
	    DialogManager.singleton.GetDialog( "DialogHelp" ).EvDialogEndShowing -= EvDialogOpened;
	    DialogManager.singleton.GetDialog( "DialogHelp" ).EvDialogEndHiding  -= EvDialogClosed;
	    DialogManager.singleton.GetDialog( "DialogOptions" ).EvDialogEndShowing -= EvDialogOpened;
	    DialogManager.singleton.GetDialog( "DialogOptions" ).EvDialogEndHiding  -= EvDialogClosed;
	    DialogManager.singleton.GetDialog( "DialogStats" ).EvDialogEndShowing -= EvDialogOpened;
	    DialogManager.singleton.GetDialog( "DialogStats" ).EvDialogEndHiding -= EvDialogClosed;
    }
    //------------------------------------------------------------------
    public void EvDialogOpened( string strDialogName )
    {
	    // No count of open dialogs is kept, so whichever show or hide event arrives last decides
	    // the active camera.
	    _DefaultCamera.SetActive( false );
	    _HelpCamera.SetActive( true );
    }
    //------------------------------------------------------------------
    public void EvDialogClosed( string strDialogName )
    {
	    // Exact inverse of EvDialogOpened, so the two cameras are never left both active by these
	    // handlers.
	    _DefaultCamera.SetActive( true );
	    _HelpCamera.SetActive( false );
    }
}
