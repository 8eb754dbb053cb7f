/*
 * A card pickup. It runs the base collection (sound, collected event, return to pool), then raises
 * EventCardCollected. It is never a primary weapon.
 */
using System;

public class BonusCard : Bonus
{
    public string _CardID;

    public static event Action<BonusCard> EventCardCollected;

    protected override void EvCollected(Player player)
    {
        base.EvCollected(player);

        if (EventCardCollected != null)
            EventCardCollected(this);
    }

    public override bool isPrimaryWeapon()
    {
        return false;
    }
}
