/*
 * A pickup that drifts away from where it spawns and waits to be picked up. It is collected when a
 * trigger collider tagged as a player touches it. It is reported lost when the camera says it has
 * fallen behind the player. Its state moves from Active to either Collected or Lost. Collection
 * sets Collected before anything else, so a later loss check stays quiet. Every bonus shares the
 * same static lifecycle events, and subclasses override EvCollected to add their own. Removal
 * always goes through DestroyBonus, which hands the object back to PoolManager.
 */
using System;
using UnityEngine;

public class Bonus : MonoBehaviour
{
    public enum eBonusState
    {
        NotActive,
        Active,
        Collected,
        Lost
    }

    public eBonusType Type;
    /// <summary>
    /// Scales the random starting drift speed that Init reads, so it must be set before Start runs.
    /// </summary>
    public float Spread = 1f;
    /// <summary>
    /// Rate passed to the per-frame Lerp that pulls the drift velocity toward zero; a higher value
    /// stops the bonus sooner.
    /// </summary>
    public float WygaszaniePredkosci = 1f;
    public float _Mass = 1f;
    public bool _BasePlayersOnly = true;

    public GameObject _PrefabFxOnCollected;
    public GameObject _PrefabSfxOnCollected;

    protected bool m_bCollected;
    private Vector3 m_vVelocity;
    /// <summary>
    /// Distance passed to the camera's behind-player test; Start lowers it to 2 for every selected
    /// stage except 9.
    /// </summary>
    private float m_fVisibilityRange = 4f;

    public static event Action<Bonus> EventCollected;
    public static event Action<Bonus> EventDestroyed;
    /// <summary>
    /// Raised from Start and raised again on each Stage.EventStartGame while the bonus stays
    /// subscribed.
    /// </summary>
    public static event Action<Bonus> EventCreated;
    public static event Action<Bonus> EventLost;
    private Transform m_COTransform;
    private GameObject m_GOBonus;

    public bool IsVisible
    {
        get
        {
            // Reads the GameObject cached in Start, so it is unusable before Start has run.
            return m_GOBonus.activeSelf;
        }
    }

    private Bonus.eBonusState m_State;
    public bool invincibility;

    public Vector3 Position
    {
        get
        {
            return this.m_COTransform.position;
        }
        set
        {
            this.m_COTransform.position = value;
        }
    }

    public bool IsCollected
    {
        get
        {
            return m_bCollected;
        }
    }

    protected virtual void Start()
    {
        if (animation != null)
        {
            animation.Sample();
        }

        // Transform and GameObject are cached before Init, because Init reads
        // m_COTransform.position.
        m_COTransform = transform;
        m_GOBonus = gameObject;

        if (EventCreated != null)
            EventCreated(this);

        m_State = Bonus.eBonusState.Active;

        Init();

        // Unsubscribed in OnDestroy; until then every game start re-announces this bonus.
        Stage.EventStartGame += EvStartGame;

        if (GameSettings.SelectedStage != 9)
        {
            m_fVisibilityRange = 2f;
        }
    }

    private void EnableCollider()
    {

    }

    private void OnDisable()
    {
        // Only an Active bonus during an active game counts as lost here; disabling after
        // collection reports nothing.
        if ((m_State == Bonus.eBonusState.Active) && TSingleton<Stage>.IsSingletonCreated)
        {
            if (TSingleton<Stage>.singleton.isGameActive())
            {
                LaunchBonusLostEvent();
            }
        }
    }

    protected virtual void OnDestroy()
    {
        Stage.EventStartGame -= EvStartGame;
    }

    public virtual void Init()
    {
        // Random horizontal direction: a unit-sphere point with y zeroed, so speed is at most
        // Spread. For example, (0.6, 0.8, 0) with Spread 1 gives (0.6, 0, 0).
        m_vVelocity = UnityEngine.Random.onUnitSphere * Spread;
        m_vVelocity.y = 0f;

        if (GameCamera.singleton != null)
        {
            m_vVelocity = GameCamera.singleton.FixPopupVelocity(m_COTransform.position, m_vVelocity, 0.1f);
        }

        // Each child Animation starts at a random point in its clip, so bonuses spawned together
        // don't animate in step; every Animation needs a clip.
        Animation[] anims = GetComponentsInChildren<Animation>();
        for (int i = 0; i != anims.Length; i++)
            anims[i][anims[i].clip.name].normalizedTime = UnityEngine.Random.value;
    }

    private void Update()
    {
        // Drift stops once speed is 0.1 or less (squared 0.01). With a rate of 1 at 50 fps,
        // velocity keeps 98% of itself each frame.
        if (m_vVelocity.sqrMagnitude > 0.01f)
        {
            m_COTransform.position += m_vVelocity * Time.deltaTime;
            m_vVelocity = Vector3.Lerp(m_vVelocity, Vector3.zero, WygaszaniePredkosci * Time.deltaTime);
        }

        // Falling behind the player counts as a loss: the lost event fires first, then the object
        // goes back to the pool.
        if ((GameCamera.singleton != null) && GameCamera.singleton.IsBehindPlayer(m_COTransform.position, m_fVisibilityRange))
        {
            LaunchBonusLostEvent();
            DestroyBonus();
        }

        if (TSingleton<Stage>.singleton._BonusStage)
        {
            m_COTransform.rotation = GameCamera.singleton.Rotation;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (m_bCollected)
            return;

        Player player = null;
        // Tags match by substring, so any tag containing Player qualifies; Ghost tags count only
        // when _BasePlayersOnly is false.
        if (other.tag.Contains("Player") || (!this._BasePlayersOnly && other.tag.Contains("Ghost")))
        {
            player = other.GetComponent<Player>();
        }

        if (player != null)
        {
            EvCollected(player);
            // Set after EvCollected, so any later trigger contact is ignored.
            m_bCollected = true;
        }

    }

    private void LaunchBonusLostEvent()
    {
        if (m_State == Bonus.eBonusState.Active)
        {
            m_State = Bonus.eBonusState.Lost;

            if (EventLost != null)
                EventLost(this);
        }
    }

    protected virtual void EvCollected(Player player)
    {
        if (_PrefabSfxOnCollected)
            SfxManager.singleton.Play(_PrefabSfxOnCollected);
        FireEventonCollectedEvent();
        DestroyBonus();
    }

    private void EvStartGame()
    {
        if (EventCreated != null)
            EventCreated(this);
    }

    protected void DestroyBonus()
    {
        // EventDestroyed fires before the pool takes the object back.
        if (EventDestroyed != null)
            EventDestroyed(this);
        PoolManager.Remove(gameObject, PoolManager.ePoolObjectType.Bonus);
    }

    public virtual bool isPrimaryWeapon()
    {
        // In the base class only these two types count as primary; every subclass shown overrides
        // this.
        if (Type == eBonusType.WeaponDoubleShoot || Type == eBonusType.WeaponTripleShoot)
        {
            return true;
        }

        return false;
    }

    protected void FireEventonCollectedEvent()
    {
        // State is set before listeners run, so OnDisable sees Collected and reports no loss.
        m_State = Bonus.eBonusState.Collected;

        if (EventCollected != null)
            EventCollected(this);
    }
}
