/*
 * A card that runs the TCard collection, then raises EventCollected. GetValue returns
 * _ForceModificator, 0.1 unless set in the inspector.
 */
using System;

public class CardMegabombExtraForce : TCard
{

    public static event Action EventCollected;
    public float _ForceModificator = 0.1f;

    public override void EvCollectedCard()
    {
        base.EvCollectedCard();

        if (EventCollected != null)
            EventCollected();
    }

    public override float GetValue()
    {
        return _ForceModificator;
    }
}
