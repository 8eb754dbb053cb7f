/*
 * Runs the single-player upgrade shop. Start registers eight BtnBuyUpgrade buttons with a gamepad
 * mover, and each purchase spends SaveGame stars, raises that upgrade's saved level, then
 * refreshes every button and the shared price panel. Showing the dialog reloads the buttons and
 * arms a one-shot FadeScreen hiding handler; when the fade clears, it opens the hangar tutorial if
 * InitTutorial enabled it and raises EventEndShowing. While tutorial mode is on, the shield can be
 * bought without enough stars and ESC is ignored. ESC fades out and saves per-upgrade could-buy
 * flags for IsNewItemAvailable, and a one-shot showing handler then swaps to the next dialog.
 */
using System;
using UnityEngine;

public class DialogUpgradeShopConsole : TDialog 
{
	/// <summary>
	/// Static, so subscribers hear it from any instance; raised only by EvFadeScreenEndHiding once
	/// the fade screen has finished hiding after the dialog was shown.
	/// </summary>
	public static event Action EventEndShowing;
	
	public TButtonsMover _ButtonsMover = null;
	public BtnBuyUpgrade _BtnUpgradeShield = null;
	public BtnBuyUpgrade _BtnUpgradeSingleShot = null;
	public BtnBuyUpgrade _BtnUpgradeDoubleShot = null;
	public BtnBuyUpgrade _BtnUpgradeMagnet = null;
	public BtnBuyUpgrade _BtnUpgradeMissile = null;
	public BtnBuyUpgrade _BtnUpgradeLaser = null;
	public BtnBuyUpgrade _BtnUpgradeEnergyShield = null;
	public BtnBuyUpgrade _BtnUpgradeMegaBomb = null;
	
	public TextMesh _TextPrice = null;
	public UpgradeStatesColor _PriceStatesColor = null;
	public Renderer _RendererPriceStar = null;
	public GameObject _TextUpradeMax = null;	
	public TextMesh  _TextCurrentStars = null;

	/// <summary>
	/// Blinking A hint used by the tutorial. It is turned on when the overlay ends hiding or the
	/// shield is focused, and off after the tutorial purchase or on ESC.
	/// </summary>
	public GameObject _BlinkBtnA = null;
	
	public DialogUpgradeShopConsoleTutorial _Tutorial = null;
	
	/// <summary>
	/// Set by InitTutorial and cleared only by buying the shield or single shot. While true, ESC
	/// does nothing and the shield price check is bypassed.
	/// </summary>
	private bool m_bTutorialEnabled = false;
	
	public DialogUpgradeShopConsole()
	{
	}
	
	public override void Awake()
	{
		base.Awake();
		
		// Focus changes from the mover update the price panel through EvComponentSelected.
		_ButtonsMover.EventComponentSelected += EvComponentSelected;
	}
	
	protected override void Start()
	{
		base.Start();
		
		// Buttons are registered before gamepad focus is set, and Init gives them their states
		// before SetFoucus, in case focusing reaches EvComponentSelected, which reads the button
		// state. The final Visible = false goes through the override, where InitTutorial(false)
		// changes nothing.
		_ButtonsMover.Init(TSingleton<GUICamera>.singleton); 
		_ButtonsMover.AddButton(GetDialogComponent("1_shield").transform);
		_ButtonsMover.AddButton(GetDialogComponent("2_single_shot").transform);
		_ButtonsMover.AddButton(GetDialogComponent("3_double_shot").transform);
		_ButtonsMover.AddButton(GetDialogComponent("4_magnet").transform);
		_ButtonsMover.AddButton(GetDialogComponent("5_missile").transform);
		_ButtonsMover.AddButton(GetDialogComponent("6_laser").transform);
		_ButtonsMover.AddButton(GetDialogComponent("7_energy_shield").transform);
		_ButtonsMover.AddButton(GetDialogComponent("8_mega_bomb").transform);
		
		SetGamePadSetFocus(_ButtonsMover);
		
		Init();
		
		_ButtonsMover.SetFoucus("1_shield");
		
		Visible = false;
	}


