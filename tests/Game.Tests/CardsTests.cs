using System.Collections.Generic;
using UnityEngine;
using Xunit;

// J10: a card is won on a stage, collected, shown and counted; a collected card applies its bonus: the card that
// lowers prices makes the hangar cheaper.
public class CardsTests : System.IDisposable
{
	public CardsTests()
	{
		TestRun.Reset();
		SaveGame.ResetSave();
		GameSettings.SelectedStage = 1;
	}

	// A stage started on the difficulty dialog leaves the fade screen waiting, on a static event, to load the stage, or
	// for the game's input to press its Next: the fade ends here, or Next is pressed, so the wait does not outlive the test.
	public void Dispose()
	{
		if (!TSingleton<FadeScreen>.IsSingletonCreated)
		{
			return;
		}
		if (TSingleton<FadeScreen>.singleton._ButtonNext.Visible)
		{
			// Next is pressed through the game's input, so a GameInput has to exist for the key to
			// reach it.
			new GameObject("GameInput").AddComponent<GameInput>();
			ConsoleDialogBuilder.PressKey(KeyCode.Return);
		}
		else
		{
			TSingleton<FadeScreen>.singleton._DialogInOut._EvEndShowing();
		}
	}

	// J10
	[Fact]
	public void CollectedLowerPriceCardsMakeTheHangarCheaper()
	{
		HangarTests.MakeCardsManager(2);
		ShopSlot coSlot = HangarTests.MakeSlot("Missile", 100, 200);

		// Both prices are 20% lower with the cards of MakeCardsManager(2): 100 gives 80 and 200
		// gives 160.
		Assert.Equal(80, coSlot.GetUpgradePrice(-1));
		Assert.Equal(160, coSlot.GetUpgradePrice(0));
		// 80 is enough once the discount applies, though it is less than the listed 100.
		Assert.True(coSlot.CanBuyUpgrade(80, -1));
	}

	// A collected fire-rate card starts the ship's guns at their first fire-rate upgrade.
	[Fact]
	public void ACollectedFireRateCardStartsTheShipsGunsAtTheirFirstUpgrade()
	{
		PlayerPrefsWrapper.SetIntSecure("CCard10", 1);
		Levels.BuildStage();
		Player coShip = Levels.BuildShip<Player>(Levels.BuildGameCamera(), Levels.BuildBulletPrefab(), 1.0f);
		StageBuilder.SendShipIn();
		Assert.Equal(1, coShip.GetSingleShotFireRate());
	}

	// The card to win is drawn when a stage starts, once stage 1 is completed, one roll a stage: only a card of that
	// stage with a chance on its difficulty and not at its maximum; the last card (CCard24) only once all the
	// others are at theirs.
	[Fact]
	public void ARandomCardIsDrawnOnlyFromTheStagesCardsNotAtTheirMaximum()
	{
		// CCard1 has no chance on Default, CCard4 is not on stage 1, CCard3 and CCard5..23 are at their maximum:
		// CCard2 is the one to win, CCard24 waits for the others.
		CardsManager coManager = Levels.BuildCardsManager();
		foreach (TCard coCard in coManager._AllCards)
		{
			// One entry, index 0: only stage 1, the selected stage, has the card.
			coCard._AvailableAtStage = new bool[] { coCard._CardID != "CCard4" };
			coCard._ProbNormal = (coCard._CardID != "CCard1") ? 1.0f : 0.0f;
		}
		PlayerPrefsWrapper.SetIntSecure("CCard3", 2);
		for (int i = 5; i <= 23; i++)
		{
			PlayerPrefsWrapper.SetIntSecure("CCard" + i, 2);
		}
		DialogSelectDifficultyConsole coDialog = MakeDifficultyDialog();

		// Stage 1 is not completed yet.
		coDialog.EvGamePadButtonPressed(GamePad.EGamePadButton.ButtonEnter, 0);
		Assert.False(coManager.CreateRandomCard(EGameDifficulty.Default));

		PlayerPrefsWrapper.SetInt("Stage1Status", (int)StageDataConsole.EStageStatus.COMPLETED);
		coDialog.EvGamePadButtonPressed(GamePad.EGamePadButton.ButtonEnter, 0);
		coManager._AllCards[1]._ProbNormal = -1.0f;		// the stage's roll fails: no second roll
		Assert.False(coManager.CreateRandomCard(EGameDifficulty.Default));
		coManager._AllCards[1]._ProbNormal = 1.0f;
		// A chance raised back to 1 after the failed roll still gives nothing: the stage start
		// rolled once.
		Assert.False(coManager.CreateRandomCard(EGameDifficulty.Default));

		// A new stage start rolls again; its card can be created once, not a second time.
		coDialog.EvGamePadButtonPressed(GamePad.EGamePadButton.ButtonEnter, 0);
		Assert.True(coManager.CreateRandomCard(EGameDifficulty.Default));
		Assert.False(coManager.CreateRandomCard(EGameDifficulty.Default));
		Assert.Equal("CCard2", coManager.GetRandomCard(EGameDifficulty.Default)._CardID);

		// CCard1 to CCard4 at their maximum too: every card up to CCard23 is full, so the last one
		// is drawn.
		for (int i = 1; i <= 4; i++)
		{
			PlayerPrefsWrapper.SetIntSecure("CCard" + i, 2);
		}
		coDialog.EvGamePadButtonPressed(GamePad.EGamePadButton.ButtonEnter, 0);
		Assert.Equal("CCard24", coManager.GetRandomCard(EGameDifficulty.Default)._CardID);
	}

