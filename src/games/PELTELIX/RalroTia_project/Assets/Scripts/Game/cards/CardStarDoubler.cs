/*
 * A card that adds the stage's collected-star stat onto the saved current star count. For example,
 * a saved 40 plus a stage's 12 gives 52.
 */
using System;

public class CardStarDoubler : TCard
{
    public static event Action EventCollected;

    public override void EvCollectedCard()
    {
        base.EvCollectedCard();

        SaveGame.CurrentNumCollectedStars += TSingleton<Stage>.singleton._Stats_StarsCollected;

        if (EventCollected != null)
            EventCollected();
    }
}
