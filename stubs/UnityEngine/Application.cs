// Stands in for the Unity engine: Application (paths, levels, quit), Screen, Cursor and their enums.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaLocalAreaNetwork = 2
	}

	// The game only passes it along: none of its values is named.
	public enum ScreenOrientation
	{
	}

	public enum CursorMode
	{
		Auto = 0,
		ForceSoftware = 1
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public struct Resolution
	{
		public int width { get; set; }

		public int height { get; set; }
	}

	public static class Application
	{
		internal static readonly List<KeyValuePair<string, Action>> s_levels = new List<KeyValuePair<string, Action>>();
		static int s_pendingLevel = -1;
		static AsyncOperation s_pendingOperation;
		static string s_loadedLevelName = "";
		static NetworkReachability s_reachability = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static bool isEditor
		{
			// Fixed at false here, unlike Unity, which returns true when the game runs inside the
			// editor.
			get { return false; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static bool runInBackground { get; set; }

		public static int targetFrameRate { get; set; } = -1;

		public static string persistentDataPath
		{
			get
			{
				string path = Engine.PersistentDataPath;
				Directory.CreateDirectory(path);
				return path;
			}
		}

		// The folder the game's files are shipped in (the host's output folder).
		public static string dataPath
		{
			get { return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Replace('\\', '/'); }
		}

		public static NetworkReachability internetReachability
		{
			get { return s_reachability; }
			// Settable here, unlike Unity, where this property is read-only and reports the
			// device's connection.
			set { s_reachability = value; }
		}

		// ---- levels ----

		public static string loadedLevelName
		{
			get { return s_loadedLevelName; }
		}

		public static void LoadLevel(string name)
		{
			RequestLevel(s_levels.FindIndex(l => l.Key == name), name);
		}

		public static void LoadLevel(int index)
		{
			RequestLevel(index, "#" + index);
		}

		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			AsyncOperation op = new AsyncOperation();
			if (RequestLevel(s_levels.FindIndex(l => l.Key == levelName), levelName))
			{
				s_pendingOperation = op;
			}
			return op;
		}

		static bool RequestLevel(int index, string what)
		{
			if (index < 0 || index >= s_levels.Count)
			{
				Debug.LogError("Level '" + what + "' couldn't be loaded because it has not been added to the build settings.");
				return false;
			}
			s_pendingLevel = index;
			return true;
		}

		// At the end of the frame: everything not kept goes, the level's builder runs, and every behaviour hears of it.
		internal static void ProcessLevelLoad()
		{
			if (s_pendingLevel < 0)
			{
				return;
			}
			int index = s_pendingLevel;
			AsyncOperation op = s_pendingOperation;
			s_pendingLevel = -1;
			s_pendingOperation = null;
			string name = s_levels[index].Key;
			Debug.Log("Loading level: " + name);
			SceneState.DestroyRoots(true);
			s_loadedLevelName = name;
			Time.LevelLoaded();
			try
			{
				s_levels[index].Value();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			SceneState.SendToAll("OnLevelWasLoaded", index, true);
			if (op != null)
			{
				op.m_isDone = true;
			}
		}

		// ---- the rest ----

		public static void OpenURL(string url)
		{
			// Only logs the URL here, unlike Unity, which opens it with the system's default
			// handler.
			Debug.Log("OpenURL: " + url);
		}

		public static void Quit()
		{
			if (Engine.QuitRequested)
			{
				return;
			}
			Engine.QuitRequested = true;
			SceneState.SendToAll("OnApplicationQuit", null, false);
		}

		public static void CaptureScreenshot(string filename)
		{
			CaptureScreenshot(filename, 0);
		}

		// Nothing is drawn on the stand-in: the shot is a blank image of the screen's size.
		public static void CaptureScreenshot(string filename, int superSize)
		{
			int scale = Math.Max(1, superSize);
			Texture2D shot = new Texture2D(Screen.width * scale, Screen.height * scale);
			string path = Path.GetFullPath(filename);
			string folder = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(folder))
			{
				Directory.CreateDirectory(folder);
			}
			File.WriteAllBytes(path, shot.EncodeToPNG());
		}

		internal static void Reset()
		{
			s_levels.Clear();
			s_pendingLevel = -1;
			s_pendingOperation = null;
			s_loadedLevelName = "";
			s_reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			runInBackground = false;
			targetFrameRate = -1;
		}
	}

	public static class Screen
	{
		const int DefaultWidth = 1280;
		const int DefaultHeight = 720;

		static int s_width = -1;
		static int s_height;

		public static int width
		{
			get { Load(); return s_width; }
		}

		public static int height
		{
			get { Load(); return s_height; }
		}

		// The player starts at the size kept in "Screenmanager Resolution Width/Height", as the standalone player does.
		static void Load()
		{
			if (s_width < 0)
			{
				s_width = PlayerPrefs.GetInt("Screenmanager Resolution Width", DefaultWidth);
				s_height = PlayerPrefs.GetInt("Screenmanager Resolution Height", DefaultHeight);
			}
		}

		public static float dpi
		{
			// Fixed at 96 here, unlike Unity, which reports the display's DPI, or 0 when that is
			// unknown.
			get { return 96f; }
		}

		public static bool lockCursor { get; set; }

		public static bool showCursor { get; set; } = true;

		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		// The display modes of the stand-in's monitor, smallest first; the current size is among them.
		public static Resolution[] resolutions
		{
			get
			{
				int[,] sizes = { { 640, 480 }, { 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1280, 800 }, { 1366, 768 }, { 1600, 900 }, { 1920, 1080 } };
				List<Resolution> list = new List<Resolution>();
				bool hasCurrent = false;
				Load();
				for (int i = 0; i < sizes.GetLength(0); i++)
				{
					list.Add(new Resolution { width = sizes[i, 0], height = sizes[i, 1] });
					hasCurrent |= sizes[i, 0] == s_width && sizes[i, 1] == s_height;
				}
				if (!hasCurrent)
				{
					list.Add(new Resolution { width = s_width, height = s_height });
					list.Sort((a, b) => a.width != b.width ? a.width.CompareTo(b.width) : a.height.CompareTo(b.height));
				}
				return list.ToArray();
			}
		}

		/// <summary>
		/// The fullscreen flag is ignored here, while Unity also switches the fullscreen mode.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			if (width <= 0 || height <= 0)
			{
				return;
			}
			s_width = width;
			s_height = height;
		}

		internal static void Reset()
		{
			s_width = -1;
			lockCursor = false;
			showCursor = true;
			sleepTimeout = SleepTimeout.SystemSetting;
		}
	}

	public static class Cursor
	{
		internal static Texture2D s_texture;
		internal static Vector2 s_hotspot;

		/// <summary>
		/// Here the cursor mode is ignored and the texture and hotspot are only stored, while Unity
		/// changes the cursor on screen.
		/// </summary>
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
		{
			s_texture = texture;
			s_hotspot = hotspot;
		}
	}
}
