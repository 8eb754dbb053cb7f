using System.Globalization;
using UnityEngine;

// The start: does the host's part on the engine stand-in. It registers the levels, loads the first one
// and runs the frames for a number of seconds (the first argument, 20 by default); the game's log is
// printed by the engine, with each level loaded, and each dialog shown is printed here.
// The saved progress is in Engine.PersistentDataPath (GAME_DATA_PATH).
public static class Program
{
	public static int Main(string[] args)
	{
		float fSeconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 20.0f;

		RegisterLevels();

		// The intro stage (Stage_0) goes on only through the animation events of its art, which is not here:
		// the start counts it as seen, as the intro does when it ends, so that the splash opens the main menu.
		SaveGame.IsIntroPlayed = true;

		Application.LoadLevel(0);
		Engine.Run(fSeconds);
		return 0;
	}

	// The levels that the game loads, the start first: the main menu, the stage selector and the stages that it loads.
	public static void RegisterLevels()
	{
		Engine.RegisterLevel("Start", Levels.BuildStart);
		Engine.RegisterLevel("MainMenu", () => Build(Levels.BuildMainMenu));
		Engine.RegisterLevel("StageSelector", () => Build(Levels.BuildStageSelector));
		for (int i = 1; i <= GlobalGameData.TOTAL_NUM_STAGES; ++i)
		{
			Engine.RegisterLevel("Stage_" + i, () => Build(Levels.BuildStageLevel));
		}
	}

	static void Build(System.Action build)
	{
		build();

		foreach (TDialog coDialog in UnityEngine.Object.FindObjectsOfType<TDialog>())
		{
			coDialog.EvDialogEndShowing += EvDialogEndShowing;
		}
	}

	static void EvDialogEndShowing(string strName)
	{
		System.Console.WriteLine("Dialog shown: " + strName);
	}
}
