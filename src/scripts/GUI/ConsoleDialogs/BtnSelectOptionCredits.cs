/*
 * Options entry that shows a credits scroller while selected and lets the D-pad scroll it.
 * Pressing up or down sets a signed speed of _SpeedUp and enables this component. Update then
 * moves the scroller by speed times unscaled frame time. A release or a selection change zeroes
 * the speed and disables the component.
 */
using System;
using UnityEngine;

public class BtnSelectOptionCredits : BtnSelectOption
{
    public CreditsScroller _CreditsSctroller;
    public float _SpeedUp = 10.0f;

    private float m_fDeltaSpeedUp = 0.0f;

    // Overriden inherited members.

    private void Start()
    {
        // Starts disabled so the scroller is not moved before a D-pad press.
        enabled = false;
    }

    public override void Init()
    {
        // Inherited.
        base.Init();

        _CreditsSctroller.SetVisible(false);
    }

    // Overriden inherited methods.

    protected override void SetSelected(bool bSelected)
    {
        base.SetSelected(bSelected);

        _CreditsSctroller.Visible = bSelected;
        _BtnConfirm.SetActive(false);

        // Resetting on every selection change stops any scrolling still running when the entry
        // loses focus.
        m_fDeltaSpeedUp = 0.0f;
        enabled = false;
    }

    public override void SetVisible(bool bVisible)
    {
        // Inherited.
        base.SetVisible(bVisible);

        _CreditsSctroller.SetVisible(bVisible);
    }

    public override void EvGamePadButtonPressed(GamePad.EGamePadButton eButton, Action<TDialogComponent, int, Camera> performAction)
    {
        base.EvGamePadButtonPressed(eButton, performAction);

        if (eButton == GamePad.EGamePadButton.DPadUp)
        {
            m_fDeltaSpeedUp = _SpeedUp;
            enabled = true;
        }
        else if (eButton == GamePad.EGamePadButton.DPadDown)
        {
            m_fDeltaSpeedUp = -_SpeedUp;
            enabled = true;
        }
    }

    public override void EvGamePadButtonReleased(GamePad.EGamePadButton eButton, Action<TDialogComponent, int, Camera> performAction)
    {
        base.EvGamePadButtonReleased(eButton, performAction);

        if (eButton == GamePad.EGamePadButton.DPadUp || eButton == GamePad.EGamePadButton.DPadDown)
        {
            m_fDeltaSpeedUp = 0.0f;
            enabled = false;
        }
    }

    // Methods.

    private void Update()
    {
        // Unscaled time keeps scrolling going even when the time scale is zero; e.g. speed 10 over
        // a 0.02 s frame moves the scroller by 0.2.
        _CreditsSctroller.Move(m_fDeltaSpeedUp * Time.unscaledDeltaTime);
    }
}
