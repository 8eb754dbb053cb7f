/*
 * A single-shot pickup that raises EventSingleShotCollected after the base collection. It always
 * reports itself as a primary weapon, whatever its Type.
 */
using System;

public class BonusSingleShot : Bonus
{
    public static event Action<BonusSingleShot> EventSingleShotCollected;

    protected override void EvCollected(Player player)
    {
        base.EvCollected(player);

        if (EventSingleShotCollected != null)
            EventSingleShotCollected(this);
    }

    public override bool isPrimaryWeapon()
    {
        return true;
    }
}
