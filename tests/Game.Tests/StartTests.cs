using System.IO;
using UnityEngine;
using Xunit;

// The start (J01), the main menu (J03) and screenshots (J30), on the levels that the example builds.
public class StartTests
{
	private string m_strDataPath;

	public StartTests()
	{
		Engine.Reset();
		m_strDataPath = Path.Combine(TestRun.Folder, "start-tests-" + System.Guid.NewGuid().ToString("N"));
		Engine.PersistentDataPath = m_strDataPath;
		Engine.RegisterLevel("Start", Levels.BuildStart);
		Engine.RegisterLevel("MainMenu", Levels.BuildMainMenu);
	}

	// J01: the splash loads the main menu once the intro was played, else the intro stage.
	[Theory]
	[InlineData(true, "MainMenu")]
	[InlineData(false, "Stage_0")]
	public void J01_SplashLoadsTheNextLevel(bool bIntroPlayed, string strLevel)
	{
		SaveGame.IsIntroPlayed = bIntroPlayed;
		Engine.RegisterLevel("Stage_0", () => { });

		Levels.BuildStart();
		Engine.Run(5.0f);

		Assert.Equal(strLevel, Application.loadedLevelName);
	}

	// J03: the main menu is shown; a click on its start button fades to the stage selector.
	[Fact]
	public void J03_MainMenuStartButtonLoadsTheStageSelector()
	{
		SaveGame.IsIntroPlayed = true;
		Engine.RegisterLevel("StageSelector", () => { });
		Levels.BuildStart();
		Engine.Run(8.0f);

		DialogManager coManager = DialogManager.singleton;
		TDialog coMenu = coManager.GetDialog("DialogMainMenu");
		Assert.True(coMenu.Visible);

		Vector3 vButton = coMenu.GetDialogComponent("Btn_MainMenu_Start").transform.position;
		Engine.SetMousePosition(coManager._Camera.WorldToScreenPoint(vButton));
		Engine.SetMouseButton(0, true);
		Engine.Step(1.0f / 60.0f);
		Engine.SetMouseButton(0, false);
		Engine.Run(3.0f);

		Assert.Equal("StageSelector", Application.loadedLevelName);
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
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, vFile[0..4]);

		Engine.SetKey(KeyCode.F12, false);
		Engine.Step(1.0f / 60.0f);
		Engine.SetKey(KeyCode.F12, true);
		Engine.Step(1.0f / 60.0f);
		Assert.True(File.Exists(coMaker._PathBase + "1.png"));
	}
}
