// Stand-in for the Unity engine: Input (mouse, touches, keys, axes), fed from outside by the host or a test through feed* calls.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow, DownArrow, RightArrow, LeftArrow, Mouse0, Mouse1, Mouse2
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
		private static bool _mouseHeld, _mouseDown;
		private static readonly List<Touch> _touches = new List<Touch>();

		public static Vector3 mousePosition { get; private set; }
		public static int touchCount { get { return _touches.Count; } }
		public static Touch[] touches { get { return _touches.ToArray(); } }

		public static bool GetMouseButton(int pButton) { return pButton == 0 && _mouseHeld; }
		public static bool GetMouseButtonDown(int pButton) { return pButton == 0 && _mouseDown; }
		public static bool GetKey(KeyCode pKey) { return _held.Contains(pKey); }
		public static bool GetKeyDown(KeyCode pKey) { return _down.Contains(pKey); }
		public static string[] GetJoystickNames() { return new string[0]; }

		/// <summary>Arrow keys drive "Horizontal" and "Vertical", as Unity's default input settings do; other axes read 0.</summary>
		public static float GetAxis(string pName)
		{
			switch (pName) {
				case "Horizontal": return (GetKey(KeyCode.RightArrow) ? 1 : 0) - (GetKey(KeyCode.LeftArrow) ? 1 : 0);
				case "Vertical": return (GetKey(KeyCode.UpArrow) ? 1 : 0) - (GetKey(KeyCode.DownArrow) ? 1 : 0);
				default: return 0;
			}
		}

		public static void feedMouse(Vector3 pPosition, bool pHeld)
		{
			mousePosition = pPosition;
			if (pHeld && !_mouseHeld) _mouseDown = true;
			_mouseHeld = pHeld;
		}

		/// <summary>A finger down, moved or lifted at pPosition: Began on its first frame, Moved when fed again, Stationary when not, Ended on the frame it is lifted.</summary>
		public static void feedTouch(int pFinger, Vector3 pPosition, bool pHeld)
		{
			int _index = _touches.FindIndex(pTouch => pTouch.fingerId == pFinger);
			if (_index < 0) {
				if (pHeld) _touches.Add(new Touch { fingerId = pFinger, position = pPosition, phase = TouchPhase.Began });
				return;
			}
			Touch _touch = _touches[_index];
			_touch.position = pPosition;
			if (!pHeld) _touch.phase = TouchPhase.Ended;
			else if (_touch.phase != TouchPhase.Began) _touch.phase = TouchPhase.Moved;
			_touches[_index] = _touch;
		}

		public static void feedKey(KeyCode pKey, bool pHeld)
		{
			if (pHeld && _held.Add(pKey)) _down.Add(pKey);
			if (!pHeld) _held.Remove(pKey);
		}

		/// <summary>Called by the frame loop after each frame: the down edges and a lifted finger last one frame.</summary>
		internal static void endFrame()
		{
			_down.Clear();
			_mouseDown = false;
			_touches.RemoveAll(pTouch => pTouch.phase == TouchPhase.Ended);
			for (int i = 0; i < _touches.Count; i++) {
				Touch _touch = _touches[i];
				_touch.phase = TouchPhase.Stationary;
				_touches[i] = _touch;
			}
		}
	}
}
