/*
 * Pre-stage equip screen where stars are spent on laser, energy shield and mega bomb charges
 * before a stage starts. Start runs InitDialog, which resets or keeps the charge counts, tops them
 * up from CardsManager, initialises the buy buttons and registers pad events. Start then fills the
 * ButtonsMover and hides the dialog until FadeScreen's Next button shows it through DialogManager.
 * Purchases take stars at once and add them to m_nCoinsSpent, which ESC refunds before loading
 * StageSelector. Selecting a buy button drives a preview demo attached to the player. Start
 * returns the demos to the dialog before raising EventStartStagePressed.
 */
using System;
using UnityEngine;

//==========================================================================================
public class DialogEquipShip : TDialog
{
    /// <summary>
    /// Raised by Btn_Start after the dialog has hidden itself and parked the demos.
    /// </summary>
    public static event Action	EventStartStagePressed;
    public static event Action	EventDialogIsVisible;
    /// <summary>
    /// Raised after ESC has refunded stars and asked FadeScreen to load StageSelector.
    /// </summary>
    public static event Action	EventBackToSelectStage;


    [Header("Scroll")]
    [Space(10f)][Space(10f)]
    public TButtonsMover _ButtonsMover;
    public BtnBuyPowerUp _BtnBuyLaser;
    public BtnBuyPowerUp _BtnBuyEnergyShield;
    public BtnBuyPowerUp _BtnBuyMegaBomb;
    public BtnSelectEquipStart	_BtnStart;
    public Material _MaterialQuadLaserActive;
    public Material _MaterialQuadMegabombActive;
    public Material _MaterialQuadEnergyShieldActive;

    [Header("Audio")]
    [Space(10f)]
    public AudioClip _SfxPlay;
    public AudioClip _SfxCantBuy;
    public GameObject _SfxStartStage;
    public GameObject _SfxMenuSelect;
    public GameObject _SfxStarsBack;

    [Header("Powerups Demo")]
    [Space(10f)][Space(10f)]
    public DialogScaleInOut	_EnergyShieldDemo;
    public BulletLaserDemo	_LaserDemo;
    public GameObject		_MegabombDemo;

    [Space(10f)]
    public float		_FadeTimeToStage	= 0.2f;

    //Colors
    public Color		_ColorMaxShield 	= Color.white;
    public Color		_ColorMaxLaser  	= Color.white;
    public Color		_ColorMaxBomb		= Color.white;

    /// <summary>
    /// Stars spent since this screen was set up; ESC gives them back, while starting a stage leaves
    /// them spent.
    /// </summary>
    int m_nCoinsSpent	= 0;


    //==========================================================================================
    public override bool Visible {
        get { return base.Visible; }
        set {
            // Dialog manager input stays locked for as long as this screen is shown.
            GameInput.LockDialogManagerInput = value;
            base.Visible = value;
            if(value == true) {
                if(EventDialogIsVisible!= null)
                    EventDialogIsVisible();
            } else {
                // Hiding also drops the FadeScreen Next subscription, which only Start adds.
                UnregisterEvents();
            }
        }
    }

    //==========================================================================================
    public bool isEquipEnabled() {
        // Equipping is off for selected stage 5 and for tournament level 4; this gates both the
        // card top-up and the equip buttons.
        if(GameSettings.SelectedStage == 5)
            return false;
        if(Tournament.singleton != null && GameSettings.IsSelectedTournamentStage) {
            if(Tournament.singleton.LevelID() == 4)
                return false;
        }
        return true;
    }

    //==========================================================================================
    void RefreshButtons() {
        // All three are refreshed because one purchase changes the star balance that every button
        // compares its price with.
        _BtnBuyMegaBomb.Refresh(SaveGame.UpgradeLevelMegaBomb >= 0, SaveGame.CollectedNumMegaBomb, SaveGame.CurrentNumCollectedStars);
        _BtnBuyEnergyShield.Refresh(SaveGame.UpgradeLevelEnergyShield >= 0, SaveGame.CollectedNumEnergyShield, SaveGame.CurrentNumCollectedStars);
        _BtnBuyLaser.Refresh(SaveGame.UpgradeLevelLaser >= 0, SaveGame.CollectedNumLaser, SaveGame.CurrentNumCollectedStars);

        SetGamePadSetFocus(_ButtonsMover);
    }

