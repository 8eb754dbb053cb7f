using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide world: tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

internal static class TestRun
{
	// Each run keeps its saves in a folder of its own, so that nothing an earlier run saved changes this one.
	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void Init()
	{
		Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "GameTests-" + Guid.NewGuid().ToString("N"));
	}
}
