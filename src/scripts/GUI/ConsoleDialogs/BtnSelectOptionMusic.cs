/*
 * Options entry that adjusts music volume in steps of _DeltaVolume with the D-pad and writes each
 * new value straight to GameSettings.MusicVolume. A press steps once. If the slider has not
 * reached its limit in that direction, holding repeats the step every _TimeBtwSpeedUp seconds
 * after an initial _TimeToStartSpeedUp delay, driven by Update. Release, a selection change, or
 * reaching 0 or 1 clears the repeat state and disables the component.
 */
using System;
using UnityEngine;

public class BtnSelectOptionMusic : BtnSelectOption
{
    public float _DeltaVolume = 0.1f;
    public VerticalSliderConsole _VolumeSlider;

    private float m_fTimerToSpeedUp;
    private float m_fTimerSpeedUp;
    private float m_fDeltaVolume;

    public float _TimeToStartSpeedUp = 0.5f;
    public float _TimeBtwSpeedUp = 0.25f;

    // Overriden inherited members.

    public override void Init()
    {
        base.Init();

        // The slider starts at the saved volume, and the component is disabled so Update runs only
        // during a held press.
        _VolumeSlider.SetValueNow(GameSettings.MusicVolume);
        _VolumeSlider.SetVisible(false);

        enabled = false;
    }

    protected override void SetSelected(bool bSelected)
    {
        base.SetSelected(bSelected);

        _VolumeSlider.Visible = bSelected;
        _BtnConfirm.SetActive(false);

        m_fDeltaVolume = 0.0f;
        m_fTimerSpeedUp = 0.0f;
        m_fTimerToSpeedUp = 0.0f;
        enabled = false;
    }

    public override void SetVisible(bool bVisible)
    {
        base.SetVisible(bVisible);

        _VolumeSlider.SetVisible(bVisible);
    }

    public override void EvGamePadButtonPressed(GamePad.EGamePadButton eButton, Action<TDialogComponent, int, Camera> performAction)
    {
        base.EvGamePadButtonPressed(eButton, performAction);

        if (eButton == GamePad.EGamePadButton.DPadUp)
        { // Increment volume.
            _VolumeSlider.Value += _DeltaVolume;
            // The setting takes the slider's value rather than the raw sum, so both hold the same
            // volume.
            GameSettings.MusicVolume = _VolumeSlider.Value;

            // E.g. with a step of 0.1 at volume 0.7, a press sets about 0.8 and arms repeat; no
            // repeat is armed once the value is no longer below 1.
            if (_VolumeSlider.Value < 1.0f)
            {
                m_fDeltaVolume = _DeltaVolume;
                enabled = true;
            }
        }
        else if (eButton == GamePad.EGamePadButton.DPadDown)
        { // Decrement volume.
            _VolumeSlider.Value -= _DeltaVolume;
            GameSettings.MusicVolume = _VolumeSlider.Value;

            if (_VolumeSlider.Value > 0.0f)
            {
                m_fDeltaVolume = -_DeltaVolume;
                enabled = true;
            }
        }
    }

    public override void EvGamePadButtonReleased(GamePad.EGamePadButton eButton, Action<TDialogComponent, int, Camera> performAction)
    {
        base.EvGamePadButtonReleased(eButton, performAction);

        if (eButton == GamePad.EGamePadButton.DPadUp || eButton == GamePad.EGamePadButton.DPadDown)
        {
            m_fDeltaVolume = 0.0f;
            m_fTimerSpeedUp = 0.0f;
            m_fTimerToSpeedUp = 0.0f;
            enabled = false;
        }
    }

    private void Update()
    {
        // Update timers.
        if (m_fTimerToSpeedUp < _TimeToStartSpeedUp)
        {
            m_fTimerToSpeedUp += Time.unscaledDeltaTime;
        }
        else
        {
            m_fTimerSpeedUp += Time.unscaledDeltaTime;
            if (m_fTimerSpeedUp >= _TimeBtwSpeedUp)
            {
                // Keeps leftover time so repeat steps stay evenly spaced.
                m_fTimerSpeedUp -= _TimeBtwSpeedUp;

                _VolumeSlider.Value += m_fDeltaVolume;
                GameSettings.MusicVolume = _VolumeSlider.Value;

                // Stops repeating at either end of the 0 to 1 range.
                if ((m_fDeltaVolume >= 0.0f && _VolumeSlider.Value >= 1.0f) || (m_fDeltaVolume <= 0.0f && _VolumeSlider.Value <= 0.0f))
                {
                    // Reset.
                    m_fDeltaVolume = 0.0f;
                    m_fTimerSpeedUp = 0.0f;
                    m_fTimerToSpeedUp = 0.0f;
                    enabled = false;
                }
            }
        }
    }
}
