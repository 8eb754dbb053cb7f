/*
 * A card that runs the TCard collection, then raises EventCollected. GetValue returns
 * _RangeModificator, 0.05 unless set in the inspector.
 */
using System;

public class CardShipExtraRescueRange : TCard
{
    public static event Action EventCollected;
    public float _RangeModificator = 0.05f;

    public override void EvCollectedCard()
    {
        base.EvCollectedCard();

        if (EventCollected != null)
            EventCollected();
    }

    public override float GetValue()
    {
        return _RangeModificator;
    }
}
