// Stand-in for UnityEngine.Input, Touch, TouchPhase, KeyCode. The host feeds it (SetTouches, SetMouse, SetKey);
// the state stays until changed. Button down/up edges are worked out once per frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>
	/// Unity's KeyCode has many more members than the few listed here.
	/// </summary>
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Menu = 319
	}

	public static class Input
	{
		static Touch[] touchArr = new Touch[0];
		static Vector3 mouse;
		static bool held, wasHeld, down, up;
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

		public static void SetTouches(params Touch[] touches) { touchArr = touches ?? new Touch[0]; }
		public static void SetMouse(Vector3 position, bool down) { mouse = position; held = down; }
		public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }

		public static Touch[] touches => (Touch[])touchArr.Clone();
		public static int touchCount => touchArr.Length;
		public static Vector3 mousePosition => mouse;
		/// <summary>
		/// Only button 0 is tracked here, so buttons 1 and 2 always read false; Unity also reports
		/// the right and middle buttons.
		/// </summary>
		public static bool GetMouseButton(int button) => button == 0 && held;
		public static bool GetMouseButtonDown(int button) => button == 0 && down;
		public static bool GetMouseButtonUp(int button) => button == 0 && up;
		public static bool GetKey(KeyCode key) => keys.Contains(key);

		internal static void BeginFrame() { down = held && !wasHeld; up = !held && wasHeld; wasHeld = held; }
		internal static void Reset() { touchArr = new Touch[0]; mouse = Vector3.zero; held = wasHeld = down = up = false; keys.Clear(); }
	}
}
