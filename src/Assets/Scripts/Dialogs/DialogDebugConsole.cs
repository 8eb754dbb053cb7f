/*
 * Debug console that starts hidden and lets sliders change the post-processing, quality and
 * anti-aliasing settings held by the QualityManager singleton. Named buttons run test actions such
 * as adding stars, unlocking stages or clearing saved data. Each slider works in the 0..1 range.
 * On release, the stored level moves one step in the drag's direction, and the slider is snapped
 * back onto that level's position. Resume starts the screen fade and waits for its end event,
 * which hides the console, opens "DialogHelp" and hides the fade again. The slider handlers added
 * in Start are removed in OnDestroy.
 */
using System;
using UnityEngine;


/*
 * In Game Debug console used to test everything.
 */
public class DialogDebugConsole : TDialog
{
    /// <summary>
    /// Raised by Resume or ESC right after the fade has been started, before it finishes.
    /// </summary>
    public static event Action	EventBtnResumePressed;


    public SliderHorizontal _SliderQuality;
    public SliderHorizontal _SliderResolutionScale;
    public SliderHorizontal _SliderPostpro;
    public SliderHorizontal _SliderAntiAliasing;

    TDialogComponent		m_COLastPressedButton	= null;


    public	DialogDebugConsole() {}

    public override void Awake() {
        base.Awake();
    }

    public override bool Visible {
        get { return base.Visible; }
        set { base.Visible = value;
        }
    }

    public override void OnDestroy() {
        base.OnDestroy();
        FadeScreen		.EventEndShowing	-= EvFadeScreenEndShowing;
        _SliderPostpro	.EventBtnUp			-= EvSliderPostproUp;
        _SliderPostpro	.EventBtnClick		-= EvSliderPostproClick;
        _SliderResolutionScale.EventBtnClick -= _EvSliderResolutionScaleClick;
        _SliderQuality	.EventBtnUp			-= _EvSliderQualityUp;
        _SliderQuality	.EventBtnClick		-= _EvSliderQualityClick;
        _SliderAntiAliasing.EventBtnUp		-= _EvSliderAntiAliasingUp;
        _SliderAntiAliasing.EventBtnClick	-= _EvliderAntiAliasingClick;
    }

    protected override void Start() {
        base.Start();
        Visible = false;
        GameInput.IsActive = true;

        _SliderPostpro	.EventBtnUp				+= EvSliderPostproUp;
        _SliderPostpro	.EventBtnClick			+= EvSliderPostproClick;
        _SliderResolutionScale.EventBtnClick	+= _EvSliderResolutionScaleClick;
        _SliderQuality	.EventBtnUp				+= _EvSliderQualityUp;
        _SliderQuality	.EventBtnClick			+= _EvSliderQualityClick;
        _SliderAntiAliasing.EventBtnUp			+= _EvSliderAntiAliasingUp;
        _SliderAntiAliasing.EventBtnClick		+= _EvliderAntiAliasingClick;

        SetGamePadSetFocus(GetDialogComponent("BtnResume"));

        // Sliders are synced to the current settings only when QualityManager exists; otherwise
        // they keep their scene values.
        if(TSingleton<QualityManager>.IsSingletonCreated) {
            _SliderPostpro.Value = TSingleton<QualityManager>.singleton.Postpro ? 1 : 0;
            UpdateQualitySlider();
            UpdateAntiAliasingSlider();
        }
    }

    void EvSliderPostproUp() {
        if(_SliderPostpro.Value != _SliderPostpro.PrevValue) {
            // Any drag snaps the on/off slider to the end it moved towards, e.g. PrevValue 0 and
            // Value 0.3 give 1; the result is then applied with 0.5 as threshold.
            _SliderPostpro.Value = _SliderPostpro.Value - _SliderPostpro.PrevValue >= 0 ? 1f : 0f;
        }
        EvBtnPostproEnabled(_SliderPostpro.Value > 0.5f);
    }

    void EvSliderPostproClick() {
        // Only a tap, where Value still equals PrevValue, toggles here; both are written so they
        // stay equal after the flip.
        if(_SliderPostpro.Value == _SliderPostpro.PrevValue) {
            if(_SliderPostpro.Value <= 0.5f) {
                _SliderPostpro.Value = 1f;
                _SliderPostpro.PrevValue = 1f;
            } else {
                _SliderPostpro.Value = 0f;
                _SliderPostpro.PrevValue = 0f;
            }
            EvBtnPostproEnabled(_SliderPostpro.Value > 0.5f);
        }
    }

    void EvBtnPostproEnabled(bool bEnabled) {
        TSingleton<QualityManager>.singleton.Postpro = bEnabled;
    }

