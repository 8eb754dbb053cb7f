/*
 * Laser panel: it reads the laser count and upgrade level from SaveGame and redraws the slots each
 * time SaveGame.EventNumLaserChanged fires.
 */
using UnityEngine;

public class GamePanelPowerUpInfoLaser : GamePanelPowerUpInfo
{
    #region Properties
    public override int NumActiveSlots
    {
        get
        {
            return SaveGame.CollectedNumLaser;
        }
    }

    public override bool IsEquipped
    {
        get
        {
            // Any laser upgrade level of 0 or above counts as equipped.
            return SaveGame.UpgradeLevelLaser >= 0;
        }
    }
    #endregion

    #region Variables
    #endregion

    #region Base class
    public override void RegisterEvents()
    {
        // Removing the handler before adding it keeps the subscription single.
        UnrgisterEvents();

        SaveGame.EventNumLaserChanged += EvNumLaserChanged;
    }

    public override void UnrgisterEvents()
    {
        SaveGame.EventNumLaserChanged -= EvNumLaserChanged;
    }
    #endregion


    #region Events
    void EvNumLaserChanged(int nNumActiveShields)
    {
        UpdateSlots(nNumActiveShields);
    }
    #endregion

    #region Private
    /// <summary>
    /// Lights the first count slots and dims the rest; for example, 2 with 4 slots lights slots 0
    /// and 1, and counts above the slot total light every slot.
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