    //==========================================================================================
    void InitDialog() {
        // Each DontResetEquip flag keeps the current count for one setup only: flag 1 with two
        // lasers keeps two and sets the flag back to 0, so the next setup resets to zero.
        if(PlayerPrefsWrapper.GetIntSecure("DontResetEquipLaser", 0) == 0)
            SaveGame.CollectedNumLaser = 0;
        else
            PlayerPrefsWrapper.SetIntSecure("DontResetEquipLaser", 0);
            

        if(PlayerPrefsWrapper.GetIntSecure("DontResetEquipShield", 0) == 0)
            SaveGame.CollectedNumEnergyShield = 0;
        else
            PlayerPrefsWrapper.SetIntSecure("DontResetEquipShield", 0);
            

        if(PlayerPrefsWrapper.GetIntSecure("DontResetEquipBomb", 0) == 0)
            SaveGame.CollectedNumMegaBomb = 0;
        else
            PlayerPrefsWrapper.SetIntSecure("DontResetEquipBomb", 0);
            

        
        if(isEquipEnabled()) {
            // Card extras fill only a count that is still zero for an unlocked powerup (upgrade
            // level 0 or more): count 0 with NumExtraLasers 2 gives 2, while count 1 stays 1.
            if(SaveGame.UpgradeLevelLaser >= 0 && SaveGame.CollectedNumLaser == 0 && TSingleton<CardsManager>.singleton.NumExtraLasers > 0)
                SaveGame.CollectedNumLaser = TSingleton<CardsManager>.singleton.NumExtraLasers;

            if(SaveGame.UpgradeLevelEnergyShield >= 0 && SaveGame.CollectedNumEnergyShield == 0 && TSingleton<CardsManager>.singleton.NumExtraEnergyShields > 0)
                SaveGame.CollectedNumEnergyShield = TSingleton<CardsManager>.singleton.NumExtraEnergyShields;


            if(SaveGame.UpgradeLevelMegaBomb >= 0 && SaveGame.CollectedNumMegaBomb == 0 && TSingleton<CardsManager>.singleton.NumExtraMegaBombs > 0)
                SaveGame.CollectedNumMegaBomb = TSingleton<CardsManager>.singleton.NumExtraMegaBombs;
        }

        _BtnBuyMegaBomb.Init(SaveGame.UpgradeLevelMegaBomb >= 0, SaveGame.CollectedNumMegaBomb, SaveGame.CurrentNumCollectedStars);
        _BtnBuyEnergyShield.Init(SaveGame.UpgradeLevelEnergyShield >= 0, SaveGame.CollectedNumEnergyShield, SaveGame.CurrentNumCollectedStars);
        _BtnBuyLaser.Init(SaveGame.UpgradeLevelLaser >= 0, SaveGame.CollectedNumLaser, SaveGame.CurrentNumCollectedStars);
        _BtnStart.Init();

        RegisterEvents();
    }

    //==========================================================================================
    protected override void Start() {
        base.Start();
        InitDialog();

        _ButtonsMover.Init(TSingleton<GUICamera>.singleton);
        _ButtonsMover.AddButton(GetDialogComponent("Btn_Start").transform);
        // Equip buttons appear only when equipping is allowed and at least one of the three
        // powerups is unlocked; otherwise the mover holds Btn_Start alone.
        bool bEquipEnabled = isEquipEnabled() && (SaveGame.UpgradeLevelLaser >= 0 || SaveGame.UpgradeLevelEnergyShield >= 0 || SaveGame.UpgradeLevelMegaBomb >= 0);
        if(bEquipEnabled) {
            _ButtonsMover.AddButton(GetDialogComponent("Btn_EShield").transform);
            _ButtonsMover.AddButton(GetDialogComponent("Btn_Laser").transform);
            _ButtonsMover.AddButton(GetDialogComponent("Btn_Mega_Bomb").transform);
        } else {
            _BtnBuyLaser.gameObject.SetActive(false);
            _BtnBuyEnergyShield.gameObject.SetActive(false);
            _BtnBuyMegaBomb.gameObject.SetActive(false);
        }

        SetGamePadSetFocus(_ButtonsMover);
        _ButtonsMover.SetFoucus("Btn_Start");

        // This must come before the FadeScreen subscription, because hiding unregisters that
        // handler and would remove it straight away.
        Visible = false;
        FadeScreen.EventBtnNextPressed	+= EvDialogNewsBtnNextPressed;
	    _BtnBuyEnergyShield.EventSelected	+= EvBtnEnergyShieldSelected;
        _BtnBuyLaser.EventSelected			+= EvBtnLaserSelected;
        _BtnBuyMegaBomb.EventSelected		+= EvBtnMegabombSelected;

        // With worldPositionStays false the demos keep their local offsets and follow the ship;
        // EvEndFadingToGame moves them back.
        _EnergyShieldDemo.transform.SetParent(Player.singleton.transform, false);
        _LaserDemo.transform.SetParent(Player.singleton.transform, false);
    }

