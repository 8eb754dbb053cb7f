/*
 * Options entry for choosing the game language with a slider whose index is the language ID minus
 * one. A D-pad press steps one language at once and loads it. If more languages remain in that
 * direction, the press also enables auto-repeat: after _TimeToStartSpeedUp, Update steps the
 * slider every _TimeBtwSpeedUp seconds without loading. On release, the language under the slider
 * is loaded if it differs from the last one loaded. The repeat state is then reset, as it is on
 * every selection change.
 */
using System;
using UnityEngine;

public class BtnSelectOptionLanguage : BtnSelectOption
{
    public VerticalSliderStringsConsole _ItemSlider;
    public Material _FontMaterial;

    // Change language easier.
    private int m_nCurrentValue;
    /// <summary>
    /// Repeat state: step direction (-1, 0 or 1), time held before repeating starts, and time since
    /// the last repeat step.
    /// </summary>
    private int m_nDeltaNextIndex;
    private float m_fTimerToSpeedUp;
    private float m_fTimerSpeedUp;

    /// <summary>
    /// With these defaults, holding for 1 s gives the press step plus two repeat steps, at about
    /// 0.75 s and 1 s.
    /// </summary>
    public float _TimeToStartSpeedUp = 0.5f;
    public float _TimeBtwSpeedUp = 0.25f;

    // Overriden inherited members.

    public override void Init()
    {
        base.Init();

        // The slider index is the language ID minus one, e.g. ID 3 puts the slider at index 2.
        _ItemSlider.SetValueNow((int)TSingleton<LocalizationManager>.singleton.SelectedLanguage - 1);
        _ItemSlider.SetVisible(false);

        enabled = false;

        // Also to hide fonts apharping.
        if (!LocalizationManager.FilterFonts)
        {
            // Changes the filter on the texture itself, so every text drawn with that texture is
            // affected.
            _FontMaterial.mainTexture.filterMode = FilterMode.Point;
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
            // Subtracting rather than zeroing keeps leftover time, so steps stay evenly spaced
            // across uneven frames.
            if (m_fTimerSpeedUp >= _TimeBtwSpeedUp)
            {
                m_fTimerSpeedUp -= _TimeBtwSpeedUp;

                // Repeat steps move only the slider; the language is loaded on release.
                _ItemSlider.Value += m_nDeltaNextIndex;
                // Repeating stops when the slider reaches MaxValue while moving down the list, or
                // 0 while moving up.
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

        // Reset change language easier.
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

        if (eButton == GamePad.EGamePadButton.DPadUp)
        {
            // Load language.
            LocalizationManager.ELanguageID eOriginalLanguageID = (LocalizationManager.ELanguageID)(_ItemSlider.Value + 1);
            // Up lowers the index and loads that language at once, unless the current language is
            // ENGLISH.
            if (eOriginalLanguageID != LocalizationManager.ELanguageID.ENGLISH)
            {
                _ItemSlider.Value--;
                TSingleton<LocalizationManager>.singleton.LoadLanguage((LocalizationManager.ELanguageID)(_ItemSlider.Value + 1));
            }

            // Change language easier.
            if (_ItemSlider.Value - 1 >= 0)
            {
                // Stores the loaded index so that release reloads only if repeating moved the
                // slider; repeat is armed only when an earlier index exists.
                m_nCurrentValue = _ItemSlider.Value;
                m_nDeltaNextIndex = -1;
                enabled = true;
            }
        }
        else if (eButton == GamePad.EGamePadButton.DPadDown)
        {
            // Load language.
            LocalizationManager.ELanguageID eOriginalLanguageID = (LocalizationManager.ELanguageID)(_ItemSlider.Value + 1);
            // Down mirrors up: it raises the index unless the current language is INDONESIAN, and
            // arms repeat only if a later index up to MaxValue exists.
            if (eOriginalLanguageID != LocalizationManager.ELanguageID.INDONESIAN)
            {
                _ItemSlider.Value++;
                TSingleton<LocalizationManager>.singleton.LoadLanguage((LocalizationManager.ELanguageID)(_ItemSlider.Value + 1));
            }

            // Change language easier.
            if (_ItemSlider.Value + 1 <= _ItemSlider.MaxValue)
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
            // E.g. pressing down at index 2 loads index 3, two repeat steps move to 5, and release
            // then loads 5; a quick tap leaves the slider at 3, so nothing reloads.
            if (_ItemSlider.Value != m_nCurrentValue)
            {
                TSingleton<LocalizationManager>.singleton.LoadLanguage((LocalizationManager.ELanguageID)(_ItemSlider.Value + 1));
                m_nCurrentValue = _ItemSlider.Value;
            }

            // Reset change language easier.
            m_nDeltaNextIndex = 0;
            m_fTimerSpeedUp = 0.0f;
            m_fTimerToSpeedUp = 0.0f;
            enabled = false;
        }
    }
}
