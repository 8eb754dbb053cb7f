/*
 * Turns left/right input into leaderboard switch requests and up/down input into focus moves while
 * this component has focus. DPad Left and L1 raise EventSwitchLeaderboard with false, and DPad
 * Right and R1 raise it with true. Other buttons are ignored, and the component starts unselected
 * after base initialization.
 */
using UnityEngine;
using System;


public class GamePadTournamentMover : TDialogComponent
{
	// Events //
	public event System.Action<bool> EventSwitchLeaderboard; //true=next, false=prev //
	
	protected override void Awake()
	{
		base.Awake();

		IsSelected = false;
	}

	public override void EvGamePadButtonPressed(GamePad.EGamePadButton eButton, Action<TDialogComponent, int, Camera> performAction)
	{
		//R: GamePad-And-Keyboard //////////////////////////////
		
		switch (eButton)
		{
		case GamePad.EGamePadButton.DPadLeft:
			SwitchToNextLeaderboard(false);
			break;

		case GamePad.EGamePadButton.DPadRight:
			SwitchToNextLeaderboard(true);
			break;

		
		case GamePad.EGamePadButton.DPadUp:
			SetNextComponent(_PadData._OnPressedUp);
			break;
		
		case GamePad.EGamePadButton.DPadDown:
			SetNextComponent(_PadData._OnPressedDown);
			break;

		
		case GamePad.EGamePadButton.ButtonL1:
			SwitchToNextLeaderboard(false);
			break;

		case GamePad.EGamePadButton.ButtonR1:
			SwitchToNextLeaderboard(true);
			break;
		}
	}


	void SwitchToNextLeaderboard(bool bNext)
	{
		// With no subscribers, a left or right press does nothing.
		if(EventSwitchLeaderboard != null)
		{
			EventSwitchLeaderboard(bNext);
		}
	}
}
