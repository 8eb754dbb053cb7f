/*
 * A card that only adds its static EventCollected after the base TCard collection.
 */
using System;

public class CardHangarExtraSpace : TCard
{
    public static event Action EventCollected;

    public override void EvCollectedCard()
    {
        base.EvCollectedCard();

        if (EventCollected != null)
            EventCollected();
    }
}
