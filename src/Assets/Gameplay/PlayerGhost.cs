/*
 * A ship that takes over another player's controller. Init copies that player's controller,
 * position and parent, registers input, and builds a magnet if one is equipped. Awake does its own
 * setup instead of calling the base one: it creates disabled weapons and starts invincible in the
 * FLYING state. On game over the ship flies off forward instead of being destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerGhost : Player
{
	private int m_nUpgradeLevelMagnet;

	protected override void Awake()
	{
		// Base Awake is not called, so these cached references and subscriptions replace it;
		// OnDestroy removes each subscription added here.
		m_COAnimation = animation;
		m_COTransform = transform;
		m_CameraMain = Camera.main;
		weapons_dictionary = new Dictionary<eWeaponType, WeaponPlayer>();
		weapons_list = new List<WeaponPlayer>();

		WeaponPlayer weapon;
		for (int i = 0; i < WeaponSlots.Length; ++i)
		{
			// Every slot's weapon is created, registered by type and left inactive;
			// weapons_dictionary.Add throws if two slots share a weapon type.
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
		m_eState = EState.FLYING;

		EnableInvincibilty();

		m_EnemiesToRam = null;

		Stage.EventGameOver += EvGameOver;
		Stage.EventGameCompleted += EvGameCompleted;
		Stage.EventStartGame += EvStartGame;
		Stage.EventQuitGame += EvQuitGame;
		GameSettings.EventControlTypeChanged += EvControlTypeChanged;
		GameInput.EventGamePadConnected += EvGamePadConnected;
		GameInput.EventGamePadDisconnected += EvGamePadDisconnected;
		FinalBossSequence.EventSequenceStarted += EvStage8SequenceStarted;
		OutroSequence.EventSequenceStarted += EvStage8SequenceStarted;
	}

	protected override void OnDestroy()
	{
		Stage.EventGameOver -= EvGameOver;
		Stage.EventGameCompleted -= EvGameCompleted;
		Stage.EventStartGame -= EvStartGame;
		Stage.EventQuitGame -= EvQuitGame;
		GameSettings.EventControlTypeChanged -= EvControlTypeChanged;
		GameInput.EventGamePadConnected -= EvGamePadConnected;
		GameInput.EventGamePadDisconnected -= EvGamePadDisconnected;
		FinalBossSequence.EventSequenceStarted -= EvStage8SequenceStarted;
		OutroSequence.EventSequenceStarted -= EvStage8SequenceStarted;
		UnregisterStage8Events();

		base.OnDestroy();
	}

	// copy pos +magnet
	public void Init(Player coPlayer)
	{
		ControllerIdx = coPlayer.ControllerIdx;
		m_eControllerType = coPlayer.ControllerType;
		m_COTransform.position = m_vMoveTarget = coPlayer.Position;
		m_COTransform.parent = coPlayer.transform.parent;
		RegisterInput();
		InitShipEquipment();
	}

	protected override void InitShipEquipment()
	{
		// Create new magnet
		if (EquippedMagnet() && _MagnetPrefab)
		{
			if (m_COMagnet)
				Destroy(m_COMagnet.gameObject); // destroy old magnet
			m_COMagnet = (Instantiate(_MagnetPrefab) as GameObject).GetComponent<ShipEquipment_Magnet>();
			m_COMagnet.transform.parent = m_COTransform;
			m_COMagnet.transform.localPosition = Vector3.zero;
			m_COMagnet.SetUpgradeLvl(SaveGame.UpgradeLevelMagnet);
			m_COMagnet.SetBonusList(TSingleton<Stage>.singleton.GetBonusList(), true);
			m_COMagnet.Activate();
		}
	}

	protected override void InitWeaponsAndShield()
	{
		// Shield and speed come from base values only; no weapon is activated here.
		m_fCurrentMaxShield = m_fCurrentShield = _BaseShield;
		m_fCurrentSpeed = _BaseSpeed * TSingleton<GlobalGameData>.singleton._MinMaxSpeedMultipier.y;
	}

	protected override void EvGameOver()
	{
		m_eState = EState.FLAYING_OUT;
		// Moves the target 20 units along +z and lowers base speed to 2 so the ship drifts out;
		// base game-over handling is skipped.
		m_vMoveTarget += Vector3.forward * 20;
		_BaseSpeed = 2;
		UnregisterInput();
	}
}
