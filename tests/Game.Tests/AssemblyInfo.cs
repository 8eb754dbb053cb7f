using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide world: tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

internal static class TestRun
{
	// Each run keeps its saves, and the folders of the tests' own, in a folder of its own, deleted when the run ends,
	// so that nothing an earlier run saved changes this one.
	internal static readonly string Folder = Path.Combine(Path.GetTempPath(), "GameTests-" + Guid.NewGuid().ToString("N"));

	// A new world, and the game's static input as a fresh start has it, whatever an earlier test's keyboard or gamepad
	// left there: the mouse steers the ship, and the keyboard is the default gamepad, not locked.
	internal static void Reset()
	{
		Engine.Reset();
		GameSettings.ControlType = GameSettings.EControlType.TOUCH;
		GameInput.ForceGamepad(1);
		GameInput.LockDefaultGamePad(false);
	}

	// The start as a player runs it, the intro seen: its levels registered and the splash run up to the main menu; then
	// play. Returns what the game printed (each level loaded, each dialog shown and the game's log).
	internal static string Start(Action play)
	{
		Program.RegisterLevels();
		SaveGame.IsIntroPlayed = true;
		return Log(() =>
		{
			Application.LoadLevel(0);
			Engine.Run(8.0f);
			play();
		});
	}

	// What the game printed while it played.
	internal static string Log(Action play)
	{
		StringWriter coOut = new StringWriter();
		TextWriter coConsole = System.Console.Out;
		System.Console.SetOut(coOut);
		try
		{
			play();
		}
		finally
		{
			System.Console.SetOut(coConsole);
		}
		return coOut.ToString();
	}

	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void Init()
	{
		Engine.PersistentDataPath = Folder;
		AppDomain.CurrentDomain.ProcessExit += (sender, args) =>
		{
			if (Directory.Exists(Folder))
			{
				Directory.Delete(Folder, true);
			}
		};
	}
}
