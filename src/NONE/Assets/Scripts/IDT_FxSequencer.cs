/*
 * Fires timed actions: each one activates its target or sends it a message, in order of _Time
 * seconds from the start. ResetSequence cancels the pending call and plans the chain again.
 */
using UnityEngine;
using System;

public class IDT_FxSequencer : MonoBehaviour
{
	[Serializable]
	public class ActionData
	{
		public float _Time;
		public GameObject _Target;
		public string _Message;
	}

	public ActionData[] _Actions = new ActionData[0];

	private ActionData[] m_SortedActions;
	private int m_nNextAction;
	private int m_nRun;		// counts the starts: an action may restart the sequence

	void Start()
	{
		ResetSequence();
	}

	public void ResetSequence()
	{
		CancelInvoke("RunNextAction");
		++m_nRun;

		m_SortedActions = (ActionData[])_Actions.Clone();
		Array.Sort(m_SortedActions, (a, b) => a._Time.CompareTo(b._Time));
		m_nNextAction = 0;

		ScheduleNextAction(0.0f);
	}

	private void ScheduleNextAction(float fCurrentTime)
	{
		if (m_nNextAction < m_SortedActions.Length)
		{
			// Delays are relative to the previous action: times 1 and 3 wait 1 s, then 2 s.
			Invoke("RunNextAction", Mathf.Max(0.0f, m_SortedActions[m_nNextAction]._Time - fCurrentTime));
		}
	}

	private void RunNextAction()
	{
		ActionData action = m_SortedActions[m_nNextAction];
		++m_nNextAction;
		int nRun = m_nRun;

		if (action._Target)
		{
			if (string.IsNullOrEmpty(action._Message))
				action._Target.SetActive(true);
			else
				action._Target.SendMessage(action._Message, SendMessageOptions.DontRequireReceiver);
		}

		// If the action restarted the sequence, m_nRun has changed and the new chain runs, so this
		// old one stops.
		if (nRun == m_nRun)
			ScheduleNextAction(action._Time);
	}
}
