/*
 * A card that runs the TCard collection, then raises EventCollected. GetValue returns
 * _SpeedModificator, 0.1 unless set in the inspector.
 */
using System;

public class CardShipExtraRescueSpeed : TCard
{
    public static event Action EventCollected;
    public float _SpeedModificator = 0.1f;

    public override void EvCollectedCard()
    {
        base.EvCollectedCard();

        if (EventCollected != null)
            EventCollected();
    }

    public override float GetValue()
    {
        return _SpeedModificator;
    }
}
