using UnityEngine;
using Xunit;

// J09: before a stage the equip dialog (DialogEquipShip) loads the power-ups bought in the hangar on the ship for stars
// (BtnBuyPowerUp) and sends the ship in from its start button (BtnSelectEquipStart).
public class EquipShipTests
{
	public EquipShipTests()
	{
		TestRun.Reset();
		SaveGame.ResetSave();
		// Stage 1 flies with equipment; stage 5 does not.
		GameSettings.SelectedStage = 1;
	}

	// J09: the stage level's equip dialog with the laser bought in the hangar and 100 stars. On the keyboard's gamepad: right to the
	// laser (past the shield), Enter loads one for 30 stars; back left to the start button, Enter starts the stage, and
	// the ship's laser starts with the charge loaded.
	[Fact]
	public void ALaserLoadedOnTheEquipDialogForStarsGoesWithTheShipIntoTheStage()
	{
		SaveGame.UpgradeLevelLaser = 0;
		SaveGame.CurrentNumCollectedStars = 100;
		Stage coStage = Levels.BuildStage();
		Player coShip = Levels.BuildShip<Player>(Levels.BuildGameCamera(), Levels.BuildBulletPrefab(), 1.0f);
		DialogManager coManager = MakeEquipDialog();
		Engine.Step(0.02f);
		coManager.ShowDialog("DialogEquipShip");

		// The first right moves to the shield, the second to the laser, and Enter loads one laser:
		// 100 - 30 = 70 stars.
		ConsoleDialogBuilder.PushAxis("<Keyboard> Horizontal", 1.0f);
		ConsoleDialogBuilder.PushAxis("<Keyboard> Horizontal", 1.0f);
		ConsoleDialogBuilder.PressKey(KeyCode.Return);
		Assert.Equal(70, SaveGame.CurrentNumCollectedStars);
		Assert.Equal(1, SaveGame.CollectedNumLaser);
		// Loading a power-up must not start the stage.
		Assert.False(coStage.isStarted());

		ConsoleDialogBuilder.PushAxis("<Keyboard> Horizontal", -1.0f);
		ConsoleDialogBuilder.PushAxis("<Keyboard> Horizontal", -1.0f);
		ConsoleDialogBuilder.PressKey(KeyCode.Return);
		Assert.True(coStage.isStarted());
		// One loaded laser gives the ship one charge of energy.
		Assert.Equal(1.0f, ((Weapon_Laser)coShip.GetWeaponOfType(eWeaponType.Laser)).TotalEnergy);
		Assert.Equal(70, SaveGame.CurrentNumCollectedStars);

		// From the start's stage selector, with a save that holds the three power-ups and the guns at their second and
		// third levels: stage 1, its difficulty and the fade's Next; each power-up is selected (its demo shows) and
		// loaded; the ship flies with them, each gun a tenth of the way to its next level's damage for each upgrade, and
		// the pad's Y fires the laser, B a mega bomb.
		TestRun.Reset();
		SaveGame.ResetSave();
		SaveGame.CurrentNumCollectedStars = 100;
		SaveGame.UpgradeLevelEnergyShield = 0;
		SaveGame.UpgradeLevelLaser = 2;
		SaveGame.UpgradeLevelDoubleShot = 3;
		SaveGame.UpgradeLevelMissile = 2;
		SaveGame.UpgradeLevelMegaBomb = 3;
		string strOut = TestRun.Start(() =>
		{
			TSingleton<FadeScreen>.singleton.LoadLevel("StageSelector");
			Engine.Run(5.0f);
			// The waits are for the stage selector's stage, its difficulty and the fade's Next.
			foreach (float fSeconds in new[] { 0.5f, 6.0f, 2.0f })
			{
				ConsoleDialogBuilder.PressKey(KeyCode.Return);
				Engine.Run(fSeconds);
			}
			DialogEquipShip coDialog = (DialogEquipShip)DialogManager.singleton.GetDialog("DialogEquipShip");
			for (int i = 0; i < 3; i++)
			{
				ConsoleDialogBuilder.PushAxis("<Keyboard> Horizontal", 1.0f);
				Engine.Run(0.5f);
				ConsoleDialogBuilder.PressKey(KeyCode.Return);
			}
			Assert.True(coDialog._LaserDemo.gameObject.activeSelf);
			Assert.False(coDialog._BtnBuyLaser._IconLocked.activeSelf);
			Assert.NotNull(Object.FindObjectOfType<MegabombWaveDemo>());
			// The three loads together cost 100 - 10 = 90 stars.
			Assert.Equal(10, SaveGame.CurrentNumCollectedStars);
			for (int i = 0; i < 3; i++)
			{
				ConsoleDialogBuilder.PushAxis("<Keyboard> Horizontal", -1.0f);
			}
			ConsoleDialogBuilder.PressKey(KeyCode.Return);
			Engine.Run(5.0f);
			Assert.True(Player.singleton.IsFlying);
			Assert.NotNull(Object.FindObjectOfType<ShipEquipment_EnergyShield>());
			// With upgrades 2 and 3 the damages are 1.2 and 1.3, to 3 decimals.
			Assert.Equal(1.2f, Player.singleton.GetWeaponOfType(eWeaponType.Laser).GetBulletDamage(), 3);
			Assert.Equal(1.3f, Player.singleton.GetWeaponOfType(eWeaponType.DoubleShot).GetBulletDamage(), 3);

			TDialog coPanel = DialogManager.singleton.GetDialog("DialogGamePanel");
			coPanel.EvGamePadButtonPressed(GamePad.EGamePadButton.ButtonY, GameInput.DefaultGamePadID);
			coPanel.EvGamePadButtonPressed(GamePad.EGamePadButton.ButtonB, GameInput.DefaultGamePadID);
			Engine.Step(0.02f);
			Assert.NotNull(Object.FindObjectOfType<BulletLaser>());
			Assert.NotNull(Object.FindObjectOfType<BulletWave>());
			// The Y and B presses use up the one laser and the one mega bomb.
			Assert.Equal(0, SaveGame.CollectedNumLaser + SaveGame.CollectedNumMegaBomb);
		});
		Assert.DoesNotContain("Exception", strOut);
	}

