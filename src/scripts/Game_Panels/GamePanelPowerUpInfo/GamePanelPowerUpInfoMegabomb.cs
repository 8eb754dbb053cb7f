/*
 * Megabomb panel: it reads the megabomb count and upgrade level from SaveGame and redraws the
 * slots whenever SaveGame.EventNumMegabombsChanged fires.
 */
using UnityEngine;

public class GamePanelPowerUpInfoMegabomb : GamePanelPowerUpInfo
{
    #region Properties
    public override int NumActiveSlots
    {
        get
        {
            return SaveGame.CollectedNumMegaBomb;
        }
    }

    public override bool IsEquipped
    {
        get
        {
            // A megabomb upgrade level of 0 or higher counts as equipped.
            return SaveGame.UpgradeLevelMegaBomb >= 0;
        }
    }
    #endregion

    #region Variables
    #endregion

    #region Base class
    public override void RegisterEvents()
    {
        // Unsubscribing before subscribing stops repeated registration from adding a second
        // handler.
        UnrgisterEvents();

        SaveGame.EventNumMegabombsChanged += EvNumMegabombChanged;
    }

    public override void UnrgisterEvents()
    {
        SaveGame.EventNumMegabombsChanged -= EvNumMegabombChanged;
    }
    #endregion


    #region Events
    void EvNumMegabombChanged(int nNumActiveShields)
    {
        UpdateSlots(nNumActiveShields);
    }
    #endregion

    #region Private
    /// <summary>
    /// Slots whose index is below the count use the active material and the rest use the inactive
    /// one; for example, 3 with 5 slots lights slots 0–2.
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
