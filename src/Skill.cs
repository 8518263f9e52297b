/*
 * Holds the static skill timers that SetSkill resets: time 5, three fresh Index phases and normal
 * game speed. As a component it flies a projectile toward a random point on targetLayer. It turns
 * toward that point while speeding up and is destroyed on its first trigger contact.
 */
using UnityEngine;

public class Skill : MonoBehaviour
{
	public static float time;
	public static Index outStage;
	public static Index castSkill;
	public static Index inStage;
	public LayerMask targetLayer;
	Vector3 targetPosition;
	Quaternion targetQuaternion;
	float speed;
	float speedAdder;
	static Ray ray;

	void OnEnable ()
	{
		targetPosition = GetPointOnLayer();
		speed = 10;
		speedAdder = 20;
	}
	
	public static bool IsSkill()
	{
		return time > 0;
	}
	public static bool IsOutStage()
	{
		return !outStage.IsBusy();
	}
	public static bool IsCastSkill()
	{
		return !castSkill.IsBusy();
	}
	public static bool IsInStage()
	{
		return !inStage.IsFeel();
	}
	
	public static void SetSkill()
	{
		MainScript.SetGameSpeed(MainScript.GS_NORMAL);
		time = 5;
		Skill.outStage = new Index(0f,1f);
		Skill.castSkill = new Index(0f,4f);
		Skill.inStage = new Index(1f,1f);
	}
	
	void FixedUpdate ()
	{
		targetQuaternion = Quaternion.LookRotation(targetPosition - transform.position);
		transform.Translate(Vector3.forward * speed * Time.deltaTime);
		transform.rotation = Quaternion.Slerp(transform.rotation, targetQuaternion, Time.deltaTime * 3);
		// Speed starts at 10 and gains 20 per second, so after one second it is 30.
		speed += speedAdder * Time.deltaTime;
	}
	
	void OnTriggerEnter()
	{
		Destroy(gameObject);
	}

	/// <summary>
	/// Casts a ray through a random viewport point of the main camera, up to 100 units. On a miss
	/// the target falls back to Vector3.one.
	/// </summary>
	Vector3 GetPointOnLayer()
	{
		ray = Camera.mainCamera.ViewportPointToRay(new Vector2(Random.value,Random.value));
		RaycastHit hitInfo;
		if(Physics.Raycast(ray, out hitInfo, 100, targetLayer.value))
		{
			return hitInfo.point;
		}
		return Vector3.one;
	}
}
