/*
 * Per-clip settings read by WeaponAnimation: the weapon event that triggers the clip, its playback
 * speed and the fraction of its length the weapon waits.
 */
using UnityEngine;

public class WeaponAnimationParam : MonoBehaviour {

	public AnimationClip animationClip;

	public enum PlayOpportunity {
		装载武器时,
		每波子弹开始时,
		每组子弹开始时,
		卸载武器时,
		每波子弹结束时,
		每组子弹结束时,
	}

	public PlayOpportunity opportunity;
	public float weaponDelay = 0.0f;
	public float speed = 1.0f;
}
