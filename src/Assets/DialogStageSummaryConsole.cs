/*
 * Runs the end-of-stage score summary dialog. Showing it resets every stat animation, labels the
 * stage and waits for the fade screen to finish hiding. After a short delay it plays the stat
 * animations one after another, each finish callback adding that stat's points to the total and
 * starting the next. Enter or Escape skips straight to the final values while the animations run;
 * after they finish, either key moves on to the friends-rank dialog or the stage selector. Outside
 * tournament stages the dialog opens itself when the game-over dialog finishes showing.
 */
using UnityEngine;
using System.Collections.Generic;


public class DialogStageSummaryConsole : TDialog
{
	/// <summary>
	/// Input handlers branch on this; in WAITING_TO_START, Enter and Escape do nothing beyond the
	/// base handling.
	/// </summary>
	private enum EState
	{
		WAITING_TO_START = 0,
		ACTIVE,
		COMPLETED
	}
	
	/// <summary>
	/// Raised once, when the first stat animation starts after the delay.
	/// </summary>
	public static event System.Action 	EventStartAnimation = null;
	
	
	public string 						_LocalizationStageID 	= "ID_M_026";
	public TextMesh						_SelectedStage			= null;
	public StageSummaryStatAnim			_StatAnimBaseScore		= null;
	public StageSummaryStatAnim			_StatAnimSurvivors		= null;		
	public StageSummaryStatAnim			_StatAnimDestruction	= null;
	public StageSummaryStatAnim			_StatAnimStars			= null;
	public StageSummaryStatAnim			_StatAnimUntouched		= null;
	public StageSummaryStatAnim			_StatAnimAccuracy		= null;
	public StageSummaryStatAnim			_StatAnimSpeed			= null;
	public StageSummaryStatAnim			_StatAnimScoreMulti		= null;
	public StageSummaryStatAnimTotalScore _TotalScore			= null;
	
	/// <summary>
	/// Number of Next presses in a row while not logged in that still show the friends-rank dialog;
	/// after that, Next loads the stage selector instead.
	/// </summary>
	public int							_MaxNumNotLoggedIn		= 1;
	public float						_DelayStartAnim			= 0.5f;
	
	private EState						m_eState				= EState.WAITING_TO_START;
	
	
	// Properties ---------------------------------------------------	
	
	public override bool Visible
	{
		get
		{
			return base.Visible;
		}
		set
		{
			// Each show calls Init again, resetting the animations; hiding resets nothing.
			base.Visible = value;
			if (value)
			{
				Init();	
			}
		}
	}
	
	public override void Awake()
	{
		base.Awake();
		// Only non-tournament stages subscribe, so tournament stages never open this dialog
		// through the game-over event.
		if (GameSettings.IsSelectedTournamentStage == false)
		{
			DialogGameOver.EventEndShowing += InitAndShowDialog;
		}
	}	
	
	protected override void Start()
	{
		base.Start();
		Visible = false;
	}
	
	public override void OnDestroy()
	{
		// Removes all three handlers this class may add; removing one that was never added does
		// nothing for a C# event.
		FadeScreen.EventEndHiding -= EvFadeScreenEndHiding;
		DialogGameOver.EventEndShowing -= InitAndShowDialog;
		FadeScreen.EventEndShowing -= EvFadeScreenToDialogFriendsToBeatCompleted;
		base.OnDestroy();
	}
	
	private void Init()
	{
		_StatAnimBaseScore.Init();
		_StatAnimSurvivors.Init();
		_StatAnimDestruction.Init();
		_StatAnimStars.Init();
		_StatAnimUntouched.Init();
		_StatAnimAccuracy.Init();
		_StatAnimSpeed.Init();
		_StatAnimScoreMulti.Init();
		// The total receives the four stats that come after Stars in the sequence.
		_TotalScore.Init(new StageSummaryStatAnim[]{_StatAnimUntouched, _StatAnimAccuracy, _StatAnimSpeed, _StatAnimScoreMulti });
		
		// For example, stage 3 shows the localized text followed by " 03".
		_SelectedStage.text = TSingleton<LocalizationManager>.singleton.GetText(_LocalizationStageID) + " " + GameSettings.SelectedStage.ToString("D2");
		
		// Removing before adding keeps the handler subscribed only once, however often the dialog
		// is shown.
		FadeScreen.EventEndHiding -= EvFadeScreenEndHiding;
		FadeScreen.EventEndHiding += EvFadeScreenEndHiding;		
	}
	
	private void InitAndShowDialog()
	{
		TSingleton<DialogManager>.singleton.ShowDialog("DialogSummaryStage");
		// Forcing the fade screen visible and then hiding it gives a fade-out, and Init waits for
		// the end of that fade-out.
		TSingleton<FadeScreen>.singleton.SetVisble(true);
		TSingleton<FadeScreen>.singleton.Visible = false;		
	}
	
