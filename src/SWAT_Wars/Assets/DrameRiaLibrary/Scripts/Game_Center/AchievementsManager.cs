/*
 * Asks the IDGameCenterWrapper singleton to reset achievements, only when it exists.
 */
using UnityEngine;

public class AchievementsManager : TSingleton<AchievementsManager>
{
    public void Reset()
    {
        if (TSingleton<IDGameCenterWrapper>.IsSingletonCreated)
        {
            TSingleton<IDGameCenterWrapper>.singleton.ResetAchievements();
        }
    }
}
