using UnityEngine;
using System;
using System.Collections.Generic;

public class Bullet : MonoBehaviour {

	public static float speedMultiplier = 1.0f;

	[Header("Bullet Base Param.")]
	[Space(10)]
	public float ttl = 1.0f;			// Bullet's time to die
	public float _ColliderRadius;

	public GameObject trailFx;
	public Renderer _BulletRenderer;
	public Renderer _GlowRenderer;
	public int onHitFxIdx;					// Effects played when a bullet hits something
	public int onFireFxIdx;					// Effects played when the bullet is fired from the turret
	public int onTimeUpFxIdx;				// Effects played when the bullet is locked for too long
	
	[HideInInspector]
	public bool projectedByPlayer;			// if the bullet is shoot by the player or the enemy
	[HideInInspector]
	public bool useStats;					// Is this bullet something the player should be tracked for?
	
	protected Vector3 m_vSpeed;				// movement velocity of the bullet
	protected static List<BulletWave> m_MegabomsFired = new List<BulletWave>();
	protected float m_fOffscreenTtl;		// Offscreen timer - bullet is removed after this value expires.
	float m_fDamage;						// Bullet's damage
	Vector3 m_vPosition = Vector3.zero;		//Postion in UnityUnits
	protected float m_fTtl;					// Internal bullet's time to die
	Transform m_Trail;
	[HideInInspector]
	public float scrollSpeedModifier;
	[HideInInspector]
	public bool inheritScrollSpeed;
	float m_fOffscreenRadius = 1.0f;		// us¹wany pocisk jeœli znajdzie siê poza tym promieniem
	float m_fSqrColliderRadius;
	bool m_bManualCollision;

	protected Transform m_COTransform;
	protected bool m_bDestroyOutsideView = true;
	protected bool m_bDestroyByMegabomb = true;

	public event Action<Bullet, bool> EventDestroyed;

	public float Damage {
		get { return m_fDamage; }
		set { m_fDamage = value; }
	}

	public Vector3 Position {
		get { return inheritScrollSpeed ? m_COTransform.position : m_vPosition; }
		set {
			if (inheritScrollSpeed) 
				m_COTransform.position = value;
			else {
				m_vPosition = value;
                m_COTransform.position = GameCamera.singleton.GetMainPlanePosition(m_vPosition);
			}
		}
	}

	public Vector3 RealPosition {
        get { return m_COTransform.position; }
	}

	public Quaternion Rotation
	{
		get { return m_COTransform.rotation; }
		set { m_COTransform.rotation = value; }
	}

	protected virtual void Awake() {
		m_COTransform = transform;

        if(ttl > 0.0f)
            RegisterEvents();
	}

	protected virtual void Start() {
		
		Position = m_COTransform.position;

		// Check if the bullet has a trail
		if(trailFx) {
			GameObject trail = (GameObject)Instantiate(trailFx, m_COTransform.position, m_COTransform.rotation);
			m_Trail = trail.transform;
			m_Trail.parent = transform;
		}
		m_fOffscreenRadius = projectedByPlayer ? 0 : 1;

		if (!collider) {
			m_bManualCollision = true;
			m_fSqrColliderRadius = _ColliderRadius * _ColliderRadius;
		}
	}

	protected virtual void OnDestroy() {
		if(ttl > 0.0f)
			UnregisterEvents();
	}

	/// <summary>
	/// Called by WeaponSlot just before Enabling the object.
	/// </summary>
	public virtual void Init() {
		// TTL initialization
		m_fTtl = ttl;
		m_fOffscreenTtl = projectedByPlayer ? 0.15f : 1.0f;

		if(m_Trail) {
			foreach(Transform t in transform)
				t.gameObject.SetActive(true);

			collider.enabled = true;
		}
	}

