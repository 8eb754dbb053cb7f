/*
 * Main menu dialog that runs each menu action only after a fade-out finishes. A press stores the
 * pressed button, makes the fade screen visible and subscribes EvFadeScreenEndShowing. When the
 * fade ends, that handler reads the stored button name and then shows the loading screen, opens
 * another dialog or loads the bestiary scene. Quitting uses its own fade handler, which calls
 * Application.Quit after cloud data is sent. Gamepad events keep the co-op button enabled only
 * while more than one pad is connected.
 */
using UnityEngine;

public class DialogMainMenu : TDialog
{
	public DialogAnimInOutNormalized _AnimDialogQuitGame;

	/// <summary>
	/// Assigned on every press and read by EvFadeScreenEndShowing once the fade completes, so the
	/// post-fade action depends on the last button pressed before the fade ended.
	/// </summary>
	private TDialogComponent m_COLastPressedButton;

	public DialogMainMenu()
	{
	}

	public override void Awake()
	{
		base.Awake();
		// These static events keep a reference to this dialog, which is why OnDestroy removes both
		// handlers.
		GameInput.EventGamePadConnected += EvGamePadConnected;
		GameInput.EventGamePadDisconnected += EvGamePadDisconnected;
	}

	public override void OnDestroy()
	{
		GameInput.EventGamePadConnected -= EvGamePadConnected;
		GameInput.EventGamePadDisconnected -= EvGamePadDisconnected;
		// Removes the quit handler in case the dialog is destroyed mid-fade; removing a handler
		// that is not subscribed has no effect.
		FadeScreen.EventEndShowing -= EvFadeScreenToQuitEndShowing;
		base.OnDestroy();
	}

	protected override void Start()
	{
		base.Start();
		// SetVisble(true) is called before Visible is set to false, so hiding the fade screen
		// starts from its shown state.
		TSingleton<FadeScreen>.singleton.SetVisble(true);
		TSingleton<FadeScreen>.singleton.Visible = false;
		base.Visible = true;
		base.SetGamePadSetFocus(GetDialogComponent("BtnGO"));
		MainMenuMusicManager mainMenuMusicManager = TSingleton<MainMenuMusicManager>.singleton;
		MusicData[] musicData = TSingleton<MainMenuMusicManager>.singleton._Songs;
		// Plays the first entry of _Songs, so the array must hold at least one song.
		mainMenuMusicManager.FadeIn(musicData[0]);
		// With one pad, 1 > 1 is false and co-op is disabled; with two pads, it is enabled.
		GetDialogComponent("BtnCoopGO").Enabled = (GameInput.GamePadsNum > 1);
	}

	protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
		// Stored before dispatch because the real action happens later, in the fade-end handler.
		m_COLastPressedButton = coDialogComponent;
		string name = coDialogComponent.name;
		string str = name;
		if (name != null)
		{
			if (str == "BtnGO")
			{
				GameSettings.CooperativeMode = false;
				EvBtnStartGamePressed();
			}
			else if (str == "BtnCoopGO")
			{
				GameSettings.CooperativeMode = true;
				EvBtnStartGamePressed();
			}
			else if (str == "BtnOptions")
			{
				EvBtnOptionsPressed();
			}
			else if (str == "BtnGCTournaments" || str == "BtnGameCenter")
			{
				EvBtnGameCenterPressed();
			}
			else if (str == "BtnBestiary")
			{
				EvBtnBestiaryPressed();
			}
			else if (str == "BtnQuitGameCancel")
			{
				EvBtnCancelQuitGamePressed();
			}
			else if (str == "BtnQuitGameOk")
			{
				EvBtnOkQuitGamePressed();
			}
			else if (str == "BtnHelp")
			{
				EvBtnHelpPressed();
			}
		}
	}

	/// <summary>
	/// Unsubscribes itself first so that one fade triggers exactly one action. Both start buttons
	/// only show the loading screen here, and the quit buttons have no branch.
	/// </summary>
	public void EvFadeScreenEndShowing()
	{
		FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
		Visible = false;
		string name = m_COLastPressedButton.name;
		string str = name;
		if (name != null)
		{
			if (str == "BtnGO")
			{
				TSingleton<LevelLoadingScreen>.singleton.Visible = true;
			}
			else if (str == "BtnCoopGO")
			{
				TSingleton<LevelLoadingScreen>.singleton.Visible = true;
			}
			else if (str == "BtnOptions")
			{
				TSingleton<DialogManager>.singleton.ShowDialog("DialogOptions");
				// Clears the fade so the newly shown dialog can be seen.
				TSingleton<FadeScreen>.singleton.Visible = false;
			}
			else if (str == "BtnGCTournaments" || str == "BtnGameCenter")
			{
				TSingleton<DialogManager>.singleton.ShowDialog("DialogGameCenter");
				TSingleton<FadeScreen>.singleton.Visible = false;
			}
			else if (str == "BtnBestiary")
			{
				// Marks no stage as selected; EvBtnStartGamePressed later turns -1 back into stage
				// 1.
				GameSettings.SelectedStage = -1;
				Application.LoadLevel("Bestiary_16_9");
			}
			else if (str == "BtnHelp")
			{
				TSingleton<DialogManager>.singleton.ShowDialog("DialogHelp");
				TSingleton<FadeScreen>.singleton.Visible = false;
			}
		}
	}

	private void EvBtnStartGamePressed()
	{
		PlayerPrefsWrapper.SetInt("ShowStageSelector", 1);
		// For example, after a bestiary visit left -1, starting the game selects stage 1.
		if (GameSettings.SelectedStage == -1)
		{
			GameSettings.SelectedStage = 1;
		}
		TSingleton<FadeScreen>.singleton.Visible = true;
		// Removing before adding keeps at most one subscription, so pressing a button twice during
		// the fade still runs the action once.
		FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
		FadeScreen.EventEndShowing += EvFadeScreenEndShowing;
	}

	private void EvBtnOptionsPressed()
	{
		TSingleton<FadeScreen>.singleton.Visible = true;
		FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
		FadeScreen.EventEndShowing += EvFadeScreenEndShowing;
	}

	private void EvBtnGameCenterPressed()
	{
		TSingleton<FadeScreen>.singleton.Visible = true;
		FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
		FadeScreen.EventEndShowing += EvFadeScreenEndShowing;
	}

	private void EvBtnBestiaryPressed()
	{
		TSingleton<FadeScreen>.singleton.Visible = true;
		FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
		FadeScreen.EventEndShowing += EvFadeScreenEndShowing;
	}

	/// <summary>
	/// ESC opens the quit confirmation, or cancels it if it is already open.
	/// </summary>
	public override void EvKeyESCPressed()
	{
		if (!_AnimDialogQuitGame.Visible)
		{
			_AnimDialogQuitGame.Visible = true;
			base.SetGamePadSetFocus(GetDialogComponent("BtnQuitGameCancel"));
		}
		else
		{
			EvBtnCancelQuitGamePressed();
		}
	}

	private void EvBtnCancelQuitGamePressed()
	{
		_AnimDialogQuitGame.Visible = false;
		base.SetGamePadSetFocus(GetDialogComponent("BtnGO"));
	}

	private void EvBtnOkQuitGamePressed()
	{
		FadeScreen.EventEndShowing -= EvFadeScreenToQuitEndShowing;
		FadeScreen.EventEndShowing += EvFadeScreenToQuitEndShowing;
		// Cloud data is sent when the quit is confirmed, before the fade; the game quits only when
		// the fade ends.
		TSingleton<IDCloudManager>.singleton.SendDataToCloud();
		TSingleton<FadeScreen>.singleton.Visible = true;
	}

	private void EvFadeScreenToQuitEndShowing()
	{
		FadeScreen.EventEndShowing -= EvFadeScreenToQuitEndShowing;
		Application.Quit();
	}

	private void EvBtnHelpPressed()
	{
		TSingleton<FadeScreen>.singleton.Visible = true;
		FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
		FadeScreen.EventEndShowing += EvFadeScreenEndShowing;
	}

	/// <summary>
	/// Receives the updated pad count, which is applied with the same greater-than-one rule as in
	/// Start.
	/// </summary>
	private void EvGamePadDisconnected(int nGamePadsNum)
	{
		GetDialogComponent("BtnCoopGO").Enabled = (nGamePadsNum > 1);
	}

	private void EvGamePadConnected(int nGamePadsNum)
	{
		GetDialogComponent("BtnCoopGO").Enabled = (nGamePadsNum > 1);
	}
}
