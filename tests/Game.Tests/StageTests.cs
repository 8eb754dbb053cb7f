using System.Collections.Generic;
using UnityEngine;
using Xunit;

// A stage's scenes for the gameplay tests, on the pieces of the start's stage level: what the equip dialog does
// when the ship is sent in, and the units of the stage.
public static class StageBuilder
{
	// What the equip dialog does when the ship is sent in (DialogEquipShip.EvEndFadingToGame).
	public static void SendShipIn()
	{
		// Kept inactive so Unity runs none of the dialog's Awake, Start or Update; only
		// EvEndFadingToGame is called, with the fields set below filled in by hand.
		GameObject go = new GameObject("DialogEquipShip");
		go.SetActive(false);
		DialogEquipShip coDialog = go.AddComponent<DialogEquipShip>();
		GameObject goDemo = new GameObject("Demo");
		goDemo.SetActive(false);
		coDialog._EnergyShieldDemo = goDemo.AddComponent<DialogScaleInOut>();
		coDialog._LaserDemo = goDemo.AddComponent<BulletLaserDemo>();
		coDialog._SfxStartStage = new GameObject("SfxStartStage");
		coDialog._SfxMenuSelect = new GameObject("SfxMenuSelect");
		coDialog.EvEndFadingToGame();
	}

	/// <summary>
	/// An enemy that stays in place. Health and points are set while it is inactive, so its Awake
	/// and OnEnable (run at SetActive(true)) already see them.
	/// </summary>
	public static T MakeEnemy<T>(float fHealth, int nPoints) where T : Enemy
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		T coEnemy = go.AddComponent<T>();
		coEnemy.health = fHealth;
		coEnemy.points = nPoints;
		coEnemy.speed = 0.0f;
		go.SetActive(true);
		return coEnemy;
	}

	// A boss without towers; its body takes the hits.
	public static Boss MakeBoss(int nPoints)
	{
		Boss coBoss = MakeEnemy<Boss>(1.0f, nPoints);
		coBoss.gameObject.AddComponent<Rigidbody>();
		coBoss.towerSlots = new Boss.TowerSlot[0];
		return coBoss;
	}
}

