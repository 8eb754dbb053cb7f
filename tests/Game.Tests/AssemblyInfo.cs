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
