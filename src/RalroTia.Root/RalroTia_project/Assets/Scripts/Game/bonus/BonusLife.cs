/*
 * An extra-life pickup. It runs the base collection, then raises EventLifeCollected. Lifes is left
 * for listeners to read.
 */
using System;
using UnityEngine;

public class BonusLife : Bonus
{
    public static event Action<BonusLife> EventLifeCollected;
    public int Lifes;

    protected override void EvCollected(Player player)
    {
        base.EvCollected(player);

        if (EventLifeCollected != null)
            EventLifeCollected(this);
    }

    public override bool isPrimaryWeapon()
    {
        return false;
    }
}
