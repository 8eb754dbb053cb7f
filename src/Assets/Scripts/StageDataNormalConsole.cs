/*
 * Data of a normal stage for the console stage selector: Init reads its hiscore and the state of
 * four missions on each of four difficulties from player prefs, and InitState turns the saved
 * status and the play requirements into the stage's current status. The mission data then drive
 * the medal count, the handling of just-completed medals and which difficulties are open.
 */
using UnityEngine;

public class StageDataNormalConsole : StageDataConsole
{
    public bool _RequireInAppToPlay = false;        ///< The stage needs a purchase: nothing in the game records one, so it stays locked. */
    public int _RequireMedalsToPlay = 0;            ///< Medals (completed missions of all the stages) needed to play. */
    public bool _RequirePrevStageToPlay = true;     ///< The previous stage must be completed. */

    /// <summary>
    /// One entry per difficulty, indexed by the difficulty's numeric value; Init replaces each one
    /// with freshly loaded data.
    /// </summary>
    private MissionsData[] m_tMissions = new MissionsData[] { new MissionsData(), new MissionsData(), new MissionsData(), new MissionsData() };

    public override bool RequireInAppToPlay { get { return _RequireInAppToPlay; } }
    public override int RequireMedalsToPlay { get { return _RequireMedalsToPlay; } }
    /// <summary>
    /// Stage 1 never needs a previous stage, whatever the field says.
    /// </summary>
    public override bool RequirePrevStageToPlay { get { return _RequirePrevStageToPlay && (m_nStageNr > 1); } }

    public MissionsData[] Missions { get { return m_tMissions; } }

    public override int TotalNumMedals
    {
        get
        {
            int nNumMedals = 0;
            for (int i = 0; i < m_tMissions.Length; i++)
            {
                nNumMedals += m_tMissions[i].NumCompleted;
            }
            return nNumMedals;
        }
    }

    public override bool HasMissionJustUnlocked
    {
        get
        {
            for (int i = 0; i < m_tMissions.Length; i++)
            {
                if (m_tMissions[i].HasJustCompleted)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public override void Init(int nStageNr, DialogSelectStageConsole coDialog)
    {
        base.Init(nStageNr, coDialog);

        // The key is the stage-type prefix, the stage number and _HiS, so stage 3 reads prefix + 3
        // + _HiS.
        m_nHiScore = PlayerPrefsWrapper.GetIntSecure(GameSettings.GetShortStageNamePrefix(StageType) + m_nStageNr + "_HiS", 0);

        for (int d = 0; d < m_tMissions.Length; d++)
        {
            m_tMissions[d] = new MissionsData();
            for (int i = 0; i < 4; i++)
            {
                // A missing key reads as 0, cast to the mission state with that value.
                m_tMissions[d].SetMissionState(i, (MissionsData.EState)PlayerPrefsWrapper.GetInt(MissionsManager.GetNameForMission(m_nStageNr, i, (EGameDifficulty)d, StageType), 0));
            }
        }
    }

    public override void InitState(DialogSelectStageConsole coDialog)
    {
        base.InitState(coDialog);

        EStageStatus eSavedState = (EStageStatus)PlayerPrefsWrapper.GetInt(m_sSelectedStageName, (int)EStageStatus.LOCKED);

        // A purchase requirement overrides any saved status.
        if (RequireInAppToPlay)
        {
            StageState = EStageStatus.LOCKED;
        }
        else if (eSavedState == EStageStatus.HIDE || eSavedState == EStageStatus.LOCKED)
        {
            // A hidden or locked stage that now meets its requirements becomes JUST_UNLOCKED and
            // fires the unlock event; any other saved status is used unchanged.
            if (HasRequirementsToPlay())
            {
                StageState = EStageStatus.JUST_UNLOCKED;
                FireEventStageJustUnlocked(this);
            }
            else
            {
                StageState = EStageStatus.LOCKED;
            }
        }
        else
        {
            StageState = eSavedState;
        }
    }

    public override bool IsDifficultyUnlocked(EGameDifficulty eDifficulty)
    {
        // Each difficulty opens when all missions of the one below it are completed; Nightmare
        // also needs GameSettings.NightmareUnlocked, and any other value stays closed.
        switch (eDifficulty)
        {
            case EGameDifficulty.Default:
                return true;
            case EGameDifficulty.Hard:
                return m_tMissions[(int)EGameDifficulty.Default].AllCompleted;
            case EGameDifficulty.Insane:
                return m_tMissions[(int)EGameDifficulty.Hard].AllCompleted;
            case EGameDifficulty.Nightmare:
                return GameSettings.NightmareUnlocked && m_tMissions[(int)EGameDifficulty.Insane].AllCompleted;
        }
        return false;
    }

    public override MissionsData.EState GetMissionState(EGameDifficulty eDifficulty, int nIndex)
    {
        return m_tMissions[(int)eDifficulty].GetState(nIndex);
    }

    /** Marks the first mission just completed as completed (one a call, for the medal animation). */
    public override bool UpdateMissionsJustCompleted()
    {
        // Difficulties are searched from index 0 upward, so lower indices are handled first.
        for (int d = 0; d < m_tMissions.Length; d++)
        {
            if (m_tMissions[d].UpdateMissionsJustCompleted(m_nStageNr, (EGameDifficulty)d, StageType))
            {
                return true;
            }
        }
        return false;
    }

    private bool HasRequirementsToPlay()
    {
        // The previous stage must be saved as COMPLETED, and a missing key reads as LOCKED. Stage
        // 4 checks the status prefix + 3 + Status.
        if (RequirePrevStageToPlay &&
            PlayerPrefsWrapper.GetInt(GameSettings.GetStageStatusPrefix(StageType) + (m_nStageNr - 1) + "Status", (int)EStageStatus.LOCKED) != (int)EStageStatus.COMPLETED)
        {
            return false;
        }

        // A requirement of zero needs no medals and skips the MissionsManager lookup.
        if (RequireMedalsToPlay > 0 && TSingleton<MissionsManager>.singleton.GetMissionsCompletedNum() < RequireMedalsToPlay)
        {
            return false;
        }

        return true;
    }
}
