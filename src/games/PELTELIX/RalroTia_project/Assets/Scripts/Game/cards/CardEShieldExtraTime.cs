/*
 * A card that runs the base TCard collection, then raises its parameterless EventCollected.
 * GetValue returns _TimeModificator, 0.1 unless set in the inspector.
 */
using System;

public class CardEShieldExtraTime : TCard
{
    public static event Action EventCollected;
    public float _TimeModificator = 0.1f;

    public override void EvCollectedCard()
    {
        base.EvCollectedCard();

        if (EventCollected != null)
            EventCollected();
    }

    public override float GetValue()
    {
        return _TimeModificator;
    }
}
