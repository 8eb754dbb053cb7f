/*
 * These tests drive the music managers and a stage sound through fades and volume changes.
 * GameSettings volumes are static and are read by these components, so each test starts them at
 * full.
 */
using System.IO;
using UnityEngine;
using Xunit;

// Sound and music with the volume settings (J06).
public class MusicTests
{
	public MusicTests()
	{
		TestRun.Reset();
		// A new GUID folder per test instance keeps saved settings from passing between tests.
		Engine.PersistentDataPath = Path.Combine(TestRun.Folder, "g4-music-tests-" + System.Guid.NewGuid().ToString("N"));
		GameSettings.MusicVolume = 1.0f;
		GameSettings.SfxVolume = 1.0f;
	}

	// J06
	[Fact]
	public void J06_StageMusicFadesInAtTheMusicVolumeAndFollowsIt()
	{
		MusicManager coManager = Levels.BuildMusicManager();
		AudioClip coMusic = coManager._Music;
		AudioSource coAudio = coManager.audio;

		Engine.Step(0.02f);
		Assert.True(coAudio.isPlaying);
		Assert.Same(coMusic, coAudio.clip);
		Assert.True(coAudio.volume < 0.1f);

		Engine.Run(1.2f, 0.1f);
		// At music volume 1 the stage music settles at 0.8, so the source's volume is 0.8 times
		// MusicVolume.
		Assert.Equal(0.8f, coAudio.volume, 3);

		GameSettings.MusicVolume = 0.5f;
		// Changing the setting alone, with no engine step, moves the playing source at once: 0.8 ×
		// 0.5 = 0.4.
		Assert.Equal(0.4f, coAudio.volume, 3);

		coManager.FadeOut(1.0f);
		Engine.Run(1.2f, 0.1f);
		Assert.Equal(0.0f, coAudio.volume, 3);
		Assert.False(coAudio.isPlaying);
	}

	[Fact]
	public void BossThemeComesAtOnceOrAfterTheMusicHasFadedOut()
	{
		MusicManager coManager = Levels.BuildMusicManager();
		AudioClip coMusic = coManager._Music;
		AudioClip coBoss = coManager._BossTheme;
		AudioSource coAudio = coManager.audio;
		Engine.Run(1.2f, 0.1f);

		coManager.TurnOnBossTheme(1.0f);
		// With a 1 s fade time, the stage clip still plays at 0.5 s. By 1.2 s the boss theme has
		// replaced it.
		Engine.Run(0.5f, 0.1f);
		Assert.Same(coMusic, coAudio.clip);

		Engine.Run(0.7f, 0.1f);
		Assert.Same(coBoss, coAudio.clip);
		Assert.True(coAudio.isPlaying);

		coManager.FadeIn(coMusic);
		// A zero fade switches to the boss theme at once, even during a fade-in, and at the full
		// 0.8.
		coManager.TurnOnBossTheme(0.0f);
		Assert.Same(coBoss, coAudio.clip);
		Assert.Equal(0.8f, coAudio.volume, 3);
	}

	[Fact]
	public void MainMenuSongFadesOutAndBackIn()
	{
		GameObject goMusic = new GameObject("MainMenuMusicManager");
		goMusic.SetActive(false);
		goMusic.AddComponent<AudioSource>();
		MainMenuMusicManager coManager = goMusic.AddComponent<MainMenuMusicManager>();
		MusicData coSong = new MusicData();
		coSong._Clip = new AudioClip();
		coSong._Volume = 0.5f;
		coManager._Songs = new MusicData[] { coSong };
		coManager._FadeTime = 0.5f;
		goMusic.SetActive(true);
		AudioSource coAudio = goMusic.audio;

		coManager.FadeIn(coManager._Songs[0]);
		Engine.Run(0.6f, 0.1f);
		Assert.True(coAudio.isPlaying);
		// The song's own _Volume of 0.5 is the level it reaches at music volume 1.
		Assert.Equal(0.5f, coAudio.volume, 3);

		coManager.FadeOut();
		Engine.Run(0.6f, 0.1f);
		Assert.Equal(0.0f, coAudio.volume, 3);
		Assert.False(coAudio.isPlaying);

		// With no argument, FadeIn plays a song from _Songs again. Here that list holds only one.
		coManager.FadeIn();
		Engine.Run(0.6f, 0.1f);
		Assert.True(coAudio.isPlaying);
		Assert.Same(coSong._Clip, coAudio.clip);
		Assert.Equal(0.5f, coAudio.volume, 3);
	}

	[Fact]
	public void StageSoundsFollowTheSfxVolume()
	{
		GameObject goSound = new GameObject("Sound");
		goSound.SetActive(false);
		AudioSource coAudio = goSound.AddComponent<AudioSource>();
		coAudio.volume = 0.6f;
		goSound.AddComponent<SfxStage>();
		goSound.SetActive(true);

		GameSettings.SfxVolume = 0.5f;
		// The source's own 0.6, set before SfxStage was added, is scaled by SfxVolume: 0.6 × 0.5 =
		// 0.3.
		Assert.Equal(0.3f, coAudio.volume, 3);
		GameSettings.SfxVolume = 1.0f;
	}
}
