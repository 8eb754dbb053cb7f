/*
 * Lets a console menu entry choose the graphics quality level with the DPad, shown on a vertical
 * slider. A DPad press steps the slider by one and applies that level at once, then enables the
 * component so Update repeats the step while the button is held. Release, a selection change and
 * Init all reset the repeat timers and disable the component, so Update runs only during a hold.
 * Each applied level goes through SetQualityLevel.
 */
using System;
using UnityEngine;

public class BtnSelectOptionQuality : BtnSelectOption
{
    public VerticalSliderStringsConsole _ItemSlider;

    // Change quality easier.
    private int m_nCurrentValue;
    /// <summary>
    /// Step added on each repeat: -1 while DPadUp is held, +1 for DPadDown, 0 when idle.
    /// </summary>
    private int m_nDeltaNextIndex;
    /// <summary>
    /// Counts up to _TimeToStartSpeedUp before repeating begins; m_fTimerSpeedUp then paces each
    /// repeat.
    /// </summary>
    private float m_fTimerToSpeedUp;
    private float m_fTimerSpeedUp;

    public float _TimeToStartSpeedUp = 0.5f;
    public float _TimeBtwSpeedUp = 0.25f;

    // Overriden inherited members.

    public override void Init()
    {
        base.Init();

        _ItemSlider.SetValueNow(QualitySettings.GetQualityLevel());
        _ItemSlider.SetVisible(false);

        // Starts disabled so Update does nothing until a DPad press.
        enabled = false;
    }

    /// <summary>
    /// Uses unscaled time so repeating still works when Time.timeScale is 0. With the defaults, the
    /// first repeat comes about 0.75 s after the press (0.5 s delay plus one 0.25 s interval), then
    /// one step every 0.25 s.
    /// </summary>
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
                // Subtracting instead of zeroing keeps leftover time, so a long frame does not
                // slow the pace.
                m_fTimerSpeedUp -= _TimeBtwSpeedUp;

                _ItemSlider.Value += m_nDeltaNextIndex;
                SetQualityLevel(_ItemSlider.Value);
                // Once the slider reaches 0 or MaxValue in the current direction, repeating stops
                // as if the button had been released.
                if ((m_nDeltaNextIndex >= 0 && _ItemSlider.Value >= _ItemSlider.MaxValue) ||
                    (m_nDeltaNextIndex <= 0 && _ItemSlider.Value <= 0))
                {
                    // Reset.
                    m_nDeltaNextIndex = 0;
                    m_fTimerSpeedUp = 0.0f;
                    m_fTimerToSpeedUp = 0.0f;
                    enabled = false;
                }
            }
        }
    }

    protected override void SetSelected(bool bSelected)
    {
        base.SetSelected(bSelected);

        _ItemSlider.Visible = bSelected;
        _BtnConfirm.SetActive(false);
        
        // Reset change quality easier.
        m_nDeltaNextIndex = 0;
        m_fTimerSpeedUp = 0.0f;
        m_fTimerToSpeedUp = 0.0f;
        enabled = false;
    }

    public override void SetVisible(bool bVisible)
    {
        base.SetVisible(bVisible);

        _ItemSlider.SetVisible(bVisible);
    }

    public override void EvGamePadButtonPressed(GamePad.EGamePadButton eButton, Action<TDialogComponent, int, Camera> performAction)
    {
        base.EvGamePadButtonPressed(eButton, performAction);

        // DPadUp lowers the index and DPadDown raises it.
        if (eButton == GamePad.EGamePadButton.DPadUp)
        {
            if (_ItemSlider.Value > 0)
            {
                _ItemSlider.Value--;
                SetQualityLevel(_ItemSlider.Value);
            }

            // Change quality easier.
            if (_ItemSlider.Value >= 0)
            {
                m_nCurrentValue = _ItemSlider.Value;
                m_nDeltaNextIndex = -1;
                enabled = true;
            }
        }
        else if (eButton == GamePad.EGamePadButton.DPadDown)
        {
            if (_ItemSlider.Value < _ItemSlider.MaxValue)
            {
                _ItemSlider.Value++;
                SetQualityLevel(_ItemSlider.Value);
            }

            // Change quality easier.
            if (_ItemSlider.Value <= _ItemSlider.MaxValue)
            {
                m_nCurrentValue = _ItemSlider.Value;
                m_nDeltaNextIndex = 1;
                enabled = true;
            }
        }
    }

    public override void EvGamePadButtonReleased(GamePad.EGamePadButton eButton, Action<TDialogComponent, int, Camera> performAction)
    {
        base.EvGamePadButtonReleased(eButton, performAction);

        if (eButton == GamePad.EGamePadButton.DPadUp || eButton == GamePad.EGamePadButton.DPadDown)
        {
            if (_ItemSlider.Value != m_nCurrentValue)
            {
                m_nCurrentValue = _ItemSlider.Value;
            }

            // Reset change quality easier.
            m_nDeltaNextIndex = 0;
            m_fTimerSpeedUp = 0.0f;
            m_fTimerToSpeedUp = 0.0f;
            enabled = false;
        }
    }

    // Methods.

    public void SetQualityLevel(int nQualityLevel)
    {
        QualitySettings.SetQualityLevel(nQualityLevel);
        PlayerPrefs.SetInt("UnityGraphicsQuality", nQualityLevel);
        // The index is cast directly, so it must also be a valid EditorQualityLevel value.
        QualityManager.SelectQuality((EditorQualityLevel)nQualityLevel, true);
    }
}
