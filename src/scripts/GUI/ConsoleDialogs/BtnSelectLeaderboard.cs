/*
 * Menu entry that shows a leaderboard while selected and scrolls it with the D-pad. A press
 * scrolls once and enables this component, so Update keeps scrolling every frame while up or down
 * is held. Update disables the component itself once neither direction is held, and a release
 * scrolls one more time.
 */
using System;
using UnityEngine;

public class BtnSelectLeaderboard : BtnSelectOption
{
    public LeaderboardControler _LeaderboardControler;

    // Methods.

    protected virtual void Start()
    {
        // Starts disabled so that Update runs only after a D-pad press enables it.
        enabled = false;
    }

    private void Update()
    {
        if (GameInput.GetGamePadKey(GamePad.EGamePadButton.DPadUp, -1))
        {
            _LeaderboardControler.ScrollUp();
        }
        else if (GameInput.GetGamePadKey(GamePad.EGamePadButton.DPadDown, -1))
        {
            _LeaderboardControler.ScrollDown();
        }
        else
        {
            // Ends the per-frame scrolling as soon as both directions are released.
            enabled = false;
        }
    }

    // Overriden methods.

    public override void SetVisible(bool bVisible)
    {
        base.SetVisible(bVisible);
        _LeaderboardControler.SetVisible(bVisible);
    }

    // Overriden inherited methods.

    protected override void SetSelected(bool bSelected)
    {
        base.SetSelected(bSelected);
        _LeaderboardControler.Visible = bSelected;

        if (bSelected)
        {
            _BtnConfirm.SetActive(false);
        }
    }

    public override void EvGamePadButtonPressed(GamePad.EGamePadButton eButton, Action<TDialogComponent, int, Camera> performAction)
    {
        base.EvGamePadButtonPressed(eButton, performAction);

        if (eButton == GamePad.EGamePadButton.DPadUp)
        {
            enabled = true;
            _LeaderboardControler.ScrollUp();
        }
        else if (eButton == GamePad.EGamePadButton.DPadDown)
        {
            enabled = true;
            _LeaderboardControler.ScrollDown();
        }
    }

    public override void EvGamePadButtonReleased(GamePad.EGamePadButton eButton, Action<TDialogComponent, int, Camera> performAction)
    {
        base.EvGamePadButtonReleased(eButton, performAction);

        if (eButton == GamePad.EGamePadButton.DPadUp)
        {
            _LeaderboardControler.ScrollUp();
        }
        else if (eButton == GamePad.EGamePadButton.DPadDown)
        {
            _LeaderboardControler.ScrollDown();
        }
    }
}
