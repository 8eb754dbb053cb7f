/*
 * Keeps promotion discounts and a VIP stage in player prefs, read with a default of 0. Each
 * discount key holds a count of uses left. EatPromocja spends one use and deletes the key when the
 * count reaches 0. VIPCollected deletes the stage key.
 */
using UnityEngine;

public class Promocje : TSingleton<Promocje>
{
	private const string PREF_DISCOUNT_PREFIX = "Promo_";
	private const string PREF_VIP_STAGE = "VipStage";

	public bool IsDiscountAvailable(string strName)
	{
		return PlayerPrefsWrapper.GetInt(PREF_DISCOUNT_PREFIX + strName, 0) > 0;
	}

	public void EatPromocja(string strName)
	{
		if (!IsDiscountAvailable(strName))
		{
			return;
		}

		int nLeft = PlayerPrefsWrapper.GetInt(PREF_DISCOUNT_PREFIX + strName, 0) - 1;

		if (nLeft > 0)
		{
			PlayerPrefsWrapper.SetInt(PREF_DISCOUNT_PREFIX + strName, nLeft);
		}
		else
		{
			PlayerPrefsWrapper.DeleteKey(PREF_DISCOUNT_PREFIX + strName);
		}
	}

	public bool isVipAvailable()
	{
		return getVipStage() > 0;
	}

	public int getVipStage()
	{
		return PlayerPrefsWrapper.GetInt(PREF_VIP_STAGE, 0);
	}

	public void VIPCollected()
	{
		PlayerPrefsWrapper.DeleteKey(PREF_VIP_STAGE);
	}
}
