/*
 * Spawns EnemiesNo copies of EnemyPrefab once the camera comes within reach, one every SpawnTime
 * seconds. Each copy is parented to this object and given shared settings and a Trajektoria built
 * from the Trajectory text. Start reads settings and subscribes to Stage events, and Update gates
 * on the camera's fast position, starts spawning and counts down the glue delay. Enemies report
 * back through onUnitDestroyedByPlayer and onUnitEscaped, which count kills and raise the wave
 * events once every enemy is destroyed. getTrajectoryDelta gives enemies the camera travel along z
 * since spawning began, and the gizmo and context menu methods serve the editor.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Wave : MonoBehaviour
{
    public bool PrzyklejonaDoEkranuPoSmierci;
    public float DelayPrzeklejenia;

    public bool ZostawiaBonus;

    public eBonusType BonusType;

    public float BlokadaRuchPoSciezce = 0.0f;
    public bool BlokujRotacje = false;

    public GameObject ActivateOnFirstSpawn;

    public AnimationCurve Przechyl;
    public AnimationCurve Wysokosc;

    public System.Action<GameObject> onSpawn;

    public bool KorektaDelayPrzyklejania = false;
    public bool KorektaPredkosciTrajektori = false;

    #region private fields 

    private bool spawn_active;
    private int enemies_to_spawn;
    private int enemies_destroyed;
    private int m_nNumEnemiesDestroyedByEnergyShield;
    /// <summary>
    /// Counts down to the next spawn; set to -1 when spawning starts so the first enemy appears on
    /// that same Update, then reset to SpawnTime after each spawn.
    /// </summary>
    private float spawn_timer;
    private Vector3 spawn_begin_position;
    private bool wave_no_perfect;
    /// <summary>
    /// Picks which camera position getTrajectoryDelta measures from; starts as PrzyklejonaDoEkranu
    /// and becomes PrzyklejonaDoEkranuPoSmierci on game over or completion.
    /// </summary>
    private bool m_bGlued;
    /// <summary>
    /// Compared with enemies_to_spawn after its decrement, so it counts from the end: with
    /// EnemiesNo 5 and index 2 the third spawned enemy carries the bonus (5→4, 3, 2).
    /// </summary>
    private int m_nBonusIdx;
    private List<GameObject> m_Enemies = new List<GameObject>();
    private float m_fSpawnOffset;
    private bool wave_spawned;
    /// <summary>
    /// While positive, getTrajectoryDelta returns 0; it counts down only after the first spawn,
    /// scaled by m_fSpeedMultiplier.
    /// </summary>
    private float delay_przyklejenia_timer;
    private float m_fSpeedMultiplier = 1.0f;

    /// <summary>
    /// The rezultat trajektori
    /// </summary>
    private Trajektoria trajektoria;
    public Trajektoria.eTrajectoryWrapMode trajectoryWrapMode;

    private Transform m_COTransform;
    /// <summary>
    /// Camera fast position matching this wave's z, compared with the camera's own in Update to
    /// skip waves far ahead.
    /// </summary>
    private int fast_pos;
    private Vector3 m_vTrajectoryScale = Vector3.one;

    #endregion

    #region public fields

    /// <summary>
    /// Static, so one subscription covers all waves; raised only when every enemy of a wave was
    /// destroyed by the energy shield.
    /// </summary>
    public static event Action EventWaveDestroyedByEnergyShield;
    public event Action EventWaveAllUnitsDestroyed;

    /// <summary>
    /// The enemy prefab.
    /// </summary>
    public GameObject EnemyPrefab;
    public TextAsset Trajectory;

    /// <summary>
    /// The enemies number.
    /// </summary>
	public int EnemiesNo;

    /// <summary>
    /// The spawn time.
    /// </summary>
    public float SpawnTime;

    /// <summary>
    /// The spawn distance.
    /// </summary>
    public float SpawnDistance = 5.0f;
    #endregion

    #region GHOST PREVIEW
    private GameObject m_Ghost;
    private Transform m_GhostModel;
    #endregion

    public bool PrzyklejonaDoEkranu = true;
    public int points = 100;
    #region PUBLIC EDITOR VARIABLES
    [Range(0.0f, 1.0f)]
    public float _Podglad = 0.0f;
    public bool _ShowGhostPreview = false;
    #endregion

    void Start()
    {
        m_COTransform = transform;

        spawn_active = false;
        enemies_to_spawn = EnemiesNo;
        spawn_timer = 0.5f;

        m_fSpawnOffset = GameCamera.GetFastPosOffset(m_COTransform.position);

        // Moves the start position by landscape-mode values before the Trajektoria below is built
        // from it: x is multiplied by the position scale and z pulled back by the start offset.
        if (PrzyklejonaDoEkranu)
        {
            m_vTrajectoryScale = TSingleton<GlobalGameData>.singleton._LandscapeModeTrajectoryScale;
            Vector3 v = m_COTransform.position;
            v.x *= TSingleton<GlobalGameData>.singleton._LandscapeModeTrajectoryStartPositionScale;
            v.z -= TSingleton<GlobalGameData>.singleton._LandscapeModeTrajectoryStartOffset;
            m_COTransform.position = v;
        }

        if (Trajectory != null)
            trajektoria = new Trajektoria(Trajectory.text, m_COTransform.position, m_vTrajectoryScale); 
        else
            trajektoria = null;

        delay_przyklejenia_timer = DelayPrzeklejenia;
        fast_pos = GameCamera.singleton.DistanceToFastPos(m_COTransform.position.z);
        m_bGlued = PrzyklejonaDoEkranu;

        // Removed again in OnDestroy so these static events stop calling handlers on destroyed
        // waves.
        Stage.EventStartGame += EvStartGame;
        Stage.EventGameOver += EvGameOver;
        Stage.EventGameCompleted += EvGameCompleted;

        if (ZostawiaBonus)
        {
            // A double-shoot bonus becomes single-shoot, and onUnitDestroyedByPlayer drops no
            // end-of-wave bonus for that type.
            if (BonusType == eBonusType.WeaponDoubleShoot)
            {
                BonusType = eBonusType.WeaponSingleShoot;
            }

            // Integer Random.Range excludes the upper bound, giving 0 to EnemiesNo-1, one value
            // per enemy.
            m_nBonusIdx = UnityEngine.Random.Range(0, EnemiesNo);
        }
    }

    /// <summary>
    /// Reset this instance.
    /// </summary>
    public void Reset()
    {
        // Restores the counters Start set and rebuilds the trajectory from the current transform
        // position.
        fast_pos = GameCamera.singleton.DistanceToFastPos(m_COTransform.position.z);
        delay_przyklejenia_timer = DelayPrzeklejenia;
        enemies_to_spawn = EnemiesNo;
        spawn_active = false;
        wave_spawned = false;
        enemies_destroyed = 0;
        m_nNumEnemiesDestroyedByEnergyShield = 0;

        if (Trajectory != null)
            trajektoria = new Trajektoria(Trajectory.text, transform.position, m_vTrajectoryScale);
        else
            trajektoria = null;

        // Spawned enemies are children of this transform. Destroy is deferred to the end of the
        // frame, so childCount stays fixed while this loop runs.
        for (int i = 0; i != m_COTransform.childCount; ++i)
        {
            Transform t = m_COTransform.GetChild(i);
            Destroy(t.gameObject);
        }
    }

    #region MONOBEHAVIOUR
    void OnEnable()
    {
        // OnEnable runs before Start on the first enable, when the cached transform is still null.
        if (m_COTransform)
        {
            fast_pos = GameCamera.singleton.DistanceToFastPos(m_COTransform.position.z);
        }

        if (trajektoria != null)
        {
            Vector3 pos = transform.position;
            trajektoria.setRootPosition(pos);
        }
    }

    void OnDestroy()
    {
        Stage.EventStartGame -= EvStartGame;
        Stage.EventGameOver -= EvGameOver;
        Stage.EventGameCompleted -= EvGameCompleted;
    }

    void Update()
    {
        // Waves more than 32 fast positions ahead of the camera skip all work, including the glue
        // timer.
        int i = fast_pos - GameCamera.singleton.fast_pos;
        if (i > 32)
        {
            return;
        }

        if (!spawn_active && enemies_to_spawn > 0)
        {
            // Starts when the z gap to the camera drops below SpawnDistance minus both offsets;
            // for example 5 − 1 − 0.5 starts spawning at under 3.5 units ahead.
            if (m_COTransform.position.z - GameCamera.singleton.Position.z < SpawnDistance - TSingleton<GlobalGameData>.singleton._LandscapeModeTrajectoryStartOffset - m_fSpawnOffset)
            {
                // Starting point for getTrajectoryDelta's camera travel.
                spawn_begin_position = GameCamera.singleton.Position;
                spawn_active = true;
                spawn_timer = -1.0f;
            }
        }

        if (wave_spawned && delay_przyklejenia_timer >= 0)
        {
            // Can go slightly below zero, which stops the countdown and lets getTrajectoryDelta
            // start measuring.
            delay_przyklejenia_timer -= Time.deltaTime * m_fSpeedMultiplier;
        }

        if (spawn_active && enemies_to_spawn > 0)
        {
            // Spawn spacing uses plain deltaTime, unlike the glue delay.
            spawn_timer -= Time.deltaTime;
            if (spawn_timer <= 0)
            {
                spawn_timer = SpawnTime;
                --enemies_to_spawn;

                if (enemies_to_spawn <= 0)
                {
                    spawn_active = false;
                    // Counted as the last enemy is spawned, not when the wave is cleared.
                    GameStatistics.WavesSpawned++;
                }

                if (ActivateOnFirstSpawn)
                {
                    ActivateOnFirstSpawn.SetActive(true);
                    // Cleared so the object is activated only on the first spawn.
                    ActivateOnFirstSpawn = null;
                }

                GameObject enemy = (GameObject)Instantiate(EnemyPrefab);

                Enemy coEnemy = enemy.GetComponent<Enemy>();
                // Runs before the wave's settings are applied, so those settings override anything
                // the callback set on the same fields.
                if (onSpawn != null)
                    onSpawn(enemy);

                coEnemy.RegisterParentWave(this);
                coEnemy.BlokadaRuchPoSciezce = BlokadaRuchPoSciezce;
                coEnemy.BlokujRotacje = BlokujRotacje;

                coEnemy.SetPrzechyl(Przechyl);
                coEnemy.SetWysokosc(Wysokosc);
                coEnemy.trajectoryWrapMode = this.trajectoryWrapMode;

                if (trajektoria != null)
                    coEnemy.RegisterTrajectory(trajektoria);

                // Parenting lets Reset find and destroy the spawned enemies.
                coEnemy.transform.parent = m_COTransform;

                if (!BlokujRotacje && trajektoria != null)
                {
                    coEnemy.transform.rotation = Quaternion.AngleAxis(trajektoria.GetStartAngle(), Vector3.up);
                }

                if (ZostawiaBonus && m_nBonusIdx == enemies_to_spawn && BonusManager.singleton.canPutBonus(BonusType))
                {
                    coEnemy.SetBonus(BonusType);

                    GameObject go = (GameObject)Instantiate(BonusManager.singleton._BonusMarkerPrefab);
                    // The marker follows the enemy's Model when it has one, otherwise its root.
                    go.transform.parent = coEnemy.Model ? coEnemy.Model : coEnemy.transform;
                    go.transform.localPosition = Vector3.zero;
                }

                wave_spawned = true;
            }
        }
    }

    /// <summary>
    /// Updates the spawn position.
    /// </summary>
    public void UpdateSpawnPosition()
    {
        spawn_begin_position = GameCamera.singleton.Position;
    }

    /// <summary>
    /// Gets the trajectory delta.
    /// </summary>
    /// <returns>The trajectory delta.</returns>
    public float getTrajectoryDelta()
    {
        // Until the delay ends, or always when not glued, the start point follows the camera and
        // the result stays 0. Afterwards it is the camera's z travel: begin z 10, camera z 14
        // gives 4.
        if (!PrzyklejonaDoEkranu || delay_przyklejenia_timer > 0)
        {
            spawn_begin_position = GameCamera.singleton.Position;
            return 0;
        }

        if (m_bGlued)
            return GameCamera.singleton.PositionPrzyklejona.z - spawn_begin_position.z;

        return GameCamera.singleton.Position.z - spawn_begin_position.z;
    }
    #endregion

    /// <summary>
    /// Raises the draw gizmos selected event.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        if (trajektoria != null)
        {
            // Removes an existing ghost once the preview is switched off.
            if (!_ShowGhostPreview)
            {
                if (m_Ghost)
                {
                    DestroyImmediate(m_Ghost);
                    m_Ghost = null;
                    m_GhostModel = null;
                }
            }

            trajektoria.DrawGizmosSelected(transform.position, Przechyl, Wysokosc, _Podglad, m_Ghost, m_GhostModel, BlokujRotacje);
        }
    }

    /// <summary>
    /// Raises the draw gizmos event.
    /// </summary>
    void OnDrawGizmos()
    {
        // Builds the trajectory on the first call and draws it from the next call on.
        if (trajektoria == null)
        {
            if (Trajectory != null)
            {
                trajektoria = new Trajektoria(Trajectory.text, transform.position, m_vTrajectoryScale);
            }
        }
        else
        {
            trajektoria.DrawGizmos(transform.position);
        }

        // Srodek wejscia
        Gizmos.color = Color.gray;
        Gizmos.DrawSphere(transform.position, 0.1f);
        // Shows SpawnDistance behind the wave, without the offsets Update subtracts.
        Gizmos.DrawLine(transform.position, transform.position - Vector3.forward * SpawnDistance);
        Gizmos.DrawSphere(transform.position - Vector3.forward * SpawnDistance, 0.1f);
    }

    /// <summary>
    /// On units destroyed by player.
    /// </summary>
    /// <param name="coEnemy">Co enemy.</param>
    /// <param name="position">Position.</param>
    public void onUnitDestroyedByPlayer(Enemy coEnemy, Vector3 position)
    {
        enemies_destroyed++;

        if (coEnemy.IsDestroyedByEnergyShield)
        {
            m_nNumEnemiesDestroyedByEnergyShield++;
        }

        // Each kill adds one; the total is used or reset at wave end or on the first escape.
        TSingleton<Stage>.singleton.AddPornoPoints(1);

        // Equality, so the wave rewards fire on the kill that reaches EnemiesNo; the bonus drops
        // where that last enemy died.
        if (EnemiesNo == enemies_destroyed)
        {
            TSingleton<Stage>.singleton.AddPoints(points);
            TSingleton<Stage>.singleton.UsePornoPoints();

            if (ZostawiaBonus && BonusType != eBonusType.WeaponSingleShoot)
            {
                BonusManager.singleton.putBonus(BonusType, position, false, 1.0f, false);
            }
            ++TSingleton<Stage>.singleton._Stats_WavesDestroyed;
            ++GameStatistics.WavesDestroyed;

            // Fires only when every kill in the wave came from the energy shield.
            if (m_nNumEnemiesDestroyedByEnergyShield == EnemiesNo && EventWaveDestroyedByEnergyShield != null)
            {
                EventWaveDestroyedByEnergyShield();
            }

            if (EventWaveAllUnitsDestroyed != null)
            {
                EventWaveAllUnitsDestroyed();
            }
        }
    }

    /// <summary>
    /// Called when a unit of the wave escapes.
    /// </summary>
    public void onUnitEscaped()
    {
        // Only the first escape in a wave resets the points.
        if (!wave_no_perfect)
        {
            TSingleton<Stage>.singleton.ResetPornoPoints(true);
            wave_no_perfect = true;
        }
    }

    public bool isWaveDestroyed()
    {
        if (EnemiesNo == enemies_destroyed)
        {
            return true;
        }
        return false;
    }

    private void EvStartGame()
    {
        DifficultyLevel l = TSingleton<GlobalGameData>.singleton.GetDifficultyLevel(GameSettings.SelectedDifficulty);

        // The multiplier affects only the glue delay countdown, not spawn spacing.
        if (KorektaDelayPrzyklejania)
        {
            m_fSpeedMultiplier = l.scrollMultiplier;
        }
    }

    private void EvGameOver()
    {
        m_bGlued = PrzyklejonaDoEkranuPoSmierci;
    }

    private void EvGameCompleted()
    {
        m_bGlued = PrzyklejonaDoEkranuPoSmierci;
    }

    #region CONTEXT MENU

    /// <summary>
    /// Precalcs the przechyl.
    /// </summary>
    [ContextMenu("Policz Przechyly")]
    private void PrecalcPrzechyl()
    {
        // Needs Trajectory assigned, as this builds directly from its text.
        Trajektoria rezultat = new Trajektoria(Trajectory.text, transform.position, m_vTrajectoryScale);

        Przechyl = new AnimationCurve();
        // Step is a fraction of the path; with a max distance of 20 it is 0.1, giving keys at
        // about 0, 0.1, up to 1.
        float step = 2.0f / rezultat.GetMaxDistance();

        float pos = 0.0f;

        Vector3 lastV = rezultat.GetPosition(0.0f);
        Vector3 nextV = rezultat.GetPosition(step);
        Vector3 curV = (nextV - lastV).normalized;

        float offset = 0.0f;

        while (offset < 1.0f)
        {
            float startPos = Mathf.Clamp01(pos + offset);
            float endPos = Mathf.Clamp01(pos + offset + step);

            lastV = rezultat.GetPosition(startPos);
            nextV = rezultat.GetPosition(endPos);

            Vector3 nextN = (nextV - lastV).normalized;
            // The turn angle between successive segment directions is damped by 0.7, and the cross
            // product's y sign gives it a left or right sign.
            float a = Vector3.Angle(curV, nextN) * 0.7f;

            if (Vector3.Cross(curV, nextN).y < 0.0f)
                a = -a;

            Przechyl.AddKey(new Keyframe(offset, a));

            curV = nextN;
            offset += step;
        }

        // Smooths every key's tangents, with weight 0.1, after all keys are added.
        for (int i = 0; i != Przechyl.keys.Length; ++i)
        {
            Przechyl.SmoothTangents(i, 0.1f);
        }
    }
    #endregion
}
