/*
 * Stage selector dialog for the console build: each time it becomes visible, Init numbers and sets
 * up the home base, stage and tournament buttons, plays back fresh progress on the stage buttons,
 * then gives gamepad focus to the button that matches GameSettings and moves _StagesMover there. A
 * press on a playable stage writes the selection into GameSettings and opens the difficulty
 * dialog. The tournament button writes its own selection, raises EventBtnStartTournamentPressed
 * and loads the level. Home base opens the upgrade shop, and ESC loads the main menu.
 */
using System;
using UnityEngine;

public class DialogSelectStageConsole : TDialog
{
	/// <summary>
	/// Raised after SelectedStageType and SelectedStage hold the tournament, just before its level
	/// load starts.
	/// </summary>
	public static event Action EventBtnStartTournamentPressed;

	public TStagesMover			_StagesMover;
	public BtnSelectHomeBase	_BtnHomeBase;
	public BtnSelectStage[]		_BtnStages;			///< The normal stages, stage 1 first. */
	public BtnSelectTournament	_BtnTournament;

	public override bool Visible
	{
		get
		{
			return base.Visible;
		}
		set
		{
			// Init runs on every set to true, even when the dialog was already visible, so the
			// buttons are rebuilt each time.
			base.Visible = value;

			if (value)
			{
				Init();
			}
		}
	}

	protected override void Start()
	{
		base.Start();

		// Covers a dialog that is visible from the start without going through the setter.
		if (Visible)
		{
			Init();
		}
	}

	private void Init()
	{
		if (_BtnHomeBase != null)
		{
			_BtnHomeBase.Init(0, this);
			_BtnHomeBase.InitStatus(this);

			DialogUpgradeShopConsole coUpgradeShop = TSingleton<DialogManager>.singleton.GetDialog("DialogUpgradeShopConsole") as DialogUpgradeShopConsole;
			// The new-item icon shows only when the upgrade shop dialog exists and reports a new
			// item.
			_BtnHomeBase.IconNewItemAvailableVisible = (coUpgradeShop != null && coUpgradeShop.IsNewItemAvailable);
		}

		for (int i = 0; i < _BtnStages.Length; i++)
		{
			// Stage buttons are numbered from 1, so _BtnStages[i] gets i + 1, the number that
			// GetSelectedStageButton turns back into index SelectedStage - 1.
			_BtnStages[i].Init(i + 1, this);
			_BtnStages[i].InitStatus(this);
		}

		if (_BtnTournament != null)
		{
			_BtnTournament.Init(1, this);
			_BtnTournament.InitStatus(this);
		}

		// The progress made since the selector was shown last: stages unlocked, medals won, difficulties unlocked.
		for (int i = 0; i < _BtnStages.Length; i++)
		{
			if (_BtnStages[i].IsStageJustUnlocked)
			{
				_BtnStages[i].SetUnlocked();
			}

			// The loop ends only once HasMissionsJustCompleted is false.
			while (_BtnStages[i].HasMissionsJustCompleted)
			{
				_BtnStages[i].UpdatetMissionJustUnlocked();
			}

			if (_BtnStages[i].HasDifficultiesJustUnlocked())
			{
				_BtnStages[i].UpdatetDifficultiesJustUnlocked(_BtnStages[i].StageNr);
			}
		}

		BtnSelectStage coSelected = GetSelectedStageButton();
		SetGamePadSetFocus(coSelected);

		if (_StagesMover != null && coSelected != null)
		{
			_StagesMover.SetFocus(coSelected.LocalPosition);
		}
	}

	private BtnSelectStage GetSelectedStageButton()
	{
		if (GameSettings.IsSelectedTournamentStage && _BtnTournament != null)
		{
			return _BtnTournament;
		}

		// Example with five stage buttons: normal stage 3 gives _BtnStages[2], while stage 0 or 6
		// falls back to the home base button.
		if (GameSettings.IsSelectedNormalStage && GameSettings.SelectedStage >= 1 && GameSettings.SelectedStage <= _BtnStages.Length)
		{
			return _BtnStages[GameSettings.SelectedStage - 1];
		}

		return _BtnHomeBase;
	}

	public override void SetGamePadSetFocus(TDialogComponent coSelected)
	{
		base.SetGamePadSetFocus(coSelected);

		BtnSelectStage coStage = coSelected as BtnSelectStage;
		if (_StagesMover != null && coStage != null)
		{
			_StagesMover.MoveTo(coStage.LocalPosition);
		}
	}

	protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
		// Home base and tournament buttons are BtnSelectStage too, so they must be matched before
		// the type test below.
		if (coDialogComponent == _BtnHomeBase)
		{
			EvBtnHomeBasePressed();
		}
		else if (coDialogComponent == _BtnTournament)
		{
			EvBtnTournamentPressed();
		}
		else if (coDialogComponent is BtnSelectStage)
		{
			EvBtnStagePressed((BtnSelectStage)coDialogComponent);
		}
	}

	public override void EvKeyESCPressed()
	{
		base.EvKeyESCPressed();

		TSingleton<FadeScreen>.singleton.LoadLevel("MainMenu");
	}

	private void EvBtnHomeBasePressed()
	{
		Visible = false;
		TSingleton<DialogManager>.singleton.ShowDialog("DialogUpgradeShopConsole");
	}

	private void EvBtnStagePressed(BtnSelectStage coStage)
	{
		// A locked stage (one that needs a purchase too) shows its requirements and stays locked.
		if (!coStage.IsPlayable)
		{
			return;
		}

		GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
		GameSettings.SelectedStage = coStage.StageNr;

		Visible = false;
		TSingleton<DialogManager>.singleton.ShowDialog("DialogSelectDifficultyConsole");
	}

	private void EvBtnTournamentPressed()
	{
		if (!_BtnTournament.IsPlayable)
		{
			return;
		}

		GameSettings.SelectedStageType = GameSettings.EStageType.TOURNAMENT;
		GameSettings.SelectedStage = _BtnTournament.StageNr;

		if (EventBtnStartTournamentPressed != null)
		{
			EventBtnStartTournamentPressed();
		}

		TSingleton<FadeScreen>.singleton.LoadLevel(GameSettings.SelectedStageFileName, true, true, true);
	}
}
