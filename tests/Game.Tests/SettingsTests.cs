using System.IO;
using UnityEngine;
using Xunit;

// Options (J04) and saving the settings and the progress (J07): GameSettings, SaveGame and
// PlayerPrefsWrapper over the engine's PlayerPrefs, which live in a file.
public class SettingsTests
{
	public SettingsTests()
	{
		TestRun.Reset();
		// A new folder for each test, so its PlayerPrefs file starts empty and no test reads
		// another's settings.
		Engine.PersistentDataPath = Path.Combine(TestRun.Folder, "g4-settings-tests-" + System.Guid.NewGuid().ToString("N"));
	}

	// J04: the options dialog as the start's main menu opens it (left twice from Start, Enter), on a fresh save: the
	// keyboard (gamepad 1) moves along the options and lowers each one step: the cloud and the mouse go off, the next of
	// the screen's modes is kept on "yes" (right of "no"), then the quality, the language, the sfx and the music; the
	// credits roll. Nothing throws, and the options are kept for the next start.
	[Fact]
	public void J04_EachOptionIsLoweredOnTheOptionsDialogWithTheGamePadAndKept()
	{
		int nWidth = ScreenManager.Width, nHeight = ScreenManager.Height;
		try
		{
			DialogOptionsConsole coOptions = null;
			int nQuality = 0;
			string strOut = TestRun.Start(() =>
			{
				ConsoleDialogBuilder.PushAxis("<Keyboard> Horizontal", -1.0f);
				ConsoleDialogBuilder.PushAxis("<Keyboard> Horizontal", -1.0f);
				ConsoleDialogBuilder.PressKey(KeyCode.Return);
				Engine.Run(3.0f);
				coOptions = (DialogOptionsConsole)DialogManager.singleton.GetDialog("DialogOptions");
				Assert.True(coOptions.Visible);
				Assert.True(IDCloudWrapper.CloudEnabled);
				Assert.Equal(Screen.resolutions.Length, coOptions._BtnResolutions._ItemSlider._Items.Length);
				nQuality = QualitySettings.GetQualityLevel();

				// Each option's list fades in (half a second) before it takes a step.
				for (int a = 0; a < 7; ++a)
				{
					ConsoleDialogBuilder.PushAxis("<Keyboard> Vertical", -1.0f);
					// The screen's modes take Enter, right from "no" to "yes", and Enter, so the
					// next mode is kept.
					if (coOptions._Components[a] == coOptions._BtnResolutions)
					{
						ConsoleDialogBuilder.PressKey(KeyCode.Return);
						ConsoleDialogBuilder.PushAxis("<Keyboard> Horizontal", 1.0f);
						ConsoleDialogBuilder.PressKey(KeyCode.Return);
					}
					ConsoleDialogBuilder.PushAxis("<Keyboard> Horizontal", 1.0f);
					Engine.Run(0.5f);
				}
				Engine.Run(2.0f);
			});

			// The credits roll into 2..3 during the last two seconds.
			Assert.InRange(((BtnSelectOptionCredits)coOptions._Components[7])._CreditsSctroller._Scroll.transform.localPosition.y, 2.0f, 3.0f);
			Assert.False(IDCloudWrapper.CloudEnabled);
			Assert.False(GameSettings.MouseEnabled);
			Assert.Equal(1024, Screen.width);
			Assert.Equal(nQuality + 1, QualitySettings.GetQualityLevel());
			Assert.Equal(LocalizationManager.ELanguageID.RUSSIAN, LocalizationManager.singleton.SelectedLanguage);
			Assert.Equal(0.9f, GameSettings.SfxVolume, 3);
			Assert.Equal(0.9f, GameSettings.MusicVolume, 3);
			Assert.DoesNotContain("Exception", strOut);

			// Reset reads the PlayerPrefs file again, so what follows is what was saved, not what
			// is in memory.
			TestRun.Reset();
			Assert.Equal(0, PlayerPrefs.GetInt("iCloudEnabled", -1));
			Assert.Equal(0, PlayerPrefsWrapper.GetInt("MouseEnabled", -1));
			Assert.Equal(1024, PlayerPrefs.GetInt("Screenmanager Resolution Width", -1));
			Assert.Equal(nQuality + 1, PlayerPrefs.GetInt("UnityGraphicsQuality", -1));
			Assert.Equal((int)LocalizationManager.ELanguageID.RUSSIAN, PlayerPrefsWrapper.GetInt("SelectedLanguage", -1));
			Assert.Equal(0.9f, PlayerPrefs.GetFloat("SfxVolume", -1.0f), 3);
			Assert.Equal(0.9f, PlayerPrefs.GetFloat("MusicVolume", -1.0f), 3);
		}
		finally
		{
			// These settings and the resolution are shared by every test, so they go back for the
			// tests after this one.
			GameSettings.MusicVolume = GameSettings.SfxVolume = 1.0f;
			GameSettings.MouseEnabled = true;
			ScreenManager.SetResolution(nWidth, nHeight);
		}
	}

