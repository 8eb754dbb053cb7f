/*
 * Menu entry that calls the game-center wrapper's LogOut when the enter button is released. While
 * selected, it shows the confirm prompt and fades in its icon.
 */
using System;
using UnityEngine;

public class BtnSelectLogOut : BtnSelectOption
{
    public DialogFadeInOut _IconFade;

    // Inherited members.

    public override void EvGamePadButtonReleased(GamePad.EGamePadButton eButton, Action<TDialogComponent, int, Camera> performAction)
    {
        base.EvGamePadButtonReleased(eButton, performAction);

        if (eButton == GamePad.EGamePadButton.ButtonEnter)
        {
            // Acts on release, not press, and only after the base class has handled the event.
            TSingleton<IDGameCenterWrapper>.singleton.LogOut();
        }
    }

    // Overriden inherited members.

    protected override void SetSelected(bool bSelected)
    {
        base.SetSelected(bSelected);

        // Button confirm if needed.
        if (bSelected)
        {
            _BtnConfirm.SetActive(true);
        }

        // Icon fading.
        _IconFade.Visible = bSelected;
    }
}
