/*
 * Shared behaviour for projectiles and beams. Awake configures the object by tag and finds an
 * optional Laser or CurveRenderer. FixedUpdate then runs bullet time, off-screen hiding and ray
 * damage in that order. Trigger contacts hide the bullet, spawn hit effects or start a short
 * bullet time. Subclasses hook in through the OnBase methods, which the Unity messages here call
 * after their own work. The isTrigger flag is cleared on each enable, so only the first contact
 * per activation spawns effects.
 */
using UnityEngine;

public abstract class BulletBase : AMonoBase {

	#region 自定义逻辑处理
	protected BulletBase () {}
	#endregion

	// ================================ 子弹字段 ============================
	public string trailName;			// 尾迹特效名称
	public string hitName;				// 击打效果名称
	public bool isNotHideWhenOnTriggerEnter;	// 在碰撞的时候，不隐藏子弹
	public bool isDestroy;				// 禁用时是否要提前毁灭
	internal string id;
	private Vector3 size;				// 对象大小（目前支持长度 - 用于scale z方向使用）
	private AI ai;
	internal float atk;
	private bool isTrigger = false;		// 是否碰撞
	private Laser laser;
	private CurveRenderer curveRenderer;
	private FlatSpace flatSpace;

	private float hurtTargetDelay = 0;

	private float bulletTimeDuration = 0.3f;
	private float bulletTime = float.NaN;

	private float materialoff = 0f;
	// 调整NGUI uv偏移

	void Awake () {
		
		// Made kinematic so the physics engine does not move the bullet.
		if (rigidbody) {
			rigidbody.isKinematic = true;
		}

		switch (tag) {
		case "PlayerLaser":
			// Laser length is measured once here; GetMeshForwardScale divides a wanted length by
			// its z to get a scale, e.g. size.z 2 and distance 10 give 5.
			size = renderer.bounds.size;
			break;
		case "EnemyBullet":
			ai = GetComponent<AI>();
			if (ai) {
				ai.TimeScale = MainScript.gameDifficulty;
				ai.IsFriend = false;
			}
			break;
		}

		laser = GetComponent<Laser> ();
		curveRenderer = GetComponent<CurveRenderer> ();
		flatSpace = FlatSpace.SkySpace;

		OnBaseAwake ();
	}

	internal void SetAtk (float atk) {
		this.atk = atk;
		Weapon[] weapons = GetComponentsInChildren<Weapon> ();
		foreach (var weapon in weapons) {
			// Weapons with their own nonzero atk keep it; only those at zero inherit this bullet's
			// value.
			if (weapon.atk != 0) {
				continue;
			}
			weapon.SetAtk (atk);
		}
	}

	public float GetMeshForwardScale (float distance) {
		return distance / size.z;
	}

	void OnEnable () {
		isTrigger = false;
		OnBaseEnable ();
	}

	void OnDisable () {
		if (isDestroy) {
			Destroy (gameObject);
		}
		OnBaseDisable ();
	}

	void FixedUpdate() {
		UpdateBulletTime ();
		CheckOutScreen ();
		HurtTargetByRays ();
		OnBaseFixedUpdate ();
	}

	void HurtTargetByRays () {
		if (laser) {
			// Laser damage is throttled to one ray check about every 0.08 seconds.
			if (hurtTargetDelay > 0) {
				hurtTargetDelay -= Time.deltaTime;
				return;
			}
			hurtTargetDelay = 0.08F;
			HurtTargetByRay (laser.Rayhit, 0);
		} else if (curveRenderer) {
			// Once the curve's delay is over, every curve hit is applied in the same step, its
			// index passed as sortId.
			if (curveRenderer.IsDelay ()) {
				return;
			}
			for (int i = 0; i < curveRenderer.Hits.Count; i++) {
				HurtTargetByRay (curveRenderer.Hits[i], i);
			}
		}
	}

	void HurtTargetByRay (RaycastHit hit, int sortId) {

		Transform transform = hit.transform;
		if (!transform) {
			return;
		}
		if (transform.tag == "Player") {
			Player.Instance.Hurt (1000F);
		} else {
			float atk = Player.Instance.GetAtk ();
			Limb limb = transform.GetComponent<Limb>();
			// A Limb component wins over an Enemy component on the same transform.
			if (limb) {
				limb.Hurt(atk);
				return;
			}
			Enemy enemy = transform.GetComponent<Enemy>();
			if (enemy) {
				enemy.Hurt (atk);
				return;
			}
			Debug.Log ("Hit a shit!");
		}
	}

	internal void SetTextureOffset (float speed) {
	}

	internal void SetTextureScale (float scaleRight, float scaleForward) {
	}

	// 离开屏幕隐藏
	void CheckOutScreen () {
		if (!flatSpace) {
			return;
		}
		// The bullet and its children are deactivated once the position fails the sky space test.
		if (!flatSpace.Contains (transform.position, MainScript.translateMaxX, 5)) {
			gameObject.SetActiveRecursively(false);
		}
	}

	void SetBulletTime (float duration) {
		if (bulletTime > 0) {
			return;
		}
		bulletTime = duration;
		if (ai) {
			ai.enabled = false;
		}
	}

	void UpdateBulletTime () {
		// NaN marks that no bullet time is running; a positive value is the time left.
		if (float.IsNaN (bulletTime)) {
			return;
		}
		if (bulletTime > 0) {
			bulletTime -= Time.deltaTime / Time.timeScale;
			return;
		}
		// When the time runs out, the bullet hides and its AI is re-enabled, ending the pause
		// started by SetBulletTime.
		bulletTime = float.NaN;
		gameObject.SetActiveRecursively(false);
		if (ai) {
			ai.enabled = true;
		}
	}

	void OnTriggerEnter (Collider other) {

		// A tag handled by HitEnemy, or any contact after the first, skips the Player and Shield
		// cases.
		if (!HitEnemy (other)) {
			switch (other.tag) {
			case "Player":
				if (!isNotHideWhenOnTriggerEnter) {
					SetBulletTime (bulletTimeDuration);
				}
				break;
			case "Shield":
				if (!isNotHideWhenOnTriggerEnter) {
					gameObject.SetActiveRecursively(false);
				}
				SkillShield.me.OnHit ();
				break;
			default:
				break;
			}
		}
		isTrigger = true;
	}

	bool HitEnemy (Collider other) {
		// After the first contact in an activation, no more effects are spawned.
		if (isTrigger) {
			return true;
		}

		Vector3 point = other.transform.position;

		switch (tag) {
		case "PlayerBullet":
			if (!isNotHideWhenOnTriggerEnter) {
				gameObject.SetActiveRecursively(false);
			}
			if (Enemy.IsBoss (other.tag)) {
				MainScript.effects.AddKeeper ("bounce_boss", other.name, "BounceBossFather", point);
			} else {
				MainScript.effects.AddKeeper ((byte) 0,  other.name, "BounceFather", point);
			}
			return true;
		case "PlayerLaser":
			if (!string.IsNullOrEmpty (hitName)) {
				MainScript.effects.AddMember (hitName, "BounceFather", transform.position);
			}
			return true;
		default:
			return false;
		}
	}
}