	/// <summary>
	/// Aktualizacja pocisku w kazdej klatce.
	/// </summary>
	protected virtual void Update()
	{
		bool bIsInside = GameCamera.singleton.IsInsideBox(m_COTransform.position, m_fOffscreenRadius);

		if(m_fTtl > 0.0f) {
			m_fTtl -= Time.deltaTime;
			if(m_fTtl <= 0.0f || (m_bDestroyOutsideView && !bIsInside)) {
				if(onTimeUpFxIdx > 0 && GameCamera.singleton.IsInsideFrustrum(m_COTransform.position, 0, false)) {	// No pre-offscreen for the effect.
					TSingleton<FXManager>.singleton.HitFX(onTimeUpFxIdx - 1, this);
				}
				DestroyBullet(false);
			}
		} else {
			if(!bIsInside) {
				if(m_fOffscreenTtl <= 0.0f) {
					DestroyBullet(false);
				}
				if(projectedByPlayer && collider != null && collider.enabled) {
					collider.enabled = false;
				}
				m_fOffscreenTtl -= Time.deltaTime;
			}
		}
		
		if (m_bManualCollision) {
			CheckPlayerCollisions();
			
			if (m_bDestroyByMegabomb) {
                for (int i = 0; i < m_MegabomsFired.Count; ++i)
                {
					BulletWave wave = m_MegabomsFired [i];
					float sqrDist = (m_COTransform.position - wave.ColliderPosition).sqrMagnitude;
					if(sqrDist <= (m_fSqrColliderRadius + wave.SqrBulletKillRadius)) {
						DestroyBullet(false);
						break;
					}
				}
			}
		}
	}

	void CheckPlayerCollisions()
	{
		Player[] players = TSingleton<Stage>.singleton.GetPlayers();
		foreach (Player p in players)
		{
			if (p != null)
			{
				float sqrDist = (m_COTransform.position - p.ColliderPosition).sqrMagnitude;
				if(sqrDist <= (m_fSqrColliderRadius + p.SqrColliderRadius)) {
					OnHit(p._ShipCollider, p);
				}
			}
		}
	}

	public void SetSpeed(Vector3 spd) {
		m_vSpeed = spd * speedMultiplier;
	}

	protected virtual void RegisterEvents()
	{
		Stage.EventGameOver += EvGameOver;
		Stage.EventGameCompleted += EvGameCompleted;
		Stage.EventQuitGame += EvQuitGame;
	}

	protected virtual void UnregisterEvents() {
		Stage.EventGameOver -= EvGameOver;
		Stage.EventGameCompleted -= EvGameCompleted;
		Stage.EventQuitGame -= EvQuitGame;
	}

	/// <summary>
	/// Clean the bullet from scene.
	/// </summary>
	public virtual void DestroyBullet(bool hit) {
        if (ttl > 0.0f)
            UnregisterEvents();

		if (EventDestroyed != null)
			EventDestroyed(this, hit);
		
		if(!hit) {
			TSingleton<Stage>.singleton._Stats_ShotsMissed ++;
			if (useStats) {
				GameStatistics.BulletsMissed++;
			}
		}
		
		if(m_Trail) {
			m_Trail.transform.parent = transform.parent;
			Destroy(gameObject);	// Destroys the script and it's objects
			Destroy(m_Trail.gameObject, 3);	// The base prefab of the trail should not be deleted itself!
		} else {
			PoolManager.Remove(this);
		}
	}

	#region Event_callbacks

	protected virtual void EvGameOver() {
		m_fTtl = Mathf.Min(m_fTtl, 0.1f);
	}

	protected virtual void EvGameCompleted() {
		m_fTtl = Mathf.Min(m_fTtl, 0.1f);
	}

	protected virtual void EvQuitGame() {
		DestroyBullet(false);
	}

	#endregion


	protected virtual void OnHit(Collider other, Player player = null) {
	}

	#region debug
	void OnDrawGizmos() {
		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere(transform.position, _ColliderRadius);
	}
	#endregion
}
