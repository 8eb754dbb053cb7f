using System;
using System.Collections;
using UnityEngine;

public class BtnSelectGPGSLeaderboard : BtnSelectOption
{
    public DialogFadeInOut _FadeIcons;
    public DialogFadeInOut _IconGPGSFade;

    // Inherited members.

    public override void EvGamePadButtonReleased(GamePad.EGamePadButton eButton, Action<TDialogComponent, int, Camera> performAction)
    {
        base.EvGamePadButtonReleased(eButton, performAction);

        if (eButton == GamePad.EGamePadButton.ButtonEnter)
        {
            StartCoroutine(DelayedShowPanel());
        }
    }

    // Overriden inherited members.

    protected override void SetSelected(bool bSelected)
    {
        base.SetSelected(bSelected);

        // Button confirm if needed.
        if (bSelected)
        {
            // Must be active becaude when we press the DPad Up button to close, the _BtnConfirm is desactivate automatically.
            _BtnConfirm.SetActive(true);
        }

        // Icon fading.
        _FadeIcons.Visible = bSelected;

        // GPGS icon.
        _IconGPGSFade.Visible = bSelected;
    }

    private IEnumerator DelayedShowPanel()
    {
        // Disable input.
        GameInput.IsActive = false;

        // Wait.
        yield return new WaitForSeconds(0.5f);

        // Enable input.
        GameInput.IsActive = true;

        // Show panel.
        TSingleton<IDGameCenterWrapper>.singleton.ShowPanelLeaderboard();
    }

    public override void Init()
    {
        // Inherited.
        base.Init();

        // Icon fade.
        _FadeIcons.SetVisible(false);
    }
}
