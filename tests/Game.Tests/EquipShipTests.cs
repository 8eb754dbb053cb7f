using UnityEngine;
using Xunit;

// J09: before a stage the equip dialog (DialogEquipShip) loads the power-ups bought in the hangar on the ship for stars
// (BtnBuyPowerUp) and sends the ship in from its start button (BtnSelectEquipStart).
public class EquipShipTests
{
	public EquipShipTests()
	{
		Engine.Reset();
		SaveGame.ResetSave();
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
		Stage coStage = StageBuilder.MakeStage();
		Player coShip = ShipBuilder.MakeShip<Player>(StageBuilder.MakeCamera(), ShipBuilder.MakeBulletPrefab(), 1.0f);
		DialogManager coManager = MakeEquipDialog();
		Engine.Step(0.02f);
		coManager.ShowDialog("DialogEquipShip");

		ConsoleDialogBuilder.PushAxis("<Keyboard> Horizontal", 1.0f);
		ConsoleDialogBuilder.PushAxis("<Keyboard> Horizontal", 1.0f);
		ConsoleDialogBuilder.PressKey(KeyCode.Return);
		Assert.Equal(70, SaveGame.CurrentNumCollectedStars);
		Assert.Equal(1, SaveGame.CollectedNumLaser);
		Assert.False(coStage.isStarted());

		ConsoleDialogBuilder.PushAxis("<Keyboard> Horizontal", -1.0f);
		ConsoleDialogBuilder.PushAxis("<Keyboard> Horizontal", -1.0f);
		ConsoleDialogBuilder.PressKey(KeyCode.Return);
		Assert.True(coStage.isStarted());
		Assert.Equal(1.0f, ((Weapon_Laser)coShip.GetWeaponOfType(eWeaponType.Laser)).TotalEnergy);
		Assert.Equal(70, SaveGame.CurrentNumCollectedStars);
	}

	// A power-up that was not bought in the hangar is locked; one that costs more than the stars cannot be loaded,
	// nor one more than its slots.
	[Fact]
	public void APowerUpCannotBeLoadedWhenLockedTooDearOrFull()
	{
		BtnBuyPowerUp coBtn = PowerUp("Btn_Laser", null);

		coBtn.Init(false, 0, 100);
		Assert.False(coBtn.IsAvailable);
		Assert.True(coBtn._IconLocked.activeSelf);

		coBtn.Refresh(true, 1, 39);
		Assert.Equal(BtnBuyPowerUp.EState.ACTIVE_CANT, coBtn.State);
		Assert.False(coBtn.GetCanBuy(39));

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
		PlayerPrefsWrapper.SetIntSecure("CCard21", 2);
		PlayerPrefsWrapper.SetIntSecure("CCard22", 1);
		SaveGame.UpgradeLevelLaser = 0;
		SaveGame.CurrentNumCollectedStars = 100;
		OpenStageEquipDialog();

		Assert.Equal(2, SaveGame.CollectedNumLaser);
		Assert.Equal(0, SaveGame.CollectedNumMegaBomb);
		Assert.Equal(100, SaveGame.CurrentNumCollectedStars);

		// Stage 5's level.
		Engine.Reset();
		GameSettings.SelectedStage = 5;
		OpenStageEquipDialog();
		Assert.Equal(0, SaveGame.CollectedNumLaser);
		GameSettings.SelectedStage = 1;
	}

	// A stage's level with the cards manager, the ship and the equip dialog; the dialog's start loads the power-ups.
	private static void OpenStageEquipDialog()
	{
		ShipBuilder.MakeCardsManager();
		StageBuilder.MakeStage();
		ShipBuilder.MakeShip<Player>(StageBuilder.MakeCamera(), ShipBuilder.MakeBulletPrefab(), 1.0f);
		MakeEquipDialog();
		Engine.Step(0.02f);
	}

