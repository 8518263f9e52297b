// Stand-in for UnityEngine.Object: Unity's null semantics (a destroyed object == null and is false),
// Instantiate (copies a whole hierarchy, see Cloner), Destroy deferred to the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		int id = ++nextId;
		string objName = "";
		internal bool destroyed, destroyQueued;

		public virtual string name { get => objName; set => objName = value; }
		public int GetInstanceID() => id;
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
		public static bool operator ==(Object a, Object b) { bool x = a, y = b; return !x || !y ? x == y : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) => !(a == b);
		// Equals stays by reference (so lists and dictionaries keep working); only null compares to a destroyed object.
		public override bool Equals(object o) => o == null ? !this : ReferenceEquals(this, o);
		public override int GetHashCode() => id;

		public static Object Instantiate(Object original) => Cloner.Clone(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, null);

		public static void Destroy(Object obj) => PlayerLoop.QueueDestroy(obj, 0f);
		public static void Destroy(Object obj, float t) => PlayerLoop.QueueDestroy(obj, t);
		public static void DestroyImmediate(Object obj) => PlayerLoop.DestroyNow(obj);
		/// <summary>Marks the root of the object's hierarchy to survive level loads.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? (target as Component)?.gameObject;
			if (g) g.transform.root.gameObject.dontDestroy = true;
		}
		/// <summary>First component of the type on an active scene object.</summary>
		public static Object FindObjectOfType(Type type)
		{
			foreach (var g in GameObject.all)
				if (g && g.activeFlag)
					foreach (var c in g.comps)
						if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		internal Object CloneShallow() { var o = (Object)MemberwiseClone(); o.id = ++nextId; o.destroyed = o.destroyQueued = false; return o; }
	}

	/// <summary>
	/// Instantiate. Copies the hierarchy, then the components' fields as Unity's serialiser would: for game
	/// scripts public or [SerializeField] fields of serialisable types; for the stand-ins (this assembly) all
	/// fields except delegates. References to objects inside the copied hierarchy are remapped into the copy,
	/// others are shared; arrays, List&lt;T&gt; and [Serializable] classes are copied. Awake/OnEnable run after the
	/// whole copy is made, before Instantiate returns.
	/// </summary>
	static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static Object Clone(Object original, Vector3? pos, Quaternion? rot)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) { var o = original.CloneShallow(); o.name = original.name + "(Clone)"; return o; }
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<Component>();
			GameObject copy = null;
			PlayerLoop.Defer(() =>
			{
				copy = CopyTree(src, null, map, pairs);
				copy.name = src.name + "(Clone)";
				Transform t = copy.transform, st = src.transform;
				t.localPosition = pos ?? st.position;
				t.localRotation = rot ?? st.rotation;
				for (int i = 0; i < pairs.Count; i++)
					foreach (var f in Fields(pairs[i].GetType()))
						f.SetValue(map[pairs[i]], CopyValue(f.GetValue(pairs[i]), map, 0));
			});
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<Component> pairs)
		{
			var g = new GameObject(src.name, true) { tag = src.tag, layer = src.layer, isPlaceholder = src.isPlaceholder, activeFlag = src.activeFlag };
			Transform st = src.transform, t = g.transform;
			map[src] = g; map[st] = t;
			if (parent != null) t.SetParent(parent, false);
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			foreach (var c in src.comps.ToArray())
				if (!(c is Transform)) { map[c] = g.AddComponentInternal(c.GetType(), c); pairs.Add(c); }
			foreach (var child in st.children.ToArray()) CopyTree(child.gameObject, t, map, pairs);
			return g;
		}

		static FieldInfo[] Fields(Type type)
		{
			if (fieldCache.TryGetValue(type, out var r)) return r;
			var l = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool standIn = t.Assembly == typeof(Object).Assembly;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (standIn || (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType)) l.Add(f);
				}
			}
			return fieldCache[type] = l.ToArray();
		}

		static bool Serializable(Type t)
		{
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
			if (IsList(t)) return Serializable(t.GetGenericArguments()[0]);
			return OwnSerializable(t);
		}
		static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		// [Serializable] classes of the game or the stand-ins (not the .NET library's).
		static bool OwnSerializable(Type t) => t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !t.Assembly.FullName.StartsWith("System");

		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			Type t = v.GetType();
			if (t.IsValueType || v is string || depth > 8) return v;
			if (v is Array a && a.Rank == 1)
			{
				var n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return n;
			}
			if (IsList(t))
			{
				var n = (IList)Activator.CreateInstance(t);
				foreach (var x in (IList)v) n.Add(CopyValue(x, map, depth + 1));
				return n;
			}
			if (OwnSerializable(t))
			{
				object n = memberwise.Invoke(v, null);
				for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
					foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.FieldType.IsValueType) f.SetValue(n, CopyValue(f.GetValue(v), map, depth + 1));
				return n;
			}
			return v;
		}
	}
}
