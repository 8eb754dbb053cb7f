/*
 * A card that runs the TCard collection, then raises EventCollected. GetValue returns
 * _PriceModificator, 0.1 unless set in the inspector.
 */
using System;

public class CardUpgradeLowerPrice : TCard
{
    public static event Action EventCollected;
    public float _PriceModificator = 0.1f;

    public override void EvCollectedCard()
    {
        base.EvCollectedCard();

        if (EventCollected != null)
            EventCollected();
    }

    public override float GetValue()
    {
        return _PriceModificator;
    }
}
