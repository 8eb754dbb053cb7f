/*
 * Options entry for turning cloud saving on or off through a two-value slider: index 0 means
 * enabled and 1 means disabled. D-pad up asks IDCloudManager to enable the cloud when it is off,
 * but the slider moves to 0 only when the EventCloudEnabled callback arrives. D-pad down moves the
 * slider to 1 at once, then disables the cloud. Either change sets BtnCloudPressed in PlayerPrefs.
 */
using System;
using UnityEngine;

public class BtnSelectOptionCloud : BtnSelectOption
{
    public VerticalSliderStringsConsole _EnabledSlider;

    // Inherited members.

    protected override void Awake()
    {
        base.Awake();
        // Subscribed here and removed in OnDestroy, so the slider follows cloud enabling for this
        // object's lifetime.
        IDCloudManager.EventCloudEnabled += EvCloudEnabled;
    }

    private void OnDestroy()
    {
        IDCloudManager.EventCloudEnabled -= EvCloudEnabled;
    }

    private void EvCloudEnabled()
    {
        _EnabledSlider.Value = 0;
    }

    // Overriden inherited members.

    public override void Init()
    {
        // Inherited.
        base.Init();

        // Seeds the slider from the current cloud state; Refresh repeats this for later changes.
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
            // Does nothing if the cloud is already on.
            if (!IDCloudWrapper.CloudEnabled)
            {
                PlayerPrefs.SetInt("BtnCloudPressed", 1);
                TSingleton<IDCloudManager>.singleton.EnableCloud();
            }
        }
        else if (eButton == GamePad.EGamePadButton.DPadDown)
        { // Desactivar.
            if (IDCloudWrapper.CloudEnabled)
            {
                _EnabledSlider.Value = 1;
                TSingleton<IDCloudManager>.singleton.DisableCloud();

                PlayerPrefs.SetInt("BtnCloudPressed", 1);
            }
        }
    }

    // Methods.

    private int GetIndex()
    {
        // Maps the cloud state to the slider index: on gives 0, off gives 1.
        return (IDCloudWrapper.CloudEnabled ? 0 : 1);
    }

    public void Refresh()
    {
        _EnabledSlider.SetValueNow(GetIndex());
    }
}
