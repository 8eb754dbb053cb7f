using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// J11: stage select. The unlock rules of StageDataNormalConsole (previous stage, medals, a purchase
// that stays required), its missions and difficulties, and the stage selector that joins them.
public class StageSelectTests
{
	public StageSelectTests()
	{
		TestRun.Reset();
		SaveGame.ResetSave();
		GameSettings.SelectedStage = 1;
	}

	private static void SetStageStatus(int nStageNr, StageDataConsole.EStageStatus eStatus)
	{
		PlayerPrefsWrapper.SetInt("Stage" + nStageNr + "Status", (int)eStatus);
	}

	private static StageDataNormalConsole MakeStageData(int nStageNr, int nRequiredMedals = 0, bool bRequireInApp = false)
	{
		StageDataNormalConsole coData = new GameObject("StageData" + nStageNr).AddComponent<StageDataNormalConsole>();
		coData._RequireMedalsToPlay = nRequiredMedals;
		coData._RequireInAppToPlay = bRequireInApp;
		coData.Init(nStageNr, null);
		coData.InitState(null);
		return coData;
	}

	// J11: from a fresh save, stage 1 is chosen in the selector and flown with the mouse firing: the ship's own fire
	// destroys its wave, then its boss's tower and body; the stage is completed, its summary shown and passed, and back
	// in the selector stage 2 is unlocked, and pressing it selects it.
	[Fact]
	public void CompletingAStageUnlocksTheNextOneInTheSelectorAndPressingItSelectsIt()
	{
		List<string> killed = new List<string>();
		Action<Enemy> onKilled = e => killed.Add(e.name);
		Enemy.onKilledEvent += onKilled;
		string strOut;
		try
		{
			strOut = TestRun.Start(() =>
			{
				StartTests.Click(DialogManager.singleton.GetDialog("DialogMainMenu").GetDialogComponent("Btn_MainMenu_Start"));
				Engine.Run(4.0f);
				StartTests.PressKey(KeyCode.Return, 0.5f);
				StartTests.PressKey(KeyCode.Return, 6.0f);
				StartTests.PressKey(KeyCode.Return, 2.0f);
				StartTests.PressKey(KeyCode.Return, 5.0f);
				Engine.SetMousePosition(new Vector3(Screen.width * 0.5f, Screen.height * 0.2f, 0.0f));
				Engine.SetMouseButton(0, true);
				Engine.Step(1.0f / 60.0f);
				Engine.SetMouseButton(0, false);
				Engine.Run(28.0f);
				Assert.Equal(new[] { "Enemy(Clone)", "Enemy(Clone)", "Enemy(Clone)", "Enemy(Clone)", "Enemy(Clone)", "Tower", "Boss(Clone)" }, killed);
				Assert.Equal((int)StageDataConsole.EStageStatus.COMPLETED, PlayerPrefsWrapper.GetInt("Stage1Status", 0));

				StartTests.Click(DialogManager.singleton.GetDialog("DialogGamePanel").GetDialogComponent("BtnCollect"));
				Engine.Run(1.6f);
				StartTests.PressKey(KeyCode.Return, 0.1f);
				Assert.True(DialogManager.singleton.IsDialogVisible("DialogSummaryStage"));
				StartTests.PressKey(KeyCode.Return, 3.0f);
				StartTests.PressKey(KeyCode.Return, 4.0f);
				Assert.Equal("StageSelector", Application.loadedLevelName);
				DialogSelectStageConsole coSelect = (DialogSelectStageConsole)DialogManager.singleton.GetDialog("DialogSelectStageConsole");
				BtnSelectStageNormal coStage2 = (BtnSelectStageNormal)coSelect._BtnStages[1];
				Assert.True(coStage2.IsPlayable);
				Assert.True(coStage2._StageIcon._IconUnlocked.activeSelf);
				coSelect.SetGamePadSetFocus(coStage2);
				StartTests.PressKey(KeyCode.Return, 1.0f);
				Assert.Equal(2, GameSettings.SelectedStage);
			});
		}
		finally
		{
			Enemy.onKilledEvent -= onKilled;
		}

		Assert.DoesNotContain("Exception", strOut);
	}

	// A stage stays locked while the previous one is not completed, and when it requires a purchase, whatever the progress.
	[Fact]
	public void AStageStaysLockedWithoutThePreviousStageOrItsPurchase()
	{
		SetStageStatus(1, StageDataConsole.EStageStatus.UNLOCKED);
		StageDataNormalConsole coData = MakeStageData(2);
		Assert.Equal(StageDataConsole.EStageStatus.LOCKED, coData.StageState);
		Assert.False(coData.IsPlayable);

		SetStageStatus(1, StageDataConsole.EStageStatus.COMPLETED);
		SetStageStatus(2, StageDataConsole.EStageStatus.COMPLETED);
		coData = MakeStageData(2, 0, true);
		Assert.Equal(StageDataConsole.EStageStatus.LOCKED, coData.StageState);
		Assert.False(coData.IsPlayable);
	}

