/*
 * A mega-bomb pickup. It runs the base collection, adds one to the saved mega-bomb count while
 * below the global maximum, then raises EventMegaBombCollected.
 */
using System;

public class BonusMegaBomb : Bonus
{
    public static event Action<BonusMegaBomb> EventMegaBombCollected;

    protected override void EvCollected(Player player)
    {
        base.EvCollected(player);

        // Only increments while below the cap, so a count already above it is left unchanged
        // rather than lowered.
        if (SaveGame.CollectedNumMegaBomb < TSingleton<GlobalGameData>.singleton._MaxNumCollectedMegaBomb)
            ++SaveGame.CollectedNumMegaBomb;

        if (EventMegaBombCollected != null)
            EventMegaBombCollected(this);
    }

    public override bool isPrimaryWeapon()
    {
        return false;
    }
}
