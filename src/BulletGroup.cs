/*
 * Describes one group of bullets fanned out around an anchor, turning each bullet's offset into a
 * rotation about an axis.
 */
using UnityEngine;

public class BulletGroup {
	internal byte anchor;	// 锚点: 中心点, 顺时针子弹出发顺序, 逆时针
	internal int num;		// 子弹数量
	// 射击粒度
	internal short angleSpace;
	internal float waitTime;

	public const byte BA_MIDDLE = 0;
	public const byte BA_CLOCKWISE = 1;
	public const byte BA_UNCLOCKWISE = 2;

	public float GetStartPoint (byte anchor) {
		switch (anchor) {
		// Example: num 3 gives -1, so offsets -1, 0 and 1 centre the fan; clockwise starts at 0
		// and anticlockwise at 1 - num.
		case BA_MIDDLE:
			// 发射出点与子弹数量相关
			return (1 - num) / 2F;
		case BA_UNCLOCKWISE:
			return 1F - num;
		default:
			return 0F;
		}
	}

	// 求一个Unit方向值
	public Quaternion GetQuaternion (float ratio, Vector3 axis) {
		return Quaternion.Euler (axis * angleSpace * ratio);
	}

	public void Print () {
		Debug.Log ("*BulletGroup waitTime = " + waitTime + ", anchor = " + anchor + ", num = " + num + ", angleSpace = " + angleSpace);
	}
}
