/*
 * Pause-menu exit option that, when selected, shows the stage details for a normal stage or the
 * tournament status panel for a tournament stage; SetSelected activates the confirm button whether
 * or not it is being selected.
 */
using UnityEngine;

public class BtnSelectPauseOptionExit : BtnSelectOption
{
	public DialogInOut _InOutDetails;
	public AlignConsoleButtons _AlignButtons;

	public StageDataTournamentConsole _TournamentData;
	public TournamentStatusPanel _TournamentPanel;
	public GameObject _TextStageNr;
	
	public override void Init()
	{
		base.Init();

		// Sets up tournament data for stage 1 with no dialog before the panel reads it.
		_TournamentData.InitAvailable(1, null);
		_TournamentData.InitState(null);
		_TournamentPanel.Init(_TournamentData);

		_TextStageNr.SetActive(!GameSettings.IsSelectedTournamentStage);

		_InOutDetails.SetVisible(!GameSettings.IsSelectedTournamentStage);
	}

	public override bool IsSelected {
		get {
			return base.IsSelected;
		}
		set {
			base.IsSelected = value;

			_InOutDetails.Visible = value && !GameSettings.IsSelectedTournamentStage;
			_TournamentPanel.Visible = value && GameSettings.IsSelectedTournamentStage;
		}
	}

	protected override void SetSelected(bool bSelected)
	{
		base.SetSelected(bSelected);

		_BtnConfirm.SetActive(true);

		_AlignButtons.Align();
	}
}
