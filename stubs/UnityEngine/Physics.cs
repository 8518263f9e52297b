// Stand-in for UnityEngine.Physics, RaycastHit and LayerMask. No bodies move; what the game uses is triggers and
// raycasts. After each fixed step (PlayerLoop calls Simulate) every enabled collider on an active scene object is
// tested against those of other objects; a touching pair with at least one trigger, on layers not set apart with
// IgnoreLayerCollision, sends OnTriggerEnter, then OnTriggerStay each step, then OnTriggerExit (also when a side is
// deactivated, disabled or destroyed) to both objects. The pairs are collected before any message is sent.
// Raycasts hit box and sphere colliders (triggers too, as Unity 4 does), not from inside, nearest first.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		static readonly bool[] ignored = new bool[32 * 32];

		/// <summary>The project's layer collision matrix (Unity keeps it in the project settings; the host sets it).</summary>
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) => ignored[layer1 * 32 + layer2] = ignored[layer2 * 32 + layer1] = ignore;

		static List<(Collider c, Collider.Shape s)> Live(int mask)
		{
			var l = new List<(Collider, Collider.Shape)>();
			foreach (var g in GameObject.all)
				if (g.activeFlag && !g.destroyed && (mask & (1 << g.layer)) != 0)
					foreach (var c in g.comps)
						if (c is Collider k && k.enabled && k.GetShape(out var s)) l.Add((k, s));
			return l;
		}

		internal static void Simulate()
		{
			var l = Live(-1);
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < l.Count; i++)
				for (int j = i + 1; j < l.Count; j++)
				{
					Collider a = l[i].c, b = l[j].c;
					if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && !ignored[(a.gameObject.layer & 31) * 32 + (b.gameObject.layer & 31)] && Overlap(l[i].s, l[j].s))
						now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
				}
			var sends = new List<(Collider, Collider, string)>();
			foreach (var p in now) sends.Add((p.Item1, p.Item2, touching.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter"));
			foreach (var p in touching) if (!now.Contains(p)) sends.Add((p.Item1, p.Item2, "OnTriggerExit"));
			touching = now;
			foreach (var (a, b, m) in sends) { Tell(a, m, b); Tell(b, m, a); }
		}
		static void Tell(Collider to, string message, Collider other)
		{
			if (to && to.gameObject) to.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
		}

		static bool Overlap(Collider.Shape a, Collider.Shape b)
		{
			if (a.r >= 0f && b.r >= 0f) return (a.p - b.p).sqrMagnitude <= (a.r + b.r) * (a.r + b.r);
			if (a.r >= 0f || b.r >= 0f)
			{
				var (s, x) = a.r >= 0f ? (a, b) : (b, a);
				return (s.p - Closest(x, s.p)).sqrMagnitude <= s.r * s.r;
			}
			Vector3 d = b.p - a.p; // separating axis test of two oriented boxes
			for (int i = 0; i < 15; i++)
			{
				Vector3 ax = i < 3 ? a.ax[i] : i < 6 ? b.ax[i - 3] : Vector3.Cross(a.ax[(i - 6) / 3], b.ax[(i - 6) % 3]);
				if (ax.sqrMagnitude > 1e-10f && Mathf.Abs(Vector3.Dot(d, ax)) > Reach(a, ax) + Reach(b, ax)) return false;
			}
			return true;
		}
		static float Reach(Collider.Shape s, Vector3 ax) =>
			s.e.x * Mathf.Abs(Vector3.Dot(s.ax[0], ax)) + s.e.y * Mathf.Abs(Vector3.Dot(s.ax[1], ax)) + s.e.z * Mathf.Abs(Vector3.Dot(s.ax[2], ax));
		static Vector3 Closest(Collider.Shape x, Vector3 p)
		{
			Vector3 q = x.p;
			for (int i = 0; i < 3; i++) q += x.ax[i] * Mathf.Clamp(Vector3.Dot(p - x.p, x.ax[i]), -x.e[i], x.e[i]);
			return q;
		}

		static bool Cast(Collider.Shape s, Vector3 o, Vector3 d, out float t, out Vector3 n)
		{
			t = 0f; n = Vector3.zero;
			if (s.r >= 0f)
			{
				Vector3 m = o - s.p;
				float b = Vector3.Dot(m, d), c = m.sqrMagnitude - s.r * s.r, disc = b * b - c;
				if (c <= 0f || b > 0f || disc < 0f) return false;
				t = -b - Mathf.Sqrt(disc);
				n = (o + d * t - s.p).normalized;
				return true;
			}
			float t0 = float.NegativeInfinity, t1 = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float oi = Vector3.Dot(o - s.p, s.ax[i]), di = Vector3.Dot(d, s.ax[i]), e = s.e[i];
				if (Mathf.Abs(di) < 1e-9f) { if (Mathf.Abs(oi) > e) return false; continue; }
				float a = (-e - oi) / di, b = (e - oi) / di;
				if (Mathf.Min(a, b) > t0) { t0 = Mathf.Min(a, b); n = s.ax[i] * (di > 0f ? -1f : 1f); }
				t1 = Mathf.Min(t1, Mathf.Max(a, b));
			}
			if (t0 > t1 || t0 < 0f) return false;
			t = t0;
			return true;
		}
		static List<RaycastHit> Hits(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			var l = new List<RaycastHit>();
			Vector3 d = direction.normalized;
			if (d == Vector3.zero) return l;
			foreach (var (c, s) in Live(layerMask))
				if (Cast(s, origin, d, out float t, out Vector3 n) && t <= distance)
					l.Add(new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = c });
			l.Sort((x, y) => x.distance.CompareTo(y.distance));
			return l;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			var l = Hits(origin, direction, distance, layerMask);
			hitInfo = l.Count > 0 ? l[0] : default;
			return l.Count > 0;
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			Raycast(origin, direction, out _, distance, layerMask);
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			Hits(origin, direction, distance, layerMask).ToArray();
		public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			RaycastAll(ray.origin, ray.direction, distance, layerMask);
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider { get; internal set; }
		public Transform transform => collider ? collider.transform : null;
	}

	/// <summary>A bit mask of layers. NameToLayer knows Unity's built-in layers and the game's own ("Item",
	/// "BulletLayer"); the numbers of the game's layers stand for the project's, which are not here.</summary>
	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Item", "BulletLayer" };
		public int value { get; set; }
		public static implicit operator int(LayerMask m) => m.value;
		public static implicit operator LayerMask(int mask) => new LayerMask { value = mask };
		public static int NameToLayer(string layerName) => layerName == null ? -1 : Array.IndexOf(names, layerName);
	}
}
