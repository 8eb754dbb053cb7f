/*
 * Drives one power-up row in a purchase menu. It turns availability, owned level and star count
 * into one of four display states, then repaints the slots, name, background, price, lock icon and
 * "MAX" text to match. Init or Refresh picks the state, and each Init* method applies it, reading
 * m_bIsSelected to choose selected or unselected materials and colors. SetSelected flips the
 * selection flag, plays a transition sound and re-runs the current state's painter, so selection
 * and purchase state are always drawn together. Price queries, the confirm button and the static
 * purchase event let the surrounding menu carry out and announce a buy.
 */
using UnityEngine;

public class BtnBuyPowerUp : MovingMenuButton
{
	// Public

	// Materials
	public Material _MaterialUpgradeSlotNotSelectedOn;	public Material _MaterialUpgradeSlotNotSelectedOff;
    public Material _MaterialUpgradeSlotSelectedOn;		public Material _MaterialUpgradeSlotSelectedOff;

	/// <summary>
	/// Indexed by owned level, so the entry at the owned count is the price shown and checked for
	/// the next purchase; its length sets the max level in Init.
	/// </summary>
	public ShipEqipmentPrice _PriceData;
	
	// Price
	public TextMesh _TextPrice;			public UpgradeStatesColor _TextPriceColor;
	
	// Max
	public GameObject _TextMax;	// "MAX" text
	
	// Upgrade Name
	public TextMesh _Name;				public UpgradeStatesColor _NameStatesColor;
	
	// Bgr Color
	public Renderer _Bgr;				public UpgradeStatesColor _BgrStatesColor;
	
    public AudioSource _SfxBuy;

    public DialogMoveFromTo _BarSelectMover;

    public TextMesh _BtnConfirm;
    public GameObject _BtnConfirmRoot;
    public AlignConsoleButtons _AlignButtons;
	
	public DialogFadeInOut _ParentFadeInOut;
			
	public GameObject _IconLocked;
	
    // sfx
    public AudioClip _SfxBtnSelectedLocked;
    public AudioClip _SfxBtnSelected;
    public AudioClip _SfxBtnUnselected;
	
    /// <summary>
    /// One level pip. Its visibility goes through _InOut when that is set, otherwise it activates
    /// _Root directly.
    /// </summary>
    [System.Serializable]
    public class UpgradeSlot
    {
        public Renderer _Renderer;
        public DialogInOut _InOut;
        public GameObject _Root;

        public enum EState { HIDE, OFF, ON }
        /// <summary>
        /// Remembered so that SetVisible can leave HIDE slots hidden.
        /// </summary>
        private EState m_eCurrentState;



        /// <summary>
        /// Records the state before applying it, which SetVisible later relies on.
        /// </summary>
        public void SetState(EState eState, Material coMaterial, DialogFadeInOut coParentFadeInOut)
        {
            m_eCurrentState = eState;
            switch (eState)
            {
                case EState.HIDE:
                    SetStateHide(coMaterial, coParentFadeInOut);
                    break;
                case EState.OFF:
                    SetStateOff(coMaterial, coParentFadeInOut);
                    break;
                case EState.ON:
                    SetStateOn(coMaterial, coParentFadeInOut);
                    break;
                default:
                    break;
            }
        }



        /// <summary>
        /// Skipped entirely for HIDE slots, so showing the whole row never reveals the pips of a
        /// locked power-up.
        /// </summary>
        public void SetVisible(bool bVisible)
        {
            if (m_eCurrentState != EState.HIDE)
            {
                if (_InOut != null)
                {
                    _InOut.SetVisible(bVisible);
                }
                else
                {
                    _Root.SetActive(bVisible);
                }
            }
        }
        /// <summary>
        /// Unlike SetVisible, this ignores the slot state and forces visibility either way.
        /// </summary>
        public bool Visible
        {
            get
            {
                if (_InOut != null)
                {
                    return _InOut.Visible;
                }
                else
                {
                    return _Root.activeSelf;
                }
            }
            set
            {
                if (_InOut != null)
                {
                    _InOut.Visible = value;
                }
                else
                {
                    _Root.SetActive(value);
                }
            }
        }

