/*
 * Base behaviour of an enemy unit. It moves along a registered path, with a start delay, a wrap
 * mode, roll and height curves and the wave's forward offset, or straight ahead when it has none.
 * It takes damage until health reaches zero and ends either destroyed or escaped. Both endings
 * only set a flag: LateUpdate disables the component, and OnDisable then reports to the wave and
 * listeners and hands the unit to PoolManager.Remove. Start scales health and configures the
 * weapons from the slots, and EnableWeapons keeps them off once the unit has ended or the game is
 * over.
 */
using UnityEngine;
using System;

public class Enemy : MonoBehaviour
{
	/// <summary>
	/// Per-weapon settings applied in Start; delay and fire rate take effect only when above 0.
	/// </summary>
	[Serializable]
	public class WeaponSlot
	{
		public Transform pivot;
		public WeaponHostile weapon;
		public bool inheritScrollSpeed;
		public float delay;
		public float fireRate;				// 0: the weapon's own
	}

	public float health = 10.0f;
	public float damage = 1.0f;				// damage a second to a ship that rams it
	public int points = 100;
	public int stars = 0;
	public float bonusStarsSpread = 1.0f;
	public float speed = 1.0f;
	public bool lockByMissiles = true;
	public int _LockByMissilesPriority = 0;
	public bool ignoreStats = false;			// parts of bosses and tanks: not counted in the stage's statistics
	public Transform colliderTransform;
	public Transform model;
	public WeaponSlot[] weaponSlots = new WeaponSlot[0];

	public GameObject onDestroyFx;
	public GameObject onWreckedFx;
	public GameObject wreckObject;

	[HideInInspector] public float BlokadaRuchPoSciezce = 0.0f;	// seconds before it starts following its trajectory
	[HideInInspector] public bool BlokujRotacje = false;
	[HideInInspector] public Trajektoria.eTrajectoryWrapMode trajectoryWrapMode = Trajektoria.eTrajectoryWrapMode.Once;

	public static event Action<Enemy> onKilledEvent;		// destroyed by the players
	public static event Action<Enemy> onEnemyEscaped;

	public event Action<Enemy> EventEnemyDestroyed;
	public event Action EventEnemyEscaped;
	public event Action<float, float> EventEnemyHealthChanged;	// current health, max health

	protected Wave parent_wave;
	protected Trajektoria trajektoria;
	protected Transform m_COTransform;

	/// <summary>
	/// Health after the stage multiplier in Start; it is sent as the second value with every health
	/// change.
	/// </summary>
	private float m_fMaxHealth;
	/// <summary>
	/// Set by both destruction and escape; it stops movement and damage, and makes the later
	/// disable finish the unit.
	/// </summary>
	private bool m_bDestroyed;
	private bool m_bDestroyedByEnergyShield;
	private bool m_bDestroyedByPlayer;
	private Vector3 m_vDestroyedPosition;
	private bool m_bVisible;
	private bool m_bActive = true;
	private bool m_bHasBonus;
	private eBonusType m_eBonusType;
	private float m_fTrajectoryDistance;
	/// <summary>
	/// +1 moves forward and -1 backward along the path; only PingPong flips it.
	/// </summary>
	private float m_fTrajectoryDirection = 1.0f;
	private float m_fTrajectoryBlockTimer;
	private AnimationCurve m_Przechyl;
	private AnimationCurve m_Wysokosc;

	#region Properties
	public float Health
	{
		get { return health; }
	}

	public float MaxHealth
	{
		get { return m_fMaxHealth; }
	}

	public bool IsDestroyed
	{
		get { return m_bDestroyed; }
	}

	public bool IsDestroyedByEnergyShield
	{
		get { return m_bDestroyedByEnergyShield; }
		set { m_bDestroyedByEnergyShield = value; }
	}

	public bool isVisible
	{
		get { return m_bVisible; }
	}

	public Vector3 Position
	{
		get { return m_COTransform.position; }
		set { m_COTransform.position = value; }
	}

	public Transform Model
	{
		get { return model; }
	}

	public float Speed
	{
		get { return speed; }
		set { speed = value; }
	}
	#endregion

