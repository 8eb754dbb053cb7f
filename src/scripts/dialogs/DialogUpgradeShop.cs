/*
 * Runs the upgrade shop dialog, where stars from SaveGame are spent on eight upgrades, each shown
 * by a ShopSlot in _ShopSlots and indexed through ESlotsType. Showing the dialog rebuilds every
 * slot and subscribes to UpgradeManager completion events and DialogWeaponDetails buttons. A plus
 * press checks the price, deducts it, starts the upgrade on UpgradeManager and then at once runs
 * the matching "now" handler, which pays the speed-up cost and calls SpeedUpProduction. For six of
 * the upgrades, a first purchase at level -1 goes through the weapon details dialog and completes
 * in EvBtnConfirmPressed. Update drives held scrolling, the blink phase of upgrading quads and the
 * animated star counter, and leaving the dialog goes through a FadeScreen fade whose end event
 * hides it.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogUpgradeShop : TDialog
{
	/// <summary>
	/// Scroll distance per second while a scroll button is held; Update scales it by
	/// Time.deltaTime, so 10 at a 0.02 s frame moves the items 0.2.
	/// </summary>
	public float _ScrollSpeed = 10;
	public DialogCOScrollerOpt _Scroll;
	public TextMesh _TextPointsLeft;
	/// <summary>
	/// Star count currently shown; Update eases it toward target_points_left.
	/// </summary>
	private float current_points_left = 0;
	/// <summary>
	/// Star balance the counter animates toward, set from SaveGame by InitText and
	/// UpgradeVisibleAllPlusButtons.
	/// </summary>
	private float target_points_left = 0;
	
	public Renderer _Star;
	
	public Color _ColorBtnPlusSale = Color.white;
	public Color _ColorBtnPlusTextEquip;
	public Color _ColorBtnPlusTextUpgradeEquip;
	public Color _ColorBtnPlusTextCanUpgrade;
	public Color _ColorBtnPlusTextUpgradeCanUpgrade;
	public Color _ColorBtnPlusTextCanNotUpgrade;
	public Color _ColorBtnPlusTextFull;
	
	public Material _MaterialBtnPlusSale;
	public Material _MaterialBtnPlusStarEquip;
	public Material _MaterialBtnPlusStarCanUpgrade;
	public Material _MaterialBtnPlusStarCanNotUpgrade;
	public Material _MaterialBtnPlusStarFull;
	public Material _MaterialSlotBkgCanUpgrade;
	public Material _MaterialSlotBkgCanNotUpgrade;
	public Material _MaterialSlotBkgFull;

	public Material _MaterialQuadEquip;
	public Material _MaterialQuadActive;
	public Material _MaterialQuadAdded;
	public Material _MaterialQuadUpgrading;
	public Material _MaterialQuadNotActive;
	public Material _MaterialQuadMax;
	/// <summary>
	/// One tint per upgrade level, used by GetMaterialQuadActive; the Init Quads Color menu command
	/// fills it.
	/// </summary>
	public Color[] _ColorQuadActive;

	public Color _ColorIconEquip;
	public Color _ColorNameEquip;
	public Color _ColorNameCanUpgrade;
	public Color _ColorNameCanNotUpgrade;
	public Color _ColorNameFull;
	
	public string _UpgradeTextID;
	public string _EquipTextID;
	public string _FullTextID;
	
	public TButton _BtnNext;
	public TButton _BtnInApp;
	public GameObject _BtnPlusShield;
	
	public GameObject _TutorialFxJustCompleted;
	public DialogUpgradeShopTutorial _Tutorial;
	public GameObject _FxInApp;
	
	public ShopSlot[] _ShopSlots;
	
	/// <summary>
	/// Blink phase that Update flips every _TimeBlinkUpgradingQuad seconds; exposed through
	/// UpgradeQuadActiveMaterial.
	/// </summary>
	private bool m_bUpgradeQuadActiveMaterial = true;
	public float _TimeBlinkUpgradingQuad = 0.4f;
	private float m_fTimerUpgradeQuadSwitchMaterial = 0.0f;
	
	/// <summary>
	/// Set to Player.singleton when the dialog is shown and cleared when Close is pressed.
	/// </summary>
	protected Player m_COSelectedPlayer;
	
	/// <summary>
	/// The quad material getters are virtual so a subclass can choose per upgrade; here the upgrade
	/// name is ignored.
	/// </summary>
	public virtual Material GetMaterialQuadEquip(string strUpgradeName)
	{
		return _MaterialQuadEquip;
	}
	
	public virtual Material GetMaterialQuadActive(string strUpgradeName, int nUpgradeLvl)
	{
		// The level is clamped into the colour table, so with three colours level 5 uses index 2
		// and level -1 uses index 0. Each call returns a new Material copied from
		// _MaterialQuadActive with that colour.
		nUpgradeLvl = Mathf.Clamp(nUpgradeLvl, 0, _ColorQuadActive.Length-1);
		return new Material(_MaterialQuadActive){ color = _ColorQuadActive[nUpgradeLvl]};
	}
	
	public virtual Material GetMaterialQuadAdded(string strUpgradeName)
	{
		return _MaterialQuadAdded;
	}
	
	public virtual Material GetMaterialQuadUpgrading(string strUpgradeName)
	{
		return _MaterialQuadUpgrading;
	}
	
	public virtual Material GetMaterialQuadNotActive(string strUpgradeName)
	{
		return _MaterialQuadNotActive;
	}
	
	public virtual Material GetMaterialQuadMax(string strUpgradeName)
	{
		return _MaterialQuadMax;
	}
	
	/// <summary>
	/// Read-only view of the blink phase toggled in Update.
	/// </summary>
	public bool UpgradeQuadActiveMaterial
	{
		get { return m_bUpgradeQuadActiveMaterial; }
	}
	
	/// <summary>
	/// Showing rebuilds the slots and re-subscribes to events, while hiding only sets the base
	/// flag; the UpgradeManager counter flag follows the visibility both ways.
	/// </summary>
	public override bool Visible
	{
		get { return base.Visible;}
		set
		{
			base.Visible = value;
			
			if(value)
			{
				InitAndShowDialog();
				RegisterEvents();
			}
			
			TSingleton<UpgradeManager>.singleton.EnableCounter = value;
		}
	}
	
	/// <summary>
	/// Values are indexes into _ShopSlots, so the array order set in the scene must follow this
	/// enum order.
	/// </summary>
	public enum ESlotsType
	{
		SHIELD = 0,
		SINGLE_SHOT,
		DOUBLE_SHOT,
		LASER,
		MISSILE,
		ENERGY_SHIELD,
		MAGNET,
		MEGA_BOMB,
	}
	
	/// <summary>
	/// Hiding here also switches off the UpgradeManager counter; the show path (init and event
	/// registration) is not taken.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
	    Visible = false;	
	}
	
	/// <summary>
	/// Caches the weapon details dialog looked up by name; the as-cast yields null if that dialog
	/// is of another type.
	/// </summary>
	protected override void Start() 
	{
		base.Start ();
		m_COWeaponDetails = TSingleton<DialogManager>.singleton.GetDialog("DialogWeaponDetails") as DialogWeaponDetails;
	}
	
	public override void OnDestroy() 
	{
		base.OnDestroy ();
		UnregisterEvents();
	}
	
	/// <summary>
	/// On return from pause while visible, the slot refresh waits one frame through
	/// DelayUpdateButtons.
	/// </summary>
	private void OnApplicationPause(bool bPause)
	{
		if(Visible == true && bPause == false)
		{
			StartCoroutine(DelayUpdateButtons());
		}
	}
	
	private System.Collections.IEnumerator DelayUpdateButtons()
	{
		yield return null;
		UpgradeVisibleAllPlusButtons();
	}
	
	/// <summary>
	/// Unsubscribing first keeps every handler attached once however often the dialog is shown,
	/// since removing a handler that is not attached does nothing.
	/// </summary>
	protected virtual void RegisterEvents()
	{
		UnregisterEvents();

		UpgradeManager.EventShieldCompleted		+= EvShieldCompleted;
		UpgradeManager.EventSingleShotCompleted	+= EvSingleShotCompleted;
		UpgradeManager.EventDoubleShotCompleted	+= EvDoubleShotCompleted;
		UpgradeManager.EventMagnetCompleted		+= EvMagnetCompleted;
		UpgradeManager.EventMissileCompleted	+= EvMissileCompleted;
		UpgradeManager.EventLaserCompleted		+= EvLaserUpgradeCompleted;
		UpgradeManager.EventEnergyShieldCompleted += EvEnergyShieldUpgradeCompleted;
		UpgradeManager.EventMegaBombCompleted   += EvMegaBombUpgradeCompleted;
		
		DialogWeaponDetails.EventBtnResumePressed += EvDialogWeaponDetailsBtnResumePressed;
		DialogWeaponDetails.EventBtnYesPressed += EvBtnConfirmPressed;
		DialogWeaponDetails.EventBtnNoPressed += EvDialogWeaponDetailsBtnNoPressed;
	}

	/// <summary>
	/// Called from RegisterEvents and from OnDestroy; it mirrors every subscription made in
	/// RegisterEvents.
	/// </summary>
	protected virtual void UnregisterEvents()
	{
		UpgradeManager.EventShieldCompleted		-= EvShieldCompleted;
		UpgradeManager.EventSingleShotCompleted	-= EvSingleShotCompleted;
		UpgradeManager.EventDoubleShotCompleted	-= EvDoubleShotCompleted;
		UpgradeManager.EventMagnetCompleted		-= EvMagnetCompleted;
		UpgradeManager.EventMissileCompleted	-= EvMissileCompleted;
		UpgradeManager.EventLaserCompleted		-= EvLaserUpgradeCompleted;
		UpgradeManager.EventEnergyShieldCompleted-= EvEnergyShieldUpgradeCompleted;
		UpgradeManager.EventMegaBombCompleted -= EvMegaBombUpgradeCompleted;

		DialogWeaponDetails.EventBtnResumePressed -= EvDialogWeaponDetailsBtnResumePressed;
		DialogWeaponDetails.EventBtnYesPressed -= EvBtnConfirmPressed;
		DialogWeaponDetails.EventBtnNoPressed -= EvDialogWeaponDetailsBtnNoPressed;
	}

	/// <summary>
	/// Scrolling runs only while a touch ID is stored for a scroll button; EvMouseButtonUp clears
	/// it.
	/// </summary>
	private void Update()
	{
		if(m_nTouchIDBtnScrollDown != -1)
			_Scroll.MoveItems(-_ScrollSpeed * Time.deltaTime);
		if(m_nTouchIDBtnScrollUp != -1)
			_Scroll.MoveItems(_ScrollSpeed * Time.deltaTime);

		// The interval is subtracted instead of resetting the timer, so leftover time carries
		// over: at 0.4 s, a timer of 0.43 flips the phase and keeps 0.03.
		m_fTimerUpgradeQuadSwitchMaterial += Time.deltaTime;
		if(m_fTimerUpgradeQuadSwitchMaterial >= _TimeBlinkUpgradingQuad)
		{
			m_fTimerUpgradeQuadSwitchMaterial -= _TimeBlinkUpgradingQuad;
			m_bUpgradeQuadActiveMaterial = !m_bUpgradeQuadActiveMaterial;
		}

		// The counter moves 10% of the gap each frame until within 0.2 of the target; going from
		// 100 to 50 it shows 95, then 90 (from 90.5), and so on, floored to whole stars.
		if (Mathf.Abs(target_points_left - current_points_left) > 0.2f) {
			current_points_left = Mathf.Lerp (current_points_left, target_points_left, 0.1f);
			_TextPointsLeft.text = Mathf.FloorToInt (current_points_left).ToString ();
		}
	}

	/// <summary>
	/// Dispatches on the pressed component's GameObject name; names not listed are ignored. Info
	/// buttons pass the slot with its current level so the price shown is for the next purchase.
	/// </summary>
	protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
		switch(coDialogComponent.name)
		{
			case "plus_shield":			EvBtnPlusShieldPressed();		break;
			case "plus_shield_now":		EvBtnPlusShieldNowPressed();	break;
			case "plus_single_shot":	EvBtnPlusSingleShootFrPressed();break;
			case "plus_single_shot_now":EvBtnPlusSingleShootFrNowPressed();	break;
			case "plus_double_shot":	EvBtnPlusDoubleShootFrPressed();break;
			case "plus_double_shot_now":EvBtnPlusDoubleShootFrNowPressed();	break;
			case "BtnInfoDShot":		EvBtnInfoPressed(_ShopSlots[(int)ESlotsType.DOUBLE_SHOT], SaveGame.UpgradeLevelDoubleShot);	break;

			case "plus_magnet":			EvBtnPlusMagnetPressed();		break;
			case "plus_magnet_now":		EvBtnPlusMagnetNowPressed();	break;
			case "BtnInfoMagnet":		EvBtnInfoPressed(_ShopSlots[(int)ESlotsType.MAGNET], SaveGame.UpgradeLevelMagnet);	break;
			
			case "plus_missile":		EvBtnPlusMissileShootFrPressed();break;
			case "plus_missile_now":	EvBtnPlusMissileShootFrNowPressed();	break;
			case "BtnInfoMissile":		EvBtnInfoPressed(_ShopSlots[(int)ESlotsType.MISSILE], SaveGame.UpgradeLevelMissile);	break;
			
			case "plus_laser":			EvBtnPlusLaserEnergyPressed();	break;
			case "plus_laser_now":		EvBtnPlusLaserEnergyNowPressed();	break;
			case "BtnInfoLaser":		EvBtnInfoPressed(_ShopSlots[(int)ESlotsType.LASER], SaveGame.UpgradeLevelLaser);	break;
			
			case "plus_energy_shield":			EvBtnPlusEnergyShieldPressed();	break;
			case "plus_energy_shield_now":		EvBtnPlusEnergyShieldNowPressed();	break;
			case "BtnInfoEnergyShield":		EvBtnInfoPressed(_ShopSlots[(int)ESlotsType.ENERGY_SHIELD], SaveGame.UpgradeLevelEnergyShield);	break;
			
			case "plus_mega_bomb":			EvBtnPlusMegaBombPressed();	break;
			case "plus_mega_bomb_now":		EvBtnPlusMegaBombNowPressed();	break;
			case "BtnInfoMegaBomb":			EvBtnInfoPressed(_ShopSlots[(int)ESlotsType.MEGA_BOMB], SaveGame.UpgradeLevelMegaBomb);	break;
			
			case "BtnClose":	EvBtnClosePressed();	break;
			
			case "BtnScrollUp":		EvBtnScrollUpPressed(nTouchID);		break;
			case "BtnScrollDown":	EvBtnScrollDownPressed(nTouchID);		break;

			case "STARSLeft":	EvBtnStarsPressed();	break;
			case "BtnIAP":		EvBtnIAPPressed();		break;
			case "Btn_Not_Active":		EvBtnNotActivePressed();		break;
		}
	}
	
	/// <summary>
	/// True if any upgrade is below its maximum level and its slot reports it can be bought with
	/// nNumStars; evaluation stops at the first match.
	/// </summary>
	public virtual bool CanBuyUpgrade(int nNumStars)
	{
		return	(SaveGame.UpgradeLevelShield < UpgradeManager._MaxUpgradeShieldLvl && _ShopSlots[(int)ESlotsType.SHIELD].CanBuyUpgrade(nNumStars, SaveGame.UpgradeLevelShield)) ||
				(SaveGame.UpgradeLevelSingleShot < UpgradeManager._MaxUpgradeSingleShotLvl && _ShopSlots[(int)ESlotsType.SINGLE_SHOT].CanBuyUpgrade(nNumStars, SaveGame.UpgradeLevelSingleShot)) || 
				(SaveGame.UpgradeLevelDoubleShot < UpgradeManager._MaxUpgradeDoubleShotLvl && _ShopSlots[(int)ESlotsType.DOUBLE_SHOT].CanBuyUpgrade(nNumStars, SaveGame.UpgradeLevelDoubleShot)) || 
				(SaveGame.UpgradeLevelMissile < UpgradeManager._MaxUpgradeMissileLvl && _ShopSlots[(int)ESlotsType.MISSILE].CanBuyUpgrade(nNumStars, SaveGame.UpgradeLevelMissile)) || 
				(SaveGame.UpgradeLevelMagnet < UpgradeManager._MaxUpgradeMagnetLvl && _ShopSlots[(int)ESlotsType.MAGNET].CanBuyUpgrade(nNumStars, SaveGame.UpgradeLevelMagnet)) ||
				(SaveGame.UpgradeLevelLaser < UpgradeManager._MaxUpgradeLaserLvl && _ShopSlots[(int)ESlotsType.LASER].CanBuyUpgrade(nNumStars, SaveGame.UpgradeLevelLaser)) || 
				(SaveGame.UpgradeLevelEnergyShield < UpgradeManager._MaxUpgradeEnergyShieldLvl && _ShopSlots[(int)ESlotsType.ENERGY_SHIELD].CanBuyUpgrade(nNumStars, SaveGame.UpgradeLevelEnergyShield)) ||
				(SaveGame.UpgradeLevelMegaBomb < UpgradeManager._MaxUpgradeMegaBombLvl && _ShopSlots[(int)ESlotsType.MEGA_BOMB].CanBuyUpgrade(nNumStars, SaveGame.UpgradeLevelMegaBomb));
	}
	
	/// <summary>
	/// Like CanBuyUpgrade, but an upgrade counts only if its "Upgrade_CB_*" flag is 0, meaning it
	/// was not buyable when InitCouldBuy last ran; a missing key reads as 0.
	/// </summary>
	public bool IsNewThingToBuy(int nNumStars)
	{
		return	(SaveGame.UpgradeLevelShield < UpgradeManager._MaxUpgradeShieldLvl && _ShopSlots[(int)ESlotsType.SHIELD].CanBuyUpgrade(nNumStars, SaveGame.UpgradeLevelShield) && PlayerPrefsWrapper.GetInt("Upgrade_CB_Shield",  0) == 0) ||
				(SaveGame.UpgradeLevelSingleShot < UpgradeManager._MaxUpgradeSingleShotLvl && _ShopSlots[(int)ESlotsType.SINGLE_SHOT].CanBuyUpgrade(nNumStars, SaveGame.UpgradeLevelSingleShot) && PlayerPrefsWrapper.GetInt("Upgrade_CB_SShot",  0) == 0) || 
				(SaveGame.UpgradeLevelDoubleShot < UpgradeManager._MaxUpgradeDoubleShotLvl && _ShopSlots[(int)ESlotsType.DOUBLE_SHOT].CanBuyUpgrade(nNumStars, SaveGame.UpgradeLevelDoubleShot) && PlayerPrefsWrapper.GetInt("Upgrade_CB_DShot",  0) == 0) || 
				(SaveGame.UpgradeLevelMissile < UpgradeManager._MaxUpgradeMissileLvl && _ShopSlots[(int)ESlotsType.MISSILE].CanBuyUpgrade(nNumStars, SaveGame.UpgradeLevelMissile) && PlayerPrefsWrapper.GetInt("Upgrade_CB_Missile",  0) == 0) || 
				(SaveGame.UpgradeLevelMagnet < UpgradeManager._MaxUpgradeMagnetLvl && _ShopSlots[(int)ESlotsType.MAGNET].CanBuyUpgrade(nNumStars, SaveGame.UpgradeLevelMagnet) && PlayerPrefsWrapper.GetInt("Upgrade_CB_Magnet",  0) == 0) ||
				(SaveGame.UpgradeLevelLaser < UpgradeManager._MaxUpgradeLaserLvl && _ShopSlots[(int)ESlotsType.LASER].CanBuyUpgrade(nNumStars, SaveGame.UpgradeLevelLaser) && PlayerPrefsWrapper.GetInt("Upgrade_CB_Laser",  0) == 0) || 
				(SaveGame.UpgradeLevelEnergyShield < UpgradeManager._MaxUpgradeEnergyShieldLvl && _ShopSlots[(int)ESlotsType.ENERGY_SHIELD].CanBuyUpgrade(nNumStars, SaveGame.UpgradeLevelEnergyShield) && PlayerPrefsWrapper.GetInt("Upgrade_CB_EShield",  0) == 0) ||
				(SaveGame.UpgradeLevelMegaBomb < UpgradeManager._MaxUpgradeMegaBombLvl && _ShopSlots[(int)ESlotsType.MEGA_BOMB].CanBuyUpgrade(nNumStars, SaveGame.UpgradeLevelMegaBomb) && PlayerPrefsWrapper.GetInt("Upgrade_CB_MBomb",  0) == 0);
	}
	
	/// <summary>
	/// Rebuilds all eight slots from the saved levels, maximum levels and balance; the last
	/// argument is true only for laser, energy shield and mega bomb. Setting current and target to
	/// the same value makes the counter start without animation.
	/// </summary>
	public virtual void InitText(Player coPlayer)
	{
		_ShopSlots[(int)ESlotsType.SHIELD].Init(SaveGame.UpgradeLevelShield, UpgradeManager._MaxUpgradeShieldLvl, this, SaveGame.CurrentNumCollectedStars, false);
		_ShopSlots[(int)ESlotsType.SINGLE_SHOT].Init(SaveGame.UpgradeLevelSingleShot, UpgradeManager._MaxUpgradeSingleShotLvl, this, SaveGame.CurrentNumCollectedStars, false);
		_ShopSlots[(int)ESlotsType.DOUBLE_SHOT].Init(SaveGame.UpgradeLevelDoubleShot, UpgradeManager._MaxUpgradeDoubleShotLvl, this, SaveGame.CurrentNumCollectedStars, false);
		_ShopSlots[(int)ESlotsType.MISSILE].Init(SaveGame.UpgradeLevelMissile, UpgradeManager._MaxUpgradeMissileLvl, this, SaveGame.CurrentNumCollectedStars, false);
		_ShopSlots[(int)ESlotsType.MAGNET].Init(SaveGame.UpgradeLevelMagnet, UpgradeManager._MaxUpgradeMagnetLvl, this, SaveGame.CurrentNumCollectedStars, false);
		_ShopSlots[(int)ESlotsType.LASER].Init(SaveGame.UpgradeLevelLaser, UpgradeManager._MaxUpgradeLaserLvl, this, SaveGame.CurrentNumCollectedStars, true);
		_ShopSlots[(int)ESlotsType.ENERGY_SHIELD].Init(SaveGame.UpgradeLevelEnergyShield, UpgradeManager._MaxUpgradeEnergyShieldLvl, this, SaveGame.CurrentNumCollectedStars, true);
		_ShopSlots[(int)ESlotsType.MEGA_BOMB].Init(SaveGame.UpgradeLevelMegaBomb, UpgradeManager._MaxUpgradeMegaBombLvl, this, SaveGame.CurrentNumCollectedStars, true);
		_TextPointsLeft.text = SaveGame.CurrentNumCollectedStars.ToString();
		current_points_left = SaveGame.CurrentNumCollectedStars;
		target_points_left = current_points_left;
	}

	/// <summary>
	/// Saves, per upgrade, whether it was buyable at this moment (1) or not (0); IsNewThingToBuy
	/// later compares against these flags.
	/// </summary>
	protected void InitCouldBuy()
	{
		if(SaveGame.UpgradeLevelShield < UpgradeManager._MaxUpgradeShieldLvl && _ShopSlots[(int)ESlotsType.SHIELD].CanBuyUpgrade(SaveGame.CurrentNumCollectedStars, SaveGame.UpgradeLevelShield))
			PlayerPrefsWrapper.SetInt("Upgrade_CB_Shield", 1);
		else
			PlayerPrefsWrapper.SetInt("Upgrade_CB_Shield", 0);

		if(SaveGame.UpgradeLevelSingleShot < UpgradeManager._MaxUpgradeSingleShotLvl && _ShopSlots[(int)ESlotsType.SINGLE_SHOT].CanBuyUpgrade(SaveGame.CurrentNumCollectedStars, SaveGame.UpgradeLevelSingleShot))
			PlayerPrefsWrapper.SetInt("Upgrade_CB_SShot", 1);
		else
			PlayerPrefsWrapper.SetInt("Upgrade_CB_SShot", 0);

		if(SaveGame.UpgradeLevelDoubleShot < UpgradeManager._MaxUpgradeDoubleShotLvl && _ShopSlots[(int)ESlotsType.DOUBLE_SHOT].CanBuyUpgrade(SaveGame.CurrentNumCollectedStars, SaveGame.UpgradeLevelDoubleShot))
			PlayerPrefsWrapper.SetInt("Upgrade_CB_DShot", 1);
		else
			PlayerPrefsWrapper.SetInt("Upgrade_CB_DShot", 0);

		if(SaveGame.UpgradeLevelMissile < UpgradeManager._MaxUpgradeMissileLvl && _ShopSlots[(int)ESlotsType.MISSILE].CanBuyUpgrade(SaveGame.CurrentNumCollectedStars, SaveGame.UpgradeLevelMissile))
			PlayerPrefsWrapper.SetInt("Upgrade_CB_Missile", 1);
		else
			PlayerPrefsWrapper.SetInt("Upgrade_CB_Missile", 0);

		if(SaveGame.UpgradeLevelMagnet < UpgradeManager._MaxUpgradeMagnetLvl && _ShopSlots[(int)ESlotsType.MAGNET].CanBuyUpgrade(SaveGame.CurrentNumCollectedStars, SaveGame.UpgradeLevelMagnet))
			PlayerPrefsWrapper.SetInt("Upgrade_CB_Magnet", 1);
		else
			PlayerPrefsWrapper.SetInt("Upgrade_CB_Magnet", 0);

		if(SaveGame.UpgradeLevelLaser < UpgradeManager._MaxUpgradeLaserLvl && _ShopSlots[(int)ESlotsType.LASER].CanBuyUpgrade(SaveGame.CurrentNumCollectedStars, SaveGame.UpgradeLevelLaser))
			PlayerPrefsWrapper.SetInt("Upgrade_CB_Laser", 1);
		else
			PlayerPrefsWrapper.SetInt("Upgrade_CB_Laser", 0);

		if(SaveGame.UpgradeLevelEnergyShield < UpgradeManager._MaxUpgradeEnergyShieldLvl && _ShopSlots[(int)ESlotsType.ENERGY_SHIELD].CanBuyUpgrade(SaveGame.CurrentNumCollectedStars, SaveGame.UpgradeLevelEnergyShield))
			PlayerPrefsWrapper.SetInt("Upgrade_CB_EShield", 1);
		else
			PlayerPrefsWrapper.SetInt("Upgrade_CB_EShield", 0);

		if(SaveGame.UpgradeLevelMegaBomb < UpgradeManager._MaxUpgradeMegaBombLvl && _ShopSlots[(int)ESlotsType.MEGA_BOMB].CanBuyUpgrade(SaveGame.CurrentNumCollectedStars, SaveGame.UpgradeLevelMegaBomb))
			PlayerPrefsWrapper.SetInt("Upgrade_CB_MBomb", 1);
		else
			PlayerPrefsWrapper.SetInt("Upgrade_CB_MBomb", 0);
	}

	/// <summary>
	/// The flags are stored before the close event fires; the dialog is hidden only when the fade
	/// finishes, in EvEndFadingOutToSelectorStage, which also removes this subscription.
	/// </summary>
	protected virtual void EvBtnClosePressed()
	{
		m_COSelectedPlayer = null;
		InitCouldBuy();
		FireEventBtnClosePressed();
		
		_ShopSlots[(int)ESlotsType.SHIELD].DisableFxJustCompleted();
		_ShopSlots[(int)ESlotsType.SINGLE_SHOT].DisableFxJustCompleted();
		_ShopSlots[(int)ESlotsType.DOUBLE_SHOT].DisableFxJustCompleted();
		_ShopSlots[(int)ESlotsType.MAGNET].DisableFxJustCompleted();
		_ShopSlots[(int)ESlotsType.MISSILE].DisableFxJustCompleted();
		_ShopSlots[(int)ESlotsType.LASER].DisableFxJustCompleted();
		_ShopSlots[(int)ESlotsType.ENERGY_SHIELD].DisableFxJustCompleted();
		_ShopSlots[(int)ESlotsType.MEGA_BOMB].DisableFxJustCompleted();
		TSingleton<FadeScreen>.singleton.Visible = true;
	    FadeScreen.EventEndShowing += EvEndFadingOutToSelectorStage;
	}
	
    /// <summary>
    /// Static events for other dialogs: leaving to the IAP shop or the stage, close, shield
    /// purchase, any purchase, end of the opening fade, and weapon details shown or hidden.
    /// </summary>
    public static event System.Action EventEndHidingToIAPShop;
    public static event System.Action EventEndHidingToStage;
    public static event System.Action EventBtnClosePressed;
	public static event System.Action EventBtnPlusShieldPressed;
	public static event System.Action EventBoughtUpgrade;
	public static event System.Action EventEndShowing;
	public static event System.Action<bool> EventShowWeaponDetails;
	
	protected void FireEventBtnClosePressed()
	{
		if(EventBtnClosePressed != null) EventBtnClosePressed();
	}
	
	/// <summary>
	/// Removing before adding keeps a single subscription if the button is pressed again during the
	/// fade.
	/// </summary>
	private void EvBtnIAPPressed()
	{
	    FadeScreen.EventEndShowing -= EvEndFadingToIAPDialog;
	    FadeScreen.EventEndShowing += EvEndFadingToIAPDialog;
		TSingleton<FadeScreen>.singleton.Visible = true;
	}
	
	/// <summary>
	/// Unsubscribes first so a later fade does not reopen the IAP dialog, then swaps dialogs and
	/// fades back in.
	/// </summary>
	private void EvEndFadingToIAPDialog()
	{
        FadeScreen.EventEndShowing -= EvEndFadingToIAPDialog;
		Visible = false;
		TSingleton<DialogManager>.singleton.ShowDialog("DialogIAP");	
		TSingleton<FadeScreen>.singleton.Visible = false;
	}
	
	/// <summary>
	/// The details dialog is told whether the current balance covers the price of the next level.
	/// </summary>
	private void EvBtnInfoPressed(ShopSlot coShopSlot, int nUpgradeLevel)
	{
		int nPrice = coShopSlot.GetUpgradePrice(nUpgradeLevel);
		ShowWeaponDetails(true, coShopSlot, SaveGame.CurrentNumCollectedStars>=nPrice, nPrice);
	}
	
	/// <summary>
	/// The price is read for the current level three times; all reads happen before StartUpgrade,
	/// so they agree. E.g. 500 stars and a price of 120 leave 380, before the speed-up cost taken
	/// by EvBtnPlusShieldNowPressed.
	/// </summary>
	private void EvBtnPlusShieldPressed()
	{
		if(SaveGame.CurrentNumCollectedStars >= _ShopSlots[(int)ESlotsType.SHIELD].GetUpgradePrice(SaveGame.UpgradeLevelShield))
		{
			SaveGame.CurrentNumCollectedStars -= _ShopSlots[(int)ESlotsType.SHIELD].GetUpgradePrice(SaveGame.UpgradeLevelShield);
			SaveGame.StarsSpentInShop += _ShopSlots[(int)ESlotsType.SHIELD].GetUpgradePrice(SaveGame.UpgradeLevelShield);
			
			if(Promocje.singleton != null)
				Promocje.singleton.EatPromocja(_ShopSlots[(int)ESlotsType.SHIELD]._UpgradeName);
			
			TSingleton<UpgradeManager>.singleton.StartUpgrade("Shield", SaveGame.UpgradeLevelShield, UpgradeManager._MaxUpgradeShieldLvl);
			
			// Only the shield purchase raises EventBtnPlusShieldPressed, before the general
			// EventBoughtUpgrade.
			if(EventBtnPlusShieldPressed != null) EventBtnPlusShieldPressed();
			EvBoughtUpgrade();
			UpgradeVisibleAllPlusButtons();
			EvBtnPlusShieldNowPressed();
		}
	}
	
	/// <summary>
	/// The speed-up cost is read twice before SpeedUpProduction runs, so the balance and the spent
	/// total change by the same amount.
	/// </summary>
	private void EvBtnPlusShieldNowPressed()
	{
		SaveGame.CurrentNumCollectedStars -= TSingleton<UpgradeManager>.singleton.GetCostUpgradeNow("Shield");
		SaveGame.StarsSpentInShop += TSingleton<UpgradeManager>.singleton.GetCostUpgradeNow("Shield");
		TSingleton<UpgradeManager>.singleton.SpeedUpProduction("Shield");
		UpgradeVisibleAllPlusButtons();
	}
	
	/// <summary>
	/// Same flow as the shield: pay, start the upgrade, consume any promotion for this slot,
	/// notify, refresh and speed up.
	/// </summary>
	private void EvBtnPlusSingleShootFrPressed()
	{
		if(SaveGame.CurrentNumCollectedStars >= _ShopSlots[(int)ESlotsType.SINGLE_SHOT].GetUpgradePrice(SaveGame.UpgradeLevelSingleShot))
		{
			SaveGame.CurrentNumCollectedStars -= _ShopSlots[(int)ESlotsType.SINGLE_SHOT].GetUpgradePrice(SaveGame.UpgradeLevelSingleShot);
			SaveGame.StarsSpentInShop += _ShopSlots[(int)ESlotsType.SINGLE_SHOT].GetUpgradePrice(SaveGame.UpgradeLevelSingleShot);
			TSingleton<UpgradeManager>.singleton.StartUpgrade("SingleShot", SaveGame.UpgradeLevelSingleShot, UpgradeManager._MaxUpgradeSingleShotLvl);
			
			if(Promocje.singleton != null)
				Promocje.singleton.EatPromocja(_ShopSlots[(int)ESlotsType.SINGLE_SHOT]._UpgradeName);
			
			EvBoughtUpgrade();
			UpgradeVisibleAllPlusButtons();
			EvBtnPlusSingleShootFrNowPressed();
		}
	}
	
	private void EvBtnPlusSingleShootFrNowPressed()
	{
		SaveGame.CurrentNumCollectedStars -= TSingleton<UpgradeManager>.singleton.GetCostUpgradeNow("SingleShot");
		SaveGame.StarsSpentInShop += TSingleton<UpgradeManager>.singleton.GetCostUpgradeNow("SingleShot");
		TSingleton<UpgradeManager>.singleton.SpeedUpProduction("SingleShot");
		UpgradeVisibleAllPlusButtons();
	}
	
	/// <summary>
	/// Level -1 means not owned yet: the first purchase opens the details dialog with bCanBuy true
	/// and completes through EvBtnConfirmPressed; later levels are bought directly.
	/// </summary>
	private void EvBtnPlusDoubleShootFrPressed()
	{
		if(SaveGame.CurrentNumCollectedStars >= _ShopSlots[(int)ESlotsType.DOUBLE_SHOT].GetUpgradePrice(SaveGame.UpgradeLevelDoubleShot))
		{
			if(SaveGame.UpgradeLevelDoubleShot == -1)
			{
				ShowWeaponDetails(true, _ShopSlots[(int)ESlotsType.DOUBLE_SHOT], true, _ShopSlots[(int)ESlotsType.DOUBLE_SHOT].GetUpgradePrice(SaveGame.UpgradeLevelDoubleShot));
			}
			else
			{
				UpgradeDoubleShop();
			}
		}
	}
	
	private void EvBtnPlusDoubleShootFrNowPressed()
	{
		SaveGame.CurrentNumCollectedStars -= TSingleton<UpgradeManager>.singleton.GetCostUpgradeNow("DoubleShot");
		SaveGame.StarsSpentInShop += TSingleton<UpgradeManager>.singleton.GetCostUpgradeNow("DoubleShot");
		TSingleton<UpgradeManager>.singleton.SpeedUpProduction("DoubleShot");
		UpgradeVisibleAllPlusButtons();
	}
	
	/// <summary>
	/// Shared by the direct press and the confirm path; the balance check happens in
	/// EvBtnPlusDoubleShootFrPressed before either route.
	/// </summary>
	private void UpgradeDoubleShop()
	{
		SaveGame.CurrentNumCollectedStars -= _ShopSlots[(int)ESlotsType.DOUBLE_SHOT].GetUpgradePrice(SaveGame.UpgradeLevelDoubleShot);
		SaveGame.StarsSpentInShop += _ShopSlots[(int)ESlotsType.DOUBLE_SHOT].GetUpgradePrice(SaveGame.UpgradeLevelDoubleShot);
		
		if(Promocje.singleton != null)
			Promocje.singleton.EatPromocja(_ShopSlots[(int)ESlotsType.DOUBLE_SHOT]._UpgradeName);
		
		TSingleton<UpgradeManager>.singleton.StartUpgrade("DoubleShot", SaveGame.UpgradeLevelDoubleShot, UpgradeManager._MaxUpgradeDoubleShotLvl);
		EvBoughtUpgrade();
		UpgradeVisibleAllPlusButtons();
		EvBtnPlusDoubleShootFrNowPressed();
	}
	
	/// <summary>
	/// Same gate as double shot: level -1 opens the details dialog, otherwise UpgradeMagnet buys
	/// straight away.
	/// </summary>
	protected void EvBtnPlusMagnetPressed()
	{
		if(SaveGame.CurrentNumCollectedStars >= _ShopSlots[(int)ESlotsType.MAGNET].GetUpgradePrice(SaveGame.UpgradeLevelMagnet))
		{
			if(SaveGame.UpgradeLevelMagnet == -1)
			{
				ShowWeaponDetails(true, _ShopSlots[(int)ESlotsType.MAGNET], true, _ShopSlots[(int)ESlotsType.MAGNET].GetUpgradePrice(SaveGame.UpgradeLevelMagnet));
			}
			else
			{
				UpgradeMagnet();
			}
		}
	}
	
	protected void EvBtnPlusMagnetNowPressed()
	{
		SaveGame.CurrentNumCollectedStars -= TSingleton<UpgradeManager>.singleton.GetCostUpgradeNow("Magnet");
		SaveGame.StarsSpentInShop += TSingleton<UpgradeManager>.singleton.GetCostUpgradeNow("Magnet");
		TSingleton<UpgradeManager>.singleton.SpeedUpProduction("Magnet");
		UpgradeVisibleAllPlusButtons();
	}
	
	/// <summary>
	/// Pays the current-level price, starts the magnet upgrade, then chains into the speed-up
	/// handler like the other purchases.
	/// </summary>
	private void UpgradeMagnet()
	{
		SaveGame.CurrentNumCollectedStars -= _ShopSlots[(int)ESlotsType.MAGNET].GetUpgradePrice(SaveGame.UpgradeLevelMagnet);
		SaveGame.StarsSpentInShop += _ShopSlots[(int)ESlotsType.MAGNET].GetUpgradePrice(SaveGame.UpgradeLevelMagnet);
		TSingleton<UpgradeManager>.singleton.StartUpgrade("Magnet", SaveGame.UpgradeLevelMagnet, UpgradeManager._MaxUpgradeMagnetLvl);
		
		if(Promocje.singleton != null)
			Promocje.singleton.EatPromocja(_ShopSlots[(int)ESlotsType.MAGNET]._UpgradeName);
		
		EvBoughtUpgrade();
		UpgradeVisibleAllPlusButtons();
		EvBtnPlusMagnetNowPressed();
	}
	
	/// <summary>
	/// Level -1 routes the first missile purchase through the details dialog.
	/// </summary>
	private void EvBtnPlusMissileShootFrPressed()
	{
		if(SaveGame.CurrentNumCollectedStars >= _ShopSlots[(int)ESlotsType.MISSILE].GetUpgradePrice(SaveGame.UpgradeLevelMissile))
		{
			if(SaveGame.UpgradeLevelMissile == -1)
			{
				ShowWeaponDetails(true, _ShopSlots[(int)ESlotsType.MISSILE], true, _ShopSlots[(int)ESlotsType.MISSILE].GetUpgradePrice(SaveGame.UpgradeLevelMissile));
			}
			else
			{
				UpgradeMissile();
			}
		}
	}
	
	private void EvBtnPlusMissileShootFrNowPressed()
	{
		SaveGame.CurrentNumCollectedStars -= TSingleton<UpgradeManager>.singleton.GetCostUpgradeNow("Missile");
		SaveGame.StarsSpentInShop += TSingleton<UpgradeManager>.singleton.GetCostUpgradeNow("Missile");
		TSingleton<UpgradeManager>.singleton.SpeedUpProduction("Missile");
		UpgradeVisibleAllPlusButtons();
	}
	
	private void UpgradeMissile()
	{
		SaveGame.CurrentNumCollectedStars -= _ShopSlots[(int)ESlotsType.MISSILE].GetUpgradePrice(SaveGame.UpgradeLevelMissile);
		SaveGame.StarsSpentInShop += _ShopSlots[(int)ESlotsType.MISSILE].GetUpgradePrice(SaveGame.UpgradeLevelMissile);
		TSingleton<UpgradeManager>.singleton.StartUpgrade("Missile", SaveGame.UpgradeLevelMissile, UpgradeManager._MaxUpgradeMissileLvl);
			
		if(Promocje.singleton != null)
			Promocje.singleton.EatPromocja(_ShopSlots[(int)ESlotsType.MISSILE]._UpgradeName);
		
		// Here the slots are refreshed before EventBoughtUpgrade fires, the reverse of the other
		// purchase paths.
		UpgradeVisibleAllPlusButtons();
		EvBoughtUpgrade();
		EvBtnPlusMissileShootFrNowPressed();
	}
	
	/// <summary>
	/// Virtual so a subclass can change how the laser button reacts; level -1 goes through the
	/// details dialog.
	/// </summary>
	protected virtual void EvBtnPlusLaserEnergyPressed()
	{	
		if(SaveGame.CurrentNumCollectedStars >= _ShopSlots[(int)ESlotsType.LASER].GetUpgradePrice(SaveGame.UpgradeLevelLaser))
		{
			if(SaveGame.UpgradeLevelLaser == -1)
			{
				ShowWeaponDetails(true, _ShopSlots[(int)ESlotsType.LASER], true, _ShopSlots[(int)ESlotsType.LASER].GetUpgradePrice(SaveGame.UpgradeLevelLaser));
			}
			else
			{
				UpgradeLaser();
			}
		}
	}
	
	private void EvBtnPlusLaserEnergyNowPressed()
	{
		SaveGame.CurrentNumCollectedStars -= TSingleton<UpgradeManager>.singleton.GetCostUpgradeNow("Laser");
		SaveGame.StarsSpentInShop += TSingleton<UpgradeManager>.singleton.GetCostUpgradeNow("Laser");
		TSingleton<UpgradeManager>.singleton.SpeedUpProduction("Laser");
		UpgradeVisibleAllPlusButtons();
	}
	
	/// <summary>
	/// Reached from the laser press or from confirming in the details dialog at level -1.
	/// </summary>
	private void UpgradeLaser()
	{
		SaveGame.CurrentNumCollectedStars -= _ShopSlots[(int)ESlotsType.LASER].GetUpgradePrice(SaveGame.UpgradeLevelLaser);
		SaveGame.StarsSpentInShop += _ShopSlots[(int)ESlotsType.LASER].GetUpgradePrice(SaveGame.UpgradeLevelLaser);
		TSingleton<UpgradeManager>.singleton.StartUpgrade("Laser", SaveGame.UpgradeLevelLaser, UpgradeManager._MaxUpgradeLaserLvl);
		
		if(Promocje.singleton != null)
			Promocje.singleton.EatPromocja(_ShopSlots[(int)ESlotsType.LASER]._UpgradeName);
		
		EvBoughtUpgrade();
		UpgradeVisibleAllPlusButtons();
		EvBtnPlusLaserEnergyNowPressed();
	}
	
	/// <summary>
	/// Virtual; a first purchase at level -1 opens the details dialog.
	/// </summary>
	protected virtual void EvBtnPlusEnergyShieldPressed()
	{
		if(SaveGame.CurrentNumCollectedStars >= _ShopSlots[(int)ESlotsType.ENERGY_SHIELD].GetUpgradePrice(SaveGame.UpgradeLevelEnergyShield))
		{
			if(SaveGame.UpgradeLevelEnergyShield == -1)
			{
				ShowWeaponDetails(true, _ShopSlots[(int)ESlotsType.ENERGY_SHIELD], true, _ShopSlots[(int)ESlotsType.ENERGY_SHIELD].GetUpgradePrice(SaveGame.UpgradeLevelEnergyShield));
			}
			else
			{
				UpgradeEnergyShield();
			}
		}
	}
	
	private void EvBtnPlusEnergyShieldNowPressed()
	{
		SaveGame.CurrentNumCollectedStars -= TSingleton<UpgradeManager>.singleton.GetCostUpgradeNow("EnergyShield");
		SaveGame.StarsSpentInShop += TSingleton<UpgradeManager>.singleton.GetCostUpgradeNow("EnergyShield");
		TSingleton<UpgradeManager>.singleton.SpeedUpProduction("EnergyShield");
		UpgradeVisibleAllPlusButtons();
	}
	
	/// <summary>
	/// The promotion is consumed before StartUpgrade here, while laser, magnet, missile and mega
	/// bomb consume it after.
	/// </summary>
	private void UpgradeEnergyShield()
	{
		SaveGame.CurrentNumCollectedStars -= _ShopSlots[(int)ESlotsType.ENERGY_SHIELD].GetUpgradePrice(SaveGame.UpgradeLevelEnergyShield);
		SaveGame.StarsSpentInShop += _ShopSlots[(int)ESlotsType.ENERGY_SHIELD].GetUpgradePrice(SaveGame.UpgradeLevelEnergyShield);
		
		if(Promocje.singleton != null)
			Promocje.singleton.EatPromocja(_ShopSlots[(int)ESlotsType.ENERGY_SHIELD]._UpgradeName);
		TSingleton<UpgradeManager>.singleton.StartUpgrade("EnergyShield", SaveGame.UpgradeLevelEnergyShield, UpgradeManager._MaxUpgradeEnergyShieldLvl);
		
		EvBoughtUpgrade();
		UpgradeVisibleAllPlusButtons();
		EvBtnPlusEnergyShieldNowPressed();
	}
	
	/// <summary>
	/// Virtual; level -1 shows the details dialog before the first mega bomb purchase.
	/// </summary>
	protected virtual void EvBtnPlusMegaBombPressed()
	{
		if(SaveGame.CurrentNumCollectedStars >= _ShopSlots[(int)ESlotsType.MEGA_BOMB].GetUpgradePrice(SaveGame.UpgradeLevelMegaBomb))
		{
			if(SaveGame.UpgradeLevelMegaBomb == -1)
			{
				ShowWeaponDetails(true, _ShopSlots[(int)ESlotsType.MEGA_BOMB], true, _ShopSlots[(int)ESlotsType.MEGA_BOMB].GetUpgradePrice(SaveGame.UpgradeLevelMegaBomb));
			}
			else
			{
				UpgradeMegabomb();
			}
		}
	}
	
	private void EvBtnPlusMegaBombNowPressed()
	{
		SaveGame.CurrentNumCollectedStars -= TSingleton<UpgradeManager>.singleton.GetCostUpgradeNow("MegaBomb");
		SaveGame.StarsSpentInShop += TSingleton<UpgradeManager>.singleton.GetCostUpgradeNow("MegaBomb");
		TSingleton<UpgradeManager>.singleton.SpeedUpProduction("MegaBomb");
		UpgradeVisibleAllPlusButtons();
	}
	
	/// <summary>
	/// Reached directly or through EvBtnConfirmPressed with "MegaBomb".
	/// </summary>
	private void UpgradeMegabomb()
	{
		SaveGame.CurrentNumCollectedStars -= _ShopSlots[(int)ESlotsType.MEGA_BOMB].GetUpgradePrice(SaveGame.UpgradeLevelMegaBomb);
		SaveGame.StarsSpentInShop += _ShopSlots[(int)ESlotsType.MEGA_BOMB].GetUpgradePrice(SaveGame.UpgradeLevelMegaBomb);
		TSingleton<UpgradeManager>.singleton.StartUpgrade("MegaBomb", SaveGame.UpgradeLevelMegaBomb, UpgradeManager._MaxUpgradeMegaBombLvl);
		
		if(Promocje.singleton != null)
			Promocje.singleton.EatPromocja(_ShopSlots[(int)ESlotsType.MEGA_BOMB]._UpgradeName);
			
		EvBoughtUpgrade();
		UpgradeVisibleAllPlusButtons();
		EvBtnPlusMegaBombNowPressed();
	}
	
	/// <summary>
	/// Touch IDs holding the scroll buttons; -1 means not held.
	/// </summary>
	private int m_nTouchIDBtnScrollUp = -1;
	private int m_nTouchIDBtnScrollDown = -1;
	
	/// <summary>
	/// Storing the touch ID lets EvMouseButtonUp stop scrolling for that finger only; enabling the
	/// component keeps Update running.
	/// </summary>
	private void EvBtnScrollUpPressed(int nTouchID)
	{
		m_nTouchIDBtnScrollUp = nTouchID;
		enabled = true;
	}
	
	private void EvBtnScrollDownPressed(int nTouchID)
	{
		m_nTouchIDBtnScrollDown = nTouchID;
	}

	/// <summary>
	/// Refreshes each assigned slot for the current balance (unassigned entries are skipped by
	/// Unity's object test) and sets the counter target so Update animates the change.
	/// </summary>
	protected void UpgradeVisibleAllPlusButtons()
	{
		for(int i=0; i<_ShopSlots.Length; i++)
		{
			if(_ShopSlots[i])
				_ShopSlots[i].UpdateSlot(SaveGame.CurrentNumCollectedStars);

		}
		target_points_left = SaveGame.CurrentNumCollectedStars;
	}
	
	/// <summary>
	/// Releasing the finger that holds a scroll button stops that scroll direction; the base
	/// handler runs in all cases.
	/// </summary>
	public override void EvMouseButtonUp(int nID, Vector3 vPos, Camera coCamera)
	{
		if(nID == m_nTouchIDBtnScrollUp)
		{
			m_nTouchIDBtnScrollUp = -1;
		}
		else if(nID == m_nTouchIDBtnScrollDown)
		{
			m_nTouchIDBtnScrollDown = -1;
		}

		base.EvMouseButtonUp(nID, vPos, coCamera);
	}

	protected virtual void FireEventEndHidingToStage()
	{
		if(EventEndHidingToStage != null)	EventEndHidingToStage();
	}
	
	protected virtual void FireEventEndHidingToIAPStage()
	{
		if(EventEndHidingToIAPShop != null) EventEndHidingToIAPShop();
	}
	
	/// <summary>
	/// ESC closes only while the next button is visible; ShowWeaponDetails hides it while the
	/// details dialog is open.
	/// </summary>
	public override void EvKeyESCPressed()
	{
		if(_BtnNext.Visible)
			EvBtnClosePressed();
	}
	
	private void EvGameOver()
	{
		InitAndShowDialog();
	}
	
	private void EvGameWon()
	{
		InitAndShowDialog();
	}
	
	private void EvBoughtUpgrade()
	{
		if(EventBoughtUpgrade != null) EventBoughtUpgrade();
	}
	
    /// <summary>
    /// InitText must run before UpgradeVisibleAllPlusButtons so the slots are built before being
    /// refreshed. The fade-end handler is removed before being added so only one subscription
    /// exists, and gamepad focus starts on the next button.
    /// </summary>
    private void InitAndShowDialog()
    {
		_BtnInApp.Visible = false;
		
		_Tutorial.Init();

		m_COSelectedPlayer = Player.singleton;
		
		_TextPointsLeft.gameObject.SetActive(true);
		InitText(m_COSelectedPlayer);
	    UpgradeVisibleAllPlusButtons();
		
		_Tutorial.Visible = true;
		FadeScreen.EventEndHiding -= EvFadeEndHiding;
		FadeScreen.EventEndHiding += EvFadeEndHiding;
		SetGamePadSetFocus(_BtnNext);
    }
	
	/// <summary>
	/// Completion handlers redraw their slot for the new saved level with the current balance.
	/// </summary>
	public void EvShieldCompleted()
	{
		_ShopSlots[(int)ESlotsType.SHIELD].SetUpgradePoints(SaveGame.UpgradeLevelShield, 0, SaveGame.CurrentNumCollectedStars);
	}

	public void EvSingleShotCompleted()
	{
		_ShopSlots[(int)ESlotsType.SINGLE_SHOT].SetUpgradePoints(SaveGame.UpgradeLevelSingleShot, 0, SaveGame.CurrentNumCollectedStars);
	}

	public void EvDoubleShotCompleted()
	{
		_ShopSlots[(int)ESlotsType.DOUBLE_SHOT].SetUpgradePoints(SaveGame.UpgradeLevelDoubleShot, 0, SaveGame.CurrentNumCollectedStars);
	}

	public void EvMagnetCompleted()
	{
		_ShopSlots[(int)ESlotsType.MAGNET].SetUpgradePoints(SaveGame.UpgradeLevelMagnet, 0, SaveGame.CurrentNumCollectedStars);
	}

	public void EvMissileCompleted()
	{
		_ShopSlots[(int)ESlotsType.MISSILE].SetUpgradePoints(SaveGame.UpgradeLevelMissile, 0, SaveGame.CurrentNumCollectedStars);
	}
	
	/// <summary>
	/// When laser reaches level 0 (its first completed purchase from -1), its collected count is
	/// filled to the global maximum and a secure pref is set.
	/// </summary>
	public void EvLaserUpgradeCompleted()
	{
		_ShopSlots[(int)ESlotsType.LASER].SetUpgradePoints(SaveGame.UpgradeLevelLaser, 0, SaveGame.CurrentNumCollectedStars);
		
		if(SaveGame.UpgradeLevelLaser == 0)
		{
			SaveGame.CollectedNumLaser = TSingleton<GlobalGameData>.singleton._MaxNumCollectedLaser;
			PlayerPrefsWrapper.SetIntSecure("DontResetEquipLaser", 1);
		}
	}
	
	/// <summary>
	/// The first energy shield completion likewise fills its collected count and sets its own
	/// secure pref.
	/// </summary>
	public void EvEnergyShieldUpgradeCompleted()
	{
		_ShopSlots[(int)ESlotsType.ENERGY_SHIELD].SetUpgradePoints(SaveGame.UpgradeLevelEnergyShield, 0, SaveGame.CurrentNumCollectedStars);
		
		if(SaveGame.UpgradeLevelEnergyShield == 0)
		{
			SaveGame.CollectedNumEnergyShield = TSingleton<GlobalGameData>.singleton._MaxNumCollectedEnergyShield;
			PlayerPrefsWrapper.SetIntSecure("DontResetEquipShield", 1);
		}
	}
	
	/// <summary>
	/// Opens the IAP shop after the fade; EvEndFadingOutToIAPShop removes this subscription.
	/// </summary>
	private void EvBtnStarsPressed()
	{
	    FadeScreen.EventEndShowing += EvEndFadingOutToIAPShop;
		TSingleton<FadeScreen>.singleton.Visible = true;
	}
	
	/// <summary>
	/// The first mega bomb completion fills its collected count to the maximum and sets its secure
	/// pref.
	/// </summary>
	public void EvMegaBombUpgradeCompleted()
	{
		_ShopSlots[(int)ESlotsType.MEGA_BOMB].SetUpgradePoints(SaveGame.UpgradeLevelMegaBomb, 0, SaveGame.CurrentNumCollectedStars);
		
		if(SaveGame.UpgradeLevelMegaBomb == 0)
		{
			SaveGame.CollectedNumMegaBomb = TSingleton<GlobalGameData>.singleton._MaxNumCollectedMegaBomb;
			PlayerPrefsWrapper.SetIntSecure("DontResetEquipBomb", 1);
		}
	}

	/// <summary>
	/// Linear search by GameObject name; returns null when no slot matches.
	/// </summary>
	private ShopSlot GetShopSlot(string strName)
	{
		for(int i=0; i<_ShopSlots.Length; i++)
		{
			if(_ShopSlots[i].gameObject.name == strName)
				return _ShopSlots[i];
		}
		return null;
	}
	
	/// <summary>
	/// Unsubscribes, hides the dialog, tells listeners the shop was left for the stage, then fades
	/// back in.
	/// </summary>
	private void EvEndFadingOutToSelectorStage()
	{
       FadeScreen.EventEndShowing -= EvEndFadingOutToSelectorStage;
		Visible = false;
		FireEventEndHidingToStage();
		TSingleton<FadeScreen>.singleton.Visible = false;
	}

	/// <summary>
	/// Cached in Start and used by ShowWeaponDetails.
	/// </summary>
	protected DialogWeaponDetails m_COWeaponDetails;
	
	private void EvDialogWeaponDetailsBtnNoPressed()
	{
		_BtnNext.Visible = true;
	}

	/// <summary>
	/// The next button returns only when the tutorial is not enabled.
	/// </summary>
	private void EvDialogWeaponDetailsBtnResumePressed()
	{
		if(!_Tutorial.IsEnabled)
		{
			_BtnNext.Visible = true;
		}
	}
	
	/// <summary>
	/// Unlike EvEndFadingToIAPDialog, this path also raises EventEndHidingToIAPShop before showing
	/// the IAP dialog.
	/// </summary>
	private void EvEndFadingOutToIAPShop()
	{
        FadeScreen.EventEndShowing -= EvEndFadingOutToIAPShop;
		Visible = false;
		FireEventEndHidingToIAPStage();
		TSingleton<DialogManager>.singleton.ShowDialog("DialogIAP");	
		TSingleton<FadeScreen>.singleton.Visible = false;
	}

	/// <summary>
	/// Called when the details dialog confirms; "Shield" and "SingleShot" buy nothing here because
	/// their buttons never open it for purchase. Afterwards the next button returns and gamepad
	/// focus moves to the component's configured next target.
	/// </summary>
	private void EvBtnConfirmPressed(string strUpgradeName)
	{
		switch (strUpgradeName)
		{
		case "Shield":
			break;
		case "SingleShot":
			break;
		case "DoubleShot":
			UpgradeDoubleShop();
			break;
		case "Magnet":
			UpgradeMagnet();
			break;
		case "Missile":
			UpgradeMissile();
			break;
		case "Laser":
			UpgradeLaser();
			break;
		case "EnergyShield":
			UpgradeEnergyShield();
			break;
		case "MegaBomb":
			UpgradeMegabomb();
			break;
		}
		
		_BtnNext.Visible = true;
		if(m_COSelectedDialogComponent != null)
			m_COSelectedDialogComponent.SetNextComponent(m_COSelectedDialogComponent._PadData._OnActionPerform);
	}

	/// <summary>
	/// Showing the details hides the next button, hiding restores it; listeners of
	/// EventShowWeaponDetails are told either way.
	/// </summary>
	private void ShowWeaponDetails(bool bVisible, ShopSlot coShopSlot, bool bCanBuy, int nPrice)
	{
		if (bVisible)
		{
			m_COWeaponDetails.ShowDialog(coShopSlot._WeaponDetails, coShopSlot, bCanBuy, nPrice);
			_BtnNext.Visible = false;
		}
		else 
		{
			m_COWeaponDetails.HideDialog();
			_BtnNext.Visible = true;
		}

		if(EventShowWeaponDetails != null)
		{
			EventShowWeaponDetails(bVisible);
		}
	}

	/// <summary>
	/// Plays every particle system under _FxInApp, but only while the IAP button is visible and the
	/// effect is assigned.
	/// </summary>
	private void EvBtnNotActivePressed()
	{
		if(_BtnInApp.Visible && _FxInApp)
		{
			ParticleSystem[] particles = _FxInApp.GetComponentsInChildren<ParticleSystem>();
			for(int i = 0; i < particles.Length; ++i)
			{
				particles[i].Play();
			}
		}
	}
	
	/// <summary>
	/// One-shot: unsubscribes, then announces that the opening fade has finished.
	/// </summary>
	private void EvFadeEndHiding()
	{
        FadeScreen.EventEndHiding -= EvFadeEndHiding;
        if(EventEndShowing != null) EventEndShowing();
	}
	
	/// <summary>
	/// Reverses the first three components and keeps the rest: [A,B,C,D] becomes [D], then [A,D],
	/// [B,A,D], [C,B,A,D]. With fewer than three components the list indexing throws.
	/// </summary>
	[ContextMenu("Rever")]
	public void Revert()
	{
		List<TDialogComponent> list = new List<TDialogComponent>(_Components);
		
		TDialogComponent item0 = list[0];
		TDialogComponent item1 = list[1];
		TDialogComponent item2 = list[2];
		list.RemoveAt(0);list.RemoveAt(0);list.RemoveAt(0);
		list.Insert(0, item0);
		list.Insert(0, item1);
		list.Insert(0, item2);
		_Components = list.ToArray();
	}
	
	/// <summary>
	/// Editor helper that copies the active colours from the scene's "DialogGamePanel" fire-rate
	/// slots; nothing changes if that object or component is absent.
	/// </summary>
	[ContextMenu("Init Quads Color")]
	public void InitQuadsColor()
	{
		GameObject gameGO = GameObject.Find("DialogGamePanel");
		if(gameGO)
		{
			DialogGamePanel gameDialog = gameGO.GetComponent<DialogGamePanel>();
			if(gameDialog)
			{
				_ColorQuadActive = new Color[gameDialog._FireRateSlots.Length];
				for(int i=0; i<gameDialog._FireRateSlots.Length; i++)
					_ColorQuadActive[i] = gameDialog._FireRateSlots[i]._ColorActive;
			}
		}
	}
	
	/// <summary>
	/// Editor helper: for each slot with a BlinkRenderer, collects renderers under its "equip"
	/// child (inactive ones included) and uses the first one's parent as the blink root.
	/// </summary>
	[ContextMenu("Init Blink")]
	public void InitBlink()
	{
		for(int i=0; i<_ShopSlots.Length; i++)
		{
			_ShopSlots[i]._AnimEquip = _ShopSlots[i].GetComponent<BlinkRenderer>();
			if(_ShopSlots[i]._AnimEquip)
			{
				_ShopSlots[i]._AnimEquip._Renderer = _ShopSlots[i].transform.FindChild("equip").gameObject.GetComponentsInChildren<Renderer>(true);
				_ShopSlots[i]._AnimEquip._Root = _ShopSlots[i]._AnimEquip._Renderer[0].transform.parent.gameObject;
			}
		}
	}
	
	/// <summary>
	/// Editor helper that copies four equip and upgrade colours from the slot at index 3, which
	/// ESlotsType maps to LASER, onto every slot.
	/// </summary>
	[ContextMenu("Init Colors")]
	public void InitColors()
	{
		for (int i = 0; i < _ShopSlots.Length; i++)
		{
			_ShopSlots[i]._ColorItemEquipActive = _ShopSlots[3]._ColorItemEquipActive;
			_ShopSlots[i]._ColorItemEquipNotActive = _ShopSlots[3]._ColorItemEquipNotActive;
			_ShopSlots[i]._ColorItemUpgradeActive = _ShopSlots[3]._ColorItemUpgradeActive;
			_ShopSlots[i]._ColorItemUpgradeNotActive = _ShopSlots[3]._ColorItemUpgradeNotActive;
		}
	}
}