        /// <summary>
        /// The material is optional here. When given, it is applied and its alpha is passed to the
        /// parent fade as this renderer's maximum.
        /// </summary>
        private void SetStateHide(Material coMaterial, DialogFadeInOut coParentFadeInOut)
        {
            if (coMaterial != null)
            {
                _Renderer.material = coMaterial;
                coParentFadeInOut.SetMaxAlpha(_Renderer, coMaterial.color.a);
            }

            if (_InOut != null)
            {
                _InOut.Visible = false;
            }
            else
            {
                _Root.SetActive(false);
            }
        }
        /// <summary>
        /// Shows an empty pip; a material is required because its color alpha is read.
        /// </summary>
        private void SetStateOff(Material coMaterial, DialogFadeInOut coParentFadeInOut)
        {
            _Renderer.material = coMaterial;
            coParentFadeInOut.SetMaxAlpha(_Renderer, coMaterial.color.a);

            if (_InOut != null)
            {
                _InOut.Visible = true;
            }
            else
            {
                _Root.SetActive(true);
            }
        }
        /// <summary>
        /// Same steps as SetStateOff; the ON/OFF difference lies only in the material the caller
        /// picks.
        /// </summary>
        private void SetStateOn(Material coMaterial, DialogFadeInOut coParentFadeInOut)
        {
            _Renderer.material = coMaterial;
            coParentFadeInOut.SetMaxAlpha(_Renderer, coMaterial.color.a);

            if (_InOut != null)
            {
                _InOut.Visible = true;
            }
            else
            {
                _Root.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Each entry is one drawable level, and the array length caps the max level in Init.
    /// </summary>
    public UpgradeSlot[] _UpgradeSlots;
	

    private bool m_bIsSelected = false;

    public enum EState { EQUIP_CANT, ACTIVE_CAN, ACTIVE_CANT, MAX }
    private EState m_eState = EState.EQUIP_CANT;

    /// <summary>
    /// Holds -1 until Init or Refresh sets a level.
    /// </summary>
    private int m_nCurrentNumPowerUps = -1;
    private int m_nMaxNumPowerUps = 10;

    /// <summary>
    /// Static and initialised with an empty delegate, so every button's purchase reaches one shared
    /// listener list and raising it with no subscribers does not throw.
    /// </summary>
    public static event System.Action<string> EventBoughtPowerUp = delegate { };
    public event System.Action<bool> EventSelected = delegate { };



    /// <summary>
    /// Only the locked EQUIP_CANT state counts as unavailable; MAX still counts as available.
    /// </summary>
    public bool IsAvailable
    {
        get { return m_eState != EState.EQUIP_CANT; }
    }

    public override bool IsSelected
    {
        get
        {
            return m_bIsSelected;
        }
        set
        {
            SetSelected(value);
        }
    }

    public int CurrentNumPowerUps
	{
		get { return m_nCurrentNumPowerUps; }
	}

	public int MaxNumPowerUps
	{
		get { return m_nMaxNumPowerUps; }
	}

    public EState State
    {
        get { return m_eState; }
        private set { m_eState = value; }
    }



    /// <summary>
    /// Derives the max level from the price table length. Example: with a 3-entry price table, a
    /// level of 5 clamps to 3, which equals the max and yields MAX.
    /// </summary>
    public void Init(bool bIsAvailable, int nCurrNumPowerUps, int nCurrentNumStars)
	{
		nCurrNumPowerUps = Mathf.Clamp(nCurrNumPowerUps, 0, _PriceData._LvlUpgradePrice.Length);
		Init(bIsAvailable, nCurrNumPowerUps, _PriceData._LvlUpgradePrice.Length, nCurrentNumStars);
	}
	
	private void Init(bool bIsAvailable, int nCurrNumPowerUps, int nMaxNumPowerUps, int nCurrentNumStars)
	{
		// The max is further limited to the slots that exist and is at least 1; with 3 prices and
		// 5 slots it stays 3.
		m_nMaxNumPowerUps = Mathf.Clamp(nMaxNumPowerUps, 1, _UpgradeSlots.Length);
		m_nCurrentNumPowerUps = Mathf.Clamp(nCurrNumPowerUps, -1, _UpgradeSlots.Length);

		// Availability wins over level: an unavailable power-up is locked whatever level it owns.
		if (!bIsAvailable)
		{
			InitEquipCantBuy();
		}
		else if (m_nCurrentNumPowerUps < nMaxNumPowerUps)
		{
			// Compares the price of the next level (index equal to the owned count) with the
			// stars; an equal amount counts as affordable.
			if (_PriceData[m_nCurrentNumPowerUps] <= nCurrentNumStars)
			{
				InitActiveCanBuy();
			}
			else
			{
				InitActiveCantBuy();
			}
		}
		else
		{
			InitMaxNumUpgrades();
		}
	}
	
	/// <summary>
	/// Re-evaluates the state using the max fixed by Init. Example: max 3, level 2, price[2] of 40
	/// and 40 stars gives ACTIVE_CAN.
	/// </summary>
	public void Refresh(bool bAvailable, int nCurrentNumPowerUps, int nCurrentNumStars)
	{
		// Clamped to 0 through max, so a level above max becomes max and ends in MAX.
		m_nCurrentNumPowerUps = Mathf.Clamp(nCurrentNumPowerUps, 0, m_nMaxNumPowerUps);
        
		if (!bAvailable)
		{
			InitEquipCantBuy();
		}
		else if (m_nCurrentNumPowerUps < m_nMaxNumPowerUps)
		{
            if (_PriceData._LvlUpgradePrice[m_nCurrentNumPowerUps] <= nCurrentNumStars)
			{
				InitActiveCanBuy();
			}
			else
			{
				InitActiveCantBuy();
			}
		}
		else
		{
            InitMaxNumUpgrades();
		}

        // The confirm button is only managed while selected; an unselected row leaves it as it
        // was.
        if (m_bIsSelected)
        {
            BtnConfirmVisible = (State == EState.ACTIVE_CAN);
        }
	}
	
	private void InitEquipCantBuy()
	{
		State = EState.EQUIP_CANT;

        // Every slot is hidden and marked HIDE, so later SetVisible calls keep them hidden.
        for (int a = 0; a < _UpgradeSlots.Length; a++)
        {
            _UpgradeSlots[a].SetState(UpgradeSlot.EState.HIDE, _MaterialUpgradeSlotNotSelectedOff, _ParentFadeInOut);
        }

        InitColorForEquipCantBuy();
		
		// The price is hidden and the lock shown; no price is looked up in this state.
		_TextPrice.transform.gameObject.SetActive(false);
		
		_IconLocked.SetActive(true);
	}

    /// <summary>
    /// Each InitColor* method follows the same pattern: name color, background color, then the
    /// background alpha is passed to the parent fade again, since the new color may change it.
    /// </summary>
    private void InitColorForEquipCantBuy()
    {
        _Name.color = (m_bIsSelected ? _NameStatesColor._ColorCantEquipSelected : _NameStatesColor._ColorCantEquipNotSelected);
        _Bgr.material.SetColor(m_bIsSelected ? _BgrStatesColor._ColorCantEquipSelected : _BgrStatesColor._ColorCantEquipNotSelected);
        _ParentFadeInOut.SetMaxAlpha(_Bgr, _Bgr.material.color.a);
    }
	
	private void InitActiveCanBuy()
	{
		State = EState.ACTIVE_CAN;

        for (int a = 0; a < _UpgradeSlots.Length; a++)
        {
            // Slots below the owned count are filled. Example: level 2, unselected: slots 0 and 1
            // get NotSelectedOn, and every later slot gets NotSelectedOff, including any slot past
            // the max.
            _UpgradeSlots[a].SetState((a < m_nCurrentNumPowerUps) ? UpgradeSlot.EState.ON : UpgradeSlot.EState.OFF,
                                            (a < m_nCurrentNumPowerUps) ? ((!m_bIsSelected) ? _MaterialUpgradeSlotNotSelectedOn : _MaterialUpgradeSlotSelectedOn) : ((!m_bIsSelected) ? _MaterialUpgradeSlotNotSelectedOff : _MaterialUpgradeSlotSelectedOff),
                                            _ParentFadeInOut);
        }

        InitColorForActiveCanBuy();
		_TextPrice.transform.gameObject.SetActive(true);
		_IconLocked.SetActive(false);
				
		// Shows the price of the next level, not of the current one.
		_TextPrice.text = _PriceData._LvlUpgradePrice[m_nCurrentNumPowerUps].ToString();
		
		_TextMax.SetActive(false);
	}

    private void InitColorForActiveCanBuy()
    {
        _Name.color = (m_bIsSelected ? _NameStatesColor._ColorAvailableSelected : _NameStatesColor._ColorAvailableNotSelected);
        _Bgr.material.SetColor(m_bIsSelected ? _BgrStatesColor._ColorAvailableSelected : _BgrStatesColor._ColorAvailableNotSelected);
        _ParentFadeInOut.SetMaxAlpha(_Bgr, _Bgr.material.color.a);

        _TextPrice.color = m_bIsSelected ? _TextPriceColor._ColorAvailableSelected : _TextPriceColor._ColorAvailableNotSelected;
        // The price text's first child has its own material, kept in the same color as the text.
        _TextPrice.transform.GetChild(0).renderer.material.color = _TextPrice.color;
    }
	
	/// <summary>
	/// Drawn like ACTIVE_CAN, differing only in the colors from InitColorForActiveCantBuy.
	/// </summary>
	private void InitActiveCantBuy()
	{
		State = EState.ACTIVE_CANT;

        for (int a = 0; a < _UpgradeSlots.Length; a++)
        {
            _UpgradeSlots[a].SetState((a < m_nCurrentNumPowerUps) ? UpgradeSlot.EState.ON : UpgradeSlot.EState.OFF,
                                                                        (a < m_nCurrentNumPowerUps) ? ((!m_bIsSelected) ? _MaterialUpgradeSlotNotSelectedOn : _MaterialUpgradeSlotSelectedOn) : ((!m_bIsSelected) ? _MaterialUpgradeSlotNotSelectedOff : _MaterialUpgradeSlotSelectedOff),
                                                                        _ParentFadeInOut);
        }
		
		InitColorForActiveCantBuy();
		_TextPrice.transform.gameObject.SetActive(true);
		_IconLocked.SetActive(false);
		
		_TextPrice.text = _PriceData._LvlUpgradePrice[m_nCurrentNumPowerUps].ToString();
		
		_TextMax.SetActive(false);
	}

    private void InitColorForActiveCantBuy()
    {
        _Name.color = (m_bIsSelected ? _NameStatesColor._ColorUnavailableSelected : _NameStatesColor._ColorUnavailableNotSelected);
        _Bgr.material.SetColor(m_bIsSelected ? _BgrStatesColor._ColorUnavailableSelected : _BgrStatesColor._ColorUnavailableNotSelected);
        _ParentFadeInOut.SetMaxAlpha(_Bgr, _Bgr.material.color.a);

        _TextPrice.color = (m_bIsSelected ? _TextPriceColor._ColorUnavailableSelected : _TextPriceColor._ColorUnavailableNotSelected);
        _TextPrice.transform.GetChild(0).renderer.material.color = _TextPrice.color;
    }
	
	/// <summary>
	/// Every slot is filled regardless of the max, and the "MAX" text replaces the price.
	/// </summary>
	private void InitMaxNumUpgrades()
	{
		State = EState.MAX;
		
		for (int a = 0; a < _UpgradeSlots.Length; a++)
        {
			_UpgradeSlots[a].SetState(UpgradeSlot.EState.ON,
                                            (m_bIsSelected) ? _MaterialUpgradeSlotSelectedOn : _MaterialUpgradeSlotNotSelectedOn,
											_ParentFadeInOut);
		}
		
        InitColorForMaxNumUpgrades();
		_IconLocked.SetActive(false);
		
		_TextPrice.transform.gameObject.SetActive(false);
		_TextMax.SetActive(true);
	}

    private void InitColorForMaxNumUpgrades()
    {
        _Name.color = (m_bIsSelected ? _NameStatesColor._ColorMaxSelected : _NameStatesColor._ColorMaxNotSelected);
        _Bgr.material.SetColor(m_bIsSelected ? _BgrStatesColor._ColorMaxSelected : _BgrStatesColor._ColorMaxNotSelected);
        _ParentFadeInOut.SetMaxAlpha(_Bgr, _Bgr.material.color.a);
    }
	
	
	/// <summary>
	/// Honours HIDE slots, unlike ShowUpgradeSlots, which forces visibility.
	/// </summary>
	public void SetUpgradeSlotsVisible(bool bVisible)
	{
		for (int a = 0; a < _UpgradeSlots.Length; a++)
		{
			_UpgradeSlots[a].SetVisible(bVisible);
		}
	}

    private void ShowUpgradeSlots(bool bVisible)
    {
        for (int a = 0; a < _UpgradeSlots.Length; a++)
        {
            _UpgradeSlots[a].Visible = bVisible;
        }
    }
	
	/// <summary>
	/// Sounds play only on a real change of selection, through this object's own AudioSource.
	/// EventSelected is raised on every call.
	/// </summary>
	private void SetSelected(bool bSelected)
	{
		if (m_bIsSelected && !bSelected)
        {
			if (_SfxBtnUnselected != null)
			{
		        audio.clip = _SfxBtnUnselected;
		        audio.Play();
			}
        }
        else if (!m_bIsSelected && bSelected)
        {
			if (_SfxBtnSelected != null)
			{
		        audio.clip = _SfxBtnSelected;
		        audio.Play();
			}
        }
	
		// Stored before repainting so that the Init* methods pick the selected or unselected
		// materials and colors.
		m_bIsSelected = bSelected;

        // Re-running the state's painter redraws everything with the new selection. The EQUIP_CANT
        // case only recolors, because its slots and lock icon were already set.
        switch (State)
        {
            case EState.EQUIP_CANT:
                // Forced hidden through Visible, which bypasses the HIDE guard in SetVisible.
                ShowUpgradeSlots(false);
                InitColorForEquipCantBuy();
                break;
            case EState.ACTIVE_CAN:
                ShowUpgradeSlots(true);
                InitActiveCanBuy();
                break;
            case EState.ACTIVE_CANT:
                ShowUpgradeSlots(true);
                InitActiveCantBuy();
                break;
            case EState.MAX:
                ShowUpgradeSlots(true);
                InitMaxNumUpgrades();
                break;
            default:
                break;
        }

        // While selected, the confirm button appears only if the next level can be bought now.
        if (m_bIsSelected)
        {
            BtnConfirmVisible = (State == EState.ACTIVE_CAN);
        }
		
		EventSelected(bSelected);
	}


    /// <summary>
    /// Passes the same width percent to the selection bar mover, so the bar tracks the button.
    /// </summary>
    public override void SetWidth(float fPercent)
    {
        base.SetWidth(fPercent);
        _BarSelectMover.SetPosNow(fPercent);
    }

    /// <summary>
    /// Write-only. Showing the button also calls Align on the button row after activating it.
    /// </summary>
    public bool BtnConfirmVisible
    {
        set
        {
            _BtnConfirmRoot.SetActive(value);
            if (value)
            {
                _AlignButtons.Align();
            }
        }
    }
	
	
	/// <summary>
	/// True only when the level equals the max exactly.
	/// </summary>
	public bool IsMaxUpgrade {
		get { return m_nCurrentNumPowerUps == m_nMaxNumPowerUps; }
	}
	
	public bool GetCanBuy(int nCurrentNumStars)
    {
        return (!IsMaxUpgrade && GetBuyPrice() <= nCurrentNumStars);
	}
	
	/// <summary>
	/// Returns int.MaxValue at the max level, so no star count compares as enough.
	/// </summary>
	public int GetBuyPrice()
	{
		int nPriceUpgrade = int.MaxValue;
        if (!IsMaxUpgrade)
        {
            nPriceUpgrade = _PriceData[m_nCurrentNumPowerUps];
        }
        return nPriceUpgrade; // no upgrade, already at max level
	}
	
	/// <summary>
	/// Plays the buy sound only for levels above 0, then always raises EventBoughtPowerUp with this
	/// GameObject's name, so shared listeners learn which row was bought.
	/// </summary>
	public void EvBoughtUpgrade(int nUpgradeLvl)
	{
		if (nUpgradeLvl > 0)
		{
			if (_SfxBuy != null)
            {
				_SfxBuy.Play();
			}
		}
        
        EventBoughtPowerUp(name);
	}
}
