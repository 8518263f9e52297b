using UnityEngine;

/// <summary>
/// Scales relative to the local scale captured at Awake, so repeated calls do not compound.
/// </summary>
public class ResourceObject : MonoBehaviour {
	protected Vector3 defaultScale;

	void Awake() {
		defaultScale = transform.localScale;
	}

	public void SetScale(float scale) {
		Transform parent;
		parent = transform.parent;
		// The parent is detached and restored first; the scale is set after, so it stays a local
		// scale whatever the parent's scale.
		transform.parent = null;
		transform.parent = parent;
		transform.localScale = defaultScale * scale;
	}

	public void SetScale(float x, float y, float z) {
		Transform parent;
		parent = transform.parent;
		transform.parent = null;
		transform.parent = parent;
		transform.localScale = new Vector3(defaultScale.x * x, defaultScale.y * y, defaultScale.z * z);
	}

	public static void SetScale(GameObject resource, float scale) {
		ResourceObject obj = resource.GetComponent<ResourceObject>();
		// Objects without a ResourceObject are silently left unscaled.
		if (!obj) {
			return;
		}
		obj.SetScale(scale);
	}
}
