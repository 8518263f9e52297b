using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Camera manager. Every camera carrying it is registered by its object name; mainCamera is
/// "Main Camera", currentScript the camera in use. The current camera can glide from one pose to
/// another (a named camera's or any transform's), move to a point, and shake.
/// </summary>
public class SecurityCamera : MonoBehaviour {

	const string MAIN_CAMERA = "Main Camera";

	public static Dictionary<string, SecurityCamera> Cameras = new Dictionary<string, SecurityCamera> ();
	public static SecurityCamera mainCamera;
	public static SecurityCamera currentScript;

	public static SecurityCamera CurrentCamera {
		get {
			return currentScript;
		}
	}

	private bool isMoving;
	private float moveTime;
	private float moveClock;
	private Vector3 fromPosition;
	private Quaternion fromRotation;
	private Transform toTransform;
	private Vector3 toPosition;
	private Quaternion toRotation;
	private string nextCamera;

	private float shockClock;
	private float shockRange;
	private int shockFrames;
	private int shockFrame;
	private Vector3 shockOffset;

	void Awake () {
		Cameras[name] = this;
		if (!mainCamera || name == MAIN_CAMERA) {
			mainCamera = this;
		}
		if (!currentScript || this == mainCamera) {
			currentScript = this;
		}
	}

	/// <summary>
	/// A registered camera's transform by name, else the scene object of that name.
	/// </summary>
	static Transform Find (string name) {
		SecurityCamera camera;
		if (Cameras.TryGetValue (name, out camera) && camera) {
			return camera.transform;
		}
		GameObject go = GameObject.Find (name);
		return go ? go.transform : null;
	}

	/// <summary>
	/// Makes the named camera the one that renders and the one moved.
	/// </summary>
	public static void ChangeCamera (string name) {
		Transform found = Find (name);
		SecurityCamera next = found ? found.GetComponent<SecurityCamera> () : null;
		if (!next) {
			Debug.Log ("SecurityCamera: no camera " + name);
			return;
		}
		foreach (SecurityCamera camera in Cameras.Values) {
			if (camera && camera.camera) {
				camera.camera.enabled = camera == next;
			}
		}
		if (next.camera) {
			next.camera.enabled = true;
		}
		currentScript = next;
	}

	/// <summary>
	/// Glides this camera from the pose of from to the pose of to (followed while it moves) in time
	/// seconds.
	/// </summary>
	public void TransfromTowards (Transform from, Transform to, float time) {
		if (!from || !to) {
			return;
		}
		Towards (from.position, from.rotation, time);
		toTransform = to;
	}

	public void TransfromTowards (string from, string to, float time) {
		TransfromTowards (Find (from), Find (to), time);
	}

	/// <summary>
	/// Glides from one camera to another, then hands over to the second.
	/// </summary>
	public void CameraTowards (string from, string to, float time) {
		TransfromTowards (from, to, time);
		nextCamera = to;
	}

	public void MoveTowards (Vector3 position, float time) {
		Towards (transform.position, transform.rotation, time);
		toPosition = position;
		toRotation = transform.rotation;
	}

	/// <summary>
	/// Shakes the camera for time seconds by up to range, a new offset every n frames.
	/// </summary>
	public void Shock (float time, float range, int n) {
		shockClock = time;
		shockRange = range;
		shockFrames = Mathf.Max (n, 1);
		shockFrame = 0;
	}

	void Towards (Vector3 position, Quaternion rotation, float time) {
		fromPosition = position;
		fromRotation = rotation;
		toTransform = null;
		nextCamera = null;
		moveTime = time;
		moveClock = 0;
		isMoving = true;
	}

	void LateUpdate () {
		transform.position -= shockOffset;
		if (isMoving) {
			moveClock += Time.deltaTime;
			float t = moveTime > 0 ? moveClock / moveTime : 1;
			if (toTransform) {
				toPosition = toTransform.position;
				toRotation = toTransform.rotation;
			}
			transform.position = Vector3.Lerp (fromPosition, toPosition, t);
			transform.rotation = Quaternion.Slerp (fromRotation, toRotation, t);
			if (t >= 1) {
				isMoving = false;
				if (nextCamera != null) {
					ChangeCamera (nextCamera);
				}
			}
		}
		if (shockClock > 0) {
			shockClock -= Time.deltaTime;
			if (shockFrame++ % shockFrames == 0) {
				shockOffset = Random.insideUnitSphere * shockRange;
			}
		} else {
			shockOffset = Vector3.zero;
		}
		transform.position += shockOffset;
	}
}
