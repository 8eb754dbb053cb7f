/*
 * Base of the weapons: LateUpdate counts time and, once the fire rate is reached, calls Fire,
 * which plays the shot sound, and then OnFire. CreateBullet spawns bullets with the weapon's
 * damage, owner and scroll settings. By default the game-over and game-completed events from Stage
 * disable the component, which stops the timer, and OnDestroy unsubscribes them. Non-player
 * weapons take the damage multiplier of the selected difficulty in Start.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{
	public bool inheritRotation = true;		// bullets fly along the weapon's rotation, otherwise down the screen
	[HideInInspector]
	public bool inheritScrollSpeed;			// bullets move with the camera's scroll (set by the enemy's weapon slot)

	protected Transform m_COTransform;
	protected Bullet m_coBulletPrefab;
	protected float m_fFireRate = 1.0f;		// seconds between shots
	protected float m_fFireTime;
	protected float m_fDamageMultipier = 1.0f;
	protected Vector2 m_vSfxVolumeMinMax = new Vector2(0.9f, 1.0f);
	protected Vector2 m_vSfxPitchMinMax = new Vector2(0.95f, 1.05f);

	protected virtual void Awake()
	{
		m_COTransform = transform;

		Stage.EventGameOver += EvGameOver;
		Stage.EventGameCompleted += EvGameCompleted;
	}

	protected virtual void Start()
	{
		if (!IsPlayerWeapon() && TSingleton<GlobalGameData>.IsSingletonCreated)
		{
			m_fDamageMultipier = TSingleton<GlobalGameData>.singleton.GetDifficultyLevel(GameSettings.SelectedDifficulty).damageMultiplier;
		}
	}

	protected virtual void OnDestroy()
	{
		Stage.EventGameOver -= EvGameOver;
		Stage.EventGameCompleted -= EvGameCompleted;
	}

	protected virtual void LateUpdate()
	{
		m_fFireTime += Time.deltaTime;
		// The timer restarts at 0 rather than keeping the surplus. Example: with rate 1.0,
		// SetDelay(0.5) starts the timer at -0.5, so the first shot comes after 1.5 seconds and
		// later shots every 1.0 second, at whole-frame steps.
		if (m_fFireTime >= m_fFireRate)
		{
			m_fFireTime = 0.0f;
			Fire();
			OnFire();
		}
	}

	// The subclasses create the bullets.
	public virtual void Fire()
	{
		AudioSource coAudio = audio;
		if (coAudio != null && coAudio.enabled)
		{
			// Volume is a random factor in the min to max range, scaled by the global SFX volume,
			// so muted effects stay silent.
			coAudio.volume = Random.Range(m_vSfxVolumeMinMax.x, m_vSfxVolumeMinMax.y) * GameSettings.SfxVolume;
			coAudio.pitch = Random.Range(m_vSfxPitchMinMax.x, m_vSfxPitchMinMax.y);
			coAudio.Play();
		}
	}

	// Called when the weapon's owner is destroyed.
	public virtual void Detonate()
	{
	}

	protected virtual void OnFire()
	{
	}

	// The damage of the bullets: the subclasses know their damage and apply m_fDamageMultipier.
	public virtual float GetBulletDamage()
	{
		return 0.0f;
	}

	public virtual bool IsPlayerWeapon()
	{
		return false;
	}

	public virtual void SetDelay(float fDelay)
	{
		m_fFireTime = -fDelay;
	}

	public virtual void SetFireRate(float fRate)
	{
		m_fFireRate = fRate;
	}

	protected Bullet CreateBullet(Vector3 vPosition, Vector3 vSpeed)
	{
		return CreateBullet(vPosition, vSpeed, m_coBulletPrefab);
	}

	protected Bullet CreateBullet(Vector3 vPosition, Vector3 vSpeed, Bullet coPrefab)
	{
		// A bullet faces along its velocity; a zero speed gives no direction, so it takes the
		// weapon's rotation instead.
		Quaternion qRotation = vSpeed.sqrMagnitude > 0.0f ? Quaternion.LookRotation(vSpeed.normalized) : m_COTransform.rotation;

		// Every field is set on each call, before Init and activation.
		Bullet coBullet = PoolManager.Create(coPrefab, vPosition, qRotation);
		coBullet.projectedByPlayer = IsPlayerWeapon();
		coBullet.Damage = GetBulletDamage();
		coBullet.scrollSpeedModifier = inheritScrollSpeed ? 1.0f : 0.0f;
		coBullet.SetSpeed(vSpeed);
		coBullet.Init();
		coBullet.gameObject.SetActive(true);

		return coBullet;
	}

	protected virtual void EvGameOver()
	{
		enabled = false;
	}

	protected virtual void EvGameCompleted()
	{
		enabled = false;
	}
}