	public override bool Visible
	{
		get
		{
			return base.Visible;
		}
		
		set
		{
			base.Visible = value;
			
			if(value)
			{
				// Remove-then-add keeps a single subscription across repeated shows; the handler
				// also removes itself after one call.
				FadeScreen.EventEndHiding -= EvFadeScreenEndHiding;
				FadeScreen.EventEndHiding += EvFadeScreenEndHiding;
				
				// Reloads all buttons from the current SaveGame levels and stars each time the
				// dialog opens.
				Init();
			}
			
			// Runs for both true and false, but only true can enable the tutorial; false leaves
			// m_bTutorialEnabled unchanged.
			InitTutorial(value);
		}
	}
	
	public bool IsNewItemAvailable
	{
		get
		{
			// True when some upgrade is buyable now but its Upgrade_CB_ flag is 0 or missing.
			// InitCouldBuy writes that flag on ESC. Example: if the shield was not buyable at the
			// last exit, its flag is 0, so it counts as new as soon as GetCanBuy turns true. After
			// the next exit with it buyable, the flag becomes 1 and it stops counting.
			return
				(_BtnUpgradeShield.GetCanBuy(SaveGame.CurrentNumCollectedStars) && PlayerPrefsWrapper.GetInt("Upgrade_CB_Shield", 0) == 0)
				||
				(_BtnUpgradeSingleShot.GetCanBuy(SaveGame.CurrentNumCollectedStars) && PlayerPrefsWrapper.GetInt("Upgrade_CB_SShot", 0) == 0)
				||
				(_BtnUpgradeDoubleShot.GetCanBuy(SaveGame.CurrentNumCollectedStars) && PlayerPrefsWrapper.GetInt("Upgrade_CB_DShot", 0) == 0)
				||
				(_BtnUpgradeMissile.GetCanBuy(SaveGame.CurrentNumCollectedStars) && PlayerPrefsWrapper.GetInt("Upgrade_CB_Missile", 0) == 0)
				||
				(_BtnUpgradeMagnet.GetCanBuy(SaveGame.CurrentNumCollectedStars) && PlayerPrefsWrapper.GetInt("Upgrade_CB_Magnet", 0) == 0)
				||
				(_BtnUpgradeLaser.GetCanBuy(SaveGame.CurrentNumCollectedStars) && PlayerPrefsWrapper.GetInt("Upgrade_CB_Laser", 0) == 0)
				||
				(_BtnUpgradeEnergyShield.GetCanBuy(SaveGame.CurrentNumCollectedStars) && PlayerPrefsWrapper.GetInt("Upgrade_CB_EShield", 0) == 0)
				||
				(_BtnUpgradeMegaBomb.GetCanBuy(SaveGame.CurrentNumCollectedStars) && PlayerPrefsWrapper.GetInt("Upgrade_CB_MBomb", 0) == 0)
			;
		}
	}
	
	/// <summary>
	/// Sets up all eight buttons with the same global maximum level and the current star count.
	/// Refresh passes the same values to each button's Refresh and also resets gamepad focus.
	/// </summary>
	private void Init()
	{	
		_BtnUpgradeShield.Init(
			SaveGame.UpgradeLevelShield, 
			TSingleton<GlobalGameData>.singleton._MaxUpgradeVal, 
			SaveGame.CurrentNumCollectedStars);
			
		_BtnUpgradeSingleShot.Init(
			SaveGame.UpgradeLevelSingleShot, 
			TSingleton<GlobalGameData>.singleton._MaxUpgradeVal, 
			SaveGame.CurrentNumCollectedStars);
			
		_BtnUpgradeDoubleShot.Init(
			SaveGame.UpgradeLevelDoubleShot, 
			TSingleton<GlobalGameData>.singleton._MaxUpgradeVal, 
			SaveGame.CurrentNumCollectedStars);
			
		_BtnUpgradeMagnet.Init(
			SaveGame.UpgradeLevelMagnet, 
			TSingleton<GlobalGameData>.singleton._MaxUpgradeVal, 
			SaveGame.CurrentNumCollectedStars);
			
		_BtnUpgradeMissile.Init(
			SaveGame.UpgradeLevelMissile, 
			TSingleton<GlobalGameData>.singleton._MaxUpgradeVal, 
			SaveGame.CurrentNumCollectedStars);
			
		_BtnUpgradeMegaBomb.Init(
			SaveGame.UpgradeLevelMegaBomb, 
			TSingleton<GlobalGameData>.singleton._MaxUpgradeVal, 
			SaveGame.CurrentNumCollectedStars);
			
		_BtnUpgradeEnergyShield.Init(
			SaveGame.UpgradeLevelEnergyShield, 
			TSingleton<GlobalGameData>.singleton._MaxUpgradeVal, 
			SaveGame.CurrentNumCollectedStars);
			
		_BtnUpgradeLaser.Init(
			SaveGame.UpgradeLevelLaser, 
			TSingleton<GlobalGameData>.singleton._MaxUpgradeVal, 
			SaveGame.CurrentNumCollectedStars);		
			
		_TextCurrentStars.text = SaveGame.CurrentNumCollectedStars.ToString();
	}
	
