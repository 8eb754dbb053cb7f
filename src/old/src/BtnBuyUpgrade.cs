using System;
using UnityEngine;

/// <summary>
/// Clase para el botón de una mejora/equipo de la tienda
/// </summary>
public class BtnBuyUpgrade : MovingMenuButton
{
	[System.Serializable]
	public class UpgradeSlot
	{
		public enum EState
		{
			HIDE,
			OFF,
			ON,
			MAX,
			JUST_BOUGHT
		}

		public Renderer		_Renderer;
		public DialogInOut	_InOut;
		public GameObject	_Root;

		public GameObject	_PrFxUpgradeBought;

		public bool EnableFxBought
		{
			set
			{
				// Si está activado
				if ( value == true )
				{
					// Y no está instanciado el FX y tenemos definido el prefab
					if ( m_COFxUpgradeBought == null && _PrFxUpgradeBought != null )
					{
						// Lo instanciamos
						GameObject poFxBought = GameObject.Instantiate( _PrFxUpgradeBought ) as GameObject;
						poFxBought.transform.SetParent( _Root.transform, false );
						// Guardamos el componente
						m_COFxUpgradeBought = poFxBought.GetComponentInChildren<ParticleSystem>();
					}

					// Si está instanciado el FX lo activamos
					if ( m_COFxUpgradeBought != null )
					{
						m_COFxUpgradeBought.Play();
					}
				}
				// En el caso de que esté instanciado
				else if ( m_COFxUpgradeBought != null )
				{
					// Lo desactivamos
					m_COFxUpgradeBought.Stop();
				}
			}
		}

		private EState m_eCurrentState = EState.HIDE;

		private ParticleSystem m_COFxUpgradeBought;

		public void SetState( EState eState, Color vColor )
		{
			m_eCurrentState = eState;

			switch ( eState )
			{
				case EState.HIDE:	SetStateHide( vColor );			break;
				case EState.OFF:	SetStateOff( vColor );			break;
				case EState.ON:		SetStateOn( vColor );			break;
				case EState.JUST_BOUGHT:	SetStateJustBought( vColor );break;
				case EState.MAX:	SetStateMax( vColor );			break;
			}
		}

		public void SetVisible( bool bVisible )
		{
			// Si no está escondido
			if ( m_eCurrentState != EState.HIDE )
			{
				// Y tenemos un fade
				if ( _InOut != null )
				{
					_InOut.SetVisible( bVisible );
				}
				// Sino lo activamos/desactivamos de manera normal
				else
				{
					_Root.SetActive( bVisible );
				}
			}
		}

		public bool Visible
		{
			get
			{
				if ( _InOut != null )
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
				if ( _InOut != null )
				{
					_InOut.Visible = value;
				}
				else
				{
					_Root.SetActive( value );
				}
			}
		}

		private void SetStateHide( Color vColor )
		{
			_Renderer.material.SetColorKeepAlpha( vColor );

			if ( _InOut != null )
			{
				_InOut.Visible = false;
			}
			else
			{
				_Root.SetActive( false );
			}
		}

		private void SetStateOff( Color vColor )
		{
			_Renderer.material.SetColorKeepAlpha( vColor );

			if ( _InOut != null )
			{
				_InOut.Visible = true;
			}
			else
			{
				_Root.SetActive( true );
			}
		}

		private void SetStateOn( Color vColor )
		{
			_Renderer.material.SetColorKeepAlpha( vColor );

			if ( _InOut != null )
			{
				_InOut.Visible = true;
			}
			else
			{
				_Root.SetActive( true );
			}
		}

		private void SetStateMax( Color vColor )
		{
			_Renderer.material.SetColorKeepAlpha( vColor );

			if ( _InOut != null )
			{
				_InOut.Visible = true;
			}
			else
			{
				_Root.SetActive( true );
			}
		}

		private void SetStateJustBought( Color vColor )
		{
			_Renderer.material.SetColorKeepAlpha( vColor );
			
			if ( _InOut != null )
			{
				_InOut.Visible = true;
			}
			else
			{
				_Root.SetActive( true );
			}
		}
	}

