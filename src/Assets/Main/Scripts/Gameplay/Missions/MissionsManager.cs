/*
 * Sets up the current level's missions and tallies their completion. StartAllMissions picks a
 * container of mission prefabs by the selected stage type and stage, clones each under this
 * object, starts it with a key built by GetNameForMission and stores the live instances in
 * _Missions. GetMultiplier, CompleteAllMissions and AllMissionCompleted read that array, so
 * StartAllMissions or FindAllMissions must fill it first. GetMissionsCompletedNum works from saved
 * values under the same keys rather than from live instances.
 */
using UnityEngine;using System.Collections;using System.Collections.Generic;public class MissionsManager:TSingleton<MissionsManager>{[System.Serializable]public class LevelMissionsContainer{public TMission[] _Missions;}public TMission[] _Missions;public LevelMissionsContainer[] _GameMissions;public LevelMissionsContainer[] _BonusMissions;

	//Gets a mission name based on level, mission, difficulty and stage type
	public static string GetNameForMission(int stage, int mission, EGameDifficulty eDifficulty, GameSettings.EStageType eStageType)
	{		
		// The prefix differs per stage type to keep keys of different types apart; e.g. NORMAL
		// stage 3, mission 1 gives "MIS_3_1_" followed by the difficulty's integer value, and
		// BONUS gives "MIS_B3_1_" followed by the same.
		switch (eStageType)
		{
			case GameSettings.EStageType.BONUS:
				return "MIS_B" + stage + "_" + mission + "_" + (int) eDifficulty;
			case GameSettings.EStageType.NORMAL:
				return "MIS_" + stage + "_" + mission + "_" + (int) eDifficulty;
			case GameSettings.EStageType.TOURNAMENT:
                return "MIS_T" + stage + "_" + mission + "_" + (int)eDifficulty;
			// Unknown types log an error and fall back to the NORMAL key format.
			default:				
                Debug.LogError("MissionsManager -> GetNameForMission -> Nieznany Typ! Uzupelnic!");
                return "MIS_" + stage + "_" + mission + "_" + (int) eDifficulty;
		}
	}

    public void StartAllMissions() {
        // SelectedStage is 1-based, so subtracting one gives the container index, while the
        // mission keys below still use the 1-based value.
        int m_iStage = GameSettings.SelectedStage - 1;

        switch (GameSettings.SelectedStageType)
        {
            case GameSettings.EStageType.NORMAL:
                // Clamping keeps the index within 0..9; e.g. stage 12 gives 11, which is clamped
                // to 9.
                m_iStage = Mathf.Clamp(m_iStage, 0, 9);
                StartAllMissions(_GameMissions[m_iStage]);
                break;
            case GameSettings.EStageType.BONUS:
                // Every bonus stage maps to the first bonus container.
                m_iStage = Mathf.Clamp(m_iStage, 0, 0);
                StartAllMissions(_BonusMissions[m_iStage]);
                break;
            case GameSettings.EStageType.TOURNAMENT:
                // Tournament stages get an empty array, so GetMultiplier returns 0 and
                // AllMissionCompleted returns true.
                _Missions = new TMission[0];
                break;
        }
    }

    void StartAllMissions(LevelMissionsContainer missions_container) {
        // The array matches the prefab count, and a clone without a TMission leaves its slot null.
        _Missions = new TMission[missions_container._Missions.Length];

        for (int idx = 0; idx < missions_container._Missions.Length; ++idx)
        {
            // Each prefab is cloned and parented under this manager, so the live mission is a
            // child of this object.
            var go = Instantiate(missions_container._Missions[idx].gameObject) as GameObject;
            go.transform.parent = transform;
            var tm = go.GetComponent<TMission>();            
            if (tm != null)
            {
                // The key's mission index is the prefab's position in the container, so reordering
                // prefabs changes which saved value each mission reads.
                tm.StartMission(GetNameForMission(GameSettings.SelectedStage, idx, GameSettings.SelectedDifficulty, GameSettings.SelectedStageType) );							
                _Missions[idx] = tm;                        
            }else{
                Debug.LogError("To nie jest misja!!!");
            }
        }
    }

    /// <summary>
    /// Counts missions that are completed now or were loaded as completed; e.g. two of three done
    /// gives 2, and none gives 0.
    /// </summary>
    public int GetMultiplier() {
        int ret = 0;
        for (int idx = 0; idx < _Missions.Length; ++idx)
        {
            if (_Missions[idx].Completed)
            {
                ret++;
            }
        }
        return ret;        
    }

    /// <summary>
    /// Returns null for tournaments, so callers must handle a missing container; unknown types log
    /// and return the normal container.
    /// </summary>
    public LevelMissionsContainer GetMissionsContainer(int idx, GameSettings.EStageType eStageType)
    {
        switch (eStageType) {
            case GameSettings.EStageType.BONUS:
                return _BonusMissions[idx];
            case GameSettings.EStageType.NORMAL:
				return _GameMissions[idx];
            case GameSettings.EStageType.TOURNAMENT:
				return null;
            default:
                Debug.LogError("LevelMissionsContainer -> GetMissionsContainer -> Nieznany Typ! Uzupelnic!");
                return _GameMissions[idx];
        }
    }

    /// <summary>
    /// Skipping completed missions means only the remaining ones save their state and raise the
    /// completion event here.
    /// </summary>
    public void CompleteAllMissions() {
        for (int i = 0; i < _Missions.Length; ++i)
        {
            if( ! _Missions[i].Completed)
                _Missions[i].ForceCompleted();
        }
    }

    /// <summary>
    /// Get number of completed missions.
    /// </summary>	
    public int GetMissionsCompletedNum()
    {
        int missionsCompleted = 0;
        // Sums over stages 1..9, missions 0..3 and four difficulties, giving at most 9 × 4 × 4 =
        // 144.
        for (int stageId = 1; stageId <= 9; ++stageId)
        {
            for (int missionId = 0; missionId < 4; ++missionId)
            {
                // Min caps each saved value at 1, so a key stored as 2 by TMission.EndMission
                // counts once, and a missing key reads 0.
                missionsCompleted += Mathf.Min(1, PlayerPrefsWrapper.GetInt(GetNameForMission(stageId, missionId, EGameDifficulty.Default, GameSettings.EStageType.NORMAL), 0));
                missionsCompleted += Mathf.Min(1, PlayerPrefsWrapper.GetInt(GetNameForMission(stageId, missionId, EGameDifficulty.Hard, GameSettings.EStageType.NORMAL), 0));
                missionsCompleted += Mathf.Min(1, PlayerPrefsWrapper.GetInt(GetNameForMission(stageId, missionId, EGameDifficulty.Insane, GameSettings.EStageType.NORMAL), 0));
                missionsCompleted += Mathf.Min(1, PlayerPrefsWrapper.GetInt(GetNameForMission(stageId, missionId, EGameDifficulty.Nightmare, GameSettings.EStageType.NORMAL), 0));
            }
        }

        // now get missions completed in bonus levels
        for (int stageId = 1; stageId <= 0; ++stageId)
        {
            for (int missionId = 0; missionId < 4; ++missionId)
            {
                missionsCompleted += Mathf.Min(1, PlayerPrefsWrapper.GetInt(GetNameForMission(stageId, missionId, EGameDifficulty.Default, GameSettings.EStageType.BONUS), 0));
                missionsCompleted += Mathf.Min(1, PlayerPrefsWrapper.GetInt(GetNameForMission(stageId, missionId, EGameDifficulty.Hard, GameSettings.EStageType.BONUS), 0));
                missionsCompleted += Mathf.Min(1, PlayerPrefsWrapper.GetInt(GetNameForMission(stageId, missionId, EGameDifficulty.Insane, GameSettings.EStageType.BONUS), 0));
                missionsCompleted += Mathf.Min(1, PlayerPrefsWrapper.GetInt(GetNameForMission(stageId, missionId, EGameDifficulty.Nightmare, GameSettings.EStageType.BONUS), 0));
            }
        }

        return missionsCompleted;
    }

    public bool AllMissionCompleted {
        get {
            // Stops at the first incomplete mission; an empty array returns true.
            for (var idx = 0; idx < _Missions.Length; ++idx)
            {
                if (!_Missions[idx].Completed)
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Editor context-menu action that fills _Missions from the active TMission components on this
    /// object and its children.
    /// </summary>
    [ContextMenu("Find All Missions")]
    public void FindAllMissions(){
        _Missions = gameObject.GetComponentsInChildren<TMission>();
    }
}
