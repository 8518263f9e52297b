/*
 * Hooks animation clips to weapon events. Awake assigns one callback per param to the matching
 * Weapon delegate. The callback sets the clip speed, plays the clip and can make the weapon wait
 * for a share of the clip length.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Weapon))]
public class WeaponAnimation : MonoBehaviour {

	public Animation _animation;
	public Weapon weapon;

	public List<WeaponAnimationParam> animationClips;

	void Awake () {
		if (!weapon) {
			weapon = GetComponent<Weapon>();
		}
		foreach(var param in animationClips) {
			if (!param) {
				continue;
			}
			RegisterEvent(param);
		}
	}

	void Start () {

	}

	void RegisterEvent (WeaponAnimationParam param) {
		switch (param.opportunity) {
		case WeaponAnimationParam.PlayOpportunity.装载武器时:
			// This is plain assignment, so a later param with the same opportunity replaces an
			// earlier one, and any handler already set there is replaced too.
			weapon.onEnable = ()=>{PlayAnimation(param); };
			break;
		case WeaponAnimationParam.PlayOpportunity.每组子弹开始时:
			weapon.onAttackBeginPerGroup = ()=>{PlayAnimation(param); };
			break;
		case WeaponAnimationParam.PlayOpportunity.每波子弹开始时:
			weapon.onAttackBeginPerShoot = ()=>{PlayAnimation(param); };
			break;
		case WeaponAnimationParam.PlayOpportunity.卸载武器时:
			weapon.onDisable = ()=>{PlayAnimation(param); };
			break;
		case WeaponAnimationParam.PlayOpportunity.每组子弹结束时:
			weapon.onAttackFinishPerGroup = ()=>{PlayAnimation(param); };
			break;
		case WeaponAnimationParam.PlayOpportunity.每波子弹结束时:
			weapon.onAttackFinishPerShoot = ()=>{PlayAnimation(param); };
			break;
		}
	}

	void PlayAnimation (WeaponAnimationParam param) {
		if (param.animationClip == null) {
			return;
		}
		if (param.weaponDelay > 0) {
			// Example: a 2 second clip with weaponDelay 0.5 makes the weapon wait 1 second.
			weapon.SetWait(param.animationClip.length * param.weaponDelay);
		}
		_animation[param.animationClip.name].speed = param.speed;
		_animation.Play(param.animationClip.name);
	}
}
