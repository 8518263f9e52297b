using UnityEngine;

/// <summary>
/// On the pooled "shield" effect: while it is up, IsEnable holds (no second shield, attack doubled).
/// After Player.shieldDelay it hides itself for the pool, which ends the shield.
/// </summary>
public class SkillShield : MonoBehaviour {

	public static bool IsEnable;
	public static SkillShield me;

	float clock;

	void OnEnable () {
		me = this;
		IsEnable = true;
		clock = Player.shieldDelay;
	}

	void OnDisable () {
		if (me == this) {
			IsEnable = false;
		}
	}

	void Update () {
		clock -= Time.deltaTime;
		if (clock <= 0) {
			gameObject.SetActiveRecursively (false);
		}
	}

	/// <summary>
	/// An enemy bullet hit the shield (BulletBase); the shield only answers with its sound.
	/// </summary>
	public void OnHit () {
		Sound.PlaySound (Sound.SHIELD);
	}
}
