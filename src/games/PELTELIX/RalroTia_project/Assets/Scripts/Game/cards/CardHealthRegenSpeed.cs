/*
 * A card that runs the TCard collection, then raises EventCollected. GetValue returns _RegenSpeed,
 * 0.01 unless set in the inspector.
 */
using System;
using UnityEngine;

public class CardHealthRegenSpeed : TCard
{
    public static event Action EventCollected;
    public float _RegenSpeed = 0.01f;

    public override void EvCollectedCard()
    {
        base.EvCollectedCard();

        if (EventCollected != null)
            EventCollected();
    }

    public override float GetValue()
    {
        return _RegenSpeed;
    }
}
