// Stand-in for the Unity engine: Input (buttons, axes, touches and controllers, set by the start or tests).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static Dictionary<string, bool> held = new Dictionary<string, bool>();
		static HashSet<string> down = new HashSet<string>();
		static Dictionary<string, float> axes = new Dictionary<string, float>();
		static Touch[] _touches = new Touch[0];
		static string[] joysticks = new string[0];

		public static bool touchSupported;

		public static void SetButton(string name, bool isDown)
		{
			if (isDown && !GetButton(name)) down.Add(name);
			held[name] = isDown;
		}

		public static void SetAxis(string name, float value) { axes[name] = value; }
		public static void SetTouches(Touch[] touches) { _touches = touches ?? new Touch[0]; }
		public static void SetJoystickNames(string[] names) { joysticks = names ?? new string[0]; }

		/// <summary>
		/// An unknown name reads as false here, and as 0 in GetAxis; Unity throws for a button or
		/// axis that is not set up in its input settings.
		/// </summary>
		public static bool GetButton(string name) { return held.TryGetValue(name, out bool b) && b; }
		public static bool GetButtonDown(string name) { return down.Contains(name); }
		public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0f; }
		public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }
		public static string[] GetJoystickNames() { return (string[])joysticks.Clone(); }

		// After a frame: presses are no longer new, a touch that began is held, an ended one is gone.
		internal static void EndFrame()
		{
			down.Clear();
			var l = new List<Touch>();
			foreach (Touch t in _touches)
				if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
				{
					Touch n = t;
					if (n.phase == TouchPhase.Began || n.phase == TouchPhase.Moved) n.phase = TouchPhase.Stationary;
					l.Add(n);
				}
			_touches = l.ToArray();
		}

		internal static void Reset()
		{
			held.Clear();
			down.Clear();
			axes.Clear();
			_touches = new Touch[0];
			joysticks = new string[0];
			touchSupported = false;
		}
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
}
