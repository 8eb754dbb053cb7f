/*
 * Shows the tournament icon as locked, active or inactive. InitState records whether enough stages
 * are completed, enables the component and calls Update at once so the right icon shows
 * immediately. After that, Update re-reads IsTournamentActive every frame, while availability
 * stays fixed until the next InitState.
 */
using UnityEngine;

public class StageIconTournament : MonoBehaviour
{
	public GameObject	_IconLocked;
	public GameObject	_IconActive;
	public GameObject	_IconNotActive;
	public Renderer		_Renderer;
	public Color		_ColorSelected		= Color.white;
	public Color		_ColorNotSelected	= Color.white;

	private StageDataTournamentConsole	m_COStageData;
	private bool						m_bAvailable;

	public bool Selected
	{
		set
		{
			if (_Renderer != null)
			{
				_Renderer.material.SetColorKeepAlpha(value ? _ColorSelected : _ColorNotSelected);
			}
		}
	}

	public void Init(StageDataTournamentConsole coStageData)
	{
		m_COStageData = coStageData;
	}

	public void InitState(StageDataTournamentConsole coStageData)
	{
		m_COStageData = coStageData;
		m_bAvailable = m_COStageData.HasRequiredNumCompletedStages;
		enabled = true;
		Update();
	}

	// The tournament starts and ends while the selector is shown.
	private void Update()
	{
		// Without stage data the component switches itself off instead of checking every frame.
		if (m_COStageData == null)
		{
			enabled = false;
			return;
		}

		bool bActive = m_bAvailable && m_COStageData.IsTournamentActive;
		SetActive(_IconLocked, !m_bAvailable);
		SetActive(_IconActive, bActive);
		SetActive(_IconNotActive, m_bAvailable && !bActive);
	}

	private void SetActive(GameObject goIcon, bool bActive)
	{
		if (goIcon != null && goIcon.activeSelf != bActive)
		{
			goIcon.SetActive(bActive);
		}
	}
}
