/*
 * Prices an upgrade level with the CardsManager shop price modifier, rounded to an integer. A
 * negative level prices activation instead.
 */
using UnityEngine;

public class UpgradeData : MonoBehaviour
{
	public ShipEqipmentPrice _EquipmentPrice;

	public int GetUpgradePrice(int nLvl)
	{
		if (nLvl >= 0)
		{
			return Mathf.RoundToInt((float)_EquipmentPrice[nLvl] * TSingleton<CardsManager>.singleton.ShopPriceModificator);
		}
		return Mathf.RoundToInt((float)_EquipmentPrice.ActivationPrice * TSingleton<CardsManager>.singleton.ShopPriceModificator);
	}
}
