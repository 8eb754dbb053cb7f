/*
 * Runs a boss in stages of tower units. Each tower slot's Enemy is active only while its stageIdx
 * equals currentStage, and the boss body ignores collisions until the towers are gone. Kills
 * reported by Enemy.onKilledEvent and BulletWave events shrink the current stage list; when it
 * empties, the next stage's towers are created, and once a stage has no towers, collisions are
 * turned on. Bonus stars worth a quarter of MaxHealth are released as health falls, and whatever
 * is left comes out on death. When a trajectory ends, a random one from TrajektorieRuchu replaces
 * it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Boss : Enemy {

    public float MocSkrecania = 1;
    public bool Skrecaj=false;


	[System.Serializable]
	public class TowerSlot
	{
		public Transform pivot;
		public int stageIdx;
	}
	
	public bool changesMusic = true;
	public float lifeTime = -1;

    public bool detonateByDoubleshot;
    public float detonationChance;
	
	public TowerSlot[] towerSlots;
	
	private int currentStage;
	private List<Enemy> bossStageUnits;
	private Vector3 prev_position;
	private float heading;
    public UnityEngine.TextAsset[] TrajektorieRuchu;


    public static  event Action<Boss> EventBossEnteredStage;
	public static event Action<Boss> EventBossKilled;

	private List<BulletWave> m_Megabombs = new List<BulletWave>();
	private List<Enemy> m_AllTowers = new List<Enemy>();


	/// <summary>
	/// Collects every tower Enemy once, whatever its stage, and excludes each from stats;
	/// EvBulletWaveEnemyDestroyed later uses this full list.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		
		if (towerSlots != null){
			foreach(TowerSlot ts in towerSlots) {
				if (ts.pivot){
					Enemy enemyData = ts.pivot.GetComponent<Enemy>();
					if (enemyData != null) {
						enemyData.ignoreStats = true;
						m_AllTowers.Add(enemyData);
					}
				}
			}
		}
	}
	
	public override void Start() {
        SetInheritScrollSpeed(true);
		base.Start();
		
		// For example, a MaxHealth of 400 gives floor(400 * 0.25) = 100 stars. total_health_stars
		// keeps this starting amount as the scale used by TakeDamage.
		m_StarBonusHealth = Mathf.FloorToInt(MaxHealth * bonus_stars_weight);
		total_health_stars = m_StarBonusHealth;
		
		bossStageUnits = new List<Enemy>();
		currentStage = 0;
		CreateTowers(currentStage);
		
		// The body stays untouchable while stage towers remain; RemoveEnemy turns collisions back
		// on.
		rigidbody.detectCollisions = false;
		
		Enemy.onKilledEvent += EventEnemyKilled;
		BulletWave.EventBulletWaveEnemyDestroyed += EvBulletWaveEnemyDestroyed;
		
		if (EventBossEnteredStage != null)
			EventBossEnteredStage(this);
	}
	
	protected override void OnDestroy() {
		Enemy.onKilledEvent -= EventEnemyKilled;
        BulletWave.EventBulletWaveEnemyDestroyed -= EvBulletWaveEnemyDestroyed;

        base.OnDestroy();
	}
	
	public override void OnEnable() {
		base.OnEnable();

		if (parent_wave != null)
		{
			parent_wave.UpdateSpawnPosition();
		}
	}

	public override void Update() {
		base.Update();
		
		if (lifeTime > 0) {
			lifeTime -= Time.deltaTime;
			if (lifeTime <= float.Epsilon) {
			}
		}

        if (Skrecaj)
        {
            // Heading eases, at a rate of 2 per second, toward 30 * MocSkrecania times the x
            // offset between the current position and getCurrentTrajectoryPoint(0.02f). The boss
            // then yaws by minus that heading around the up axis. For example, if that point is
            // 0.1 to the right and MocSkrecania is 1, the target is -3 and the rotation is +3
            // degrees.
            heading = Mathf.Lerp(heading, (this.transform.position.x - getCurrentTrajectoryPoint(0.02f).x) * 30 * MocSkrecania, 2* Time.deltaTime);
            transform.localRotation = Quaternion.AngleAxis(-heading, Vector3.up);
        }
		
	}

    public override void onWaveTrajectoryComplete()
    {
        
        // The int Random.Range excludes the upper bound, so any asset can be picked;
        // TrajektorieRuchu must hold at least one.
        trajektoria.SwapTrajectoryData(TrajektorieRuchu[UnityEngine.Random.Range(0, TrajektorieRuchu.Length)].text);
       
    }

    /// <summary>
    /// Unlike Awake and CreateTowers, this loop does not check towerSlots for null, so the array
    /// must be assigned. Only weapon slot 0 of each tower is changed.
    /// </summary>
    void SetInheritScrollSpeed(bool inherit) {
        foreach (var ts in towerSlots)
        {
            if (ts.pivot)
            {
                var enemyData = ts.pivot.GetComponent<Enemy>();
                if (enemyData && enemyData.weaponSlots.Length > 0)
                {
                    enemyData.weaponSlots[0].inheritScrollSpeed = inherit;
                }
            }
        }
    }


	
	/// <summary>
	/// Rebuilds the stage list. Towers whose stageIdx matches are activated, enabled and added; all
	/// others are deactivated and disabled. A stage number above every stageIdx leaves the list
	/// empty.
	/// </summary>
	public void CreateTowers(int stage) { 
		bossStageUnits.Clear();
		
		if (towerSlots != null) {
			foreach(TowerSlot ts in towerSlots) {
				if (ts.pivot) {
					Enemy enemyData = ts.pivot.GetComponent<Enemy>();
					if (enemyData != null) {
                        bool activate = false;
						if (ts.stageIdx == stage) {
                            activate = true;
							enemyData.ignoreStats = true;
							bossStageUnits.Add(enemyData);
						}

						enemyData.Activate(activate);
						enemyData.enabled = activate;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Runs for every enemy kill in the game. Once all stages are used up, the list stays empty, so
	/// each later kill advances currentStage again and re-runs CreateTowers.
	/// </summary>
	void EventEnemyKilled(Enemy coEnemy) {
		RemoveEnemy(coEnemy);
	}
	
	/// <summary>
	/// When a wave kill clears a stage and the killed unit is one of this boss's towers,
	/// IgnoreEnemy is called on the wave for the boss itself and for every non-null tower.
	/// </summary>
	void EvBulletWaveEnemyDestroyed(BulletWave coWave, Enemy coEnemy) {
		if(RemoveEnemy(coEnemy))
		{
			if(coWave != null)
			{
				if(m_AllTowers.Contains(coEnemy))
				{
					coWave.IgnoreEnemy(this);
					foreach(Enemy coOtherEnemy in m_AllTowers)
					{
						if(coOtherEnemy != null)
							coWave.IgnoreEnemy(coOtherEnemy);
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns true only when the removal left the list empty and the stage advanced.
	/// </summary>
	private bool RemoveEnemy(Enemy coEnemy)
	{
		bool bResult = false;
		bossStageUnits.Remove(coEnemy);
		if (bossStageUnits.Count <= 0) {
			currentStage++;
			CreateTowers(currentStage);
			bResult = true;

			// True only when the new stage has no towers, which means the last stage has been
			// cleared.
			if (bossStageUnits.Count == 0){
				rigidbody.detectCollisions = true;
			}
		}
		return bResult;
	}

	int m_StarBonusHealth;
	int total_health_stars = 0;
	static float bonus_stars_weight = 0.25f;
	
	public override void onDestroyed(Vector3 fxPos, bool playerHit) {

		// Stars that damage has not yet released are emitted at once at a screen-clamped position.
		// The counter is zeroed so they cannot be emitted twice.
		if(m_StarBonusHealth > 0) {
			var starPosition = GameCamera.singleton.ClampScreenPosition(getRealPos());
			EmitStars(starPosition, m_StarBonusHealth);
			m_StarBonusHealth = 0;
		}

        // With double shot equipped and a roll under detonationChance, both the wreck effect and
        // the wreck object are cleared. Otherwise the wreck effect becomes the destroy effect.
        // Both cases run before base.onDestroyed.
        if (detonateByDoubleshot)
        {
            if (Player.singleton.EquippedDoubleShot() && UnityEngine.Random.value < detonationChance)
            {
                onWreckedFx = null;
                wreckObject = null;
            }
            else
            {
                onDestroyFx = onWreckedFx;
                onWreckedFx = null;
            }
        }

		base.onDestroyed(fxPos, playerHit);

		if (EventBossKilled != null)
			EventBossKilled(this);
	}

	public override void TakeDamage (float dmg)
	{
		base.TakeDamage (dmg);
		
		Vector3 starPosition = GameCamera.singleton.ClampScreenPosition(getRealPos());
		float percent01 = Mathf.InverseLerp(0, MaxHealth, health);
		// The stars still held scale with the remaining health. For example, with 100 stars, a
		// MaxHealth of 400 and health going from 400 to 350, percent01 is 0.875 and hs is 87, so
		// 13 stars are emitted and 87 remain. Max(0, ...) keeps the count from going negative if
		// health rises.
		int hs = Mathf.FloorToInt(Mathf.Lerp(0, total_health_stars, percent01));
		if(m_StarBonusHealth != hs) {
			int stars = Mathf.Max(0, m_StarBonusHealth - hs);
			m_StarBonusHealth  = hs;
			EmitStars(starPosition, stars);
		}
	}

	public override void TakeDamage (float dmg, Vector3 pos)
	{
		base.TakeDamage (dmg, pos);

		float percent01 = Mathf.InverseLerp(0, MaxHealth, health);
		int hs = Mathf.FloorToInt(Mathf.Lerp(0, total_health_stars, percent01));
		if(m_StarBonusHealth != hs) {
			int stars = Mathf.Max(0, m_StarBonusHealth - hs);
			m_StarBonusHealth  = hs;
			// Same calculation as the other overload, but the stars appear at the hit position
			// instead of the clamped boss position.
			EmitStars(pos, stars);
		}
	}

	void EmitStars(Vector3 pos, int stars)  {
		if (stars > 0) {
			// More than four stars use the bold emitter.
			if (stars > 4) {
				BonusManager.singleton.EmitStarsBold(pos, stars, bonusStarsSpread, true);
			} else {
				BonusManager.singleton.EmitStars(pos, stars, bonusStarsSpread, true);
			}
		}
	}

	public int GetHealthStartNo() {
		// Uses current health and the stage durability multiplier, while Start uses MaxHealth
		// alone.
		return Mathf.FloorToInt(health * TSingleton<Stage>.singleton.DurabitiltyMultiplier * bonus_stars_weight);
	}

    public int DebugGetHealthStartNo(float fDurabilityMultiplier)
    {
        return Mathf.FloorToInt(health * fDurabilityMultiplier * bonus_stars_weight);
    }
	
	void OnDrawGizmos() {
		if (towerSlots != null){
			Gizmos.color = Color.red;
			foreach(TowerSlot ts in towerSlots) {
				if (ts.pivot){
					Gizmos.DrawWireSphere(ts.pivot.position, .1f);
					Gizmos.DrawLine(ts.pivot.position, ts.pivot.position + ts.pivot.forward * .5f);
				}
			}
		}
	}
}