    //==========================================================================================
    public override void OnDestroy() {
        UnregisterEvents();
        base.OnDestroy();
    }

    //==========================================================================================
    private void UnregisterEvents() {
        GameInput.EventGamePadDisconnected	-= EvGamePadDisconnected;
        GameInput.EventGamePadConnected		-= EvGamePadConnected;
        FadeScreen.EventBtnNextPressed		-= EvDialogNewsBtnNextPressed;
    }

    //==========================================================================================
    private void RegisterEvents() {
        // Removing before adding keeps one subscription per handler even if InitDialog runs again.
        UnregisterEvents();
        GameInput.EventGamePadDisconnected	+= EvGamePadDisconnected;
        GameInput.EventGamePadConnected		+= EvGamePadConnected;
    }

    //==========================================================================================
    private void EvDialogNewsBtnNextPressed() {
        // Shows this dialog through DialogManager by its own GameObject name.
        TSingleton<DialogManager>.singleton.ShowDialog(name);
        audio.clip = _SfxPlay;
        audio.Play();
    }

    //==========================================================================================
    public override void EvGamePadButtonPressed(GamePad.EGamePadButton eButton, int nGamePadId) {
        base.EvGamePadButtonPressed(eButton, nGamePadId);
        // Only Enter from the default pad acts here, on whichever mover button is selected.
        if(eButton == GamePad.EGamePadButton.ButtonEnter && (nGamePadId == GameInput.DefaultGamePadID))
            EvButtonPressed(_ButtonsMover.SelectedButton.Name);
    }

