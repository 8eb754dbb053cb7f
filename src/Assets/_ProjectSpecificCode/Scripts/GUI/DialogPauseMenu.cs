/*
 * Runs an in-stage pause dialog. It shows the stage name, difficulty, a multiplier, the high score
 * and a mission list, all refreshed whenever Stage.EventStartGame fires rather than on each show.
 * The main mover holds the sfx, music and exit buttons; Exit opens a yes/no confirm, where Yes
 * raises the quit events and loads the StageSelector level and No returns to the list. ESC, or the
 * gamepad Start button while the confirm is hidden, resumes only when the time scale is near zero
 * and then raises EventBtnResumePressed. The Visible setter locks or unlocks the default gamepad
 * whenever visibility actually changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Console;

public class DialogPauseMenu : TDialog
{
    /// <summary>
    /// One row of the mission list. _MaterialMissionNotCompleted is overwritten in Awake with the
    /// icon's starting material, so any inspector value is replaced.
    /// </summary>
    [Serializable]
    public class MissionData
    {
        public TextMesh _Description;
        public Renderer _StatusIcon;
        public Material _MaterialMissionNotCompleted;
    }
    
    /// <summary>
    /// Localization keys for the stage title, chosen in GetStageNameID by the selected stage type.
    /// </summary>
    public string _StageLocalizationID;
    public string _TournamentLocalizationID;
    public TButtonsMover _ButtonsMover;
    public TButtonsMover _ButtonsMoverConfirm;
    /// <summary>
    /// Only the RGB of these colours is used; UpdateDetails overwrites their alpha with the text's
    /// current alpha before applying them.
    /// </summary>
    public Color _ColorMissionCompleted;
    public Color _ColorMissionNotCompleted;
    public TextMesh	_DetailsStageName;
    public TextMesh _DetailsDifficultyMultiplier;
    public GameObject _DifficultyData_Default;
    public GameObject _DifficultyData_Hard;
    public GameObject _DifficultyData_Insine;
    public GameObject _DifficultyData_Nightmare;
    public TextMesh _HiScore;
    public MissionData[] _MissionsDetails;
    
    private Dictionary<string, BtnSelectOption> m_vAllButtons = new Dictionary<string, BtnSelectOption>();

    /// <summary>
    /// Informs event that back button was pressed.
    /// </summary>
    public static event Action EventQuitStage;

    /// <summary>
    /// Informs event that restart is requested.
    /// </summary>
    public static event Action EventRestartStage;
    
    public static event Action EventBtnMainMenuPressed;
    public static event Action EventBtnRestartPressed;
    public static event Action EventBtnResumePressed;
    
    public override bool Visible
    {
        set
        {
        	// Runs only on an actual change. The lock argument is true when hiding in cooperative
        	// mode or whenever the player is not flying; for example, showing in single player
        	// while flying passes false.
        	if (Visible != value){
        		
        		GameInput.LockDefaultGamePad ((value == false && GameSettings.CooperativeMode) || !Player.singleton.IsFlying);
        	}
            base.Visible = value;
        }
        get
        {
            return base.Visible;
        }
    }
    
    public override void Awake()
    {
        base.Awake();
        
        m_vAllButtons.Add("Btn_Pause_Sfx", GetDialogComponent("Btn_Pause_Sfx") as BtnSelectOption);
        m_vAllButtons.Add("Btn_Pause_Music", GetDialogComponent("Btn_Pause_Music") as BtnSelectOption);
        m_vAllButtons.Add("Btn_Pause_Exit", GetDialogComponent("Btn_Pause_Exit") as BtnSelectOption);
        m_vAllButtons.Add("Btn_Pause_No", GetDialogComponent("Btn_Pause_No") as BtnSelectOption);
        m_vAllButtons.Add("Btn_Pause_Yes", GetDialogComponent("Btn_Pause_Yes") as BtnSelectOption);

        for(int i = 0; i < _MissionsDetails.Length; i++)
        {
            // Caches each icon's starting material before UpdateDetails can swap it, so a mission
            // that is not completed can get its original icon back later.
            _MissionsDetails[i]._MaterialMissionNotCompleted = _MissionsDetails[i]._StatusIcon.material;
        }
        
        // Details are rebuilt once per stage start; OnDestroy removes this subscription.
        Stage.EventStartGame += EvStartGame;
    }

    public override void OnDestroy()
    {
        Stage.EventStartGame -= EvStartGame;
        base.OnDestroy();
    }

    protected override void Start()
    {
        base.Start();
        
        foreach(KeyValuePair<string, BtnSelectOption> entry in m_vAllButtons)
        {
            entry.Value.Init();
        }

		Visible = false;
        SetGamePadSetFocus(_ButtonsMover);
        
        _ButtonsMover.Init(GUICamera.singleton);
        _ButtonsMover.AddButton(m_vAllButtons["Btn_Pause_Sfx"].transform);
        _ButtonsMover.AddButton(m_vAllButtons["Btn_Pause_Music"].transform);
        _ButtonsMover.AddButton(m_vAllButtons["Btn_Pause_Exit"].transform);
		// Exit is the default focus in the main list.
		_ButtonsMover.SetFoucus("Btn_Pause_Exit");
		_ButtonsMoverConfirm.Init(GUICamera.singleton);
        _ButtonsMoverConfirm.AddButton(m_vAllButtons["Btn_Pause_No"].transform);
        _ButtonsMoverConfirm.AddButton(m_vAllButtons["Btn_Pause_Yes"].transform);
    }
    
    protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
    {
		switch(coDialogComponent.name)
		{
            case "Btn_Pause_Exit":
                EvBtnExitPressed();
                break;
            case "Btn_Pause_Yes":
                EvBtnYesPressed();
                break;
            case "Btn_Pause_No":
                EvBtnNoPressed();
                break;
            // DEBUG
            case "Btn_A":
                EvKeyESCPressed();
                break;
		}
    }

    public override void EvGamePadButtonPressed(GamePad.EGamePadButton eButton, int nGamePadId)
    {
        base.EvGamePadButtonPressed(eButton, nGamePadId);
        // Start mirrors ESC only while the confirm is hidden; during the confirm it gets only the
        // base handling.
        if(eButton == GamePad.EGamePadButton.ButtonStart && _ButtonsMoverConfirm.Visible == false)
        {
            EvKeyESCPressed();
        }
    }

    /// <summary>
    /// Confirm exit.
    /// </summary>
    private void EvBtnExitPressed()
    {
        _ButtonsMover.Visible = false;
        // Focus starts on No, so an accidental second press does not quit the stage.
        _ButtonsMoverConfirm.SetFoucus("Btn_Pause_No");
        SetGamePadSetFocus(_ButtonsMoverConfirm);
		_ButtonsMoverConfirm.Visible = true;
    }

    /// <summary>
    /// Event is send upon pressing yes button.
    /// </summary>
    private void EvBtnYesPressed()
    {
        // The main menu event is raised before EventQuitStage, and both run before the
        // StageSelector load starts.
        if (EventBtnMainMenuPressed != null)
        {
            EventBtnMainMenuPressed();
        }
                
        if (EventQuitStage != null)
        {
            EventQuitStage();
        }

        TSingleton<FadeScreen>.singleton.LoadLevel("StageSelector", true);
    }

    /// <summary>
    /// Event is send upon pressing no button.
    /// </summary>
    private void EvBtnNoPressed()
    {
        _ButtonsMover.Visible = true;
        SetGamePadSetFocus(_ButtonsMover);
		_ButtonsMoverConfirm.Visible = false;
    }

    /// <summary>
    /// Event fired when stage starts.
    /// </summary>
    private void EvStartGame()
    {
        UpdateDetails();
    }

    public override void EvKeyESCPressed()
    {
        if (_ButtonsMoverConfirm.Visible == false)
        {
            // Resuming needs the game to be paused (time scale below 0.01); at a normal time scale
            // such as 1 this branch does nothing.
            if (Time.timeScale < 0.01f)
            {
				// In single-player mode the default gamepad is updated before the dialog hides, so
				// the hide in the setter locks or unlocks the current pad.
				if(!GameSettings.CooperativeMode)
                {
                    GameInput.UpdateDefaultGamePad();
                }
                Visible = false;
                
                if (EventBtnResumePressed != null)
                {
                    EventBtnResumePressed();
                }
            }
        }
        else
        {
            EvBtnNoPressed();
        }
    }

    private void UpdateDetails()
    {
        bool bShowMissions = GameSettings.SelectedDifficulty != EGameDifficulty.Default || TSingleton<MissionsManager>.singleton.AllMissionCompleted;
        
        if (GameSettings.IsSelectedTournamentStage)
        {
            bShowMissions = false;   
            // Tournament stages hide the high score label; normal stages read a secure pref keyed
            // as prefix + stage + "_HiS", e.g. stage 3 gives the prefix followed by "3_HiS",
            // defaulting to 0.
            _HiScore.gameObject.SetActive(false);
        }
        else
        {
            // Normal stage pref
            _HiScore.text = Util.FormatScore(PlayerPrefsWrapper.GetIntSecure(GameSettings.GetShortStageNamePrefix(GameSettings.EStageType.NORMAL) + GameSettings.SelectedStage + "_HiS", 0));
        }
        
        // Exactly one of the four difficulty objects is turned on for the four listed
        // difficulties.
        switch(GameSettings.SelectedDifficulty)
        {
        case EGameDifficulty.Default:
            _DifficultyData_Default.SetActive(true);
            _DifficultyData_Hard.SetActive(false);
            _DifficultyData_Insine.SetActive(false);
            _DifficultyData_Nightmare.SetActive(false);
            break;
        case EGameDifficulty.Hard:
            _DifficultyData_Default.SetActive(false);
            _DifficultyData_Hard.SetActive(true);
            _DifficultyData_Insine.SetActive(false);
            _DifficultyData_Nightmare.SetActive(false);
            break;
        case EGameDifficulty.Insane:
            _DifficultyData_Default.SetActive(false);
            _DifficultyData_Hard.SetActive(false);
            _DifficultyData_Insine.SetActive(true);
            _DifficultyData_Nightmare.SetActive(false);
            break;
        case EGameDifficulty.Nightmare:
            _DifficultyData_Default.SetActive(false);
            _DifficultyData_Hard.SetActive(false);
            _DifficultyData_Insine.SetActive(false);
            _DifficultyData_Nightmare.SetActive(true);
            break;
        }
        
        // Stage data
        _DetailsStageName.text = TSingleton<LocalizationManager>.singleton.GetText(GetStageNameID(GameSettings.SelectedStageType));
        if (!GameSettings.IsSelectedTournamentStage)
        {
            // It might be tournament stage.
            _DetailsStageName.text += " " + GameSettings.SelectedStage.ToString("D2");
        }
        // For example, Hard with 2 completed missions shows "x8".
        _DetailsDifficultyMultiplier.text = "x" + GetMultiplier(GameSettings.SelectedDifficulty);

        // Missions
        for(int i = 0; i < _MissionsDetails.Length; i++)
        {
            // If mission is completed - set green text.
            if (i < TSingleton<MissionsManager>.singleton._Missions.Length)
            {
                _MissionsDetails[i]._Description.gameObject.SetActive(true);
                _MissionsDetails[i]._Description.text = TSingleton<MissionsManager>.singleton._Missions[i].Description;
                
                if(TSingleton<MissionsManager>.singleton._Missions[i].Completed)
                {
                    // Copies the current text alpha into the colour field first, so a fade in
                    // progress on the text is kept when the colour is replaced.
                    _ColorMissionCompleted.a = _MissionsDetails[i]._Description.color.a;
                    _MissionsDetails[i]._Description.color = _ColorMissionCompleted;
                    
                    // The completed icon comes from the mission itself; the not-completed icon is
                    // the material cached in Awake.
                    _MissionsDetails[i]._StatusIcon.SetMaterialKeepAlpha(TSingleton<MissionsManager>.singleton._Missions[i]._MaterialIconMissionCompleted);
                }
                else
                {			
                    _ColorMissionNotCompleted.a = _MissionsDetails[i]._Description.color.a;
                    _MissionsDetails[i]._Description.color = _ColorMissionNotCompleted;
                    
                    _MissionsDetails[i]._StatusIcon.SetMaterialKeepAlpha(_MissionsDetails[i]._MaterialMissionNotCompleted);
                }
            }
            else
            {
                _MissionsDetails[i]._Description.gameObject.SetActive(false);
            }
        }
    }
    
    /// <summary>
    /// Base value by difficulty (1, 6, 11, 16), plus one for each completed mission; any other
    /// difficulty starts at 0. For example, Nightmare with 3 completed missions gives 19.
    /// </summary>
    public int GetMultiplier(EGameDifficulty eDifficulty)
    {
        int nMultiplier = 0;
        
        switch(eDifficulty)
        {
        case EGameDifficulty.Default:
            nMultiplier = 1;
            break;
        case EGameDifficulty.Hard:
            nMultiplier = 6;
            break;
        case EGameDifficulty.Insane:
            nMultiplier = 11;
            break;
        case EGameDifficulty.Nightmare:
            nMultiplier = 16;
            break;
        }

        for(int i = 0; i < TSingleton<MissionsManager>.singleton._Missions.Length; i++)
        {
            nMultiplier += TSingleton<MissionsManager>.singleton._Missions[i].Completed ? 1 : 0;
        }

        return nMultiplier;
    }

    private string GetStageNameID(GameSettings.EStageType eStageType)
    {
        switch(eStageType)
        {
        case GameSettings.EStageType.NORMAL:
            return _StageLocalizationID;
        case GameSettings.EStageType.TOURNAMENT:
            return _TournamentLocalizationID;
        default:
            // Any stage type other than NORMAL or TOURNAMENT logs an error and falls back to the
            // normal stage title key.
            Debug.LogError("DialogQuitStage -> GetStageName -> Nieznany Typ! Uzupelnic!");
            return _StageLocalizationID;
        }
    }
}
