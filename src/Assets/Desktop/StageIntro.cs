/*
 * Runs the intro stage by reacting to static Intro events: it hides the player when the intro
 * starts, shows it during the fly-in, raises EventStartGame five seconds later and sets the stage
 * state to Game once the flight ends. Handlers are added in Awake and removed in OnDestroy. On
 * destroy, a stage selection below 1 is replaced with stage 1 defaults, the intro is recorded as
 * played and the ship and upgrades are reset.
 */
using UnityEngine;

public class StageIntro : Stage
{
	public static event System.Action EventIntroGameOver;
	public static event System.Action EventBackToMainMenu;

    protected override string PlayerShipName
    {
        get { return "PlayerShips/PlayerShip4"; }
    }

    protected override void Awake()
    {
        base.Awake();
 
		Intro.EventIntroStarted += EvIntroStarted;
        Intro.EventIntroFlightFinished += EvIntroFlightFinished;
        Intro.EventIntroFlyInto += EvIntroFlyInto;
        // Both handlers on this event run when the flight finishes.
        Intro.EventIntroFlightFinished += EvIntroResetPornoPoints;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

		// The events are static, so without removal they would keep calling handlers on this
		// destroyed stage.
		Intro.EventIntroStarted -= EvIntroStarted;
        Intro.EventIntroFlightFinished -= EvIntroFlightFinished;
        Intro.EventIntroFlyInto -= EvIntroFlyInto;
        Intro.EventIntroFlightFinished -= EvIntroResetPornoPoints;

        // For example, a selected stage of 0 becomes 1, with default difficulty and the NORMAL
        // type.
        if( GameSettings.SelectedStage < 1 )
        {
            GameSettings.SelectedStage = 1;
            GameSettings.SelectedDifficulty = EGameDifficulty.Default;
            GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
            ResetPornoPoints(false);

			GameStatistics.Reset();
			GameStatistics.IntroLaunched();
			GameStatistics.IntroFinished();
			GameStatistics.Save();

			SaveGame.IsIntroPlayed = true;

            GameSettings.SelectedShip = 0;
            Player.CleanupCollectedUpgrades();
		}
    }
	
	public override void AddPornoPoints (int new_points)
	{

	}
	
	public override void ResetPornoPoints(bool bPlaySfx = false)
	{

	}
	
	public override void EvGameOver ()
    {
        ResetPornoPoints(false);
        GameStatistics.Reset();
		
		if (EventGameOver != null)
            EventGameOver();
				
		stage_state = eStageState.GameOver;

		// These run after the statistics reset, so the intro still counts as launched and finished
		// before EventIntroGameOver is raised.
		GameStatistics.IntroLaunched();
		GameStatistics.IntroFinished();
	
        if (EventIntroGameOver != null)
            EventIntroGameOver();
	}
	
	private void EvIntroStarted()
	{
		Player.singleton.gameObject.SetActive(false);
		
		GameStatistics.IntroLaunched();
	}
	
    private void EvIntroFlightFinished()
    {
        stage_state = eStageState.Game;
    }

    private void EvIntroResetPornoPoints()
    {
        ResetPornoPoints(false);
    }

    private void EvIntroFlyInto()
    {
		Player.singleton.gameObject.SetActive(true);
		
		// The method is found by its string name, so renaming DelayedStartGame requires changing
		// this string.
		Invoke("DelayedStartGame", 5.0f);
    }

	private void DelayedStartGame()
	{
		if (EventStartGame != null)
            EventStartGame();
	}

	private void FinishIntro()
    {
        GameSettings.SelectedStage = 1;
        GameSettings.SelectedDifficulty = EGameDifficulty.Default;
        GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;

		TSingleton<FadeScreen>.singleton.LoadLevel("MainMenu", true, false, false);
    }

}