	// J07
	[Fact]
	public void J07_SaveConfigKeepsTheOptionsAndProgressKeysAreSecured()
	{
		GameSettings.MusicVolume = 0.25f;
		GameSettings.SfxVolume = 0.75f;
		GameSettings.SaveConfig();

		SaveGame.CurrentNumCollectedStars = 1234;

		// The engine reads the PlayerPrefs file again.
		TestRun.Reset();

		Assert.Equal(0.25f, PlayerPrefs.GetFloat("MusicVolume", -1.0f));
		Assert.Equal(0.75f, PlayerPrefs.GetFloat("SfxVolume", -1.0f));
		Assert.Equal(1234, PlayerPrefsWrapper.GetIntSecure("PlayerXP", 0));
		// The secured key is stored under another name; the plain "PlayerXP" is not written.
		Assert.False(PlayerPrefs.HasKey("PlayerXP"));
	}

	// Resetting the progress from the options asks first: "no" keeps everything; "yes" clears the stars, stages and
	// cards, and keeps the language and the options.
	[Fact]
	public void ResetProgressClearsTheProgressOnlyOnYesAndKeepsTheLanguageAndOptions()
	{
		SaveGame.ResetSave();
		GameSettings.MusicVolume = 0.3f;
		PlayerPrefs.SetInt("SelectedLanguage", (int)LocalizationManager.ELanguageID.RUSSIAN);
		new GameObject("Localization").AddComponent<LocalizationManager>();
		SaveGame.CurrentNumCollectedStars = 500;
		PlayerPrefsWrapper.SetInt("Stage2Status", (int)StageDataConsole.EStageStatus.COMPLETED);
		PlayerPrefsWrapper.SetIntSecure("CCard5", 1);
		CardsManager coCards = Levels.BuildCardsManager();
		new GameObject("AchievementsManager").AddComponent<AchievementsManager>();
		new GameObject("UpgradeManager").AddComponent<UpgradeManager>();
		new GameObject("IDCloudManager").AddComponent<IDCloudManager>();
		DialogManager coManager = ConsoleDialogBuilder.MakeManager();
		coManager.AddDialog(Levels.BuildOptionsDialog(null));
		// One step, so the managers and the dialog have started before the dialog is shown.
		Engine.Step(0.02f);

		try
		{
			coManager.ShowDialog("DialogOptions");

			// From the cloud option, eight to the right is the reset; its question stands on "no".
			for (int a = 0; a < 8; ++a)
			{
				ConsoleDialogBuilder.PushAxis("<Keyboard> Horizontal", 1.0f);
			}
			ConsoleDialogBuilder.PressKey(KeyCode.Return);
			// The first Enter asks the question; the second answers it on "no".
			ConsoleDialogBuilder.PressKey(KeyCode.Return);
			Assert.Equal(500, SaveGame.CurrentNumCollectedStars);
			Assert.True(coCards.HasCollectedAnyCard);

			// Again, over to "yes".
			ConsoleDialogBuilder.PressKey(KeyCode.Return);
			ConsoleDialogBuilder.PushAxis("<Keyboard> Horizontal", 1.0f);
			ConsoleDialogBuilder.PressKey(KeyCode.Return);
			Assert.Equal(0, SaveGame.CurrentNumCollectedStars);
			Assert.False(coCards.HasCollectedAnyCard);
			Assert.Equal(0, PlayerPrefsWrapper.GetInt("Stage2Status", 0));
			// The secured keys go too, so PlayerXP reads as its default.
			Assert.Equal(-1, PlayerPrefsWrapper.GetIntSecure("PlayerXP", -1));

			TestRun.Reset();
			Assert.Equal((int)LocalizationManager.ELanguageID.RUSSIAN, PlayerPrefs.GetInt("SelectedLanguage", -1));
			Assert.Equal(0.3f, PlayerPrefs.GetFloat("MusicVolume", -1.0f), 3);
			Assert.Equal((int)StageDataConsole.EStageStatus.UNLOCKED, PlayerPrefs.GetInt("Stage1Status", 0));
		}
		finally
		{
			GameSettings.MusicVolume = 1.0f;
		}
	}

