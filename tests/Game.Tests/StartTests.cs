using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The start (J01), the main menu (J03) and screenshots (J30), on the levels that the example builds.
public class StartTests
{
	private string m_strDataPath;

	public StartTests()
	{
		TestRun.Reset();
		// A new folder for each test, so the screenshots start at number 0 and no earlier file is
		// found.
		m_strDataPath = Path.Combine(TestRun.Folder, "start-tests-" + System.Guid.NewGuid().ToString("N"));
		Engine.PersistentDataPath = m_strDataPath;
	}

	// J01: the splash loads the main menu once the intro was played, else the intro stage.
	[Theory]
	[InlineData(true, "MainMenu")]
	[InlineData(false, "Stage_0")]
	public void J01_SplashLoadsTheNextLevel(bool bIntroPlayed, string strLevel)
	{
		SaveGame.IsIntroPlayed = bIntroPlayed;
		Program.RegisterLevels();
		// An empty level, so the intro branch has a level to load without building the intro
		// stage.
		Engine.RegisterLevel("Stage_0", () => { });

		Levels.BuildStart();
		// Five seconds for the splash to move on.
		Engine.Run(5.0f);

		Assert.Equal(strLevel, Application.loadedLevelName);
	}

	// J03: a player's run of the start's levels, as the start registers them: from the main menu each of its dialogs and
	// back (the mouse, then Escape; Options, Stats and Help switch to the help camera and back), Exit's question and
	// Escape's no; Start; stage 1, its ship lost at once with no points; stage 1 again, its flight, where the mouse takes
	// the ship low in the middle and the stage scrolls up to its wave, whose five units fly in and are shot down;
	// Escape's pause menu and Escape back; then the ship is lost, and in the friends' ranking its score passes the first
	// run's. Each level and dialog is printed, and nothing throws.
	[Fact]
	public void J03_AStartRunGoesThroughTheMainMenuAndAStageBackToTheSelector()
	{
		GameSettings.SelectedStage = 1;
		PlayerPrefsWrapper.SetIntSecure("CCard3", 1);		// Cards is offered once a card is collected
		string strOut = TestRun.Start(() =>
		{
			CardsManager coCards = TSingleton<CardsManager>.singleton;
			GameObject goHelpCamera = Object.FindObjectOfType<MainMenuCamerasManager>()._HelpCamera;
			foreach (string strButton in new[] { "Options", "Leaderboard", "Cards", "Stats", "Help" })
			{
				Click(DialogManager.singleton.GetDialog("DialogMainMenu").GetDialogComponent("Btn_MainMenu_" + strButton));
				Engine.Run(3.0f);
				// Only Options, Stats and Help switch to the help camera; Escape brings it back
				// off each time.
				Assert.Equal(strButton is "Options" or "Stats" or "Help", goHelpCamera.activeSelf);
				PressKey(KeyCode.Escape, 3.0f);
				Assert.False(goHelpCamera.activeSelf);
			}
			DialogMainMenuConsole coMenu = (DialogMainMenuConsole)DialogManager.singleton.GetDialog("DialogMainMenu");
			// Escape on the main menu asks the exit question; the second Escape answers no.
			PressKey(KeyCode.Escape, 1.0f);
			Assert.True(coMenu._ButtonsMoverConfirm.Visible);
			PressKey(KeyCode.Escape, 1.0f);
			Assert.False(coMenu._ButtonsMoverConfirm.Visible);
			Click(coMenu.GetDialogComponent("Btn_MainMenu_Start"));
			Engine.Run(4.0f);
			StartStage();
			LoseShip();

			StartStage();
			// The same instance, not one made again by the new level.
			Assert.Same(coCards, TSingleton<CardsManager>.singleton);		// the start's, kept across levels
			// Screen coordinates start at the bottom left: this is the middle, a fifth of the way
			// up.
			Engine.SetMousePosition(new Vector3(Screen.width * 0.5f, Screen.height * 0.2f, 0.0f));
			Engine.SetMouseButton(0, true);
			Engine.Step(1.0f / 60.0f);
			Engine.SetMouseButton(0, false);
			// Sixteen seconds for the scroll up to the wave and for its five units to be shot
			// down.
			Engine.Run(16.0f);
			Assert.Equal(5, TSingleton<Stage>.singleton._Stats_UnitsDestroyed);
			Assert.True(Player.singleton.IsFlying);

			PressKey(KeyCode.Escape, 0.5f);
			PressKey(KeyCode.Escape, 0.5f);
			Assert.False(DialogManager.singleton.IsDialogVisible("DialogQuitGame"));
			LoseShip();
			// After the pause menu and the loss, the game runs at normal speed again.
			Assert.Equal(1.0f, Time.timeScale);
		});

		Assert.DoesNotContain("Exception", strOut);
		// Only level loads and shown dialogs are compared, in order. Cards shows DialogBestiary,
		// and DialogNews appears only on the second visit to the selector.
		Assert.Equal("Loading level: Start|Loading level: MainMenu|Dialog shown: DialogMainMenu|" +
			"Dialog shown: DialogOptions|Dialog shown: DialogMainMenu|Dialog shown: DialogLeaderboards|Dialog shown: DialogMainMenu|" +
			"Dialog shown: DialogBestiary|Dialog shown: DialogMainMenu|Dialog shown: DialogStats|Dialog shown: DialogMainMenu|" +
			"Dialog shown: DialogHelp|Dialog shown: DialogMainMenu|Loading level: StageSelector|Dialog shown: DialogSelectDifficultyConsole|" +
			"Loading level: Stage_1|Dialog shown: DialogEquipShip|Dialog shown: DialogGameOver|Dialog shown: DialogSummaryStage|" +
			"Dialog shown: DialogStageFriendsRank|Loading level: StageSelector|Dialog shown: DialogSelectDifficultyConsole|Dialog shown: DialogNews|" +
			"Loading level: Stage_1|Dialog shown: DialogEquipShip|Dialog shown: DialogQuitGame|Dialog shown: DialogGameOver|" +
			"Dialog shown: DialogSummaryStage|Dialog shown: DialogStageFriendsRank|Loading level: StageSelector",
			string.Join("|", strOut.Split('\n').Where(strLine => strLine.StartsWith("Loading level") || strLine.StartsWith("Dialog shown"))));
	}