    void _EvSliderResolutionScaleClick() {

    }

    void _EvSliderQualityUp() {
        if(_SliderQuality.Value != _SliderQuality.PrevValue) {
            // The step comes from the stored CustomQuality, not the slider position, so any drag
            // length moves one level: level 2 dragged from 0.5 to 0.8 becomes 3.
            int quality = (int)TSingleton<QualityManager>.singleton.CustomQuality;
            if(_SliderQuality.Value - _SliderQuality.PrevValue > 0) {
                quality++;
            } else {
                quality--;
            }
            // Levels run 0 to 4; at 4 a further upward drag stays 4 and the slider is just snapped
            // back.
            quality = Mathf.Clamp(quality, 0, 4);
            TSingleton<QualityManager>.singleton.CustomQuality = (CustomQualityLevel)quality;
            UpdateQualitySlider();
        }
    }

    void UpdateQualitySlider() {
        int quality = (int)TSingleton<QualityManager>.singleton.CustomQuality;
        // Maps level to slider position, e.g. 3 gives 0.75, and makes PrevValue equal so the next
        // release compares against it.
        _SliderQuality.PrevValue = _SliderQuality.Value = Mathf.InverseLerp(0f, 4f, quality);
    }

    void _EvSliderQualityClick() {

    }

    void _EvSliderAntiAliasingUp() {
        if(_SliderAntiAliasing.Value != _SliderAntiAliasing.PrevValue) {
            int antiAliasing = (int)TSingleton<QualityManager>.singleton.AntiAliasing;
            // Same one-step scheme as quality over levels 0 to 3; level 1 sits at about 0.333.
            antiAliasing += _SliderAntiAliasing.Value - _SliderAntiAliasing.PrevValue > 0 ? 1 : -1;
            TSingleton<QualityManager>.singleton.AntiAliasing = (AntiAliasingMode)Mathf.Clamp(antiAliasing, 0, 3);
            UpdateAntiAliasingSlider();
            // Runs after every drag release that moved the slider, even one clamped back to the
            // same level.
            ScreenManager.SetLowResolution(true);
        }
    }

    void UpdateAntiAliasingSlider() {
        int antiAliasing = (int)TSingleton<QualityManager>.singleton.AntiAliasing;
        _SliderAntiAliasing.PrevValue = _SliderAntiAliasing.Value = Mathf.InverseLerp(0f, 3f, antiAliasing);
    }

    void _EvliderAntiAliasingClick() {

    }


    protected override void	ButtonPressed(TDialogComponent  coDialogComponent, int nTouchID,  Camera coCamera) {
        m_COLastPressedButton = coDialogComponent;
        // Buttons are matched by GameObject name; a name not listed does nothing.
        switch(coDialogComponent.name) {
            case "BtnResume":
                EvBtnResumePressed();
                break;
            case "BtnStars":
                EvBtnStarsPressed();
                break;
            case "BtnUnlockAll":
                EvBtnUnlockAll();
                break;
            case "BtnCards":
                EvBtnCards();
                break;
            case "BtnResetCloud":
                EvBtnResetCloud();
                break;
            case "BtnPostproON":
                EvBtnPostproEnabled(true);
                break;
            case "BtnPostproOFF":
                EvBtnPostproEnabled(false);
                break;
            case "BtnIAP":
                PlayerPrefs.DeleteAll();
                break;
        }
    }

    public override void EvKeyESCPressed() {
        EvBtnResumePressed();
    }

    void EvBtnResumePressed() {
        TSingleton<FadeScreen>.singleton.Visible = true;
        // The handler removes itself when called, so each press adds one subscription that is used
        // once.
        FadeScreen.EventEndShowing +=  EvFadeScreenEndShowing;
        if(EventBtnResumePressed!= null)
            EventBtnResumePressed();
    }

    void EvBtnStarsPressed() {
        SaveGame.CurrentNumCollectedStars += 10000;
    }

    void EvBtnUnlockAll() {
		for(int i = 1; i <= 9; i++)
            PlayerPrefsWrapper.SetInt("Stage" + i + "Status", 3);
    }

    void EvBtnCards() {
    }

    void EvBtnResetCloud() {
        IDCloudWrapper.ClearCloud();
    }

    public void EvFadeScreenEndShowing() {
        FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
        Visible = false;
        // The help dialog is requested while the fade is still fully shown, and the fade is hidden
        // only afterwards.
        TSingleton<DialogManager>.singleton.ShowDialog("DialogHelp");
        TSingleton<FadeScreen>.singleton.Visible = false;
    }
}