	public enum EState
	{
		EQUIP_CANT,
		EQUIP_CAN,
		ACTIVE_CAN,
		ACTIVE_CANT,
		MAX
	}

	/***********/
	/* ATTRIBS */
	/***********/
	public UpgradeData		_UpgradeData;

	public TextMesh			_Name;
	public UpgradeStatesColor _NameStatesColor;
	public Renderer			_Bgr;
	public UpgradeStatesColor _BgrStatesColor;

	public GEShipEquipment	_ShipEquipment;
	public UpgradeShopDetails _UpgradeDetails;

	public AudioSource		_SfxEquip;
	public AudioSource		_SfxBuy;

	public DialogMoveFromTo _BarSelectMover;

	public TextMesh			_BtnConfirm;
	public GameObject		_BtnConfirmRoot;

	public AlignConsoleButtons	_AlignButtons;

	
	public UpgradeSlot[]	_UpgradeSlots;

	public Color _ColorUpgradeSlotOn		= Color.white;
	public Color _ColorUpgradeSlotOff		= Color.white;
	public Color _ColorUpgradeSlotSelectedOn= Color.white;
	public Color _ColorUpgradeSlotJustBought= Color.white;
	public Color _ColorUpgradeSlotMax		= Color.white;
	public Color _ColorUpgradeSlotSelectedMax = Color.white;

	private bool			m_bIsSelected;

	private int				m_nUpgradeLevel = -1;

	private int				m_nMaxUpgradeLevel = 10;

	/// <summary>
	/// Si este botón está seleccionado o no
	/// </summary>
	public override bool IsSelected
	{
		get { return m_bIsSelected; }
		set { SetSelected( value ); }
	}

	/// <summary>
	/// El nivel de la mejora que muestra este botón
	/// </summary>
	public int UpgradeLevel
	{
		get { return m_nUpgradeLevel; }
	}

	public int MaxUpgradeLevel
	{
		get { return m_nMaxUpgradeLevel; }
	}

	private EState			m_eState;
	public EState State
	{
		get { return m_eState; }
		private set { m_eState = value; }
	}

	/// <summary>
	/// Inicialización
	/// </summary>
	public void Init( int nUpgradeLevel, int nMaxUpgradeLevel, int nCurrentNumStars )
	{
		// Nos aseguramos que el upgrade level no es mayor que el de este botón
		m_nMaxUpgradeLevel = Mathf.Clamp( nMaxUpgradeLevel, 1, _UpgradeSlots.Length );
		m_nUpgradeLevel = Mathf.Clamp( nUpgradeLevel, -1, _UpgradeSlots.Length );

		// Inicializamos el fx de comprado
		for ( int i = 0; i < _UpgradeSlots.Length; i++ )
		{
			_UpgradeSlots[i].EnableFxBought = false;
		}

		// Si el upgrade level es -1 significa que es equip
		if ( m_nUpgradeLevel == -1 )
		{
			// Si tenemos suficientes estrellas lo ponemos auy guay
			if ( _UpgradeData.GetUpgradePrice( m_nUpgradeLevel ) <= nCurrentNumStars )
			{
				InitEquipCanBuy();
			}
			// Sino lo dejamos tocho
			else
			{
				InitEquipCantBuy();
			}
		}
		// Upgrade
		else if ( m_nUpgradeLevel < nMaxUpgradeLevel )
		{
			// Si tenemos suficientes estrellas lo ponemos auy guay
			if ( _UpgradeData.GetUpgradePrice( m_nUpgradeLevel ) <= nCurrentNumStars )
			{
				InitActiveCanBuy();
			}
			// Sino lo dejamos tocho
			else
			{
				InitActiveCantBuy();
			}
		}
		// El caso de que sea el nivel máximo
		else
		{
			InitMaxNumUpgrades();
		}

		_ShipEquipment.SetSelected( m_bIsSelected, State );
	}


