/*
 * Moves the object again and again between two points. Each pass gets a new random offset per
 * axis, bounded by random, and a new tween runs whenever the last one ends.
 */
using UnityEngine;

public class Floter : MonoBehaviour
{
	public Vector3 from;
	public Vector3 to;
	public Vector3 random;
	public float duration;

	void Start ()
	{
		Restart();
	}
	void Restart ()
	{
		Vector3 from = this.from + Tools.Vector3xVector3(Random.insideUnitSphere, random);
		Vector3 to = this.to + Tools.Vector3xVector3(Random.insideUnitSphere, random);

		TweenPosition tweenPosition = Tools.AddComponent<TweenPosition>(gameObject);
		tweenPosition.from = from;
		tweenPosition.to = to;
		if(0 < duration)
			tweenPosition.duration = duration;
		EventDelegate.Add(tweenPosition.onFinished , Restart);
	}
}
