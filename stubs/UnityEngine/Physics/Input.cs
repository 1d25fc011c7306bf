// Stand-in for UnityEngine.Input (Unity engine replacement, physics): mouse and keys set by the host, seen from the next frame; GetXDown/GetXUp true during that frame only.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		// Frames (Time.frameCount) at which a key's last press and release take effect. Mouse buttons are Mouse0...
		class KeyState
		{
			internal bool pressed;
			internal int downFrame = -1;
			internal int upFrame = -1;
		}

		static readonly Dictionary<KeyCode, KeyState> keys = new Dictionary<KeyCode, KeyState>();
		static Vector3 mouse;

		// Unity's key names for GetKeyDown(string).
		static readonly Dictionary<string, KeyCode> names = new Dictionary<string, KeyCode>
		{
			{ "backspace", KeyCode.Backspace }, { "tab", KeyCode.Tab }, { "clear", KeyCode.Clear }, { "return", KeyCode.Return },
			{ "pause", KeyCode.Pause }, { "escape", KeyCode.Escape }, { "space", KeyCode.Space }, { "delete", KeyCode.Delete },
			{ "enter", KeyCode.KeypadEnter }, { "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow }, { "right", KeyCode.RightArrow },
			{ "left", KeyCode.LeftArrow }, { "right shift", KeyCode.RightShift }, { "left shift", KeyCode.LeftShift },
			{ "right ctrl", KeyCode.RightControl }, { "left ctrl", KeyCode.LeftControl }, { "right alt", KeyCode.RightAlt },
			{ "left alt", KeyCode.LeftAlt }, { "menu", KeyCode.Menu }
		};

		static Input()
		{
			for (int i = 0; i < 10; i++)
			{
				names[i.ToString()] = KeyCode.Alpha0 + i;
			}
			for (char c = 'a'; c <= 'z'; c++)
			{
				names[c.ToString()] = (KeyCode)c;
			}
			for (int i = 0; i < 7; i++)
			{
				names["mouse " + i] = KeyCode.Mouse0 + i;
			}
			Engine.Resetting += () =>
			{
				keys.Clear();
				mouse = Vector3.zero;
			};
		}

		// In screen pixels from the bottom-left corner; z is 0.
		public static Vector3 mousePosition
		{
			get { return mouse; }
		}

		// No touches in the stand-in: taps come as mouse button 0.
		public static int touchCount
		{
			get { return 0; }
		}

		public static bool GetMouseButton(int button) { return GetKey(MouseKey(button)); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(MouseKey(button)); }

		public static bool GetKey(KeyCode key)
		{
			KeyState s;
			if (!keys.TryGetValue(key, out s))
			{
				return false;
			}
			int frame = Time.frameCount;
			// Held once the press took effect and until the release does; a press and release between the same
			// two frames is seen only as Down.
			return frame >= s.downFrame && (s.pressed || frame < s.upFrame);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			KeyState s;
			return keys.TryGetValue(key, out s) && s.downFrame == Time.frameCount;
		}

		public static bool GetKeyDown(string name) { return GetKeyDown(KeyByName(name)); }

		/// <summary>Stand-in only: moves the mouse to a screen point in pixels (origin bottom-left).</summary>
		public static void SetMousePosition(Vector3 position)
		{
			mouse = new Vector3(position.x, position.y, 0f);
		}

		/// <summary>Stand-in only: presses mouse button 0 (left), 1 (right) or 2 (middle); seen from the next frame.</summary>
		public static void PressMouseButton(int button)
		{
			PressKey(MouseKey(button));
		}

		/// <summary>Stand-in only: releases a mouse button; seen from the next frame.</summary>
		public static void ReleaseMouseButton(int button)
		{
			ReleaseKey(MouseKey(button));
		}

		/// <summary>Stand-in only: presses a key (any KeyCode value, also one with no name such as (KeyCode)10); seen from the next frame.</summary>
		public static void PressKey(KeyCode key)
		{
			KeyState s;
			if (!keys.TryGetValue(key, out s))
			{
				keys[key] = s = new KeyState();
			}
			if (!s.pressed)
			{
				s.pressed = true;
				s.downFrame = Time.frameCount + 1;
			}
		}

		/// <summary>Stand-in only: releases a key; seen from the next frame.</summary>
		public static void ReleaseKey(KeyCode key)
		{
			KeyState s;
			if (keys.TryGetValue(key, out s) && s.pressed)
			{
				s.pressed = false;
				s.upFrame = Time.frameCount + 1;
			}
		}

		static KeyCode MouseKey(int button)
		{
			if (button < 0 || button > 6)
			{
				throw new ArgumentException("Invalid mouse button index " + button + ".");
			}
			return KeyCode.Mouse0 + button;
		}

		static KeyCode KeyByName(string name)
		{
			KeyCode key;
			if (name == null || !names.TryGetValue(name.ToLowerInvariant(), out key))
			{
				throw new ArgumentException("Input Key named: " + name + " is unknown");
			}
			return key;
		}
	}
}
