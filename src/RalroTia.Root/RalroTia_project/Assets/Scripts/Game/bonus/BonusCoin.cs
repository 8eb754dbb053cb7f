/*
 * A coin pickup with its own created, collected and destroyed events, raised alongside the generic
 * Bonus events.
 */
using System;

public class BonusCoin : Bonus
{
    public static event Action<BonusCoin> EventCoinCollected;
    public static event Action<BonusCoin> EventCoinCreated;
    public static event Action<BonusCoin> EventCoinDestroyed;

    protected override void Start()
    {
        // Runs after the base Start, so EventCoinCreated follows the generic EventCreated.
        base.Start();
        if (EventCoinCreated != null)
            EventCoinCreated(this);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (EventCoinDestroyed != null)
            EventCoinDestroyed(this);
    }

    protected override void EvCollected(Player player)
    {
        FireEventonCollectedEvent();

        if (EventCoinCollected != null)
            EventCoinCollected(this);

        DestroyBonus();
    }

    public override bool isPrimaryWeapon()
    {
        return false;
    }
}
