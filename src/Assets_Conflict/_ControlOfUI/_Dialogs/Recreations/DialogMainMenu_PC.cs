/*
 * Main menu that drives two button groups: the main list in _ButtonsMover and a No/Yes quit prompt
 * in _ButtonsMoverConfirm. Awake indexes the buttons by object name. Start initialises them and
 * registers them with the movers, leaving out the login and Cards buttons when they do not apply.
 * Options, Help, Stats, Leaderboard and Cards each store the pressed component and start the
 * screen fade; when the fade ends, EvFadeScreenEndShowing opens the dialog for the stored button.
 * Login waits for the fade and then calls IDGameCenterWrapper, Start loads StageSelector, and Yes
 * sends cloud data and quits after the fade.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogMainMenuConsole : TDialog
{
	public TButtonsMover _ButtonsMover;

	public TButtonsMover _ButtonsMoverConfirm;

	/// <summary>
	/// Keyed by GameObject name and filled in Awake from every child of _ButtonsMover plus the two
	/// prompt buttons. Dictionary.Add throws on a repeated key, so child names must be unique and
	/// must not repeat "Btn_MainMenu_No" or "Btn_MainMenu_Yes".
	/// </summary>
	private Dictionary<string, BtnSelectOption> m_vAllButtons = new Dictionary<string, BtnSelectOption>();

	/// <summary>
	/// Set on every press, because EvFadeScreenEndShowing runs later and needs to know which dialog
	/// to open.
	/// </summary>
	private TDialogComponent m_COLastPressedButton;

	public DialogMainMenuConsole()
	{
	}

	public override void Awake()
	{
		base.Awake();
		Transform transforms = _ButtonsMover.transform;
		for (int i = 0; i < transforms.childCount; i++)
		{
			string name = transforms.GetChild(i).name;
			// The cast gives null when the named component is not a BtnSelectOption, and the Init
			// loop in Start would then throw on that entry.
			m_vAllButtons.Add(name, GetDialogComponent(name) as BtnSelectOption);
		}
		m_vAllButtons.Add("Btn_MainMenu_No", GetDialogComponent("Btn_MainMenu_No") as BtnSelectOption);
		m_vAllButtons.Add("Btn_MainMenu_Yes", GetDialogComponent("Btn_MainMenu_Yes") as BtnSelectOption);
		AudioListener.volume = 1f;
		// Subscribed here as well as before each login attempt, so a success from the wrapper
		// removes the login button whenever it arrives.
		IDGameCenterWrapper.EventLogInSuccess += EvLogInToGPlusSuccess;
		GameInput.LockDefaultGamePad(false);
	}

	public override void OnDestroy()
	{
		FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
		FadeScreen.EventEndShowing -= EvFadeInToLogInCompleted;
		IDGameCenterWrapper.EventLogInSuccess -= EvLogInToGPlusSuccess;
		IDGameCenterWrapper.EventLogInFailed -= EvLogInToGPlusFailed;
		FadeScreen.EventEndHiding -= EvForceLogInToGooglePlus;
		FadeScreen.EventEndShowing -= EvFadeScreenToQuitEndShowing;
		base.OnDestroy();
	}

	protected override void Start()
	{
		base.Start();
		Dictionary<string, BtnSelectOption>.Enumerator enumerator = m_vAllButtons.GetEnumerator();
		while (enumerator.MoveNext())
		{
			enumerator.Current.Value.Init();
		}
		base.Visible = true;
		GameInput.IsActive = true;
		base.SetGamePadSetFocus(_ButtonsMover);
		_ButtonsMover.Init(TSingleton<GUICamera>.singleton);
		// Buttons are registered in this fixed order. Gplus is added only while not logged in, and
		// Cards only when its IsActive is true; otherwise their objects are deactivated.
		_ButtonsMover.AddButton(m_vAllButtons["Btn_MainMenu_ExitGame"].transform);
		_ButtonsMover.AddButton(m_vAllButtons["Btn_MainMenu_Options"].transform);
		_ButtonsMover.AddButton(m_vAllButtons["Btn_MainMenu_Leaderboard"].transform);
		_ButtonsMover.AddButton(m_vAllButtons["Btn_MainMenu_Start"].transform);
		if (!TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn)
		{
			_ButtonsMover.AddButton(m_vAllButtons["Btn_MainMenu_Gplus"].transform);
		}
		else
		{
			m_vAllButtons["Btn_MainMenu_Gplus"].gameObject.SetActive(false);
		}
		if (!m_vAllButtons["Btn_MainMenu_Cards"].IsActive)
		{
			m_vAllButtons["Btn_MainMenu_Cards"].gameObject.SetActive(false);
		}
		else
		{
			_ButtonsMover.AddButton(m_vAllButtons["Btn_MainMenu_Cards"].transform);
		}
		_ButtonsMover.AddButton(m_vAllButtons["Btn_MainMenu_Stats"].transform);
		_ButtonsMover.AddButton(m_vAllButtons["Btn_MainMenu_Help"].transform);
		_ButtonsMover.SetFoucus("Btn_MainMenu_Start");
		_ButtonsMoverConfirm.Init(TSingleton<GUICamera>.singleton);
		_ButtonsMoverConfirm.AddButton(m_vAllButtons["Btn_MainMenu_No"].transform);
		_ButtonsMoverConfirm.AddButton(m_vAllButtons["Btn_MainMenu_Yes"].transform);
		MainMenuMusicManager mainMenuMusicManager = TSingleton<MainMenuMusicManager>.singleton;
		MusicData[] musicData = TSingleton<MainMenuMusicManager>.singleton._Songs;
		// Plays the first entry of _Songs, so that array needs at least one element.
		mainMenuMusicManager.FadeIn(musicData[0]);
		// The flag defaults to 1, so a player who is not logged in is sent to login once the fade
		// screen finishes hiding. Logging in, or starting that forced attempt, sets the flag to 0,
		// and this code then does not force login again.
		if (PlayerPrefsWrapper.GetInt("ForceToLogIn", 1) == 1)
		{
			if (!TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn)
			{
				// Removing before adding keeps a single subscription if this runs twice. The same
				// -= then += pattern guards every fade and login handler below.
				FadeScreen.EventEndHiding -= EvForceLogInToGooglePlus;
				FadeScreen.EventEndHiding += EvForceLogInToGooglePlus;
			}
			else
			{
				PlayerPrefsWrapper.SetInt("ForceToLogIn", 0);
			}
		}
	}

	protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
		m_COLastPressedButton = coDialogComponent;
		string name = coDialogComponent.name;
		string str = name;
		if (name != null)
		{
			// "Btn_MainMenu_Start" and "BtnCoopGO" share one start path and differ only in
			// GameSettings.CooperativeMode. "NavigationButtons" and any unlisted name do nothing.
			if (str == "Btn_MainMenu_Start")
			{
				GameSettings.CooperativeMode = false;
				EvBtnStartGamePressed();
			}
			else if (str == "BtnCoopGO")
			{
				GameSettings.CooperativeMode = true;
				EvBtnStartGamePressed();
			}
			else if (str == "Btn_MainMenu_Options")
			{
				EvBtnOptionsPressed();
			}
			else if (str == "Btn_MainMenu_Leaderboard")
			{
				EvBtnGameCenterPressed();
			}
			else if (str == "Btn_MainMenu_Cards")
			{
				EvBtnBestiaryPressed();
			}
			else if (str == "Btn_MainMenu_Help")
			{
				EvBtnHelpPressed();
			}
			else if (str == "Btn_MainMenu_Stats")
			{
				EvBtnStatsPressed();
			}
			else if (str == "Btn_MainMenu_ExitGame")
			{
				EvBtnExitPressed();
			}
			else if (str == "Btn_MainMenu_No")
			{
				EvBtnNoPressed();
			}
			else if (str == "Btn_MainMenu_Yes")
			{
				EvBtnYesPressed();
			}
			else if (str != "NavigationButtons")
			{
				if (str == "Btn_MainMenu_Gplus")
				{
					EvBtnLogInToGPlusPressed();
				}
			}
		}
	}

	private void EvForceLogInToGooglePlus()
	{
		// One-shot: the handler unsubscribes itself and clears the flag before starting the same
		// login fade a button press would.
		FadeScreen.EventEndHiding -= EvForceLogInToGooglePlus;
		PlayerPrefsWrapper.SetInt("ForceToLogIn", 0);
		EvBtnLogInToGPlusPressed();
	}

	private void EvBtnHelpPressed()
	{
		TSingleton<FadeScreen>.singleton.Visible = true;
		FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
		FadeScreen.EventEndShowing += EvFadeScreenEndShowing;
	}

	private void EvBtnStatsPressed()
	{
		TSingleton<FadeScreen>.singleton.Visible = true;
		FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
		FadeScreen.EventEndShowing += EvFadeScreenEndShowing;
	}

	private void EvBtnLogInToGPlusPressed()
	{
		FadeScreen.EventEndShowing -= EvFadeInToLogInCompleted;
		FadeScreen.EventEndShowing += EvFadeInToLogInCompleted;
		TSingleton<FadeScreen>.singleton.Visible = true;
	}

	/// <summary>
	/// Login begins only once the fade has covered the screen. Both result handlers are attached
	/// first, and each of them detaches both and hides the fade again.
	/// </summary>
	private void EvFadeInToLogInCompleted()
	{
		FadeScreen.EventEndShowing -= EvFadeInToLogInCompleted;
		IDGameCenterWrapper.EventLogInSuccess -= EvLogInToGPlusSuccess;
		IDGameCenterWrapper.EventLogInSuccess += EvLogInToGPlusSuccess;
		IDGameCenterWrapper.EventLogInFailed -= EvLogInToGPlusFailed;
		IDGameCenterWrapper.EventLogInFailed += EvLogInToGPlusFailed;
		TSingleton<IDGameCenterWrapper>.singleton.LogIn();
	}

	private void EvLogInToGPlusSuccess()
	{
		// Takes the login button out of _ButtonsMover and refocuses Start before deactivating the
		// button.
		_ButtonsMover.RemoveButton(m_vAllButtons["Btn_MainMenu_Gplus"].transform);
		_ButtonsMover.SetFoucus("Btn_MainMenu_Start");
		m_vAllButtons["Btn_MainMenu_Gplus"].gameObject.SetActive(false);
		TSingleton<FadeScreen>.singleton.Visible = false;
		IDGameCenterWrapper.EventLogInSuccess -= EvLogInToGPlusSuccess;
		IDGameCenterWrapper.EventLogInFailed -= EvLogInToGPlusFailed;
	}

	private void EvLogInToGPlusFailed(string strError)
	{
		TSingleton<FadeScreen>.singleton.Visible = false;
		IDGameCenterWrapper.EventLogInSuccess -= EvLogInToGPlusSuccess;
		IDGameCenterWrapper.EventLogInFailed -= EvLogInToGPlusFailed;
	}

	private void EvFadeScreenToQuitEndShowing()
	{
		FadeScreen.EventEndShowing -= EvFadeScreenToQuitEndShowing;
		Application.Quit();
	}

	public void EvFadeScreenEndShowing()
	{
		FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
		base.Visible = false;
		// Reads the button stored by ButtonPressed. Each branch opens the target dialog before
		// lifting the fade, so the switch happens behind the covered screen.
		string name = m_COLastPressedButton.name;
		string str = name;
		if (name != null)
		{
			if (str == "Btn_MainMenu_Options")
			{
				TSingleton<DialogManager>.singleton.ShowDialog("DialogOptions");
				TSingleton<FadeScreen>.singleton.Visible = false;
			}
			else if (str == "Btn_MainMenu_Help")
			{
				TSingleton<DialogManager>.singleton.ShowDialog("DialogHelp");
				TSingleton<FadeScreen>.singleton.Visible = false;
			}
			else if (str == "Btn_MainMenu_Stats")
			{
				TSingleton<DialogManager>.singleton.ShowDialog("DialogStats");
				TSingleton<FadeScreen>.singleton.Visible = false;
			}
			else if (str == "Btn_MainMenu_Leaderboard")
			{
				TSingleton<DialogManager>.singleton.ShowDialog("DialogLeaderboards");
				TSingleton<FadeScreen>.singleton.Visible = false;
			}
			else if (str == "Btn_MainMenu_Cards")
			{
				TSingleton<DialogManager>.singleton.ShowDialog("DialogBestiary");
				TSingleton<FadeScreen>.singleton.Visible = false;
			}
		}
	}

	private void EvBtnStartGamePressed()
	{
		PlayerPrefsWrapper.SetInt("ShowStageSelector", 1);
		// A SelectedStage of -1 means no stage is chosen yet; it becomes stage 1 with default
		// difficulty and normal type. ShowStageSelector is set to 1 on every start.
		if (GameSettings.SelectedStage == -1)
		{
			GameSettings.SelectedStage = 1;
			GameSettings.SelectedDifficulty = EGameDifficulty.Default;
			GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
		}
		TSingleton<FadeScreen>.singleton.LoadLevel("StageSelector", true, false, false);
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

	private void EvBtnExitPressed()
	{
		// Hides the main list and shows the No/Yes prompt, with No focused first and gamepad focus
		// moved to the prompt.
		_ButtonsMover.Visible = false;
		_ButtonsMoverConfirm.SetFoucus("Btn_MainMenu_No");
		base.SetGamePadSetFocus(_ButtonsMoverConfirm);
		_ButtonsMoverConfirm.Visible = true;
	}

	public override void EvKeyESCPressed()
	{
		// Escape toggles the prompt: when the prompt is hidden it opens it, and when the prompt is
		// showing it acts as No.
		base.EvKeyESCPressed();
		if (!_ButtonsMoverConfirm.Visible)
		{
			EvBtnExitPressed();
		}
		else
		{
			EvBtnNoPressed();
		}
	}

	private void EvBtnNoPressed()
	{
		_ButtonsMover.Visible = true;
		base.SetGamePadSetFocus(_ButtonsMover);
		_ButtonsMoverConfirm.Visible = false;
	}

	private void EvBtnYesPressed()
	{
		FadeScreen.EventEndShowing -= EvFadeScreenToQuitEndShowing;
		FadeScreen.EventEndShowing += EvFadeScreenToQuitEndShowing;
		// Cloud data is sent before the fade starts. Application.Quit runs in
		// EvFadeScreenToQuitEndShowing only after the fade covers the screen.
		TSingleton<IDCloudManager>.singleton.SendDataToCloud();
		TSingleton<FadeScreen>.singleton.Visible = true;
	}
}
