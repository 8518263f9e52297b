// Stand-in for UnityEngine.GameObject (Unity 3.x activation: each object's own `active` decides whether its scripts
// run; SetActiveRecursively sets a subtree). Also placeholders: scene/prefab content the code looks up but that
// nobody built is made blank on demand (see design.md "Scenes and prefabs are not written").
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		/// <summary>Live scene objects in creation order (not assets such as Resources.Load placeholders).</summary>
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> comps = new List<Component>();
		internal bool isPlaceholder, inScene, dontDestroy, activeFlag = true;
		readonly Transform tr;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool scene)
		{
			this.name = name;
			inScene = scene;
			tr = new Transform { go = this };
			comps.Add(tr);
			if (scene) all.Add(this);
		}

		public Transform transform => tr;
		public GameObject gameObject => this;
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";

		public bool active { get => activeFlag; set => PlayerLoop.SetActive(this, value); }
		public void SetActiveRecursively(bool state) => PlayerLoop.SetActiveRecursively(this, state);

		public Renderer renderer => GetComponent<Renderer>();
		public Collider collider => GetComponent<Collider>();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public Animation animation => GetComponent<Animation>();
		public Camera camera => GetComponent<Camera>();
		public GUITexture guiTexture => GetComponent<GUITexture>();
		public AudioSource audio => GetComponent<AudioSource>();

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type) => AddComponentInternal(type, null);
		internal Component AddComponentInternal(Type type, Component template)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			comps.Add(c);
			if (c is Behaviour b)
			{
				if (template is Behaviour tb) b.enabledFlag = tb.enabledFlag;
				if (inScene) PlayerLoop.Attach(b);
			}
			return c;
		}

		/// <summary>On a placeholder a missing (concrete) component is added blank, as the prefab would have carried it;
		/// not an iTween, which only a running tween puts on an object.</summary>
		public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
		public Component GetComponent(Type type)
		{
			foreach (var c in comps) if (type.IsInstanceOfType(c)) return c;
			return isPlaceholder && !type.IsAbstract && !type.IsInterface && type != typeof(Transform) && type != typeof(iTween) && typeof(Component).IsAssignableFrom(type)
				? AddComponent(type) : null;
		}
		public T[] GetComponents<T>() where T : Component
		{
			var l = new List<T>();
			foreach (var c in comps) if (c is T t) l.Add(t);
			return l.ToArray();
		}
		/// <summary>This object and its descendants; inactive objects are skipped unless asked for (their children are still searched: flat activation).</summary>
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
		{
			var l = new List<T>();
			Collect(tr, l, includeInactive);
			return l.ToArray();
		}
		static void Collect<T>(Transform t, List<T> l, bool inactive)
		{
			if (inactive || t.go.activeFlag) foreach (var c in t.go.comps) if (c is T x) l.Add(x);
			foreach (var ch in t.children) Collect(ch, l, inactive);
		}
		public T GetComponentInChildren<T>() where T : Component
		{
			var l = GetComponentsInChildren<T>();
			return l.Length > 0 ? l[0] : isPlaceholder ? GetComponent<T>() : null;
		}

		public void SendMessage(string methodName) => PlayerLoop.Send(this, methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => PlayerLoop.Send(this, methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => PlayerLoop.Send(this, methodName, value, options);
		public void SendMessage(string methodName, SendMessageOptions options) => PlayerLoop.Send(this, methodName, null, options);

		/// <summary>
		/// "A/B/C" matches an active object C whose parent is B and grandparent A ("/A/..." also needs A to be a root).
		/// Only the object's own `active` counts. If no object at all (active or not) has that path, a placeholder is made.
		/// </summary>
		public static GameObject Find(string name)
		{
			bool rooted = name.StartsWith("/");
			string[] segs = name.Trim('/').Split('/');
			bool any = false;
			foreach (var g in all)
				if (!g.destroyed && Matches(g.tr, segs, segs.Length - 1, rooted))
				{
					if (g.activeFlag) return g;
					any = true;
				}
			return any ? null : MakePath(segs, rooted);
		}
		static bool Matches(Transform t, string[] segs, int i, bool rooted)
		{
			for (; i >= 0; i--, t = t.parent)
				if (t == null || t.name != segs[i]) return false;
			return !rooted || t == null;
		}
		// Placeholder for a missing path: made under the deepest part of the path that exists.
		static GameObject MakePath(string[] segs, bool rooted)
		{
			for (int k = segs.Length - 1; k > 0; k--)
				foreach (var g in all)
					if (!g.destroyed && Matches(g.tr, segs, k - 1, rooted))
						return g.tr.Find(string.Join("/", segs, k, segs.Length - k)).gameObject;
			var root = MakePlaceholder(segs[0], null);
			return segs.Length == 1 ? root : root.tr.Find(string.Join("/", segs, 1, segs.Length - 1)).gameObject;
		}
		internal static GameObject MakePlaceholder(string name, Transform parent)
		{
			var g = new GameObject(name, parent == null || parent.go.inScene) { isPlaceholder = true };
			if (parent != null) g.tr.SetParent(parent, false);
			return g;
		}

		/// <summary>First active object with the tag; a placeholder (named after the tag) when no object has it.</summary>
		public static GameObject FindWithTag(string tag)
		{
			bool any = false;
			foreach (var g in all)
				if (!g.destroyed && g.tag == tag) { if (g.activeFlag) return g; any = true; }
			if (any) return null;
			var p = MakePlaceholder(tag, null);
			p.tag = tag;
			return p;
		}
	}
}
