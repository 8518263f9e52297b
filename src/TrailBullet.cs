/*
 * A bullet that spawns a fresh copy of trailObject under trailParent each time it is enabled and
 * destroys that copy when disabled, so each activation gets a new trail.
 */
using UnityEngine;

public class TrailBullet : BulletBase {

	public GameObject trailObject;
	public Transform trailParent;

	private GameObject trail;

	protected override void OnBaseAwake() {
		// Without a parent set, the trail follows the bullet itself.
		if (!trailParent) {
			trailParent = transform;
		}
	}

	protected override void OnBaseStart() {
	}
	
	protected override void OnBaseUpdate() {
	}
	
	protected override void OnBaseFixedUpdate() {
	}

	protected override void OnBaseEnable() {
		CreateTrail ();
	}
	
	protected override void OnBaseDisable() {
		if (trail) {
			GameObject.Destroy(trail);
		}
	}

	protected override void OnBaseDestroy() {
	}

	void CreateTrail () {
		trail = GameObject.Instantiate (trailObject) as GameObject;
		trail.transform.parent = trailParent;
		trail.transform.localPosition = Vector3.zero;
	}
}
