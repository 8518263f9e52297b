// Stand-in for UnityEngine.Transform: local position/rotation/scale with parent/child math (world values are
// computed through the parent chain; lossyScale ignores skew).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform p;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;

		internal Transform() { }

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Quaternion localRotation { get => lr; set => lr = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

		public Vector3 position { get => p is null ? lp : p.TransformPoint(lp); set => lp = p is null ? value : p.InverseTransformPoint(value); }
		public Quaternion rotation { get => p is null ? lr : p.rotation * lr; set => lr = p is null ? value : Quaternion.Inverse(p.rotation) * value; }
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => p is null ? ls : Vector3.Scale(p.lossyScale, ls);
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
		public Vector3 up => rotation * Vector3.up;
		public Vector3 right => rotation * Vector3.right;

		public Vector3 TransformPoint(Vector3 v)
		{
			Vector3 w = lp + lr * Vector3.Scale(ls, v);
			return p is null ? w : p.TransformPoint(w);
		}
		public Vector3 InverseTransformPoint(Vector3 v)
		{
			if (p is not null) v = p.InverseTransformPoint(v);
			Vector3 l = Quaternion.Inverse(lr) * (v - lp);
			return new Vector3(Div(l.x, ls.x), Div(l.y, ls.y), Div(l.z, ls.z));
		}
		static float Div(float a, float b) => b == 0f ? 0f : a / b;
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

		/// <summary>Moves along the object's own axes (Space.Self).</summary>
		public void Translate(Vector3 translation) => position += TransformDirection(translation);
		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
		/// <summary>Turns about the object's own axes (Space.Self).</summary>
		public void Rotate(Vector3 eulerAngles) => lr = lr * Quaternion.Euler(eulerAngles);
		public void LookAt(Transform target) => LookAt(target.position);
		public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up);

		/// <summary>Setting the parent keeps the world position, rotation and (approximately) scale.</summary>
		public Transform parent { get => p; set => SetParent(value, true); }
		public void SetParent(Transform parent, bool worldPositionStays = true)
		{
			if (!parent) parent = null;
			if (ReferenceEquals(parent, p)) return;
			for (var t = parent; t is not null; t = t.p) if (ReferenceEquals(t, this)) return; // no cycles
			Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
			p?.children.Remove(this);
			p = parent;
			p?.children.Add(this);
			if (!worldPositionStays) return;
			position = wp; rotation = wr;
			ls = p is null ? ws : new Vector3(Div(ws.x, p.lossyScale.x), Div(ws.y, p.lossyScale.y), Div(ws.z, p.lossyScale.z));
		}
		public Transform root { get { var t = this; while (t.p is not null) t = t.p; return t; } }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		/// <summary>"a/b" below this transform, inactive children included. A missing path is made as placeholders.</summary>
		public Transform Find(string name)
		{
			string[] segs = name.Split('/');
			Transform t = Descend(this, segs, 0);
			if (t is not null) return t;
			t = this;
			int i = 0;
			for (Transform n; i < segs.Length && (n = t.children.Find(c => c.name == segs[i])) is not null; i++) t = n;
			// Unity's Find returns null for a path that does not exist; here the segments past the
			// deepest match are made as placeholder objects, so the result is never null.
			for (; i < segs.Length; i++) t = GameObject.MakePlaceholder(segs[i], t).transform;
			return t;
		}
		public Transform FindChild(string name) => Find(name);
		static Transform Descend(Transform t, string[] segs, int i)
		{
			if (i == segs.Length) return t;
			foreach (var c in t.children)
				if (c.name == segs[i]) { var r = Descend(c, segs, i + 1); if (r is not null) return r; }
			return null;
		}
	}
}