	/// <summary>
	/// Acts only when the TutHangar pref is 1, which is also the default when unset, and the dialog
	/// is being shown. It forces the price panel into the can-equip colours for the shield. If the
	/// shield costs more than the player owns, the text shows the star total instead. The shield
	/// button is then refreshed with its own price passed as the star count, so it is drawn as
	/// affordable while the saved stars stay unchanged.
	/// </summary>
	private void InitTutorial(bool bVisible)
	{
		if(PlayerPrefsWrapper.GetInt("TutHangar", 1) == 1 && bVisible)
		{
			m_bTutorialEnabled = true;
			_TextPrice.gameObject.SetActive(true);
			_TextUpradeMax.SetActive(false);
			_TextPrice.color = _PriceStatesColor._ColorCanEquipSelected;
			_RendererPriceStar.material.SetColorKeepAlpha(_PriceStatesColor._ColorCanEquipSelected);
			if(_BtnUpgradeShield.GetUpgradePrice() <= SaveGame.CurrentNumCollectedStars)
			{
				_TextPrice.text = _BtnUpgradeShield.GetUpgradePrice().ToString();	
			}
			else
			{
				_TextPrice.text = SaveGame.CurrentNumCollectedStars.ToString();
				_BtnUpgradeShield.Refresh(
					_BtnUpgradeShield.UpgradeLevel, 
					_BtnUpgradeShield.MaxUpgradeLevel, 
					_BtnUpgradeShield.GetUpgradePrice()
				);
			}
			
			// Remove-then-add keeps one subscription, since InitTutorial runs on every show and
			// again on each shield focus in tutorial mode.
			_Tutorial._FadeInOut._EvEndHiding -= EvTutorialEndHiding;
			_Tutorial._FadeInOut._EvEndHiding += EvTutorialEndHiding;
						
			// The back button stays hidden until the first tutorial purchase shows it again.
			GetDialogComponent("Btn_B").Visible = false;
		}
	}
	
	private void Refresh()
	{	
		// Runs after each purchase: the lower star count can change which other buttons are
		// affordable, so all eight are recomputed, not only the one bought.
		_BtnUpgradeShield.Refresh(
			SaveGame.UpgradeLevelShield, 
			TSingleton<GlobalGameData>.singleton._MaxUpgradeVal, 
			SaveGame.CurrentNumCollectedStars);
			
		_BtnUpgradeSingleShot.Refresh(
			SaveGame.UpgradeLevelSingleShot, 
			TSingleton<GlobalGameData>.singleton._MaxUpgradeVal, 
			SaveGame.CurrentNumCollectedStars);
			
		_BtnUpgradeDoubleShot.Refresh(
			SaveGame.UpgradeLevelDoubleShot, 
			TSingleton<GlobalGameData>.singleton._MaxUpgradeVal, 
			SaveGame.CurrentNumCollectedStars);
			
		_BtnUpgradeMagnet.Refresh(
			SaveGame.UpgradeLevelMagnet, 
			TSingleton<GlobalGameData>.singleton._MaxUpgradeVal, 
			SaveGame.CurrentNumCollectedStars);
			
		_BtnUpgradeMissile.Refresh(
			SaveGame.UpgradeLevelMissile, 
			TSingleton<GlobalGameData>.singleton._MaxUpgradeVal, 
			SaveGame.CurrentNumCollectedStars);
			
		_BtnUpgradeMegaBomb.Refresh(
			SaveGame.UpgradeLevelMegaBomb, 
			TSingleton<GlobalGameData>.singleton._MaxUpgradeVal, 
			SaveGame.CurrentNumCollectedStars);
			
		_BtnUpgradeEnergyShield.Refresh(
			SaveGame.UpgradeLevelEnergyShield, 
			TSingleton<GlobalGameData>.singleton._MaxUpgradeVal, 
			SaveGame.CurrentNumCollectedStars);
			
		_BtnUpgradeLaser.Refresh(
			SaveGame.UpgradeLevelLaser, 
			TSingleton<GlobalGameData>.singleton._MaxUpgradeVal, 
			SaveGame.CurrentNumCollectedStars);
			
		SetGamePadSetFocus(_ButtonsMover);
			
		_TextCurrentStars.text = SaveGame.CurrentNumCollectedStars.ToString();
	}
	
	protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
    {
		print("Button Pressed -> " + coDialogComponent.name);
		
		// Dispatches by GameObject name, so these strings must match the names registered in
		// Start. An unmatched name does nothing beyond the log line.
		switch(coDialogComponent.name)
		{
			case "1_shield":
			{
				EvBtnUpgradeShieldPressed();
				break;
			}
			
			case "2_single_shot":
			{
				EvBtnUpgradeSingleShotPressed();
				break;
			}
			
			case "3_double_shot":
			{
				EvBtnUpgradeDoubleShotPressed();
				break;
			}
			
			case "4_magnet":
			{
				EvBtnUpgradeMagnetPressed();
				break;
			}
			
			case "5_missile":
			{
				EvBtnUpgradeMissilePressed();
				break;
			}
			
			case "6_laser":
			{
				EvBtnUpgradeLaserPressed();
				break;
			}
			
			case "7_energy_shield":
			{
				EvBtnUpgradeEnergyShieldPressed();
				break;
			}
			
			case "8_mega_bomb":
			{
				EvBtnUpgradeMegaBombPressed();
				break;
			}
		}
	}
    
    public override void EvGamePadButtonPressed(GamePad.EGamePadButton eButton, int nGamePadId)
    {
    	// Enter first asks a visible tutorial overlay to hide and re-enables the mover that
    	// EvFadeScreenEndHiding disabled. Any other case goes to the base dialog handling.
    	if(eButton == GamePad.EGamePadButton.ButtonEnter)
    	{
    		if(_Tutorial.Visible)
    		{
    			_Tutorial.Hide();
    			_ButtonsMover.Enabled = true;
    		}
    		else
    		{
    			base.EvGamePadButtonPressed(eButton, nGamePadId);
    		}
    	}
    	else
    	{
    		base.EvGamePadButtonPressed(eButton, nGamePadId);
    	}
    }
    
    /// <summary>
    /// Hooked to the tutorial fade's end-of-hiding event in InitTutorial, so the A hint starts
    /// blinking once the overlay is gone.
    /// </summary>
    protected void EvTutorialEndHiding()
    {
    	_BlinkBtnA.SetActive(true);
    }
	
