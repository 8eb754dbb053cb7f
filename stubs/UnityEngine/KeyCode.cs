// Stands in for the Unity engine: KeyCode, the keys, mouse buttons and joystick buttons that Input reports.
namespace UnityEngine
{
	// The engine's numbers of the keys and buttons the game names; the other mouse and joystick buttons keep the engine's
	// numbers as the game and Input compute them from the first of their range (Mouse0 + n, JoystickButton0 + 20 * pad + n).
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha4 = 52,
		B = 98,
		KeypadEnter = 271,
		DownArrow = 274,
		F12 = 293,
		Mouse0 = 323,
		JoystickButton0 = 330,
		Joystick1Button0 = 350,
		Joystick1Button1 = 351,
		Joystick1Button2 = 352,
		Joystick1Button3 = 353,
		Joystick1Button4 = 354,
		Joystick1Button5 = 355,
		Joystick1Button6 = 356,
		Joystick1Button7 = 357,
		Joystick1Button8 = 358,
		Joystick1Button9 = 359,
		Joystick1Button10 = 360,
		Joystick1Button11 = 361,
		Joystick1Button12 = 362,
		Joystick1Button13 = 363,
		Joystick1Button14 = 364,
		Joystick1Button15 = 365,
		Joystick1Button19 = 369,
	}
}