	public override void EvGamePadButtonPressed(GamePad.EGamePadButton eButton, int nGamePadId)
	{	
		base.EvGamePadButtonPressed(eButton, nGamePadId);
		if (eButton == GamePad.EGamePadButton.ButtonEnter)
		{
			if (m_eState == EState.ACTIVE)
			{
				FastForwardAnimation();
			}
			else if (m_eState == EState.COMPLETED)
			{
				EvBtnNextPressed();
			}
		}
	}
	
	private void EvBtnNextPressed()
	{		
		// Stored in PlayerPrefs, so the count carries across sessions until a logged-in press sets
		// it back to 0.
		int nNumTimesOpenedSFRNotLogged = PlayerPrefsWrapper.GetInt("DialogSFRNotLogged", 0);
		if (TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn == false)
		{
			nNumTimesOpenedSFRNotLogged ++;
		}
		else 
		{
			nNumTimesOpenedSFRNotLogged = 0;
		}
		PlayerPrefsWrapper.SetInt("DialogSFRNotLogged", nNumTimesOpenedSFRNotLogged);
		
		// With _MaxNumNotLoggedIn at 1, the first press while not logged in gives 1, which shows
		// the dialog; the second gives 2, which loads StageSelector.
		if (nNumTimesOpenedSFRNotLogged <= _MaxNumNotLoggedIn)
		{
			FadeScreen.EventEndShowing -= EvFadeScreenToDialogFriendsToBeatCompleted;
			FadeScreen.EventEndShowing += EvFadeScreenToDialogFriendsToBeatCompleted;
			TSingleton<FadeScreen>.singleton.Visible = true;
		}
		else
		{
			TSingleton<FadeScreen>.singleton.LoadLevel("StageSelector", true);
		}		
		
		TSingleton<FadeScreen>.singleton.PlaySfxMenuSelect();
	}
	
	private void EvFadeScreenToDialogFriendsToBeatCompleted()
	{
		// Unsubscribes itself so this handler runs once per fade-in.
		FadeScreen.EventEndShowing -= EvFadeScreenToDialogFriendsToBeatCompleted;
		// This dialog is hidden while the fade covers the screen, then the fade clears to reveal
		// the friends-rank dialog.
		Visible = false;
		TSingleton<DialogManager>.singleton.ShowDialog("DialogStageFriendsRank");
		TSingleton<FadeScreen>.singleton.Visible = false;
	}
	
	private void FastForwardAnimation()
	{
		_StatAnimBaseScore.FastForwardAnim(EvBaseScoreFinished);
		_StatAnimSurvivors.FastForwardAnim(EvSurvivorsFinished);
		_StatAnimDestruction.FastForwardAnim(EvDestructionFinished);		
		_StatAnimStars.FastForwardAnim(EvStarsFinished);
		_StatAnimUntouched.FastForwardAnim(EvUntouchedFinished);
		// Each later stat is given the stats that come before it among the last four.
		_StatAnimAccuracy.FastForwardAnim(EvAccuracyFinished, new StageSummaryStatAnim[]{ _StatAnimUntouched });
		_StatAnimSpeed.FastForwardAnim(EvSpeedFinished, new StageSummaryStatAnim[]{ _StatAnimUntouched, _StatAnimAccuracy });
		_StatAnimScoreMulti.FastForwardAnim(EvScoreMultiplierFinished, new StageSummaryStatAnim[]{ _StatAnimUntouched, _StatAnimAccuracy, _StatAnimSpeed });		
		
		// The total is rebuilt from scratch. If the seven stats add up to 400 and the multiplier's
		// ExtraPoints is 2, the total becomes 800.
		_TotalScore.TotalScore = _StatAnimBaseScore.ExtraPoints;
		_TotalScore.TotalScore += _StatAnimSurvivors.ExtraPoints;
		_TotalScore.TotalScore += _StatAnimDestruction.ExtraPoints;		
		_TotalScore.TotalScore += _StatAnimStars.ExtraPoints;
		_TotalScore.TotalScore += _StatAnimUntouched.ExtraPoints;
		_TotalScore.TotalScore += _StatAnimAccuracy.ExtraPoints;
		_TotalScore.TotalScore += _StatAnimSpeed.ExtraPoints;
		_TotalScore.TotalScore *= _StatAnimScoreMulti.ExtraPoints;
		_TotalScore.FastForwardAnim();
		
		m_eState = EState.COMPLETED;
	}
	
	/// <summary>
	/// Maps difficulty to 1, 6, 11 or 16; any other value gives 1.
	/// </summary>
	private int GetDifficultyMultiplier()
	{
		switch (GameSettings.SelectedDifficulty)
		{
		case EGameDifficulty.Default:
			return 1;			
		case EGameDifficulty.Hard:
			return 6;
		case EGameDifficulty.Insane:
			return 11;
		case EGameDifficulty.Nightmare:
			return 16;			
		}
		
		return 1;
	}
	
	// Callbacks --------------------------------------------	
	
