/*
 * Runs the title menu, dispatching presses by the pressed object's name. Start, hiscore and
 * options presses remember the button, fade the screen in and wait for EventEndShowing.
 * EvFadeScreenEndShowing then hides the menu, unsubscribes itself, opens the target chosen by that
 * remembered name and fades out. More games opens the configured URL, and Exit or Escape quits.
 */
using UnityEngine;
using System;
 
public class DialogStartMenu : TDialog
{

	public string _MoreGamesUrl = "www.studio-games.example";

	private TDialogComponent m_COLastPressedButton = null;

	public static event Action EventBtnHiscorePressed;	
	public static event Action EventStartIntro;	

	protected override void Start()
	{
		base.Start();
		// The fade's initial state depends on whether TitleScreen was launched. The flag is then
		// cleared, so later entries to this menu take the other branch.
		TSingleton<FadeScreen>.singleton.SetVisble(!TitleScreen.launched);
		TSingleton<FadeScreen>.singleton.Visible = false;
		TitleScreen.launched = false;

		Visible = true;
		GameInput.IsActive = true;
	}

	protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
		m_COLastPressedButton = coDialogComponent;

		switch(coDialogComponent.name)
		{
		case "BtnStartGame": EvBtnStartGamePressed();break;
		case "BtnGameCenter": EvBtnHiscorePressed();break;
		case "BtnOptions": EvBtnOptionsPressed();break;
		case "BtnMoreGames": EvBtnMoreGamesPressed();break;
		case "BtnExit": EvBtnExitPressed();break;
		default:break;
		}
	}

	void EvBtnStartGamePressed()
	{
		PlayerPrefsWrapper.SetInt("ShowStageSelector", 1);
		TSingleton<FadeScreen>.singleton.Visible = true;
		FadeScreen.EventEndShowing += EvFadeScreenEndShowing;
	}

	void EvBtnHiscorePressed()
	{
		TSingleton<FadeScreen>.singleton.Visible = true;
		FadeScreen.EventEndShowing += EvFadeScreenEndShowing;

		// Listeners hear the hiscore press right away, before the fade completes.
		if(EventBtnHiscorePressed != null)
		{
			EventBtnHiscorePressed();
		}
	}

	void EvBtnOptionsPressed()
	{
		TSingleton<FadeScreen>.singleton.Visible = true;
		FadeScreen.EventEndShowing += EvFadeScreenEndShowing;
	}

	void EvBtnMoreGamesPressed()
	{
		Application.OpenURL(_MoreGamesUrl);
	}

	void EvBtnExitPressed()
	{
		Application.Quit();
	}
			
	public void EvFadeScreenEndShowing()
	{
		Visible = false;
		FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
		// Relies on m_COLastPressedButton being set by ButtonPressed. Only the three fading
		// buttons subscribe, so only their names arrive here.
		switch(m_COLastPressedButton.name)
		{
		case "BtnGameCenter":
			TSingleton<DialogManager>.singleton.ShowDialog("DialogFriendsToBeat");
			break;			
		case "BtnOptions":
			TSingleton<DialogManager>.singleton.ShowDialog("DialogOptions");
			break;
		case "BtnStartGame":
			TSingleton<LevelLoadingScreen>.singleton.Visible = true;
			break;
		default:break;
		}

		TSingleton<FadeScreen>.singleton.Visible = false;
	}
	
	void EvSignInToGameCenter()
	{
		FadeScreen.EventEndHiding -= EvSignInToGameCenter;
	}
	
	void EvSinedToGameCenter()
	{
		if(Visible)
		{
			TSingleton<IDGameCenterWrapper>.singleton.ShowPanel();
		}
	}
	
	override public void EvKeyESCPressed()
	{
		Application.Quit();
	}
}
