// Stand-in for UnityEngine.Bounds: axis-aligned box.
namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center, extents;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

		public Vector3 size { get => extents * 2f; set => extents = value * 0.5f; }
		public Vector3 min { get => center - extents; set => SetMinMax(value, max); }
		public Vector3 max { get => center + extents; set => SetMinMax(min, value); }
		public void SetMinMax(Vector3 min, Vector3 max) { extents = (max - min) * 0.5f; center = min + extents; }
		public bool Contains(Vector3 p)
		{
			Vector3 lo = min, hi = max;
			return p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y && p.z >= lo.z && p.z <= hi.z;
		}
		public bool Intersects(Bounds b)
		{
			Vector3 lo = min, hi = max, blo = b.min, bhi = b.max;
			return lo.x <= bhi.x && hi.x >= blo.x && lo.y <= bhi.y && hi.y >= blo.y && lo.z <= bhi.z && hi.z >= blo.z;
		}
		public void Encapsulate(Vector3 p) => SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p));
		public void Encapsulate(Bounds b) { Encapsulate(b.min); Encapsulate(b.max); }
		// Slab test; distance 0 when the ray starts inside.
		public bool IntersectRay(Ray ray, out float distance)
		{
			float t0 = 0f, t1 = float.MaxValue; Vector3 lo = min, hi = max;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], d = ray.direction[i];
				if (System.Math.Abs(d) < 1e-12f) { if (o < lo[i] || o > hi[i]) { distance = 0; return false; } continue; }
				float a = (lo[i] - o) / d, c = (hi[i] - o) / d;
				if (a > c) { float t = a; a = c; c = t; }
				t0 = System.Math.Max(t0, a); t1 = System.Math.Min(t1, c);
				if (t0 > t1) { distance = 0; return false; }
			}
			distance = t0; return true;
		}
		public override string ToString() => "Center: " + center + ", Extents: " + extents;
	}
}
