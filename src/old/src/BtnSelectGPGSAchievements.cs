/*
 * Option button that opens the achievements panel. Releasing the enter button blocks game input
 * for half a second, then shows the panel. Selecting the button shows the confirm button and fades
 * in both icon groups.
 */
using UnityEngine;
using System.Collections;

public class BtnSelectGPGSAchievements : BtnSelectOption {

	public DialogFadeInOut _FadeIcons;
	public DialogFadeInOut _IconGPGSFade;

	public override void EvGamePadButtonReleased( GamePad.EGamePadButton eButton, System.Action<TDialogComponent, int, Camera> performAction )
	{
		base.EvGamePadButtonReleased( eButton, performAction );

		// Press B
		if ( eButton == GamePad.EGamePadButton.ButtonEnter )
		{
			// Ponemos un delayed
			StartCoroutine( DelayedShowPanel() );			
		}
	}

	protected override void SetSelected( bool bSelected )
	{
		base.SetSelected( bSelected );

		if ( bSelected )
		{
			_BtnConfirm.SetActive( true );
		}

		_FadeIcons.Visible = bSelected;
		_IconGPGSFade.Visible = bSelected;
	}

	IEnumerator DelayedShowPanel()
	{
		// Input stays off during the wait so no other press is handled before the panel opens.
		GameInput.IsActive = false;
		yield return new WaitForSeconds(0.5f);
		GameInput.IsActive = true;
		
		TSingleton<IDGameCenterWrapper>.singleton.ShowPanelAchievements();
	}

	public override void Init()
	{
		base.Init();
		_FadeIcons.SetVisible( false );
	}
}
