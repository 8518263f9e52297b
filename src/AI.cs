using UnityEngine;

/// <summary>
/// Moves its object. Bullets fly forward at speed times TimeScale; with a target (or a target
/// rotation set by the weapon) they turn toward it on the way. Turrets carry speed 0, so they only
/// turn. Nothing else moves bullets.
/// </summary>
public class AI : MonoBehaviour {

	public float speed = 30;		// units per second; 0 for turrets, which only aim
	public float turnSpeed = 3;		// Slerp rate per second toward the target rotation
	public GameObject target;
	public GameObject[] aiObjs;		// set on the prefab; Player.AddBullet copies it to every reused clone

	public bool IsFriend { get; set; }

	float timeScale = 1;
	float baseTimeScale = float.NaN;
	bool isPause;
	bool isToPosition;
	Vector3 toPosition;
	bool hasTarRotation;
	Quaternion tarRotation;

	/// <summary>
	/// The first value given (BulletBase.Awake: the game difficulty) is kept as the base that every
	/// reuse starts from, so Weapon's aiRate scales one use only instead of compounding.
	/// </summary>
	public float TimeScale {
		get {
			return timeScale;
		}
		set {
			if (float.IsNaN (baseTimeScale)) {
				baseTimeScale = value;
			}
			timeScale = value;
		}
	}

	void OnEnable () {
		Init ();
	}

	/// <summary>
	/// Resets for a pooled reuse: no target, base time scale, running.
	/// </summary>
	public void Init () {
		target = null;
		timeScale = float.IsNaN (baseTimeScale) ? 1 : baseTimeScale;
		isPause = false;
		isToPosition = false;
		hasTarRotation = false;
	}

	public void Pause () {
		isPause = true;
	}

	public void Continue () {
		isPause = false;
	}

	/// <summary>
	/// Flies straight to position first, then runs as usual.
	/// </summary>
	public void StartAIAfterToPosition (Vector3 position) {
		toPosition = position;
		isToPosition = true;
	}

	/// <summary>
	/// The rotation this AI turns toward: facing the target, else the one set, else its own.
	/// </summary>
	public Quaternion GetTarRotation () {
		if (target && target.active) {
			Vector3 forward = target.transform.position - transform.position;
			if (forward != Vector3.zero) {
				return Quaternion.LookRotation (forward);
			}
		}
		return hasTarRotation ? tarRotation : transform.rotation;
	}

	public void SetTarRotation (Quaternion rotation) {
		tarRotation = rotation;
		hasTarRotation = true;
	}

	void FixedUpdate () {
		if (isPause) {
			return;
		}
		float deltaTime = Time.deltaTime * timeScale;
		if (isToPosition) {
			transform.position = Vector3.MoveTowards (transform.position, toPosition, speed * deltaTime);
			isToPosition = transform.position != toPosition;
			return;
		}
		// As Skill.FixedUpdate: turn toward the target rotation, then move forward.
		transform.rotation = Quaternion.Slerp (transform.rotation, GetTarRotation (), turnSpeed * deltaTime);
		transform.Translate (Vector3.forward * speed * deltaTime);
	}
}
