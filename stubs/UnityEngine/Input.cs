// Stand-in for Unity's input (UnityEngine): no device; values a host or test may set.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		// What the host holds down this frame (keys, mouse buttons 0..2) and the touches.
		public static readonly HashSet<KeyCode> HeldKeys = new HashSet<KeyCode>();
		public static readonly List<Touch> Touches = new List<Touch>();
		public static Vector3 mousePosition { get; set; }
		public static int touchCount { get { return Touches.Count; } }
		public static Touch GetTouch(int index) { return Touches[index]; }
		public static bool GetKey(KeyCode key) { return HeldKeys.Contains(key); }
		/// <summary>
		/// GetKeyDown, GetMouseButtonDown and GetMouseButtonUp give false in this stub even for a
		/// key or button in HeldKeys, while Unity gives true on the frame it goes down or up.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetMouseButton(int button) { return HeldKeys.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
	}

	public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7 }

	public class TouchScreenKeyboard
	{
		public static bool hideInput { get; set; }
		public string text { get; set; }
		public bool active { get; set; }
		public bool done { get; set; }
		public bool wasCanceled { get; set; }
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
		{
			// No keyboard here: it closes at once, cancelled.
			return new TouchScreenKeyboard { text = text, active = false, done = true, wasCanceled = true };
		}
	}
}
