// Stands in for Unity's player loop (the engine's own frame driver): the host calls Frame()/Run(n).
// Messages are found by name through reflection (non-public too; the most derived declaration wins) and cached per type.
// An exception in a message is logged and the frame goes on, as in Unity; it is also kept in PlayerLoop.Exceptions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		/// <summary>Real (unscaled) time of one frame.</summary>
		public const float FrameTime = 1f / 24f;
		/// <summary>Exceptions thrown by game code inside messages, coroutines and posted actions since Reset.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		enum Msg { Awake, OnEnable, OnDisable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDestroy }
		static readonly string[] msgNames = Enum.GetNames(typeof(Msg));
		static readonly Dictionary<Type, MethodInfo[]> msgCache = new Dictionary<Type, MethodInfo[]>();
		static readonly Dictionary<(Type, string, int), MethodInfo> sendCache = new Dictionary<(Type, string, int), MethodInfo>();
		static readonly HashSet<string> reported = new HashSet<string>();

		/// <summary>Every scene behaviour in creation order (the order of Update calls).</summary>
		internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
		static readonly List<Behaviour> pending = new List<Behaviour>();
		static int deferDepth;
		static List<Action> posted = new List<Action>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<(Object o, double at)> timed = new List<(Object, double)>();
		static bool dirty;
		static double fixedAcc;

		public static void Run(int frames) { for (int i = 0; i < frames; i++) Frame(); }

		public static void Frame()
		{
			Time.BeginFrame();
			Input.BeginFrame();
			var actions = posted;
			posted = new List<Action>();
			foreach (var a in actions) Guard(a);

			int n = behaviours.Count;
			for (int i = 0; i < n; i++)
			{
				var b = behaviours[i];
				if (!b.started && b.live && !b.destroyed) { b.started = true; Call(b, Msg.Start); }
			}

			// Fixed steps on scaled time: none at timeScale 0.
			fixedAcc += Time.deltaTime;
			for (int steps = 0; Time.fixedDeltaTime > 0f && fixedAcc >= Time.fixedDeltaTime - 1e-6 && steps < 20; steps++)
			{
				fixedAcc -= Time.fixedDeltaTime;
				Time.fixedT += Time.fixedDeltaTime;
				Time.inFixed = true;
				try { Tick(Msg.FixedUpdate); Guard(Physics.Simulate); }
				finally { Time.inFixed = false; }
			}
			Tick(Msg.Update);
			Coroutine.RunAll();
			Tick(Msg.LateUpdate);
			Guard(Renderer.UpdateVisibility);
			Tick(Msg.OnGUI);
			Tick(Msg.OnGUI);

			for (int i = 0; i < timed.Count; i++)
				if (Time.t >= timed[i].at - 1e-9) { QueueDestroy(timed[i].o, 0f); timed.RemoveAt(i--); }
			for (int i = 0; i < destroyQueue.Count; i++) DestroyNow(destroyQueue[i]);
			destroyQueue.Clear();
			Compact();
			Application.EndOfFrame();
		}

		/// <summary>Destroys every object (DontDestroyOnLoad ones too, with OnDisable/OnDestroy) and resets Time, Input,
		/// Screen, Random's seed, placeholders and Resources' cache, a pending level load and Application.quitRequested.
		/// Registered levels and PlayerPrefs stay.</summary>
		public static void Reset()
		{
			DestroyRoots(true);
			GameObject.all.Clear(); behaviours.Clear(); pending.Clear(); deferDepth = 0;
			posted.Clear(); destroyQueue.Clear(); timed.Clear(); Coroutine.Clear();
			fixedAcc = 0; dirty = false;
			Time.Reset(); Input.Reset(); Screen.Reset(); Resources.Reset(); Application.Reset();
			Random.Reseed();
			Exceptions.Clear(); reported.Clear();
		}

		/// <summary>Runs the action at the start of the next frame.</summary>
		internal static void Post(Action a) => posted.Add(a);

		static void Tick(Msg m)
		{
			int n = behaviours.Count;
			for (int i = 0; i < n; i++)
			{
				var b = behaviours[i];
				if (b.started && b.live && !b.destroyed) Call(b, m);
			}
		}

		static void Call(Behaviour b, Msg m)
		{
			var ms = b.messages ??= Messages(b.GetType());
			if (ms[(int)m] == null) return;
			if (m == Msg.OnGUI) GUI.BeginOnGUI(); // identity matrix, no group: GUI.cs's header
			Invoke(b, ms[(int)m], null);
		}
		static void Invoke(Behaviour b, MethodInfo mi, object[] args)
		{
			try
			{
				// A message may be a coroutine (IEnumerator Start()).
				if (mi.Invoke(b, args) is IEnumerator e && b is MonoBehaviour mb) mb.StartCoroutine(e);
			}
			catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
		}
		static void Guard(Action a) { try { a(); } catch (Exception e) { Report(e); } }
		internal static void Report(Exception e)
		{
			Exceptions.Add(e);
			string key = e.GetType().Name + ": " + e.Message;
			// The trace (without the reflection frames) once per distinct error, one line when it repeats.
			string site = e.TargetSite == null ? "" : " at " + e.TargetSite.DeclaringType?.Name + "." + e.TargetSite.Name;
			if (!reported.Add(key + site)) { System.Console.WriteLine("Exception (again): " + key + site); return; }
			var trace = new List<string>((e.StackTrace ?? "").Split('\n'));
			trace.RemoveAll(l => l.Contains(" System.Reflection.") || l.Contains("InvokeStub_"));
			System.Console.WriteLine("Exception: " + key + "\n" + string.Join("\n", trace));
		}

		static MethodInfo[] Messages(Type t)
		{
			if (msgCache.TryGetValue(t, out var r)) return r;
			r = new MethodInfo[msgNames.Length];
			for (int i = 0; i < r.Length; i++) r[i] = FindMethod(t, msgNames[i], 0);
			return msgCache[t] = r;
		}
		static MethodInfo FindMethod(Type type, string name, int args)
		{
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == args && !m.IsGenericMethodDefinition) return m;
			return null;
		}

		/// <summary>SendMessage: every behaviour of the object (disabled ones too); a receiver without parameter ignores
		/// the value. A missing receiver is only logged (RequireReceiver), never thrown.</summary>
		internal static void Send(GameObject g, string name, object value, SendMessageOptions options)
		{
			bool found = false;
			foreach (var c in g.comps.ToArray())
			{
				if (!(c is Behaviour b) || b.destroyed) continue;
				Type t = b.GetType();
				if (!sendCache.TryGetValue((t, name, 1), out var m1)) sendCache[(t, name, 1)] = m1 = FindMethod(t, name, 1);
				if (!sendCache.TryGetValue((t, name, 0), out var m0)) sendCache[(t, name, 0)] = m0 = FindMethod(t, name, 0);
				Type p = m1?.GetParameters()[0].ParameterType;
				bool fits = p != null && (value == null ? !p.IsValueType : p.IsInstanceOfType(value));
				if (fits && (value != null || m0 == null)) Invoke(b, m1, new[] { value });
				else if (m0 != null) Invoke(b, m0, null);
				else continue;
				found = true;
			}
			if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogWarning("SendMessage " + name + " has no receiver!");
		}

		// ---- creation and activation ----

		/// <summary>A behaviour was added to a scene object: Awake (and OnEnable) now if the object is active.</summary>
		internal static void Attach(Behaviour b)
		{
			behaviours.Add(b);
			if (b.go.activeFlag) Wake(b);
		}
		static void Wake(Behaviour b)
		{
			if (deferDepth > 0) { if (!b.pending) { b.pending = true; pending.Add(b); } return; }
			if (b.destroyed || !b.go.activeFlag) return;
			if (!b.awoken) { b.awoken = true; Call(b, Msg.Awake); }
			if (b.enabledFlag && !b.live && b.go.activeFlag && !b.destroyed) { b.live = true; Call(b, Msg.OnEnable); }
		}
		static void Sleep(Behaviour b)
		{
			if (b.live) { b.live = false; Call(b, Msg.OnDisable); }
		}
		/// <summary>Runs build with Awake/OnEnable held back, then sends them in creation order (a scene load or an
		/// Instantiate: the whole hierarchy exists before the first Awake).</summary>
		internal static void Defer(Action build)
		{
			deferDepth++;
			try { build(); }
			finally
			{
				if (--deferDepth == 0)
					while (pending.Count > 0)
					{
						var l = pending.ToArray();
						pending.Clear();
						foreach (var b in l) { b.pending = false; Wake(b); }
					}
			}
		}

		internal static void SetEnabled(Behaviour b, bool v)
		{
			if (b.enabledFlag == v) return;
			b.enabledFlag = v;
			if (b.go is null || !b.go.inScene || b.destroyed) return;
			if (!v) Sleep(b);
			else if (b.go.activeFlag) Wake(b);
		}
		internal static void SetActive(GameObject g, bool v)
		{
			if (g.activeFlag == v) return;
			g.activeFlag = v;
			Activated(g, v);
		}
		/// <summary>Sets the flags of the whole subtree first, then sends the messages top-down.</summary>
		internal static void SetActiveRecursively(GameObject g, bool v)
		{
			var list = new List<GameObject>();
			Subtree(g.transform, list);
			list.RemoveAll(x => x.activeFlag == v);
			foreach (var x in list) x.activeFlag = v;
			foreach (var x in list) if (x.activeFlag == v) Activated(x, v);
		}
		static void Subtree(Transform t, List<GameObject> l) { l.Add(t.gameObject); foreach (var c in t.children) Subtree(c, l); }
		static void Activated(GameObject g, bool v)
		{
			if (!g.inScene || g.destroyed) return;
			foreach (var c in g.comps.ToArray())
				if (c is Behaviour b)
				{
					if (v) Wake(b);
					else { Sleep(b); if (b is MonoBehaviour mb) Coroutine.StopAll(mb); } // deactivation stops coroutines
				}
		}

		// ---- destruction ----

		internal static void QueueDestroy(Object o, float t)
		{
			if (!o) return;
			if (t > 0f) timed.Add((o, Time.t + t));
			else if (!o.destroyQueued) { o.destroyQueued = true; destroyQueue.Add(o); }
		}
		/// <summary>Assets (Resources.Load results) are not destroyed, as in Unity.</summary>
		internal static void DestroyNow(Object o)
		{
			if (!o) return;
			if (o is GameObject g)
			{
				if (g.inScene) DestroyTree(g, true); else Debug.LogWarning("Destroying assets is not permitted: " + g.name);
			}
			else if (o is Transform) Debug.LogWarning("Can't destroy a Transform component; destroy its GameObject.");
			else if (o is Component c)
			{
				if (c.go is null || !c.go.inScene) return;
				if (c is Behaviour b) { Sleep(b); if (b.awoken) Call(b, Msg.OnDestroy); if (b is MonoBehaviour mb) Coroutine.StopAll(mb); }
				c.go.comps.Remove(c);
				c.destroyed = true;
				dirty = true;
			}
			else o.destroyed = true;
		}
		static void DestroyTree(GameObject g, bool detach)
		{
			if (g.destroyed) return;
			g.activeFlag = false; // Unity deactivates a destroyed object before its OnDisable/OnDestroy
			var comps = g.comps.ToArray();
			foreach (var c in comps) if (c is Behaviour b) Sleep(b);
			foreach (var c in comps) if (c is Behaviour b && b.awoken) Call(b, Msg.OnDestroy);
			foreach (var ch in g.transform.children.ToArray()) DestroyTree(ch.gameObject, false);
			if (detach) g.transform.p?.children.Remove(g.transform);
			g.destroyed = true;
			foreach (var c in g.comps) { c.destroyed = true; if (c is MonoBehaviour mb) Coroutine.StopAll(mb); }
			dirty = true;
		}
		static void DestroyRoots(bool dontDestroyToo)
		{
			foreach (var g in GameObject.all.ToArray())
				if (!g.destroyed && g.transform.parent is null && (dontDestroyToo || !g.dontDestroy)) DestroyTree(g, true);
		}
		static void Compact()
		{
			if (!dirty) return;
			dirty = false;
			behaviours.RemoveAll(b => b.destroyed);
			GameObject.all.RemoveAll(g => g.destroyed);
		}

		/// <summary>Level load at the end of the frame: non-DontDestroyOnLoad roots go (OnDisable/OnDestroy), then the
		/// level's build makes its objects; their Awake/OnEnable run once the whole build is done.</summary>
		internal static void LoadLevel(Action build, bool additive)
		{
			if (!additive) DestroyRoots(false);
			Compact();
			Defer(build);
		}
	}
}
