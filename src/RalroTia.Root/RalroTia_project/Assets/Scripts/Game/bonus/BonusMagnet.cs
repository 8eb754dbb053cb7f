/*
 * A magnet pickup that only adds EventMagnetCollected after the base collection. It is never a
 * primary weapon.
 */
using System;

public class BonusMagnet : Bonus
{
    public static event Action<BonusMagnet> EventMagnetCollected;

    protected override void EvCollected(Player player)
    {
        base.EvCollected(player);

        if (EventMagnetCollected != null)
            EventMagnetCollected(this);
    }

    public override bool isPrimaryWeapon()
    {
        return false;
    }
}