	// A secured key reads as its default when its stored value was tampered with (not hex, or not a number) or when
	// it was written in the clear under its plain name.
	[Fact]
	public void ATamperedSecuredKeyFallsBackToItsDefault()
	{
		PlayerPrefsWrapper.SetIntSecure("PlayerXP", 1234);
		PlayerPrefs.SetString(PlayerPrefsWrapper.Encrypt("PlayerXP"), "zz-zz");
		Assert.Equal(7, PlayerPrefsWrapper.GetIntSecure("PlayerXP", 7));

		PlayerPrefs.SetString(PlayerPrefsWrapper.Encrypt("PlayerXP"), PlayerPrefsWrapper.Encrypt("lots"));
		Assert.Equal(7, PlayerPrefsWrapper.GetIntSecure("PlayerXP", 7));

		PlayerPrefsWrapper.SetFloatSecure("Stats_TotalGameTime", 12.5f);
		PlayerPrefs.SetString(PlayerPrefsWrapper.Encrypt("Stats_TotalGameTime"), "4");
		Assert.Equal(3.0f, PlayerPrefsWrapper.GetFloatSecure("Stats_TotalGameTime", 3.0f));

		PlayerPrefsWrapper.DeleteKeySecure("PlayerXP");
		// A value written under the plain name is not read; only the secured name counts.
		PlayerPrefs.SetInt("PlayerXP", 99999);
		Assert.Equal(0, PlayerPrefsWrapper.GetIntSecure("PlayerXP", 0));
	}
}

// The console menus' dialogs as a level lays them out (the start's own pieces from Levels): the GUI camera and
// the dialog manager over it, the game's input, and the keys. Shared by the options and the pause menu tests.
public static class ConsoleDialogBuilder
{
	public static DialogManager MakeManager()
	{
		DialogManager coManager = Levels.BuildDialogManager();
		new GameObject("GameInput").AddComponent<GameInput>();
		GameInput.IsActive = true;
		// Input active and not locked, so the key presses reach the dialogs.
		GameInput.LockDialogManagerInput = false;
		return coManager;
	}

	// A key of the keyboard (gamepad 1) pressed for a frame and released.
	public static void PressKey(KeyCode eKey)
	{
		Engine.SetKey(eKey, true);
		Engine.Step(0.02f);
		// Released only after a step, so the press is seen for exactly one frame.
		Engine.SetKey(eKey, false);
		Engine.Step(0.02f);
	}

	// An axis of the keyboard pushed for a frame: a DPad button.
	public static void PushAxis(string strAxis, float fValue)
	{
		Engine.SetAxis(strAxis, fValue);
		Engine.Step(0.02f);
		// Back to 0 on the next step, so the push counts as one move, not a held direction.
		Engine.SetAxis(strAxis, 0.0f);
		Engine.Step(0.02f);
	}
}
