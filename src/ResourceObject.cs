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
		// Detaching before scaling and reattaching afterwards keeps the parent out of the
		// assignment; the parent is restored either way.
		transform.parent = null;
		transform.localScale = defaultScale * scale;
		transform.parent = parent;
	}

	public void SetScale(float x, float y, float z) {
		Transform parent;
		parent = transform.parent;
		transform.parent = null;
		transform.localScale = new Vector3(defaultScale.x * x, defaultScale.y * y, defaultScale.z * z);
		transform.parent = parent;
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
