/*
 * A console dialog for picking a stage's difficulty. Each time it is shown, it fills the stage
 * data, difficulty panel, icon mover and buttons for GameSettings.SelectedStage, enables the
 * buttons of unlocked difficulties and focuses the saved difficulty, or the nearest unlocked one
 * below it. Gamepad focus on a difficulty button previews that difficulty with animation. Pressing
 * a button stores it, raises EventBtnStartStagePressed and loads the selected stage through
 * FadeScreen, while Escape goes back to the stage selection dialog. Button index i stands for
 * difficulty value i throughout.
 */
using System;
using UnityEngine;

public class DialogSelectDifficultyConsole : TDialog
{
	public static event Action EventBtnStartStagePressed;

	public BtnSelectDifficulty[]		_BtnDifficulties;	///< Default, Hard, Insane, Nightmare. */
	public DialogDifficultyPanel		_DifficultyPanel;
	public DialogDifficultyIconMover	_DifficultyIconMover;
	public StageDataNormalConsole		_StageData;

	public override bool Visible
	{
		get
		{
			return base.Visible;
		}
		set
		{
			base.Visible = value;

			if (value)
			{
				Init();
			}
		}
	}

	private void Init()
	{
		int nStageNr = GameSettings.SelectedStage;

		_StageData.Init(nStageNr, null);

		if (_DifficultyPanel != null)
		{
			_DifficultyPanel.Init(_StageData.Missions, nStageNr, _StageData.HiScore);
		}
		if (_DifficultyIconMover != null)
		{
			_DifficultyIconMover.Init(_StageData.Missions);
		}

		for (int i = 0; i < _BtnDifficulties.Length; i++)
		{
			// Missions needs an entry for every button.
			_BtnDifficulties[i].Init(nStageNr, _StageData.Missions[i]);
			_BtnDifficulties[i].Enabled = _StageData.IsDifficultyUnlocked((EGameDifficulty)i);
		}

		EGameDifficulty eDifficulty = GameSettings.SelectedDifficulty;
		// Example: with Insane saved and only Hard unlocked, it steps down to Hard. Default is
		// never tested, so it is the floor.
		while (eDifficulty > EGameDifficulty.Default && !_StageData.IsDifficultyUnlocked(eDifficulty))
		{
			eDifficulty--;
		}

		if ((int)eDifficulty < _BtnDifficulties.Length)
		{
			// Setting the focus also starts the animated preview, which ShowDifficultyNow then
			// snaps to its end state.
			SetGamePadSetFocus(_BtnDifficulties[(int)eDifficulty]);
		}
		ShowDifficultyNow(eDifficulty);
	}

	public override void SetGamePadSetFocus(TDialogComponent coSelected)
	{
		base.SetGamePadSetFocus(coSelected);

		int nIndex = GetDifficultyIndex(coSelected);
		if (nIndex >= 0)
		{
			ShowDifficulty((EGameDifficulty)nIndex);
		}
	}

	protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
		int nIndex = GetDifficultyIndex(coDialogComponent);
		if (nIndex >= 0)
		{
			EvBtnStartStagePressed((EGameDifficulty)nIndex);
		}
	}

	public override void EvKeyESCPressed()
	{
		base.EvKeyESCPressed();

		Visible = false;
		TSingleton<DialogManager>.singleton.ShowDialog("DialogSelectStageConsole");
	}

	private int GetDifficultyIndex(TDialogComponent coComponent)
	{
		BtnSelectDifficulty coBtn = coComponent as BtnSelectDifficulty;
		return (coBtn != null) ? Array.IndexOf(_BtnDifficulties, coBtn) : -1;
	}

	private void ShowDifficulty(EGameDifficulty eDifficulty)
	{
		if (_DifficultyPanel != null)
		{
			_DifficultyPanel.ShowDifficulty(eDifficulty);
		}
		if (_DifficultyIconMover != null)
		{
			_DifficultyIconMover.SetFocus(eDifficulty);
		}
	}

	private void ShowDifficultyNow(EGameDifficulty eDifficulty)
	{
		if (_DifficultyPanel != null)
		{
			_DifficultyPanel.ShowDifficultyNow(eDifficulty);
		}
		if (_DifficultyIconMover != null)
		{
			_DifficultyIconMover.SetFocusNow(eDifficulty);
		}
	}

	private void EvBtnStartStagePressed(EGameDifficulty eDifficulty)
	{
		GameSettings.SelectedDifficulty = eDifficulty;

		if (EventBtnStartStagePressed != null)
		{
			// Subscribers run before the stage load starts.
			EventBtnStartStagePressed();
		}

		TSingleton<FadeScreen>.singleton.LoadLevel(GameSettings.SelectedStageFileName, true, true, true);
	}
}
