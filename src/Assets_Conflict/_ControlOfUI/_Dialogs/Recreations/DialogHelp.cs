/*
 * Help screen that starts hidden with gamepad focus on BtnBack. Back or Escape plays the back
 * sound and fades the screen in; when the fade has covered the screen, this dialog and the fade
 * are hidden and DialogMainMenu is opened.
 */
using UnityEngine;

public class DialogHelp : TDialog
{
	private bool m_bDebugConsole;

	private int m_nPressedCounter;

	public DialogHelp()
	{
	}

	protected override void Start()
	{
		base.Start();
		Visible = false;
		base.SetGamePadSetFocus(GetDialogComponent("BtnBack"));
	}

	protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
		string name = coDialogComponent.name;
		string str = name;
		if (name != null)
		{
			if (str == "BtnBack")
			{
				EvBtnBackPressed();
			}
		}
	}

	private void EvBtnBackPressed()
	{
		TSingleton<DialogManager>.singleton.PlayDefaultSfxBtnBackPressed();
		FadeScreen.EventEndShowing += EvFadeScreenEndShowing;
		TSingleton<FadeScreen>.singleton.Visible = true;
	}

	public void EvFadeScreenEndShowing()
	{
		// Unsubscribes first, so each Back press runs this handler once and later fades reach only
		// other listeners.
		FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
		Visible = false;
		TSingleton<FadeScreen>.singleton.Visible = false;
		TSingleton<DialogManager>.singleton.ShowDialog("DialogMainMenu");
		m_nPressedCounter = 0;
	}

	public override void EvKeyESCPressed()
	{
		EvBtnBackPressed();
	}
}
