/*
 * Options entry that fades in an icon while selected, activates the confirm prompt on every
 * selection change, and then re-aligns the console buttons.
 */
using UnityEngine;

public class BtnSelectOptionReset : BtnSelectOption
{
    public DialogFadeInOut _Icon;
    public AlignConsoleButtons _AlignButtons;

    // Overriden inherited members.

    public override void Init()
    {
        // Inherited.
        base.Init();

        _Icon.SetVisible(false);
    }

    protected override void SetSelected(bool bSelected)
    {
        base.SetSelected(bSelected);

        _Icon.Visible = bSelected;
        _BtnConfirm.SetActive(true);
        _AlignButtons.Align();
    }

    public override void SetVisible(bool bVisible)
    {
        base.SetVisible(bVisible);
 
        _Icon.SetVisible(bVisible);
    }
}
