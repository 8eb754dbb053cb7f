using UnityEngine;
using Xunit;

// J08: the hangar sells weapon upgrades for stars (DialogUpgradeShop, ShopSlot, UpgradeManager, ShipEqipmentPrice).
public class HangarTests
{
	public HangarTests()
	{
		TestRun.Reset();
		SaveGame.ResetSave();
	}

	// The start's cards manager, with the card that lowers the shop's prices (CCard18) collected as many times as given.
	internal static CardsManager MakeCardsManager(int nNumLowerPriceCards)
	{
		// Set before the cards manager is built, which is when it is read.
		PlayerPrefsWrapper.SetIntSecure("CCard18", nNumLowerPriceCards);
		return Levels.BuildCardsManager();
	}

	// A slot of the hangar; its price sits on it, under the upgrade's name (a promotion is looked up by that name).
	internal static ShopSlot MakeSlot(string strUpgradeName, int nActivationPrice, params int[] tLvlPrices)
	{
		ShopSlot coSlot = new GameObject(strUpgradeName).AddComponent<ShopSlot>();
		coSlot._UpgradeName = strUpgradeName;
		coSlot._EquipmentPrice = coSlot.gameObject.AddComponent<ShipEqipmentPrice>();
		// With interpolation off, the price of each level is exactly the listed value.
		coSlot._EquipmentPrice._InterpolateValues = false;
		coSlot._EquipmentPrice._ActivationPrice = nActivationPrice;
		coSlot._EquipmentPrice._LvlUpgradePrice = tLvlPrices;
		coSlot._TextPriceOn = new GameObject("Price").AddComponent<TextMesh>();
		return coSlot;
	}

	// The hangar with its upgrade manager and its eight slots (the shield's levels cost 30, 60, 90), its shield's
	// plus button in focus.
	private static DialogUpgradeShop MakeShop()
	{
		// No price-lowering cards, so full prices apply.
		MakeCardsManager(0);
		new GameObject("UpgradeManager").AddComponent<UpgradeManager>();

		GameObject go = new GameObject("DialogUpgradeShop");
		// Inactive until the slots are set, so the dialog's start-up sees all of them.
		go.SetActive(false);
		DialogUpgradeShop coDialog = go.AddComponent<DialogUpgradeShop>();
		coDialog._Components = new TDialogComponent[0];
		coDialog._ShopSlots = new ShopSlot[]
		{
			MakeSlot("Shield", 0, 30, 60, 90), MakeSlot("SingleShot", 0, 1000), MakeSlot("DoubleShot", 1000, 1000), MakeSlot("Laser", 1000, 1000),
			MakeSlot("Missile", 1000, 1000), MakeSlot("EnergyShield", 1000, 1000), MakeSlot("Magnet", 1000, 1000), MakeSlot("MegaBomb", 1000, 1000),
		};
		go.SetActive(true);
		Engine.Step(0.1f);

		GameObject goBtnPlus = new GameObject("plus_shield");
		goBtnPlus.AddComponent<BoxCollider>();
		// With the shield's plus button in focus, Enter buys the shield.
		coDialog.SetGamePadSetFocus(goBtnPlus.AddComponent<TButton>());
		return coDialog;
	}

	// J08
	[Fact]
	public void BuyingTheShieldSpendsItsPriceAndItsProductionRaisesTheLevel()
	{
		DialogUpgradeShop coDialog = MakeShop();

		bool bCompleted = false;
		System.Action onCompleted = () => bCompleted = true;
		UpgradeManager.EventShieldCompleted += onCompleted;

		SaveGame.CurrentNumCollectedStars = 100;
		coDialog.EvGamePadButtonPressed(GamePad.EGamePadButton.ButtonEnter, 0);
		Engine.Step(0.1f);
		UpgradeManager.EventShieldCompleted -= onCompleted;

		Assert.True(bCompleted);
		Assert.Equal(1, SaveGame.UpgradeLevelShield);
		// 100 - 30 = 70. QuadShieldJC marks the shield as just completed.
		Assert.Equal(70, SaveGame.CurrentNumCollectedStars);
		Assert.Equal(30, SaveGame.StarsSpentInShop);
		Assert.Equal(1, PlayerPrefsWrapper.GetInt("QuadShieldJC", 0));

		// The next level costs 60: 70 stars pay for it, then 10 don't.
		Assert.True(coDialog.CanBuyUpgrade(SaveGame.CurrentNumCollectedStars));
		coDialog.EvGamePadButtonPressed(GamePad.EGamePadButton.ButtonEnter, 0);
		// The second Enter is refused: the third level costs 90 and only 10 stars remain.
		coDialog.EvGamePadButtonPressed(GamePad.EGamePadButton.ButtonEnter, 0);
		Assert.Equal(2, SaveGame.UpgradeLevelShield);
		Assert.Equal(10, SaveGame.CurrentNumCollectedStars);
		Assert.False(coDialog.CanBuyUpgrade(SaveGame.CurrentNumCollectedStars));

		// The start's hangar, from the stage selector's home base (left of stage 1), with a fresh save and with one past
		// the tutorial that holds upgrades: Enter buys the shield for 110 and 120 of 350 stars, and refuses it for 130.
		foreach (bool bUpgrades in new[] { false, true })
		{
			TestRun.Reset();
			SaveGame.ResetSave();
			GameSettings.SelectedStage = 1;
			SaveGame.CurrentNumCollectedStars = 350;
			if (bUpgrades)
			{
				SaveGame.ShowTutorial = 0;
				SaveGame.UpgradeLevelLaser = 2;
				SaveGame.UpgradeLevelMegaBomb = 3;
			}
			string strOut = TestRun.Start(() =>
			{
				TSingleton<FadeScreen>.singleton.LoadLevel("StageSelector");
				Engine.Run(5.0f);
				ConsoleDialogBuilder.PushAxis("<Keyboard> Horizontal", -1.0f);
				ConsoleDialogBuilder.PressKey(KeyCode.Return);
				Engine.Run(2.0f);
				for (int i = 0; i < 3; i++)
				{
					// Three Enters: 110 and 120 are paid (350 - 230 = 120), and the 130 one is
					// refused.
					ConsoleDialogBuilder.PressKey(KeyCode.Return);
				}
			});
			Assert.True(DialogManager.singleton.IsDialogVisible("DialogUpgradeShopConsole"));
			Assert.Equal(2, SaveGame.UpgradeLevelShield);
			Assert.Equal(120, SaveGame.CurrentNumCollectedStars);
			Assert.DoesNotContain("Exception", strOut);
		}
	}

