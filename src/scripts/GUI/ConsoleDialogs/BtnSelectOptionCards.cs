/*
 * Options entry that counts as active only once CardsManager reports at least one collected card,
 * and plays the pad-down sound when pressed.
 */
using System;
using UnityEngine;

public class BtnSelectOptionCards : BtnSelectOption
{
    // Properties.
    public override bool IsActive { get { return TSingleton<CardsManager>.singleton.HasCollectedAnyCard; } }

    // Overriden inherited methods.

    public override void EvGamePadBtnDown(Action<TDialogComponent, int, Camera> performAction)
    {
        base.EvGamePadBtnDown(performAction);
        PlayAudio(_SfxGamePadBtnDown != null ? _SfxGamePadBtnDown : TSingleton<DialogManager>.singleton._DefaultSfxOnTouchDown);
    }
}