	[Fact]
	public void AStageThatRequiresMedalsWaitsForThem()
	{
		new GameObject("Missions").AddComponent<MissionsManager>();
		SetStageStatus(2, StageDataConsole.EStageStatus.COMPLETED);

		Assert.Equal(StageDataConsole.EStageStatus.LOCKED, MakeStageData(3, 2).StageState);

		PlayerPrefsWrapper.SetInt(MissionsManager.GetNameForMission(1, 0, EGameDifficulty.Default, GameSettings.EStageType.NORMAL), 1);
		PlayerPrefsWrapper.SetInt(MissionsManager.GetNameForMission(2, 3, EGameDifficulty.Hard, GameSettings.EStageType.NORMAL), 2);
		Assert.Equal(StageDataConsole.EStageStatus.JUST_UNLOCKED, MakeStageData(3, 2).StageState);
	}

	[Fact]
	public void MissionsGiveMedalsAndUnlockTheNextDifficultyOnceAllAreShown()
	{
		SetStageStatus(1, StageDataConsole.EStageStatus.UNLOCKED);
		for (int i = 0; i < 4; i++)
		{
			PlayerPrefsWrapper.SetInt(MissionsManager.GetNameForMission(1, i, EGameDifficulty.Default, GameSettings.EStageType.NORMAL), i < 3 ? 1 : 2);
		}
		StageDataNormalConsole coData = MakeStageData(1);

		Assert.Equal(4, coData.TotalNumMedals);
		Assert.True(coData.HasMissionJustUnlocked);
		Assert.Equal(StageDataConsole.MissionsData.EState.JUST_COMPLETED, coData.GetMissionState(EGameDifficulty.Default, 3));
		Assert.False(coData.IsDifficultyUnlocked(EGameDifficulty.Hard));

		Assert.True(coData.UpdateMissionsJustCompleted());
		Assert.False(coData.UpdateMissionsJustCompleted());

		Assert.False(coData.HasMissionJustUnlocked);
		Assert.True(coData.IsDifficultyUnlocked(EGameDifficulty.Hard));
		Assert.False(coData.IsDifficultyUnlocked(EGameDifficulty.Insane));
		Assert.Equal(1, PlayerPrefsWrapper.GetInt(MissionsManager.GetNameForMission(1, 3, EGameDifficulty.Default, GameSettings.EStageType.NORMAL), 0));
	}

	[Fact]
	public void TheTournamentNeedsEnoughCompletedStagesAndAnActiveTournament()
	{
		StageDataTournamentConsole coData = new GameObject("Tournament").AddComponent<StageDataTournamentConsole>();
		coData._RequiredNumCompletedStages = 2;
		SetStageStatus(1, StageDataConsole.EStageStatus.COMPLETED);
		coData.InitAvailable(1, null);
		coData.InitState(null);
		Assert.False(coData.HasRequiredNumCompletedStages);
		Assert.Equal(StageDataConsole.EStageStatus.LOCKED, coData.StageState);

		SetStageStatus(4, StageDataConsole.EStageStatus.COMPLETED);
		coData.InitState(null);
		Assert.True(coData.HasRequiredNumCompletedStages);
		Assert.Equal(StageDataConsole.EStageStatus.UNLOCKED, coData.StageState);
		Assert.False(coData.IsTournamentActive);

		// A running tournament stays active while its timetable is downloaded again (isReady false):
		// TournamentStatusPanel shows it as active and "updating" meanwhile.
		Tournament coTournament = new GameObject("TournamentTimetable").AddComponent<Tournament>();
		string strFormat = "yyyy-MM-dd HH:mm:ss";
		DateTime now = DateTime.Now;
		string strTimetable = "{\"start\":\"" + now.AddHours(-1).ToString(strFormat) + "\",\"end\":\"" + now.AddHours(1).ToString(strFormat) +
			"\",\"now\":\"" + now.ToString(strFormat) + "\",\"endprev\":\"" + now.AddHours(-2).ToString(strFormat) +
			"\",\"startnext\":\"" + now.AddHours(2).ToString(strFormat) + "\",\"config\":\"1\"}";
		typeof(Tournament).GetMethod("OnServerData", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(coTournament, new object[] { true, strTimetable });
		Assert.True(coTournament.isReady);
		coTournament.isReady = false;
		Assert.True(coData.IsTournamentActive);
	}
}
