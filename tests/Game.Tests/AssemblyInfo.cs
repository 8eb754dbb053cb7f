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