    //==========================================================================================
    protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera) {
        // a click; the pad's Enter comes here with no camera, and is taken above
        if(coCamera != null)
            EvButtonPressed(coDialogComponent.name);
    }

    //==========================================================================================
    void EvButtonPressed(string strButtonName) {
            // These names match the transforms added to the mover in Start.
            switch(strButtonName) {
                case "Btn_Laser":
                    EvBtnBuyLaserEnergyPressed();
                    break;
                case "Btn_EShield":
                    EvBtnBuyEnergyShieldPressed();
                    break;
                case "Btn_Mega_Bomb":
                    EvBtnBuyMegaBombPressed();
                    break;
                case "Btn_Start":
                    EvEndFadingToGame();
                    break;
            }
    }

    //==========================================================================================
    public override void EvKeyESCPressed() {
        // Refund example: two purchases at 100 stars each put 200 back, and the tally is then
        // cleared.
        SaveGame.CurrentNumCollectedStars += m_nCoinsSpent;
        _LaserDemo.TurnOff();
        StartCoroutine(audio.fadeOut(0.25f));
        
		Instantiate(_SfxMenuSelect);
        if(m_nCoinsSpent > 0)
            Instantiate(_SfxStarsBack);
        m_nCoinsSpent = 0;
        TSingleton<FadeScreen>.singleton.LoadLevel("StageSelector", true, false, false);

        if(EventBackToSelectStage != null)
            EventBackToSelectStage();
    }

    //==========================================================================================
    public void EvEndFadingToGame() {
        if(SaveGame.ShowTutorial == 2)
            SaveGame.ShowTutorial = 1;
        Visible = false;
        // With worldPositionStays true the demos stay where they are when they leave the player,
        // and they are then switched off.
        _EnergyShieldDemo.transform.SetParent(transform, true);
        _LaserDemo.transform.SetParent(transform, true);
        _EnergyShieldDemo.gameObject.SetActive(false);
        _LaserDemo.gameObject.SetActive(false);
		Instantiate(_SfxStartStage);
        Instantiate(_SfxMenuSelect);

        if(EventStartStagePressed != null)
            EventStartStagePressed();
    }

    //==========================================================================================
    protected void EvBtnBuyLaserEnergyPressed() {
        // A purchase needs the button available, not at max upgrade, and enough stars; otherwise
        // only the can't-buy clip plays.
        if(_BtnBuyLaser.IsAvailable && !_BtnBuyLaser.IsMaxUpgrade && SaveGame.CurrentNumCollectedStars >= _BtnBuyLaser.GetBuyPrice()) {
            m_nCoinsSpent += _BtnBuyLaser.GetBuyPrice();
            // Stars are deducted and the count raised before EvBoughtUpgrade, which receives the
            // new count.
            SaveGame.CurrentNumCollectedStars -= _BtnBuyLaser.GetBuyPrice();
            SaveGame.CollectedNumLaser ++;
            _BtnBuyLaser.EvBoughtUpgrade(SaveGame.CollectedNumLaser);
            RefreshButtons();
        } else {
            audio.clip = _SfxCantBuy;
		    audio.Play();
        }
    }

    //==========================================================================================
    protected void EvBtnBuyEnergyShieldPressed() {
        // Same rules and order as the laser purchase.
        if(_BtnBuyEnergyShield.IsAvailable && !_BtnBuyEnergyShield.IsMaxUpgrade && SaveGame.CurrentNumCollectedStars >= _BtnBuyEnergyShield.GetBuyPrice()) {
            m_nCoinsSpent += _BtnBuyEnergyShield.GetBuyPrice();
            SaveGame.CurrentNumCollectedStars -= _BtnBuyEnergyShield.GetBuyPrice();
            SaveGame.CollectedNumEnergyShield	++;
            _BtnBuyEnergyShield.EvBoughtUpgrade(SaveGame.CollectedNumEnergyShield);
            RefreshButtons();
        } else {
            audio.clip = _SfxCantBuy;
		    audio.Play();
        }
    }

    //==========================================================================================
    protected void EvBtnBuyMegaBombPressed() {
        // Same rules and order as the laser purchase.
        if(_BtnBuyMegaBomb.IsAvailable && !_BtnBuyMegaBomb.IsMaxUpgrade && SaveGame.CurrentNumCollectedStars >= _BtnBuyMegaBomb.GetBuyPrice()) {
            m_nCoinsSpent += _BtnBuyMegaBomb.GetBuyPrice();
            SaveGame.CurrentNumCollectedStars -= _BtnBuyMegaBomb.GetBuyPrice();
            SaveGame.CollectedNumMegaBomb++;
            _BtnBuyMegaBomb.EvBoughtUpgrade(SaveGame.CollectedNumMegaBomb);
            RefreshButtons();
        } else {
            audio.clip = _SfxCantBuy;
		    audio.Play();
        }
    }

    //==========================================================================================
    void EvGamePadDisconnected(int nGamePadsNum) {

    }

    //==========================================================================================
    void EvGamePadConnected(int nGamePadsNum) {
        
    }

    //==========================================================================================
    void EvBtnEnergyShieldSelected(bool bSelected) {
        _EnergyShieldDemo.Visible = bSelected;
    }

    //==========================================================================================
    void EvBtnLaserSelected(bool bSelected) {
        if(bSelected) {
            _LaserDemo.TurnOn();
        } else {
            _LaserDemo.TurnOff();
        }
    }

    //==========================================================================================
    void EvBtnMegabombSelected(bool bSelected) {
        if(bSelected) {
            // A fresh copy is spawned at the player's position on every selection; deselecting
            // spawns and removes nothing.
            GameObject megabomb = Instantiate(_MegabombDemo) as GameObject;
            megabomb.transform.position = Player.singleton.transform.position;
        }
    }
}
