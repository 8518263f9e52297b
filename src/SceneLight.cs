/*
 * Registers each light by GameObject name in a static map, renaming a duplicate with a counter
 * suffix, and removes the entry on destroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneLight : MonoBehaviour {
	public static Dictionary<string, SceneLight> Lights = new Dictionary<string, SceneLight>();
	static int conflictCount = 0;
	
	void Start() {
		if (Lights.ContainsKey(gameObject.name)) {
			Debug.LogWarning ("SecurityCamera: Warning! All cameras used with SecurityCamera should have unique names. Conflict has been automatically renamed.");
			// Example: a second object named Lamp becomes Lamp_1.
			gameObject.name += "_" + (++conflictCount);
		}
		Lights.Add(gameObject.name, this);
	}

	void OnDestroy() {
		Lights.Remove(gameObject.name);
	}
}
