/*
 * Waits for the player's anger effect, then slows the game to medium speed and fires homing skill
 * bullets from the spawn points under the left and right markers. The object deactivates after
 * 0.75 s, which restores normal speed through OnDisable. Meanwhile the clear wave shrinks over 3
 * s, after which the anger effect is freed.
 */
using UnityEngine;
using System;

public class TrailSkill : MonoBehaviour
{
	void OnEnable()
	{
		Player.Instance.AddAngerEffect(new EventDelegate.Callback(Begin));
	}
	
	void OnDisable()
	{
		MainScript.SetGameSpeed(MainScript.GS_NORMAL);
	}
	
	void Begin()
	{
		Enemy.HideBullet();
		MainScript.SetGameSpeed(MainScript.GS_MEDIUM);
		ShootTrail();
		Transform wave = transform.FindChild("clear wave");
		Clocker.Begin(0.75f, null,
		delegate{
			gameObject.SetActiveRecursively(false);
		});
		Clocker.Begin(3, new Action<Clocker.Timer>(
		delegate(Clocker.Timer timer){
			if(wave)
				wave.localScale = Vector3.one * 150 * timer.Lack;
		}),
		delegate{
			Player.Instance.FreeAngerEffect();
		});
	}

	void ShootTrail()
	{
		Transform positions = transform.FindChild("positions");
		Transform l = positions.FindChild("left");
		Transform r = positions.FindChild("right");
		int count = l.childCount + r.childCount;
		// Requests two more enemies than there are spawn children.
		GameObject[] targets = MainScript.GetActiveEnemy(count + 2);
		GameObject trailSource = Player.BulletMng.GetMemberPrefabs("bullet_skill0_trail");
		int id = 0;
		// id is captured by the delegate, so right-side shots continue numbering after the left
		// ones and each bullet takes the next entry of targets.
		Action<Transform> shootAt = new Action<Transform>(
		delegate(Transform trans){
			Enemy.HurtEnemy(MainScript.enemys.kind, MainScript.bossFather.transform, 1000);
			GameObject go = Player.Instance.AddBullet("bullet_skill0", Vector3.one, trans.position, trans.rotation);
			go.GetComponent<AI>().target = targets[id];
			Player.Instance.AddTrail(go, trailSource);
			go.GetComponent<Bullet>().SetAtk(1000);
			id ++;
		});
		Tools.CallAllCompenent(l.gameObject, shootAt);
		Tools.CallAllCompenent(r.gameObject, shootAt);
	}

}
