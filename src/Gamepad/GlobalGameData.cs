/*
 * Holds tunable game-wide values on a singleton: upgrade and speed multipliers, point and bonus
 * values, collectable limits, landscape trajectory scaling, flash colours and one multiplier set
 * per difficulty. Static members give the stage count for each stage type and sum the stored high
 * scores. Instance methods map a difficulty to its DifficultyLevel or score multiplier.
 */
using System;
using UnityEngine;

/// <summary>
/// Each multiplier defaults to 1. [Serializable] lets the DifficultyLevel fields below be stored
/// with the owning object.
/// </summary>
[Serializable]
public class DifficultyLevel
{
    public float damageMultiplier = 1.0f;
    public float scoreMultiplier  = 1.0f;
    public float starsMultiplier  = 1.0f;
    public float scrollMultiplier = 1.0f;
}

public class GlobalGameData : TSingleton<GlobalGameData>
{
    public Vector2 _MinMaxSpeedMultipier = new Vector2(0.5f, 1.0f);
    public float _UpgradeShieldMultiplier = 2.0f;
    public float _UpgradeSpeedMultiplier = 2.0f;
    public float _UpgradedFireRateMultipier = 2.0f;

    /// <summary>
    /// Used by GetMaxNumStages and GlobalHiScore; a bonus count of 0 makes the bonus high-score
    /// loop run zero times.
    /// </summary>
    public const int TOTAL_NUM_STAGES = 9;
    public const int TOTAL_NUM_BONUS_STAGES = 0;
    public const int TOTAL_NUM_TOURNAMENT_STAGES = 1;

    public float _ShieldPowerupProbability = 0.5f;
    public int _MaxUpgradeVal = 10;

    //friends in gamecenter to unblock levels
    public int _NumGCFriendsToUnlock = 5;

    public float _FireRateUpgradeProbabilityIncrement = 0.05f;
    public float _fireRateMax = 100.0f;
       
    public int _PointsForStar = 50;
    public int _BonusPointsForAllStars = 2000;

    public int _PointsForSavedPeople = 500;
    public int _BonusPointsForSavedPeople = 4000;

    public int _PointsForDestroyedObjects = 100;
    public int _BonusPointsForDestroyedObjects = 6000;
    public int _BonusPointsForUntouched = 5000;
    public int _BonusPointsForAccuracy = 10;
    public int _BonusPointsForSpeed = 10;

    public Vector3 _LandscapeModeTrajectoryScale = new Vector3(1.1f, 1.0f, 0.9f);
    public float _LandscapeModeTrajectoryStartPositionScale = 1.0f;
    public float _LandscapeModeTrajectoryStartOffset = 0.5f;

    public int _MaxNumCollectedMegaBomb = 3;
    public int _MaxNumCollectedLaser = 5;
    public int _MaxNumCollectedEnergyShield = 5;

    public Color _FlashTargetColor;
    public Color _FlashFadeColor;

    /// <summary>
    /// NORMAL gives 9, BONUS 0 and TOURNAMENT 1; any other value logs an error and falls back to 9.
    /// </summary>
    public static int GetMaxNumStages(GameSettings.EStageType eStageType)
    {
        switch (eStageType)
        {
            case GameSettings.EStageType.NORMAL:
            {
                return TOTAL_NUM_STAGES;
            }
            case GameSettings.EStageType.BONUS:
            {
                return TOTAL_NUM_BONUS_STAGES;
            }
           
            case GameSettings.EStageType.TOURNAMENT:
            {
                return TOTAL_NUM_TOURNAMENT_STAGES;
            }
        }

        Debug.LogError("Game Settings GetMaxNumStages -> Nieznany Typ -> Uzupełnic !");
        return TOTAL_NUM_STAGES;
    }

    public DifficultyLevel difficultyNormal;
    public DifficultyLevel difficultyHard;
    public DifficultyLevel difficultyInsane;
    public DifficultyLevel difficultyNightmare;

    public DifficultyLevel GetDifficultyLevel(EGameDifficulty mode)
    {
        // Default and any unlisted value keep difficultyNormal; e.g. Nightmare returns
        // difficultyNightmare.
        DifficultyLevel temp = this.difficultyNormal;
        switch (mode)
        {
            case EGameDifficulty.Hard:
                temp = this.difficultyHard;
                break;
            case EGameDifficulty.Insane:
                temp = this.difficultyInsane;
                break;
            case EGameDifficulty.Nightmare:
                temp = this.difficultyNightmare;
                break;
        }
        return temp;
    }
    /// <summary>
    /// Unlike GetDifficultyLevel, an unlisted value yields 1.0 rather than the normal set's
    /// multiplier.
    /// </summary>
    public float GetScoreMultiplier(EGameDifficulty eDifficulty)
    {
        switch (eDifficulty)
        {
            case EGameDifficulty.Default:
                return difficultyNormal.scoreMultiplier;
            case EGameDifficulty.Hard:
                return difficultyHard.scoreMultiplier;
            case EGameDifficulty.Insane:
                return difficultyInsane.scoreMultiplier;
            case EGameDifficulty.Nightmare:
                return difficultyNightmare.scoreMultiplier;        
        }

        return 1.0f;
    }

    

    public static int GlobalHiScore
    {
        get
        {
            int res = 0;
            // glowne etapy
            for (var i = 1; i <= TOTAL_NUM_STAGES; i++)
            {
                // The key is the stage-type prefix, the stage number and "_HiS", so stage 3 reads
                // prefix + "3_HiS"; a missing key counts as 0.
                res += PlayerPrefsWrapper.GetIntSecure(GameSettings.GetShortStageNamePrefix(GameSettings.EStageType.NORMAL) + i + "_HiS", 0);
            }
            // etapy bonusowe - poboczne
            for (var i = 1; i <= TOTAL_NUM_BONUS_STAGES; i++)
            {
                res += PlayerPrefsWrapper.GetIntSecure(GameSettings.GetShortStageNamePrefix(GameSettings.EStageType.BONUS) + i + "_HiS", 0);
            }
            return res;
        }
    }

}
