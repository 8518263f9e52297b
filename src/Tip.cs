/*
 * Builds NGUI popup panels in code. Each instance gets its own child under a shared Tip panel, and
 * helper methods add textures, number widgets and labels loaded from Resources under path, sized
 * and placed by an anchor rule. Each instance is registered by name in a static table so that
 * others can look it up. Each widget is registered by name in a per-instance table, which the
 * indexer reads. Buttons made with AddStandardButton route clicks to the onClick delegate.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Tip {
	protected const string defaultPath = "NGUI/Tip/";
	protected const string defaultNGUIRoot = "UI Root (3D)";
	protected const string defaultRoot = defaultNGUIRoot + "/Tip";
	protected const string defaultCamera = defaultNGUIRoot + "/Camera";
	protected static GameObject root;
	protected static Camera rootCamera;
	private int textureRepeatIndex = 0;
	protected string path;
	private string name;
	protected GameObject thisRoot;
	protected GameObject relativeRoot;

	protected UITexture tempTexture;
	protected UINumber tempNumber;
	protected UILabel tempLabel;
	private Dictionary<string, UnityEngine.Object> uiObjects = new Dictionary<string, UnityEngine.Object>();
	private Action<GameObject> onClick;

	public Action onDestroy;

	public enum TextureAnchor : int{
		None = 0,
		LeftTop,
		MiddleTop,
		LeftBottom,
		MiddleBottom
	}

	protected Tip () : this ("Tip") {
	}

	protected Tip (string name) : this(defaultPath, name) {
		
	}

	protected Tip (string path, string name) : this (path, name, null) {
		
	}

	protected ResourceLoader loader = new ResourceLoader();

	/// <summary>
	/// The instance is registered before its GameObject is made. thisRoot.name uses the parameter,
	/// so a renamed duplicate keeps the requested name on its GameObject while the table holds the
	/// suffixed one.
	/// </summary>
	protected Tip (string path, string name, Action <GameObject> listener) {
		this.path = path;
		this.name = name;
		RecordTip(name, this);
		thisRoot = NGUITools.AddChild <UIWidget> (Root).gameObject;
		thisRoot.name = name;
		SetListener(listener);
	}

	private void OnEvent (Action action) {
		if (action != null) {
			action ();
		}
	}

	/// <summary>
	/// Looks for an existing "UI Root (3D)/Tip" object first, and creates one with a UIPanel at
	/// depth 10 only if none is found. The result is cached, and Unity's destroyed-object test
	/// makes the getter look again once the cached root is destroyed. The setter ignores null.
	/// </summary>
	public static GameObject Root{
		get {
			if (! root) {
				root = GameObject.Find (defaultRoot);
				if (! root) {
					root = NGUITools.AddChild (GameObject.Find (defaultNGUIRoot));
					NGUITools.AddMissingComponent <UIPanel>(root).depth = 10;
					root.name = "Tip";
				}
			}
			return root;
		}
		set {
			if (value) {
				root = value;
			}
		}
	}

	/// <summary>
	/// The camera is cached after the first successful lookup. While the camera object is missing
	/// it stays null, so each call searches again.
	/// </summary>
	public static Camera RootCamera{
		get {
			if (! rootCamera) {
				GameObject go = GameObject.Find (defaultCamera);
				if (go) {
					rootCamera = go.camera;
				}
			}
			return rootCamera;
		}
	}

	public GameObject GO {
		get {return thisRoot;}
	}

	public static bool HasActiveTip{
		get {return tips.Count > 0;}
	}

	public Action<GameObject> Listener {
		get {return onClick;}
		set {
			if (value != null) {
				onClick += value;
			}
		}
	}

	/// <summary>
	/// A missing name is logged and yields null. The keys are the names stored by RecordUIObject,
	/// which may carry a numeric suffix.
	/// </summary>
	public UnityEngine.Object this [string name] {
		get {
			UnityEngine.Object result;
			if (! uiObjects.TryGetValue (name, out result)) {
				Debug.Log ("UITexture no found! name = " + name);
			}
			return result;
		}
	}

	/// <summary>
	/// This counter is shared by every Tip: after "Tip" becomes "Tip1", a later duplicate of
	/// "Panel" becomes "Panel2".
	/// </summary>
	protected static int tipRepeatIndex = 0;
	private static Dictionary <string, Tip> tips = new Dictionary<string, Tip> ();
	public static Tip GetTip (string name) {
		return tips [name];
	}

	public static bool GetTip (string name, out Tip tip) {
		return tips.TryGetValue (name, out tip);
	}

	/// <summary>
	/// Returns true whenever the name is registered, even if that Tip is not a T; in that case
	/// outTip is null.
	/// </summary>
	public static bool GetTip <T>(string name, out T outTip) where T : Tip{
		Tip result;
		if (tips.TryGetValue (name, out result)) {
			outTip = result as T;
			return true;
		}
		outTip = null;
		return false;
	}

	/// <summary>
	/// Gets the resource.
	/// </summary>
	protected T GetResource <T> (string name) where T : UnityEngine.Object {
        return loader.Load <T> (path, name);
	}

	/// <summary>
	/// Loads through Resources.Load directly rather than through loader, then takes component C
	/// from the loaded prefab. A failed load, or an asset that is not a GameObject, gives null.
	/// </summary>
	private C GetResource <T, C>(string name) where T : UnityEngine.Object where C : UnityEngine.Component {
		T go = Resources.Load (path + name) as T;
		
		GameObject go1 = go as GameObject;
		if (go1) {
			return go1.GetComponent <C> ();
		}
		
		return null;
	}

	private void FreeResource () {
		loader.FreeAll();
	}

	/// <summary>
	/// Unity's object test treats null and destroyed objects alike, so either one makes new widgets
	/// go under this instance's own root.
	/// </summary>
	private void SetRelativeRoot (GameObject go) {
		if (!go) {
			relativeRoot = thisRoot;
		}else {
			relativeRoot = go;
		}
	}

	/// <summary>
	/// onDestroy runs first, while thisRoot still exists. uiObjects is set to null at once, so the
	/// indexer and RecordUIObject throw NullReferenceException after this call.
	/// </summary>
	public void Destory() {
		OnEvent (onDestroy);
		GameObject.Destroy (thisRoot);
		uiObjects = null;
		FreeResource ();
		// Removes the name it was registered under, suffixed or not.
		tips.Remove (name);
	}
	private static bool RecordTip (string name, Tip tip) {
		Tip value;
		if (tips.TryGetValue (name, out value)) { // 防止重名
			Debug.Log ("There is a repeated name of Tip! name = " + name);
			// A duplicate name gets a running suffix, e.g. "Tip" becomes "Tip1", kept as the
			// instance's own name so Destory removes this entry.
			name += ++tipRepeatIndex;
			tip.name = name;
		}
		tips.Add (name, tip);	
		return false;
	}

	/// <summary>
	/// Adds Children for root. The final position of created UITexture 
	/// is according to the position of anchor transform in NGUI.
	/// </summary>
	/// <returns>The UI texture.</returns>
	/// <param name="name">Name.</param>
	/// <param name="sourceName">Source name.</param>
	/// <param name="width">Width.</param>
	/// <param name="height">Height.</param>
	/// <param name="widget">Widget.</param>
	public UITexture AddUITextureOfInheritPosition (string name, string sourceName, int width, int height, UIWidget widget) {
		return AddUITexture (name, sourceName, widget.transform.localPosition, width, height, TextureAnchor.None);
	}

	/// <summary>
	/// Adds Children for the root.position is Vector.zero default
	/// </summary>
	public UITexture AddUITexture (string name, string sourceName, int width, int height) {
		return AddUITexture (name, sourceName, Vector3.zero, width, height, TextureAnchor.None);
	}

	/// <summary>
	/// Adds Children for the root.
	/// </summary>
	public UITexture AddUITexture (string name, string sourceName, float x, float y, int width, int height) {
		return AddUITexture (name, sourceName, x, y, width, height, TextureAnchor.None);
	}

	/// <summary>
	/// Adds Children for the root.
	/// </summary>
	public UITexture AddUITexture (string name, string sourceName, float x, float y, int width, int height, TextureAnchor anchor) {
		Vector2 offsetXY = Vector2.right * x + Vector2.up * y;
		return AddUITexture (name, sourceName, offsetXY, width, height, anchor);
	}

	/// <summary>
	/// Adds Children for the root.
	/// </summary>
	public UITexture AddUITexture (string name, string sourceName, Vector3 position, int width, int height, TextureAnchor anchor) {
		// The texture is parented to relativeRoot rather than thisRoot.
		tempTexture = NGUITools.AddChild <UITexture> (relativeRoot);
		tempTexture.name = name;
		tempTexture.mainTexture = GetResource <Texture> (sourceName);
		SetUIWidge (tempTexture, position, width, height, anchor);
		RecordUIObject (name, tempTexture);
		return tempTexture;
	}

	public UINumber AddUINumber (string name, string sourceName) {
		tempNumber = NGUITools.AddWidget <UINumber> (relativeRoot);
		tempNumber.name = name;
		tempNumber.atlas = GetResource <GameObject, UIAtlas> (sourceName);
		RecordUIObject (name, tempNumber);
		return tempNumber;
	}

	public UILabel AddUILabel (string name, string sourceName) {
		tempLabel = NGUITools.AddWidget <UILabel>(relativeRoot);
		tempLabel.name = name;
		tempLabel.bitmapFont = GetResource <GameObject, UIFont> (sourceName);
		RecordUIObject (name, tempLabel);
		return tempLabel;
	}

	public void SetUIWidge (UIWidget widget, float x, float y, int width, int height, TextureAnchor anchor) {
		Vector2 offsetXY = Vector2.right * x + Vector2.up * y;
		SetUIWidge (widget, offsetXY, width, height, anchor);
	}

	/// <summary>
	/// Shifts the point by half the size so that it becomes a corner or edge midpoint instead of
	/// the centre. LeftTop with width 100 and height 40 at (0,0) sets localPosition to (50,-20).
	/// None leaves the point as given.
	/// </summary>
	public void SetUIWidge (UIWidget widget, Vector3 position, int width, int height, TextureAnchor anchor) {
		switch (anchor) {
		case TextureAnchor.LeftTop:
			position.x += width * 0.5f;
			position.y -= height * 0.5f;
			break;
		case TextureAnchor.MiddleTop:
			position.y -= height * 0.5f;
			break;
		case TextureAnchor.LeftBottom:
			position.x += width * 0.5f;
			position.y += height * 0.5f;
			break;
		case TextureAnchor.MiddleBottom:
			position.y += height * 0.5f; 
			break;
		}
		widget.transform.localPosition = position;
		widget.width = width;
		widget.height = height;
	}

	/// <summary>
	/// inherit the position, width and height of target
	/// </summary>
	public void SetUIWidge (UIWidget widget, UIWidget target) {
		SetUIWidge (widget, target.transform.localPosition, target.width, target.height, TextureAnchor.None);
	}

	/// <summary>
	/// The suffix counter belongs to the instance and is shared across names: a second "icon"
	/// becomes "icon1", and a later second "title" becomes "title2". The GameObject keeps the
	/// unsuffixed name.
	/// </summary>
	public void RecordUIObject (string name, UnityEngine.Object uiObject) {
		if (uiObjects.ContainsKey (name)) {
			Debug.Log ("RecordUIObject >> This UIObject's name is as same as another one name = " + name);
			name += (++textureRepeatIndex);
		}
		uiObjects.Add (name, uiObject);
	}

	/// <summary>
	/// Adds a collider sized to the widget, the "Button" clip from path played on press and reset
	/// each time, and a click hook. Assigning el.onClick replaces any handler already on that
	/// listener.
	/// </summary>
	public void AddStandardButton (GameObject go) {
		NGUITools.AddWidgetCollider (go, true);
		
		AnimationClip ac = GetResource <AnimationClip> ("Button");
		
		Animation anim = NGUITools.AddMissingComponent <Animation> (go);
		anim.clip = ac;
		anim.playAutomatically = false;
		anim.AddClip (ac, ac.name);
		
		UIPlayAnimation pa = NGUITools.AddMissingComponent <UIPlayAnimation> (go);
		pa.trigger = AnimationOrTween.Trigger.OnPress;
		pa.resetOnPlay = true;
		
		UIEventListener el = NGUITools.AddMissingComponent <UIEventListener> (go);
		el.onClick = OnClick;
	}

	/// <summary>
	/// Reads onClick at click time, so listeners added after the button was set up still fire.
	/// </summary>
	private void OnClick (GameObject button) {
		if (onClick != null) {
			onClick (button);
		}
	}

	/// <summary>
	/// Null is ignored, and adding the same delegate twice makes it run twice per click.
	/// </summary>
	public void SetListener (Action <GameObject> action) {
		if (action == null) {
			return;
		}
		onClick += action;
	}

	public Action<GameObject> GetListener () {
		return onClick;
	}
}
