/*
 * A beam that widens over awakeTime after being enabled, then raycasts each fixed step. When
 * autoScale is set, it stretches its mesh to the hit distance. OnHit or OnRelease fire when the
 * single ray gains or loses a target.
 */
using UnityEngine;

public class Laser : ResourceObject {

	public LayerMask targetLayer;
	public float distance;
	public float awakeTime;
	private float awakeClock = 0;
	public bool castAll;
	public bool autoScale = false;

	private RaycastHit[] rayhits;

	private float forwardScale;
	private Vector3 size;

	public System.Action<Laser> OnHit;
	public System.Action<Laser> OnRelease;

	private bool isHit;
	private bool isCastSomething = false;

	private RaycastHit rayhit = new RaycastHit ();

	public RaycastHit Rayhit {
		get {
			return rayhit;
		}
		set {
			rayhit = value;
		}
	}

	public Vector3 DefaultPoint {
		get {
			return 1000 * transform.forward;
		}
	}

	void Awake () {
		defaultScale = transform.localScale;
		size = GetComponent<MeshFilter>().mesh.bounds.size;
	}

	public void OnEvent<T> (System.Action<T> action, T t) {
		if (action != null) {
			action (t);
		}
	}

	void Start () {
		SetForward (distance);
	}

	void OnEnable () {
		rayhit.point = DefaultPoint;
		awakeClock = awakeTime;
		if (awakeClock > 0) {
			// Example: with awakeTime 1, the x scale starts at 0 and rises to half the default
			// width by the end of the warm-up.
			this.SetScale ((awakeTime - awakeClock) / awakeTime / 2, 1, 1);
		}
	}

	void FixedUpdate () {
		if (awakeClock > 0) {
			awakeClock -= Time.deltaTime;
			this.SetScale ((awakeTime - awakeClock) / awakeTime / 2, 1, 1);
		} else {
			// After warm-up, the full default scale is restored each step before the length is
			// set.
			this.SetScale (1f);
			isHit = RaycastAll ();
			// A beam through all targets (castAll) keeps its full length.
			AutoScale (isHit && !castAll);
		}
	}

	public void SetForward (float distance) {
		// Example: mesh depth 2 and distance 30 give a z scale of 15.
		forwardScale = distance / size.z;

		transform.localScale = new Vector3 (transform.localScale.x, transform.localScale.y, forwardScale);
	}

	void AutoScale (bool isHit) {
		if (!autoScale) {
			return;
		}
		if (isHit) {
			forwardScale = rayhit.distance / size.z;
		} else {
			rayhit.point = DefaultPoint;
			forwardScale = distance / size.z;
		}
		forwardScale = isHit ? rayhit.distance / size.z : distance / size.z;
		ApplyScale ();
	}

	void ApplyScale () {
		transform.localScale = new Vector3 (transform.localScale.x, transform.localScale.y, forwardScale);
	}

	bool RaycastAll () {
		if (castAll) {
			// peneration all target
			rayhits = Physics.RaycastAll(transform.position, transform.forward, distance, targetLayer.value);
			// With castAll only rayhits is filled; the cast leaves rayhit unset and fires neither
			// event.
			return rayhits != null && rayhits.Length > 0;
		} else {
			if (Physics.Raycast(transform.position, transform.forward, out rayhit, distance, targetLayer.value)) {
				isCastSomething = true;
				OnEvent<Laser>(OnHit, this);
				return true;
			} else {
				// OnRelease fires once when a target is lost, not on every empty step.
				if (isCastSomething) {
					isCastSomething = false;
					OnEvent<Laser>(OnRelease, this);
				}
				return false;
			}
		}
	}
}
