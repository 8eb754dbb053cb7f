// Stands in for the Unity engine: Engine, the host's handle on the stand-in (run frames, register levels, feed input).
using System;
using System.IO;

namespace UnityEngine
{
	public static class Engine
	{
		static string s_persistentDataPath;

		// The folder of Application.persistentDataPath: GAME_DATA_PATH, else a folder under the system temp dir.
		public static string PersistentDataPath
		{
			get
			{
				if (string.IsNullOrEmpty(s_persistentDataPath))
				{
					string env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
					s_persistentDataPath = !string.IsNullOrEmpty(env) ? env : Path.Combine(Path.GetTempPath(), "UnityEngineStandIn", "persistent");
				}
				return s_persistentDataPath;
			}
			set
			{
				s_persistentDataPath = value;
				PlayerPrefs.Unload();
			}
		}

		public static bool QuitRequested { get; set; }

		// One frame: input edges, time, Start, the physics step (FixedUpdate, trigger messages), Update, invokes and coroutines, LateUpdate, OnGUI,
		// end-of-frame coroutines, pending destroys, pending level load. As the engine's delayed calls do, a behaviour made in the physics
		// step starts before Update, and one made in Update starts right after it (then has its LateUpdate in the same frame).
		public static void Step(float deltaTime)
		{
			Input.BeginFrame();
			Time.Advance(Math.Max(0f, deltaTime));
			SceneState.RunStarts();
			TriggerPhysics.Step();
			SceneState.RunStarts();
			SceneState.Broadcast("Update");
			SceneState.RunStarts();
			SceneState.ProcessInvokes();
			SceneState.ProcessCoroutines(false);
			SceneState.Broadcast("LateUpdate");
			SceneState.Broadcast("OnGUI");
			SceneState.ProcessCoroutines(true);
			SceneState.ProcessDestroys();
			Application.ProcessLevelLoad();
		}

		public static void Run(float seconds, float deltaTime = 1f / 60f)
		{
			if (deltaTime <= 0f)
			{
				throw new ArgumentOutOfRangeException("deltaTime");
			}
			int frames = (int)Math.Ceiling(seconds / deltaTime - 1e-4);
			for (int i = 0; i < frames; i++)
			{
				Step(deltaTime);
			}
		}

		// Levels are numbered in the order they are registered.
		public static void RegisterLevel(string name, Action build)
		{
			Application.s_levels.Add(new System.Collections.Generic.KeyValuePair<string, Action>(name, build));
		}

		// The application goes to the background (true) or comes back (false): behaviours hear OnApplicationPause.
		public static void SetPaused(bool paused)
		{
			SceneState.SendToAll("OnApplicationPause", paused, true);
		}

		public static void SetKey(KeyCode key, bool down)
		{
			Input.SetKey(key, down);
		}

		public static void SetMouseButton(int button, bool down)
		{
			Input.SetKey(KeyCode.Mouse0 + button, down);
		}

		public static void SetMousePosition(Vector3 position)
		{
			Input.SetMousePosition(position);
		}

		public static void SetAxis(string name, float value)
		{
			Input.SetAxis(name, value);
		}

		public static void SetButton(string name, bool down)
		{
			Input.SetButton(name, down);
		}

		public static void SetJoystickNames(params string[] names)
		{
			Input.SetJoystickNames(names);
		}

		// Back to a fresh start: every object goes at once (only OnDisable/OnDestroy run), levels, time, input, screen,
		// the quit flag and the loaded level are cleared, and PlayerPrefs are read again from the file on next use.
		public static void Reset()
		{
			SceneState.Clear();
			Application.Reset();
			Time.Reset();
			Input.Reset();
			Screen.Reset();
			Resources.Reset();
			LayerMask.Reset();
			HolderSettings.Reset();
			TriggerPhysics.Reset();
			PlayerPrefs.Unload();
			QuitRequested = false;
		}
	}
}