// The stage's flow (J19): start, completion after the boss, game over, quit; and its score, multiplier and summary rules.
public class StageTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so this reset of the run and the save comes
	/// before every Fact.
	/// </summary>
	public StageTests()
	{
		TestRun.Reset();
		SaveGame.ResetSave();
	}

	// J19: the stage starts when the ship is sent in; its boss, once its tower is down, is killed and a second later the
	// stage is completed; untouched, its summary counts the bonus.
	[Fact]
	public void TheStageStartsWhenTheShipIsSentInAndIsCompletedAfterTheBossIsKilled()
	{
		// Stage 2 of the normal stages: its status is saved under "Stage2Status", which is checked
		// at the end.
		GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
		GameSettings.SelectedStage = 2;
		Stage coStage = Levels.BuildStage();
		Levels.BuildShip<Player>(Levels.BuildGameCamera(), Levels.BuildBulletPrefab(), 1.0f);
		Levels.BuildBonusManager();
		MakeFadeScreen();
		List<string> events = new List<string>();
		System.Action start = () => events.Add("start");
		System.Action boss = () => events.Add("boss");
		System.Action delayed = () => events.Add("delayed");
		System.Action completed = () => events.Add("completed");
		// The events are static. Every handler is removed in the finally, or it would still record
		// in later tests.
		Stage.EventStartGame += start;
		Stage.EventBossDestroyed += boss;
		Stage.EventDelayedGameCompletedStarted += delayed;
		Stage.EventGameCompleted += completed;
		try
		{
			// Running alone does not start the stage; only sending the ship in does.
			Engine.Step(0.1f);
			Assert.False(coStage.isStarted());

			StageBuilder.SendShipIn();
			Assert.True(coStage.isStarted());
			Assert.True(coStage.isGameActive());

			// The prefab lies under an inactive parent, so it never runs itself. The copy made by
			// Object.Instantiate has no parent and runs.
			Boss coBoss = (Boss)Object.Instantiate(Levels.BuildBoss(Levels.Inactive("Prefabs", null).transform));
			Engine.Step(0.1f);
			// A global count, so it is checked as an increase, not as a value.
			int nCompleted = GameStatistics.StagesCompleted;

			// The tower going down raises no event on its own; only the body's death does.
			coBoss.towerSlots[0].pivot.GetComponent<Enemy>().TakeDamage(10.0f);
			Assert.Equal(new[] { "start" }, events);
			// Boss destroyed and the delayed completion start in the same call; completed waits
			// for its delay.
			coBoss.TakeDamage(100.0f);
			Assert.Equal(new[] { "start", "boss", "delayed" }, events);
			Assert.True(coStage.isGameCompleted());
			Assert.False(coStage.isGameActive());
			Assert.Equal(5500, coStage.Points);

			// 1.2 seconds in steps of 0.1, just past the second's delay before the completion.
			Engine.Run(1.2f, 0.1f);
			Assert.Equal(new[] { "start", "boss", "delayed", "completed" }, events);
			Assert.Equal(nCompleted + 1, GameStatistics.StagesCompleted);
			Assert.False(coStage.isGameOver());
			Assert.Equal((int)StageDataConsole.EStageStatus.COMPLETED, PlayerPrefsWrapper.GetInt("Stage2Status", 0));

			// as the game over shows it, once the fade screen hides: the summary's figures count up one after another, the
			// untouched bonus too (its multiplier reads the missions, none here: their manager made at the start would
			// fill them in; its hi-score the system manager's friends and sign-in)
			new GameObject("MissionsManager").AddComponent<MissionsManager>()._Missions = new TMission[0];
			new GameObject("SystemManager").AddComponent<SystemManager>();
			DialogManager coManager = Levels.BuildDialogManager(Levels.BuildSummaryDialog(null));
			Engine.Step(0.1f);
			coManager.ShowDialog("DialogSummaryStage");
			// Shown at once and then set to hide, so the hiding that the summary waits for takes
			// place.
			TSingleton<FadeScreen>.singleton.SetVisble(true);
			TSingleton<FadeScreen>.singleton.Visible = false;
			// Long enough for every figure of the summary to finish counting up.
			Engine.Run(10.0f);
			DialogStageSummaryConsole coSummary = (DialogStageSummaryConsole)coManager.GetDialog("DialogSummaryStage");
			Assert.Equal("+5000", ((StageSummaryStatAnimUntouched)coSummary._StatAnimUntouched)._TextPerfectExtraPoints.text);
			// The stage's 5500 plus the untouched bonus's 5000: 10500.
			Assert.Equal(5500 + 5000, coSummary._TotalScore.TotalScore);
		}
		finally
		{
			Stage.EventStartGame -= start;
			Stage.EventBossDestroyed -= boss;
			Stage.EventDelayedGameCompletedStarted -= delayed;
			Stage.EventGameCompleted -= completed;
		}
	}

	/// <summary>
	/// J19: a game over before the start is ignored, a second one counts once, and a boss killed
	/// afterwards does not complete the stage.
	/// </summary>
	[Fact]
	public void AGameOverCannotBeCompleted()
	{
		Stage coStage = Levels.BuildStage();
		int nGameOver = 0, nCompleted = 0;
		System.Action over = () => nGameOver++;
		System.Action completed = () => nCompleted++;
		Stage.EventGameOver += over;
		Stage.EventGameCompleted += completed;
		try
		{
			coStage.EvGameOver();
			Assert.Equal(0, nGameOver);		// not started yet

			StageBuilder.SendShipIn();
			// A global count: checked as an increase.
			int nFailed = GameStatistics.StagesFailed;
			coStage.EvGameOver();
			coStage.EvGameOver();
			Assert.Equal(1, nGameOver);
			Assert.Equal(nFailed + 1, GameStatistics.StagesFailed);
			Assert.True(coStage.isGameOver());

			// the boss dying after the ship does not complete the stage
			Boss coBoss = StageBuilder.MakeBoss(100);
			Engine.Step(0.1f);
			// 10 damage against the 1 health that MakeBoss gives: a kill.
			coBoss.TakeDamage(10.0f, Vector3.zero);
			// Two seconds: more than the one-second delay before a completion.
			Engine.Run(2.0f, 0.1f);
			Assert.Equal(0, nCompleted);
			Assert.False(coStage.isGameCompleted());
		}
		finally
		{
			Stage.EventGameOver -= over;
			Stage.EventGameCompleted -= completed;
		}
	}

	// The pause menu (opened by the game panel's pause button while the stage is on) asks before it quits: Enter on
	// its exit and Enter on "no" (or the back key) take it back to its options; there the back key resumes the game
	// when it is paused. Enter on its exit, right to "yes", Enter: the paused stage is quit at the normal speed and the
	// fade screen loads the stage selector. It shows the stage's missions, a line for each with its description.
	[Fact]
	public void ThePauseMenusYesQuitsTheStageAndTheFadeScreenLoadsTheStageSelector()
	{
		// An empty level, so the fade screen's load of the stage selector builds nothing.
		Engine.RegisterLevel("StageSelector", () => { });
		Stage coStage = Levels.BuildStage();
		MissionsManager coMissions = Levels.BuildMissionsManager();
		Levels.BuildShip<Player>(Levels.BuildGameCamera(), Levels.BuildBulletPrefab(), 1.0f);
		MakeFadeScreen();
		int nQuit = 0, nResumed = 0;
		System.Action quit = () => nQuit++;
		System.Action resumed = () => nResumed++;
		Stage.EventQuitGame += quit;
		DialogPauseMenu.EventBtnResumePressed += resumed;
		try
		{
			DialogManager coManager = MakePauseMenu();
			DialogPauseMenu coPause = Object.FindObjectOfType<DialogPauseMenu>();
			StageBuilder.SendShipIn();
			// The missions manager must hold at least four missions; the third's description is
			// also checked word for word.
			for (int i = 0; i < 4; i++)
			{
				Assert.Equal(coMissions._Missions[i].Description, coPause._MissionsDetails[i]._Description.text);
			}
			Assert.Equal("Collect 90% of the stars", coPause._MissionsDetails[2]._Description.text);
			Engine.Run(1.0f);
			coManager.ShowDialog("DialogQuitGame");

			ConsoleDialogBuilder.PressKey(KeyCode.Return);		// exit
			ConsoleDialogBuilder.PressKey(KeyCode.Return);		// no
			Assert.False(coPause._ButtonsMoverConfirm.Visible);
			// Enter on the exit again, then the back key answers no.
			ConsoleDialogBuilder.PressKey(KeyCode.Return);
			ConsoleDialogBuilder.PressKey(KeyCode.Escape);
			Assert.False(coPause._ButtonsMoverConfirm.Visible);
			Assert.True(coPause._ButtonsMover.Visible);
			// timeScale is 1, so the game counts as not paused.
			ConsoleDialogBuilder.PressKey(KeyCode.Escape);		// not paused: nothing to resume
			Assert.Equal(0, nResumed);

			// Set back right after the key: the pause menu reads it at the press.
			Time.timeScale = 0.0f;		// as the game panel pauses the game
			ConsoleDialogBuilder.PressKey(KeyCode.Escape);
			Time.timeScale = 1.0f;
			Assert.Equal(1, nResumed);
			Assert.False(coPause.Visible);
			// Paused again, so the quit has to bring the speed back to 1.
			Time.timeScale = 0.0f;
			coManager.ShowDialog("DialogQuitGame");

			ConsoleDialogBuilder.PressKey(KeyCode.Return);
			// Right moves the confirmation from no to yes.
			ConsoleDialogBuilder.PushAxis("<Keyboard> Horizontal", 1.0f);
			Assert.Equal(0, nQuit);
			Assert.True(coStage.isGameActive());

			ConsoleDialogBuilder.PressKey(KeyCode.Return);
			Assert.Equal(1, nQuit);
			Assert.False(coStage.isGameActive());
			Assert.Equal(1.0f, Time.timeScale);		// the next stage flies

			Engine.Run(3.0f);
			Assert.Equal("StageSelector", Application.loadedLevelName);
		}
		finally
		{
			// timeScale is global: it is put back to 1 even when an assertion fails.
			Time.timeScale = 1.0f;
			Stage.EventQuitGame -= quit;
			DialogPauseMenu.EventBtnResumePressed -= resumed;
		}
	}

	// The stage level's pause menu ("DialogQuitGame") under its dialog manager.
	internal static DialogManager MakePauseMenu()
	{
		DialogManager coManager = ConsoleDialogBuilder.MakeManager();
		coManager.AddDialog(Levels.BuildPauseMenu(null));
		return coManager;
	}

	// The fade screen of the start level (kept across levels), the texts of its news, and the cloud manager whose
	// downloaded data it hands over before the menus' levels.
	internal static void MakeFadeScreen()
	{
		Levels.BuildFadeScreen().Visible = false;		// it fades out once the stage's level is loaded
		new GameObject("LocalizationManager").AddComponent<LocalizationManager>();
		new GameObject("IDCloudManager").AddComponent<IDCloudManager>();
	}

	/// <summary>
	/// Multiplier points stay pending until UsePornoPoints, and an escape loses them all. Worked:
	/// at x2, 10 points add 20 (10 → 30); after the reset, back at x1, 30 → 40; the difficulty's
	/// 1.5 then gives 40 → 55.
	/// </summary>
	[Fact]
	public void MultiplierPointsCountOnlyForWholeWavesAndAnEscapeLosesThem()
	{
		Stage coStage = Levels.BuildStage();
		coStage._PornoPointsLevels = new int[] { 0, 2, 4 };
		List<int[]> changes = new List<int[]>();
		System.Action<int, int, int, int> changed = (a, b, c, d) => changes.Add(new[] { a, b, c, d });
		Stage.EventPornoPointsChanged += changed;
		try
		{
			StageBuilder.SendShipIn();
			// Drops the changes raised while the ship was sent in, so only this test's changes
			// count.
			changes.Clear();

			// a kill is pending until its wave is destroyed
			coStage.AddPornoPoints(1);
			Assert.Empty(changes);
			// The pending point does not multiply yet: 10 points give 10.
			coStage.AddPoints(10);
			Assert.Equal(10, coStage.Points);

			coStage.AddPornoPoints(1);
			coStage.UsePornoPoints();
			Assert.Equal(new[] { 2, 2, 4, 1 }, changes[changes.Count - 1]);
			Assert.Equal("x2", coStage.getPornoName(1));

			// points are multiplied by the level
			coStage.AddPoints(10);
			// 10 more at x2: 10 + 20 = 30.
			Assert.Equal(30, coStage.Points);

			// top level: the bar stays full
			coStage.AddPornoPoints(5);
			coStage.UsePornoPoints();
			Assert.Equal(new[] { 2, 4, 4, 2 }, changes[changes.Count - 1]);

			// an escaping unit loses the chain; pending points too
			coStage.AddPornoPoints(3);
			coStage.ResetPornoPoints(true);
			Assert.Equal(new[] { 0, 0, 2, 0 }, changes[changes.Count - 1]);
			// After the reset nothing is pending, so using the points changes no level: 10 more
			// give 10.
			coStage.UsePornoPoints();
			coStage.AddPoints(10);
			Assert.Equal(40, coStage.Points);

			// the difficulty's score multiplier (raised at each lap of an endless stage) counts too
			GameSettings.SelectedDifficulty = EGameDifficulty.Default;
			new GameObject("GlobalGameData").AddComponent<GlobalGameData>().difficultyNormal = new DifficultyLevel { scoreMultiplier = 1.5f };
			coStage.AddPoints(10);
			// 10 × 1.5 = 15, so 40 + 15 = 55.
			Assert.Equal(55, coStage.Points);
		}
		finally
		{
			Stage.EventPornoPointsChanged -= changed;
		}
	}

	/// <summary>
	/// The summary's totals are counted when the ship is sent in. An enemy with ignoreStats is left
	/// out of the units but still scores.
	/// </summary>
	[Fact]
	public void TheSummaryReadsTheStagesTotalsAndWhatWasDestroyed()
	{
		Stage coStage = Levels.BuildStage();
		Enemy coTower = StageBuilder.MakeEnemy<Enemy>(5.0f, 100);
		coTower.stars = 3;
		Enemy coBossPart = StageBuilder.MakeEnemy<Enemy>(5.0f, 100);
		coBossPart.ignoreStats = true;
		Wave coWave = Levels.BuildWave(4, 500);
		GameObject goPrefab = new GameObject("UnitPrefab");
		// Inactive, so the prefab itself never counts as a unit.
		goPrefab.SetActive(false);
		goPrefab.AddComponent<Enemy>().stars = 2;
		coWave.EnemyPrefab = goPrefab;
		coWave.gameObject.SetActive(true);
		Wave coBossWave = Levels.BuildWave(1, 0);
		coBossWave.EnemyPrefab = Levels.BuildBoss(Levels.Inactive("Prefabs", null).transform).gameObject;
		coBossWave.gameObject.SetActive(true);

		StageBuilder.SendShipIn();
		// These 10 complete the stars total: 8 from the wave, 24 from the boss, 3 from the tower
		// and 10 make 45.
		coStage.AddExtraStageStars(10);

		Assert.Equal(6, coStage._Stats_UnitsTotal);			// the waves' 4 + 1 and the tower (the prefabs are no units)
		Assert.Equal(4 * 2 + (20 + 16 / 4) + 3 + 10, coStage._Stats_StarsTotal);	// the boss also drops a quarter of its health in stars as it is hit

		coTower.TakeDamage(5.0f);
		coBossPart.TakeDamage(5.0f);
		// Only the tower counts as destroyed; the boss part, with ignoreStats, does not.
		Assert.Equal(1, coStage._Stats_UnitsDestroyed);
		// Both still score: 100 + 100.
		Assert.Equal(200, coStage.Points);
	}
}
