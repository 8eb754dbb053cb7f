/*
 * A card that runs the TCard collection, then raises EventCollected. GetValue returns
 * _Modificator, 0.1 by default.
 */
using System;

public class CardMissileExtraFrequency : TCard
{
    public static event Action EventCollected;
    public float _Modificator = 0.1f;

    public override void EvCollectedCard()
    {
        base.EvCollectedCard();

        if (EventCollected != null)
            EventCollected();
    }

    public override float GetValue()
    {
        return _Modificator;
    }
}
