/*
 * Spawns its prefabs one at a time at the matching iTweenPath nodes, offset by this object's
 * position. Each spawn hides enemy bullets and deals 5000 damage. The first spawn waits waitTime,
 * and after loopCount passes the object destroys itself.
 */
using UnityEngine;

public class SKill3 : MonoBehaviour {
	public Object[] prefabs;
	public float waitTime;
	public float delay;
	public iTweenPath path;
	public AnimationCurve delayCurve = new AnimationCurve(new Keyframe(0,1,0,0), new Keyframe(1,0,-4,-4));

	public int loopCount = 1;
	int loopIndex;
	int index;
	float clock;
	float waitClock;
	GameObject temp;
	float deltaTime;

	void OnEnable () {
		index = 0;
		loopIndex = 0;
		clock = 0;
		waitClock = waitTime;
	}

	void Restart()
	{
		index = 0;
		clock = 0;
	}
	void Update () {
		deltaTime = Time.deltaTime;
		if(waitClock > 0)
		{
			waitClock -= deltaTime;
			return;
		}
		if(index == -1)
		{
			return;
		}
		if(clock > 0)
		{
			clock -= deltaTime;
			return;
		}
		if(index >= prefabs.Length)
		{
			if(loopIndex < loopCount - 1)
			{
				Restart();
				loopIndex ++;
			}else{
				Destroy(gameObject);
				index = -1;
			}
			return;
		}
		// Progress across all loops sets the spacing between spawns. Example: with 4 prefabs and
		// loopCount 2, index 2 in loop 1 gives (2+4)/8 = 0.75, so the next wait is delayCurve at
		// 0.75 times delay.
		float lerp = (float)(index + loopIndex * prefabs.Length) / (loopCount * prefabs.Length);
		clock = delayCurve.Evaluate(lerp) * delay;
		// Without a path the clock is rearmed but index stays put, so nothing spawns.
		if(!path)
			return;
		// path.nodes needs at least as many entries as prefabs.
		Vector3 pathPosition = path.nodes[index] + transform.position;

		if(Application.isPlaying)
		{
			Enemy.HideBullet();
			Enemy.HurtEnemy(MainScript.enemys.kind, MainScript.bossFather.transform, 5000);
		}
		temp = Instantiate(prefabs[index]) as GameObject;
		index ++;
		temp.transform.position = pathPosition;
	}

}