	protected void EvBtnUpgradeShieldPressed()
	{
		// In tutorial mode the price check is skipped, so stars can drop below zero and are
		// clamped. Example: 3 stars and a price of 10 give -7, stored as 0, and the shield level
		// still rises by one.
		if(_BtnUpgradeShield.GetCanBuy(SaveGame.CurrentNumCollectedStars) || m_bTutorialEnabled)
		{
			if(m_bTutorialEnabled)
			{
				m_bTutorialEnabled = false;
				_BlinkBtnA.SetActive(false);
				GetDialogComponent("Btn_B").Visible = true;
			}
			
			SaveGame.CurrentNumCollectedStars -= _BtnUpgradeShield.GetUpgradePrice();
			
			if(SaveGame.CurrentNumCollectedStars < 0)
			{
				SaveGame.CurrentNumCollectedStars = 0;
			}
			
			SaveGame.UpgradeLevelShield++;
			
			// Order: pay, raise the saved level, notify the button, refresh every button, then
			// reselect so the price panel shows the new state.
			_BtnUpgradeShield.EvBoughtUpgrade(SaveGame.UpgradeLevelShield);
			
			Refresh();
			
			EvComponentSelected(_BtnUpgradeShield.transform);
		}
		else
		{
			PlaySfxCantBuyUpgrade();
		}
	}
    
	
	protected void EvBtnUpgradeSingleShotPressed()
	{
		// Same sequence as the shield but without the bypass or the clamp. It also ends tutorial
		// mode; EvComponentSelected prompts this purchase when the single shot is focused and
		// affordable.
		if(_BtnUpgradeSingleShot.GetCanBuy(SaveGame.CurrentNumCollectedStars))
		{
			if(m_bTutorialEnabled)
			{
				m_bTutorialEnabled = false;
				_BlinkBtnA.SetActive(false);
				GetDialogComponent("Btn_B").Visible = true;
			}
			
			SaveGame.CurrentNumCollectedStars -= _BtnUpgradeSingleShot.GetUpgradePrice();
			
			SaveGame.UpgradeLevelSingleShot++;
			
			_BtnUpgradeSingleShot.EvBoughtUpgrade(SaveGame.UpgradeLevelSingleShot);
			
			Refresh();
			
			EvComponentSelected(_BtnUpgradeSingleShot.transform);
		}
		else
		{
			PlaySfxCantBuyUpgrade();
		}
	}
    
	protected void EvBtnUpgradeDoubleShotPressed()
	{
		if(_BtnUpgradeDoubleShot.GetCanBuy(SaveGame.CurrentNumCollectedStars))
		{
			SaveGame.CurrentNumCollectedStars -= _BtnUpgradeDoubleShot.GetUpgradePrice();
			
			SaveGame.UpgradeLevelDoubleShot++;
			
			_BtnUpgradeDoubleShot.EvBoughtUpgrade(SaveGame.UpgradeLevelDoubleShot);
			
			Refresh();
			
			EvComponentSelected(_BtnUpgradeDoubleShot.transform);
		}
		else
		{
			PlaySfxCantBuyUpgrade();
		}
	}
    
	protected void EvBtnUpgradeMagnetPressed()
	{
		if(_BtnUpgradeMagnet.GetCanBuy(SaveGame.CurrentNumCollectedStars))
		{
			SaveGame.CurrentNumCollectedStars -= _BtnUpgradeMagnet.GetUpgradePrice();
			
			SaveGame.UpgradeLevelMagnet++;
			
			_BtnUpgradeMagnet.EvBoughtUpgrade(SaveGame.UpgradeLevelMagnet);
			
			Refresh();
			
			EvComponentSelected(_BtnUpgradeMagnet.transform);
		}
		else
		{
			PlaySfxCantBuyUpgrade();
		}
	}
    
	protected void EvBtnUpgradeMissilePressed()
	{
		if(_BtnUpgradeMissile.GetCanBuy(SaveGame.CurrentNumCollectedStars))
		{
			SaveGame.CurrentNumCollectedStars -= _BtnUpgradeMissile.GetUpgradePrice();
			
			SaveGame.UpgradeLevelMissile++;
			
			_BtnUpgradeMissile.EvBoughtUpgrade(SaveGame.UpgradeLevelMissile);
			
			Refresh();
			
			EvComponentSelected(_BtnUpgradeMissile.transform);
		}
		else
		{
			PlaySfxCantBuyUpgrade();
		}
	}
	
	protected void EvBtnUpgradeLaserPressed()
	{
		if(_BtnUpgradeLaser.GetCanBuy(SaveGame.CurrentNumCollectedStars))
		{
			SaveGame.CurrentNumCollectedStars -= _BtnUpgradeLaser.GetUpgradePrice();
			
			SaveGame.UpgradeLevelLaser++;
			
			// Runs only when the increment brings the level to exactly 0, meaning it was -1. Then
			// the collected count is filled to the global maximum and a secure pref is set.
			// Example: -1 becomes 0 and the branch runs; 0 becomes 1 and it does not.
			if(SaveGame.UpgradeLevelLaser == 0)
			{
				SaveGame.CollectedNumLaser = TSingleton<GlobalGameData>.singleton._MaxNumCollectedLaser;
				PlayerPrefsWrapper.SetIntSecure("DontResetEquipLaser", 1);
			}
			
			_BtnUpgradeLaser.EvBoughtUpgrade(SaveGame.UpgradeLevelLaser);
			
			Refresh();
			
			EvComponentSelected(_BtnUpgradeLaser.transform);
		}
		else
		{
			PlaySfxCantBuyUpgrade();
		}
	}
	
