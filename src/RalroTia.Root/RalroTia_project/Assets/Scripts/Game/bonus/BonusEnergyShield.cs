/*
 * An energy-shield pickup. Collecting it runs the base collection, adds one to the saved
 * energy-shield count, then raises EventEnergyShieldCollected.
 */
using System;
using UnityEngine;

public class BonusEnergyShield : Bonus
{
    public static event Action<BonusEnergyShield> EventEnergyShieldCollected;
    public int Shields;

    protected override void EvCollected(Player player)
    {
        base.EvCollected(player);
        // Capped at the global maximum; for example, with a max of 3 a count of 3 stays at 3.
        SaveGame.CollectedNumEnergyShield = Mathf.Clamp(SaveGame.CollectedNumEnergyShield + 1, 0, TSingleton<GlobalGameData>.singleton._MaxNumCollectedEnergyShield);

        if (EventEnergyShieldCollected != null)
            EventEnergyShieldCollected(this);
    }

    public override bool isPrimaryWeapon()
    {
        return false;
    }
}
