using UnityEngine;
using Xunit;

// J10: a collected card applies its bonus: the card that lowers prices makes the hangar cheaper.
public class CardsTests
{
	public CardsTests()
	{
		Engine.Reset();
		SaveGame.ResetSave();
	}

	// J10
	[Fact]
	public void CollectedLowerPriceCardsMakeTheHangarCheaper()
	{
		HangarTests.MakeCardsManager(2);
		ShopSlot coSlot = HangarTests.MakeSlot("Missile", 100, 200);

		Assert.Equal(80, coSlot.GetUpgradePrice(-1));
		Assert.Equal(160, coSlot.GetUpgradePrice(0));
		Assert.True(coSlot.CanBuyUpgrade(80, -1));
	}
}
