// Stand-in for UnityEngine.Resources and TextAsset. A file under src/Resources (the folder from env GAME_RESOURCES,
// else found by walking up from the program's folder) loads as a TextAsset. A path without a file gives a blank
// placeholder made once and kept: untyped or GameObject -> a GameObject asset (not in the scene; Instantiate copies it
// in), a component type -> that component on such an asset, another type T -> a blank T. A GameObject path the host
// registered (RegisterPrefab) is built on that asset when first loaded: the prefab's content, which Unity would hold.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset() : this(new byte[0]) { }
		public TextAsset(string text) : this(System.Text.Encoding.UTF8.GetBytes(text)) { }
		internal TextAsset(byte[] bytes) { data = bytes; }
		public byte[] bytes => data;
		public string text => new StreamReader(new MemoryStream(data), System.Text.Encoding.UTF8, true).ReadToEnd();
		public override string ToString() => text;
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly Dictionary<string, string> files = new Dictionary<string, string>(); // path -> file or null
		static readonly Dictionary<string, Action<GameObject>> prefabs = new Dictionary<string, Action<GameObject>>();
		static string root;

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type type)
		{
			if (!files.TryGetValue(path, out string file)) files[path] = file = FindFile(path);
			// Untyped, a path gives the asset kept there whatever its type (e.g. a clip a test placed with Load<T>).
			if (type == typeof(Object) && file == null) foreach (var kv in cache) if (kv.Key.EndsWith(":" + path) && kv.Value) return kv.Value;
			if (type == typeof(Object)) type = file != null ? typeof(TextAsset) : typeof(GameObject);
			string key = type.FullName + ":" + path;
			if (cache.TryGetValue(key, out var o) && o) return o;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (file != null && type == typeof(TextAsset)) o = new TextAsset(File.ReadAllBytes(file));
			else if (type == typeof(GameObject))
			{
				o = cache[key] = new GameObject(name, false) { isPlaceholder = true };
				if (prefabs.TryGetValue(path, out var build)) { build((GameObject)o); Built((GameObject)o); }
			}
			else if (typeof(Component).IsAssignableFrom(type)) o = new GameObject(name, false) { isPlaceholder = true }.GetComponent(type);
			else if (!type.IsAbstract) o = (Object)Activator.CreateInstance(type, true);
			if (o) o.name = name;
			return cache[key] = o;
		}
		/// <summary>The host's part: what the prefab at the path holds, built on its asset when it is first loaded.</summary>
		public static void RegisterPrefab(string path, Action<GameObject> build) => prefabs[path] = build;
		/// <summary>Marks content the host built (a prefab, or scene objects), with its children, as no longer blank
		/// placeholders: a component it does not carry is absent, as on the real object.</summary>
		public static GameObject Built(GameObject go)
		{
			go.isPlaceholder = false;
			foreach (Transform child in go.transform) Built(child.gameObject);
			return go;
		}
		/// <summary>Unity reloads an unloaded asset on the next Load; here it simply stays kept (a tip frees its press
		/// clip and textures each time it closes, and the next tip loads them again). A GameObject or component throws,
		/// as in Unity.</summary>
		public static void UnloadAsset(Object assetToUnload)
		{
			if (assetToUnload is GameObject || assetToUnload is Component)
				throw new ArgumentException("UnloadAsset may only be used on individual assets and can not be used on GameObject's / Components or AssetBundles");
		}
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
		internal static void Reset() { cache.Clear(); files.Clear(); }

		static string FindFile(string path)
		{
			root ??= FindRoot() ?? "";
			if (root == "") return null;
			string full = Path.Combine(root, path.Replace('/', Path.DirectorySeparatorChar));
			string dir = Path.GetDirectoryName(full);
			if (File.Exists(full)) return full;
			if (!Directory.Exists(dir)) return null;
			var files = new List<string>(Directory.GetFiles(dir, Path.GetFileName(full) + ".*"));
			files.RemoveAll(f => f.EndsWith(".meta"));
			files.Sort(StringComparer.Ordinal);
			return files.Count > 0 ? files[0] : null;
		}
		static string FindRoot()
		{
			string env = Environment.GetEnvironmentVariable("GAME_RESOURCES");
			if (!string.IsNullOrEmpty(env)) return env;
			for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
				if (Directory.Exists(Path.Combine(d.FullName, "src", "Resources"))) return Path.Combine(d.FullName, "src", "Resources");
			return null;
		}
	}
}
