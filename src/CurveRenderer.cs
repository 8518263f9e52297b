using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A bendable beam. Along the beam curve's time runs 0..1 and its value bends the beam sideways,
/// both in units of distance. The LineRenderer is laid along it, and after the awakeTime warm-up
/// its segments are raycast against targetLayer into Hits (each object once).
/// </summary>
public class CurveRenderer : MonoBehaviour {

	public AnimationCurve curve = new AnimationCurve (new Keyframe (0, 0), new Keyframe (0.5f, 0), new Keyframe (1, 0));
	public LayerMask targetLayer;
	public float distance = 30;
	public int segments = 10;
	public float awakeTime;
	private float awakeClock;

	private LineRenderer thisRenderer;
	private List<RaycastHit> hits = new List<RaycastHit> ();

	public LineRenderer ThisRenderer {
		get {
			return thisRenderer;
		}
	}

	public List<RaycastHit> Hits {
		get {
			return hits;
		}
	}

	void Awake () {
		thisRenderer = GetComponent<LineRenderer> ();
		if (!thisRenderer) {
			thisRenderer = gameObject.AddComponent<LineRenderer> ();
		}
		thisRenderer.SetVertexCount (segments + 1);
	}

	void OnEnable () {
		awakeClock = awakeTime;
		hits.Clear ();
	}

	/// <summary>
	/// True while warming up; the beam hurts nothing then.
	/// </summary>
	public bool IsDelay () {
		return awakeClock > 0;
	}

	public void MoveCurve (int key, float value) {
		Keyframe keyframe = curve.keys[key];
		MoveCurve (key, value, keyframe.inTangent, keyframe.outTangent);
	}

	public void MoveCurve (int key, float value, float inTangent, float outTangent) {
		Keyframe[] keys = curve.keys;
		keys[key] = new Keyframe (keys[key].time, value, inTangent, outTangent);
		curve.keys = keys;
	}

	Vector3 GetPoint (int i) {
		float t = (float) i / segments;
		return transform.position + (transform.forward * t + transform.right * curve.Evaluate (t)) * distance;
	}

	void FixedUpdate () {
		if (awakeClock > 0) {
			awakeClock -= Time.deltaTime;
			return;
		}
		hits.Clear ();
		Vector3 from = GetPoint (0);
		for (int i = 1; i <= segments; i++) {
			Vector3 to = GetPoint (i);
			Vector3 direction = to - from;
			foreach (RaycastHit hit in Physics.RaycastAll (from, direction.normalized, direction.magnitude, targetLayer.value)) {
				if (!hits.Exists (h => h.transform == hit.transform)) {
					hits.Add (hit);
				}
			}
			from = to;
		}
	}

	void LateUpdate () {
		for (int i = 0; i <= segments; i++) {
			thisRenderer.SetPosition (i, GetPoint (i));
		}
	}
}