	// A promotion halves an upgrade's price for as many purchases as it holds: each purchase of that upgrade eats
	// one, none of another upgrade's.
	[Fact]
	public void APromotionHalvesThePriceForAsManyPurchasesAsItHolds()
	{
		new GameObject("Promocje").AddComponent<Promocje>();
		PlayerPrefsWrapper.SetInt("Promo_Shield", 2);
		PlayerPrefsWrapper.SetInt("Promo_Laser", 1);
		DialogUpgradeShop coDialog = MakeShop();
		SaveGame.CurrentNumCollectedStars = 200;

		// 30 halved to 15: 200 - 15 = 185, and the shield promotion goes from 2 to 1.
		coDialog.EvGamePadButtonPressed(GamePad.EGamePadButton.ButtonEnter, 0);
		Assert.Equal(185, SaveGame.CurrentNumCollectedStars);
		Assert.Equal(1, PlayerPrefsWrapper.GetInt("Promo_Shield", 0));

		// 60 halved to 30: 185 - 30 = 155. The promotion's last use removes its key.
		coDialog.EvGamePadButtonPressed(GamePad.EGamePadButton.ButtonEnter, 0);
		Assert.Equal(155, SaveGame.CurrentNumCollectedStars);
		Assert.False(PlayerPrefsWrapper.HasKey("Promo_Shield"));

		// The third level is back at its full 90: 155 - 90 = 65. The laser's promotion is
		// untouched.
		coDialog.EvGamePadButtonPressed(GamePad.EGamePadButton.ButtonEnter, 0);
		Assert.Equal(65, SaveGame.CurrentNumCollectedStars);
		Assert.Equal(3, SaveGame.UpgradeLevelShield);
		Assert.Equal(1, PlayerPrefsWrapper.GetInt("Promo_Laser", 0));
	}

	[Fact]
	public void ASlotSellsTheNextLevelOnlyWhenTheStarsPayAndTheMaximumAllows()
	{
		MakeCardsManager(0);
		ShopSlot coSlot = MakeSlot("Magnet", 50, 20, 40);

		coSlot.Init(-1, 2, null, 49, false);
		// At level -1 the price is the activation price, so 49 stars fall one short.
		Assert.Equal(50, coSlot.GetUpgradePrice(-1));
		Assert.False(coSlot.CanBuyUpgrade(49, -1));
		Assert.True(coSlot.CanBuyUpgrade(50, -1));
		Assert.Equal("50", coSlot._TextPriceOn.text);

		coSlot.SetUpgradePoints(1, 0, 1000);
		Assert.True(coSlot.CanBuyUpgrade(1000, 1));

		// A level in production counts toward the maximum.
		coSlot.SetUpgradePoints(1, 1, 1000);
		Assert.False(coSlot.CanBuyUpgrade(1000, 1));

		// Level 2 is the top, so nothing is left to sell and the price text is hidden.
		coSlot.SetUpgradePoints(2, 0, 1000);
		Assert.False(coSlot.CanBuyUpgrade(1000, 2));
		Assert.False(coSlot._TextPriceOn.gameObject.activeSelf);
	}

	[Fact]
	public void AnUpgradeJustCompletedShowsItsEffectUntilTheHangarCloses()
	{
		MakeCardsManager(0);
		GameObject go = new GameObject("DialogUpgradeShop");
		go.SetActive(false);
		DialogUpgradeShop coDialog = go.AddComponent<DialogUpgradeShop>();
		coDialog._TutorialFxJustCompleted = new GameObject("FxJustCompleted");
		ShopSlot coSlot = MakeSlot("Laser", 10, 10, 10);

		PlayerPrefsWrapper.SetInt("QuadLaserJC", 0);
		// With the just-completed flag at 0, no effect is added under the slot.
		coSlot.Init(0, 10, coDialog, 0, true);
		Assert.Equal(0, coSlot.transform.childCount);

		PlayerPrefsWrapper.SetInt("QuadLaserJC", 1);
		// With the flag at 1, a level change adds the effect as the slot's child.
		coSlot.SetUpgradePoints(1, 0, 0);
		Assert.Equal(1, coSlot.transform.childCount);

		coSlot.DisableFxJustCompleted();
		// Unity destroys objects at the end of the frame, so the child is gone only after a step.
		Engine.Step(0.1f);
		Assert.Equal(0, coSlot.transform.childCount);
	}
}
