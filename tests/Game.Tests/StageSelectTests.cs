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
		// InitState reads the stored statuses, so they are set before the stage data is made.
		coData.InitState(null);
		return coData;
	}

	// J11: from a fresh save, stage 1 is chosen in the selector and flown with the mouse firing: the ship's own fire
	// destroys its wave, then its boss's tower and body; the stage is completed, its summary shown with the missions won
	// and passed, and back in the selector stage 1 shows completed with its medals, stage 2 is unlocked, and a click on it
	// selects it and opens its difficulty dialog, whose Default loads it; a click passes the fade screen, and one on the
	// equip dialog's Start starts the flight.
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
				StartTests.StartStage();
				Engine.SetMousePosition(new Vector3(Screen.width * 0.5f, Screen.height * 0.2f, 0.0f));
				// A single click, with the mouse low in the middle, sets the ship firing.
				Engine.SetMouseButton(0, true);
				Engine.Step(1.0f / 60.0f);
				Engine.SetMouseButton(0, false);
				Engine.Run(28.0f);
				// The five of the wave, then the boss's tower, then its body.
				Assert.Equal(new[] { "Enemy(Clone)", "Enemy(Clone)", "Enemy(Clone)", "Enemy(Clone)", "Enemy(Clone)", "Tower", "Boss(Clone)" }, killed);
				Assert.Equal((int)StageDataConsole.EStageStatus.COMPLETED, PlayerPrefsWrapper.GetInt("Stage1Status", 0));

				StartTests.Click(DialogManager.singleton.GetDialog("DialogGamePanel").GetDialogComponent("BtnCollect"));
				Engine.Run(1.6f);
				StartTests.PressKey(KeyCode.Return, 0.1f);
				Assert.True(DialogManager.singleton.IsDialogVisible("DialogSummaryStage"));
				// the medals of the missions won: every human (none) and the units destroyed; the ship was hit, few stars taken
				Assert.Equal(new[] { false, true, false, true },
					Array.ConvertAll(UnityEngine.Object.FindObjectOfType<StageSummaryStatAnimMultiplier>()._MissionsCompletedIcon, go => go.activeSelf));
				StartTests.PressKey(KeyCode.Return, 3.0f);
				StartTests.PressKey(KeyCode.Return, 4.0f);
				Assert.Equal("StageSelector", Application.loadedLevelName);
				DialogSelectStageConsole coSelect = (DialogSelectStageConsole)DialogManager.singleton.GetDialog("DialogSelectStageConsole");
				StageIconNormal coIcon1 = ((BtnSelectStageNormal)coSelect._BtnStages[0])._StageIcon;
				Assert.True(coIcon1._IconCompleted.activeSelf);
				// The two medals of the missions won.
				Assert.Equal("2", coIcon1._IconMissions._TextNumMedals.text);
				BtnSelectStageNormal coStage2 = (BtnSelectStageNormal)coSelect._BtnStages[1];
				Assert.True(coStage2.IsPlayable);
				Assert.True(coStage2._StageIcon._IconUnlocked.activeSelf);
				StartTests.Click(coStage2._StageIcon);
				Engine.Run(1.0f);
				Assert.Equal(2, GameSettings.SelectedStage);
				Assert.True(DialogManager.singleton.IsDialogVisible("DialogSelectDifficultyConsole"));
				// Stage 2 opens its difficulty dialog, not the upgrade shop.
				Assert.False(DialogManager.singleton.IsDialogVisible("DialogUpgradeShopConsole"));
				StartTests.Click(DialogManager.singleton.GetDialog("DialogSelectDifficultyConsole").GetDialogComponent("Btn_Default"));
				Engine.Run(4.0f);
				Assert.Equal("Stage_2", Application.loadedLevelName);
				// This click passes the fade screen.
				Engine.SetMouseButton(0, true);
				Engine.Step(1.0f / 60.0f);
				Engine.SetMouseButton(0, false);
				Engine.Run(2.0f);
				StartTests.Click(DialogManager.singleton.GetDialog("DialogEquipShip").GetDialogComponent("Btn_Start"));
				Engine.Run(5.0f);
				Assert.True(Player.singleton.IsFlying);
			});
		}
		finally
		{
			// onKilledEvent is static, and the handler goes even if the run fails.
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
		// Stage 1 is only unlocked, so stage 2 stays locked.
		Assert.Equal(StageDataConsole.EStageStatus.LOCKED, coData.StageState);
		Assert.False(coData.IsPlayable);

		SetStageStatus(1, StageDataConsole.EStageStatus.COMPLETED);
		SetStageStatus(2, StageDataConsole.EStageStatus.COMPLETED);
		// Both stages are completed, yet the purchase it requires keeps stage 2 locked.
		coData = MakeStageData(2, 0, true);
		Assert.Equal(StageDataConsole.EStageStatus.LOCKED, coData.StageState);
		Assert.False(coData.IsPlayable);
	}

	[Fact]
	public void AStageThatRequiresMedalsWaitsForThem()
	{
		new GameObject("Missions").AddComponent<MissionsManager>();
		SetStageStatus(2, StageDataConsole.EStageStatus.COMPLETED);

		// Stage 2 is completed, but stage 3 needs 2 medals and there are none yet.
		Assert.Equal(StageDataConsole.EStageStatus.LOCKED, MakeStageData(3, 2).StageState);

		PlayerPrefsWrapper.SetInt(MissionsManager.GetNameForMission(1, 0, EGameDifficulty.Default, GameSettings.EStageType.NORMAL), 1);
		PlayerPrefsWrapper.SetInt(MissionsManager.GetNameForMission(2, 3, EGameDifficulty.Hard, GameSettings.EStageType.NORMAL), 2);
		// Two missions stored from other stages and difficulties are enough, and the stage is then
		// just unlocked.
		Assert.Equal(StageDataConsole.EStageStatus.JUST_UNLOCKED, MakeStageData(3, 2).StageState);
	}

	// Stage 1 won with its four missions (no hit, no human left behind, its unit's star collected and its units destroyed):
	// back in the selector the stage shows as completed with its four medals, each shown once, and then Hard is unlocked;
	// its difficulty dialog shows the four missions won and Hard's multipliers.
	[Fact]
	public void MissionsGiveMedalsAndUnlockTheNextDifficultyOnceAllAreShown()
	{
		GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
		GameSettings.SelectedDifficulty = EGameDifficulty.Default;
		Levels.BuildStage();
		Levels.BuildMissionsManager();
		Levels.BuildBonusManager();
		Player coShip = Levels.BuildShip<Player>(Levels.BuildGameCamera(), Levels.BuildBulletPrefab(), 1.0f);
		Enemy coUnit = StageBuilder.MakeEnemy<Enemy>(1.0f, 10);
		coUnit.stars = 1;
		// No spread, so the unit's one star drops right where it dies.
		coUnit.bonusStarsSpread = 0.0f;
		Boss coBoss = StageBuilder.MakeBoss(100);
		StageBuilder.SendShipIn();
		Engine.Run(3.0f, 0.05f);
		coUnit.transform.position = coShip.Position;		// its star drops on the ship
		coUnit.TakeDamage(1.0f);
		Engine.Step(0.05f);
		coBoss.TakeDamage(1.0f, Vector3.zero);
		Engine.Run(1.2f, 0.1f);
		Assert.True(MissionsManager.singleton.AllMissionCompleted);
		string strLast = MissionsManager.GetNameForMission(1, 3, EGameDifficulty.Default, GameSettings.EStageType.NORMAL);
		Assert.Equal((int)StageDataConsole.MissionsData.EState.JUST_COMPLETED, PlayerPrefsWrapper.GetInt(strLast, 0));
		Assert.False(MakeStageData(1).IsDifficultyUnlocked(EGameDifficulty.Hard));		// not before the medals are shown

		// the selector, with the texts, the input and the cards that the start keeps for it
		Engine.RegisterLevel("StageSelector", () =>
		{
			new GameObject("LocalizationManager").AddComponent<LocalizationManager>();
			new GameObject("GameInput").AddComponent<GameInput>();
			Levels.BuildCardsManager();
			Levels.BuildStageSelector();
		});
		// Loading the selector shows the medals: the last mission turns COMPLETED and Hard
		// unlocks.
		Application.LoadLevel("StageSelector");
		Engine.Run(0.2f);
		DialogSelectStageConsole coSelect = (DialogSelectStageConsole)DialogManager.singleton.GetDialog("DialogSelectStageConsole");
		BtnSelectStageNormal coStage = (BtnSelectStageNormal)coSelect._BtnStages[0];
		Assert.True(coStage._StageIcon._IconCompleted.activeSelf);
		Assert.False(coStage._StageIcon._IconUnlocked.activeSelf);
		Assert.Equal("4", coStage._StageIcon._IconMissions._TextNumMedals.text);
		Assert.False(coStage.HasMissionsJustCompleted);
		Assert.Equal((int)StageDataConsole.MissionsData.EState.COMPLETED, PlayerPrefsWrapper.GetInt(strLast, 0));
		Assert.True(coStage._StageData.IsDifficultyUnlocked(EGameDifficulty.Hard));
		Assert.True(coStage._StageIcon._IconMissions._Difficulties[(int)EGameDifficulty.Hard].activeSelf);
		// Only the next difficulty opens; Insane stays locked.
		Assert.False(coStage._StageData.IsDifficultyUnlocked(EGameDifficulty.Insane));

		// its difficulty dialog: the stage, Default's four missions won, the medals on its points multiplier, Hard shown
		coSelect.SetGamePadSetFocus(coStage);
		StartTests.PressKey(KeyCode.Return, 1.0f);
		DialogSelectDifficultyConsole coDifficulty = (DialogSelectDifficultyConsole)DialogManager.singleton.GetDialog("DialogSelectDifficultyConsole");
		Assert.Equal("Stage 01", coDifficulty._DifficultyPanel._TextSelectedStage.text);
		DialogDifficultyPanel.MissionSettings[] vMissions = coDifficulty._DifficultyPanel._Missions[(int)EGameDifficulty.Default]._Missions;
		Assert.Equal(new[] { "Take no damage", "Rescue every human", "Collect 90% of the stars", "Destroy 90% of the units" },
			Array.ConvertAll(vMissions, m => m._MissionDescription.text));
		Assert.Equal(new[] { "ID_MISSION_NO_DAMAGE (Instance)", "ID_MISSION_ALL_HUMANS (Instance)", "ID_MISSION_STARS (Instance)", "ID_MISSION_UNITS (Instance)" },
			Array.ConvertAll(vMissions, m => m._Icon.sharedMaterial.name));
		Assert.Equal(new[] { true, false }, Array.ConvertAll(new[] { EGameDifficulty.Default, EGameDifficulty.Hard },
			d => coDifficulty._DifficultyPanel._Missions[(int)d]._Fade.Visible));
		DialogDifficultyIconMover.DifficultyData[] vIcons = coDifficulty._DifficultyIconMover._Icons;
		Assert.Equal("x5", vIcons[(int)EGameDifficulty.Default]._TextPtsMultiplier.text);
		Assert.True(vIcons[(int)EGameDifficulty.Default]._Dot.enabled);
		Assert.True(vIcons[(int)EGameDifficulty.Hard]._Root.gameObject.activeSelf);
		Assert.Equal("x6", vIcons[(int)EGameDifficulty.Hard]._TextPtsMultiplier.text);
		Assert.False(vIcons[(int)EGameDifficulty.Insane]._Root.gameObject.activeSelf);
		// The fourth medal's dot is completed on Default, not on Hard.
		Assert.Equal(new[] { "DotCompleted", "DotNotCompletedNotSelected" }, Array.ConvertAll(new[] { EGameDifficulty.Default, EGameDifficulty.Hard },
			d => coDifficulty._BtnDifficulties[(int)d]._DotsMedals[3]._Renderer.sharedMaterial.name));
	}

	[Fact]
	public void TheTournamentNeedsEnoughCompletedStagesAndAnActiveTournament()
	{
		StageDataTournamentConsole coData = new GameObject("Tournament").AddComponent<StageDataTournamentConsole>();
		coData._RequiredNumCompletedStages = 2;
		SetStageStatus(1, StageDataConsole.EStageStatus.COMPLETED);
		// Two completed stages are needed, and only stage 1 is.
		coData.InitAvailable(1, null);
		coData.InitState(null);
		Assert.False(coData.HasRequiredNumCompletedStages);
		Assert.Equal(StageDataConsole.EStageStatus.LOCKED, coData.StageState);

		// Stage 4 makes two, so the completed stages need not follow one another.
		SetStageStatus(4, StageDataConsole.EStageStatus.COMPLETED);
		coData.InitState(null);
		Assert.True(coData.HasRequiredNumCompletedStages);
		Assert.Equal(StageDataConsole.EStageStatus.UNLOCKED, coData.StageState);
		// No timetable yet, so no tournament is active.
		Assert.False(coData.IsTournamentActive);

		// A running tournament stays active while its timetable is downloaded again (isReady false):
		// TournamentStatusPanel shows it as active and "updating" meanwhile.
		Tournament coTournament = new GameObject("TournamentTimetable").AddComponent<Tournament>();
		string strFormat = "yyyy-MM-dd HH:mm:ss";
		DateTime now = DateTime.Now;
		// The tournament started an hour ago and ends in an hour. The last one ended two hours
		// ago, and the next starts in two.
		string strTimetable = "{\"start\":\"" + now.AddHours(-1).ToString(strFormat) + "\",\"end\":\"" + now.AddHours(1).ToString(strFormat) +
			"\",\"now\":\"" + now.ToString(strFormat) + "\",\"endprev\":\"" + now.AddHours(-2).ToString(strFormat) +
			"\",\"startnext\":\"" + now.AddHours(2).ToString(strFormat) + "\",\"config\":\"1\"}";
		// OnServerData is private, so it is called by reflection to hand over the timetable
		// without a download.
		typeof(Tournament).GetMethod("OnServerData", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(coTournament, new object[] { true, strTimetable });
		Assert.True(coTournament.isReady);
		// As if the timetable were being downloaded again.
		coTournament.isReady = false;
		Assert.True(coData.IsTournamentActive);
	}
}