	/// <summary>
	/// Refrescar el estado del botón con las stars que tenemos ahora mismo
	/// </summary>
	public void Refresh( int nUpgradeLevel, int nMaxUpgradeLevel, int nCurrentNumStars )
	{
		// Nos aseguramos que el upgrade level no es mayor que el de este botón
		m_nMaxUpgradeLevel = Mathf.Clamp( nMaxUpgradeLevel, 1, _UpgradeSlots.Length );
		m_nUpgradeLevel = Mathf.Clamp( nUpgradeLevel, -1, _UpgradeSlots.Length );

		// Si el upgrade level es -1 significa que es equip
		if ( m_nUpgradeLevel == -1 )
		{
			// Si tenemos suficientes estrellas lo ponemos auy guay
			if ( _UpgradeData.GetUpgradePrice( m_nUpgradeLevel ) <= nCurrentNumStars )
			{
				InitEquipCanBuy();
			}
			// Sino lo dejamos tocho
			else
			{
				InitEquipCantBuy();
			}
		}
		// Upgrade
		else if ( m_nUpgradeLevel < nMaxUpgradeLevel )
		{
			// Si tenemos suficientes estrellas lo ponemos auy guay
			if ( _UpgradeData.GetUpgradePrice( m_nUpgradeLevel ) <= nCurrentNumStars )
			{
				InitActiveCanBuy();
			}
			// Sino lo dejamos tocho
			else
			{
				InitActiveCantBuy();
			}
		}
		// El caso de que sea el nivel máximo
		else
		{
			InitMaxNumUpgrades();
		}

		if ( m_bIsSelected )
		{
			_BtnConfirm.text = m_nUpgradeLevel >= 0 ? TSingleton<LocalizationManager>.singleton.GetText("ID_M_058") : TSingleton<LocalizationManager>.singleton.GetText("ID_M_059");
			
			BtnConfirmVisible = State == EState.ACTIVE_CAN || State == EState.EQUIP_CAN;
		}

		if ( _ShipEquipment != null )
		{
			_ShipEquipment.SetSelected( m_bIsSelected, State );
		}
	}

	/// <summary>
	/// Carga la interfaz de arma para equiparlo y podría comprase
	/// </summary>
	private void InitEquipCanBuy()
	{
		// Guardamos el nuevo estado
		State = EState.EQUIP_CAN;

		// Escondemos los upgrade slots
		for ( int i = 0; i < _UpgradeSlots.Length; i++ )
		{
			_UpgradeSlots[i].SetState( UpgradeSlot.EState.HIDE, _ColorUpgradeSlotOff );
		}

		// Inicializamos los colores ppio
		InitColorForEquipCanBuy();
	}

	/// <summary>
	/// Cambia el color de los botones 
	/// </summary>
	private void InitColorForEquipCanBuy()
	{
		// Cambiamos el color del nombre
		_Name.color = m_bIsSelected ? _NameStatesColor._ColorCanEquipSelected : _NameStatesColor._ColorCanEquipNotSelected;

		// Cambiamos el color del botón
		_Bgr.material.SetColorKeepAlpha( m_bIsSelected ? _BgrStatesColor._ColorCanEquipSelected : _BgrStatesColor._ColorCanEquipNotSelected );
	}

	/// <summary>
	/// Carga la interfaz de arma para equiparlo y NO podría comprase
	/// </summary>
	private void InitEquipCantBuy()
	{
		// Guardamos el nuevo estado
		State = EState.EQUIP_CANT;

		// Escondemos los upgrade slots
		for ( int i = 0; i < _UpgradeSlots.Length; i++ )
		{
			_UpgradeSlots[i].SetState( UpgradeSlot.EState.HIDE, _ColorUpgradeSlotOff );
		}

		// Inicializamos los colores ppio
		InitColorForEquipCantBuy();
	}

	/// <summary>
	/// Cambia el color de los botones 
	/// </summary>
	private void InitColorForEquipCantBuy()
	{
		// Cambiamos el color del nombre
		_Name.color = m_bIsSelected ? _NameStatesColor._ColorCantEquipSelected : _NameStatesColor._ColorCantEquipNotSelected;

		// Cambiamos el color del botón
		_Bgr.material.SetColorKeepAlpha( m_bIsSelected ? _BgrStatesColor._ColorCantEquipSelected : _BgrStatesColor._ColorCantEquipNotSelected );
	}

