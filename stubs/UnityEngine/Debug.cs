// Stands in for the Unity engine: Debug (the log, to the console) and LayerMask (the layer names).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(Text(message));
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + Text(message));
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + Text(message));
		}

		public static void LogException(Exception exception)
		{
			Console.WriteLine("Exception: " + (exception != null ? exception.ToString() : "null"));
		}

		// Pauses the editor; a player has no editor to pause.
		public static void Break()
		{
		}

		static string Text(object message)
		{
			return message != null ? message.ToString() : "Null";
		}
	}

	public struct LayerMask
	{
		static readonly string[] s_builtin = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
		static readonly List<string> s_userLayers = new List<string>();
		const int FirstUserLayer = 8;

		// The masks are set in the engine's inspector, which is not here: every mask is empty.
		public static implicit operator int(LayerMask mask)
		{
			return 0;
		}

		// The engine's built-in layers, then each other name the game asks for gets the next free user layer (8 and up).
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
			{
				return -1;
			}
			int builtin = Array.IndexOf(s_builtin, layerName);
			if (builtin >= 0)
			{
				return builtin;
			}
			int index = s_userLayers.IndexOf(layerName);
			if (index < 0)
			{
				if (FirstUserLayer + s_userLayers.Count > 31)
				{
					return -1;
				}
				s_userLayers.Add(layerName);
				index = s_userLayers.Count - 1;
			}
			return FirstUserLayer + index;
		}

		internal static void Reset()
		{
			s_userLayers.Clear();
		}
	}
}