	#region MonoBehaviour
	protected virtual void Awake()
	{
		m_COTransform = transform;
		// Provisional until Start applies the durability multiplier.
		m_fMaxHealth = health;
	}

	public virtual void Start()
	{
		// Example: health 10 with multiplier 1.5 becomes 15, and MaxHealth becomes 15 too.
		if (TSingleton<Stage>.IsSingletonCreated)
			health *= TSingleton<Stage>.singleton.DurabitiltyMultiplier;
		m_fMaxHealth = health;

		foreach (WeaponSlot slot in weaponSlots)
		{
			if (slot.weapon == null)
				continue;

			slot.weapon.inheritScrollSpeed = slot.inheritScrollSpeed;
			if (slot.fireRate > 0.0f)
				slot.weapon.SetFireRate(slot.fireRate);
			if (slot.delay > 0.0f)
				slot.weapon.SetDelay(slot.delay);
		}

		// the weapons are on from the start: only switch them off here (EnemyCannon holds them off during its tracking delay)
		if (!m_bActive || (TSingleton<Stage>.IsSingletonCreated && (TSingleton<Stage>.singleton.isGameOver() || TSingleton<Stage>.singleton.isGameCompleted())))
			EnableWeapons(false);
	}

	protected virtual void OnDestroy()
	{
	}

	public virtual void OnEnable()
	{
	}

	public virtual void OnDisable()
	{
		// a destroyed unit is finished when it is switched off: at its LateUpdate, or sooner (a boss switches its towers off)
		if (m_bDestroyed)
		{
			// This also runs for escapes, because Escape sets m_bDestroyed too; then only the
			// wave's kill report is skipped, and EventEnemyDestroyed still fires.
			if (m_bDestroyedByPlayer && parent_wave != null)
				parent_wave.onUnitDestroyedByPlayer(this, m_vDestroyedPosition);

			if (EventEnemyDestroyed != null)
				EventEnemyDestroyed(this);

			PoolManager.Remove(this);
		}
	}

	public virtual void Update()
	{
		if (m_bDestroyed)
			return;

		float dt = Time.deltaTime;

		if (trajektoria != null)
		{
			// Movement waits until the timer reaches BlokadaRuchPoSciezce; in that time the unit
			// still snaps to its current path point.
			if (m_fTrajectoryBlockTimer < BlokadaRuchPoSciezce)
				m_fTrajectoryBlockTimer += dt;
			else
				m_fTrajectoryDistance += speed * dt * m_fTrajectoryDirection;

			float fMaxDistance = trajektoria.GetMaxDistance();
			// Past either end of the path the wrap mode decides. Loop with length 10 turns 10.3
			// into 0.3. PingPong reverses and clamps to the path. Once restarts at 0 before
			// onWaveTrajectoryComplete makes the unit escape.
			if (m_fTrajectoryDistance >= fMaxDistance || m_fTrajectoryDistance < 0.0f)
			{
				switch (trajectoryWrapMode)
				{
					case Trajektoria.eTrajectoryWrapMode.Loop:
						m_fTrajectoryDistance = fMaxDistance > 0.0f ? Mathf.Repeat(m_fTrajectoryDistance, fMaxDistance) : 0.0f;
						break;
					case Trajektoria.eTrajectoryWrapMode.PingPong:
						m_fTrajectoryDirection = -m_fTrajectoryDirection;
						m_fTrajectoryDistance = Mathf.Clamp(m_fTrajectoryDistance, 0.0f, fMaxDistance);
						break;
					default:
						m_fTrajectoryDistance = 0.0f;	// a unit that flies on (a boss, with its next path) starts it over
						break;
				}

				onWaveTrajectoryComplete();

				// onWaveTrajectoryComplete is virtual, and an override may destroy the unit or
				// clear its path; in either case the path is not followed further.
				if (m_bDestroyed || trajektoria == null)
					return;
			}

			FollowTrajectory();
		}
		else
		{
			// Without a path the unit flies along its own forward axis at speed units a second.
			Position += m_COTransform.forward * (speed * dt);
		}

		if (GameCamera.singleton != null)
		{
			// Visibility and the escape check use the collider's position when one is set.
			m_bVisible = GameCamera.singleton.IsInsideFrustrum(getRealPos());

			// a unit without a path that the screen has left behind escaped
			if (trajektoria == null && GameCamera.singleton.IsBehindPlayer(getRealPos(), 1.0f))
				Escape();
		}
	}

