/*
 * A star pickup with its own created, collected and destroyed events. A star spawned almost on top
 * of the player can't be collected for a short time.
 */
using System;
using UnityEngine;

public class BonusStar : Bonus
{
    public static event Action<BonusStar> EventStarCollected;
    public static event Action<BonusStar> EventStarCreated;
    public static event Action<BonusStar> EventStarDestroyed;

    public int Points;

    protected override void Start()
    {
        base.Start();

        // Within about 0.71 units (squared 0.5), the collider is off for 0.3 seconds, so the star
        // is not picked up at the instant it appears.
        if ((Player.singleton.Position - transform.position).sqrMagnitude < 0.5f)
        {
            collider.enabled = false;
            // Invoke finds the method by its name, so renaming DelayedActivate breaks re-enabling.
            Invoke("DelayedActivate", 0.3f);
        }

        if (EventStarCreated != null)
        EventStarCreated(this);

    }

    void DelayedActivate()
    {
        collider.enabled = true;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (EventStarDestroyed != null)
            EventStarDestroyed(this);
    }

    protected override void EvCollected(Player player)
    {
        // Skips the base method, so stars play no collect sound, and sets m_bCollected itself.
        FireEventonCollectedEvent();

        if (EventStarCollected != null)
            EventStarCollected(this);

        DestroyBonus();

        m_bCollected = true;
    }

    public override bool isPrimaryWeapon()
    {
        return false;
    }
}
