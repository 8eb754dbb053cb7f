using UnityEngine;
using Xunit;

// J09: before a stage, a power-up bought in the hangar can be loaded on the ship for stars (BtnBuyPowerUp, as DialogEquipShip inits it).
public class EquipShipTests
{
	public EquipShipTests()
	{
		Engine.Reset();
		SaveGame.ResetSave();
	}

	private static Material MakeMaterial()
	{
		return new GameObject("Material").AddComponent<MeshRenderer>().material;
	}

	private static BtnBuyPowerUp MakeLaserButton()
	{
		GameObject go = new GameObject("Btn_Laser");
		go.SetActive(false);
		BtnBuyPowerUp coBtn = go.AddComponent<BtnBuyPowerUp>();
		coBtn._PriceData = new GameObject("LaserPrice").AddComponent<ShipEqipmentPrice>();
		coBtn._PriceData._InterpolateValues = false;
		coBtn._PriceData._LvlUpgradePrice = new int[] { 30, 40, 50 };
		coBtn._MaterialUpgradeSlotNotSelectedOn = MakeMaterial();
		coBtn._MaterialUpgradeSlotNotSelectedOff = MakeMaterial();
		coBtn._MaterialUpgradeSlotSelectedOn = MakeMaterial();
		coBtn._MaterialUpgradeSlotSelectedOff = MakeMaterial();
		GameObject goFade = new GameObject("Fade");
		goFade.SetActive(false);
		coBtn._ParentFadeInOut = goFade.AddComponent<DialogFadeInOut>();
		coBtn._ParentFadeInOut._Renderers = new Renderer[0];
		coBtn._ParentFadeInOut._TextRenderers = new TextMesh[0];
		coBtn._ParentFadeInOut._SpriteRenderers = new SpriteRenderer[0];
		goFade.SetActive(true);
		coBtn._UpgradeSlots = new BtnBuyPowerUp.UpgradeSlot[3];
		for (int i = 0; i < coBtn._UpgradeSlots.Length; i++)
		{
			coBtn._UpgradeSlots[i] = new BtnBuyPowerUp.UpgradeSlot();
			coBtn._UpgradeSlots[i]._Root = new GameObject("Slot" + i);
			coBtn._UpgradeSlots[i]._Renderer = coBtn._UpgradeSlots[i]._Root.AddComponent<MeshRenderer>();
		}
		coBtn._Name = new GameObject("Name").AddComponent<TextMesh>();
		coBtn._NameStatesColor = go.AddComponent<UpgradeStatesColor>();
		coBtn._Bgr = new GameObject("Bgr").AddComponent<MeshRenderer>();
		coBtn._BgrStatesColor = coBtn._NameStatesColor;
		coBtn._TextPrice = new GameObject("Price").AddComponent<TextMesh>();
		new GameObject("Star").AddComponent<MeshRenderer>().transform.parent = coBtn._TextPrice.transform;
		coBtn._TextPriceColor = coBtn._NameStatesColor;
		coBtn._TextMax = new GameObject("Max");
		coBtn._IconLocked = new GameObject("Locked");
		go.SetActive(true);
		return coBtn;
	}

	// J09
	[Fact]
	public void APowerUpBoughtInTheHangarIsLoadedForStarsUpToItsMaximum()
	{
		BtnBuyPowerUp coBtn = MakeLaserButton();

		coBtn.Init(SaveGame.UpgradeLevelLaser >= 0, SaveGame.CollectedNumLaser, 100);
		Assert.False(coBtn.IsAvailable);
		Assert.True(coBtn._IconLocked.activeSelf);

		SaveGame.UpgradeLevelLaser = 0;
		coBtn.Init(SaveGame.UpgradeLevelLaser >= 0, SaveGame.CollectedNumLaser, 100);
		Assert.Equal(BtnBuyPowerUp.EState.ACTIVE_CAN, coBtn.State);
		Assert.Equal(30, coBtn.GetBuyPrice());
		Assert.Equal("30", coBtn._TextPrice.text);

		coBtn.Refresh(true, 1, 39);
		Assert.Equal(BtnBuyPowerUp.EState.ACTIVE_CANT, coBtn.State);
		Assert.False(coBtn.GetCanBuy(39));

		coBtn.Refresh(true, 3, 1000);
		Assert.Equal(BtnBuyPowerUp.EState.MAX, coBtn.State);
		Assert.False(coBtn.GetCanBuy(1000));
		Assert.True(coBtn._TextMax.activeSelf);
	}
}