	protected virtual void LateUpdate()
	{
		// switched off here, so that whoever destroyed the unit this frame could note how (e.g. the energy shield)
		if (m_bDestroyed)
			enabled = false;
	}
	#endregion

	#region Trajectory
	public void RegisterParentWave(Wave wave)
	{
		parent_wave = wave;
	}

	public void RegisterTrajectory(Trajektoria path)
	{
		trajektoria = path;
		m_fTrajectoryDistance = 0.0f;
		m_fTrajectoryDirection = 1.0f;
		m_fTrajectoryBlockTimer = 0.0f;

		FollowTrajectory();
	}

	public void SetPrzechyl(AnimationCurve curve)
	{
		m_Przechyl = curve;
	}

	public void SetWysokosc(AnimationCurve curve)
	{
		m_Wysokosc = curve;
	}

	public Vector3 getCurrentTrajectoryPoint(float fOffset)
	{
		if (trajektoria == null)
			return Position;

		// The offset is in normalized path time, 0 to 1 over the whole path.
		return GetTrajectoryPoint(GetTrajectoryTime() + fOffset);
	}

	public virtual void onWaveTrajectoryComplete()
	{
		if (trajectoryWrapMode == Trajektoria.eTrajectoryWrapMode.Once)
			Escape();
	}

	private float GetTrajectoryTime()
	{
		float fMaxDistance = trajektoria.GetMaxDistance();
		// Distance as a fraction of the path: 2.5 of 10 gives 0.25, and a path of zero length
		// counts as finished (1).
		return fMaxDistance > 0.0f ? m_fTrajectoryDistance / fMaxDistance : 1.0f;
	}

	private Vector3 GetTrajectoryPoint(float fTime)
	{
		Vector3 vPosition = trajektoria.GetPosition(fTime);

		// The wave's delta shifts the whole path along world forward, and the height curve adds to
		// y at the clamped time.
		if (parent_wave != null)
			vPosition += Vector3.forward * parent_wave.getTrajectoryDelta();

		if (m_Wysokosc != null && m_Wysokosc.keys.Length > 0)
			vPosition.y += m_Wysokosc.Evaluate(Mathf.Clamp01(fTime));

		return vPosition;
	}

	private void FollowTrajectory()
	{
		float fTime = GetTrajectoryTime();
		Vector3 vPosition = GetTrajectoryPoint(fTime);

		if (!BlokujRotacje)
		{
			// The heading samples the path 0.01 ahead in the travel direction, without the wave
			// delta or height curve, which would not change a flat heading. Skipping a near-zero
			// direction keeps a zero vector from LookRotation.
			Vector3 vDir = trajektoria.GetPosition(fTime + 0.01f * m_fTrajectoryDirection) - trajektoria.GetPosition(fTime);
			vDir.y = 0.0f;
			if (vDir.sqrMagnitude > 0.000001f)
				m_COTransform.rotation = Quaternion.LookRotation(vDir.normalized);
		}

		// The roll curve gives an angle in degrees around the model's forward axis at the current
		// path time.
		if (model && m_Przechyl != null && m_Przechyl.keys.Length > 0)
			model.localRotation = Quaternion.AngleAxis(m_Przechyl.Evaluate(fTime), Vector3.forward);

		Position = vPosition;
	}
	#endregion

	#region Damage and destruction
	public Vector3 getRealPos()
	{
		return colliderTransform ? colliderTransform.position : m_COTransform.position;
	}

	public float GetDurabilityForMissiles()
	{
		return health;
	}

	public int GetStarsNo()
	{
		float fMultiplier = 1.0f;
		if (TSingleton<GlobalGameData>.IsSingletonCreated)
			fMultiplier = TSingleton<GlobalGameData>.singleton.GetDifficultyLevel(GameSettings.SelectedDifficulty).starsMultiplier;

		// Example: 3 stars with multiplier 1.5 give 4.5, which RoundToInt rounds to the even 4.
		return Mathf.RoundToInt(stars * fMultiplier);
	}

	public void SetBonus(eBonusType eType)
	{
		m_bHasBonus = true;
		m_eBonusType = eType;
	}

