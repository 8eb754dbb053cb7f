/*
 * A dialog button that adds the dialog manager's default sounds to the base control's press, click
 * and gamepad handling, and shows _GameObjectDisabled while it is disabled.
 */
using UnityEngine;
using System;

public class TButton : TDialogComponent
{
    public GameObject _GameObjectDisabled;

    public override bool Enabled
    {
        get
        {
            return base.Enabled;
        }
        set
        {
            base.Enabled = value;

            if (_GameObjectDisabled != null)
            {
                _GameObjectDisabled.SetActive(!value);
            }
        }
    }

    public override bool EvBtnDown(Ray coRay, int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction)
    {
        bool bHit = base.EvBtnDown(coRay, nID, vPos, coCamera, performAction);

        // The press sound plays only when the press hit this button and a DialogManager exists.
        if (bHit && DialogManager.IsSingletonCreated)
        {
            DialogManager.singleton.PlayDefaultSfxBtnPressedDown();
        }

        return bHit;
    }

    public override bool EvBtnClick(int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction)
    {
        bool bClicked = base.EvBtnClick(nID, vPos, coCamera, performAction);

        if (bClicked)
        {
            // With no DialogManager the clip is null and nothing plays.
            PlayDefaultSfx(DialogManager.IsSingletonCreated ? DialogManager.singleton._DefaultSfxOnTouchClick : null);
        }

        return bClicked;
    }

    public override void EvGamePadBtnDown(Action<TDialogComponent, int, Camera> performAction)
    {
        if (IsActive && Enabled)
        {
            // The sound plays before the base call performs the action, under the same active and
            // enabled test.
            PlayDefaultSfx(DialogManager.IsSingletonCreated ? DialogManager.singleton._DefaultSfxOnTouchClick : null);
        }

        base.EvGamePadBtnDown(performAction);
    }
}
