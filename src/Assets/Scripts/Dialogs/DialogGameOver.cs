/*
 * Shows this dialog over an activated fade-out background when the static next-button event from
 * DialogGamePanel fires; EvGameOver and EvGameWon do the same. When the show animation ends, the
 * intro flag read in Awake picks the path: if set, the dialog hides itself and DialogGamePanel,
 * runs its end-of-hiding step and raises EventEndShowing; if not, it forces a garbage collection
 * and loads the MainMenu scene.
 */
using UnityEngine;
using System;

public class DialogGameOver : TDialog
{
    public new static event Action EventEndShowing;

    // Public fields
    public GameObject _FadeOutBgr;

    // Private fields
    private bool m_bIsIntroPlayed = true;

    public override void Awake()
    {
        base.Awake();

        // Read once here, so a later change to the saved flag does not change which branch
        // EvEndShowing takes.
        m_bIsIntroPlayed = SaveGame.IsIntroPlayed;
        DialogGamePanel.EventBtnNextPressed += EvBtnNextPressed;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        // The event is static, so without this the handler would keep a reference to this
        // destroyed dialog.
        DialogGamePanel.EventBtnNextPressed -= EvBtnNextPressed;
    }

    private void EvGameOver()
    {
        _FadeOutBgr.SetActive(true);
        TSingleton<DialogManager>.singleton.ShowDialog(name);
    }

    private void EvGameWon()
    {
        _FadeOutBgr.SetActive(true);
        TSingleton<DialogManager>.singleton.ShowDialog(name);
    }

    private void EvBtnNextPressed()
    {
        _FadeOutBgr.SetActive(true);
        TSingleton<DialogManager>.singleton.ShowDialog(name);
    }

    public override void EvEndShowing()
    {
        base.EvEndShowing();

        if (m_bIsIntroPlayed)
        {
            _DialogInOut.SetVisible(false);
            TSingleton<DialogManager>.singleton.HideDialog("DialogGamePanel");
            EvEndHiding();

            if (EventEndShowing != null)
                EventEndShowing();
        }
        else
        {
            System.GC.Collect();
            Application.LoadLevel("MainMenu");
        }
    }

    public override void EvEndHiding()
    {
        base.EvEndHiding();
    }

    public override void EvKeyESCPressed() { /* Disable default button event handler */ }
}
