/*
 * Turns this object each physics step to face the player's position plus offsetVector3. It then
 * takes back each local Euler angle in proportion to ignoreAxis, so a component of 1 zeroes that
 * axis and 0 leaves it unchanged.
 */
using UnityEngine;

public class Eyes : MonoBehaviour
{
	
	public Vector3 offsetVector3;
	public Vector3 ignoreAxis;
	
	private Transform target;
	private Transform _transform;

	void OnEnable()
	{
		// 缓存transform
		_transform = transform;
	}

	void FixedUpdate()
	{
		if (! target && Player.Instance)
		{
			target = Player.Instance.gameObject.transform;
		}
		// 还没有玩家（或已销毁）时不看
		if (! target)
		{
			return;
		}

		// 看向目标
		_transform.rotation = Quaternion.LookRotation(target.position + offsetVector3 - _transform.position);

		// 过滤轴
		Vector3 v3;
		v3 = new Vector3();
		v3.x = ignoreAxis.x * _transform.localEulerAngles.x;
		v3.y = ignoreAxis.y * _transform.localEulerAngles.y;
		v3.z = ignoreAxis.z * _transform.localEulerAngles.z;
		_transform.localEulerAngles -= v3;
	}
	
}
