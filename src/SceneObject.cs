using UnityEngine;
using System.Collections.Generic;
// attach on a gameobject
// quick find certain object by string
[AddComponentMenu("Galtavia/Scene Object")]
public class SceneObject : MonoBehaviour {
	
	static public Dictionary<string, GameObject> GameObjects = new Dictionary<string, GameObject>();
	static int conflictCount = 0;

	// string that used for finding this GameObject
	public string keyName;

	/// <summary>
	/// Registration happens in Awake, so lookups from other Awake methods depend on execution
	/// order.
	/// </summary>
	void Awake() {
		if (string.IsNullOrEmpty(keyName)) {
			keyName = name;
		}
		// A duplicate key gets a numeric suffix from one shared counter, e.g. two "Door" objects
		// become "Door" and "Door_1".
		if (GameObjects.ContainsKey(keyName)) {
			Debug.LogWarning ("SceneObject: Warning! All cameras used with SecurityCamera should have unique names. Conflict has been automatically renamed.");
			keyName = keyName + "_" + (++conflictCount);
		}
		GameObjects.Add(keyName, gameObject);
	}

	void Start() {
	}
	
	void OnDestroy() {
		GameObjects.Remove(keyName);
	}
	
	// cautious: if cannot find it, it will cause error
	public static GameObject Get(object key) {
		// Throws KeyNotFoundException for an unknown key; key may be any object, and ToString is
		// what gets looked up.
		return GameObjects [key.ToString ()];
	}
}
