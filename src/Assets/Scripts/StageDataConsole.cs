/*
 * Holds one stage's number, high score and unlock status for the stage-select console, with
 * virtual members that subclasses override for stage type, play requirements and missions. Init
 * builds the PlayerPrefs key from the stage-type prefix and the stage number. The StageState
 * setter writes status changes under that key, so Init has to run before the state is set. The
 * nested MissionsData keeps four mission states as ints and turns just-completed missions into
 * completed ones, saving each under its own mission key. Subclasses raise EventStageJustUnlocked
 * through FireEventStageJustUnlocked.
 */
using System;
using UnityEngine;

public class StageDataConsole : MonoBehaviour
{
    /// <summary>
    /// Static, so one subscription hears every stage instance, and the handler gets the stage that
    /// raised it.
    /// </summary>
    public static event Action<StageDataConsole> EventStageJustUnlocked;

    public enum EStageStatus
    {
        HIDE,
        LOCKED,
        UNLOCKED,           // sbloccato cioe completato al missione precedente
        COMPLETED,          // completato anche cioe alla missione posizionata su quel livello
        JUST_UNLOCKED,      // appena sbloccato cioe completato la missione precedente
        UNLOCKED_NOT_SELECTED // appena sbloccato ma ancora nessun checkpoint passato
    };

    public virtual GameSettings.EStageType StageType { get { return GameSettings.EStageType.NORMAL; } }
    public virtual bool RequireInAppToPlay { get { return false; } }
    public virtual int RequireMedalsToPlay { get { return 0; } }
    public virtual bool RequirePrevStageToPlay { get { return false; } }
	public virtual int TotalNumMedals { get { return 0; } }

    private EStageStatus m_eCurrentState = EStageStatus.LOCKED;
    public EStageStatus StageState 
    { 
        get 
        { 
            return m_eCurrentState;
        }
	
	    set 
	    { 
		    // Only an actual change reaches storage, so assigning the same status again does no
		    // PlayerPrefs write.
		    if (m_eCurrentState != value)
		    {
			    m_eCurrentState = value;
                // The enum is saved as its int value, so reordering EStageStatus members would
                // change how saved statuses read back.
                PlayerPrefsWrapper.SetInt(m_sSelectedStageName, (int)m_eCurrentState);
		    }
	    }
    }

    /// <summary>
    /// Only UNLOCKED_NOT_SELECTED moves to UNLOCKED, and false does nothing; the field is assigned
    /// directly rather than through StageState, so this change is not written to PlayerPrefs.
    /// </summary>
    public virtual bool Selected { set { if (value && (m_eCurrentState == EStageStatus.UNLOCKED_NOT_SELECTED)) { m_eCurrentState = EStageStatus.UNLOCKED; } } }
    public virtual bool HasMissionJustUnlocked { get { return false; } }
    public virtual bool IsJustUnlocked { get { return (m_eCurrentState == EStageStatus.JUST_UNLOCKED); } }
    public virtual bool IsJustUnlockedNotSelected { get { return (m_eCurrentState == EStageStatus.UNLOCKED_NOT_SELECTED); } }
    public virtual bool IsCompleted { get { return (m_eCurrentState == EStageStatus.COMPLETED); } }


    protected int     m_nHiScore;
    public virtual int HiScore { get { return m_nHiScore; } }

    protected int m_nStageNr = 1;
    public int StageNr { get { return m_nStageNr; } }

    protected string m_sSelectedStageName = string.Empty;

    public virtual bool IsPlayable
    {
        get
        {
            // Every other status (UNLOCKED, COMPLETED, JUST_UNLOCKED, UNLOCKED_NOT_SELECTED)
            // counts as playable.
            return ((m_eCurrentState != EStageStatus.HIDE) &&
                (m_eCurrentState != EStageStatus.LOCKED));
        }
    }

    public virtual void Init(int nStageNr, DialogSelectStageConsole coDialog)
    {
        m_nHiScore = 0;
        m_nStageNr = nStageNr;
        // StageType is virtual, so the key depends on the subclass: stage 3 gives the type's
        // prefix followed by "3Status".
        m_sSelectedStageName = GameSettings.GetStageStatusPrefix(StageType) + m_nStageNr + "Status";
    }

    public virtual void InitState(DialogSelectStageConsole coDialog)
    {

    }

    protected void FireEventStageJustUnlocked(StageDataConsole coStageData)
    {
        // With no subscribers the event field is null, so the call is skipped.
        if (EventStageJustUnlocked != null)
        {
            EventStageJustUnlocked(coStageData);
        }
    }

    public virtual bool IsDifficultyUnlocked(EGameDifficulty eDifficulty) { return false; }
    public virtual MissionsData.EState GetMissionState(EGameDifficulty eDifficulty, int nIndex) { return MissionsData.EState.NOT_COMPLETED; }
    public virtual bool UpdateMissionsJustCompleted() { return false;  }

    public class MissionsData
    {
        public enum EState
        {
            NOT_COMPLETED,
            COMPLETED,
            JUST_COMPLETED
        }
        
        /// <summary>
        /// Fixed at four slots, so any index outside 0 to 3 passed to the methods below throws
        /// IndexOutOfRangeException.
        /// </summary>
        private int[] m_tMissionsState = new int[4];

        public void SetMissionState(int nIndex, EState eState)
        {
            m_tMissionsState[nIndex] = (int)eState;
        }

        public bool AllCompleted
        {
            get
            {
                for (int i = 0; i < m_tMissionsState.Length; i++)
                {
                    // JUST_COMPLETED fails this check, so a freshly completed mission keeps
                    // AllCompleted false until it is promoted to COMPLETED.
                    if (m_tMissionsState[i] != (int)EState.COMPLETED)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public bool HasJustCompleted
        {
            get
            {
                for (int i = 0; i < m_tMissionsState.Length; i++)
                {
                    if (m_tMissionsState[i] == (int)EState.JUST_COMPLETED)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool IsJustCompleted(int nIndex)
        {
            return (m_tMissionsState[nIndex] == (int)EState.JUST_COMPLETED);
        }

        public bool IsCompleted(int nIndex)
        {
            return (m_tMissionsState[nIndex] == (int)EState.COMPLETED);

        }
        
        public int NumCompleted
        {
            get
            {
                int nNumCompleted = 0;
                for (int i = 0; i < m_tMissionsState.Length; i++)
                {
                    // Both completed states count; for example {COMPLETED, JUST_COMPLETED,
                    // NOT_COMPLETED, COMPLETED} gives 3.
                    if ((m_tMissionsState[i] == (int)EState.COMPLETED) || 
                        (m_tMissionsState[i] == (int)EState.JUST_COMPLETED))
                    {
                        nNumCompleted ++;
                    }
                }
                return nNumCompleted;
            }
        }
        
        public EState GetState(int nIndex)
        {
            return ((EState)m_tMissionsState[nIndex]);
        }

        public bool UpdateMissionsJustCompleted(int nStageNr, EGameDifficulty eDifficulty, GameSettings.EStageType eStageType)
        {
            for (int i = 0; i < m_tMissionsState.Length; i++)
            {
                if (m_tMissionsState[i] == (int)EState.JUST_COMPLETED)
                {
                    m_tMissionsState[i] = (int)EState.COMPLETED;
                    PlayerPrefsWrapper.SetInt(MissionsManager.GetNameForMission(nStageNr, i, eDifficulty, eStageType), (int)EState.COMPLETED);
                    // Returns after the first promoted slot, so each call promotes at most one
                    // mission and callers loop until it returns false.
                    return true;
                }

            }
            return false;
        }
    }
}
