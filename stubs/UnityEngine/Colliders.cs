// Stand-ins for UnityEngine.Collider, BoxCollider, SphereCollider and Rigidbody. A collider's shape is a box
// (oriented with its transform) or a sphere in world space; Physics uses them for triggers and raycasts. A bare
// Collider (what a placeholder gets when asked for one) has no shape and touches nothing.
namespace UnityEngine
{
	public class Collider : Component
	{
		bool on = true;
		public bool isTrigger;
		public bool enabled { get => on; set => on = value; }

		/// <summary>World centre, unit axes and half sizes along them; sphere: identity axes and radius &gt;= 0.</summary>
		internal struct Shape { public Vector3 p, e; public Vector3[] ax; public float r; }
		internal virtual bool GetShape(out Shape s) { s = default; return false; }

		/// <summary>World axis-aligned box around the shape.</summary>
		public Bounds bounds
		{
			get
			{
				if (!GetShape(out var s)) return new Bounds(transform.position, Vector3.zero);
				var ext = new Vector3();
				for (int i = 0; i < 3; i++)
					ext[i] = Mathf.Abs(s.ax[0][i]) * s.e.x + Mathf.Abs(s.ax[1][i]) * s.e.y + Mathf.Abs(s.ax[2][i]) * s.e.z;
				return new Bounds(s.p, ext * 2f);
			}
		}
		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			Bounds b = bounds;
			return Vector3.Max(b.min, Vector3.Min(b.max, position));
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		internal override bool GetShape(out Shape s)
		{
			Transform t = transform;
			Quaternion q = t.rotation;
			Vector3 h = Vector3.Scale(size, t.lossyScale) * 0.5f;
			s = new Shape { p = t.TransformPoint(center), ax = new[] { q * Vector3.right, q * Vector3.up, q * Vector3.forward },
				e = new Vector3(Mathf.Abs(h.x), Mathf.Abs(h.y), Mathf.Abs(h.z)), r = -1f };
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override bool GetShape(out Shape s)
		{
			Vector3 l = transform.lossyScale;
			float r = radius * Mathf.Max(Mathf.Abs(l.x), Mathf.Max(Mathf.Abs(l.y), Mathf.Abs(l.z)));
			s = new Shape { p = transform.TransformPoint(center), ax = new[] { Vector3.right, Vector3.up, Vector3.forward }, e = new Vector3(r, r, r), r = r };
			return true;
		}
	}

	/// <summary>State only: nothing here moves bodies.</summary>
	public class Rigidbody : Component
	{
		public bool isKinematic, useGravity = true;
	}
}