	// The equip dialog under the stage level's dialog manager: the start button and the three power-ups (shield,
	// laser, megabomb, 30/40/50 stars each) on its mover, and the power-ups' demos.
	private static DialogManager MakeEquipDialog()
	{
		DialogManager coManager = ConsoleDialogBuilder.MakeManager();
		GameObject goDialog = new GameObject("DialogEquipShip");
		goDialog.SetActive(false);
		Transform coRoot = goDialog.transform;
		DialogEquipShip coDialog = goDialog.AddComponent<DialogEquipShip>();
		coDialog._ButtonsMover = Levels.Mover("Buttons", coRoot);

		GameObject goStart = Levels.Child("Btn_Start", coRoot);
		coDialog._BtnStart = goStart.AddComponent<BtnSelectEquipStart>();
		coDialog._BtnStart._Name = goStart.AddComponent<TextMesh>();
		coDialog._BtnStart._BorderGUI = Levels.Child("Border", goStart.transform).AddComponent<BorderedGUI>();
		coDialog._BtnStart._BtnConfirm = Levels.Child("Confirm", goStart.transform);
		coDialog._BtnStart._WidthFrom = 1.0f;
		coDialog._BtnStart._WidthTo = 2.0f;
		coDialog._BtnBuyEnergyShield = PowerUp("Btn_EShield", coRoot);
		coDialog._BtnBuyLaser = PowerUp("Btn_Laser", coRoot);
		coDialog._BtnBuyMegaBomb = PowerUp("Btn_Mega_Bomb", coRoot);
		coDialog._Components = new TDialogComponent[] { coDialog._BtnStart, coDialog._BtnBuyEnergyShield, coDialog._BtnBuyLaser, coDialog._BtnBuyMegaBomb };

		GameObject goDemo = Levels.Child("Demo", coRoot);
		goDemo.SetActive(false);
		coDialog._EnergyShieldDemo = goDemo.AddComponent<DialogScaleInOut>();
		coDialog._LaserDemo = goDemo.AddComponent<BulletLaserDemo>();
		coDialog._LaserDemo.emitters = new ParticleSystem[0];
		coDialog._LaserDemo._SfxBeam = goDemo.AddComponent<SfxStage>();
		coDialog._LaserDemo._SfxSTurnOn = coDialog._LaserDemo._SfxBeam;
		goDemo.AddComponent<Animation>();
		coDialog._SfxStartStage = ShipBuilder.Prefab("SfxStartStage");
		coDialog._SfxMenuSelect = ShipBuilder.Prefab("SfxMenuSelect");
		goDialog.SetActive(true);
		coManager.AddDialog(coDialog);
		return coManager;
	}

	// A power-up's button: its slots, name, price with its star, "MAX", lock, the bar under it and the confirm hint.
	private static BtnBuyPowerUp PowerUp(string strName, Transform coParent)
	{
		GameObject go = new GameObject(strName);
		go.SetActive(false);
		go.transform.parent = coParent;
		BtnBuyPowerUp coBtn = go.AddComponent<BtnBuyPowerUp>();
		coBtn._PriceData = go.AddComponent<ShipEqipmentPrice>();
		coBtn._PriceData._InterpolateValues = false;
		coBtn._PriceData._LvlUpgradePrice = new int[] { 30, 40, 50 };
		coBtn._MaterialUpgradeSlotNotSelectedOn = go.AddComponent<MeshRenderer>().material;
		coBtn._MaterialUpgradeSlotNotSelectedOff = coBtn._MaterialUpgradeSlotNotSelectedOn;
		coBtn._MaterialUpgradeSlotSelectedOn = coBtn._MaterialUpgradeSlotNotSelectedOn;
		coBtn._MaterialUpgradeSlotSelectedOff = coBtn._MaterialUpgradeSlotNotSelectedOn;
		coBtn._ParentFadeInOut = Levels.Fade(go);
		coBtn._UpgradeSlots = new BtnBuyPowerUp.UpgradeSlot[3];
		for (int i = 0; i < coBtn._UpgradeSlots.Length; i++)
		{
			coBtn._UpgradeSlots[i] = new BtnBuyPowerUp.UpgradeSlot();
			coBtn._UpgradeSlots[i]._Root = Levels.Child("Slot" + i, go.transform);
			coBtn._UpgradeSlots[i]._Renderer = coBtn._UpgradeSlots[i]._Root.AddComponent<MeshRenderer>();
		}
		coBtn._Name = go.AddComponent<TextMesh>();
		coBtn._NameStatesColor = go.AddComponent<UpgradeStatesColor>();
		coBtn._Bgr = Levels.Child("Bgr", go.transform).AddComponent<MeshRenderer>();
		coBtn._BgrStatesColor = coBtn._NameStatesColor;
		coBtn._TextPrice = Levels.Child("Price", go.transform).AddComponent<TextMesh>();
		Levels.Child("Star", coBtn._TextPrice.transform).AddComponent<MeshRenderer>();
		coBtn._TextPriceColor = coBtn._NameStatesColor;
		coBtn._TextMax = Levels.Child("Max", go.transform);
		coBtn._IconLocked = Levels.Child("Locked", go.transform);
		coBtn._BorderGUI = Levels.Child("Border", go.transform).AddComponent<BorderedGUI>();
		coBtn._WidthFrom = 1.0f;
		coBtn._WidthTo = 2.0f;
		coBtn._BarSelectMover = Levels.Child("Bar", go.transform).AddComponent<DialogMoveFromTo>();
		coBtn._BtnConfirmRoot = Levels.Child("Confirm", go.transform);
		coBtn._AlignButtons = coBtn._BtnConfirmRoot.AddComponent<AlignConsoleButtons>();
		coBtn._AlignButtons._Items = new AlignConsoleButtons.TextMeshData[0];
		go.SetActive(true);
		return coBtn;
	}
}
