using System.IO;
using UnityEngine;
using Xunit;

// Options (J04) and saving the settings and the progress (J07): GameSettings, SaveGame and
// PlayerPrefsWrapper over the engine's PlayerPrefs, which live in a file.
public class SettingsTests
{
	public SettingsTests()
	{
		Engine.Reset();
		Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "g4-settings-tests-" + System.Guid.NewGuid().ToString("N"));
		GameInput.IsActive = true;
		GameSettings.MouseEnabled = true;
	}

	[Fact]
	public void J04_ControlTypeFollowsTheMouseOptionAndTheDeviceInUse()
	{
		new GameObject("GameInput").AddComponent<GameInput>();
		Engine.Step(0.02f);

		int nChanges = 0;
		System.Action<GameSettings.EControlType> evChanged = (eType) => ++nChanges;
		GameSettings.EventControlTypeChanged += evChanged;

		try
		{
			// A click with the mouse steers the ship with the mouse.
			Engine.SetMouseButton(0, true);
			Engine.Step(0.02f);
			Engine.SetMouseButton(0, false);
			Engine.Step(0.02f);
			Assert.Equal(GameSettings.EControlType.TOUCH, GameSettings.ControlType);

			// A key of the keyboard gamepad hands it to the gamepad.
			Engine.SetKey(KeyCode.Space, true);
			Engine.Step(0.02f);
			Engine.SetKey(KeyCode.Space, false);
			Engine.Step(0.02f);
			Assert.Equal(GameSettings.EControlType.JOYSTICK, GameSettings.ControlType);

			// Mouse switched off in the options: clicks no longer take the ship.
			GameSettings.MouseEnabled = false;
			Engine.SetMouseButton(0, true);
			Engine.Step(0.02f);
			Engine.SetMouseButton(0, false);
			Engine.Step(0.02f);
			Assert.Equal(GameSettings.EControlType.JOYSTICK, GameSettings.ControlType);
			Assert.True(nChanges >= 1);
		}
		finally
		{
			GameSettings.EventControlTypeChanged -= evChanged;
			GameSettings.MouseEnabled = true;
		}
	}

	[Fact]
	public void J07_SaveConfigKeepsTheOptionsAndProgressKeysAreSecured()
	{
		GameSettings.MusicVolume = 0.25f;
		GameSettings.SfxVolume = 0.75f;
		GameSettings.SaveConfig();

		SaveGame.CurrentNumCollectedStars = 1234;

		// The engine reads the PlayerPrefs file again.
		Engine.Reset();

		Assert.Equal(0.25f, PlayerPrefs.GetFloat("MusicVolume", -1.0f));
		Assert.Equal(0.75f, PlayerPrefs.GetFloat("SfxVolume", -1.0f));
		Assert.Equal(1234, PlayerPrefsWrapper.GetIntSecure("PlayerXP", 0));
		Assert.False(PlayerPrefs.HasKey("PlayerXP"));
	}

	[Fact]
	public void VolumesAreClampedAndRaiseTheirEventOnlyWhenTheyChange()
	{
		GameSettings.MusicVolume = 0.5f;
		float fHeard = -1.0f;
		int nEvents = 0;
		System.Action<float> evMusic = (fVolume) => { fHeard = fVolume; ++nEvents; };
		GameSettings.EventMusicMaxVolumeChanged += evMusic;

		try
		{
			GameSettings.MusicVolume = 2.0f;
			Assert.Equal(1.0f, GameSettings.MusicVolume);
			Assert.Equal(1.0f, fHeard);

			GameSettings.MusicVolume = 1.0f;
			Assert.Equal(1, nEvents);

			GameSettings.MusicVolume = -1.0f;
			Assert.Equal(0.0f, fHeard);
		}
		finally
		{
			GameSettings.EventMusicMaxVolumeChanged -= evMusic;
			GameSettings.MusicVolume = 1.0f;
		}
	}

	[Fact]
	public void StageNamesAndKeysFollowTheSelectedStageType()
	{
		GameSettings.SelectedStage = 3;
		GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
		Assert.Equal("Stage_3", GameSettings.SelectedStageName);
		Assert.Equal("Stage_3", GameSettings.SelectedStageFileName);
		Assert.Equal("S3", GameSettings.ShortSelectedStageName);
		Assert.True(GameSettings.IsSelectedNormalStage);

		GameSettings.SelectedStageType = GameSettings.EStageType.TOURNAMENT;
		Assert.Equal("Stage_3", GameSettings.SelectedStageFileName);
		Assert.Equal("StageT", GameSettings.GetStageStatusPrefix(GameSettings.SelectedStageType));
		Assert.True(GameSettings.IsSelectedTournamentStage);

		GameSettings.SelectedStageType = GameSettings.EStageType.BONUS;
		Assert.Equal("StageB_3", GameSettings.SelectedStageFileName);
		Assert.Equal("StageB", GameSettings.GetStageStatusPrefix(GameSettings.EStageType.BONUS));

		GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
		GameSettings.SelectedStage = 1;
	}

	[Fact]
	public void NightmareOpensWhenTheLastStageIsCompleted()
	{
		Assert.False(GameSettings.NightmareUnlocked);

		PlayerPrefsWrapper.SetInt("Stage" + GlobalGameData.TOTAL_NUM_STAGES + "Status", (int)StageDataConsole.EStageStatus.UNLOCKED);
		Assert.False(GameSettings.NightmareUnlocked);

		PlayerPrefsWrapper.SetInt("Stage" + GlobalGameData.TOTAL_NUM_STAGES + "Status", (int)StageDataConsole.EStageStatus.COMPLETED);
		Assert.True(GameSettings.NightmareUnlocked);
	}
}
