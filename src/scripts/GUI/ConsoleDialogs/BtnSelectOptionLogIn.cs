/*
 * Options entry that fades its log-in icon in while selected and ties that icon's visibility to
 * the entry's own.
 */
using UnityEngine;

public class BtnSelectOptionLogIn : BtnSelectOption
{
    public DialogFadeInOut _FadeLogInIcon;

    // Overriden inherited members.

    protected override void SetSelected(bool bSelected)
    {
        base.SetSelected(bSelected);

        _FadeLogInIcon.Visible = bSelected;
    }

    public override void SetVisible(bool bVisible)
    {
        base.SetVisible(bVisible);

        _FadeLogInIcon.SetVisible(bVisible);
    }
}