	// J10: once stage 1 is completed, starting a stage draws its card; the first unit the ship destroys drops it
	// (one card a stage: the next kill drops none), the ship collects it, and when the stage is completed the card
	// is shown, counted and saved.
	[Fact]
	public void AWonCardDropsFromAKilledUnitIsCollectedAndCountedWhenTheStageIsCompleted()
	{
		GameSettings.SelectedStage = 1;
		GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
		PlayerPrefsWrapper.SetInt("Stage1Status", (int)StageDataConsole.EStageStatus.COMPLETED);
		CardsManager coManager = MakeCardsManagerShowingCards();
		Stage coStage = Levels.BuildStage();
		coStage._EnableWeapons = false;
		GameCamera coCamera = Levels.BuildGameCamera();
		Levels.BuildBonusManager();
		Player coShip = Levels.BuildShip<Player>(coCamera, Levels.BuildBulletPrefab(), 1.0f);
		MakeDifficultyDialog().EvGamePadButtonPressed(GamePad.EGamePadButton.ButtonEnter, 0);
		// The mouse steers the ship (see TestRun.Reset); this holds it low on the screen.
		Engine.SetMousePosition(new Vector3(Screen.width * 0.5f, Screen.height * 0.2f, 0.0f));
		StageBuilder.SendShipIn();
		Engine.Run(3.0f, 0.05f);

		List<string> collected = new List<string>();
		System.Action<CardsManager.CardData> onCollected = c => collected.Add(c._Card._CardID);
		// A static event: removed in finally so later tests do not fill this list.
		CardsManager.EventCollectedCard += onCollected;
		try
		{
			// the unit is destroyed over the ship: its card drops there and the ship takes it
			Enemy coEnemy = StageBuilder.MakeEnemy<Enemy>(1.0f, 0);
			coEnemy.transform.position = coShip.Position;
			coEnemy.TakeDamage(1.0f);
			// One card dropped, at the ship, which takes it within half a second.
			Assert.Single(Object.FindObjectsOfType<BonusCard>());
			Engine.Run(0.5f, 0.05f);
			Assert.Empty(Object.FindObjectsOfType<BonusCard>());
			Assert.True(coManager.IsCardCollected);

			// the boss ahead (its tower, then its body) drops no second card; its end completes the stage and shows the card
			Boss coBoss = (Boss)Object.Instantiate(Levels.BuildBoss(Levels.Inactive("Prefabs", null).transform), coShip.Position + Vector3.forward * 5.0f, Quaternion.identity);
			Engine.Step(0.05f);
			coBoss.towerSlots[0].pivot.GetComponent<Enemy>().TakeDamage(10.0f);
			coBoss.TakeDamage(100.0f);
			Assert.Empty(Object.FindObjectsOfType<BonusCard>());
			// Collected but not saved before the stage is completed.
			Assert.Equal(0, PlayerPrefsWrapper.GetIntSecure("CCard2", 0));
			Engine.Run(2.0f, 0.05f);
			Assert.Equal(new[] { "CCard2" }, collected);
			Assert.Equal(1, coManager.GetNumCollectedCards("CCard2"));
			Assert.Equal(1, PlayerPrefsWrapper.GetIntSecure("CCard2", 0));
			// The card shown is number 2, written in two digits; the count it was given is 1.
			Assert.Equal("02", Object.FindObjectOfType<CollectedCardRotator>()._Number.text);
		}
		finally
		{
			CardsManager.EventCollectedCard -= onCollected;
		}
	}

	// The start's cards manager, CCard2 to win on stage 1 (certain on Default), with the GUI camera and the texts that
	// showing a card uses.
	private static CardsManager MakeCardsManagerShowingCards()
	{
		new GameObject("Localization").AddComponent<LocalizationManager>();
		Levels.BuildGUICamera();

		CardsManager coManager = Levels.BuildCardsManager();
		for (int i = 0; i < coManager._AllCards.Length; i++)
		{
			// Index 1 is CCard2: the only card on stage 1.
			coManager._AllCards[i]._AvailableAtStage = new bool[] { i == 1 };
			coManager._AllCards[i]._ProbNormal = 1.0f;
		}
		return coManager;
	}

	// Stage 1's difficulty dialog, its "Default" in focus (Enter starts the stage), the missions and multipliers it shows
	// and the fade screen that loads it.
	private static DialogSelectDifficultyConsole MakeDifficultyDialog()
	{
		StageTests.MakeFadeScreen();
		Levels.BuildMissionsManager();
		Levels.BuildGlobalGameData();
		DialogSelectDifficultyConsole coDialog = Levels.BuildDifficultyDialog(null);
		coDialog.Visible = true;
		return coDialog;
	}
}
