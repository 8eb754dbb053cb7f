/*
 * A laser pickup. It runs the base collection, then raises EventLaserCollected with both the bonus
 * and the collecting player.
 */
using System;
using UnityEngine;

public class BonusLaser : Bonus
{
    public static event Action<BonusLaser, Player> EventLaserCollected;

    protected override void EvCollected(Player player)
    {
        base.EvCollected(player);

        if (EventLaserCollected != null)
            EventLaserCollected(this, player);
    }

    public override bool isPrimaryWeapon()
    {
        return false;
    }
}
