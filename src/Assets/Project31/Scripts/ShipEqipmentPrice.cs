/*
 * Gives upgrade prices per level for one piece of ship equipment: custom prices set through the
 * indexer come first, then either prices interpolated between the entries of _LvlUpgradePrice or
 * the entry at that index. When a promotion applies to this object's name, the result is halved.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShipEqipmentPrice : MonoBehaviour
{
    [System.Serializable]
    public class ShipEquipmentCost
    {
        public int _Price;
        public int _Time;
        public int _GetNow;
    }

    public int _ActivationPrice;
    public int[] _LvlUpgradePrice;

    public bool _InterpolateValues = true;    

    /// <summary>
    /// Prices set through the indexer setter, keyed by the raw index; they bypass interpolation but
    /// still get the discount.
    /// </summary>
    private Dictionary<int, int> m_CustomPricesDictionary = new Dictionary<int, int>();

    public int ActivationPrice
    {
        get { return _ActivationPrice; }
    }

    public int this[int nIndex]
    {
        get
        {
            int price = 0;

            if (m_CustomPricesDictionary.ContainsKey(nIndex) == true)
            {
                price = m_CustomPricesDictionary[nIndex];
            }
            else if (_InterpolateValues == true)
            {
                // Each entry of _LvlUpgradePrice spans nMaxLevels steps. Example with nMaxLevels 5
                // and three prices: index 6 becomes 7 (clamped to 0..10), which gives segment 1,
                // next 2 and remainder 2, so the price is 40% of the way from price 1 to price 2,
                // rounded.
                int nMaxLevels = TSingleton<GlobalGameData>.singleton._MaxUpgradeVal;

                int nMaxUpgrades = _LvlUpgradePrice.Length - 1;

                nIndex = Mathf.Clamp(nIndex + 1, 0, (nMaxUpgrades * nMaxLevels));
                int nIntIndex = nIndex / nMaxLevels;
                int nNextIndex = Mathf.Clamp(nIntIndex + 1, 0, nMaxUpgrades);
                int nMod = nIndex % nMaxLevels;

                float fLerp = Mathf.Clamp01((float)nMod / (float)nMaxLevels);

                price = Mathf.RoundToInt(Mathf.Lerp(_LvlUpgradePrice[nIntIndex], _LvlUpgradePrice[nNextIndex], fLerp));
               
            }
            else
            {
                price = _LvlUpgradePrice[nIndex];
            }

            if(Promocje.singleton != null && Promocje.singleton.IsDiscountAvailable(name) == true)
            {
                // Integer halving rounds down, for example 101 becomes 50.
                return price / 2;
            }
            else
            {
                return price;

            }
            
        }

        set
        {
            if (m_CustomPricesDictionary.ContainsKey(nIndex) == true)
            {
                m_CustomPricesDictionary[nIndex] = value;
            }
            else
            {
                m_CustomPricesDictionary.Add(nIndex, value);
            }
        }
    }

    public bool IsDiscountAvailable
    {
        get { return Promocje.singleton != null && Promocje.singleton.IsDiscountAvailable(name);}
    }
}
