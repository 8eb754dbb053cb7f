/*
 * Drives a player spaceship: it builds the weapons listed in WeaponSlots, moves and rolls the ship
 * each frame according to its EState, and applies damage from bullets, rammed enemies and bonuses
 * to the shield. Awake and Init subscribe to static events of Stage, bonuses, input and the final
 * sequences, and OnDestroy removes those handlers. A game runs EvStartGame, then
 * _DelayedFlyingStart one second later, then BeginFlying one second after that, taking the state
 * from FLYING_INTO through FLYING_START to FLYING. Input handlers only write m_vMoveTarget,
 * m_vMoveTargetOffset and m_vLastJoystickInput; Update reads them through the per-state methods
 * and turns them into a position and a ShipModel roll through the shared integrator. The static
 * singleton is the last Player to wake, and secondPlayer is read to decide when weapons drop on
 * death.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class Player : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so with two players it points at whichever woke last; LooseWeapons and
	/// CleanupCollectedUpgrades act on it, not on this.
	/// </summary>
	public static Player singleton;
	public static Player secondPlayer;

	public bool god_mode;
	public Transform ShipModel;
	public Transform AnimHelper;
	public PlayerWeaponSlot[] WeaponSlots;
	public GameObject KillPrefab;
	public GameObject MalfunctionFX;
	public ParticleSystem EngineFx;
	public float _BaseShield;
	public float _BaseSpeed;
	public SphereCollider _ShipCollider;
	public GameObject _MagnetPrefab;
	public GameObject _EnergyShieldPrefab;
	public GameObject _ShieldPrefab;
	public GameObject _MegaBombPrefab;
	public Renderer _DamageRenderer;
	public Material[] _DamageMaterials;

	[HideInInspector]
	public bool _BezStrzelania = false;

	[HideInInspector]
	public float	m_fReviveTimer		 = 0.0f;

	private		bool		invincibility;
	protected	int			enemy_layer;
	protected	float		przechyl;
	private		Vector3		debug;
	protected	Vector3		current_velocity;
	protected	Vector3		m_vColliderPosition;
	protected	Dictionary<eWeaponType, WeaponPlayer>	weapons_dictionary;
	/// <summary>
	/// Squared radius of _ShipCollider, refreshed every Update together with m_vColliderPosition,
	/// so distance checks can skip a square root.
	/// </summary>
	protected	float		m_fSqrColliderRadius;
	protected	List<WeaponPlayer>	weapons_list;
	private		Plane		ground_plane;
	protected	FlashHit	flash;
	private		Weapon_Laser	weapon_laser;
	private		float		m_fSpaceshipTouchOffset;
	private		float		m_fOffsetFinishedTime;
	private		bool		m_bWeaponsEnabled;
	private		bool		m_bPrimaryWeaponsEnabled;
	private		bool		m_bHitByEMP;
	protected	bool		m_bUsedLuckyEnergyShield;
	private		bool		slowmo_active;
	private		bool		m_bEnergyShieldEnabled;
	/// <summary>
	/// Backing field of FlyingState; write through the property so EventFlyingStateChanged fires.
	/// </summary>
	protected	EState		m_eState;
	protected	int			m_nStartStageNumStars;
	protected	Transform	m_COTransform;
	protected	Animation	m_COAnimation;
	protected	ShipEquipment_Magnet		m_COMagnet;
	protected	ShipEquipment_EnergyShield	m_COEnergyShield;
	protected	ShipEquipment_Shield		m_COShield;
	protected	Camera		m_CameraMain;
	protected	Vector3		m_vFlyingIntoOffset;
	protected	Vector3		m_vInputVector;
	private		float		ratio;
	private		Vector3		bullet_hit_force;
	/// <summary>
	/// Added to the joystick roll target in UpdateFlying; it has no assignment here, so it stays at
	/// its default of zero.
	/// </summary>
	private		Vector3		bullet_hit_force_target;

	/// <summary>
	/// Carries the shield as a fraction of its maximum, 0 to 1, not the raw value.
	/// </summary>
	public static event System.Action<float, Player> EventHealthChanged;
	public static event System.Action<Player> EventPlayerCreated;
	public static event System.Action<Player> EventPlayerDestroyed;
	public static event System.Action<Player> EventShipTookDamage;
	public static	event	System.Action< BonusStar, int>	EventStarCollected;
	public static event System.Action EventEndAnimFlyIntoStage;
	public event System.Action<bool> EventEnablePrimaryWeapons;
	public static event System.Action<bool, bool>	EventWeaponsActivated;
	public static event System.Action<ShipEquipment_EnergyShield, Vector3> EventEnergyShieldPreventedDamage;
	public static	event System.Action<eWeaponType>	EventFireRateChanged;
	public event System.Action<Player.EState> EventFlyingStateChanged;
	public static event System.Action EventPlayerGamePadDisconnected;

	/// <summary>
	/// One entry per weapon to build: Init instantiates _WeaponPrefab at _Pivot and parents it
	/// there, so the weapon follows the pivot.
	/// </summary>
	[Serializable]
	public class PlayerWeaponSlot
	{
		public WeaponPlayer _WeaponPrefab;
		public Transform	_Pivot;
	}

	/// <summary>
	/// Update dispatches on this value; WINGMAN_FLYING_INTO and WINGMAN_FLYING have no case there,
	/// and GHOST moves like FLYING.
	/// </summary>
	public enum EState
	{
		NOT_ACTIVE,
		FLYING_INTO,
		FLYING_START,
		FLYING,
		REVIVING,
		DESTROYED,
		FLAYING_OUT,
		DEBUG_MODE,
		PAUSE,
		FLYING_INTO_EXIT,
		FLYING_INTO_OFFSET,
		WINGMAN_FLYING_INTO,
		WINGMAN_FLYING,
		GHOST,
		COOP_FLYING_INTO
	};

	public int	StartStageNumStars
	{
		get
		{
			return m_nStartStageNumStars;
		}
	}

	public float Shield
	{
		get
		{
			return m_fCurrentShield;
		}
		set
		{
			// Clamps to [0, m_fCurrentMaxShield]: with a maximum of 11, setting 15 stores 11 and
			// setting -2 stores 0. The event and damage material then see the clamped value.
			m_fCurrentShield = Mathf.Clamp(value, 0.0f, m_fCurrentMaxShield);

			if (null != EventHealthChanged)
			{
				EventHealthChanged(m_fCurrentShield / m_fCurrentMaxShield, this);
			}

			// Higher damage phase means less shield left; with 11 maximum and 8.25 left the phase
			// is 0.25.
			SetDamageMaterial(1.0f - this.Shield01());
		}
	}

	public float Shield01()
	{
		return m_fCurrentShield / m_fCurrentMaxShield;
	}

	public float AccelerationTime = 0.2f;
	public float _JoystickSpeed = 1.0f;
	public float _SpaceshipTouchOffset = 0.4f;

	/// <summary>
	/// Index 1 makes IsAutofire true, so primary weapons of that player fire without a held button.
	/// </summary>
	protected	int	m_nControllerIdx = 1;

	/// <summary>
	/// Screen fraction at the top and bottom where GetMainPlanePosition fades out the touch offset;
	/// Init recomputes it from the screen size.
	/// </summary>
	private float m_fHideShipMargin	= 0.25f;

	public Vector3	Position
	{
		get
		{
			return m_COTransform.position;
		}
	}

	public Vector3	ColliderPosition
	{
		get
		{
			return m_vColliderPosition;
		}
	}

	public float	SqrColliderRadius
	{
		get
		{
			return m_fSqrColliderRadius;
		}
	}

	public	bool	IsHitByEMP
	{
		get
		{
			return m_bHitByEMP;
		}
	}

	public	float	FlyingIntoNormalizedTime
	{
		get
		{
			// Maps height above the play plane to progress: y = 5 gives 0, y = 2.5 gives 0.5, y =
			// 0 gives 1; any |y| of 5 or more gives 0.
			return 1.0f - Mathf.Clamp01(Mathf.Abs(Position.y)/5.0f);
		}
	}

	protected	GameSettings.EControlType	m_eControllerType	= GameSettings.EControlType.JOYSTICK;

	protected	RK4 integrator = new RK4();

	/// <summary>
	/// -1 means no touch is steering; touch handlers only claim a new steering touch while it is
	/// -1.
	/// </summary>
	protected	int	m_nSteerTouchID		= -1;

	protected	float	m_fCurrentMaxShield	= 11.0f;
	protected	float	m_fCurrentShield	= 11.0f;
	protected	float	m_fCurrentSpeed		= 6.0f;
	protected	float	m_fInitSphereColliderRadius	= 0.32f;

	protected	Vector3	m_vMoveTarget		= Vector3.zero;
	protected	Vector3	m_vMoveTargetOffset	= new Vector3(0.0f, 0.0f, 0.0f);
	protected	Vector3	m_vLastJoystickInput= Vector3.zero;

	protected	List<Enemy>	m_EnemiesToRam	= new List<Enemy>();

	public int	ControllerIdx
	{
		get
		{
			return m_nControllerIdx;
		}
		set
		{
			m_nControllerIdx = value;
		}
	}

	public	GameSettings.EControlType	ControllerType
	{
		get
		{
			return m_eControllerType;
		}
	}

	public float	FlyingIntoOffsetX
	{
		set
		{
			// Only the singleton switches into FLYING_INTO_OFFSET; any other Player just stores
			// the offset, which UpdateCoopFlyingInto reads.
			if (singleton == this)
			{
				FlyingState = EState.FLYING_INTO_OFFSET;
			}

			m_vFlyingIntoOffset.x = value;
		}
	}

	public	bool	IsFlyingInto
	{
		get
		{
			return (FlyingState == EState.FLYING_INTO || FlyingState == EState.FLYING_INTO_OFFSET);
		}
	}

	public	bool	IsFlying
	{
		get
		{
			return (FlyingState == EState.FLYING);
		}
	}

	public	bool	IsFlyingIntoExit
	{
		get
		{
			return (FlyingState == EState.FLYING_INTO_EXIT);
		}
	}

	public	bool	IsDestroyed
	{
		get
		{
			// REVIVING counts as destroyed here, although UpdateReviving already lets the ship
			// move.
			return ((FlyingState == EState.DESTROYED) || (FlyingState == EState.REVIVING));
		}
	}
	
	public float CurrentMaxShield
	{
		get
		{
			return m_fCurrentMaxShield;
		}
	}

	public	bool	WeaponsEnabled
	{
		get
		{
			return m_bWeaponsEnabled;
		}
	}

	public	EState	FlyingState
	{
		get
		{
			return m_eState;
		}
		set
		{
			m_eState = value;

			if (null != EventFlyingStateChanged)
			{
				EventFlyingStateChanged(m_eState);
			}
		}
	}

	/// <summary>
	/// True only for controller index 1, whatever input device is in use.
	/// </summary>
	protected bool IsAutofire
	{
		get
		{
			if (m_nControllerIdx == 1)
			{
				return true;
			}

			return false;
		}
	}

	protected virtual void Awake()
	{
		// Claims the static singleton before Init, because Init and the handlers it subscribes
		// compare against singleton.
		singleton = this;

		// Input stays off until BeginFlying switches it on after the fly-in; the controller index
		// never drops below 1.
		GameInput.IsActive		= false;
		m_nControllerIdx		= Mathf.Max(1, GameInput.DefaultGamePadID);

		Init();

		// Recorded after Init so it holds the star count at the moment this ship wakes, exposed as
		// StartStageNumStars.
		m_nStartStageNumStars	= SaveGame.CurrentNumCollectedStars;
	}

	protected void Init()
	{
		m_COAnimation			= animation;
		m_COTransform			= transform;
		m_CameraMain			= Camera.main;

		// Scales touch tuning to the physical screen. For 768 x 1024 pixels at 132 DPI:
		// fWorldWidth = 0.75 / (1024/768) = 0.5625, diagonal = 1280 / 132 ≈ 9.70 in, scalar ≈ 9.7
		// / 9.70 / 0.5625 ≈ 1.78, giving a hide margin of min(0.25, 0.14) = 0.14 and a touch
		// offset of 0.4 × 1.78 ≈ 0.71.
		float fScreenWidth	= ScreenManager.ScreenWidth;
		float fScreenHeight	= ScreenManager.ScreenHeight;
		float fWorldWidth	= 0.75f;//screen width - the width in world space that was visible in the original resolution
		fWorldWidth			/= fScreenHeight / fScreenWidth;//dividing by ratio (fScreenHeight / fScreenWidth)
		float fScreenDPI	= ScreenManager.ScreenDPI;//pixels per inch

		// A zero or negative DPI from the platform would break the diagonal division, so a fixed
		// density takes its place.
		if (fScreenDPI <= 0.0f)
		{
			fScreenDPI = 94.34f;
		}

		float	fScreenDiagonalSize	= Mathf.Sqrt(fScreenWidth * fScreenWidth + fScreenHeight * fScreenHeight) / fScreenDPI;//diagonal size in inches
		float	fResolutionScalar	= 9.7f /* min/max bounds on the screen in the original resolution */ / fScreenDiagonalSize / fWorldWidth;

		m_fHideShipMargin	= Mathf.Min(0.25f, 0.25f / fResolutionScalar);
		m_fSpaceshipTouchOffset	= _SpaceshipTouchOffset * fResolutionScalar;

		//create weapons
		weapons_dictionary = new Dictionary<eWeaponType, WeaponPlayer>();	weapons_list = new List<WeaponPlayer>();
		// Every weapon starts with its GameObject inactive and its component disabled;
		// InitWeaponsAndShield and EnableWeapons switch them on later. Dictionary.Add throws if
		// two slots build the same eWeaponType.
		for (int i = 0; i < WeaponSlots.Length; ++i)
		{
			WeaponPlayer	WeaponObject = Instantiate(WeaponSlots[i]._WeaponPrefab, WeaponSlots[i]._Pivot.position, WeaponSlots[i]._Pivot.rotation) as WeaponPlayer;
			WeaponObject._Player = this;
			WeaponObject.transform.parent	= WeaponSlots[i]._Pivot;
			weapons_dictionary.Add(WeaponObject.type, WeaponObject);
			weapons_list.Add(WeaponObject);
			WeaponObject.gameObject.SetActive(false);
			WeaponObject.enabled = false;
		}

		// The laser slot is required: the indexer throws if no slot built a Laser, and its fire
		// events hide the shot weapons while it fires.
		weapon_laser = (Weapon_Laser)weapons_dictionary[eWeaponType.Laser];
		weapon_laser.EventFireStarted += EvLaserStarted;
		weapon_laser.EventFireStopped += EvLaserStopped;

		weapon_laser.gameObject.SetActive(true);

		m_fCurrentSpeed = _BaseSpeed;

		enemy_layer = GameSettings.EnemyLayer;
		flash = GetComponent<FlashHit>();
		// A ship without FlashHit logs and pauses the editor, because TakeDamage and ReviveShip
		// call flash unconditionally.
		if (!flash)
		{
			Debug.Log(	"pojazd " + name + " nie ma flasha!!" );
			Debug.Break();
		}

		Stage.EventGameOver		+= EvGameOver;
		Stage.EventGameCompleted+= EvGameCompleted;
		Stage.EventStartGame	+= EvStartGame;
		Stage.EventQuitGame		+= EvQuitGame;

		ShipEquipment_EnergyShield.EventActivated	+= EvEnergyShieldActivated;
		ShipEquipment_EnergyShield.EventDeactivated	+= EvEnergyShieldDeactivated;

		Bonus.EventCollected					+= EvCollectedBonus;
		BonusShield.EventShieldCollected		+= EvCollectedShield;
		BonusSingleShot.EventSingleShotCollected+= EvSingleShotCollected;
		BonusMissile.EventMissileCollected		+= EvMissileCollected;
		BonusEnergyShield.EventEnergyShieldCollected+= EvCollectedEnergyShield;

		DialogGamePanel.EventBtnEnergyShieldPressed	+= EvBtnEnergyShieldPressed;
		DialogGamePanel.EventBtnLaserPressed		+= EvBtnlaserPressed;

		GameInput.EventGamePadConnected			+= EvGamePadConnected;
		GameInput.EventGamePadDisconnected		+= EvGamePadDisconnected;
		GameInput.EventGamePadActivated			+= EvGamePadActivated;
		GameInput.EventGamePadDeactivated		+= EvGamePadDeactivated;
		GameInput.EventDefaultGamePadChanged	+= EvDefaultGamePadChanged;

		FinalBossSequence.EventSequenceStarted	+= EvStage8SequenceStarted;
		OutroSequence.EventSequenceStarted		+= EvStage8SequenceStarted;

		ground_plane = new Plane(Vector3.up, Vector3.zero);

		// Computed once here, where m_fCurrentSpeed equals _BaseSpeed, so the InverseLerp input is
		// 1: (1 - 0.1) / 1.1 ≈ 0.818, then Lerp(2, 28, 0.182) ≈ 6.73. UpdateFlying multiplies
		// touch velocity by it to get the roll target.
		ratio = Mathf.InverseLerp(0.1f, 1.2f, m_fCurrentSpeed / _BaseSpeed);
		ratio = Mathf.Lerp(2.0f, 28.0f, 1.0f - ratio);

		EnableWeapons(false);

		integrator.k = 50.0f;

		// God mode from the Inspector only survives in the editor; GameSettings.GodMode can still
		// switch it on anywhere.
		if (!Application.isEditor)
		{
			god_mode = false;
		}
		if (GameSettings.GodMode)
		{
			god_mode = true;
		}

		//start flying
		FlyingState = EState.FLYING_INTO;
		// The fly-in starts slightly behind the centre line; UpdateFlyingInto adds this offset to
		// its wandering target.
		m_vFlyingIntoOffset.z = -0.25f;

		LaunchPlayerCreatedEvent();
	}

	private void		OnEnable()
	{
		LoadCollectedUpgrades();
	}

	private void		OnDisable()
	{
		StoreCollectedUpgrades();
	}

	protected virtual void OnDestroy()
	{
		// Mirrors every subscription from Init, EvStartGame and RegisterInput, so a destroyed ship
		// leaves no handlers on the static events.
		Stage.EventGameOver		-= EvGameOver;
		Stage.EventGameCompleted-= EvGameCompleted;
		Stage.EventStartGame	-= EvStartGame;
		Stage.EventQuitGame		-= EvQuitGame;

		if (weapon_laser != null)
		{
			weapon_laser.EventFireStarted -= EvLaserStarted;
			weapon_laser.EventFireStopped -= EvLaserStopped;
		}

		ShipEquipment_EnergyShield.EventActivated	-= EvEnergyShieldActivated;
		ShipEquipment_EnergyShield.EventDeactivated	-= EvEnergyShieldDeactivated;

		BonusSingleShot.EventSingleShotCollected-= EvSingleShotCollected;
		BonusMissile.EventMissileCollected		-= EvMissileCollected;
		Bonus.EventCollected					-= EvCollectedBonus;
		BonusShield.EventShieldCollected		-= EvCollectedShield;
		BonusEnergyShield.EventEnergyShieldCollected-= EvCollectedEnergyShield;

		DialogGamePanel.EventBtnEnergyShieldPressed	-= EvBtnEnergyShieldPressed;
		DialogGamePanel.EventBtnLaserPressed		-= EvBtnlaserPressed;

		GameSettings.EventControlTypeChanged	-= EvControlTypeChanged;
		GameInput.EventGamePadConnected			-= EvGamePadConnected;
		GameInput.EventGamePadDisconnected		-= EvGamePadDisconnected;
		GameInput.EventGamePadActivated			-= EvGamePadActivated;
		GameInput.EventGamePadDeactivated		-= EvGamePadDeactivated;
		GameInput.EventDefaultGamePadChanged	-= EvDefaultGamePadChanged;

		FinalBossSequence.EventSequenceStarted	-= EvStage8SequenceStarted;
		OutroSequence.EventSequenceStarted		-= EvStage8SequenceStarted;

		UnregisterStage8Events();

		// Clears the steering touch so no stale id survives if input is registered again.
		m_nSteerTouchID	= -1;

		UnregisterInput();
	}

	void Start()
	{
		// Runs after every Awake, so secondPlayer may already be set when InitWeaponsAndShield
		// picks the damage materials.
		InitWeaponsAndShield();
	}

	protected virtual void Update()
	{
		switch (FlyingState)
		{
		case EState.NOT_ACTIVE:

			break;

		case EState.FLYING_INTO:
		{
			UpdateFlyingInto();
		}
		break;

		case EState.COOP_FLYING_INTO:
		{
			UpdateCoopFlyingInto();
		}
		break;

		case EState.FLYING_INTO_OFFSET:
		{
			UpdateFlyingIntoOffset();
		}
		break;

		case EState.FLYING_START:
		{
			UpdateFlyingIntoExit();
		}
		break;

		case EState.FLYING:
		case EState.GHOST:
			{
				UpdateFlying();
			}
			break;

		case EState.PAUSE:
			{
			}
			break;

		case EState.REVIVING:
			{
				UpdateReviving();
			}
			break;

		case EState.DESTROYED:
			{
				UpdateDestroyed();
			}
			break;

		case EState.FLAYING_OUT:
			{
				UpdateFlyingOut();
			}
			break;

		case EState.DEBUG_MODE:
			{
				UpdateFlyingDebug();
			}
			break;
		}

		// The collider centre is rotated with the ship, giving the world position other code reads
		// through ColliderPosition.
		m_vColliderPosition		= m_COTransform.position + m_COTransform.rotation * _ShipCollider.center;
		m_fSqrColliderRadius	= _ShipCollider.radius * _ShipCollider.radius;

		// Runs after the state update in every state, including NOT_ACTIVE and PAUSE.
		RamEnemies();
	}

	protected void	RamEnemies()
	{
		if (m_EnemiesToRam != null)
		{
			// Loops over a copy, so removing an entry during the loop, as EvEnemyDestroyed does,
			// cannot break the enumeration.
			foreach (Enemy coEnemy in m_EnemiesToRam.ToArray())
			{
				if (coEnemy != null)
				{
					// Ram damage scales with frame time: an enemy with damage 1 at 60 fps deals 1
					// × 30 / 60 = 0.5 per frame, 30 per second, and is still filtered by
					// TakeDamage's state and shield rules.
					TakeDamage(coEnemy.damage * 1.0f * 30.0f * Time.deltaTime, coEnemy.Position);

					// The ship deals 90 damage per second, or 10000 per second with the energy
					// shield up; at 60 fps that is 1.5 or about 167 per frame.
					float	fDamage = (m_bEnergyShieldEnabled ? 10000 : 90) *  Time.deltaTime;
					coEnemy.TakeDamage(fDamage);

					if (coEnemy.IsDestroyed && m_bEnergyShieldEnabled)
					{
						coEnemy.IsDestroyedByEnergyShield = true;
					}
				}
			}
		}
	}


	private void		UpdateFlyingDebug()
	{
		// Moves the ship back and forth between x = -3.5 and 3.5 one unit above the plane, one
		// full sweep every 7 seconds.
		m_COTransform.localPosition	= new Vector3(Mathf.PingPong(Time.time * 2.0f, 7.0f) - 3.5f, 0.0f, -1.0f);
	}

	private void		UpdateFlyingInto()
	{
		// Time runs from m_fOffsetFinishedTime, so the wandering pattern restarts from its first
		// phase when UpdateFlyingIntoOffset hands over.
		float	fTime	= (Time.time - m_fOffsetFinishedTime) * 0.9f;
		
		// Sums of slow sines make the ship drift: x stays within ±0.36, z within ±0.06, and y
		// wobbles ±0.15 around 5 above the plane.
		m_vMoveTarget.x	= (Mathf.Sin(1.0f + fTime * 0.3f) * 0.6f + Mathf.Sin(5.0f + fTime * 1.4f) * 0.4f) * (0.2f + Mathf.Sin(fTime * 0.1f)) * 0.3f;
		m_vMoveTarget.z	= (Mathf.Sin(3.0f + fTime * 1.3f) * 0.3f + Mathf.Sin(2.0f + fTime * 0.7568f) * 0.3f) * 0.1f;
		m_vMoveTarget.y	= 5.0f + Mathf.Sin(1.0f + fTime * 0.3f) * 0.5f * 0.3f;

		m_vMoveTarget	+= m_vFlyingIntoOffset;

		// The roll is read before the integrator is updated, so this frame uses last frame's
		// value.
		przechyl              = integrator.getValue();
		current_velocity.x    = -przechyl;
		
		// Moves 2 × deltaTime of the remaining distance each frame, about 1/30 at 60 fps, so the
		// ship eases towards the target.
		Vector3	vMove	= Vector3.Lerp(m_COTransform.localPosition, m_vMoveTarget + m_vMoveTargetOffset, 2.0f * Time.deltaTime);
		// The roll target grows with how far the ship lags the target on x, so it banks harder the
		// further it must travel.
		integrator.setTarget((m_COTransform.localPosition.x - m_vMoveTarget.x) * 400.0f);
		integrator.b = 5.0f;
		integrator.Update(Time.deltaTime);
		
		// Clamped to ±50 degrees around the forward axis whatever the integrator returns.
		Quaternion	qRotation	= Quaternion.AngleAxis(Mathf.Clamp(przechyl, -50.0f, 50.0f), Vector3.forward );

		m_COTransform.localPosition = vMove;
		ShipModel.localRotation = qRotation;
	}

	private void		UpdateCoopFlyingInto()
	{
	    float fTime = (Time.time - m_fOffsetFinishedTime) * 0.9f;
	    // The coop fly-in aims straight at the stored offset with no wandering; the 40 multiplier
	    // gives a gentler roll than UpdateFlyingInto's 400.
	    m_vMoveTarget = m_vFlyingIntoOffset;

	    // Once within 0.1 of the target x the offset snaps to the current x and the time is
	    // stamped, but the state does not change here.
	    if (Mathf.Abs(Position.x - m_vFlyingIntoOffset.x) < 0.1f)
	    {
	        m_vFlyingIntoOffset.x = Position.x;
	        m_fOffsetFinishedTime = Time.time;
	    }

		przechyl              = integrator.getValue();
		current_velocity.x    = -przechyl;
		
		Vector3	vMove	= Vector3.Lerp(m_COTransform.localPosition, m_vMoveTarget + m_vMoveTargetOffset, 2.0f * Time.deltaTime);
		integrator.setTarget((m_COTransform.localPosition.x - m_vMoveTarget.x) * 40.0f);
		integrator.b = 5.0f;
		integrator.Update(Time.deltaTime);
		
		Quaternion	qRotation	= Quaternion.AngleAxis(Mathf.Clamp(przechyl, -50.0f, 50.0f), Vector3.forward );

		m_COTransform.localPosition = vMove;
		ShipModel.localRotation = qRotation;
	}

	private void		UpdateFlyingIntoOffset()
	{
		m_vMoveTarget.x	= 0.0f;
		m_vMoveTarget.z	= 0.0f;
		m_vMoveTarget.y	= 5.0f;

		m_vMoveTarget	+= m_vFlyingIntoOffset;

		// Within 0.1 on x the target x snaps to the ship and the time is stamped, which hands over
		// to UpdateFlyingInto at fTime zero without a jump.
		if (Mathf.Abs(Position.x - m_vFlyingIntoOffset.x) < 0.1f)
		{
			m_vFlyingIntoOffset.x = Position.x;
			m_fOffsetFinishedTime = Time.time;
			FlyingState = EState.FLYING_INTO;
		}
		
		przechyl              = integrator.getValue();
		current_velocity.x    = -przechyl;

		// Half the easing rate of the other fly-ins and a ±40 degree roll clamp for this sideways
		// move.
		Vector3	vMove	= Vector3.Lerp(m_COTransform.localPosition, m_vMoveTarget + m_vMoveTargetOffset, 1.0f * Time.deltaTime);
		integrator.setTarget((m_COTransform.localPosition.x - m_vMoveTarget.x) * 40.0f);
		integrator.b = 10.0f;
		integrator.Update(Time.deltaTime);
		
		Quaternion	qRotation	= Quaternion.AngleAxis(Mathf.Clamp(przechyl, -40.0f, 40.0f), Vector3.forward );

		m_COTransform.localPosition = vMove;
		ShipModel.localRotation = qRotation;
	}

	private void		UpdateFlyingIntoExit()
	{
		integrator.b = 5.0f;
		// In FLYING_START the roll settles towards zero while SmoothDamp brings the ship to its
		// clamped target; the maximum speed passed is m_fCurrentSpeed × 60 × deltaTime.
		integrator.setTarget(0);
		integrator.Update(Time.deltaTime);

		przechyl			= integrator.getValue();

		Quaternion	qRotation	= Quaternion.AngleAxis(Mathf.Clamp(przechyl, -50.0f, 50.0f), Vector3.forward	);

		m_COTransform.localPosition	= Vector3.SmoothDamp (m_COTransform.localPosition, ClampScenePosition(m_vMoveTarget + m_vMoveTargetOffset), ref current_velocity, AccelerationTime, m_fCurrentSpeed * 60.0f * Time.deltaTime);
		ShipModel.localRotation		= qRotation;
	}

	private void		UpdateFlying()
	{
		Vector3	vMove;

		// Touch modes follow m_vMoveTarget through SmoothDamp with a banking roll from the
		// velocity; joystick mode places the ship on the clamped target directly.
		if (m_eControllerType != GameSettings.EControlType.JOYSTICK)
		{
			if (m_eControllerType == GameSettings.EControlType.TOUCH && ControllerIdx == 1)
			{
				// Called each frame for player 1 under TOUCH; EvTouchDown only acts while no touch
				// is steering, so this re-grabs a touch as soon as the old one ends.
				EvTouchDown(-1);
			}

			integrator.b = 5.0f;
			integrator.setTarget(current_velocity.x * ratio);
			integrator.Update(Time.deltaTime);
			przechyl			= integrator.getValue();

			vMove = Vector3.SmoothDamp(m_COTransform.localPosition, ClampScenePosition(m_vMoveTarget + m_vMoveTargetOffset), ref current_velocity, AccelerationTime, m_fCurrentSpeed * 50.0f * Time.deltaTime);
		}
		else
		{
			integrator.b = 5.0f;
			// The joystick roll target scales the last input by the speed ratio: input x = 1 at
			// base speed gives 50.
			integrator.setTarget(m_vLastJoystickInput.x * (m_fCurrentSpeed / _BaseSpeed) * 50.0f + bullet_hit_force.x * 1.0f);
			integrator.Update(Time.deltaTime);
			przechyl		= integrator.getValue();

			vMove = ClampScenePosition(m_vMoveTarget);
		}

		Quaternion	qRotation	= Quaternion.AngleAxis(Mathf.Clamp(-przechyl, -50.0f, 50.0f), Vector3.forward);

		// Velocity z of 1 maps to a start speed of -1.5, 0 to -1.0 and -1 to -0.5.
		float	vSpeed = Mathf.InverseLerp(-1.0f, 1.0f, -current_velocity.z);
		EngineFx.startSpeed = Mathf.Lerp(-1.5f, -0.5f, vSpeed);

		m_COTransform.localPosition = vMove;
		ShipModel.localRotation		= qRotation;
	}

	private void		UpdateReviving()
	{
		// The timer also counts down during ReviveShip's delay, because the state is already
		// REVIVING then.
		m_fReviveTimer -= Time.deltaTime;

		if (m_fReviveTimer <= 0.0f)
		{
			FlyingState	= EState.FLYING;
		}

		// The ship keeps flying while reviving, and TakeDamage ignores damage in this state.
		UpdateFlying();
	}

	private void		UpdateDestroyed()
	{
	}

	private void		UpdateFlyingOut()
	{
		float	fTime	= Mathf.Repeat(Time.time * 0.5f, 10.0f);
		// The integrator damping wobbles between 3.5 and 6.5 by Perlin noise; fTime loops every 20
		// seconds.
		integrator.b = 5.0f + ((Mathf.PerlinNoise(fTime, fTime) - 0.5f) * 3.0f);
		integrator.setTarget(0);
		integrator.Update(Time.deltaTime);
		przechyl			= integrator.getValue();
		
		// No ClampScenePosition here, so the target pushed 20 units forward by EvGameCompleted can
		// carry the ship off screen.
		Vector3	vMove	= Vector3.SmoothDamp(m_COTransform.localPosition, m_vMoveTarget + m_vMoveTargetOffset, ref current_velocity, AccelerationTime, m_fCurrentSpeed * 60.0f * Time.deltaTime);
		Quaternion	qRotation	= Quaternion.AngleAxis(Mathf.Clamp(-przechyl, -50.0f, 50.0f), Vector3.forward	);
		
		float	vSpeed = Mathf.InverseLerp(-1.0f, 1.0f, -current_velocity.z);
		EngineFx.startSpeed = Mathf.Lerp(-1.5f, -0.5f, vSpeed);

		m_COTransform.localPosition = vMove;
		ShipModel.localRotation		= qRotation;
	}

	void		OnDrawGizmos()
	{
	}

	/// <summary>
	/// Applies damage in this order: flash, energy shield, invulnerability and state checks, then
	/// shield loss or the lucky energy shield, and finally destruction at zero.
	/// </summary>
	public void		TakeDamage(float dmg, Vector3 vDamagePos, float fEnergyShieldPenetration	= 0.0f)
	{
		if (dmg > 0.0f)
		{
			// The flash plays for any positive damage, even when the shield or state below absorbs
			// it.
			flash.FlashOnce(0.1f);

			if (m_bEnergyShieldEnabled)
			{
				if (null != EventEnergyShieldPreventedDamage)
				{
					EventEnergyShieldPreventedDamage(m_COEnergyShield, vDamagePos);
				}

				// With the energy shield up, damage is blocked unless the penetration is above
				// 0.001; penetration 0.5 turns 4 damage into 2.
				if (fEnergyShieldPenetration <= 0.001f)
				{
					return;
				}
				else
				{
					dmg *= fEnergyShieldPenetration;
				}
			}

			// Damage only lands in FLYING or WINGMAN_FLYING, so fly-ins, REVIVING, FLYING_START
			// and GHOST ignore it.
			if (god_mode || invincibility ||
				(FlyingState != EState.FLYING && FlyingState != EState.WINGMAN_FLYING))
			{
				return;
			}

			// Non-lethal hits only lower the shield; EventShipTookDamage is raised only in FLYING.
			if (Shield - dmg > 0.0f)
			{
				Shield -= dmg;

				if (null != EventShipTookDamage && FlyingState == EState.FLYING)
				{
					EventShipTookDamage(this);
				}
			}
			else
			{
				// A lethal hit may be replaced once per ship by a free energy shield, with a
				// random chance from CardsManager. With 3 shield left and 5 damage, a successful
				// roll leaves the shield at 3; otherwise it drops to 0 and the ship is destroyed.
				if (!m_bUsedLuckyEnergyShield && TSingleton<CardsManager>.singleton.HasLuckyEnergyShield && UnityEngine.Random.value <= TSingleton<CardsManager>.singleton.LuckyEnergyShieldModificator)
				{
					m_bUsedLuckyEnergyShield	= true;

					bool	bAlreadyCollected		= SaveGame.CollectedNumEnergyShield > 0;
					SaveGame.CollectedNumEnergyShield	= Mathf.Max(SaveGame.CollectedNumEnergyShield, 1);

					// m_COEnergyShield must exist here; InitShipEquipment creates it whenever
					// HasLuckyEnergyShield is set.
					m_COEnergyShield.SetUpgradeLvl(Mathf.Max(SaveGame.UpgradeLevelEnergyShield, 0), SaveGame.CollectedNumEnergyShield);
					m_COEnergyShield.ActivateOnce();
					m_COEnergyShield.CurrentActiveTime		= TSingleton<CardsManager>.singleton._LuckyEShieldActiveTime;

					// The saved count was raised to at least 1 for the free use; when it was
					// already above zero it gets one extra.
					if (bAlreadyCollected)
					{
						SaveGame.CollectedNumEnergyShield++;	//because we got one for free, so increase counter
					}
				}
				else
				{
					Shield -= dmg;
				}

				if (Shield <= 0.0f)
				{
					EvShipDestroyed();

					// The GameObject is deactivated after EvShipDestroyed, which stops Update and
					// the trigger callbacks.
					gameObject.SetActive(false);
				}
			}
		}
	}

	public	void		TakeBulletDamage(Bullet bullet)
	{
		if (bullet != null)
		{
			TakeDamage(bullet.Damage, bullet.RealPosition);
		}
	}

	void SetDamageMaterial(float phase)
	{
		if(_DamageRenderer){
			// Picks a material by rounding phase × (count - 1): with four materials a phase of
			// 0.25 gives index RoundToInt(0.75) = 1. Phase must stay within 0 to 1 to index inside
			// the array.
			_DamageRenderer.material = _DamageMaterials[Mathf.RoundToInt((_DamageMaterials.Length-1)*phase)];
		}
	}

	/// <summary>
	/// Coroutine that enters REVIVING at once, waits fDelayTime, then flashes for 2 seconds and
	/// restores model, collider, shot weapons and a full shield.
	/// </summary>
	public IEnumerator ReviveShip(float fDelayTime, float fReviveTime)
	{
		m_fReviveTimer		= fReviveTime;
		FlyingState			= EState.REVIVING;

		if (fDelayTime > 0.0f)
		{
			yield return new WaitForSeconds(fDelayTime);
		}

		flash.FlashPeriod(0.1f, 2.0f);

		ShipModel.gameObject.SetActive(true);
		_ShipCollider.enabled = true;
		if (weapons_dictionary.ContainsKey(eWeaponType.DoubleShot))
		{
		// DoubleShot is shown only when the save says it is equipped; SingleShot always comes
		// back.
		weapons_dictionary[eWeaponType.DoubleShot].gameObject.SetActive(EquippedDoubleShot());
		}
		weapons_dictionary[eWeaponType.SingleShot].gameObject.SetActive(true);

		// Goes through the Shield setter so health listeners and the damage material see the full
		// shield.
		Shield				= m_fCurrentMaxShield;
	}

	protected virtual void EvShipDestroyed()
	{
		// Records on the Stage that this stage saw the ship take damage.
		TSingleton<Stage>.singleton._Stats_ShipTookDamage	= true;

		FlyingState = EState.DESTROYED;
		ShipModel.gameObject.SetActive(false);
		_ShipCollider.enabled = false;

		CameraFX.Shake(CameraFX.ShakeType.Big, this.Position);

		if (weapon_laser.IsFiring)
		{
			weapon_laser.Stop();
		}

		Instantiate(KillPrefab, m_COTransform.position, Quaternion.identity);

		// Weapons drop only when every player is in DESTROYED: the singleton must be, and
		// secondPlayer must be absent or destroyed too. Whichever player dies last triggers
		// LooseWeapons.
		if (singleton.FlyingState == EState.DESTROYED)
		{
			if (secondPlayer == null || secondPlayer.FlyingState == EState.DESTROYED)
			{
				LooseWeapons();
			}
		}

		// Raised after the kill effect and any weapon drop, before the shot weapons are hidden.
		if (null != EventPlayerDestroyed)
		{
			EventPlayerDestroyed(this);
		}

		if (weapons_dictionary.ContainsKey(eWeaponType.DoubleShot))
		{
		weapons_dictionary[eWeaponType.DoubleShot].gameObject.SetActive(false);
		}
		weapons_dictionary[eWeaponType.SingleShot].gameObject.SetActive(false);
	}

	void UpgradeWeaponPrimary()
	{
		if (weapons_dictionary.ContainsKey(eWeaponType.DoubleShot))
		{
		// Both primary weapons are upgraded together so their fire-rate levels stay in step.
		weapons_dictionary[eWeaponType.DoubleShot].UpgradeFireRate();
		}
		weapons_dictionary[eWeaponType.SingleShot].UpgradeFireRate();
	}

	void UpgradeWeaponMissile()
	{
		WeaponPlayer WP = weapons_dictionary[eWeaponType.Missile];
		// Missile pickups only upgrade a missile weapon that is already active.
		if(WP.gameObject.activeSelf){
			WP.UpgradeFireRate();
		}
	}

	public WeaponPlayer GetWeaponOfType(eWeaponType type)
	{
		// Throws KeyNotFoundException for a type no slot built.
		return weapons_dictionary[type];
	}

	public void DisableInvincibilty()
	{
		// GHOST keeps its invulnerability; only other states clear it here.
		if (FlyingState != EState.GHOST)
		{
			invincibility = false;
		}

	}

	public void EnableInvincibilty()
	{
		invincibility = true;
	}

	public void DisableWeapons()
	{
		EnableWeapons(false);
	}

	public void EnableWeapons()
	{
		EnableWeapons(true);
	}

	public void EnablePrimaryWeapons(bool bEnable)
	{
		// Autofire players always have primary weapons on; others follow bEnable.
		m_bPrimaryWeaponsEnabled	= (IsAutofire == true) ? true : bEnable;

		// Shot weapons fire only when both the general and the primary flag are on;
		// EventEnablePrimaryWeapons gets that combined value.
		bool	bInputEnabled	= m_bWeaponsEnabled && m_bPrimaryWeaponsEnabled;
		weapons_dictionary[eWeaponType.SingleShot].enabled	= bInputEnabled;
		if (weapons_dictionary.ContainsKey(eWeaponType.DoubleShot))
		{
		weapons_dictionary[eWeaponType.DoubleShot].enabled	= bInputEnabled;
		}

		if (null != EventEnablePrimaryWeapons)
		{
			EventEnablePrimaryWeapons(bInputEnabled);
		}
	}

	public	void		EnableWeapons(bool bEnable, bool emp = false)
	{
		// Recorded before the _BezStrzelania check, so IsHitByEMP still reports the call when
		// weapons stay off.
		m_bHitByEMP	= emp;

		// When _BezStrzelania is set, weapons stay disabled and no event is raised.
		if (_BezStrzelania)
		{
			m_bWeaponsEnabled	= false;
			return;
		}

		// m_bWeaponsEnabled and EventWeaponsActivated take the requested value; the Stage's
		// _EnableWeapons flag only filters the components below.
		m_bWeaponsEnabled 	= bEnable;

		if (null != EventWeaponsActivated)
		{
			EventWeaponsActivated(bEnable, emp);
		}

		bEnable &= TSingleton<Stage>.singleton._EnableWeapons;

		if (!bEnable && weapon_laser && weapon_laser.IsFiring)
		{
			weapon_laser.Stop();
		}

		// Every weapon component follows the filtered flag, then EnablePrimaryWeapons gates
		// SingleShot and DoubleShot again on m_bWeaponsEnabled.
		for (int i = 0; i < weapons_list.Count; i++)
		{
			Weapon	Weapon	= weapons_list[i];
			Weapon.enabled		= bEnable;
		}

		if (!IsAutofire)
		{
			EnablePrimaryWeapons(m_bPrimaryWeaponsEnabled);
		}
		else
		{
			EnablePrimaryWeapons(true);
		}

		if (MalfunctionFX)
		{
			MalfunctionFX.SetActive(emp);
		}

		if (emp)
		{
			RadioAvatarManager.singleton.ShowAvatar(16);
		}
	}

	void LooseWeapons()
	{
		// Drops one single-shot bonus per fire-rate level plus one, using the higher of SingleShot
		// and DoubleShot: level 2 drops 3 bonuses, level -1 drops none.
		int upgrade_level = weapons_dictionary[eWeaponType.SingleShot].FireRateUpgradeLevel;

		int upgrade_level2 = 0;
		if (weapons_dictionary.ContainsKey(eWeaponType.DoubleShot))
		{
			upgrade_level2          = weapons_dictionary[eWeaponType.DoubleShot].FireRateUpgradeLevel;
		}
		int max_singleshot_upgrade = Mathf.Max(upgrade_level, upgrade_level2);
		for (int i = 0; i < max_singleshot_upgrade + 1; ++i)
		{
			BonusManager.singleton.putBonus(eBonusType.WeaponSingleShoot, this.Position, true, 0.1f);
		}

		int upgrade_level3 = weapons_dictionary[eWeaponType.Missile].FireRateUpgradeLevel;

		for (int i = 0; i < upgrade_level3 + 1; ++i)
		{
			BonusManager.singleton.putBonus(eBonusType.WeaponMissile, this.Position, true, 0.1f);
		}

		// Laser, energy shield and mega bomb drop at most one bonus each, based on the saved
		// counts.
		if (SaveGame.CollectedNumEnergyShield > 0)
		{
			BonusManager.singleton.putBonus(eBonusType.EnergyShield, this.Position, true, 0.1f);
		}

		if (SaveGame.CollectedNumLaser > 0)
		{
			BonusManager.singleton.putBonus(eBonusType.WeaponLaser, this.Position, true, 0.1f);
		}

		if (SaveGame.CollectedNumMegaBomb > 0)
		{
			BonusManager.singleton.putBonus(eBonusType.MegaBomb, this.Position, true, 0.1f);
		}

		//card, if collected
		if (TSingleton<CardsManager>.singleton.IsCardCollected)
		{
			BonusManager.singleton.putBonus(eBonusType.Card, this.Position, true, 0.1f);
			TSingleton<CardsManager>.singleton.ShowCard(false);
		}
		// Resets the singleton's SingleShot and Missile fire-rate levels to -1.
		CleanupCollectedUpgrades();
	}

	void OnTriggerEnter(Collider other)
	{
		// Only enemy-layer colliders with a rigidbody count; the enemy is found on the rigidbody's
		// GameObject and rammed each frame until it leaves or is destroyed.
		if (m_EnemiesToRam != null && other.gameObject.layer == enemy_layer && other.attachedRigidbody)
		{
			Enemy EnemyObject = other.attachedRigidbody.gameObject.GetComponent<Enemy>();

			if (EnemyObject != null)
			{
				// The destroyed handler lets a dying enemy leave the ram list even if
				// OnTriggerExit never fires for it.
				EnemyObject.EventEnemyDestroyed	+= EvEnemyDestroyed;

				m_EnemiesToRam.Add(EnemyObject);
			}
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (null != m_EnemiesToRam && other.gameObject.layer == enemy_layer && other.attachedRigidbody)
		{
			Enemy	EnemyObject	= other.attachedRigidbody.gameObject.GetComponent<Enemy>();
			
			if (null != EnemyObject)
			{
				EnemyObject.EventEnemyDestroyed	-= EvEnemyDestroyed;

				m_EnemiesToRam.Remove(EnemyObject);
			}
		}
	}

	void EvEnemyDestroyed(Enemy enemy)
	{
		if (m_EnemiesToRam != null && m_EnemiesToRam.Contains(enemy))
		{
			m_EnemiesToRam.Remove(enemy);
		}
	}

	protected virtual void	EvGameOver()
	{
		// NOT_ACTIVE stops all movement in Update; input and the control-type handler are removed
		// and the steering touch cleared.
		FlyingState = EState.NOT_ACTIVE;

		EnableWeapons(false);
		gameObject.SetActive(false);
		UnregisterInput();

		GameSettings.EventControlTypeChanged	-= EvControlTypeChanged;

		m_nSteerTouchID	= -1;
	}

	protected virtual void	EvGameCompleted()
	{
		// The ship becomes invulnerable and loses its collider before flying out, so nothing can
		// hit it on the way.
		EnableInvincibilty();
		_ShipCollider.enabled	= false;

		FlyingState = EState.FLAYING_OUT;

		EnableWeapons(false);

		// Moving the target 20 units forward makes UpdateFlyingOut's SmoothDamp fly the ship away.
		m_vMoveTarget += Vector3.forward * 20;

		UnregisterInput();

		GameSettings.EventControlTypeChanged	-= EvControlTypeChanged;

		m_nSteerTouchID	= -1;
	}

	protected virtual void	EvStartGame()
	{
		weapons_dictionary[eWeaponType.Laser].setPower((float)SaveGame.UpgradeLevelLaser / (float)TSingleton<GlobalGameData>.singleton._MaxUpgradeVal);

		InitShipEquipment();

		// RELATIVE_TOUCH input is registered later in _DelayedFlyingStart, so a finger held during
		// the fly-in does not set a relative offset early.
		if (GameSettings.ControlType != GameSettings.EControlType.RELATIVE_TOUCH)
		{
			RegisterInput();
		}

		enabled		= true;

		current_velocity = Vector3.zero;
		// Starts the timed sequence: FLYING_START after 1 second, then FLYING one second later
		// through BeginFlying.
		Invoke("_DelayedFlyingStart", 1.0f);

		InitFirerate();

		GameSettings.EventControlTypeChanged	+= EvControlTypeChanged;
	}

	protected	void	InitFirerate()
	{
		// Each extra fire rate from cards raises the start level: 2 extras give level 1, which
		// GetSingleShotFireRate reports as 2.
		int	nFireRate = TSingleton<CardsManager>.singleton.NumExtraFirerates;
		if (nFireRate > 0)
		{
			if (weapons_dictionary.ContainsKey(eWeaponType.DoubleShot))
			{
				weapons_dictionary[eWeaponType.DoubleShot].FireRateUpgradeLevel = nFireRate - 1;
			}
			weapons_dictionary[eWeaponType.SingleShot].FireRateUpgradeLevel = nFireRate - 1;
		}
	}

	void	_DelayedFlyingStart()
	{
		if (GameSettings.ControlType == GameSettings.EControlType.RELATIVE_TOUCH)
		{
			RegisterInput();
		}

		FlyingState = EState.FLYING_START;

		Invoke("BeginFlying", 1.0f);
	}

	void	BeginFlying()
	{
		FlyingState	= EState.FLYING;

		// Stage 0 never turns weapons on here.
		if (GameSettings.SelectedStage != 0 && Application.loadedLevelName != "Stage_0")
		{
			EnableWeapons(true);

			int		nGamePadId	= m_nControllerIdx;
		
			// Primary weapons start on only if A or R2 is already held on this player's pad;
			// EnablePrimaryWeapons still forces them on for autofire.
			if (GameInput.GetGamePadKey(GamePad.EGamePadButton.ButtonA, nGamePadId) || GameInput.GetGamePadKey(GamePad.EGamePadButton.ButtonR2, nGamePadId))
			{
				EnablePrimaryWeapons(true);
			}
			else
			{
				EnablePrimaryWeapons(false);
			}
		}

		// Input goes live only now, after the fly-in ends.
		GameInput.IsActive	= true;

		if (null != EventEndAnimFlyIntoStage)
		{
			EventEndAnimFlyIntoStage();
		}
	}

	protected virtual void	EvQuitGame()
	{
		UnregisterInput();
		GameSettings.EventControlTypeChanged	-= EvControlTypeChanged;
		m_nSteerTouchID	= -1;

		gameObject.SetActive(false);
	}

	private Vector3	ClampScenePosition(Vector3 vScenePosition)
	{
		// Moves a pivot-relative, camera-aligned position into world space, clamps it to the
		// screen with zero margin, and converts it back, so targets never leave the visible area.
		Vector3	vPivotPosition	= GameCamera.singleton.PivotPosition;
		Vector3	vPosition		= GameCamera.singleton.ClampScreenPosition(GameCamera.singleton.Rotation * vScenePosition + vPivotPosition, 0.0f);
		return GameCamera.singleton.InverseRotation * (vPosition - vPivotPosition);
	}

	private	bool	GetMainPlanePosition(Vector2 vScreenPosition, out Vector3 vScenePosition)
	{
		Ray	Ray	= m_CameraMain.ScreenPointToRay(vScreenPosition);

		//spaceship offset
		float	fTouchOffset	= 1.0f;
		float	fScreenHeight	= Screen.height;
		if (vScreenPosition.y < fScreenHeight * m_fHideShipMargin)
		{
			fTouchOffset	= vScreenPosition.y / (fScreenHeight * m_fHideShipMargin);
		}
		else if (vScreenPosition.y > fScreenHeight * (1.0f - m_fHideShipMargin))
		{
			fTouchOffset	= (fScreenHeight - vScreenPosition.y) / (fScreenHeight * m_fHideShipMargin);
		}

		if (m_eControllerType == GameSettings.EControlType.TOUCH)
		{
			// Only TOUCH mode offsets the ship forward from the finger; other modes leave the z
			// offset alone.
			m_vMoveTargetOffset.z	= Mathf.Lerp(0.0f, m_fSpaceshipTouchOffset, fTouchOffset);
		}

		//find point on the main plane in world space
		Vector3	vRayDirection	= Ray.direction;
		Vector3	vRayOrigin		= Ray.origin;
		// Intersects the touch ray with the plane y = 0: an origin at height 10 and a direction y
		// of -0.5 give a distance of 20. It always returns true.
		float	fDist			= -vRayOrigin.y / vRayDirection.y;
		
		vScenePosition			= vRayOrigin + (vRayDirection * fDist);

		return true;
	}

	void	EvTouchDown(int nTouchID)
	{
		// In coop, players above index 1 ignore touches, since RegisterInput puts them on the
		// joystick.
		if (ControllerIdx > 1 && GameSettings.CooperativeMode)
		{
			return;
		}

		if (m_nSteerTouchID == -1)
		{
			Vector3	vPosition;
			if (GetMainPlanePosition(GameInput.GetPosition(nTouchID), out vPosition))
			{
				// The first free touch becomes the steering touch, and the ship's target jumps to
				// the plane point under it relative to the camera pivot.
				m_vMoveTarget = vPosition - GameCamera.singleton.PivotPosition;
			}

			m_nSteerTouchID = nTouchID;
		}
	}

	void	EvTouchDownBonusRelative(int nTouchID)
	{
		if (m_nSteerTouchID == -1)
		{
			Vector3	vPosition;
			if (GetMainPlanePosition(GameInput.GetPosition(nTouchID), out vPosition))
			{
				// Stores the ship-to-finger gap, rotated into camera space and flattened on y, so
				// target plus offset equals the ship's position and it does not jump to the
				// finger.
				m_vMoveTargetOffset = GameCamera.singleton.InverseRotation * (Position - GameCamera.singleton.PivotPosition - (vPosition - GameCamera.singleton.PivotPosition));
				m_vMoveTargetOffset.y = 0.0f;
				m_vMoveTarget = vPosition - GameCamera.singleton.PivotPosition;
			}

			m_nSteerTouchID = nTouchID;
		}
	}

	void	EvTouchDownRelative(int nTouchID)
	{
		if (m_nSteerTouchID == -1)
		{
			Vector3	vPosition;
			if (GetMainPlanePosition(GameInput.GetPosition(nTouchID), out vPosition))
			{
				// Same as the bonus-stage variant but without the camera rotation: the target plus
				// offset starts at the ship, and later moves shift it by the finger's motion.
				m_vMoveTargetOffset = Position - GameCamera.singleton.PivotPosition - (vPosition - GameCamera.singleton.PivotPosition);
				m_vMoveTargetOffset.y = 0.0f;
				m_vMoveTarget = vPosition - GameCamera.singleton.PivotPosition;
			}

			m_nSteerTouchID = nTouchID;
		}
	}

	void	EvTouchPressed(int nTouchID)
	{
		if (ControllerIdx > 1 && GameSettings.CooperativeMode)
		{
			return;
		}

		// Only the steering touch moves the ship, and holding it keeps primary weapons enabled.
		if (nTouchID == m_nSteerTouchID)
		{
			EnablePrimaryWeapons(true);

			Vector3	vPosition;
			if (GetMainPlanePosition(GameInput.GetPosition(nTouchID), out vPosition))
			{
				m_vMoveTarget = GameCamera.singleton.InverseRotation * (vPosition - GameCamera.singleton.PivotPosition);
			}
		}
	}

	void	EvTouchUp(int nTouchID)
	{
		if (ControllerIdx > 1 && GameSettings.CooperativeMode)
		{
			return;
		}

		if (nTouchID == m_nSteerTouchID)
		{
			m_nSteerTouchID	= -1;

			// When other touches remain, steering passes to the first one listed.
			if (GameInput.touchCount > 1)
			{
				m_nSteerTouchID	= GameInput.GetTouchID(0);
			}

			// The target becomes the ship's current position minus the offset, clamped, so the
			// ship stops where it is.
			m_vMoveTarget			= ClampScenePosition(m_COTransform.localPosition - m_vMoveTargetOffset);
		}
	}

	protected virtual void	EvInputVectorChanged(float fHorizontal, float fVertical, bool bMoved, int nGamePadId)
	{
		// The axes are swapped: fVertical fills x and fHorizontal fills y. Only the pad matching
		// this player's controller index is applied.
		Vector3	vInputVector	= new Vector3(fVertical, fHorizontal, 0.0f);

		if (nGamePadId == m_nControllerIdx)
		{
		m_vInputVector	= vInputVector;

		EvInputVectorChanged(m_vInputVector);
		}
	}

	protected void		EvInputVectorChanged(float fHorizontal, float fVertical, bool bMoved)
	{
		EvInputVectorChanged(new Vector3(fVertical, fHorizontal, 0.0f));
	}

	protected void		EvInputVectorChanged(Vector3 vInputVector)
	{
		// Input x moves along world x and input y along z by one frame of speed: x = 1 at speed 6,
		// _JoystickSpeed 1 and 0.02 s moves 0.12 units.
		m_vMoveTarget	= m_COTransform.localPosition + new Vector3(vInputVector.x * m_fCurrentSpeed * _JoystickSpeed * Time.deltaTime, 0.0f, vInputVector.y * _JoystickSpeed * m_fCurrentSpeed * Time.deltaTime);

		// Kept for UpdateFlying, which turns it into the joystick roll target.
		m_vLastJoystickInput	= vInputVector;
	}

	void	EvAxisUpdated(float fVertical, float fHorizontal)
	{
		Vector3 movement = new Vector3(fHorizontal, 0, fVertical);
		// Normalising keeps diagonal movement at the same speed; a zero input gives no movement.
		movement = movement.normalized * m_fCurrentSpeed;
		m_vMoveTarget = m_COTransform.localPosition + new Vector3(movement.x * Time.deltaTime, 0.0f, movement.z * Time.deltaTime);
	}

	protected	virtual void	RegisterInput()
	{
		// Removes earlier handlers first, because C# events would otherwise call a handler twice
		// after repeated registration.
		UnregisterInput();

		// In coop every player above index 1 is forced onto the joystick, whatever the global
		// setting says.
		if (GameSettings.CooperativeMode && ControllerIdx > 1)
		{
			m_eControllerType	= GameSettings.EControlType.JOYSTICK;
		}
		else
		{
			m_eControllerType	= GameSettings.ControlType;
		}

		switch (m_eControllerType)
		{
		case GameSettings.EControlType.TOUCH:
			{
				GameInput.EventTouchDown	+= EvTouchDown;
				GameInput.EventTouchPressed	+= EvTouchPressed;
				GameInput.EventTouchUp		+= EvTouchUp;

				EvDefaultGamePadChanged(m_nControllerIdx);
			}
			break;
			
		case GameSettings.EControlType.RELATIVE_TOUCH:
			{
				// Bonus stages use the camera-rotated relative offset; other stages use the plain
				// one.
				if (GameSettings.IsSelectedBonusStage)
				{
					GameInput.EventTouchDown	+= EvTouchDownBonusRelative;
				}
				else
				{
					GameInput.EventTouchDown	+= EvTouchDownRelative;
				}
				GameInput.EventTouchPressed	+= EvTouchPressed;
				GameInput.EventTouchUp		+= EvTouchUp;

				EvDefaultGamePadChanged(m_nControllerIdx);
			}
			break;

		case GameSettings.EControlType.JOYSTICK:
			{
				GameInput.EventGamePadAxisUpdated	+= EvInputVectorChanged;
				EvDefaultGamePadChanged(m_nControllerIdx);
			}
			break;
		}

		// A finger already down when input is registered is treated as a new touch, so steering
		// starts at once.
		if (GameInput.touchCount > 0)
		{
			switch (m_eControllerType)
			{
			case GameSettings.EControlType.TOUCH:
				{
					EvTouchDown(GameInput.GetTouchID(0));
				}
				break;

			case GameSettings.EControlType.RELATIVE_TOUCH:
				{
					if (GameSettings.IsSelectedBonusStage)
					{
						EvTouchDownBonusRelative(GameInput.GetTouchID(0));
					}
					else
					{
						EvTouchDownRelative(GameInput.GetTouchID(0));
					}
				}
				break;
			}
		}
	}

	protected	virtual void	UnregisterInput()
	{
		// All three touch-down variants are removed because which one was added depends on mode
		// and stage.
		GameInput.EventTouchDown					-= EvTouchDown;
		GameInput.EventTouchDown					-= EvTouchDownRelative;
		GameInput.EventTouchDown					-= EvTouchDownBonusRelative;

		GameInput.EventTouchPressed					-= EvTouchPressed;
		GameInput.EventTouchUp						-= EvTouchUp;
		GameInput.EventGamePadAxisUpdated			-= EvInputVectorChanged;
	}

	protected void	LaunchPlayerCreatedEvent()
	{
		if (null != EventPlayerCreated)
		{
			EventPlayerCreated(this);
		}
	}

	protected void EvControlTypeChanged(GameSettings.EControlType eControlType)
	{
		// Applies outside coop, or when this player's controller is remote in coop.
		if (!GameSettings.CooperativeMode || GameInput.IsRemote(m_nControllerIdx))
		{
			if (eControlType == GameSettings.EControlType.JOYSTICK)
			{
			// Switching to joystick folds the touch offset into the target: far from the target,
			// the ship's own position plus offset is clamped; otherwise the offset is just added
			// to the target.
			if (Vector3.Distance(m_COTransform.localPosition, m_vMoveTarget + m_vMoveTargetOffset) > m_fSpaceshipTouchOffset)
			{
				m_vMoveTarget		= ClampScenePosition(m_COTransform.localPosition + m_vMoveTargetOffset);
			}
			else
			{
				m_vMoveTarget		+= m_vMoveTargetOffset;
			}
			}
			// Offsets are cleared for every mode before input is registered again for the new
			// control type.
			m_vMoveTargetOffset = Vector3.zero;

			RegisterInput();
		}
	}

	protected void EvGamePadConnected(int nGamePadsNum)
	{
	}

	protected void EvGamePadDisconnected(int nGamePadsNum)
	{
		// Raised only when this player's own pad is gone; other pads disconnecting are ignored.
		if (!GameInput.IsGamePadActive(ControllerIdx))
		{
			if (null != EventPlayerGamePadDisconnected)
			{
				EventPlayerGamePadDisconnected();
			}
		}
	}

	void EvGamePadActivated()
	{
		// For the autofire player, an active pad turns primary fire off so buttons decide;
		// deactivating the pad turns autofire back on.
		if (IsAutofire)
		{
			EnablePrimaryWeapons(false);
		}
	}

	void EvGamePadDeactivated()
	{
		if (IsAutofire)
		{
			EnablePrimaryWeapons(true);
		}
	}

	void EvDefaultGamePadChanged(int nGamePadIdx)
	{
		// Outside coop the player takes over the new default pad; then autofire turns primary
		// weapons on, and otherwise they turn off unless A or R2 is held.
		if (!GameSettings.CooperativeMode && m_nControllerIdx != nGamePadIdx)
		{
			m_nControllerIdx = nGamePadIdx;

			if (IsAutofire)
			{
				EnablePrimaryWeapons(true);
			}
			else
			{
				if (!GameInput.GetGamePadKey(GamePad.EGamePadButton.ButtonA, nGamePadIdx) && !GameInput.GetGamePadKey(GamePad.EGamePadButton.ButtonR2, nGamePadIdx))
				{
					EnablePrimaryWeapons(false);
				}
			}
		}
	}

	void EvEnergyShieldActivated(Player player)
	{
		if (player == this)
		{
			m_bEnergyShieldEnabled	= true;
		
			// The collider grows to the shield sphere, widening both ram detection and the area
			// hits are tested against.
			_ShipCollider.radius	= m_COEnergyShield.SphereRadius;
		}
	}

	void EvEnergyShieldDeactivated(Player player)
	{
		if (player == this)
		{
			// Restores the radius saved when the energy shield was created.
			_ShipCollider.radius	= m_fInitSphereColliderRadius;


			m_bEnergyShieldEnabled	= false;		
		}
	}

	void	EvLaserStarted()
	{
		// While the laser fires both shot weapons are hidden; EvLaserStopped shows SingleShot
		// again and DoubleShot only if equipped.
		if (weapons_dictionary.ContainsKey(eWeaponType.DoubleShot))
		{
		weapons_dictionary[eWeaponType.DoubleShot].gameObject.SetActive(false);
		}
		weapons_dictionary[eWeaponType.SingleShot].gameObject.SetActive(false);
	}

	void	EvLaserStopped()
	{
		if (weapons_dictionary.ContainsKey(eWeaponType.DoubleShot))
		{
		weapons_dictionary[eWeaponType.DoubleShot].gameObject.SetActive(EquippedDoubleShot());
		}
		weapons_dictionary[eWeaponType.SingleShot].gameObject.SetActive(true);
	}

	protected void EvSingleShotCollected(BonusSingleShot coSingleShot)
	{
		UpgradeWeaponPrimary();

		LaunchFireRateChangedEvent(eWeaponType.SingleShot);
	}

	void EvMissileCollected(BonusMissile coMissile)
	{
		UpgradeWeaponMissile();

		LaunchFireRateChangedEvent(eWeaponType.Missile);
	}

	void	LaunchFireRateChangedEvent(eWeaponType eType)
	{
		if (null != EventFireRateChanged)
		{
			EventFireRateChanged(eType);
		}
	}

	void EvCollectedShield(BonusShield coBonus, Player player)
	{
		// Shield bonuses are raised for every player, so each one checks that the pickup is its
		// own; the setter clamps at the maximum.
		if(player == this){
			Shield += coBonus.Shields;
		}
	}

	void	EvCollectedBonus(Bonus coBonus)
	{
	}

	void EvCollectedEnergyShield(BonusEnergyShield coBonus)
	{
		if (_EnergyShieldPrefab)
		{
			// Creates the energy shield on first pickup and records the collider radius before any
			// activation changes it; later pickups only raise its upgrade level.
			if (m_COEnergyShield == null)
			{
				m_COEnergyShield	= (Instantiate(_EnergyShieldPrefab) as GameObject).GetComponent<ShipEquipment_EnergyShield>();
				m_COEnergyShield.transform.parent		= m_COTransform;
				m_COEnergyShield.transform.localPosition= Vector3.zero;

				m_COEnergyShield.SetUpgradeLvl(SaveGame.UpgradeLevelEnergyShield, SaveGame.CollectedNumEnergyShield);

				m_fInitSphereColliderRadius	= _ShipCollider.radius;
			}
			else
			{
				m_COEnergyShield.SetUpgradeLvl(SaveGame.UpgradeLevelEnergyShield, SaveGame.CollectedNumEnergyShield);
			}
		}
	}

	void EvBtnEnergyShieldPressed(int nTouchID, Player player)
	{
		// Negative touch ids are ignored; a valid one may become the steering touch through
		// EvTouchDown.
		if (nTouchID >= 0 && player == this)
		{
			EvTouchDown(nTouchID);
		}
	}

	void EvBtnlaserPressed(int nTouchID, Player player)
	{
		if (nTouchID >= 0 && player == this)
		{
			EvTouchDown(nTouchID);
		}
	}

	protected	void	EvStage8SequenceStarted()
	{
		// A ship destroyed or reviving when a final sequence starts does not join it.
		if (!IsDestroyed)
		{
			RegisterStage8Events();
			EnableInvincibilty();
		}
	}

	protected	void	EvStage8SequenceFlightIn()
	{
		// The ship is hidden while the sequence flies in and shown again when it finishes.
		gameObject.SetActive(false);
	}

	protected	void	EvStage8SequenceFinished()
	{
		if (!IsDestroyed)
		{
			UnregisterStage8Events();
			DisableInvincibilty();

			gameObject.SetActive(true);
		}
	}

	protected	void	RegisterStage8Events()
	{
		// Unregisters first so a second start does not add duplicate handlers.
		UnregisterStage8Events();

		FinalBossSequence.EventSequenceFlightIn	+= EvStage8SequenceFlightIn;
		FinalBossSequence.EventSequenceFinished	+= EvStage8SequenceFinished;
		OutroSequence.EventSequenceFadeInFinished	+= EvStage8SequenceFlightIn;
		OutroSequence.EventSequenceFinished			+= EvStage8SequenceFinished;
	}

	protected	void	UnregisterStage8Events()
	{
		FinalBossSequence.EventSequenceFlightIn	-= EvStage8SequenceFlightIn;
		FinalBossSequence.EventSequenceFinished	-= EvStage8SequenceFinished;
		OutroSequence.EventSequenceFadeInFinished	-= EvStage8SequenceFlightIn;
		OutroSequence.EventSequenceFinished			-= EvStage8SequenceFinished;
	}

	protected	void	UpdateWeapon(eWeaponType weaponType, float fPower)
	{
		if (weapons_dictionary.ContainsKey(weaponType))
		{
			weapons_dictionary[weaponType].setPower(fPower);
		}
	}
    
    protected virtual void InitWeaponsAndShield()
    {
        // Sets the speed from the base, the upper speed multiplier of GlobalGameData and the card
        // modifier.
        m_fCurrentSpeed = _BaseSpeed * TSingleton<GlobalGameData>.singleton._MinMaxSpeedMultipier.y;
        m_fCurrentSpeed *= TSingleton<CardsManager>.singleton.ShipSpeedModificator;

		// Missile, SingleShot, DoubleShot and MegaBomb slots must all exist here, since the
		// indexer throws on a missing type.
		weapons_dictionary[eWeaponType.Missile].gameObject.SetActive		(EquippedMissile());
		weapons_dictionary[eWeaponType.SingleShot].gameObject.SetActive		(EquippedSingleShot());
		weapons_dictionary[eWeaponType.DoubleShot].gameObject.SetActive		(EquippedDoubleShot());
		weapons_dictionary[eWeaponType.MegaBomb].gameObject.SetActive (EquippedMegaBomb());
        
        // Power is the saved upgrade level over the maximum: level 3 with a maximum of 5 gives
        // 0.6.
        weapons_dictionary[eWeaponType.SingleShot].setPower((float)SaveGame.UpgradeLevelSingleShot/(float)TSingleton<GlobalGameData>.singleton._MaxUpgradeVal);
        weapons_dictionary[eWeaponType.DoubleShot].setPower((float)SaveGame.UpgradeLevelDoubleShot/(float)TSingleton<GlobalGameData>.singleton._MaxUpgradeVal);
		weapons_dictionary[eWeaponType.Missile].setPower((float)SaveGame.UpgradeLevelMissile / (float)TSingleton<GlobalGameData>.singleton._MaxUpgradeVal);
        weapons_dictionary[eWeaponType.Laser].setPower((float)SaveGame.UpgradeLevelLaser/(float)TSingleton<GlobalGameData>.singleton._MaxUpgradeVal);
        weapons_dictionary[eWeaponType.MegaBomb].setPower((float)SaveGame.UpgradeLevelMegaBomb / (float)TSingleton<GlobalGameData>.singleton._MaxUpgradeVal);

		if (TSingleton<CardsManager>.singleton.HasHealthRegen)
		{
			// Health regeneration is added as a component only when a card grants it.
			var healthRegen = gameObject.AddComponent<ShipEquipment_HealthRegen>();
			healthRegen.Init(this, TSingleton<CardsManager>.singleton.HealthRegenSpeed);
		}

		// Loads four damage materials from Resources: the second player gets its own set, the
		// first player a normal or a black set depending on a card; index 0 is applied at once.
		if(this == secondPlayer)
		{
			_DamageMaterials = new Material[4];

			for(int i=0; i<4; ++i)
			{
			_DamageMaterials[i] = Resources.Load("PlayerShips/PlayerNormal2_Damage" + i) as Material;
			}

			SetDamageMaterial(0);
		}
		else
		{
			if(!TSingleton<CardsManager>.singleton.HasShipExtraTexture)
			{
				_DamageMaterials = new Material[4];

				for(int i=0; i<4; ++i)
				{
					_DamageMaterials[i] = (Resources.Load("PlayerShips/PlayerNormal_Damage" + i) as Material);
				}

				SetDamageMaterial(0);
			}
			else
			{
				_DamageMaterials = new Material[4];

				for(int i=0; i<4; ++i)
				{
					_DamageMaterials[i] = (Resources.Load("PlayerShips/PlayerNormalBLACK_Damage" + i) as Material);
				}

				SetDamageMaterial(0);
			}
		}
	}

	protected	virtual void InitShipEquipment()
	{
		if (EquippedMagnet() && _MagnetPrefab)
		{
			// Earlier equipment is destroyed before a new copy is made, so each game start begins
			// fresh.
			if (m_COMagnet)
			{
				Destroy(m_COMagnet.gameObject);
			}

			m_COMagnet				= (Instantiate(_MagnetPrefab) as GameObject).GetComponent<ShipEquipment_Magnet>();
			m_COMagnet.transform.parent		= m_COTransform;
			m_COMagnet.transform.localPosition	= Vector3.zero;

			m_COMagnet.SetUpgradeLvl(SaveGame.UpgradeLevelMagnet);

			m_COMagnet.Activate();
		}

		// The energy shield is also created for the lucky-shield card, which TakeDamage needs even
		// when none is bought.
		if (EquippedEnergyShield() || TSingleton<CardsManager>.singleton.HasLuckyEnergyShield)
		{
			if (_EnergyShieldPrefab)
			{
				if (m_COEnergyShield)
				{
					Destroy(m_COEnergyShield.gameObject);
				}

				m_COEnergyShield			= (Instantiate(_EnergyShieldPrefab) as GameObject).GetComponent<ShipEquipment_EnergyShield>();
				m_COEnergyShield._Player	= this;
				m_COEnergyShield.transform.parent		= m_COTransform;
				m_COEnergyShield.transform.localPosition= Vector3.zero;

				m_COEnergyShield.SetUpgradeLvl(Mathf.Max(SaveGame.UpgradeLevelEnergyShield, 0), SaveGame.CollectedNumEnergyShield);

				m_fInitSphereColliderRadius	= _ShipCollider.radius;
			}
		}

		if (_ShieldPrefab)
		{
			if (m_COShield == null)
			{
				m_COShield	= (Instantiate(_ShieldPrefab) as GameObject).GetComponent<ShipEquipment_Shield>();
			}

			m_COShield.SetUpgradeLvl(SaveGame.UpgradeLevelShield);
			
			// Writes the fields directly, so the Shield setter's event and damage material are
			// skipped here.
			m_fCurrentShield	= m_fCurrentMaxShield		= m_COShield.Energy;
		}
	}

	public static void CleanupCollectedUpgrades()
	{
		// Static method acting on the singleton; the weapons are left untouched when no singleton
		// or dictionary exists.
		if (singleton && singleton.weapons_dictionary != null)
		{
			if (singleton.weapons_dictionary.ContainsKey(eWeaponType.SingleShot))
			{
				singleton.weapons_dictionary[eWeaponType.SingleShot].FireRateUpgradeLevel = -1;
			}

			if (singleton.weapons_dictionary.ContainsKey(eWeaponType.Missile))
			{
				singleton.weapons_dictionary[eWeaponType.Missile].FireRateUpgradeLevel = -1;
			}
		}
	}

	private	void	StoreCollectedUpgrades()
	{
	}

	private	void	LoadCollectedUpgrades()
	{
	}

	public	int	GetSingleShotFireRate()
	{
		// Uses DoubleShot when that slot exists, otherwise SingleShot; level -1 reports 0.
		if (weapons_dictionary.ContainsKey(eWeaponType.DoubleShot))
		{
			return weapons_dictionary[eWeaponType.DoubleShot].FireRateUpgradeLevel + 1;
		}
		else
		{
			return weapons_dictionary[eWeaponType.SingleShot].FireRateUpgradeLevel + 1;
		}
	}

	public	int	GetMissilesFireRate()
	{
		return weapons_dictionary[eWeaponType.Missile].FireRateUpgradeLevel + 1;
	}

	private	bool	EquippedSingleShot()
	{
		// A saved level of 0 or more counts as equipped; negative means not owned.
		return (SaveGame.UpgradeLevelSingleShot >= 0);
	}

	public	bool	EquippedDoubleShot()
	{
		return (SaveGame.UpgradeLevelDoubleShot >= 0);
	}

	public	bool	EquippedMissile()
	{
		return (SaveGame.UpgradeLevelMissile >= 0);
	}

	public	bool	EquippedLaser()
	{
		return (SaveGame.UpgradeLevelLaser >= 0);
	}

	public	bool	EquippedEnergyShield()
	{
		return (SaveGame.UpgradeLevelEnergyShield >= 0);
	}

	public	bool	EquippedMagnet()
	{
		return (SaveGame.UpgradeLevelMagnet >= 0);
	}

	public	bool	EquippedMegaBomb()
	{
		return (SaveGame.UpgradeLevelMegaBomb >= 0);
	}

	public bool CanShowSlowMotion()
	{
		// Slow motion is allowed only in plain FLYING.
		return FlyingState == EState.FLYING;
	}

	public void SetTouchDown()
	{
		// Sends the first held touch through the touch-down handler for the current mode; nothing
		// happens under joystick or with no touch.
		if (GameInput.touchCount > 0)
		{
			switch (m_eControllerType)
			{
			case GameSettings.EControlType.TOUCH:
			{
				EvTouchDown(GameInput.GetTouchID(0));
			}
			break;
			case GameSettings.EControlType.RELATIVE_TOUCH:
			{
				if (GameSettings.IsSelectedBonusStage)
				{
					EvTouchDownBonusRelative(GameInput.GetTouchID(0));
				}
				else
				{
					EvTouchDownRelative(GameInput.GetTouchID(0));
				}
			}
			break;
			}
		}
	}
}
