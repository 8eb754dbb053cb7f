/*
 * Lets a second gamepad join co-op play while this dialog is visible. Showing it refreshes the
 * join prompts, subscribes input and stage events, and opens the join window; hiding it drops
 * those subscriptions. Enter on a non-default pad, or mouse touch 0 standing in for pad 1, turns
 * on co-op, spawns the second player and locks the default pad. The dialog hides on second-player
 * connect, on game over, or after a delay once the game starts. EvEndHiding raises
 * EventCoopDeactivated only if the join window was still open.
 */
using UnityEngine;
using System;
using System.Collections;

public class DialogStartCoop : TDialog
{
	public GameObject _IconsRoot;
	public GameObject _Player2Disconnected;
	public GameObject _Player2PressA;
	public float _CoopIconsHideDelay = 3f;

	private bool m_bCoopActive = false;

	public static event Action EventCoopDeactivated;

	public override bool Visible { 
		get { return base.Visible; } 
		set { 
			base.Visible = value;
			if(value)
			{
				InitDialog();
			}
			else
			{
				UnregisterEvents();
			}
		}		
	}

	void InitDialog()
	{
		InitPads();
		RegisterEvents();
		m_bCoopActive = true;
	}

	override public void Awake()
	{
		base.Awake();
		_Player2PressA.SetActive(false);
		_Player2Disconnected.SetActive(false);
	}

	protected override void Start()
	{
		base.Start();
		// Hidden before subscribing to the next-button event, because hiding calls
		// UnregisterEvents, which would remove that subscription.
		Visible = false;

		FadeScreen.EventBtnNextPressed += EvDialogNewsBtnNextPressed;
	}

	public override void OnDestroy()
	{
		UnregisterEvents();
		base.OnDestroy();
	}

	void UnregisterEvents()
	{
		GameInput.EventGamePadDisconnected-= EvGamePadDisconnected;
		GameInput.EventGamePadConnected-= EvGamePadConnected;

		GameInput.EventGamePadButtonPressed -= EvGamePadButtonPressed;
		GameInput.EventTouchDownEx -= EvTouchDownEx;
		Stage.EventSecondPlayerConnected -= EvSecondPlayerConnected;
		Stage.EventStartGame -= EvStartGame;
		Stage.EventGameOver -= EvGameOver;
		DialogGamePanel.EventBtnPausePressed -= EvBtnPausePressed;
		DialogPauseMenu.EventBtnResumePressed -= EvBtnResumePressed;

		FadeScreen.EventBtnNextPressed -= EvDialogNewsBtnNextPressed;
	}

	void RegisterEvents()
	{
		// Clearing first keeps repeated shows from stacking handlers. It also detaches the
		// next-button handler, so that event can open the dialog only once.
		UnregisterEvents();

		GameInput.EventGamePadDisconnected+= EvGamePadDisconnected;
		GameInput.EventGamePadConnected+= EvGamePadConnected;

		GameInput.EventGamePadButtonPressed += EvGamePadButtonPressed;
		GameInput.EventTouchDownEx += EvTouchDownEx;
		Stage.EventSecondPlayerConnected += EvSecondPlayerConnected;
		Stage.EventStartGame += EvStartGame;
		Stage.EventGameOver += EvGameOver;
		DialogGamePanel.EventBtnPausePressed += EvBtnPausePressed;
		DialogPauseMenu.EventBtnResumePressed += EvBtnResumePressed;	

	}

	IEnumerator HideCoopIcons()
	{
		yield return new WaitForSeconds(_CoopIconsHideDelay);
		Visible = false;
	}


	public override void EvEndHiding()
	{
		if(m_bCoopActive)
		{
			// Reached only when nobody joined through this dialog, so the default pad lock follows
			// whatever co-op mode is currently set.
			GameInput.LockDefaultGamePad(GameSettings.CooperativeMode);
			m_bCoopActive = false;

			if(EventCoopDeactivated != null)
			{
				EventCoopDeactivated();
			}
		}

		base.EvEndHiding();
	}

	void EvGamePadButtonPressed(GamePad.EGamePadButton eButton, int nGamePadId)
	{
		base.EvGamePadButtonPressed(eButton, nGamePadId);

		if(eButton == GamePad.EGamePadButton.ButtonEnter)
		{
			EvGamePadStartPressed(nGamePadId);
		}
	}

	void EvTouchDownEx(int nID)
	{
		if(nID == 0 && GameSettings.MouseEnabled)
		{
			EvGamePadStartPressed(1);
		}
	}

	void EvGamePadStartPressed(int nGamePadId)
	{
		// Joins only while the window is open, from a pad other than the default, when not already
		// in co-op and not on a bonus stage. Clearing the flag first makes later presses and
		// EvEndHiding skip their work.
		if(m_bCoopActive 
			&& nGamePadId != GameInput.DefaultGamePadID 
				&& !GameSettings.CooperativeMode 
					&& GameSettings.SelectedStageType != GameSettings.EStageType.BONUS)
		{
			m_bCoopActive = false;
			GameSettings.CooperativeMode = true;

			TSingleton<Stage>.singleton.EvCreateSecondPlayer(nGamePadId);

			GameInput.LockDefaultGamePad(true);
		}


	}

	void EvSecondPlayerConnected()
	{
		if(GameSettings.IsSelectedNormalStage || GameSettings.IsSelectedTournamentStage)
		{
			_Player2PressA.SetActive(false);
			_Player2Disconnected.SetActive(false);
			Visible = false;
		}

	}

	void EvDialogNewsBtnNextPressed()
	{
		Visible = true;
	}

	void EvStartGame()
	{
		StartCoroutine(HideCoopIcons());
	}

	void EvGameOver()
	{
		m_bCoopActive = false;
		_Player2PressA.SetActive(false);
		_Player2Disconnected.SetActive(false);
		Visible = false;
	}

	void EvBtnPausePressed()
	{
		_IconsRoot.SetActive(false);
	}

	void EvBtnResumePressed()
	{
		_IconsRoot.SetActive(true);
	}
	
	void EvGamePadDisconnected(int nGamePadsNum)
	{
		InitPads();
	}

	void EvGamePadConnected(int nGamePadsNum)
	{
		InitPads();
	}

	void InitPads()
	{
		if(GameSettings.IsSelectedNormalStage || GameSettings.IsSelectedTournamentStage)
		{
			// Two or more pads outside co-op show the press prompt, and fewer than two show the
			// disconnected icon. Two or more pads in co-op show neither.
			_Player2PressA.SetActive(GameInput.GamePadsNum >= 2 && !GameSettings.CooperativeMode);
			_Player2Disconnected.SetActive(GameInput.GamePadsNum < 2);
		}

	}
}
