/*
 * A card that runs the TCard collection, then raises EventCollected. GetValue returns
 * _UpgradeSpeedModificator, 0.05 by default.
 */
using System;

public class CardUpgradeSpeedUp : TCard
{
    public static event Action EventCollected;
    public float _UpgradeSpeedModificator = 0.05f;

    public override void EvCollectedCard()
    {
        base.EvCollectedCard();

        if (EventCollected != null)
            EventCollected();
    }

    public override float GetValue()
    {
        return _UpgradeSpeedModificator;
    }
}
