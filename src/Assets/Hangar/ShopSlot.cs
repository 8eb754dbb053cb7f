/*
 * Drives one hangar shop slot: from an upgrade level, a maximum, the levels in production and the
 * player's stars, it shows the price and colours the price and the equip animation. A negative
 * level means the item is not equipped yet; that case uses the equip colours and, for power-ups
 * the stars can pay for, a blinking animation. Init and SetUpgradePoints store the levels and then
 * call UpdateSlot to redraw. A saved flag per upgrade adds a just-completed effect, parented to
 * the slot.
 */
using UnityEngine;

public class ShopSlot : UpgradeData {
    public string _UpgradeName; ///< The name of the upgrade in UpgradeManager ("Shield", "SingleShot", ...). */
    public GameObject _WeaponDetails; ///< The model shown by DialogWeaponDetails. */
    public TButton _BtnPlus;
    public TButton _BtnInfo;
    public TextMesh _TextPriceOn;
    public BlinkRenderer _AnimEquip;

    public Color _ColorItemEquipActive = Color.white;
    public Color _ColorItemEquipNotActive = Color.white;
    public Color _ColorItemUpgradeActive = Color.white;
    public Color _ColorItemUpgradeNotActive = Color.white;

    private DialogUpgradeShop m_CODialog;
    /// <summary>
    /// Below zero means not equipped yet; at or above m_nMaxUpgradeLvl the price text is hidden.
    /// </summary>
    private int m_nUpgradeLvl = -1;
    private int m_nMaxUpgradeLvl = 10;
    private int m_nUpgradingPoints = 0;
    private bool m_bPowerUp = false;
    private GameObject m_GOFxJustCompleted;

    public void Init(int nUpgradeLvl, int nMaxUpgradeLvl, DialogUpgradeShop coDialog, int nNumStars, bool bPowerUp) {
        m_CODialog = coDialog;
        m_nMaxUpgradeLvl = nMaxUpgradeLvl;
        m_bPowerUp = bPowerUp;

        // The dialog is stored before this call so that EnableFxJustCompleted can find its effect
        // template. The levels in production start at zero.
        SetUpgradePoints(nUpgradeLvl, 0, nNumStars);
    }

    public void InitEquip(int nUpgradeLvl) {
        m_nUpgradeLvl = nUpgradeLvl;
        m_nUpgradingPoints = 0;

        if (_AnimEquip != null) {
            if (_AnimEquip._Root != null) {
                _AnimEquip._Root.SetActive(m_nUpgradeLvl < 0);
            }
            // Only the root and the animation are reset here; the price text keeps whatever
            // UpdateSlot last wrote.
            _AnimEquip.Stop(m_nUpgradeLvl < 0 ? _ColorItemEquipNotActive : _ColorItemUpgradeNotActive);
        }
    }

    public void SetUpgradePoints(int nUpgradeLvl, int nUpgradingPoints, int nNumStars) {
        m_nUpgradeLvl = nUpgradeLvl;
        m_nUpgradingPoints = nUpgradingPoints;

        // UpgradeManager marks an upgrade just completed until the hangar is closed.
        if (PlayerPrefsWrapper.GetInt("Quad" + _UpgradeName + "JC", 0) == 1) {
            // The effect is only added here; DisableFxJustCompleted is the one place that removes
            // it.
            EnableFxJustCompleted();
        }

        UpdateSlot(nNumStars);
    }

    public void UpdateSlot(int nNumStars) {
        bool bEquip = m_nUpgradeLvl < 0;
        bool bCanBuy = CanBuyUpgrade(nNumStars, m_nUpgradeLvl);

        if (_TextPriceOn != null) {
            // Example: with max 10, level 10 hides the price, while level 9 shows
            // GetUpgradePrice(9).
            _TextPriceOn.gameObject.SetActive(m_nUpgradeLvl < m_nMaxUpgradeLvl);
            if (m_nUpgradeLvl < m_nMaxUpgradeLvl) {
                _TextPriceOn.text = GetUpgradePrice(m_nUpgradeLvl).ToString();
            }
            if (bEquip) {
                _TextPriceOn.color = bCanBuy ? _ColorItemEquipActive : _ColorItemEquipNotActive;
            } else {
                _TextPriceOn.color = bCanBuy ? _ColorItemUpgradeActive : _ColorItemUpgradeNotActive;
            }
        }

        if (_AnimEquip != null) {
            if (_AnimEquip._Root != null) {
                _AnimEquip._Root.SetActive(bEquip);
            }

            // The blink runs only for an unequipped power-up that the stars can buy; every other
            // case shows a still colour.
            if (bEquip && bCanBuy && m_bPowerUp) {
                _AnimEquip.StartAnim(_ColorItemEquipActive, _ColorItemEquipNotActive);
            } else {
                _AnimEquip.Stop(bEquip ? _ColorItemEquipNotActive : _ColorItemUpgradeNotActive);
            }
        }
    }

    /** True if the next level is not above the maximum (counting the levels in production) and the stars pay for it. */
    public bool CanBuyUpgrade(int nNumStars, int nUpgradeLvl) {
        // Example: max 10, level 8 and 1 in production gives 9 < 10, so the level can be bought if
        // the price fits; with 2 in production, 10 < 10 fails.
        return (nUpgradeLvl + m_nUpgradingPoints < m_nMaxUpgradeLvl) && (GetUpgradePrice(nUpgradeLvl) <= nNumStars);
    }

    public void DisableFxJustCompleted() {
        if (m_GOFxJustCompleted != null) {
            Destroy(m_GOFxJustCompleted);
            m_GOFxJustCompleted = null;
        }
    }

    private void EnableFxJustCompleted() {
        // At most one effect exists at a time, and it needs a dialog with a template.
        if (m_GOFxJustCompleted == null && m_CODialog != null && m_CODialog._TutorialFxJustCompleted != null) {
            m_GOFxJustCompleted = Instantiate(m_CODialog._TutorialFxJustCompleted, transform.position, m_CODialog._TutorialFxJustCompleted.transform.rotation) as GameObject;
            m_GOFxJustCompleted.transform.parent = transform;
        }
    }
}