	/// <summary>
	/// Carga la interfaz de arma equipada y que se puede comprar
	/// </summary>
	private void InitActiveCanBuy()
	{
		// Guardamos el nuevo estado
		State = EState.ACTIVE_CAN;


		// Mostramos los upgrade slots
		for ( int i = 0; i < _UpgradeSlots.Length; i++ )
		{
			_UpgradeSlots[i].SetState( i < m_nUpgradeLevel ? UpgradeSlot.EState.OFF:UpgradeSlot.EState.ON,
				i < m_nUpgradeLevel ? !m_bIsSelected ? _ColorUpgradeSlotOn : _ColorUpgradeSlotSelectedOn : _ColorUpgradeSlotOff );
		}


		// Inicializamos los colores ppio
		InitColorForActiveCanBuy();
	}

	/// <summary>
	/// Cambia el color de los botones
	/// </summary>
	private void InitColorForActiveCanBuy()
	{
		// Cambiamos el color del nombre
		_Name.color = m_bIsSelected ? _NameStatesColor._ColorAvailableSelected : _NameStatesColor._ColorAvailableNotSelected;

		// Cambiamos el color del botón
		_Bgr.material.SetColorKeepAlpha( m_bIsSelected ? _BgrStatesColor._ColorAvailableSelected : _BgrStatesColor._ColorAvailableNotSelected );
	}

	/// <summary>
	/// Carga la interfaz de arma equipada y que NO se puede comprar
	/// </summary>
	private void InitActiveCantBuy()
	{
		// Guardamos el nuevo estado
		State = EState.ACTIVE_CANT;

		// Mostramos los upgrade slots
		for ( int i = 0; i < _UpgradeSlots.Length; i++ )
		{
			_UpgradeSlots[i].SetState( i < m_nUpgradeLevel? UpgradeSlot.EState.OFF:UpgradeSlot.EState.ON,
				i < m_nUpgradeLevel ? !m_bIsSelected ? _BgrStatesColor._ColorUnavailableNotSelected : _BgrStatesColor._ColorUnavailableSelected : _ColorUpgradeSlotOff );
		}

		// Inicializamos los colores ppio
		InitColorForActiveCantBuy();
	}

	/// <summary>
	/// Cambia el color de los botones
	/// </summary>
	private void InitColorForActiveCantBuy()
	{
		// Cambiamos el color del nombre
		_Name.color = m_bIsSelected ? _NameStatesColor._ColorUnavailableSelected : _NameStatesColor._ColorUnavailableNotSelected;

		// Cambiamos el color del botón
		_Bgr.material.SetColorKeepAlpha( m_bIsSelected ? _BgrStatesColor._ColorUnavailableSelected : _BgrStatesColor._ColorUnavailableNotSelected );
	}

	/// <summary>
	/// Número máximo de mejoras a comprar para lo que sea
	/// </summary>
	private void InitMaxNumUpgrades()
	{
		// Guardamos el nuevo estado
		State = EState.MAX;

		// Mostramos los upgrade slots
		for ( int i = 0; i < _UpgradeSlots.Length; i++ )
		{
			_UpgradeSlots[i].SetState( UpgradeSlot.EState.ON, m_bIsSelected ? _ColorUpgradeSlotSelectedMax : _ColorUpgradeSlotMax );
		}

		// Inicializamos los colores ppio
		InitColorForMaxNumUpgrades();
	}

	/// <summary>
	/// Cambia el color de los botones
	/// </summary>
	private void InitColorForMaxNumUpgrades()
	{
		// Cambiamos el color del nombre
		_Name.color = m_bIsSelected ? _NameStatesColor._ColorMaxSelected : _NameStatesColor._ColorMaxNotSelected;

		// Cambiamos el color del botón
		_Bgr.material.SetColorKeepAlpha( m_bIsSelected ? _BgrStatesColor._ColorMaxSelected : _BgrStatesColor._ColorMaxNotSelected );
	}

	/// <summary>
	/// Ponemos los slots que están pintados
	/// </summary>
	public void SetUpgradeSlotsVisible( bool bVisible )
	{
		// Le decimos a cada slot si está visible o no
		for ( int i = 0; i < _UpgradeSlots.Length; i++ )
		{
			_UpgradeSlots[i].SetVisible( bVisible );
		}
	}

