/*
 * Drives the icon of a normal stage in the selector. InitState picks one of four lock icons from
 * the stage data and resets the nested IconMissions, which records which difficulties were
 * unlocked at that moment and shows the medal count. Later calls compare that record with the
 * current data to reveal newly unlocked difficulties and play their effect, and ShowJustUnlocked
 * animates the lock opening. IconMissions needs Init, done by either outer init, before its other
 * methods, because they read the stage data it stores.
 */
using UnityEngine;

public class StageIconNormal : MonoBehaviour
{
	[System.Serializable]
	public class IconMissions
	{
		public TextMesh		_TextNumMedals;		///< Medals of the stage, all difficulties. */
		public GameObject[]	_Difficulties;		///< One mark a difficulty, shown when it is unlocked. */
		public GameObject	_FxMedalJustCompleted;
		public GameObject	_FxDifficultyJustUnlocked;

		private StageDataConsole	m_COStageData;
		/// <summary>
		/// Snapshot of the unlocked difficulties as of the last InitState, indexed by the
		/// EGameDifficulty values 0 to 3; comparing against it is what makes a difficulty count as
		/// just unlocked.
		/// </summary>
		private bool[]				m_tDifficultyUnlocked = new bool[4];

		public void Init(StageDataConsole coStageData)
		{
			m_COStageData = coStageData;
		}

		public void InitState()
		{
			for (int d = 0; d < m_tDifficultyUnlocked.Length; d++)
			{
				m_tDifficultyUnlocked[d] = m_COStageData.IsDifficultyUnlocked((EGameDifficulty)d);
				SetDifficultyVisible(d, m_tDifficultyUnlocked[d]);
			}
			UpdateNumMedals();
		}

		public void UpdateMissionsJustCompleted()
		{
			UpdateNumMedals();
			PlayFx(_FxMedalJustCompleted);
		}

		public bool HasDifficultiesJustUnlocked()
		{
			for (int d = 0; d < m_tDifficultyUnlocked.Length; d++)
			{
				if (!m_tDifficultyUnlocked[d] && m_COStageData.IsDifficultyUnlocked((EGameDifficulty)d))
				{
					return true;
				}
			}
			return false;
		}

		public void UpdatetDifficultiesJustUnlocked(int nStageNr)
		{
			// Does nothing for another stage's icon, before Init, or when no difficulty is new, so
			// the effect plays only when something actually changed.
			if (m_COStageData == null || m_COStageData.StageNr != nStageNr || !HasDifficultiesJustUnlocked())
			{
				return;
			}

			for (int d = 0; d < m_tDifficultyUnlocked.Length; d++)
			{
				if (!m_tDifficultyUnlocked[d] && m_COStageData.IsDifficultyUnlocked((EGameDifficulty)d))
				{
					// Updating the snapshot here keeps a later call from playing the effect again
					// for the same difficulty.
					m_tDifficultyUnlocked[d] = true;
					SetDifficultyVisible(d, true);
				}
			}
			PlayFx(_FxDifficultyJustUnlocked);
		}

		private void UpdateNumMedals()
		{
			if (_TextNumMedals != null)
			{
				_TextNumMedals.text = m_COStageData.TotalNumMedals.ToString();
			}
		}

		private void SetDifficultyVisible(int nDifficulty, bool bVisible)
		{
			if (_Difficulties != null && nDifficulty < _Difficulties.Length && _Difficulties[nDifficulty] != null)
			{
				_Difficulties[nDifficulty].SetActive(bVisible);
			}
		}

		private void PlayFx(GameObject goFx)
		{
			if (goFx != null)
			{
				// Turning the effect off first restarts it even if it is still active from an
				// earlier play.
				goFx.SetActive(false);
				goFx.SetActive(true);
			}
		}
	}

	public GameObject	_IconLocked;
	public GameObject	_IconInApp;
	public GameObject	_IconUnlocked;
	public GameObject	_IconCompleted;
	public Animation	_AnimJustUnlocked;
	public Renderer		_Renderer;
	public Color		_ColorSelected		= Color.white;
	public Color		_ColorNotSelected	= Color.white;
	public IconMissions	_IconMissions		= new IconMissions();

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

	public void Init(StageDataConsole coStageData)
	{
		_IconMissions.Init(coStageData);
	}

	public void InitState(StageDataConsole coStageData)
	{
		// A just-unlocked stage still shows as locked, so ShowJustUnlocked can animate the lock
		// opening. Example: a playable, just-unlocked stage that needs an in-app purchase shows
		// only _IconInApp.
		bool bLocked = !coStageData.IsPlayable || coStageData.IsJustUnlocked;
		SetActive(_IconInApp, bLocked && coStageData.RequireInAppToPlay);
		SetActive(_IconLocked, bLocked && !coStageData.RequireInAppToPlay);
		SetActive(_IconUnlocked, !bLocked && !coStageData.IsCompleted);
		SetActive(_IconCompleted, !bLocked && coStageData.IsCompleted);

		_IconMissions.Init(coStageData);
		_IconMissions.InitState();
	}

	public void SetIconVisible(string strIconName, bool bVisible)
	{
		// FindChild matches a child by name or path; a name that matches nothing is ignored.
		Transform coIcon = transform.FindChild(strIconName);
		if (coIcon != null)
		{
			coIcon.gameObject.SetActive(bVisible);
		}
	}

	/** Opens the lock of a stage unlocked since the selector was shown last. */
	public void ShowJustUnlocked()
	{
		SetActive(_IconLocked, false);
		SetActive(_IconInApp, false);
		SetActive(_IconUnlocked, true);

		if (_AnimJustUnlocked != null)
		{
			_AnimJustUnlocked.Play();
		}
	}

	private void SetActive(GameObject goIcon, bool bActive)
	{
		if (goIcon != null)
		{
			goIcon.SetActive(bActive);
		}
	}
}
