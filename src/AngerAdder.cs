/*
 * Tracks the player's screen position for duration seconds after each enable, then deactivates
 * itself.
 */
using UnityEngine;

/// <summary>
/// 在一定时间内跟随玩家的屏幕位置，时间到后隐藏自身。
/// </summary>
public class AngerAdder: MonoBehaviour {
	public float duration;
	Player target;
	float time;

	void OnEnable() {
		time = duration;
	}

	void FixedUpdate() {
		if (!target) {
			target = Player.Instance;
			return;
		}
		if (time <= 0f) {
			gameObject.SetActiveRecursively(false);
			return;
		}

		Vector3 position = Camera.main.WorldToScreenPoint(target.transform.position);
		// Maps screen pixels onto a 720 by 1280 layout: x at half the screen width becomes 360.
		transform.localPosition = new Vector3(position.x / Screen.width * 720f, position.y / Screen.height * 1280f, 0f);

		time -= Time.deltaTime;
	}
}