	protected void EvBtnUpgradeEnergyShieldPressed()
	{
		if(_BtnUpgradeEnergyShield.GetCanBuy(SaveGame.CurrentNumCollectedStars))
		{
			SaveGame.CurrentNumCollectedStars -= _BtnUpgradeEnergyShield.GetUpgradePrice();
			
			SaveGame.UpgradeLevelEnergyShield++;
			
			// Same -1 to 0 rule as the laser, for the energy shield count and its own pref key.
			if(SaveGame.UpgradeLevelEnergyShield == 0)
			{
				SaveGame.CollectedNumEnergyShield = TSingleton<GlobalGameData>.singleton._MaxNumCollectedEnergyShield;
				PlayerPrefsWrapper.SetIntSecure("DontResetEquipShield", 1);
			}
			
			_BtnUpgradeEnergyShield.EvBoughtUpgrade(SaveGame.UpgradeLevelEnergyShield);
			
			Refresh();
			
			EvComponentSelected(_BtnUpgradeEnergyShield.transform);
		}
		else
		{
			PlaySfxCantBuyUpgrade();
		}
	}
	
	protected void EvBtnUpgradeMegaBombPressed()
	{
		if(_BtnUpgradeMegaBomb.GetCanBuy(SaveGame.CurrentNumCollectedStars))
		{
			SaveGame.CurrentNumCollectedStars -= _BtnUpgradeMegaBomb.GetUpgradePrice();
			
			SaveGame.UpgradeLevelMegaBomb++;
			
			// Same -1 to 0 rule again, for the mega bomb count and pref.
			if(SaveGame.UpgradeLevelMegaBomb == 0)
			{
				SaveGame.CollectedNumMegaBomb = TSingleton<GlobalGameData>.singleton._MaxNumCollectedMegaBomb;
				PlayerPrefsWrapper.SetIntSecure("DontResetEquipBomb", 1);
			}
			
			_BtnUpgradeMegaBomb.EvBoughtUpgrade(SaveGame.UpgradeLevelMegaBomb);
			
			Refresh();
			
			EvComponentSelected(_BtnUpgradeMegaBomb.transform);
		}
		else
		{
			PlaySfxCantBuyUpgrade();
		}
	}
	
