/*
 * Holds one shot's bullet count, wait time and angle; IsDepleted reports when the caller's count
 * has reached totalCount.
 */
using UnityEngine;

public class BulletShoot {
	// 子弹集合
	// 子弹出发角度
	// 等待时间（子弹效果间隔）
	internal short totalCount;
	internal float waitTime;
	internal short angle;

	public bool IsDepleted (int count) {
		return count >= totalCount;
	}

	public Quaternion GetQuaternion (Vector3 axis) {
		return Quaternion.Euler (angle * axis);
	}

	public void Print () {
		Debug.Log ("BulletShoot totalCount = " + totalCount + ", waitTime = " + waitTime + ", angle = " + angle);
	}
}
