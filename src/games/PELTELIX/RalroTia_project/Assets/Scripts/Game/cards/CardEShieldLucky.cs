/*
 * A card that runs the TCard collection, then raises EventCollected. GetValue returns
 * _LuckModificator, 0.2 by default.
 */
using System;

public class CardEShieldLucky : TCard
{
    public static event Action EventCollected;
    public float _LuckModificator = 0.2f;

    public override void EvCollectedCard()
    {
        base.EvCollectedCard();

        if (EventCollected != null)
            EventCollected();
    }

    public override float GetValue()
    {
        return _LuckModificator;
    }
}
