/*
 * A missile pickup that only adds EventMissileCollected after the base collection. It is never a
 * primary weapon.
 */
using System;

public class BonusMissile : Bonus
{
    public static event Action<BonusMissile> EventMissileCollected;

    protected override void EvCollected(Player player)
    {
        base.EvCollected(player);

        if (EventMissileCollected != null)
            EventMissileCollected(this);
    }

    public override bool isPrimaryWeapon()
    {
        return false;
    }
}
