// Stands in for the Unity engine: Input, the keys, mouse, axes, buttons and joysticks, as the host sets them through Engine.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		const int JoystickCount = 4;
		const int JoystickButtons = 20;

		// What the host has set, the state seen during this frame, and the state of the frame before.
		static readonly HashSet<KeyCode> s_keysSet = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_keysPrev = new HashSet<KeyCode>();
		static readonly HashSet<string> s_buttonsSet = new HashSet<string>();
		static HashSet<string> s_buttons = new HashSet<string>();
		static HashSet<string> s_buttonsPrev = new HashSet<string>();
		static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
		static string[] s_joystickNames = new string[0];
		static Vector3 s_mousePosition = Vector3.zero;

		// ---- keys ----

		public static bool GetKey(KeyCode key)
		{
			return Held(s_keys, key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return Held(s_keys, key) && !Held(s_keysPrev, key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return !Held(s_keys, key) && Held(s_keysPrev, key);
		}

		// JoystickButtonN is held while that button of any joystick is.
		static bool Held(HashSet<KeyCode> keys, KeyCode key)
		{
			if (keys.Contains(key))
			{
				return true;
			}
			int n = key - KeyCode.JoystickButton0;
			if (n >= 0 && n < JoystickButtons)
			{
				for (int j = 1; j <= JoystickCount; j++)
				{
					if (keys.Contains(KeyCode.JoystickButton0 + j * JoystickButtons + n))
					{
						return true;
					}
				}
			}
			return false;
		}

		public static bool anyKey
		{
			get { return s_keys.Count > 0; }
		}

		public static bool anyKeyDown
		{
			get
			{
				foreach (KeyCode k in s_keys)
				{
					if (!s_keysPrev.Contains(k))
					{
						return true;
					}
				}
				return false;
			}
		}

		// ---- mouse ----

		public static bool GetMouseButton(int button)
		{
			return GetKey(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return GetKeyDown(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return GetKeyUp(KeyCode.Mouse0 + button);
		}

		public static Vector3 mousePosition
		{
			get { return s_mousePosition; }
		}

		// ---- axes and buttons ----

		public static float GetAxis(string axisName)
		{
			float value;
			// An axis the host never set, or a null name, reads 0 in this stub, whereas the engine
			// throws an ArgumentException for an axis that is not set up in its input settings.
			return axisName != null && s_axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		public static float GetAxisRaw(string axisName)
		{
			// Gives exactly what GetAxis gives, because this stub applies no smoothing; in the
			// engine, GetAxis eases keyboard and button axes toward their target over time, and
			// only GetAxisRaw gives the unsmoothed value.
			return GetAxis(axisName);
		}

		public static bool GetButton(string buttonName)
		{
			return s_buttons.Contains(buttonName);
		}

		public static bool GetButtonDown(string buttonName)
		{
			return s_buttons.Contains(buttonName) && !s_buttonsPrev.Contains(buttonName);
		}

		public static bool GetButtonUp(string buttonName)
		{
			return !s_buttons.Contains(buttonName) && s_buttonsPrev.Contains(buttonName);
		}

		public static string[] GetJoystickNames()
		{
			return (string[])s_joystickNames.Clone();
		}

		// No accelerometer on the stand-in's machine: the device lies still.
		public static Vector3 acceleration
		{
			get { return Vector3.zero; }
		}

		// ---- for Engine ----

		internal static void SetKey(KeyCode key, bool down)
		{
			if (down)
			{
				s_keysSet.Add(key);
			}
			else
			{
				s_keysSet.Remove(key);
			}
		}

		internal static void SetButton(string name, bool down)
		{
			if (down)
			{
				s_buttonsSet.Add(name);
			}
			else
			{
				s_buttonsSet.Remove(name);
			}
		}

		internal static void SetAxis(string name, float value)
		{
			s_axes[name] = value;
		}

		internal static void SetMousePosition(Vector3 position)
		{
			s_mousePosition = position;
		}

		internal static void SetJoystickNames(string[] names)
		{
			s_joystickNames = names != null ? (string[])names.Clone() : new string[0];
		}

		// Latches what the host set: a change shows as Down/Up during exactly the next frame.
		internal static void BeginFrame()
		{
			s_keysPrev = s_keys;
			s_keys = new HashSet<KeyCode>(s_keysSet);
			s_buttonsPrev = s_buttons;
			s_buttons = new HashSet<string>(s_buttonsSet);
		}

		internal static void Reset()
		{
			s_keysSet.Clear();
			s_keys = new HashSet<KeyCode>();
			s_keysPrev = new HashSet<KeyCode>();
			s_buttonsSet.Clear();
			s_buttons = new HashSet<string>();
			s_buttonsPrev = new HashSet<string>();
			s_axes.Clear();
			s_joystickNames = new string[0];
			s_mousePosition = Vector3.zero;
		}
	}
}