	/// <summary>
	/// Bloqueo y desbloqueo de las barritas(upgrade slots)
	/// </summary>
	private void ShowUpgradeSlots( bool bVisible )
	{
		// Le decimos a cada slot si está visible o no
		for ( int i = 0; i < _UpgradeSlots.Length; i++ )
		{
			_UpgradeSlots[i].Visible = bVisible;
		}
	}

	/// <summary>
	/// Cambiar entrdee select/unselect
	/// </summary>
	private void SetSelected( bool bSelected )
	{
		m_bIsSelected = bSelected;

		switch ( State )
		{
			case EState.EQUIP_CANT:
			{
				ShowUpgradeSlots( false );
				InitColorForEquipCantBuy();
				break;
			}
			case EState.EQUIP_CAN:
			{
				ShowUpgradeSlots( false );
				InitColorForEquipCanBuy();
				break;
			}
			case EState.ACTIVE_CAN:
			{
				ShowUpgradeSlots( true );
				InitActiveCanBuy();
				break;
			}
			case EState.ACTIVE_CANT:
			{
				ShowUpgradeSlots( true );
				InitActiveCantBuy();
				break;
			}
			case EState.MAX:
			{
				ShowUpgradeSlots( true );
				InitMaxNumUpgrades();
				break;
			}
		}

		if ( _ShipEquipment != null )
		{
			_ShipEquipment.SetSelected( m_bIsSelected, State );
		}

		if ( _UpgradeDetails != null )
		{
			if ( m_bIsSelected )
			{
				_UpgradeDetails.Show( m_nUpgradeLevel );
			}
			else
			{
				_UpgradeDetails.Hide();
			}
		}

		// Si estamos seleccionando
		if ( m_bIsSelected )
		{
			_BtnConfirm.text = m_nUpgradeLevel >= 0 ? TSingleton<LocalizationManager>.singleton.GetText("ID_M_058") : TSingleton<LocalizationManager>.singleton.GetText("ID_M_059");
			
			BtnConfirmVisible = State == EState.ACTIVE_CAN || State == EState.EQUIP_CAN;
		}
	}

	public override void SetWidth( float fPercent )
	{
		base.SetWidth( fPercent );

		_BarSelectMover.SetPosNow( fPercent );
	}

	public bool BtnConfirmVisible
	{
		set
		{
			_BtnConfirmRoot.SetActive( value );

			if ( value )
			{
				_AlignButtons.Align();
			}
		}
	}
	
	public bool IsMaxUpgrade
	{
		get { return m_nUpgradeLevel == m_nMaxUpgradeLevel; }
	}

	public bool GetCanBuy( int nCurrentNumStars )
	{
		return !IsMaxUpgrade && GetUpgradePrice() <= nCurrentNumStars;
	}

	public int GetUpgradePrice()
	{
		if ( !IsMaxUpgrade )
		{
			return _UpgradeData.GetUpgradePrice( m_nUpgradeLevel );
		}
		else
		{
			return Int32.MaxValue;
		}
	}

	public void EvBoughtUpgrade( int nUpgradeLvl )
	{
		// Actualizamos la info de la mejora
		_UpgradeDetails.Show( nUpgradeLvl );

		// Configuramos el audio
		if ( audio != null )
		{
			audio.Play();
		}

		// Sonido especial para equipos y para mejoras
		if ( nUpgradeLvl == 0 && _SfxEquip != null )
		{
			_SfxEquip.Play();
		}
		if ( nUpgradeLvl > 0 && _SfxBuy != null )
		{
			_SfxBuy.Play();
		}


		// Mostramos el fx en la nueva mejora y desactivamos la anterior
		if ( nUpgradeLvl > 0 )
		{
			_UpgradeSlots[nUpgradeLvl-1].EnableFxBought = true;

			// Desactivamos el anterior fx
			if ( nUpgradeLvl > 1 )
			{
				_UpgradeSlots[nUpgradeLvl-2].EnableFxBought = false;
			}
		}

		// Lanzamos la ráfaga de partículas
		_ShipEquipment.PlayFXBought();
	}
}
