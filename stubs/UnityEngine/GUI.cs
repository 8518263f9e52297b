// Stand-ins for Unity's immediate-mode GUI (GUI, GUISkin, GUIStyle), GUITexture and Gizmos. Nothing is drawn.
// GUI keeps its matrix and group offsets so that a host click can reach a button: GUI.Click(point) with a point in
// screen pixels from the top-left (GUI space) makes the first GUI.Button drawn over that point in the next frame
// return true. Without a click every Button returns false. PlayerLoop calls BeginOnGUI before each OnGUI call
// (Unity starts each OnGUI with the identity matrix and no group).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		static readonly Stack<Vector2> groups = new Stack<Vector2>();
		static Vector2 offset;
		static Vector2? click;
		static int clickFrame;

		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static GUISkin skin { get; set; }

		internal static void BeginOnGUI() { matrix = Matrix4x4.identity; groups.Clear(); offset = Vector2.zero; }
		/// <summary>Host: a tap at this GUI-space pixel, seen by the OnGUI calls of the next frame.</summary>
		public static void Click(Vector2 point) { click = point; clickFrame = Time.frameCount; }

		public static void BeginGroup(Rect position) { groups.Push(offset); offset += new Vector2(position.x, position.y); }
		public static void BeginGroup(Rect position, string text, GUIStyle style) => BeginGroup(position);
		public static void EndGroup() { if (groups.Count > 0) offset = groups.Pop(); }
		public static void Box(Rect position, Texture image) { }
		public static void Box(Rect position, string text, GUIStyle style) { }
		public static void DrawTexture(Rect position, Texture image) { }
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb) =>
			Mathf.Clamp(value, Mathf.Min(leftValue, rightValue), Mathf.Max(leftValue, rightValue));

		public static bool Button(Rect position, string text, GUIStyle style)
		{
			if (click == null || Time.frameCount > clickFrame + 1) { click = null; return false; }
			Vector3 a = matrix.MultiplyPoint3x4(new Vector3(offset.x + position.x, offset.y + position.y, 0f));
			Vector3 b = matrix.MultiplyPoint3x4(new Vector3(offset.x + position.xMax, offset.y + position.yMax, 0f));
			Vector2 p = click.Value;
			if (p.x < Mathf.Min(a.x, b.x) || p.x >= Mathf.Max(a.x, b.x) || p.y < Mathf.Min(a.y, b.y) || p.y >= Mathf.Max(a.y, b.y)) return false;
			click = null;
			return true;
		}
	}

	public class GUISkin : Object { }

	public class GUIStyle
	{
		public string name = "";
		public static implicit operator GUIStyle(string styleName) => new GUIStyle { name = styleName };
	}

	/// <summary>A screen-space picture: state only.</summary>
	public class GUITexture : Behaviour
	{
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Texture texture;
		public Rect pixelInset;
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
