/*
 * Runs a console options dialog: a main buttons mover lists the option buttons, and a yes/no
 * confirm mover temporarily replaces it. Two actions go through that confirm: resetting progress,
 * and changing resolution, which is applied at once and reverted on No, on ESC or when the
 * countdown ring completes. ResetProgress clears saved data while keeping the language and
 * fullscreen preferences. It also sets m_bReloadMenu, as enabling cloud does, so leaving the
 * dialog reloads the MainMenu level instead of fading to the main menu dialog. The cloud-enabled
 * subscription exists only while the dialog is visible.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Console;

public class DialogOptionsConsole : TDialog
{
	public TButtonsMover _ButtonsMover;
    public TButtonsMover _ButtonsMoverConfirm;
	public BtnSelectOptionCloud _BtnCloud;
    public BtnSelectOptionResolution _BtnResolutions;
    public TextMesh _BtnYesNoQuestion;
    public ProgressRingCounter	_ProgressRingYesNo;
    /// <summary>
    /// Passed as the first argument to the progress ring's StartCounter when a new resolution
    /// awaits confirmation.
    /// </summary>
    public float _TimeToConfirmRes = 10;
    
    /// <summary>
    /// Set by ResetProgress and EvCloudEnabled; nothing in this class clears it, so once set, every
    /// later ESC from the main list reloads the level.
    /// </summary>
    private bool m_bReloadMenu = false;

    /// <summary>
    /// The Yes and No buttons live here too, so Start initializes them, and No/Yes handling reads
    /// IsSelected from the Resolution and Reset entries to tell which question is being answered.
    /// </summary>
    private Dictionary<string, BtnSelectOption> m_vAllButtons = new Dictionary<string, BtnSelectOption>();

	/// <summary>
	/// Informs subscribers that provided integer values reset has been done.
	/// </summary>
	public static event Action EventResetProgress;
    
    public override bool Visible
    {
        set
        {
            base.Visible = value;
            if (value)
            {
                // The cloud and resolution buttons are refreshed on every show so they reflect
                // changes made elsewhere.
                _BtnCloud.Refresh();
                _BtnResolutions.Refresh();
                
                // Would be better to have one event for everything.
                IDCloudManager.EventCloudEnabled -= EvCloudEnabled;
                // Removing before adding keeps one registration across repeated shows; hiding
                // detaches it, so cloud changes are tracked only while visible.
                IDCloudManager.EventCloudEnabled += EvCloudEnabled;
            }
            else
            {
                IDCloudManager.EventCloudEnabled -= EvCloudEnabled;
            }
        }
        get
        {
            return base.Visible;
        }
    }
    
    public override void Awake()
    {
        base.Awake();
        
        m_vAllButtons.Add("Btn_Options_Cloud", GetDialogComponent("Btn_Options_Cloud") as BtnSelectOption);
        m_vAllButtons.Add("Btn_Options_Mouse", GetDialogComponent("Btn_Options_Mouse") as BtnSelectOption);
        m_vAllButtons.Add("Btn_Options_Resolution", GetDialogComponent("Btn_Options_Resolution") as BtnSelectOption);
        m_vAllButtons.Add("Btn_Options_Quality", GetDialogComponent("Btn_Options_Quality") as BtnSelectOption);
        m_vAllButtons.Add("Btn_Options_Language", GetDialogComponent("Btn_Options_Language") as BtnSelectOption);
        m_vAllButtons.Add("Btn_Options_Sfx", GetDialogComponent("Btn_Options_Sfx") as BtnSelectOption);
        m_vAllButtons.Add("Btn_Options_Music", GetDialogComponent("Btn_Options_Music") as BtnSelectOption);
        m_vAllButtons.Add("Btn_Options_Credits", GetDialogComponent("Btn_Options_Credits") as BtnSelectOption);
        m_vAllButtons.Add("Btn_Options_Reset_Progress", GetDialogComponent("Btn_Options_Reset_Progress") as BtnSelectOption);
		m_vAllButtons.Add("Btn_Options_No", GetDialogComponent("Btn_Options_No") as BtnSelectOption);
		m_vAllButtons.Add("Btn_Options_Yes", GetDialogComponent("Btn_Options_Yes") as BtnSelectOption);

        // Treats the countdown ending as a No answer, which reverts an unconfirmed resolution.
        _ProgressRingYesNo.EventCounterCompleted += EvCounterRevertResolutionCompleted;
    }

	protected override void Start()
	{
		base.Start();

        // Every button, including Yes and No, is initialized before the dialog hides itself.
        foreach (KeyValuePair<string, BtnSelectOption> entry in m_vAllButtons)
        {
            entry.Value.Init();
        }

        Visible = false;
        GameInput.IsActive = true;
        SetGamePadSetFocus(_ButtonsMover);
        
        // Buttons.
        _ButtonsMover.Init(GUICamera.singleton);
        // Only the nine option buttons join the main mover, and Yes and No join only the confirm
        // mover, so navigation stays inside whichever panel is shown.
        _ButtonsMover.AddButton(GetDialogComponent("Btn_Options_Cloud").transform);
        _ButtonsMover.AddButton(GetDialogComponent("Btn_Options_Mouse").transform);
        _ButtonsMover.AddButton(GetDialogComponent("Btn_Options_Resolution").transform);
        _ButtonsMover.AddButton(GetDialogComponent("Btn_Options_Quality").transform);
        _ButtonsMover.AddButton(GetDialogComponent("Btn_Options_Language").transform);
        _ButtonsMover.AddButton(GetDialogComponent("Btn_Options_Sfx").transform);
        _ButtonsMover.AddButton(GetDialogComponent("Btn_Options_Music").transform);
        _ButtonsMover.AddButton(GetDialogComponent("Btn_Options_Credits").transform);
        _ButtonsMover.AddButton(GetDialogComponent("Btn_Options_Reset_Progress").transform);
        _ButtonsMover.SetFoucus("Btn_Options_Cloud");
        _ButtonsMoverConfirm.Init(GUICamera.singleton);
        _ButtonsMoverConfirm.AddButton(m_vAllButtons["Btn_Options_No"].transform);
        _ButtonsMoverConfirm.AddButton(m_vAllButtons["Btn_Options_Yes"].transform);
    }

	protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
		switch(coDialogComponent.name)
		{
		case "Btn_Options_Reset_Progress":
			EvBtnResetProgressPressed();
			break;
        // The confirm appears only when the resolution button reports a new selection; pressing it
        // on the current resolution does nothing here.
        case "Btn_Options_Resolution":
		    if(_BtnResolutions.IsNewResolutionSelected)
			{
				EvNewResolutionSelected();
			}
			break;
        case "Btn_Options_No":
            EvBtnNoPressed();
            break;
		case "Btn_Options_Yes":
			EvBtnYesPressed();
            break;
        // DEBUG
        case "Btn_A":
            EvKeyESCPressed();
            break;
		}
	}
	
	/// <summary>
	/// Same confirm panel as for resolution, but with the countdown ring hidden, so this question
	/// waits without a time limit; focus starts on No.
	/// </summary>
	private void EvBtnResetProgressPressed()
	{
        _BtnYesNoQuestion.text = TSingleton<LocalizationManager>.singleton.GetText("ID_GM_017");

        _ButtonsMover.Visible = false;
        _ButtonsMoverConfirm.SetFoucus("Btn_Options_No");
        SetGamePadSetFocus(_ButtonsMoverConfirm);
        _ProgressRingYesNo.gameObject.SetActive(false);
		_ButtonsMoverConfirm.Visible = true;
	}
	
	private void ResetProgress()
	{
		// Language and fullscreen preferences are read before the reset calls and written back
		// afterwards so they survive the reset. A language value of -1 means none is stored, and
		// then nothing is written back.
		int nSelectedLanguage = PlayerPrefs.GetInt("SelectedLanguage", -1);
		int nIsFullScreenByDefault = PlayerPrefs.GetInt("Default is Fullscreen", 1);
        
        SaveGame.ResetSave();
        CardsManager.singleton.Reset();
		TSingleton<AchievementsManager>.singleton.Reset();
        UpgradeManager.singleton.Reset();
        GameSettings.SaveConfig();
        GameStatistics.Reset();
        QualityManager.SaveConfig();
        ScreenManager.SaveConfig();
        
		
		if(nSelectedLanguage >= 0)
			PlayerPrefs.SetInt("SelectedLanguage", nSelectedLanguage);
		
		PlayerPrefs.SetInt("Default is Fullscreen", nIsFullScreenByDefault);
		// After a reset, the selection goes back to stage 1 on Default difficulty.
		GameSettings.SelectedStage = 1;
		GameSettings.SelectedDifficulty = EGameDifficulty.Default;
        IDCloudWrapper.ClearDownloadedData();
        TSingleton<IDCloudManager>.singleton.DisableCloud();

        // Reset cloud button
        m_vAllButtons["Btn_Options_Cloud"].Init();

        // Forces ESC to reload the MainMenu level so screens built from the old progress are
        // rebuilt.
        m_bReloadMenu = true;

		// Inform event.
		if (EventResetProgress != null)
		{
			EventResetProgress();
		}
	}
	
	/// <summary>
	/// Detaches itself first so one alert answer is handled once. Reset runs only when the pressed
	/// button's text equals the localized ID_RESTART_OK text.
	/// </summary>
	private void EvAlertButtonResetProgress(string strButton)
	{
		EtceteraWrapper.RemoveAlertDelegate(EvAlertButtonResetProgress);
		
		if(strButton == TSingleton<LocalizationManager>.singleton.GetText("ID_RESTART_OK"))
		{
			ResetProgress();
		}
    }
	
	private void EvFadeToMainMenuCompleted()
	{
		FadeScreen.EventEndShowing -= EvFadeToMainMenuCompleted;
		Visible = false;
		TSingleton<DialogManager>.singleton.ShowDialog("DialogMainMenu");
		TSingleton<FadeScreen>.singleton.Visible = false;
	}

    public override void EvKeyESCPressed()
    {
        base.EvKeyESCPressed();

        // While the confirm panel is shown, ESC acts as No; otherwise it leaves the dialog, by
        // reloading the level when m_bReloadMenu is set and by fading to the main menu dialog
        // otherwise.
        if (_ButtonsMoverConfirm.Visible == false)
        {
            if (m_bReloadMenu)
            {
                // Reload menu.
                TSingleton<FadeScreen>.singleton.LoadLevel("MainMenu");
            }
            else
            {
                FadeScreen.EventEndShowing += EvFadeToMainMenuCompleted;
                TSingleton<FadeScreen>.singleton.Visible = true;
            }
        }
        else
        {
            EvBtnNoPressed();
        }
    }

    /// <summary>
    /// Also reached from ESC and from the countdown ending. For a reset question it only hides the
    /// panel. For resolution it stops the ring and reapplies CurrentResolution, the value before
    /// the change, undoing the resolution that EvNewResolutionSelected applied.
    /// </summary>
    private void EvBtnNoPressed()
    {
        HideMenuYesNo();

        if (m_vAllButtons["Btn_Options_Resolution"].IsSelected)
        {
            _ProgressRingYesNo.StopCounter();
            
            // Revert fullscreen if needed
            SetResolution(_BtnResolutions.CurrentResolution);
            // Maintenance
            _BtnResolutions._ItemSlider.Visible = true;
            _BtnResolutions.EvRevertResolution();
        }
    }

    private void EvBtnYesPressed()
    {
        HideMenuYesNo();

        // Reset is checked before resolution, so if both report IsSelected the reset wins.
        if (m_vAllButtons["Btn_Options_Reset_Progress"].IsSelected)
        {
            ResetProgress();
        }
        else if (m_vAllButtons["Btn_Options_Resolution"].IsSelected)
        {
            _BtnResolutions._ItemSlider.Visible = true;
            _BtnResolutions.EvNewResolutionAccepted();
            // The counter is stopped after acceptance so its completion cannot later revert the
            // accepted resolution.
            _ProgressRingYesNo.StopCounter();
        }
    }
    
    private void EvCloudEnabled()
    {
        m_bReloadMenu = true;
    }
    
    private void HideMenuYesNo()
    {
        // Restores the main list and its gamepad focus; both No and Yes go through here before
        // acting.
        _ButtonsMover.Visible = true;
        SetGamePadSetFocus(_ButtonsMover);
        _ButtonsMoverConfirm.Visible = false;
    }
    
    private void EvNewResolutionSelected()
    {
        _BtnYesNoQuestion.text = TSingleton<LocalizationManager>.singleton.GetText("ID_GM_058");
        
        _BtnResolutions._ItemSlider.Visible = false; // This is for maintance, will be instantly moved back by answear.
        _ButtonsMover.Visible = false;
        _ButtonsMoverConfirm.SetFoucus("Btn_Options_No");
        SetGamePadSetFocus(_ButtonsMoverConfirm);
        // Order matters: the ring is shown and its countdown started before the new resolution is
        // applied, so the user sees the new mode while the timer runs and gets a revert if they do
        // not answer.
        _ProgressRingYesNo.gameObject.SetActive(true);
        _ProgressRingYesNo.StartCounter(_TimeToConfirmRes, 0);
        _ButtonsMoverConfirm.Visible = true;
        SetResolution(_BtnResolutions.SelectedResolution);
    }

    private void SetResolution(UnityEngine.Resolution newResolution)
    {
        // Only the width and height of the Resolution are passed on.
        ScreenManager.SetResolution(newResolution.width, newResolution.height);
    }

    private void EvCounterRevertResolutionCompleted()
    {
        EvBtnNoPressed();
    }
}
