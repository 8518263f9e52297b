// Stand-in for UnityEngine.Camera: a perspective camera projecting from its transform (vertical fieldOfView,
// aspect of the Screen, looking along transform.forward). Nothing is drawn. Camera.current is only set while a
// camera renders, which never happens here, so it is null.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static readonly List<Camera> live = new List<Camera>(); // enabled cameras on active scene objects
		public float depth, fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);

		void OnEnable() => live.Add(this);
		void OnDisable() => live.Remove(this);

		/// <summary>The first enabled camera tagged "MainCamera" on an active object, else null.</summary>
		public static Camera main { get { foreach (var c in live) if (c && c.tag == "MainCamera") return c; return null; } }
		public static Camera mainCamera => main;
		public static Camera current => null;
		public float aspect => (float)Screen.width / Screen.height;

		float HalfHeight(float z) => z * (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = HalfHeight(l.z);
			return new Vector3(0.5f + 0.5f * l.x / (h * aspect), 0.5f + 0.5f * l.y / h, l.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
		/// <summary>z is the distance in front of the camera.</summary>
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = HalfHeight(v.z);
			return transform.position + transform.rotation * new Vector3((v.x * 2f - 1f) * h * aspect, (v.y * 2f - 1f) * h, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
		/// <summary>From the near plane, away from the camera through the viewport point (z ignored).</summary>
		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 o = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			return new Ray(o, o - transform.position);
		}
		public Ray ScreenPointToRay(Vector3 s) => ViewportPointToRay(new Vector3(s.x / Screen.width, s.y / Screen.height, 0f));

		internal bool Sees(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return v.z >= nearClipPlane && v.z <= farClipPlane && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f;
		}
	}
}
