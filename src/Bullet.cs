/*
 * A bullet that adds nothing to BulletBase: every hook is empty, so it runs only the shared base
 * behaviour.
 */
using UnityEngine;

public class Bullet : BulletBase {
	
	protected override void OnBaseAwake() {
	}

	protected override void OnBaseStart() {
	}

	protected override void OnBaseUpdate() {
	}
	
	protected override void OnBaseFixedUpdate() {
	}

	protected override void OnBaseEnable() {
	}
	
	protected override void OnBaseDisable() {
	}
	
	protected override void OnBaseDestroy() {
	}
}
