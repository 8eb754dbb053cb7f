/*
 * Runs the in-game HUD dialog. It listens to static events from the stage, the player, weapons,
 * bonuses and save data, and it turns touch and gamepad input into its own static events for other
 * code to handle. At its centre is a slow-motion overlay (_FadePause). EnableSlowMotion opens it,
 * and while it fades in, Update drives Time.timeScale and the audio volume from the fade progress
 * and keeps a set of power-up buttons next to the player. DisableSlowMotion closes it.
 * m_nSelectedSetBtnsPowerUp picks which PowerUpBtnsSet the slot, colour and icon helpers change. A
 * touch ID of -1 means no press is held. Handlers added in Awake, EvGotFocus and EnableSlowMotion
 * are removed in OnDestroy and EvLostFocus, and some status-icon handlers remove themselves once
 * their icon has failed.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;


public class DialogGamePanel : TDialog
{
	public TButton	_BtnNext = null;
	public TButton	_BtnPause = null;

	public GameObject	_RootCollectedStars = null;

	//touch screen =>
	public EasyJoystick		_Joystick = null;

	public TextMesh			_PornoLevel = null;

	public TextMesh			_TextNumStarsCollected = null;

	/// <summary>
	/// Fade shown next to the Next button when the collect button's animation ends
	/// (EvEndAnimBtnCollect).
	/// </summary>
	public DialogFadeInOut	_IconBtnNext = null;

	// remote control =>
	public DialogFadeInOut	_RemoteIconsFade = null;

	/// <summary>
	/// Width in GUI-camera world units that UpdateBtnsPowerUpPosition keeps between the button
	/// set's root and the screen edge. It uses the full width when the mega bomb or energy shield
	/// button shows on that side, and half of it when only the laser button does.
	/// </summary>
	public float			_BtnPowerUpWidth = 5;

	public Color			_ColorLaserNotActive;
	public Color			_ColorLaserActive;

	public Color			_ColorMegabombNotActive;

	public Color			_ColorEnergyShieldNotActive;
	public Color			_ColorEnergyShieldActive;

	public Color			_ColorCircleNotActive;
	public Color			_ColorCircleActive;
	public Color			_ColorLineNotActive;
	public Color			_ColorLineActive;

	/// <summary>
	/// The fill quad for the level points; its X size is a fraction of m_fBarInitSizeX, set in
	/// SetPornoPointsBar.
	/// </summary>
	public IDT_MeshQuad	_PornoPointsProgressBar = null;

	/// <summary>
	/// Lerp factor per second used in Update. At 10 and 60 fps, each frame closes about 10 × 0.0167
	/// ≈ 17% of the remaining gap between the current and the target percent.
	/// </summary>
	public float		_PornoPointsProgressBarSpeed = 10;
	public float		_PointsSpeed = 10;
	
	public Animation	_PornoPointsCompleted = null;

	public GameObject	_PornoBar = null;

	public IDT_MeshQuad	_TimeBombProgressBar = null;
	public GameObject	_TimeBombBar = null;
	public TextMesh		_TimeBombCounter = null;

	/// <summary>
	/// Full widths recorded once in Awake. Later sizes are computed from these, not from the quad's
	/// current size, so repeated updates never shrink the bar step by step.
	/// </summary>
	private float	m_fBarInitSizeX = 1;
	private float	m_fTimeBombBarInitSizeX = 1;

	public float	_DisableSlowMotionAfterLaserPressed = 5.5f;
	public float	_DisableSlowMotionAfterMegaBombPressed = 5.5f;
	public float	_DisableSlowMotionAfterEnergyShieldPressed = 5.5f;
	/// <summary>
	/// AudioListener volume at full overlay fade; Update lerps from 1.0 toward this value.
	/// </summary>
	public float	_SlowMotionVolume = 0.5f;

	public TextMesh	_CollectedStars = null;
	public Transform	_StarCollectedPivot = null;

	public Material	_LaserSlotNotActive = null;
	public Material	_LaserSlotActive = null;

	public Material	_EnergyShieldSlotNotActive = null;
	public Material	_EnergyShieldSlotActive = null;

	public Material	_MegaBombSlotNotActive = null;
	public Material	_MegaBombSlotActive = null;

	public DialogFadeInOut	_FadePause = null;

	public DialogFadeInOut	_FadeFirerate = null;
	/// <summary>
	/// Fire-rate level indicators. InitFireRateSlots colours the first N as active and the rest as
	/// inactive.
	/// </summary>
	public FirerateData[]	_FireRateSlots = null;

	/// <summary>
	/// Alternative placements of the power-up buttons. UpdateBtnsPowerUpOrientation selects index 0
	/// or 1, so the array needs at least two sets whenever slow motion opens.
	/// </summary>
	public PowerUpBtnsSet[] _PowerUpBtnsSet = null;

	/// <summary>
	/// Screen-fraction thresholds for choosing a button set: x and y are the left and right limits,
	/// z and w the bottom and top limits, each compared with the player's position divided by the
	/// screen size.
	/// </summary>
	public Vector4	_MinMaxWidthHeightBtnsSet = new Vector4(0.1f, 0.9f, 0.1f, 0.9f);

	bool	m_bCanShowJoystick = false; //JOYSTICK MODE
	bool	m_bCanShowSlowMotion = true;
	bool	m_bWeaponActivated = false;
	bool	m_bEnergyShieldActivated = false;
	bool	m_bLaserActivated = false;
	/// <summary>
	/// Touch that is holding the laser, or -1 for none. Gamepad presses pass -1, so they leave this
	/// at -1 and never block a later press.
	/// </summary>
	int		m_nLaserTouchID = -1;
	int		m_nEnergyShieldTouchID = -1;
	/// <summary>
	/// Time scale reached at full overlay fade. It is 0.1 for slow motion, set to 0 when the pause
	/// menu opens, and set back to 0.1 on resume.
	/// </summary>
	float	m_fPauseTimeScale = 0.1f;

	/// <summary>
	/// Index into _PowerUpBtnsSet used by the slot, colour, health and icon setters.
	/// EvBtnStartStagePressed moves it across all sets for a moment.
	/// </summary>
	int		m_nSelectedSetBtnsPowerUp = 0;

	/// <summary>
	/// Bar fill shown now and the fill it moves toward, both fractions where 1 means full. Update
	/// eases the first toward the second.
	/// </summary>
	float	m_fPPCurentPercent = 0;
	float	m_fPPDestPercent = 0;

	bool	m_bGotFocus = false;

	bool	m_bIconLaserVisible = false;
	bool	m_bIconMegaBombVisible = false;
	bool	m_bIconEnergyShieldVisible = false;
	bool	m_bRemoteIconsVisible = false;

	public GameObject	SfxCollectStars;

	public GameObject _CoinsMultiplierX2 = null;

    public AnimControl _AnimBtnCollect = null;

	/// <summary>
	/// Static events raised for other systems. The int is the touch ID (-1 for gamepad) and the
	/// Player is the ship that pressed.
	/// </summary>
	public static event Action<int, Player>	EventBtnLaserPressed;
	public static event Action<Player>		EventBtnLaserUp;
	public static event Action				EventBtnPausePressed;
	public static event Action<int, Player>	EventBtnMegaBombPressed;
	public static event Action<int, Player>	EventBtnEnergyShieldPressed;
	public static event Action<Player>		EventBtnEnergyShieldUp;
	public static event Action				EventBtnNextPressed;
	public static event Action<bool>		EventPauseFadeVisible;

	[Header("Status Icons")]
	[Space(10)]
	public GameObject	_IconsRoot = null;
	public StatusIcon	_StatusIcon70Stars;
	public StatusIcon	_StatusIconPerfectStars;
	public StatusIcon	_StatusIcon70Kills;
	public StatusIcon	_StatusIconPerfectKills;
	public StatusIcon	_StatusIconPerfectRescue;
	public StatusIcon	_StatusIconUntouch;
	public DialogFadeInOut	_StatusIconsFadeIn = null;
	/// <summary>
	/// True between EnableSlowMotion and DisableSlowMotion; both return early when it already has
	/// the state they would set.
	/// </summary>
	bool m_bSlowMotion = false;
	/// <summary>
	/// Running count of stars lost in this stage. Zero means none lost yet, which LostStars uses to
	/// fail the perfect-stars icon on the first loss.
	/// </summary>
	int m_nNumStarsLeft = 0;
	/// <summary>
	/// Running count of escaped enemies, used the same way by EvLostChain.
	/// </summary>
	int m_nNumEnemiesLeft = 0;

	[Space(10)]
	[Header("Remote Icons")]
	public GameObject	_RemoteIcons = null;
	public GameObject	_RemoteIconLaser = null;
	public GameObject	_RemoteIconMegaBomb = null;
	public GameObject	_RemoteIconEnergyShield = null;
	public Renderer[]	_RemoteIconRenderers = null;
	public TextMesh[]	_RemoteIconTextMeshes = null;

	/// <summary>
	/// Last values from EvPornoPointsChanged (x = min, y = current, z = max), kept so
	/// EvAnimPornoPointsCompletedEnded can recompute the target without a new event.
	/// </summary>
	private Vector3	m_fPPValues;

	/// <summary>
	/// Tracks whether the laser icon should show. Setting it turns the remote-control laser icon on
	/// or off and, for either value, sets the selected set's touch laser button to invisible.
	/// </summary>
	bool		IconLaserVisible
	{
		get
		{
			return m_bIconLaserVisible;
		}

		set
		{
			m_bIconLaserVisible = value;
			_RemoteIconLaser.SetActive(m_bIconLaserVisible);
			
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible = false;
		}
	}

	bool		IconMegaBombVisible
	{
		get
		{
			return m_bIconMegaBombVisible;
		}

		set
		{
			m_bIconMegaBombVisible = value;
			_RemoteIconMegaBomb.SetActive(m_bIconMegaBombVisible);

			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnMegaBomb.Visible = false;
		}
	}

	bool		IconEnergyShieldVisible
	{
		get
		{
			return m_bIconEnergyShieldVisible;
		}

		set
		{
			m_bIconEnergyShieldVisible = value;
			_RemoteIconEnergyShield.SetActive(m_bIconEnergyShieldVisible);

			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnEnergyShield.Visible = false;
		}
	}

	/// <summary>
	/// The setter ANDs the value with "stage not completed", so once the game is completed the flag
	/// reads false even after true is assigned.
	/// </summary>
	bool		CanShowSlowMotion
	{
		get
		{
			return	m_bCanShowSlowMotion;
		}

		set
		{
			m_bCanShowSlowMotion = value && !TSingleton<Stage>.singleton.isGameCompleted();
		}
	}

	static Dictionary<string, int>	ev;

	RK4			star_integrator = new RK4();
	int			star_anim_level;
	/// <summary>
	/// GUI camera cached in Start. UpdateBtnsPowerUpPosition uses it to turn screen points into GUI
	/// world positions.
	/// </summary>
	Camera		m_COGUICamera;

	/// <summary>
	/// Records the bar widths, paints every button set in its inactive colours, and subscribes to
	/// gameplay events. Which status-icon trackers are attached depends on the selected stage.
	/// </summary>
	public override void Awake()
	{
		base.Awake();

		// Must run before the first SetPornoPointsBar call in Start, because that call resizes the
		// quad this value is read from.
		m_fBarInitSizeX = _PornoPointsProgressBar._QuadSize.x;
		m_fTimeBombBarInitSizeX = _TimeBombProgressBar._QuadSize.x;
		
		// Gives each set a known inactive look before any power-up event arrives. The colour
		// setters keep each renderer's current alpha.
		for (int i = 0; i < _PowerUpBtnsSet.Length; ++i)
		{
			_PowerUpBtnsSet[i]._RendererBtnMegaBomb.material.color = _ColorMegabombNotActive;
			_PowerUpBtnsSet[i]._RendererBtnMegaBombCircle.material.color = _ColorCircleNotActive;

			SetPowerUpLaserColor(i, _ColorLaserNotActive, _ColorCircleNotActive, _ColorLineNotActive);
			SetPowerUpShieldColor(i, _ColorEnergyShieldNotActive, _ColorCircleNotActive, _ColorLineNotActive);
		}

		Stage.EventPornoPointsChanged += EvPornoPointsChanged;
		Stage.EventGameOver += EvGameOver;
		Stage.EventGameCompleted += EvGameCompleted;
		Stage.EventDelayedGameCompletedStarted += EvDelayedGameCompletedStarted;

		SaveGame.EventNumLaserChanged += EvLaserNumSlotsChanaged;
		Weapon_Laser.EventLaserStopped += EvLaserStopped;

		Weapon_MegaBomb.EventMegaBombActivated += EvMegaBombActivated;
		Player.EventEndAnimFlyIntoStage += EvEndAnimFlyIntoStage;
		Player.EventWeaponsActivated += EvWeaponsActivated;
		Player.EventFireRateChanged += EvFireRateChanged;
		Player.EventPlayerGamePadDisconnected += EvPlayerGamePadDisconnected;

		BonusMegaBomb.EventMegaBombCollected += EvCollectedMegaBomb;
		BonusEnergyShield.EventEnergyShieldCollected += EvCollectedEnergyShield;

		BonusLaser.EventLaserCollected += EvCollectedLaser;

		ShipEquipment_EnergyShield.EventDeactivated += EvEnergyShieldDeactivated;
		ShipEquipment_EnergyShield.EventActivated += EvEnergyShieldActivated;

		SaveGame.EventNumEnergyShieldChanged += EvEnergyShieldNumSlotsChanged;

		DialogEquipShip.EventStartStagePressed += EvBtnStartStagePressed;

		DialogPauseMenu.EventBtnResumePressed	+= EvDialogPauseBtnResumePressed;
		DialogPauseMenu.EventQuitStage			+= EvQuitStage;

		DialogStartCoop.EventCoopDeactivated	+= EvCoopDeactivated;

		Weapon_Laser.EventLaserReused			+= EvLaserReused;
		ShipEquipment_EnergyShield.EventShieldReused += EvEnergyShieldReused;

		CardsManager.EventStartShowingCollectedCard += EvStartShowingCollectedCard;
		CardsManager.EventShowingCollectedCardCompleted += EvShowingCollectedCardCompleted;

		TimeBomb.EventTimeUpdated += EvTimeBombUpdated;

        _AnimBtnCollect.EventEndAnimation += EvEndAnimBtnCollect;

		FinalBossSequence.EventSequenceStarted += EvSequenceStarted;
		FinalBossSequence.EventSequenceFinished += EvSequenceFinished;
		OutroSequence.EventSequenceStarted += EvSequenceStarted;
		OutroSequence.EventSequenceFinished += EvSequenceFinished;

		// Stage 5 counts lost stars and hides the kill icons, other normal stages count escaped
		// enemies and hide the star icons, and both track lost humans and hits taken. Outside
		// normal stages the icon root is hidden here.
		if (GameSettings.IsSelectedNormalStage)
		{
			if (GameSettings.SelectedStage == 5)
			{
				_StatusIcon70Kills.Visible = false;
				_StatusIconPerfectKills.Visible = false;
				Bonus.EventLost += EvLostStar;
				Enemy.onEnemyEscaped += EvEnemyStarsLost;
			}
			else
			{
				_StatusIcon70Stars.Visible = false;
				_StatusIconPerfectStars.Visible = false;
				Enemy.onEnemyEscaped += EvLostChain;
			}

			Human.EventHumanLost += EvLostHuman;
			Player.EventShipTookDamage += EvPlayerHit;
		}
		else
		{
			_IconsRoot.SetActive(false);
		}

		// The fade callbacks set the final time scale and volume once the overlay has fully
		// appeared or disappeared.
		_FadePause._EvEndHiding += EvEndHidingPause;
		_FadePause._EvEndShowing += EvEndShowingPause;
	}

	/// <summary>
	/// Removes the static subscriptions so a destroyed HUD is not called back. Removing a handler
	/// that was never added has no effect on a C# event, so the stage-dependent handlers are
	/// removed without checking which were attached.
	/// </summary>
	public override void OnDestroy()
	{
		base.OnDestroy();

		// Drops any pending retry of EvPlayerGamePadDisconnected scheduled with Invoke.
		CancelInvoke();

		Stage.EventPornoPointsChanged -= EvPornoPointsChanged;
		Stage.EventGameOver -= EvGameOver;
		Stage.EventGameCompleted -= EvGameCompleted;
		Stage.EventDelayedGameCompletedStarted -= EvDelayedGameCompletedStarted;

		SaveGame.EventNumLaserChanged -= EvLaserNumSlotsChanaged;
		Weapon_Laser.EventLaserStopped -= EvLaserStopped;

		Weapon_MegaBomb.EventMegaBombActivated -= EvMegaBombActivated;
		Player.EventEndAnimFlyIntoStage -= EvEndAnimFlyIntoStage;
		Player.EventWeaponsActivated -= EvWeaponsActivated;
		Player.EventFireRateChanged -= EvFireRateChanged;
		Player.EventHealthChanged -= EvPlayerHealthChanged;
		Player.EventPlayerGamePadDisconnected -= EvPlayerGamePadDisconnected;

		BonusMegaBomb.EventMegaBombCollected -= EvCollectedMegaBomb;
		BonusEnergyShield.EventEnergyShieldCollected -= EvCollectedEnergyShield;

		BonusLaser.EventLaserCollected -= EvCollectedLaser;

		ShipEquipment_EnergyShield.EventDeactivated -= EvEnergyShieldDeactivated;
		SaveGame.EventNumEnergyShieldChanged -= EvEnergyShieldNumSlotsChanged;
		ShipEquipment_EnergyShield.EventActivated -= EvEnergyShieldActivated;

		DialogEquipShip.EventStartStagePressed -= EvBtnStartStagePressed;

		DialogPauseMenu.EventBtnResumePressed	-= EvDialogPauseBtnResumePressed;
		DialogPauseMenu.EventQuitStage			-= EvQuitStage;

		DialogStartCoop.EventCoopDeactivated	-= EvCoopDeactivated;

		Weapon_Laser.EventLaserReused			-= EvLaserReused;

		ShipEquipment_EnergyShield.EventShieldReused -= EvEnergyShieldReused;

		CardsManager.EventStartShowingCollectedCard -= EvStartShowingCollectedCard;
		CardsManager.EventShowingCollectedCardCompleted -= EvShowingCollectedCardCompleted;

		TimeBomb.EventTimeUpdated -= EvTimeBombUpdated;

		GameInput.EventGamePadAxisUpdated -= EvAxisUpdated;
		GameInput.EventGamePadConnected -= EvGamePadConnected;
		GameInput.EventGamePadDisconnected -= EvGamePadDisconnected;
		GameInput.EventGamePadActivated	-= EvGamePadActivated;
		GameInput.EventGamePadDeactivated -= EvGamePadDeactivated;

		FinalBossSequence.EventSequenceStarted -= EvSequenceStarted;
		FinalBossSequence.EventSequenceFinished -= EvSequenceFinished;
		OutroSequence.EventSequenceStarted -= EvSequenceStarted;
		OutroSequence.EventSequenceFinished -= EvSequenceFinished;

		Bonus.EventLost -= EvLostStar;
		Enemy.onEnemyEscaped -= EvEnemyStarsLost;
		Human.EventHumanLost -= EvLostHuman;
		Player.EventShipTookDamage -= EvPlayerHit;
		Enemy.onEnemyEscaped -= EvLostChain;

		_FadePause._EvEndHiding -= EvEndHidingPause;
		_FadePause._EvEndShowing -= EvEndShowingPause;
	}

	/// <summary>
	/// Sizes the level bar to empty, then hides both bars until EvEndAnimFlyIntoStage shows the one
	/// for the stage type. The pause button starts hidden.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		m_COGUICamera = TSingleton<GUICamera>.singleton._GUICamera;

		_TimeBombBar.SetActive(GameSettings.IsSelectedBonusStage);
		_PornoBar.SetActive(!GameSettings.IsSelectedBonusStage);
		SetPornoPointsBar(0);

		_PornoBar.SetActive(false);
		_TimeBombBar.SetActive(false);

		// The collected-stars display is left out when the selected stage index is 0.
		_RootCollectedStars.SetActive(GameSettings.SelectedStage != 0);

		_FadeFirerate.SetVisible(false);

		_BtnPause.SetVisible(false);
	}

	/// <summary>
	/// Dispatches on the pressed component's GameObject name, so these strings must match the
	/// hierarchy. "BtnMagaBomb" is the same name InitPowerUpBtnsSet looks up. Both BtnQuit and
	/// BtnPause open the pause menu.
	/// </summary>
	protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
		switch (coDialogComponent.name)
		{
		case "BtnQuit":			EvBtnPausePressed();		break;
		case "BtnLaser":		EvBtnLaserPressed(nTouchID, Player.singleton);		break;
		case "BtnMagaBomb":		EvBtnMegaBombPressed(nTouchID, Player.singleton);		break;
		case "BtnEnergyShield":		EvBtnEnergyShieldPressed(nTouchID, Player.singleton);		break;
		case "Joystick":		break;
		case "BtnCollect":		EvBtnCollectPressed();		break;
		case "BtnPause":		EvBtnPausePressed();		break;
		}
	}

	/// <summary>
	/// A touch that hits no HUD control closes slow motion, so tapping the play area resumes normal
	/// speed. In joystick mode the touch also enables the joystick and counts as handled.
	/// </summary>
	public override bool EvMouseButtonDown(int nID, Vector3 vPos, Camera coCamera)
	{
		bool	bHit = CheckMouseBtnDown(nID, vPos, coCamera);

		if(!bHit)
		{
			if (m_bCanShowJoystick) //JOYSTICK MODE --- START
			{
				_Joystick.Enable(nID);
				bHit = true;
			} //JOYSTICK MODE --- END
			DisableSlowMotion(false, false);
		}

		return bHit;
	}

	/// <summary>
	/// Opens the pause menu when the app is suspended, but only while this HUD is the only open
	/// dialog and a player may enter slow motion.
	/// </summary>
	void OnApplicationPause(bool bPause)
	{
		// If the Pause Menu is opened by another dialog, do not open it again
		if (bPause && TSingleton<DialogManager>.singleton.NumOpenedDialogs == 1
			&& PlayerCanShowSlowMotion())
		{
			EvBtnPausePressed();
		}
	}

	/// <summary>
	/// Eases the level bar toward its target and, while the overlay or a power-up icon is showing,
	/// keeps the buttons on the player and sets the time scale and volume from the fade.
	/// </summary>
	void Update()
	{
		// The easing waits while the completed animation plays, so the bar is not redrawn under
		// it.
		if (m_fPPCurentPercent != m_fPPDestPercent && !_PornoPointsCompleted.isPlaying)
		{
			m_fPPCurentPercent = Mathf.Lerp(m_fPPCurentPercent, m_fPPDestPercent, _PornoPointsProgressBarSpeed * Time.deltaTime);

			// Lerp only approaches its target, so the value snaps once within 0.01. From 0.2
			// toward 0.6 at speed 10 and a frame time of 0.02, one step gives 0.2 + 0.4 × 0.2 =
			// 0.28.
			if (Mathf.Abs(m_fPPCurentPercent - m_fPPDestPercent) < 0.01f)
			{
				m_fPPCurentPercent = m_fPPDestPercent;

				if (m_fPPDestPercent == 1.0F)
				{
				}
			}

			SetPornoPointsBar(m_fPPCurentPercent);
		}

		if (_FadePause.Visible || IconLaserVisible || IconEnergyShieldVisible)
		{
			UpdateBtnsPowerUpPosition();

			// Fade progress 0 gives full speed and 1 gives m_fPauseTimeScale. At progress 0.5 with
			// 0.1 this is 0.55; with 0 (pause menu open) it is 0.5. The volume follows the same
			// curve toward _SlowMotionVolume.
			Time.timeScale = Mathf.Lerp(1.0f, m_fPauseTimeScale, _FadePause.CurrentTime);
			AudioListener.volume = Mathf.Lerp(1.0f, _SlowMotionVolume, _FadePause.CurrentTime);
		}
	}

	/// <summary>
	/// Shows N charges on the selected set's laser bar. The count is clamped to the number of
	/// slots, the first N get the active material and the rest the inactive one, and the alpha is
	/// scaled by the button's current fade. With 5 slots, 7 shows all five active and -1 shows
	/// none.
	/// </summary>
	void InitLaserSlots(int nActiveSlots)
	{
		nActiveSlots = Mathf.Clamp(nActiveSlots, 0, _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._LaserSlots.Length);
		Color	vColor = _LaserSlotActive.color;
		vColor.a *= _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeLaser.Alpha;
		for(int i = 0; i < nActiveSlots; i++)
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._LaserSlots[i].material = _LaserSlotActive;
			// Reading Renderer.material gives this renderer its own material copy, so the colour
			// change does not spread to other renderers sharing _LaserSlotActive.
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._LaserSlots[i].material.color = vColor;
			// Records the full material alpha as the slot's fade target, so the fade can bring it
			// back to full strength.
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeLaser.SetMaxAlpha(i, _LaserSlotActive.color.a);
		}

		vColor = _LaserSlotNotActive.color;
		vColor.a *= _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeLaser.Alpha;
		for(int i = nActiveSlots; i < _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._LaserSlots.Length; i++)
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._LaserSlots[i].material = _LaserSlotNotActive;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._LaserSlots[i].material.color = vColor;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeLaser.SetMaxAlpha(i, _LaserSlotNotActive.color.a);
		}
	}

	/// <summary>
	/// Same clamp-and-split as InitLaserSlots, applied to the selected set's mega bomb bar and its
	/// fade.
	/// </summary>
	void InitMegaBombSlots(int nActiveSlots)
	{
		nActiveSlots = Mathf.Clamp(nActiveSlots, 0, _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._MegaBombSlots.Length);
		Color	vColor = _MegaBombSlotActive.color;
		vColor.a *= _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeMegaBomb.Alpha;
		for(int i = 0; i < nActiveSlots; i++)
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._MegaBombSlots[i].material = _MegaBombSlotActive;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._MegaBombSlots[i].material.color = vColor;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeMegaBomb.SetMaxAlpha(i, _MegaBombSlotActive.color.a);
		}

		vColor = _MegaBombSlotNotActive.color;
		vColor.a *= _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeMegaBomb.Alpha;
		for(int i = nActiveSlots; i < _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._MegaBombSlots.Length; i++)
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._MegaBombSlots[i].material = _MegaBombSlotNotActive;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._MegaBombSlots[i].material.color = vColor;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeMegaBomb.SetMaxAlpha(i, _MegaBombSlotNotActive.color.a);
		}
	}

	/// <summary>
	/// Same clamp-and-split as InitLaserSlots, applied to the selected set's energy shield bar and
	/// its fade.
	/// </summary>
	void InitEnergyShieldSlots(int nActiveSlots)
	{
		nActiveSlots = Mathf.Clamp(nActiveSlots, 0, _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._EnergyShieldSlots.Length);
		Color	vColor = _EnergyShieldSlotActive.color;
		vColor.a *= _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeEnergyShield.Alpha;
		for(int i = 0; i < nActiveSlots; i++)
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._EnergyShieldSlots[i].material = _EnergyShieldSlotActive;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._EnergyShieldSlots[i].material.color = vColor;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeEnergyShield.SetMaxAlpha(i, _EnergyShieldSlotActive.color.a);
		}

		vColor = _EnergyShieldSlotNotActive.color;
		vColor.a *= _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeEnergyShield.Alpha;
		for(int i = nActiveSlots; i < _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._EnergyShieldSlots.Length; i++)
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._EnergyShieldSlots[i].material = _EnergyShieldSlotNotActive;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._EnergyShieldSlots[i].material.color = vColor;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeEnergyShield.SetMaxAlpha(i, _EnergyShieldSlotNotActive.color.a);
		}
	}

	/// <summary>
	/// Colours the fire-rate indicators for N active levels and can make the newest one blink. The
	/// alpha is scaled by _FadeFirerate's current alpha, and each slot's fade target is its own
	/// colour's alpha. Unlike the power-up slots, this array is shared, not per set.
	/// </summary>
	void InitFireRateSlots(int nActiveSlots, bool bStartBlinking)
	{
		nActiveSlots = Mathf.Clamp(nActiveSlots, 0, _FireRateSlots.Length);
		for(int i = 0; i < nActiveSlots; ++i)
		{
			_FadeFirerate.SetMaxAlpha(i, _FireRateSlots[i]._ColorActive.a);
			_FireRateSlots[i]._Renderer.material.color = new Color(_FireRateSlots[i]._ColorActive.r,
																  _FireRateSlots[i]._ColorActive.g,
																  _FireRateSlots[i]._ColorActive.b,
																  _FadeFirerate.Alpha * _FireRateSlots[i]._ColorActive.a);
		}

		for(int i = nActiveSlots; i < _FireRateSlots.Length; ++i)
		{
			_FadeFirerate.SetMaxAlpha(i, _FireRateSlots[i]._ColorNotActive.a);
			_FireRateSlots[i]._Renderer.material.color = new Color(_FireRateSlots[i]._ColorNotActive.r,
																  _FireRateSlots[i]._ColorNotActive.g,
																  _FireRateSlots[i]._ColorNotActive.b,
																  _FadeFirerate.Alpha * _FireRateSlots[i]._ColorNotActive.a);
		}

		// The newest active slot (index N-1) blinks. If the slot before it is already blinking,
		// the new blink copies its timer, phase and delay so both pulse in step. For example, N =
		// 3 with slot 1 blinking starts slot 2 from slot 1's timing, and N = 1 starts slot 0
		// fresh.
		if (bStartBlinking && nActiveSlots > 0)
		{
			if ((nActiveSlots) > 1)
			{
				if (!_FireRateSlots[nActiveSlots - 2]._BlinkRenderer.IsBlinking)
				{
					_FireRateSlots[nActiveSlots - 1]._BlinkRenderer.StartAnim(_FireRateSlots[nActiveSlots - 1]._ColorActive, _FireRateSlots[nActiveSlots - 1]._ColorNotActive);
				}
				else
				{
					_FireRateSlots[nActiveSlots - 1]._BlinkRenderer.StartAnim(
						_FireRateSlots[nActiveSlots - 2]._BlinkRenderer.Timer,
						_FireRateSlots[nActiveSlots - 2]._BlinkRenderer.IsActiveBlink,
						_FireRateSlots[nActiveSlots - 1]._ColorActive,
						_FireRateSlots[nActiveSlots - 1]._ColorNotActive,
						_FireRateSlots[nActiveSlots - 2]._BlinkRenderer.CurrentDelay);
				}
			}
			else
			{
				_FireRateSlots[nActiveSlots - 1]._BlinkRenderer.StartAnim(_FireRateSlots[nActiveSlots - 1]._ColorActive, _FireRateSlots[nActiveSlots - 1]._ColorNotActive);
			}
		}
	}

	/// <summary>
	/// Start key: pause during play if slow motion is allowed; otherwise, once the Next button is
	/// showing, it acts as Collect.
	/// </summary>
	void EvKeyStartPressed()
	{
		if (PlayerCanShowSlowMotion())
		{
			if (Time.timeScale > 0.01F) //avoid double keypress
			{
				EvBtnPausePressed();
			}
		}
		// If the game is complete, call the "Collect" feature
		else if (_BtnNext.Visible)
		{
			EvBtnCollectPressed();
		}
	}

	/// <summary>
	/// Empty override, so ESC does nothing through this path. The gamepad handler below treats
	/// ButtonESC the same as Start.
	/// </summary>
	public override void EvKeyESCPressed()
	{
	}

	/// <summary>
	/// Opens the pause menu. It does nothing when a stage exists but is not active.
	/// </summary>
	void EvBtnPausePressed()
	{
		if (TSingleton<Stage>.IsSingletonCreated && !TSingleton<Stage>.singleton.isGameActive())
		{
			return;
		}

		// EnableSlowMotion checks CanShowSlowMotion, so it has to run before that flag is cleared
		// below.
		if (PlayerCanShowSlowMotion())
		{
			EnableSlowMotion();

			System.GC.Collect();	// Try to free some unused memory
		}

		ShowPause(false);
		CanShowSlowMotion = false;

		if (EventBtnPausePressed != null)
		{
			EventBtnPausePressed();
		}

		// Zero makes Update lower the time scale all the way to 0 as the overlay fades in, instead
		// of stopping at slow motion. EvDialogPauseBtnResumePressed sets it back to 0.1.
		m_fPauseTimeScale = 0;
		TSingleton<DialogManager>.singleton.ShowDialog("DialogQuitGame");
	}

	/// <summary>
	/// Starts the laser for one touch at a time. It ignores the press while another touch holds it,
	/// and when the player is missing, destroyed or hit by an EMP. It then raises the event and
	/// shows the button as active.
	/// </summary>
	void EvBtnLaserPressed(int nTouchID, Player player)
	{
		if (m_nLaserTouchID == -1 && player != null && !player.IsDestroyed && !player.IsHitByEMP)
		{
			m_nLaserTouchID = nTouchID;

			if (EventBtnLaserPressed != null)
			{
				EventBtnLaserPressed(nTouchID, player);
			}

			m_bLaserActivated = true;
			SetPowerUpLaserColor(m_nSelectedSetBtnsPowerUp, _ColorLaserActive, _ColorCircleActive, _ColorLineActive);
		}
	}

	/// <summary>
	/// Touch-up overload that resolves to the first player.
	/// </summary>
	void EvBtnLaserUp(int nTouchID)
	{
		EvBtnLaserUp(nTouchID, Player.singleton);
	}

	/// <summary>
	/// Releases the laser only for the touch that started it (-1 for gamepad). It removes itself
	/// from GameInput.EventTouchUp, clears the touch ID, and hides the laser icon unless the
	/// overlay is still showing.
	/// </summary>
	void EvBtnLaserUp(int nTouchID, Player player)
	{
		if (nTouchID == m_nLaserTouchID && player != null && !player.IsDestroyed)
		{
			GameInput.EventTouchUp -= EvBtnLaserUp;

			if (EventBtnLaserUp != null)
			{
				// DON'T STOP MEGABOMB
				EventBtnLaserUp(player);
			}

			m_nLaserTouchID = -1;

			if (!_FadePause.Visible)
				IconLaserVisible = false;
		}
	}

	/// <summary>
	/// When the weapon stops by itself, the button goes back to inactive colours and a still-held
	/// touch is released as if the finger lifted, so m_nLaserTouchID does not stay set.
	/// </summary>
	void EvLaserStopped(Weapon_Laser coLaser)
	{
		SetPowerUpLaserColor(m_nSelectedSetBtnsPowerUp, _ColorLaserNotActive, _ColorCircleNotActive, _ColorLineNotActive);
		m_bLaserActivated = false;

		// force btn release
		if (m_nLaserTouchID != -1)
		{
			EvBtnLaserUp(m_nLaserTouchID);
		}
	}

	/// <summary>
	/// Sets the laser icon and circle colours of one set. The RGB comes from the argument and the
	/// alpha is kept from the renderer, so a fade in progress is not undone. Current alpha 0.4 with
	/// argument (1,0,0,1) gives (1,0,0,0.4).
	/// </summary>
	void SetPowerUpLaserColor(int nSetIndex, Color vColorPowerUp, Color vColorCircle, Color vColorLine)
	{
		vColorPowerUp.a = _PowerUpBtnsSet[nSetIndex]._RendererBtnLaser.material.color.a;
		_PowerUpBtnsSet[nSetIndex]._RendererBtnLaser.material.color = vColorPowerUp;

		vColorCircle.a = _PowerUpBtnsSet[nSetIndex]._RendererBtnLaserCircle.material.color.a;
		_PowerUpBtnsSet[nSetIndex]._RendererBtnLaserCircle.material.color = vColorCircle;
	}

	/// <summary>
	/// Keeps the laser UI in line with the saved charge count. At zero charges a held press is
	/// released; otherwise the button returns to inactive colours unless it is held, and the icon
	/// reappears if the overlay is open. The slot bar is redrawn in every case.
	/// </summary>
	void EvLaserNumSlotsChanaged(int nNumLaser)
	{
		if (SaveGame.CollectedNumLaser == 0)
		{
			if (m_nLaserTouchID != -1)
			{
				EvBtnLaserUp(m_nLaserTouchID);
			}
		}
		else
		{
			if (m_nLaserTouchID == -1)
			{
				SetPowerUpLaserColor(m_nSelectedSetBtnsPowerUp, _ColorLaserNotActive, _ColorCircleNotActive, _ColorLineNotActive);
			}

			if (_FadePause.Visible && !IconLaserVisible)
			{
				IconLaserVisible = true;
			}
		}

		InitLaserSlots(SaveGame.CollectedNumLaser);
	}

	//JOYSTICK MODE --- START
	void EvBtnJoystickPressed(int nTouchID)
	{
		// Hands the touch to the joystick.
		_Joystick.Enable(nTouchID);
	}
	//JOYSTICK MODE --- END

	// SLOW MOTION MODE --- START
	void EvEndShowingPause()
	{
		// Runs when the overlay has finished fading in.
		Time.timeScale = 0.3f;
		AudioListener.volume = _SlowMotionVolume;
	}

	void EvEndHidingPause()
	{
		// Runs when the overlay has fully faded out. Update then stops setting the time scale and
		// volume, so they are restored here.
		Time.timeScale = 1.0f;
		AudioListener.volume = 1.0f;
	}

	/// <summary>
	/// Cutscenes stop both players' primary fire. A button still held is handled by
	/// FirePrimaryWeapons, which does not release fire while A or R2 is down.
	/// </summary>
	void EvSequenceStarted()
	{
		FirePrimaryWeapons(false, Player.singleton);
		FirePrimaryWeapons(false, Player.secondPlayer);
	}

	/// <summary>
	/// Restarts firing for any player still holding A or R2 when the sequence ends, so a held
	/// button keeps working without a new press.
	/// </summary>
	void EvSequenceFinished()
	{
		// Check wether a fire button is still pressed after the Outro sequence
		if (Player.singleton != null)
		{
			int player1 = Player.singleton.ControllerIdx;
			if (GameInput.GetGamePadKey(GamePad.EGamePadButton.ButtonA, player1)
				|| GameInput.GetGamePadKey(GamePad.EGamePadButton.ButtonR2, player1))
			{
				FirePrimaryWeapons(true, Player.singleton);
			}
		}

		if (Player.secondPlayer != null)
		{
			int player2 = Player.secondPlayer.ControllerIdx;
			if (GameInput.GetGamePadKey(GamePad.EGamePadButton.ButtonA, player2)
				|| GameInput.GetGamePadKey(GamePad.EGamePadButton.ButtonR2, player2))
			{
				FirePrimaryWeapons(true, Player.secondPlayer);
			}
		}
	}
	
	/// <summary>
	/// Turns level points into a bar fraction: (current - min) / (max - min - 1). With min 100,
	/// current 150 and max 201 this is 50 / 100 = 0.5. Reaching max sets the target to 1.
	/// </summary>
	void EvPornoPointsChanged(int nMinVal, int nCurrVal, int nMaxVal, int level)
	{
		m_fPPValues.x = nMinVal;
		m_fPPValues.y = nCurrVal;
		m_fPPValues.z = nMaxVal;

		// Once the target is 1 it stays there until EvAnimPornoPointsCompletedEnded recomputes it,
		// so a full bar is not pulled back before the completed animation.
		if (m_fPPDestPercent != 1.0F)
		{
			if (nCurrVal != nMaxVal)
			{
				m_fPPDestPercent = (float)(nCurrVal - nMinVal)/(float)(nMaxVal - nMinVal - 1);
			}
			else
			{
				m_fPPDestPercent = 1.0f;
			}
		}
		// Drawn at once with the raw fraction; on later frames Update redraws from
		// m_fPPCurentPercent as it moves toward the target.
		SetPornoPointsBar((float)(nCurrVal - nMinVal)/(float)(nMaxVal - nMinVal - 1));

		_PornoLevel.text = TSingleton<Stage>.singleton.getPornoName(level);
	}

	/// <summary>
	/// Clamps the width to the recorded full width and sets the UV width to the same fraction, so
	/// the texture is cropped rather than squashed. Half of a bar 4 units wide is 2 units showing
	/// half the texture. GenerateQuad rebuilds the mesh.
	/// </summary>
	void SetPornoPointsBar(float fPercent)
	{
		_PornoPointsProgressBar._QuadSize.x = m_fBarInitSizeX * Mathf.Clamp01(fPercent);
		_PornoPointsProgressBar._UVs.width = fPercent;

		_PornoPointsProgressBar.GenerateQuad();
	}

	/// <summary>
	/// Resizes the time-bomb bar the same way as SetPornoPointsBar and writes the remaining time as
	/// mm:ss, or clears the text when bShow is false. For 125.6 s: floor(125.6 / 60) = 2 and
	/// round(125.6 % 60) = 6, giving "02:06".
	/// </summary>
	void EvTimeBombUpdated(float fPercent, float fTime, Color color, bool bShow)
	{
		_TimeBombProgressBar._QuadSize.x = m_fTimeBombBarInitSizeX * Mathf.Clamp01(fPercent);
		_TimeBombProgressBar._UVs.width = fPercent;

		_TimeBombProgressBar.GenerateQuad();

		// Update the timer
		_TimeBombCounter.color = color;
		if (bShow)
		{
			_TimeBombCounter.text = Mathf.FloorToInt(fTime / 60).ToString("00") + ":" +
									Mathf.RoundToInt(fTime % 60).ToString("00");
		}
		else
		{
			_TimeBombCounter.text = string.Empty;
		}
	}

	/// <summary>
	/// After the completed animation the bar restarts from empty and eases up to the fraction
	/// stored from the last points event.
	/// </summary>
	void EvAnimPornoPointsCompletedEnded()
	{
		m_fPPCurentPercent = 0;
		m_fPPDestPercent = (m_fPPValues.y - m_fPPValues.x)/(m_fPPValues.z - m_fPPValues.x - 1);
		SetPornoPointsBar(m_fPPCurentPercent);
	}

	/// <summary>
	/// Runs when the ship has flown in. It shows the bar for the stage type, shows the fire-rate
	/// display if cards grant extra fire rates, and fades in the status icons on normal stages.
	/// </summary>
	void EvEndAnimFlyIntoStage()
	{
		ShowPause(true);

		_TimeBombBar.SetActive(GameSettings.IsSelectedBonusStage);
		_PornoBar.SetActive(!GameSettings.IsSelectedBonusStage);

		if (TSingleton<CardsManager>.singleton.NumExtraFirerates > 0)
		{
			_FadeFirerate.Visible = true;
		}

		if (GameSettings.IsSelectedNormalStage)
		{
			_StatusIconsFadeIn.Visible = true;
		}
	}

	/// <summary>
	/// Only single-shot changes are shown. The new level starts blinking and the fire-rate display
	/// is made visible.
	/// </summary>
	void EvFireRateChanged(eWeaponType weapon)
	{
		if (weapon == eWeaponType.SingleShot)
		{
			InitFireRateSlots(Player.singleton.GetSingleShotFireRate(), true);
			_FadeFirerate.Visible = true;
		}
	}

	/// <summary>
	/// Mega bomb presses are passed on without touch tracking; an EMP hit blocks them.
	/// </summary>
	void EvBtnMegaBombPressed(int nTouchID, Player player)
	{
		if (EventBtnMegaBombPressed != null && player != null && !player.IsHitByEMP)
		{
			EventBtnMegaBombPressed(nTouchID, player);
		}
	}

	/// <summary>
	/// Starts the shield for one touch at a time. Outside joystick control it waits for GameInput
	/// touch-up to end the hold. Gamepad presses pass -1 and do not subscribe.
	/// </summary>
	void EvBtnEnergyShieldPressed(int nTouchID, Player player)
	{
		if (m_nEnergyShieldTouchID == -1 && player != null && !player.IsDestroyed)
		{
			m_nEnergyShieldTouchID = nTouchID;

			if (EventBtnEnergyShieldPressed != null)
			{
				EventBtnEnergyShieldPressed(nTouchID, player);
			}

			if (GameSettings.ControlType != GameSettings.EControlType.JOYSTICK)
			{
				GameInput.EventTouchUp += EvBtnEnergyShieldUp;
			}
		}
	}

	void EvBtnEnergyShieldUp(int nTouchID)
	{
		EvBtnEnergyShieldUp(nTouchID, Player.singleton);
	}

	/// <summary>
	/// Ends the hold only for the matching touch ID. It also removes the touch-up handler, so it
	/// runs at most once per press.
	/// </summary>
	void EvBtnEnergyShieldUp(int nTouchID, Player player)
	{
		if (m_nEnergyShieldTouchID == nTouchID)
		{
			if (EventBtnEnergyShieldUp != null)
			{
				EventBtnEnergyShieldUp(player);
			}

			GameInput.EventTouchUp -= EvBtnEnergyShieldUp;
			m_nEnergyShieldTouchID = -1;
		}
	}

	/// <summary>
	/// In touch modes, slow motion closes when the shield starts, and the shield icon stays visible
	/// only while charges remain.
	/// </summary>
	void EvEnergyShieldActivated(Player player)
	{
		SetPowerUpShieldColor(m_nSelectedSetBtnsPowerUp, _ColorEnergyShieldActive, _ColorCircleActive, _ColorLineActive);

		// Disable slow motion when the energy shield is activated,
		// because we want the shield to be active while the the player is doing something
		// except touching the buttons
		if (GameSettings.ControlType != GameSettings.EControlType.JOYSTICK)
		{
			DisableSlowMotion(false, SaveGame.CollectedNumEnergyShield > 0);
		}
		
		m_bEnergyShieldActivated = true;
	}

	void EvEnergyShieldDeactivated(Player player)
	{
		m_bEnergyShieldActivated = false;
		SetPowerUpShieldColor(m_nSelectedSetBtnsPowerUp, _ColorEnergyShieldNotActive, _ColorCircleNotActive, _ColorLineNotActive);
	}
	
	/// <summary>
	/// Same colour rule as SetPowerUpLaserColor: new RGB, alpha kept from the renderer.
	/// </summary>
	void SetPowerUpShieldColor(int nSetIndex, Color vColorPowerUp, Color vColorCircle, Color vColorLine)
	{
		vColorPowerUp.a = _PowerUpBtnsSet[nSetIndex]._RendererBtnEnergyShield.material.color.a;
		_PowerUpBtnsSet[nSetIndex]._RendererBtnEnergyShield.material.color = vColorPowerUp;

		vColorCircle.a = _PowerUpBtnsSet[nSetIndex]._RendererBtnEnergyShieldCircle.material.color.a;
		_PowerUpBtnsSet[nSetIndex]._RendererBtnEnergyShieldCircle.material.color = vColorCircle;
	}

	/// <summary>
	/// Keeps the shield UI in line with the saved charge count. At zero charges the icon is hidden
	/// and a held press is released; otherwise the button is set to inactive colours unless held,
	/// and the icon reappears if the overlay is open.
	/// </summary>
	void EvEnergyShieldNumSlotsChanged(int nUpgradeLevel)
	{
		if (SaveGame.CollectedNumEnergyShield == 0)
		{
			IconEnergyShieldVisible = false;

			// force btn release
			if (m_nEnergyShieldTouchID != -1)
			{
				EvBtnEnergyShieldUp(m_nEnergyShieldTouchID);
			}
		}
		else
		{
			if (m_nEnergyShieldTouchID == -1)
			{
				EvEnergyShieldDeactivated(null);
			}
		
			if (_FadePause.Visible && !IconEnergyShieldVisible)
			{
				IconEnergyShieldVisible = true;
			}
		}

		InitEnergyShieldSlots(SaveGame.CollectedNumEnergyShield);
	}



	/// <summary>
	/// A bomb going off closes slow motion. The icon is hidden when no bombs remain, and the slot
	/// bar shows the count left.
	/// </summary>
	void EvMegaBombActivated(int nNumBombsLeft)
	{
		if (nNumBombsLeft <= 0)
		{
			IconMegaBombVisible = false;
		}

		InitMegaBombSlots(nNumBombsLeft);

		// Disable slow motion when the mega bomb is activated,
		// because we want the the player to watch the bomb explosion
		DisableSlowMotion(false, false);
		if(GameSettings.ControlType != GameSettings.EControlType.JOYSTICK)
		{
		}
	}

	/// <summary>
	/// When weapons are disabled, all three power-up icons are hidden. EnableSlowMotion also reads
	/// m_bWeaponActivated to decide whether icons appear.
	/// </summary>
	void EvWeaponsActivated(bool activated, bool emp)
	{
		m_bWeaponActivated = activated;

		if (!m_bWeaponActivated)
		{
			IconMegaBombVisible = false;
			IconEnergyShieldVisible = false;
			IconLaserVisible = false;
		}
	}

	void EvCollectedMegaBomb(BonusMegaBomb coBonus)
	{
		InitMegaBombSlots(SaveGame.CollectedNumMegaBomb);
	}

	void EvCollectedEnergyShield(BonusEnergyShield coBonus)
	{
		InitEnergyShieldSlots(SaveGame.CollectedNumEnergyShield);
	}

	void EvCollectedLaser(BonusLaser coBonus, Player coPlayer)
	{
		// The laser slot bar is redrawn only if the first player has a laser equipped.
		if (Player.singleton.EquippedLaser())
		{
			InitLaserSlots(SaveGame.CollectedNumLaser);
		}
	}

	/// <summary>
	/// Collect/Next: raises EventBtnNextPressed, disables the button so it cannot be pressed twice,
	/// plays the collect sound, and reports the stage points on tournament stages.
	/// </summary>
	void EvBtnCollectPressed()
	{
		if (EventBtnNextPressed != null)
		{
			EventBtnNextPressed();
		}

		_BtnNext._GameObjectDisabled = null;
		_BtnNext.Enabled = false;
		TSingleton<SfxManager>.singleton.Play(SfxCollectStars);

		if (GameSettings.IsSelectedTournamentStage)
		{
			TSingleton<IDGameCenterWrapper>.singleton.ReportTournamentScore(TSingleton<Stage>.singleton.Points);
		}
	}

	/// <summary>
	/// Ends play on completion: stops coroutines, closes slow motion, shows Next with the star
	/// count, turns off the joystick if it was on, and restores the default screen-fade time.
	/// </summary>
	void EvGameCompleted()
	{
		StopAllCoroutines();
		DisableSlowMotion(false, false);
		_BtnNext.Visible = true;
		_TextNumStarsCollected.text = TSingleton<Stage>.singleton._Stats_StarsCollected.ToString();

		if (m_bCanShowJoystick)			//JOYSTICK MODE
		{
			_Joystick.Disable();		//JOYSTICK MODE
			m_bCanShowJoystick = false;	//JOYSTICK MODE
		}

		TSingleton<FadeScreen>.singleton.SetFadeTime(TSingleton<FadeScreen>.singleton.DefaultFadeTime);
	}

	/// <summary>
	/// Same as EvGameCompleted, and it also sets all fire-rate indicators to inactive.
	/// </summary>
	void EvGameOver()
	{
		StopAllCoroutines();
		DisableSlowMotion(false, false);
		_BtnNext.Visible = true;
		_TextNumStarsCollected.text = TSingleton<Stage>.singleton._Stats_StarsCollected.ToString();

		if (m_bCanShowJoystick)			//JOYSTICK MODE
		{
			_Joystick.Disable();		//JOYSTICK MODE
			m_bCanShowJoystick = false;	//JOYSTICK MODE
		}

		InitFireRateSlots(0, false);

		TSingleton<FadeScreen>.singleton.SetFadeTime(TSingleton<FadeScreen>.singleton.DefaultFadeTime);
	}

	/// <summary>
	/// With the star doubler card, the displayed count becomes twice the stage's collected stars;
	/// otherwise the text is left unchanged.
	/// </summary>
	void UpdateTxtCollectedStars()
	{
		if (TSingleton<CardsManager>.singleton.HasStarDoubler)
			_TextNumStarsCollected.text = (TSingleton<Stage>.singleton._Stats_StarsCollected * 2).ToString();
	}

	/// <summary>
	/// Shows the x2 badge when the doubler card is owned, fades in the Next icon, and gives gamepad
	/// focus to Next.
	/// </summary>
	void EvEndAnimBtnCollect()
	{
        _CoinsMultiplierX2.SetActive(TSingleton<CardsManager>.singleton.HasStarDoubler);
        
		_IconBtnNext.Visible = true;
		SetGamePadSetFocus(_BtnNext);
    }

	/// <summary>
	/// Back from the pause menu: the target scale returns to slow motion, slow motion is allowed
	/// again, and the overlay is closed.
	/// </summary>
	void EvDialogPauseBtnResumePressed()
	{
		m_fPauseTimeScale = 0.1f;
		CanShowSlowMotion = true;

		ShowPause(true);
		DisableSlowMotion(false, false);
	}

	/// <summary>
	/// Once delayed completion starts, the overlay closes and cannot reopen, because
	/// CanShowSlowMotion now stays false.
	/// </summary>
	void EvDelayedGameCompletedStarted()
	{
		// Disable slow motion, so the player cannot use it anymore
		DisableSlowMotion(false, false);
		CanShowSlowMotion = false;
	}

	/// <summary>
	/// The Init*Slots helpers only change the selected set, so the index is moved across every set
	/// to draw all of their bars, then reset to 0. Fire is released for both players and the remote
	/// icons start hidden.
	/// </summary>
	void EvBtnStartStagePressed()
	{
		for (int i = 0; i < _PowerUpBtnsSet.Length; ++i)
		{
			m_nSelectedSetBtnsPowerUp = i;

			InitLaserSlots(SaveGame.CollectedNumLaser);
			InitEnergyShieldSlots(SaveGame.CollectedNumEnergyShield);
			InitMegaBombSlots(SaveGame.CollectedNumMegaBomb);
		}

		InitFireRateSlots(TSingleton<CardsManager>.singleton.NumExtraFirerates, false);

		FirePrimaryWeapons(false, Player.singleton);
		FirePrimaryWeapons(false, Player.secondPlayer);

		m_nSelectedSetBtnsPowerUp = 0;

		_RemoteIconsFade.Visible = false;
	}

	/// <summary>
	/// Places the selected button set at the player's screen position, converted into GUI world
	/// space.
	/// </summary>
	void UpdateBtnsPowerUpPosition()
	{
		Vector3	vPlayerPos = Camera.main.WorldToScreenPoint(Player.singleton.Position);
		Vector3 vGUIPos = m_COGUICamera.ScreenToWorldPoint(vPlayerPos);

		// The comparison uses the player's position in screen pixels. On the right half, the root
		// is kept at least _BtnPowerUpWidth (or half of it for laser only) from the right edge.
		// For example, an edge at x = 10 with width 5 caps the root at 5 or 7.5. The left half
		// mirrors this against the left edge.
		if (vPlayerPos.x >= ScreenManager.Width / 2)// 2 buttos
		{
			// show to the left

			// Calculate the width of one button
			if (SaveGame.CollectedNumMegaBomb > 0 || IconMegaBombVisible)
			{
				// BtnMegaBomb is visible => move the set of buttons as widt we can
				float	fMaxX = m_COGUICamera.ScreenToWorldPoint(new Vector3(ScreenManager.Width, 0, m_COGUICamera.nearClipPlane)).x;
				fMaxX -= _BtnPowerUpWidth;

				if (vGUIPos.x > fMaxX)
				{
					vGUIPos.x = fMaxX;
				}
			}
			else if (SaveGame.CollectedNumLaser > 0 || IconLaserVisible)
			{
				// BtnMegaBomb is not visible => move the set of buttons so
				// BtnLaser can be visible
				float	fMaxX = m_COGUICamera.ScreenToWorldPoint(new Vector3(ScreenManager.Width, 0, m_COGUICamera.nearClipPlane)).x;
				fMaxX -= _BtnPowerUpWidth / 2;

				if (vGUIPos.x > fMaxX)
				{
					vGUIPos.x = fMaxX;
				}
			}
		}
		else
		{

			// show to the right
			if (SaveGame.CollectedNumEnergyShield > 0 || IconEnergyShieldVisible)
			{
				// BtnEnergyShield is visible => move the set of buttons as widt we can
				float	fMinX = m_COGUICamera.ScreenToWorldPoint(new Vector3(0, 0, m_COGUICamera.nearClipPlane)).x;
				fMinX += _BtnPowerUpWidth;

				if (vGUIPos.x < fMinX)
				{
					vGUIPos.x = fMinX;
				}
			}
			else if (SaveGame.CollectedNumLaser > 0 || IconLaserVisible)
			{
				// BtnEnergyShield is not visible => move the set of buttons so
				// BtnLaser can be visible
				float	fMinX = m_COGUICamera.ScreenToWorldPoint(new Vector3(0, 0, m_COGUICamera.nearClipPlane)).x;
				fMinX += _BtnPowerUpWidth / 2;

				if (vGUIPos.x < fMinX)
				{
					vGUIPos.x = fMinX;
				}
			}
		}

		// Only X and Y follow the player; the root keeps its own Z.
		_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._PowerUpBtnsRoot.position = new Vector3(vGUIPos.x, vGUIPos.y, _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._PowerUpBtnsRoot.position.z);
	}

	/// <summary>
	/// Chooses the button set from the player's screen position. Set 1 is used whenever the player
	/// is at or left of the x limit, or at or above the w limit; otherwise set 0. With the default
	/// limits, (0.05, 0.5) gives 1, (0.5, 0.95) gives 1, and (0.95, 0.5) gives 0. Only the chosen
	/// set's root is left active.
	/// </summary>
	void UpdateBtnsPowerUpOrientation()
	{
		Vector3	vPlayerPos = Camera.main.WorldToScreenPoint(Player.singleton.Position);
		float	fPercentX = vPlayerPos.x / ScreenManager.Width;
		float	fPercentY = vPlayerPos.y / ScreenManager.Height;

		if (fPercentX <= _MinMaxWidthHeightBtnsSet.x)
		{
			// left
			if (fPercentY <= _MinMaxWidthHeightBtnsSet.z)
			{
				//bottom
				m_nSelectedSetBtnsPowerUp = 1;
			}
			else if (fPercentY >= _MinMaxWidthHeightBtnsSet.w)
			{
				//top
				m_nSelectedSetBtnsPowerUp = 1;
			}
			else
			{
				// middle
				m_nSelectedSetBtnsPowerUp = 1;
			}
		}
		else if (fPercentX >= _MinMaxWidthHeightBtnsSet.y)
		{
			//right
			if (fPercentY <= _MinMaxWidthHeightBtnsSet.z)
			{
				//bottom
				m_nSelectedSetBtnsPowerUp = 0;
			}
			else if (fPercentY >= _MinMaxWidthHeightBtnsSet.w)
			{
				//top
				m_nSelectedSetBtnsPowerUp = 1;
			}
			else
			{
				// middle
				m_nSelectedSetBtnsPowerUp = 0;
			}
		}
		else
		{
			//middle 
			if (fPercentY <= _MinMaxWidthHeightBtnsSet.z)
			{
				// bottom
				m_nSelectedSetBtnsPowerUp = 0;
			}
			else if (fPercentY >= _MinMaxWidthHeightBtnsSet.w)
			{
				// top
				m_nSelectedSetBtnsPowerUp = 1;
			}
			else
			{
				// middle
				m_nSelectedSetBtnsPowerUp = 0;
			}
		}

		for (int i = 0; i < _PowerUpBtnsSet.Length; ++i)
		{
			_PowerUpBtnsSet[i]._PowerUpBtnsRoot.gameObject.SetActive((i == m_nSelectedSetBtnsPowerUp));
		}
	}

	/// <summary>
	/// ConditionalAttribute removes calls to this method unless UNITY_EDITOR is defined, so the
	/// Alpha4 shortcut exists only in editor builds.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void DebugUpdate()
	{
		if (Input.GetKeyDown(KeyCode.Alpha4))
		{
			IconLaserVisible = true;
		}
	}
	
	/// <summary>
	/// For either argument this sets the pause button invisible.
	/// </summary>
	void ShowPause(bool bShow)
	{
		_BtnPause.Visible = false;
	}

	/// <summary>
	/// Closes slow motion. It returns at once when not in slow motion, so repeated calls from taps,
	/// gamepad movement and events are harmless.
	/// </summary>
	void DisableSlowMotion(bool bBtnLaserVisible, bool bBtnEnergyShieldVisible)
	{
		if (!m_bSlowMotion)
		{
			return;
		}

		// While the overlay is still showing, both players stop firing, and the slow-motion sound
		// is played backwards from the 1 s mark. A negative AudioSource pitch plays the clip in
		// reverse, so this replays the opening second that EnableSlowMotion started from 0.
		if (_FadePause.Visible)
		{
			FirePrimaryWeapons(false, Player.singleton);
			FirePrimaryWeapons(false, Player.secondPlayer);

			// reverse the pitch so the sfx plays backwards
			if(audio)
			{
				audio.pitch = -Mathf.Abs(audio.pitch);

				if (audio.time >= 1.0f || !audio.isPlaying)
				{
					audio.Play();
					audio.time = 1.0f;
				}
			}
		}

		// Fading out takes 1 s, against 0.5 s for fading in.
		_FadePause.FadeTime = 1;
		_FadePause.SetVisible(true);
		_FadePause.Visible = false;
		m_bSlowMotion = false;

		if(EventPauseFadeVisible != null)
		{
			EventPauseFadeVisible(false);
		}

		IconMegaBombVisible = false;

		ShowPause(false);

		// The caller decides which icons stay visible after closing. EvEnergyShieldActivated keeps
		// the shield icon while charges remain.
		IconLaserVisible = bBtnLaserVisible;
		IconEnergyShieldVisible = bBtnEnergyShieldVisible;

		_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._ShipInfo.Visible = false;

		// Stops all fire-rate blinks started while the overlay was open.
		for (int i = 0; i < _FireRateSlots.Length; ++i)
		{
			_FireRateSlots[i]._BlinkRenderer.Stop();
		}

		ShowRemoteIcons(false);
	}

	/// <summary>
	/// Opens slow motion. It needs CanShowSlowMotion and does nothing if already open. It restarts
	/// the sound forwards from 0, picks and places a button set, redraws all slot bars and the
	/// health text, then starts the overlay fade-in. Update then lowers the time scale.
	/// </summary>
	void EnableSlowMotion()
	{
		if (!CanShowSlowMotion || m_bSlowMotion)
		{
			return;
		}

		if(_FadePause.Visible == false && audio)
		{
			// if we start to apply the pause, reset the pitch to `positive` value and make sure the sfx play from the beginning
			audio.pitch = Mathf.Abs(audio.pitch);
			audio.Play();
			audio.time = 0F;
		}

		// The set must be chosen before positioning and slot drawing, because both use
		// m_nSelectedSetBtnsPowerUp.
		UpdateBtnsPowerUpOrientation();
		UpdateBtnsPowerUpPosition();

		InitLaserSlots(SaveGame.CollectedNumLaser);
		InitEnergyShieldSlots(SaveGame.CollectedNumEnergyShield);
		InitMegaBombSlots(SaveGame.CollectedNumMegaBomb);
		EvPlayerHealthChanged(Player.singleton.Shield01(), Player.singleton);
		// Removing before adding keeps exactly one health subscription when slow motion opens
		// again; OnDestroy removes it.
		Player.EventHealthChanged -= EvPlayerHealthChanged;
		Player.EventHealthChanged += EvPlayerHealthChanged;

		_FadePause.FadeTime = 0.5f;
		_FadePause.Visible = true;
		m_bSlowMotion = true;

		if(EventPauseFadeVisible != null)
		{
			EventPauseFadeVisible(true);
		}

		ShowPause(true);

		// reset fade of the chosen firerate so it will start blinking
		_FadeFirerate.Visible = true;

		_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._ShipInfo.Visible = true;

		// Icons show only while weapons are active and charges remain. Their colours follow
		// whether the laser or shield is currently on, so the overlay opens showing the real
		// state.
		if (m_bWeaponActivated)
		{
			IconMegaBombVisible = SaveGame.CollectedNumMegaBomb > 0;
			IconEnergyShieldVisible = SaveGame.CollectedNumEnergyShield > 0;
			IconLaserVisible = SaveGame.CollectedNumLaser > 0;

			if (SaveGame.CollectedNumEnergyShield > 0)
			{
				if (!m_bEnergyShieldActivated)
				{
					// init color
					SetPowerUpShieldColor(m_nSelectedSetBtnsPowerUp, _ColorEnergyShieldNotActive, 
										  _ColorCircleNotActive, _ColorLineNotActive);
				}
				else
				{
					// init color
					SetPowerUpShieldColor(m_nSelectedSetBtnsPowerUp, _ColorEnergyShieldActive, 
										  _ColorCircleActive, _ColorLineActive);
				}
			}

			if (SaveGame.CollectedNumLaser > 0)
			{
				if (m_bLaserActivated)
				{
					SetPowerUpLaserColor(m_nSelectedSetBtnsPowerUp, _ColorLaserActive, _ColorCircleActive, _ColorLineActive);
				}
				else
				{
					SetPowerUpLaserColor(m_nSelectedSetBtnsPowerUp, _ColorLaserNotActive, _ColorCircleNotActive, _ColorLineNotActive);
				}
			}
		}
		else
		{
			IconMegaBombVisible = false;
			IconEnergyShieldVisible = false;
			IconLaserVisible = false;
		}

		ShowRemoteIcons(true);
	}

	/// <summary>
	/// For either argument this hides the remote-icon root and clears m_bRemoteIconsVisible.
	/// </summary>
	void ShowRemoteIcons(bool bShow)
	{
		m_bRemoteIconsVisible = false;
		_RemoteIcons.SetActive(false);
	}

	/// <summary>
	/// Writes the health as a rounded-up percentage (0.251 gives 26%) into the selected set. At or
	/// below 0.25 the text switches to the red colour; the text's current alpha is kept in both
	/// branches.
	/// </summary>
	void EvPlayerHealthChanged(float fPercent, Player player)
	{
		_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._ShipInfoHealthPercent.text = Mathf.CeilToInt(fPercent * 100).ToString() + "%";

		if (fPercent <= 0.25)
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._ShipInfoHealthPercent.color = new Color(255, 0, 0, _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._ShipInfoHealthPercent.color.a);
		}
		else
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._ShipInfoHealthPercent.color = new Color(255, 255, 255, _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._ShipInfoHealthPercent.color.a);
		}
	}

	/// <summary>
	/// This event comes when a player gamepad is disconnected from the game
	/// while it's in game
	/// </summary>
	void EvPlayerGamePadDisconnected()
	{
		// If pausing is not possible yet, it retries every 0.5 s through Invoke while the time
		// scale is above 0.01. CancelInvoke clears pending retries before the pause opens.
		if (TSingleton<DialogManager>.singleton.NumOpenedDialogs == 1
			&& PlayerCanShowSlowMotion())
		{
			// The gamepad gets disconnected, but there is not other dialogs opened,
			// so we stop the game and open the pause menu
			CancelInvoke();
			EvBtnPausePressed();
		}
		else if (Time.timeScale > 0.01f) //avoid double keypress
		{
			Invoke("EvPlayerGamePadDisconnected", 0.5f);
		}
	}

	/// <summary>
	/// Hides the ship info and disables the component, which stops Update from changing the time
	/// scale and volume.
	/// </summary>
	void EvQuitStage()
	{
		_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._ShipInfo.Visible = false;
		enabled = false;
	}

	/// <summary>
	/// Brings back the status icons when co-op ends and unsubscribes, so this runs once.
	/// </summary>
	void EvCoopDeactivated()
	{
		_IconsRoot.SetActive(true);
		DialogStartCoop.EventCoopDeactivated -= EvCoopDeactivated;
	}

	/// <summary>
	/// Reusing the laser or shield with no charges left hides its icon.
	/// </summary>
	void EvLaserReused(Weapon_Laser coLaser)
	{
		if (SaveGame.CollectedNumLaser == 0)
		{
			IconLaserVisible = false;
		}
	}

	void EvEnergyShieldReused()
	{
		if (SaveGame.CollectedNumEnergyShield == 0)
		{
			IconEnergyShieldVisible = false;
		}
	}

	/// <summary>
	/// Gamepad events are handled only while this dialog has focus; EvLostFocus removes the same
	/// handlers, and OnDestroy removes them too.
	/// </summary>
	public override void EvGotFocus()
	{
		base.EvGotFocus();
		m_bGotFocus = true;

		GameInput.EventGamePadAxisUpdated += EvAxisUpdated;
		GameInput.EventGamePadConnected += EvGamePadConnected;
		GameInput.EventGamePadDisconnected += EvGamePadDisconnected;
		GameInput.EventGamePadActivated	+= EvGamePadActivated;
		GameInput.EventGamePadDeactivated += EvGamePadDeactivated;
	}

	public override void EvLostFocus()
	{
		base.EvLostFocus();
		m_bGotFocus = false;
		GameInput.EventGamePadAxisUpdated -= EvAxisUpdated;
		GameInput.EventGamePadConnected -= EvGamePadConnected;
		GameInput.EventGamePadDisconnected -= EvGamePadDisconnected;
		GameInput.EventGamePadActivated	-= EvGamePadActivated;
		GameInput.EventGamePadDeactivated -= EvGamePadDeactivated;
	}

	/// <summary>
	/// Moving the stick on gamepad 1 closes slow motion while it may be shown.
	/// </summary>
	void EvAxisUpdated(float fHorizontal, float fVertical, bool bMoved, int nGamePadId)
	{
		if (CanShowSlowMotion && bMoved && nGamePadId == 1)
		{
			DisableSlowMotion(false, false);
		}
	}

	void EvGamePadConnected(int nGamePadsNum)
	{
	}

	/// <summary>
	/// Pauses only when no gamepads are left, this is the only open dialog, and slow motion is
	/// possible.
	/// </summary>
	void EvGamePadDisconnected(int nGamePadsNum)
	{
		if (nGamePadsNum < 1
			&& TSingleton<DialogManager>.singleton.NumOpenedDialogs == 1
			&& PlayerCanShowSlowMotion())
		{
			EvBtnPausePressed();
		}
	}

	/// <summary>
	/// Closes slow motion, then checks gamepads 1 to GamePadsNum and starts firing for any remote
	/// pad holding A or R2 that drives one of the players.
	/// </summary>
	void EvGamePadActivated()
	{
		DisableSlowMotion(false, false);

		// Possibly fire the weapon
		for (int i = 1; i <= GameInput.GamePadsNum; ++i)
		{
			if (GameInput.GetGamePadKey(GamePad.EGamePadButton.ButtonA, i) ||
				GameInput.GetGamePadKey(GamePad.EGamePadButton.ButtonR2, i))
			{
				if (GameInput.IsRemote(i))
				{
					if (Player.singleton.ControllerIdx == i)
					{
						FirePrimaryWeapons(true, Player.singleton);
					}
					else if(Player.secondPlayer != null && Player.secondPlayer.ControllerIdx == i)
					{
						FirePrimaryWeapons(true, Player.secondPlayer);
					}
				}
			}
		}
	}

	void EvGamePadDeactivated()
	{
	}

	/// <summary>
	/// Finds the player for the pad: the first player by controller index, or the second only in
	/// co-op mode. The player may stay null; the fire, shield and laser paths all check for null.
	/// The buttons act only while slow motion is possible.
	/// </summary>
	public override void EvGamePadButtonPressed(GamePad.EGamePadButton eButton, int nGamePadId)
	{
		base.EvGamePadButtonPressed(eButton, nGamePadId);

		Player			player = null;
		bool			bIsRemote = false;

		if (Player.singleton != null && Player.singleton.ControllerIdx == nGamePadId)
		{
			player = Player.singleton;
		}
		else if(GameSettings.CooperativeMode && Player.secondPlayer != null
				&& Player.secondPlayer.ControllerIdx == nGamePadId)
		{
			player = Player.secondPlayer;
		}

		if (player != null)
		{
			bIsRemote = GameInput.IsRemote(player.ControllerIdx);
		}

		if (PlayerCanShowSlowMotion())
		{
			switch (eButton)
			{
				case GamePad.EGamePadButton.ButtonA:
					FirePrimaryWeapons(true, player);
					break;
				case GamePad.EGamePadButton.ButtonR2:
					FirePrimaryWeapons(true, player);
					break;
				case GamePad.EGamePadButton.ButtonX:
					EvBtnEnergyShieldPressed(-1, player);
					break;
				case GamePad.EGamePadButton.ButtonY:
					EvBtnLaserPressed(-1, player);
					break;
				case GamePad.EGamePadButton.ButtonB:
					// Unlike the touch path in EvBtnMegaBombPressed, the B button also requires
					// the player not to be destroyed.
					if (EventBtnMegaBombPressed != null && player != null && !player.IsDestroyed && !player.IsHitByEMP)
					{
						EventBtnMegaBombPressed(-1, player);
					}
					break;

				case GamePad.EGamePadButton.ButtonStart:
				case GamePad.EGamePadButton.ButtonESC:
					// Pausing drives the time scale toward 0, so the 0.01 check stops a second
					// Start or ESC press from reopening the menu.
					if (PlayerCanShowSlowMotion() && Time.timeScale > 0.01f) //avoid double keypress
					{
						EvBtnPausePressed();
					}
					break;
				case GamePad.EGamePadButton.ButtonL1:
				case GamePad.EGamePadButton.ButtonR1:
					break;
				default:
					break;
			}
		}
	}

	/// <summary>
	/// Releases fire, shield or laser for the pad's player; it does nothing if no player is found
	/// or slow motion is not possible.
	/// </summary>
	public override void EvGamePadButtonReleased(GamePad.EGamePadButton eButton, int nGamePadId)
	{
		Player			player = null;

		if (Player.singleton != null && Player.singleton.ControllerIdx == nGamePadId)
		{
			player = Player.singleton;
		}
		else if(GameSettings.CooperativeMode && Player.secondPlayer != null
				&& Player.secondPlayer.ControllerIdx == nGamePadId)
		{
			player = Player.secondPlayer;
		}

		if (player != null && PlayerCanShowSlowMotion())
		{
			switch (eButton)
			{
				case GamePad.EGamePadButton.ButtonL2:
					break;

				case GamePad.EGamePadButton.ButtonA:
					FirePrimaryWeapons(false, player);
					break;
				case GamePad.EGamePadButton.ButtonR2:
					FirePrimaryWeapons(false, player);
					break;
				case GamePad.EGamePadButton.ButtonX:
					EvBtnEnergyShieldUp(-1, player);
					break;

				case GamePad.EGamePadButton.ButtonY:
					EvBtnLaserUp(-1, player);
					break;

				case GamePad.EGamePadButton.ButtonB:
					break;

				case GamePad.EGamePadButton.ButtonL1:
				case GamePad.EGamePadButton.ButtonR1:
					if (!GameInput.GetGamePadKey(GamePad.EGamePadButton.ButtonR1, -1)
						&& !GameInput.GetGamePadKey(GamePad.EGamePadButton.ButtonL1, -1))
					{
					}
					break;
				default:
					break;
			}
		}
	}

	/// <summary>
	/// True if either player may enter slow motion. Player.singleton is read without a null check,
	/// so the first player must exist.
	/// </summary>
	private bool PlayerCanShowSlowMotion()
	{
		return Player.singleton.CanShowSlowMotion() ||
				(Player.secondPlayer != null && Player.secondPlayer.CanShowSlowMotion());
	}

	/// <summary>
	/// Turns a player's primary fire on or off. A release is ignored while A or R2 is still held on
	/// that player's pad, so letting go of one of the two fire buttons while holding the other
	/// keeps firing.
	/// </summary>
	private void FirePrimaryWeapons(bool bFire, Player player)
	{
		if (player != null)
		{
			bool	bCanFire = true;

			int		nGamePad = player.ControllerIdx;

			if (!bFire)
			{
				// avoid release the fire while a fire button of this game pad is still pressed
				if (GameInput.GetGamePadKey(GamePad.EGamePadButton.ButtonA, nGamePad) ||
					GameInput.GetGamePadKey(GamePad.EGamePadButton.ButtonR2, nGamePad))
				{
					bCanFire = false;
				}
			}

			if (bCanFire)
			{
				player.EnablePrimaryWeapons(bFire);
			}
		}
	}

	/// <summary>
	/// Adds lost stars. The first loss fails the perfect-stars icon. When the lost share, rounded
	/// down to a whole percent, goes above 30, the 70% icon fails and tracking stops. With 50
	/// stars, 15 lost gives 30 (still fine) and 16 gives 32 (failed).
	/// </summary>
	void LostStars(int nStars)
	{
		if (m_nNumStarsLeft == 0)
		{
			_StatusIconPerfectStars.Failed = true;
		}

		m_nNumStarsLeft += nStars;

		if (Mathf.FloorToInt((float)m_nNumStarsLeft / (float)TSingleton<Stage>.singleton._Stats_StarsTotal * 100.0f) > 30)
		{
			_StatusIcon70Stars.Failed = true;
			Bonus.EventLost -= EvLostStar;
			Enemy.onEnemyEscaped -= EvEnemyStarsLost;
		}
	}

	void EvLostStar(Bonus coBonus)
	{
		// A normal star counts as 1 lost and a Star2x bonus as 5.
		if (coBonus.Type == eBonusType.Star)
		{
			LostStars(1);
		}
		else if (coBonus.Type == eBonusType.Star2x)
		{
			LostStars(5);
		}
	}

	/// <summary>
	/// An escaping enemy counts as losing the stars it carries; enemies carrying none are ignored.
	/// </summary>
	void EvEnemyStarsLost(Enemy coEnemy)
	{
		int nStars = coEnemy.GetStarsNo();
		if (nStars > 0)
		{
			LostStars(nStars);
		}
	}

	/// <summary>
	/// Event for lost civilian
	/// </summary>
	void EvLostHuman(Human coHuman)
	{
		_StatusIconPerfectRescue.Failed = true;
		Human.EventHumanLost -= EvLostHuman;
	}

	/// <summary>
	/// Counts escaped enemies with the same rule as LostStars, using the stage's unit total. With
	/// 20 units, 6 escapes give 30% (fine) and 7 give 35% (the 70% kills icon fails).
	/// </summary>
	void EvLostChain(Enemy coEnemy)
	{
		if (m_nNumEnemiesLeft == 0)
		{
			_StatusIconPerfectKills.Failed = true;
		}

		++m_nNumEnemiesLeft;

		if (Mathf.FloorToInt((float)m_nNumEnemiesLeft / (float)TSingleton<Stage>.singleton._Stats_UnitsTotal * 100.0f) > 30)
		{
			_StatusIcon70Kills.Failed = true;
			Enemy.onEnemyEscaped -= EvLostChain;
		}
	}

	/// <summary>
	/// The first hit fails the untouched icon and unsubscribes, so the fail sound plays once.
	/// </summary>
	void EvPlayerHit(Player coPlayer)
	{
		_StatusIconUntouch.Failed = true;
		Player.EventShipTookDamage -= EvPlayerHit;
	}

	/// <summary>
	/// Next stays disabled while a collected card is being shown and is enabled again when the card
	/// display finishes.
	/// </summary>
	void EvStartShowingCollectedCard()
	{
		_BtnNext.Enabled = false;
	}

	void EvShowingCollectedCardCompleted()
	{
		_BtnNext.Enabled = true;
	}

	/// <summary>
	/// Editor helper: collects the mesh renderers under the remote icons, minus the text-mesh
	/// renderers and minus any without a shared material or whose material has both _Color and
	/// _TintColor. It walks backwards so RemoveAt does not skip entries.
	/// </summary>
	[ContextMenu("Find Slowmo Renderers")]
	public void FindRenderers()
	{
		List<Renderer> renderers = new List<Renderer>();
		renderers.AddRange(_RemoteIcons.GetComponentsInChildren<MeshRenderer>(true));

		_RemoteIconTextMeshes = _RemoteIcons.GetComponentsInChildren<TextMesh>(true);

		for (int i = 0; i < _RemoteIconTextMeshes.Length; ++i)
		{
			renderers.Remove(_RemoteIconTextMeshes[i].renderer);
		}

		for (int i = renderers.Count - 1; i >= 0; --i)
		{
			if (renderers[i].sharedMaterial == null ||
				(renderers[i].sharedMaterial.HasProperty("_Color") &&
				renderers[i].sharedMaterial.HasProperty("_TintColor")))
			{
				renderers.RemoveAt(i);
			}
		}

		_RemoteIconRenderers = renderers.ToArray();
	}

	/// <summary>
	/// Editor helper that fills each set's references by child name. Slot renderers are found as
	/// lbar_/sbar_/bbar_ plus an index from 0 up to the "bar" node's child count, so a missing or
	/// misnamed child breaks the lookup.
	/// </summary>
	[ContextMenu("Init PowerUps Btns")]
	public void InitPowerUpBtnsSet()
	{
		for (int i = 0; i < _PowerUpBtnsSet.Length; ++i)
		{
			// init btn laser
			_PowerUpBtnsSet[i]._BtnLaser = _PowerUpBtnsSet[i]._PowerUpBtnsRoot.transform.FindChild("BtnLaser").GetComponent<TButton>();
			_PowerUpBtnsSet[i]._RendererBtnLaserCircle = _PowerUpBtnsSet[i]._BtnLaser.transform.FindChild("Circle").renderer;
			_PowerUpBtnsSet[i]._RendererBtnLaser = _PowerUpBtnsSet[i]._BtnLaser.transform.FindChild("Icon").renderer;

			// init btn mega bomb
			_PowerUpBtnsSet[i]._BtnMegaBomb = _PowerUpBtnsSet[i]._PowerUpBtnsRoot.transform.FindChild("BtnMagaBomb").GetComponent<TButton>();
			_PowerUpBtnsSet[i]._RendererBtnMegaBombCircle = _PowerUpBtnsSet[i]._BtnMegaBomb.transform.FindChild("Circle").renderer;
			_PowerUpBtnsSet[i]._RendererBtnMegaBomb = _PowerUpBtnsSet[i]._BtnMegaBomb.transform.FindChild("Icon").renderer;

			// init btn Energyshield
			_PowerUpBtnsSet[i]._BtnEnergyShield = _PowerUpBtnsSet[i]._PowerUpBtnsRoot.transform.FindChild("BtnEnergyShield").GetComponent<TButton>();
			_PowerUpBtnsSet[i]._RendererBtnEnergyShieldCircle = _PowerUpBtnsSet[i]._BtnEnergyShield.transform.FindChild("Circle").renderer;
			_PowerUpBtnsSet[i]._RendererBtnEnergyShield = _PowerUpBtnsSet[i]._BtnEnergyShield.transform.FindChild("Icon").renderer;

			// ship info
			_PowerUpBtnsSet[i]._ShipInfo = _PowerUpBtnsSet[i]._PowerUpBtnsRoot.transform.FindChild("ShipInfo").GetComponent<DialogFadeInOut>();
			_PowerUpBtnsSet[i]._ShipInfoHealthPercent = _PowerUpBtnsSet[i]._ShipInfo.transform.FindChild("HealthPercent").GetComponent<TextMesh>();

			// get slots lazer
			Transform	pBarRoot = _PowerUpBtnsSet[i]._BtnLaser.transform.FindChild("bar");
			_PowerUpBtnsSet[i]._LaserSlots = new Renderer[pBarRoot.childCount];
			for(int j = 0; j < pBarRoot.childCount; j++)
			{
				_PowerUpBtnsSet[i]._LaserSlots[j] = pBarRoot.FindChild("lbar_" + j).renderer;
			}

			// get slots EnergyShield
			pBarRoot = _PowerUpBtnsSet[i]._BtnEnergyShield.transform.FindChild("bar");
			_PowerUpBtnsSet[i]._EnergyShieldSlots = new Renderer[pBarRoot.childCount];
			for(int j = 0; j < pBarRoot.childCount; j++)
			{
				_PowerUpBtnsSet[i]._EnergyShieldSlots[j] = pBarRoot.FindChild("sbar_" + j).renderer;
			}

			// get slots megabomb
			pBarRoot = _PowerUpBtnsSet[i]._BtnMegaBomb.transform.FindChild("bar");
			_PowerUpBtnsSet[i]._MegaBombSlots = new Renderer[pBarRoot.childCount];
			for(int j = 0; j < pBarRoot.childCount; j++)
			{
				_PowerUpBtnsSet[i]._MegaBombSlots[j] = pBarRoot.FindChild("bbar_" + j).renderer;
			}
		}
	}

	/// <summary>
	/// One fire-rate indicator: its renderer, its active and inactive colours, and the blinker
	/// InitFireRateSlots starts.
	/// </summary>
	[Serializable]
	public class FirerateData
	{
		public Renderer					_Renderer = null;
		public Color					_ColorActive;
		public Color					_ColorNotActive;
		public BlinkRenderer			_BlinkRenderer = null;
	}

	/// <summary>
	/// One placement of the power-up buttons: each button with its icon and circle renderers, its
	/// fade, its charge-slot renderers, and the ship-info health text.
	/// </summary>
	[Serializable]
	public class PowerUpBtnsSet
	{
		public Transform			_PowerUpBtnsRoot = null;

		public Renderer				_RendererBtnLaserCircle = null;
		public Renderer				_RendererBtnLaser = null;
		public TButton				_BtnLaser = null;
		public DialogFadeInOut		_FadeLaser = null;

		public Renderer				_RendererBtnMegaBombCircle = null;
		public Renderer				_RendererBtnMegaBomb = null;
		public TButton				_BtnMegaBomb = null;
		public DialogFadeInOut		_FadeMegaBomb = null;

		public Renderer				_RendererBtnEnergyShieldCircle = null;
		public Renderer				_RendererBtnEnergyShield = null;
		public TButton				_BtnEnergyShield = null;
		public DialogFadeInOut		_FadeEnergyShield = null;

		public DialogFadeInOut		_ShipInfo = null;
		public TextMesh				_ShipInfoHealthPercent = null;

		public Renderer[]			_LaserSlots = null;
		public Renderer[]			_EnergyShieldSlots = null;
		public Renderer[]			_MegaBombSlots = null;
	}

	/// <summary>
	/// A stage-goal icon. Visible and Failed are write-only. Setting Failed to true shows the
	/// failed overlay and plays its sound if one is assigned.
	/// </summary>
	[Serializable]
	public class StatusIcon
	{
		public GameObject	_Root = null;
		public GameObject	_Failed = null;
		public AudioSource	_SfxFailed = null;

		public bool Visible
		{
			set
			{
				_Root.SetActive(value);
			}
		}

		public bool Failed
		{
			set
			{
				_Failed.SetActive(value);
				if (value && _SfxFailed != null)
				{
					_SfxFailed.Play();
				}
			}
		}
	}
}