	// A power-up that was not bought in the hangar is locked; one that costs more than the stars cannot be loaded,
	// nor one more than its slots.
	[Fact]
	public void APowerUpCannotBeLoadedWhenLockedTooDearOrFull()
	{
		BtnBuyPowerUp coBtn = Levels.PowerUp("Btn_Laser", null);

		// A power-up not bought in the hangar is locked even with 100 stars.
		coBtn.Init(false, 0, 100);
		Assert.False(coBtn.IsAvailable);
		Assert.True(coBtn._IconLocked.activeSelf);

		// 39 stars fall short of this button's price.
		coBtn.Refresh(true, 1, 39);
		Assert.Equal(BtnBuyPowerUp.EState.ACTIVE_CANT, coBtn.State);
		Assert.False(coBtn.GetCanBuy(39));

		// With 3 loaded the slots are full, so even 1000 stars buy nothing more.
		coBtn.Refresh(true, 3, 1000);
		Assert.Equal(BtnBuyPowerUp.EState.MAX, coBtn.State);
		Assert.False(coBtn.GetCanBuy(1000));
		Assert.True(coBtn._TextMax.activeSelf);
	}

	// The extra power-up cards (CCard21 lasers, CCard22 megabombs) load their power-ups for free when the dialog opens,
	// only for a power-up bought in the hangar; on stage 5, flown without equipment, they load nothing.
	[Fact]
	public void ExtraPowerUpCardsLoadOnlyBoughtPowerUpsForFree()
	{
		// The cards are read through the secure prefs. The laser is bought (level 0), the mega
		// bomb is not.
		PlayerPrefsWrapper.SetIntSecure("CCard21", 2);
		PlayerPrefsWrapper.SetIntSecure("CCard22", 1);
		SaveGame.UpgradeLevelLaser = 0;
		SaveGame.CurrentNumCollectedStars = 100;
		OpenStageEquipDialog();

		Assert.Equal(2, SaveGame.CollectedNumLaser);
		Assert.Equal(0, SaveGame.CollectedNumMegaBomb);
		// The stars are unchanged, because the cards load for free.
		Assert.Equal(100, SaveGame.CurrentNumCollectedStars);

		// Stage 5's level.
		TestRun.Reset();
		GameSettings.SelectedStage = 5;
		OpenStageEquipDialog();
		Assert.Equal(0, SaveGame.CollectedNumLaser);
		GameSettings.SelectedStage = 1;
	}

	// A stage's level with the cards manager, the ship and the equip dialog; the dialog's start loads the power-ups.
	private static void OpenStageEquipDialog()
	{
		// The cards manager is built before the dialog so that it exists when the dialog's start
		// runs.
		Levels.BuildCardsManager();
		Levels.BuildStage();
		Levels.BuildShip<Player>(Levels.BuildGameCamera(), Levels.BuildBulletPrefab(), 1.0f);
		MakeEquipDialog();
		// This step runs the components' start.
		Engine.Step(0.02f);
	}

	// The equip dialog under the stage level's dialog manager.
	private static DialogManager MakeEquipDialog()
	{
		DialogManager coManager = ConsoleDialogBuilder.MakeManager();
		coManager.AddDialog(Levels.BuildEquipDialog(null));
		return coManager;
	}
}