	private void EvFadeScreenEndHiding()
	{
		// Unsubscribes first, so only one delayed start runs per show.
		FadeScreen.EventEndHiding -= EvFadeScreenEndHiding;
		StartCoroutine(DelayStartAnim());
	}
	
	private System.Collections.IEnumerator DelayStartAnim()
	{
		// During this wait the state stays WAITING_TO_START, so input is ignored.
		yield return new WaitForSeconds(_DelayStartAnim);
		
		m_eState = EState.ACTIVE;
		// Only the first animation starts here; each finish callback starts the next one.
		_StatAnimBaseScore.StartAnim(EvBaseScoreFinished);
		if (EventStartAnimation != null)
		{
			EventStartAnimation();
		}
	}
	
	private void EvBaseScoreFinished()
	{
		// Plain assignment, because Base Score is the first stat of a new run.
		_TotalScore.TotalScore = _StatAnimBaseScore.ExtraPoints;					
		_StatAnimSurvivors.StartAnim(EvSurvivorsFinished);			
	}
	
	private void EvSurvivorsFinished()
	{
		_TotalScore.TotalScore += _StatAnimSurvivors.ExtraPoints;		
		_StatAnimDestruction.StartAnim(EvDestructionFinished);
	}
	
	private void EvDestructionFinished()
	{
		_TotalScore.TotalScore += _StatAnimDestruction.ExtraPoints;		
		_StatAnimStars.StartAnim(EvStarsFinished);
	}
	
	private void EvStarsFinished()
	{
		_TotalScore.TotalScore += _StatAnimStars.ExtraPoints;
		// Starts the first active stat among Untouched, Accuracy and Speed, otherwise the
		// multiplier. A stat started after a skipped one is placed at the skipped stat's
		// InitLocalPos; for example, if Untouched is inactive, Accuracy plays in Untouched's
		// place.
		if(_StatAnimUntouched.IsActive)
		{
			_StatAnimUntouched.StartAnim(EvUntouchedFinished);
		}
		else if (_StatAnimAccuracy.IsActive)
		{
			_StatAnimAccuracy.StartAnim(EvAccuracyFinished, _StatAnimUntouched.InitLocalPos);
		}
		else if (_StatAnimSpeed.IsActive)
		{
			_StatAnimSpeed.StartAnim(EvSpeedFinished, _StatAnimUntouched.InitLocalPos);		
		}			
		else
		{			
			_StatAnimScoreMulti.StartAnim(EvScoreMultiplierFinished, _StatAnimUntouched.InitLocalPos);
		}
	}
	
	private void EvUntouchedFinished()
	{
		_TotalScore.TotalScore += _StatAnimUntouched.ExtraPoints;		
		// Same choice as after Stars. A stat that follows a skipped Accuracy takes Accuracy's
		// position.
		if (_StatAnimAccuracy.IsActive)
		{
			_StatAnimAccuracy.StartAnim(EvAccuracyFinished);
		}
		else if (_StatAnimSpeed.IsActive)
		{
			_StatAnimSpeed.StartAnim(EvSpeedFinished, _StatAnimAccuracy.InitLocalPos);		
		}			
		else
		{			
			_StatAnimScoreMulti.StartAnim(EvScoreMultiplierFinished, _StatAnimAccuracy.InitLocalPos);
		}
	}
	
	private void EvAccuracyFinished()
	{		
		_TotalScore.TotalScore += _StatAnimAccuracy.ExtraPoints;
		if (_StatAnimSpeed.IsActive)
		{
			// If Untouched was skipped, Accuracy sat in Untouched's slot, so Speed takes
			// Accuracy's own position.
			if (!_StatAnimUntouched.IsActive)
				_StatAnimSpeed.StartAnim(EvSpeedFinished, _StatAnimAccuracy.InitLocalPos);
			else
				_StatAnimSpeed.StartAnim(EvSpeedFinished);
		}			
		else
		{
			// Speed is inactive, so the multiplier plays in Speed's position.
			_StatAnimScoreMulti.StartAnim(EvScoreMultiplierFinished, _StatAnimSpeed.InitLocalPos);
		}
	}
	
	private void EvSpeedFinished()
	{
		_TotalScore.TotalScore += _StatAnimSpeed.ExtraPoints;
		_StatAnimScoreMulti.StartAnim(EvScoreMultiplierFinished, _StatAnimSpeed.InitLocalPos);
	}
	
	private void EvScoreMultiplierFinished()
	{
		EvAnimationCompleted();
	}
	
	private void EvAnimationCompleted()
	{
		// The hi-score check runs only at the natural end of the sequence.
		_TotalScore.CheckNewHiScore();
		m_eState = EState.COMPLETED;
	}
	
	public override void EvKeyESCPressed()
	{
		base.EvKeyESCPressed();
		// Escape behaves exactly like Enter.
		if (m_eState == EState.ACTIVE)
		{
			FastForwardAnimation();
		}
		else if (m_eState == EState.COMPLETED)
		{
			EvBtnNextPressed();
		}
	}
}
