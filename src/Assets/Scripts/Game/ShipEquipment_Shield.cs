/*
 * Ship shield energy: _BaseEnergy is scaled from 1 up to GlobalGameData's multiplier as the
 * upgrade level rises, and level -1, the default, gives the base value.
 */
using UnityEngine;

public class ShipEquipment_Shield : MonoBehaviour
{
	public float _BaseEnergy = 11.0f;

	private int m_nUpgradeLvl = -1;

	public float Energy
	{
		get
		{
			float fMultiplier = TSingleton<GlobalGameData>.IsSingletonCreated ? TSingleton<GlobalGameData>.singleton._UpgradeShieldMultiplier : 1.0f;
			// Example: with 5 levels, level 1 gives t = 0.4.
			float t = UpgradeManager._MaxUpgradeShieldLvl > 0 ? Mathf.Clamp01((float)(m_nUpgradeLvl + 1) / (float)UpgradeManager._MaxUpgradeShieldLvl) : 0.0f;

			return _BaseEnergy * Mathf.Lerp(1.0f, fMultiplier, t);
		}
	}

	public void SetUpgradeLvl(int nLvl)
	{
		m_nUpgradeLvl = Mathf.Clamp(nLvl, -1, UpgradeManager._MaxUpgradeShieldLvl - 1);
	}
}
