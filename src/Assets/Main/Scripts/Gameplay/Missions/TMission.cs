/*
 * Tracks one mission's completion against a saved integer under its key. StartMission loads that
 * value, where any positive number means done, and clears JustCompleted. EndMission saves 2 for a
 * completed mission, sets JustCompleted and raises the static EventMissionCompleted.
 * ForceCompleted marks the mission done before calling EndMission.
 */
using UnityEngine;using System.Collections;using System.Collections.Generic;using System;public class TMission:MonoBehaviour{public string _TextDescriptionID;public Material _MaterialIconMissionCompleted;public static event System.Action<TMission> EventMissionCompleted;
private string m_strMissionID;protected bool m_bCompleted;protected bool m_bJustCompleted;public bool Completed{get{return m_bCompleted;}}public bool JustCompleted{get{return m_bJustCompleted;} set{m_bJustCompleted = value;}}public virtual string Description{get{return LocalizationManager.singleton.GetText(_TextDescriptionID);}}
public virtual void StartMission(string strMissionID) {m_strMissionID = strMissionID;m_bCompleted = PlayerPrefsWrapper.GetInt(m_strMissionID, 0) > 0 ? true : false;m_bJustCompleted = false;}public virtual void EndMission() {if (m_bCompleted){PlayerPrefsWrapper.SetInt(m_strMissionID, 2);m_bJustCompleted = true;

		if (EventMissionCompleted != null){
			EventMissionCompleted(this);
		}
	}
}public virtual void ForceCompleted() {m_bCompleted = true;EndMission();}
}
