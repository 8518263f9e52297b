using UnityEngine;
using System.Collections.Generic;

// Resources loader & controller
public class ResourceLoader {
	private Object tempObject;
	private Dictionary<string, Object> objects = new Dictionary<string, Object> ();

	// singleton (global)
	public static ResourceLoader loader = new ResourceLoader ();

	public Object this [string path, string name] {
		get {
			return Load(path, name);
		}
	}
	
	//加载资源
	public Object Load (string path, string name) {
		return GetObject (path, name);
	}

	public T Load<T> (string path, string name) where T: Object {
		return Load (path, name) as T;
	}

	public static T LoadPublic<T> (string path, string name) where T: Object {
		return loader.Load (path, name) as T;
	}
	
	//释放path下的所有资源 free all resource on the path
	public void Free (string path) {

		// Keys are copied first because removing from the dictionary while enumerating it would
		// throw.
		List<string> removeList = new List<string>(objects.Keys);
		foreach (string key in removeList) {
			// Prefix match on the joined key, so Free("UI") also frees anything under "UI2/".
			if (!key.StartsWith(path)) {
				continue;
			}
			//do free
			if (objects[key] && !(objects[key] is GameObject)) Resources.UnloadAsset (objects[key]);
			//	free resource
			objects.Remove (key);
		}
            
	}
	
	//释放不用的资源, 特别是在切换场景时非常有用
	public void Free (string path, string name) 
	{
		// Only drops the cache entry; the asset itself is not unloaded here.
		objects.Remove (path + name);
	}
	
	//释放所有资源
	public void FreeAll () {
		foreach (Object destroyObj in objects.Values) {
			// Only single assets unload: a prefab (GameObject) or a failed load (null) is just dropped.
			if (destroyObj && !(destroyObj is GameObject)) Resources.UnloadAsset (destroyObj);
		}	
		objects.Clear ();
	}
	
	//从object池里得到资源 加载动态资源
	private Object GetObject (string path, string name) {
		// Cache key is path and name joined with no separator, so "a/b"+"c" and "a/"+"bc" share
		// one entry; a failed load caches null and is never retried.
		if (!this.objects.TryGetValue (path + name, out tempObject)) {
			tempObject = LoadObject (path, name);
			this.objects.Add (path + name, tempObject);
		}
            
		return tempObject;
	}
	
	//load resource
	private Object LoadObject (string path, string name) {
		return Resources.Load (path + name);
	}
}