	// Stage 1 from the stage selector: its difficulty (Enter, Enter), the fade's Next and the equip dialog's start.
	internal static void StartStage()
	{
		// Each key is followed by the game time its screen needs before the next press.
		PressKey(KeyCode.Return, 0.5f);
		PressKey(KeyCode.Return, 6.0f);
		PressKey(KeyCode.Return, 2.0f);
		PressKey(KeyCode.Return, 5.0f);
		Assert.True(Player.singleton.IsFlying);
	}

	// The ship lost: a click on the in-game panel's Next, the game over, the summary (Enter fast-forwards it, Enter
	// again), the friends' ranking and its Enter back to the stage selector.
	private static void LoseShip()
	{
		// Damage at the ship's own position, large enough to lose it in one hit.
		Player.singleton.TakeDamage(10000.0f, Player.singleton.Position);
		Engine.Run(3.0f);
		Assert.True(TSingleton<Stage>.singleton.isGameOver());
		Click(DialogManager.singleton.GetDialog("DialogGamePanel").GetDialogComponent("BtnCollect"));
		Engine.Run(1.6f);
		PressKey(KeyCode.Return, 0.1f);
		Assert.True(DialogManager.singleton.IsDialogVisible("DialogSummaryStage"));
		PressKey(KeyCode.Return, 3.0f);
		Assert.True(DialogManager.singleton.IsDialogVisible("DialogStageFriendsRank"));
		PressKey(KeyCode.Return, 4.0f);
		Assert.Equal("StageSelector", Application.loadedLevelName);
	}

	internal static void Click(Component coButton)
	{
		// The button's world position, through the dialog camera, gives the screen point to click.
		// Down and up fall in separate 60 Hz frames.
		Engine.SetMousePosition(DialogManager.singleton._Camera.WorldToScreenPoint(coButton.transform.position));
		Engine.SetMouseButton(0, true);
		Engine.Step(1.0f / 60.0f);
		Engine.SetMouseButton(0, false);
		Engine.Step(1.0f / 60.0f);
	}

	internal static void PressKey(KeyCode eKey, float fSeconds)
	{
		ConsoleDialogBuilder.PressKey(eKey);
		Engine.Run(fSeconds);
	}

	// J30: the screenshot key writes a PNG file; the next press writes the next number, never over an earlier shot.
	[Fact]
	public void J30_ScreenshotKeyWritesPng()
	{
		LargeScreenshotMaker coMaker = new GameObject("Screenshots").AddComponent<LargeScreenshotMaker>();
		coMaker._PathBase = Path.Combine(m_strDataPath, "Shot");
		coMaker._Key = KeyCode.F12;

		Engine.SetKey(KeyCode.F12, true);
		Engine.Step(1.0f / 60.0f);

		byte[] vFile = File.ReadAllBytes(coMaker._PathBase + "0.png");
		// Every PNG file starts with byte 0x89 followed by the letters PNG.
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, vFile[0..4]);

		// A frame with the key up first, so the next press is a new one.
		Engine.SetKey(KeyCode.F12, false);
		Engine.Step(1.0f / 60.0f);
		Engine.SetKey(KeyCode.F12, true);
		Engine.Step(1.0f / 60.0f);
		Assert.True(File.Exists(coMaker._PathBase + "1.png"));
	}
}
