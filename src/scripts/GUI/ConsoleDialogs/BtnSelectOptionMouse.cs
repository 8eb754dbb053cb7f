/*
 * Options entry that switches GameSettings.MouseEnabled with the D-pad: up turns it on and down
 * turns it off. A two-value slider shows the result, with index 0 meaning enabled and 1 disabled.
 * After each write the slider reads the setting back, so it shows what GameSettings holds after
 * the change.
 */
using System;
using UnityEngine;

public class BtnSelectOptionMouse : BtnSelectOption
{
    public VerticalSliderStringsConsole _EnabledSlider;

    // Inherited members.

    protected override void Awake()
    {
        base.Awake();
    }

    private void OnDestroy()
    {
    }

    // Overriden inherited members.

    public override void Init()
    {
        // Inherited.
        base.Init();

        _EnabledSlider.SetValueNow(GetIndex());
        _EnabledSlider.SetVisible(false);
    }

    protected override void SetSelected(bool bSelected)
    {
        // Inherited.
        base.SetSelected(bSelected);

        _EnabledSlider.Visible = bSelected;
        _BtnConfirm.SetActive(false);
    }

    public override void SetVisible(bool bVisible)
    {
        // Inherited.
        base.SetVisible(bVisible);

        _EnabledSlider.SetVisible(bVisible);
    }

    public override void EvGamePadButtonPressed(GamePad.EGamePadButton eButton, Action<TDialogComponent, int, Camera> performAction)
    {
        base.EvGamePadButtonPressed(eButton, performAction);

        if (eButton == GamePad.EGamePadButton.DPadUp)
        { // Activar.
            GameSettings.MouseEnabled = true;
            _EnabledSlider.Value = GetIndex();
        }
        else if (eButton == GamePad.EGamePadButton.DPadDown)
        { // Desactivar.
            GameSettings.MouseEnabled = false;
            _EnabledSlider.Value = GetIndex();
        }
    }

    // Methods.

    private int GetIndex()
    {
        // Maps the setting to the slider index: on gives 0, off gives 1.
        return (GameSettings.MouseEnabled ? 0 : 1);
    }

    /// <summary>
    /// Call this after MouseEnabled changes elsewhere so that the slider matches it.
    /// </summary>
    public void Refresh()
    {
        _EnabledSlider.SetValueNow(GetIndex());
    }
}
