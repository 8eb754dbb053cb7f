/*
 * Energy-shield panel: it reads the shield count and upgrade level from SaveGame and redraws the
 * slots whenever SaveGame.EventNumEnergyShieldChanged fires.
 */
using UnityEngine;

public class GamePanelPowerUpInfoEShield : GamePanelPowerUpInfo
{
    #region Properties
    public override int NumActiveSlots
    {
        get
        {
            return SaveGame.CollectedNumEnergyShield;
        }
    }

    public override bool IsEquipped
    {
        get
        {
            // An upgrade level of 0 or more counts as equipped.
            return SaveGame.UpgradeLevelEnergyShield >= 0;
        }
    }
    #endregion

    #region Variables
    #endregion

    #region Base class
    public override void RegisterEvents()
    {
        // Unsubscribing first means a repeated call leaves a single handler.
        UnrgisterEvents();

        SaveGame.EventNumEnergyShieldChanged += EvNumShieldsChanged;
    }

    public override void UnrgisterEvents()
    {
        SaveGame.EventNumEnergyShieldChanged -= EvNumShieldsChanged;
    }
    #endregion


    #region Events
    void EvNumShieldsChanged(int nNumActiveShields)
    {
        UpdateSlots(nNumActiveShields);
    }
    #endregion

    #region Private
    /// <summary>
    /// Slots below the count get the active material and the rest get the inactive one: a count of
    /// 1 with 3 slots lights only slot 0, and 5 lights all three.
    /// </summary>
    protected override void UpdateSlots(int nNumActiveShields)
    {
        for (int i = 0; i < nNumActiveShields; ++i)
        {
            if (i < _Slots.Length)
            {
                _Slots[i].SetActive(true, _MaterialSlotNotActive, _MaterialSlotActive);
            }
        }

        for (int i = nNumActiveShields; i < _Slots.Length; ++i)
        {
            if (i < _Slots.Length)
            {
                _Slots[i].SetActive(false, _MaterialSlotNotActive, _MaterialSlotActive);
            }
        }
    }
    #endregion
}
