/*
 * Describes the tournament entry of the stage selector. It reports the TOURNAMENT stage type and
 * unlocks once enough normal stages are completed. It counts as playable only while the player is
 * logged in and a tournament is running. InitState lets the base class set up the state first,
 * then replaces it with this unlock result.
 */
using UnityEngine;

public class StageDataTournamentConsole : StageDataConsole
{
    public int _RequiredNumCompletedStages = 1;

    public override GameSettings.EStageType StageType { get { return GameSettings.EStageType.TOURNAMENT; } }

    public bool HasRequiredNumCompletedStages
    {
        get
        {
            int nNumCompleted = 0;
            // Counts the normal stages 1 to the maximum whose saved status is COMPLETED; a stage
            // with no saved key counts as LOCKED. With the default of 1, any one completed stage
            // is enough, and a value of 0 always passes.
            for (int i = 1; i <= GlobalGameData.GetMaxNumStages(GameSettings.EStageType.NORMAL); i++)
            {
                if (PlayerPrefsWrapper.GetInt(GameSettings.GetStageStatusPrefix(GameSettings.EStageType.NORMAL) + i + "Status", (int)EStageStatus.LOCKED) == (int)EStageStatus.COMPLETED)
                {
                    nNumCompleted++;
                }
            }
            return nNumCompleted >= _RequiredNumCompletedStages;
        }
    }

    public bool IsTournamentActive
    {
        get
        {
            return Tournament.singleton != null && Tournament.singleton.getTournamentisActive();
        }
    }

    public override bool IsPlayable
    {
        get
        {
            return base.IsPlayable && TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn && IsTournamentActive;
        }
    }

    /** Inits only what tells whether the tournament is available (used outside the stage selector). */
    public void InitAvailable(int nStageNr, DialogSelectStageConsole coDialog)
    {
        Init(nStageNr, coDialog);
    }

    public override void InitState(DialogSelectStageConsole coDialog)
    {
        base.InitState(coDialog);

        StageState = HasRequiredNumCompletedStages ? EStageStatus.UNLOCKED : EStageStatus.LOCKED;
    }
}
