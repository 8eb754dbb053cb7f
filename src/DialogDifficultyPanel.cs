/*
 * Shows the stage number and high score and, per difficulty, four mission rows whose icon and text
 * colour mark them as done. Init fills all four difficulty panels from the stage's mission data.
 * ShowDifficulty hides the old panel and leaves EvEndHiding to show the new one when that hide
 * ends, while ShowDifficultyNow switches both at once.
 */
using UnityEngine;

public class DialogDifficultyPanel : MonoBehaviour
{
    [System.Serializable]
    public class MissionSettings
    {
        public Renderer _Icon;
        public TextMesh _MissionDescription;
    }

    [System.Serializable]
    public class MissionsData
    {
        public bool Visible
        {
            get
            {
                return _Fade.Visible;
            }
            set
            {
                _Fade.Visible = value;
            }
        }
        public DialogFadeInOut _Fade;
        public MissionSettings[] _Missions = new MissionSettings[4];

        public void Init(StageDataConsole.MissionsData coMissionsData, MissionsManager.LevelMissionsContainer coMissionsInfo, DialogDifficultyPanel coPanel)
        {
            // A mission counts as done when completed or just completed; then its row takes that
            // mission's own icon and the completed colour, otherwise the panel defaults. Both
            // setters keep the current alpha.
            for (int i = 0; i < 4; i++)
            {
                _Missions[i]._Icon.SetMaterialKeepAlpha(coMissionsData.IsCompleted(i) || coMissionsData.IsJustCompleted(i) ? coMissionsInfo._Missions[i]._MaterialIconMissionCompleted : coPanel._DefaultIconNotCompleted);
                _Missions[i]._MissionDescription.text = coMissionsInfo._Missions[i].Description;
                _Missions[i]._MissionDescription.SetColorKeepAlpha(coMissionsData.IsCompleted(i) || coMissionsData.IsJustCompleted(i) ? coPanel._ColorMissionDescriptionCompleted : coPanel._ColorMissionDescriptionNotCompleted);
            }
        }
    }

    public TextMesh _TextSelectedStage;
    public TextMesh _TextStageHiScore;
    public string _LocalizationStageID = "ID_M_026";
    public MissionsData[] _Missions = new MissionsData[4];

    public Material _DefaultIconNotCompleted;

    public Color _ColorMissionDescriptionCompleted = Color.white;
    public Color _ColorMissionDescriptionNotCompleted = Color.white;

    private EGameDifficulty m_eSelectedDifficulty;
    private StageDataConsole.MissionsData[] m_tMissionsData;
    private MissionsManager.LevelMissionsContainer m_MissionsInfo;

	// Use this for initialization
	void Awake ()
    {
        // Every panel's fade reports the end of hiding to EvEndHiding, which shows whichever
        // difficulty is selected at that moment.
        for (int i = 0; i < 4; i++)
        {
            _Missions[i]._Fade._EvEndHiding += EvEndHiding;
        }
	}

    public void Init(StageDataConsole.MissionsData[] tMissions, int nStageNr, int nStageHiScore)
    {
        // The stage number is zero-padded: stage 5 reads as the localised label, a space and "05".
        _TextSelectedStage.text = TSingleton<LocalizationManager>.singleton.GetText(_LocalizationStageID) + " " + nStageNr.ToString("D2");
        _TextStageHiScore.text = Util.FormatScore(nStageHiScore);

        m_tMissionsData = tMissions;
        // Missions are looked up by zero-based stage index, always as a normal stage.
        m_MissionsInfo = TSingleton<MissionsManager>.singleton.GetMissionsContainer(nStageNr - 1, GameSettings.EStageType.NORMAL);

        for (int i = 0; i < 4; i++)
        {
            _Missions[i].Init(m_tMissionsData[i], m_MissionsInfo, this);
        }
    }

    public void ShowDifficulty(EGameDifficulty eDifficulty)
    {
        // The new panel is shown only indirectly, when the old one finishes hiding; reselecting
        // the current difficulty changes nothing.
        if (eDifficulty != m_eSelectedDifficulty)
        {
            _Missions[(int)m_eSelectedDifficulty].Visible = false;
        }
        m_eSelectedDifficulty = eDifficulty;
    }

    public void ShowDifficultyNow(EGameDifficulty eDifficulty)
    {
        if (eDifficulty != m_eSelectedDifficulty)
        {
            _Missions[(int)m_eSelectedDifficulty].Visible = false;
        }
        m_eSelectedDifficulty = eDifficulty;
        _Missions[(int)m_eSelectedDifficulty].Visible = true;
    }

    private void EvEndHiding()
    {
        _Missions[(int)m_eSelectedDifficulty].Visible = true;
    }
}
