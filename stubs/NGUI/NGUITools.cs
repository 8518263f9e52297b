// Stands in for NGUI's NGUITools helpers the game calls: making child objects and widgets, adding missing
// components, and giving a widget a box collider of its size.
using UnityEngine;

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent)
	{
		return Attach(parent, new GameObject());
	}

	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		return Attach(parent, (GameObject)Object.Instantiate(prefab));
	}

	public static T AddChild<T>(GameObject parent) where T : Component
	{
		GameObject go = AddChild(parent);
		go.name = typeof(T).Name;
		return go.AddComponent<T>();
	}

	static GameObject Attach(GameObject parent, GameObject go)
	{
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static T AddMissingComponent<T>(this GameObject go) where T : Component
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		return comp;
	}

	// The new widget is drawn above the widgets already under the parent.
	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		int depth = -1;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) depth = Mathf.Max(depth, w.depth);
		T widget = AddChild<T>(go);
		widget.depth = depth + 1;
		return widget;
	}

	public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName)
	{
		UISprite sprite = AddWidget<UISprite>(go);
		sprite.atlas = atlas;
		sprite.spriteName = spriteName;
		return sprite;
	}

	public static BoxCollider AddWidgetCollider(GameObject go)
	{
		return AddWidgetCollider(go, false);
	}

	// The collider covers the widget's rectangle (flat in z), offset from the pivot to the rectangle's centre.
	public static BoxCollider AddWidgetCollider(GameObject go, bool considerInactive)
	{
		BoxCollider box = go.AddMissingComponent<BoxCollider>();
		UIWidget w = go.GetComponent<UIWidget>();
		if (w == null) w = go.GetComponentInChildren<UIWidget>();
		if (w != null)
		{
			int p = (int)w.pivot;
			box.size = new Vector3(w.width, w.height, 0f);
			box.center = new Vector3((0.5f - (p % 3) * 0.5f) * w.width, ((p / 3) * 0.5f - 0.5f) * w.height, 0f);
		}
		return box;
	}
}
