/*
 * Picks a boss dialogue line for the selected stage and difficulty from how many times that stage
 * has been completed and how the last run ended. The play count and last result are stored per
 * stage through PlayerPrefsWrapper keys that include GameSettings.SelectedStage, so both
 * properties read and write whichever stage is selected at the moment of the call. Stage events
 * keep them current: a game over or a quit sets the status to 0, and a completion increments the
 * count and sets the status to 1.
 */
using System;
using UnityEngine;

public class BossTalk : MonoBehaviour
{

    public static BossTalk singleton;

    // Use this for initialization
    void Awake()
    {

        // The last instance to wake replaces any earlier one in the static field.
        singleton = this;


    }
    [Serializable]
    public class cTalkScenario
    {
        public string PierwszyRaz;
        public string DrugiRaz;
        public string[] KolejneRazyPoWygranej;
        public string[] KolejneRazyPoPrzegranej;
    }

    [Serializable]
    public class cTalkStage
    {
        public cTalkScenario Normal;
        public cTalkScenario Hard;
        public cTalkScenario Insane;
        public cTalkScenario Nightmare;
    }

    /// <summary>
    /// GetText indexes this directly with GameSettings.SelectedStage, so it needs an entry for
    /// every stage index that can be selected.
    /// </summary>
    public cTalkStage[] Stages;

    /// <summary>
    /// Counts completed runs only, since PlayerWins is the only place it is incremented; it reads 0
    /// when no key is stored yet.
    /// </summary>
    public int StagePlayCount { get { return PlayerPrefsWrapper.GetInt("BossTalk_StageCount_" + GameSettings.SelectedStage, 0); } set { PlayerPrefsWrapper.SetInt("BossTalk_StageCount_" + GameSettings.SelectedStage, value); } }

    /// <summary>
    /// 1 after a completed run and 0 after a game over or quit; GetText only looks for these two
    /// values.
    /// </summary>
    public int StageStatus { get { return PlayerPrefsWrapper.GetInt("BossTalk_StageStatus_" + GameSettings.SelectedStage, 0); } set { PlayerPrefsWrapper.SetInt("BossTalk_StageStatus_" + GameSettings.SelectedStage, value); } }

    void OnEnable()
    {
        // A quit counts the same as a loss.
        Stage.EventGameOver += PlayerFails;
        Stage.EventQuitGame += PlayerFails;
        Stage.EventGameCompleted += PlayerWins;
    }
    void OnDisable()
    {
        Stage.EventGameOver -= PlayerFails;
        Stage.EventQuitGame -= PlayerFails;
        Stage.EventGameCompleted -= PlayerWins;
    }


    public string GetText()
    {
        int stage = GameSettings.SelectedStage;
        cTalkScenario scen = null;



        // These are separate ifs, not else-ifs; any difficulty other than these four leaves scen
        // null, and the method returns String.Empty.
        if (GameSettings.SelectedDifficulty == EGameDifficulty.Default)
        {
            scen = Stages[stage].Normal;
        }
        if (GameSettings.SelectedDifficulty == EGameDifficulty.Hard)
        {
            scen = Stages[stage].Hard;
        }
        if (GameSettings.SelectedDifficulty == EGameDifficulty.Insane)
        {
            scen = Stages[stage].Insane;
        }
        if (GameSettings.SelectedDifficulty == EGameDifficulty.Nightmare)
        {
            scen = Stages[stage].Nightmare;
        }

        if (scen != null)
        {
            if (StagePlayCount == 0)
                return scen.PierwszyRaz;

            if (StagePlayCount == 1)
                return scen.DrugiRaz;
            // From the third visit onward, a random line comes from the pool that matches the last
            // result. For example, with count 3, status 1 and three win lines, Random.Range(0, 3)
            // yields index 0, 1 or 2, because the int overload excludes the maximum. An empty pool
            // falls through to String.Empty.
            if (StagePlayCount > 1)
            {

                if (StageStatus == 1 && scen.KolejneRazyPoWygranej.Length > 0)
                {
                    return scen.KolejneRazyPoWygranej[UnityEngine.Random.Range(0, scen.KolejneRazyPoWygranej.Length)];
                }
                if (StageStatus == 0 && scen.KolejneRazyPoPrzegranej.Length > 0)
                {
                    return scen.KolejneRazyPoPrzegranej[UnityEngine.Random.Range(0, scen.KolejneRazyPoPrzegranej.Length)];
                }

            }

        }
        return String.Empty;
    }

    void PlayerFails()
    {
        StageStatus = 0;
    }
    void PlayerWins()
    {
        // Both writes go to the keys of the stage selected when the event fires.
        StagePlayCount++;
        StageStatus = 1;
    }
}
