/*
 * Runs a one-second fireball effect. Each physics step places every fireball at (0,0,20) scaled by
 * fireBallIndex.LackTime(). When the index ends, enemies take 30000 damage once and the static
 * isSkill flag is cleared.
 */
using UnityEngine;
public class AuraSkill : MonoBehaviour
{
	public static bool isSkill;
	public Transform[] fireBalls;
	private Vector3 fireBallStart;
	private Index fireBallIndex;
    void OnEnable()
    {
		isSkill = true;
		if(MainScript.me)
			Enemy.HideBullet();
		fireBallStart = new Vector3(0,0,20);
		fireBallIndex = new Index(1f,1f);
		fireBallIndex.SetLast();
	}
	
	void FixedUpdate () {
		foreach (Transform t in fireBalls) {
			t.localPosition = fireBallStart * fireBallIndex.LackTime();
		}
		if(fireBallIndex.IsEnd())
		{
			Enemy.HurtEnemy(MainScript.enemys.kind, MainScript.bossFather.transform, 30000);
			fireBallIndex.End();
			isSkill = false;
		}
		fireBallIndex.ToMin(Time.deltaTime);
	}
}