	public virtual void TakeDamage(float dmg)
	{
		TakeDamage(dmg, getRealPos());
	}

	public virtual void TakeDamage(float dmg, Vector3 pos)
	{
		// Hits after the unit has ended, or with zero or negative damage, are ignored. Example:
		// health 3 and a hit of 5 leave 0, report (0, max) and destroy the unit as a player kill.
		if (m_bDestroyed || dmg <= 0.0f)
			return;

		health = Mathf.Max(0.0f, health - dmg);

		if (EventEnemyHealthChanged != null)
			EventEnemyHealthChanged(health, m_fMaxHealth);

		if (health <= 0.0f)
			onDestroyed(pos, true);
	}

	public virtual void onDestroyed(Vector3 fxPos, bool playerHit)
	{
		// Guard so that rewards, effects and events happen once, whatever ends the unit first.
		if (m_bDestroyed)
			return;

		m_bDestroyed = true;
		m_bDestroyedByPlayer = playerHit;
		m_vDestroyedPosition = fxPos;
		health = 0.0f;

		foreach (WeaponSlot slot in weaponSlots)
		{
			if (slot.weapon != null)
			{
				// Weapons stop firing and get their Detonate call before any effect is spawned.
				slot.weapon.enabled = false;
				slot.weapon.Detonate();
			}
		}

		// The destroy effect appears at the hit position, the wreck and its effect at the unit's
		// own position.
		if (onDestroyFx)
			Instantiate(onDestroyFx, fxPos, Quaternion.identity);

		if (wreckObject)
		{
			Instantiate(wreckObject, m_COTransform.position, m_COTransform.rotation);
			if (onWreckedFx)
				Instantiate(onWreckedFx, m_COTransform.position, Quaternion.identity);
		}

		if (m_bHasBonus && BonusManager.singleton != null)
			BonusManager.singleton.putBonus(m_eBonusType, getRealPos(), false, 1.0f, true);

		if (playerHit)
		{
			if (TSingleton<Stage>.IsSingletonCreated)
			{
				// Points and the stage's kill count go to the stage only when it exists;
				// ignoreStats units still give points.
				TSingleton<Stage>.singleton.AddPoints(points);
				if (!ignoreStats)
					++TSingleton<Stage>.singleton._Stats_UnitsDestroyed;
			}

			if (!ignoreStats)
				++GameStatistics.UnitsDestroyed;

			// the stage's card (one at most) may come from any unit the players destroy
			if (TSingleton<CardsManager>.IsSingletonCreated && BonusManager.singleton != null && TSingleton<CardsManager>.singleton.CreateRandomCard(GameSettings.SelectedDifficulty))
				BonusManager.singleton.putBonus(eBonusType.Card, getRealPos(), false, 1.0f, true);

			if (onKilledEvent != null)
				onKilledEvent(this);
		}
	}

	private void Escape()
	{
		if (m_bDestroyed)
			return;

		// An escape marks the unit as ended without a player kill, so OnDisable later skips the
		// wave's kill report.
		m_bDestroyed = true;
		m_bDestroyedByPlayer = false;

		EnableWeapons(false);

		if (EventEnemyEscaped != null)
			EventEnemyEscaped();

		if (!ignoreStats && onEnemyEscaped != null)
			onEnemyEscaped(this);

		if (parent_wave != null)
			parent_wave.onUnitEscaped();
	}
	#endregion

	#region Weapons
	public virtual void Activate(bool activate)
	{
		// The flag is also read in Start, so a unit deactivated before Start keeps its weapons
		// off.
		m_bActive = activate;
		EnableWeapons(activate);
	}

	public void EnableWeapons(bool bEnable)
	{
		// Weapons never switch on for an ended unit, or after game over or completion, whatever is
		// asked.
		bool bFire = bEnable && !m_bDestroyed;
		if (TSingleton<Stage>.IsSingletonCreated)
			bFire &= !TSingleton<Stage>.singleton.isGameOver() && !TSingleton<Stage>.singleton.isGameCompleted();

		foreach (WeaponSlot slot in weaponSlots)
		{
			if (slot.weapon != null)
				slot.weapon.enabled = bFire;
		}
	}
	#endregion
}