	protected void EvComponentSelected(Transform coComponent)
	{
		// Updates the shared price panel for the focused button. The four purchasable states show
		// the price in that state's colour on both the text and the star, and MAX shows the max
		// label instead. A null transform does nothing. The component found by name must be a
		// BtnBuyUpgrade, or the cast throws.
		if(coComponent != null)
		{
			BtnBuyUpgrade btn = (BtnBuyUpgrade)GetDialogComponent(coComponent.name);
			
			switch(btn.State)
			{
				case BtnBuyUpgrade.EState.EQUIP_CANT:
				{
					_TextPrice.gameObject.SetActive(true);
					_TextUpradeMax.SetActive(false);
					_TextPrice.color = _PriceStatesColor._ColorCantEquipSelected;
					_TextPrice.text = btn.GetUpgradePrice().ToString();
					
					_RendererPriceStar.material.SetColorKeepAlpha(_PriceStatesColor._ColorCantEquipSelected);
					break;
				}
				
				case BtnBuyUpgrade.EState.EQUIP_CAN:
				{
					_TextPrice.gameObject.SetActive(true);
					_TextUpradeMax.SetActive(false);
					_TextPrice.color = _PriceStatesColor._ColorCanEquipSelected;
					_TextPrice.text = btn.GetUpgradePrice().ToString();
					
					_RendererPriceStar.material.SetColorKeepAlpha(_PriceStatesColor._ColorCanEquipSelected);
					break;
				}
				
				case BtnBuyUpgrade.EState.ACTIVE_CAN:
				{
					_TextPrice.gameObject.SetActive(true);
					_TextUpradeMax.SetActive(false);
					_TextPrice.color = _PriceStatesColor._ColorAvailableSelected;
					_TextPrice.text = btn.GetUpgradePrice().ToString();
					
					_RendererPriceStar.material.SetColorKeepAlpha(_PriceStatesColor._ColorAvailableSelected);
					break;
				}
				
				case BtnBuyUpgrade.EState.ACTIVE_CANT:
				{
					_TextPrice.gameObject.SetActive(true);
					_TextUpradeMax.SetActive(false);
					_TextPrice.color = _PriceStatesColor._ColorUnavailableSelected;
					_TextPrice.text = btn.GetUpgradePrice().ToString();
					
					_RendererPriceStar.material.SetColorKeepAlpha(_PriceStatesColor._ColorUnavailableSelected);
					break;
				}
				
				case BtnBuyUpgrade.EState.MAX:
				{
					_TextPrice.gameObject.SetActive(false);
					_TextUpradeMax.SetActive(true);
					break;
				}
				
				default:
				{
					break;
				}
			}
			
			// In tutorial mode the hint follows focus. The shield re-applies the tutorial price
			// display and blinks, the single shot blinks only when affordable, and any other
			// button stops the hint.
			if(m_bTutorialEnabled)
			{
				if(_BtnUpgradeShield.IsSelected)
				{
					InitTutorial(true);
					_BlinkBtnA.SetActive(true);
				}
				else if(_BtnUpgradeSingleShot.IsSelected)
				{
					if(_BtnUpgradeSingleShot.GetCanBuy(SaveGame.CurrentNumCollectedStars))
					{
						_BlinkBtnA.SetActive(true);
					}
					else
					{
						_BlinkBtnA.SetActive(false);
					}
				}
				else
				{
					_BlinkBtnA.SetActive(false);
				}
			}
		}
	}
	
	public override void EvKeyESCPressed()
	{
		// While tutorial mode is on, nothing happens. Otherwise the base handling runs, the fade
		// screen starts showing with a one-shot handler, and the could-buy flags are saved before
		// leaving.
		if(!m_bTutorialEnabled)
		{
			base.EvKeyESCPressed();
			FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
			FadeScreen.EventEndShowing += EvFadeScreenEndShowing;
			TSingleton<FadeScreen>.singleton.Visible = true;
			
			InitCouldBuy();
			
			// Leaving while TutHangar is still 1, or unset, stops the hint and sets
			// SaveGame.ShowTutorial to 0.
			if(PlayerPrefsWrapper.GetInt("TutHangar", 1) == 1)
			{
				_BlinkBtnA.SetActive(false);
				SaveGame.ShowTutorial = 0;
			}
		}
	}
	
	protected void EvFadeScreenEndHiding()
	{
		// One-shot: it removes itself, then shows the tutorial and disables the mover, so Enter
		// goes to the overlay until it is hidden.
		FadeScreen.EventEndHiding -= EvFadeScreenEndHiding;
		
		if(m_bTutorialEnabled)
		{
			_Tutorial.Show();
			_ButtonsMover.Enabled = false;
		}
		
		if(EventEndShowing != null)
		{
			EventEndShowing();
		}
	}
    
    protected void EvFadeScreenEndShowing()
    {
    	// One-shot: once the fade covers the screen, it hides this dialog and opens the main menu
    	// dialog in the MainMenu scene, or stage select in any other scene, then fades back out.
    	FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
    	
    	Visible = false;
    	
    	if(Application.loadedLevelName == "MainMenu")
    	{
    		TSingleton<DialogManager>.singleton.ShowDialog("DialogMainMenu");
    	}
    	else
    	{
    		TSingleton<DialogManager>.singleton.ShowDialog("DialogSelectStageConsole");
    	}
    	
    	TSingleton<FadeScreen>.singleton.Visible = false;
    }
	
