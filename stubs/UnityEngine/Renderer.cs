// Stand-ins for UnityEngine.Renderer, MeshRenderer, MeshFilter, Mesh and LineRenderer. Nothing is drawn. A renderer
// keeps its material(s) (reading `material` makes the renderer its own copy first, as Unity does) and its bounds
// (the MeshFilter's mesh bounds in world space). Once a frame PlayerLoop calls UpdateVisibility: an enabled renderer
// on an active object is visible while its bounds centre is inside Camera.main's view; on a change its object gets
// OnBecameVisible / OnBecameInvisible (also when a visible renderer is disabled, deactivated or destroyed).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		static readonly HashSet<Renderer> shown = new HashSet<Renderer>();
		bool on = true;
		Material shared;
		[NonSerialized] Material own; // the copy this renderer made (not carried into an Instantiate copy)
		[NonSerialized] bool visible;
		public bool castShadows = true, receiveShadows = true;

		public bool enabled { get => on; set => on = value; }
		public Material sharedMaterial { get => shared; set => shared = value; }
		public Material material
		{
			get
			{
				if (own == null || !ReferenceEquals(own, shared))
					shared = own = shared ? new Material(shared) { name = shared.name + " (Instance)" } : new Material((Shader)null);
				return own;
			}
			set => shared = own = value;
		}

		public Bounds bounds
		{
			get
			{
				Transform t = transform;
				MeshFilter f = null;
				foreach (var c in gameObject.comps) if (c is MeshFilter m) { f = m; break; }
				if (f == null || f.sharedMesh == null) return new Bounds(t.position, Vector3.zero);
				Bounds l = f.sharedMesh.bounds, w = new Bounds(t.TransformPoint(l.center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					w.Encapsulate(t.TransformPoint(l.center + Vector3.Scale(l.extents, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
				return w;
			}
		}

		internal static void UpdateVisibility()
		{
			Camera cam = Camera.main;
			var changes = new List<Renderer>();
			var seen = new HashSet<Renderer>();
			foreach (var g in GameObject.all)
				if (g.activeFlag && !g.destroyed)
					foreach (var c in g.comps)
						if (c is Renderer r && r.on)
						{
							seen.Add(r);
							if ((cam != null && cam.Sees(r.bounds.center)) != r.visible) changes.Add(r);
						}
			foreach (var r in shown) if (!seen.Contains(r)) changes.Add(r);
			foreach (var r in changes)
			{
				r.visible = !r.visible;
				if (r.visible) shown.Add(r); else shown.Remove(r);
				if (r && r.gameObject) r.gameObject.SendMessage(r.visible ? "OnBecameVisible" : "OnBecameInvisible", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		/// <summary>A blank mesh is made when there is none (a placeholder's filter).</summary>
		public Mesh mesh { get => sharedMesh ??= new Mesh(); set => sharedMesh = value; }
	}

	/// <summary>Only its local bounds (a blank mesh has empty bounds at the origin).</summary>
	public class Mesh : Object
	{
		public Bounds bounds { get; set; }
	}

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[2];
		public void SetWidth(float start, float end) { }
		public void SetVertexCount(int count) => Array.Resize(ref positions, count);
		public void SetPosition(int index, Vector3 position) => positions[index] = position;
	}
}
