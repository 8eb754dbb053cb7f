/*
 * An escort ship that follows a parent player at a fixed offset. Init binds it to the parent's
 * ship model and events. During fly-in it is pinned to the parent. Once the parent reaches FLYING,
 * LateUpdate makes it follow through a damped spring, with one RK4 integrator for x and one for z.
 * Only its single-shot weapon fires, switched with the parent's primary weapons, and it destroys
 * itself when the parent is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerWingman : Player {

	private int m_nUpgradeLevelMagnet;
	private Player m_ParentPlayer;
	private Transform m_CoParentShipTransform;
	private Vector3 m_vParentOffset;
	private float m_fPhaseShiftTime;
	/// <summary>
	/// Blend weight from the spring position to the exact offset position. It is set to 1 when the
	/// spring starts and counted down by frame time to 0, so following eases from rigid to springy
	/// over one second.
	/// </summary>
	private float m_fSpringActivationDelay;

	public Transform _WingmanModel;
	public Wrecked _WingmanWrecked;
	public Transform _WingmanWreckedModel;

	/// <summary>
	/// Damping and stiffness are copied to both integrators every frame, so inspector changes apply
	/// at once.
	/// </summary>
	public float _SpringB = 19;
	public float _SpringK = 400;
	public int _SingleShotLevel = 7;

	private RK4 m_IntegratorX = new RK4();
	private RK4 m_IntegratorZ = new RK4();

	protected override void Awake()
	{
		m_COAnimation = animation;
		m_COTransform = transform;
		m_CameraMain = Camera.main;
		m_bUsedLuckyEnergyShield = true;

		m_fPhaseShiftTime = Random.Range(0f, 10f);

		weapons_dictionary = new Dictionary<eWeaponType, WeaponPlayer>();
		weapons_list = new List<WeaponPlayer>();

		WeaponPlayer weapon;
		for (int i = 0; i < WeaponSlots.Length; ++i)
		{
			weapon = (WeaponPlayer)Instantiate(WeaponSlots[i]._WeaponPrefab, WeaponSlots[i]._Pivot.position, WeaponSlots[i]._Pivot.rotation);
			weapon._Player = this;
			weapon.transform.parent = WeaponSlots[i]._Pivot;
			weapons_dictionary.Add(weapon.type, weapon);
			weapons_list.Add(weapon);
			weapon.gameObject.SetActive(false);
			weapon.enabled = false;
		}

		// setup collision
		enemy_layer = GameSettings.EnemyLayer;

		flash = GetComponent<FlashHit>();

		// Set player state
		FlyingState = EState.WINGMAN_FLYING_INTO;

		Player.EventPlayerDestroyed += EvPlayerDestroyed;
		BonusSingleShot.EventSingleShotCollected += EvSingleShotCollected;
		FinalBossSequence.EventSequenceStarted += EvStage8SequenceStarted;
		OutroSequence.EventSequenceStarted += EvStage8SequenceStarted;
		
		LaunchPlayerCreatedEvent();
	}

	protected override void OnDestroy()
	{
		Player.EventPlayerDestroyed -= EvPlayerDestroyed;
		BonusSingleShot.EventSingleShotCollected -= EvSingleShotCollected;
		FinalBossSequence.EventSequenceStarted -= EvStage8SequenceStarted;
		OutroSequence.EventSequenceStarted -= EvStage8SequenceStarted;
		UnregisterStage8Events();
		if (m_ParentPlayer != null)
		{
			m_ParentPlayer.EventEnablePrimaryWeapons -= EvEnablePrimaryWeapons;
			m_ParentPlayer.EventFlyingStateChanged -= EvFlyingStateChanged;
		}
		base.OnDestroy();
	}

	/// <summary>
	/// The empty override drops the base per-frame logic; movement happens in LateUpdate, which
	/// Unity runs after all Update calls.
	/// </summary>
	protected override void Update()
	{
		
	}
	
	protected void LateUpdate()
	{
		if (FlyingState == EState.WINGMAN_FLYING_INTO)
		{
			// During fly-in the position is pinned to parent plus offset with no spring, and the
			// model turns toward the parent's rotation at rate 20 × deltaTime.
			m_COTransform.position = m_CoParentShipTransform.position + m_vParentOffset;
			ShipModel.rotation = Quaternion.Slerp(ShipModel.rotation, m_CoParentShipTransform.rotation, Time.deltaTime * 20.0f);
		}
		else
		{
			Spring();
			if (m_fSpringActivationDelay > float.Epsilon)
			{
				m_fSpringActivationDelay = Mathf.Max(m_fSpringActivationDelay - Time.deltaTime, 0.0f);
			}
		}

		// Collider centre and squared radius are refreshed after moving, so RamEnemies tests
		// against this frame's position.
		m_vColliderPosition = m_COTransform.position + m_COTransform.rotation * _ShipCollider.center;
		m_fSqrColliderRadius = _ShipCollider.radius * _ShipCollider.radius;
		RamEnemies ();
	}

	/// <summary>
	/// Each axis integrator chases parent plus offset, while y is taken straight from the target.
	/// The result is lerped toward the exact target by m_fSpringActivationDelay; e.g. at 0.25 the
	/// position is three quarters spring and one quarter exact.
	/// </summary>
	private void Spring()
	{
		Vector3 fSpringPos;
		Vector3 vPos;

		vPos = m_CoParentShipTransform.position + m_vParentOffset;
		m_IntegratorX.setTarget(vPos.x);
		m_IntegratorX.b = _SpringB;
		m_IntegratorX.k = _SpringK;
		m_IntegratorX.Update(Time.deltaTime);
		vPos.x = m_IntegratorX.getValue();

		m_IntegratorZ.setTarget(vPos.z);
		m_IntegratorZ.b = _SpringB;
		m_IntegratorZ.k = _SpringK;
		m_IntegratorZ.Update(Time.deltaTime);
		vPos.z = m_IntegratorZ.getValue();

		fSpringPos = vPos;
		m_COTransform.position = Vector3.Lerp (fSpringPos, m_CoParentShipTransform.position + m_vParentOffset, m_fSpringActivationDelay);
		ShipModel.rotation = Quaternion.Slerp(ShipModel.rotation, m_CoParentShipTransform.rotation, Time.deltaTime * 20.0f);
	}

	public void Init(Vector3 vOffset, Player CoPlayer)
	{
		Vector3 vNewPosition;

		m_ParentPlayer = CoPlayer;
		m_CoParentShipTransform = CoPlayer.ShipModel;
		m_vParentOffset = vOffset;
		CoPlayer.EventEnablePrimaryWeapons += EvEnablePrimaryWeapons;
		CoPlayer.EventFlyingStateChanged += EvFlyingStateChanged;
		vNewPosition = m_CoParentShipTransform.position + m_vParentOffset;
		m_COTransform.position = vNewPosition;

		// The integrators are reset to the starting position, so the spring begins where the ship
		// is placed.
		m_IntegratorX.Reset(vNewPosition.x, 0f);
		m_IntegratorZ.Reset(vNewPosition.z, 0f);
		
		if (_WingmanWreckedModel != null)
		{
			_WingmanWreckedModel.localScale = _WingmanModel.localScale;
			_WingmanWreckedModel.localRotation = _WingmanModel.localRotation;
		}
	}

	protected override void InitShipEquipment()
	{
		// Create new magnet
		if (_MagnetPrefab && m_nUpgradeLevelMagnet > 0)
		{
			if (m_COMagnet)
				Destroy(m_COMagnet.gameObject); // destroy old magnet
			m_COMagnet = (Instantiate(_MagnetPrefab) as GameObject).GetComponent<ShipEquipment_Magnet>();
			m_COMagnet.transform.parent = m_COTransform;
			m_COMagnet.transform.localPosition = Vector3.zero;
			m_COMagnet.SetUpgradeLvl(m_nUpgradeLevelMagnet);
			m_COMagnet.Activate();
		}
	}

	// init shield, weapon, speed
	protected override void InitWeaponsAndShield()
	{
		m_fCurrentMaxShield = m_fCurrentShield = _BaseShield;
		m_fCurrentSpeed = _BaseSpeed * TSingleton<GlobalGameData>.singleton._MinMaxSpeedMultipier.y;
		
		// Activate available weapons and set levels
		weapons_dictionary[eWeaponType.SingleShot].gameObject.SetActive(_SingleShotLevel > 0);
		weapons_dictionary[eWeaponType.SingleShot].setPower((float)_SingleShotLevel / TSingleton<GlobalGameData>.singleton._MaxUpgradeVal);

		InitFirerate();
	}
	
	private void EvEnablePrimaryWeapons(bool bEnable)
	{
		// Only the single-shot weapon follows the parent's primary-weapon events.
		weapons_dictionary[eWeaponType.SingleShot].enabled = bEnable;
	}

	protected override void EvShipDestroyed()
	{
		// Unsubscribing from the parent first means no parent event reaches this ship once
		// teardown begins.
		if (m_ParentPlayer != null)
		{
			m_ParentPlayer.EventEnablePrimaryWeapons -= EvEnablePrimaryWeapons;
			m_ParentPlayer.EventFlyingStateChanged -= EvFlyingStateChanged;
		}

		FlyingState = EState.DESTROYED;
		ShipModel.gameObject.SetActive(false);
		_ShipCollider.enabled = false;
		gameObject.SetActive(false);
		CameraFX.Shake(CameraFX.ShakeType.Small, Position);
		Instantiate(KillPrefab, m_COTransform.position, Quaternion.identity);
		TSingleton<FXManager>.singleton.HitFX(16, ShipModel.position);
		weapons_dictionary[eWeaponType.SingleShot].gameObject.SetActive(false);
		Destroy(gameObject);
	}

	/// <summary>
	/// Starting is left to EvFlyingStateChanged, which switches to WINGMAN_FLYING once the parent
	/// reaches FLYING.
	/// </summary>
	protected override void EvStartGame()
	{
		// do nothing, wait for m_ParentPlayer to be ready
	}

	protected override void EvGameOver()
	{
		base.EvGameOver();
	}

	private void EvPlayerDestroyed(Player player)
	{
		// Only the parent's destruction triggers this; the shield is zeroed, then the same
		// teardown runs as when the ship is shot down.
		if (player && player == m_ParentPlayer)
		{
			Shield = 0f;
			EvShipDestroyed();
		}
	}
	
	private void EvFlyingStateChanged(EState eState)
	{
		if (eState == EState.FLYING)
		{
			// Re-seeding both integrators at the current position and setting the blend weight to
			// 1 makes the switch from pinned to spring motion start without a jump, then ease in
			// over a second.
			m_IntegratorX.Reset(m_COTransform.position.x, 0f);
			m_IntegratorZ.Reset(m_COTransform.position.z, 0f);
			m_fSpringActivationDelay = 1.0f;
			FlyingState = EState.WINGMAN_FLYING; // VERY IMPORTANT! else wingman doesn't fire!
		}
	}
}