    protected void PlaySfxCantBuyUpgrade()
    {
    	// Plays the AudioSource on this GameObject through Unity's audio shortcut.
    	audio.Play();
    }
    
    protected void InitCouldBuy()
    {
    	// Writes one flag per upgrade. The flag is 1 when the level is below that upgrade's
    	// UpgradeManager maximum and the button is buyable with the current stars, otherwise 0.
    	// IsNewItemAvailable compares against these flags to spot upgrades that became buyable
    	// since the last exit.
    	if(SaveGame.UpgradeLevelShield < UpgradeManager._MaxUpgradeShieldLvl && 
    		_BtnUpgradeShield.GetCanBuy(SaveGame.CurrentNumCollectedStars))
    	{
    		PlayerPrefsWrapper.SetInt("Upgrade_CB_Shield", 1);
    	}
    	else
    	{
    		PlayerPrefsWrapper.SetInt("Upgrade_CB_Shield", 0);
    	}
    	
    	if(SaveGame.UpgradeLevelSingleShot < UpgradeManager._MaxUpgradeSingleShotLvl && 
			_BtnUpgradeSingleShot.GetCanBuy(SaveGame.CurrentNumCollectedStars))
		{
			PlayerPrefsWrapper.SetInt("Upgrade_CB_SShot", 1);
		}
		else
		{
			PlayerPrefsWrapper.SetInt("Upgrade_CB_SShot", 0);
		}
		
		
		if(SaveGame.UpgradeLevelDoubleShot < UpgradeManager._MaxUpgradeDoubleShotLvl && 
			_BtnUpgradeDoubleShot.GetCanBuy(SaveGame.CurrentNumCollectedStars))
		{
			PlayerPrefsWrapper.SetInt("Upgrade_CB_DShot", 1);
		}
		else
		{
			PlayerPrefsWrapper.SetInt("Upgrade_CB_DShot", 0);
		}
		
		
		if(SaveGame.UpgradeLevelMissile < UpgradeManager._MaxUpgradeMissileLvl && 
			_BtnUpgradeMissile.GetCanBuy(SaveGame.CurrentNumCollectedStars))
		{
			PlayerPrefsWrapper.SetInt("Upgrade_CB_Missile", 1);
		}
		else
		{
			PlayerPrefsWrapper.SetInt("Upgrade_CB_Missile", 0);
		}
		
		
		if(SaveGame.UpgradeLevelMagnet < UpgradeManager._MaxUpgradeMagnetLvl && 
			_BtnUpgradeMagnet.GetCanBuy(SaveGame.CurrentNumCollectedStars))
		{
			PlayerPrefsWrapper.SetInt("Upgrade_CB_Magnet", 1);
		}
		else
		{
			PlayerPrefsWrapper.SetInt("Upgrade_CB_Magnet", 0);
		}
		
		
		if(SaveGame.UpgradeLevelLaser < UpgradeManager._MaxUpgradeLaserLvl && 
			_BtnUpgradeLaser.GetCanBuy(SaveGame.CurrentNumCollectedStars))
		{
			PlayerPrefsWrapper.SetInt("Upgrade_CB_Laser", 1);
		}
		else
		{
			PlayerPrefsWrapper.SetInt("Upgrade_CB_Laser", 0);
		}
		
		
		if(SaveGame.UpgradeLevelEnergyShield < UpgradeManager._MaxUpgradeEnergyShieldLvl && 
			_BtnUpgradeEnergyShield.GetCanBuy(SaveGame.CurrentNumCollectedStars))
		{
			PlayerPrefsWrapper.SetInt("Upgrade_CB_EShield", 1);
		}
		else
		{
			PlayerPrefsWrapper.SetInt("Upgrade_CB_EShield", 0);
		}
		
		
		if(SaveGame.UpgradeLevelMegaBomb < UpgradeManager._MaxUpgradeMegaBombLvl && 
			_BtnUpgradeMegaBomb.GetCanBuy(SaveGame.CurrentNumCollectedStars))
		{
			PlayerPrefsWrapper.SetInt("Upgrade_CB_MBomb", 1);
		}
		else
		{
			PlayerPrefsWrapper.SetInt("Upgrade_CB_MBomb", 0);
		}
    }
}
