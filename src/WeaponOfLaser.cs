/*
 * A WeaponBase whose bullets are reusable laser beams kept by a MemberManager. Each enable picks
 * the player's LaserMng for friendly weapons, or MainScript.enemyBullets otherwise. CreateBullet
 * reuses the beam stored under the bullet type and group index, placing it only if inactive, or
 * creates and places a new beam. With a positive duration, every shot schedules the beam's
 * deactivation. With a hitEffect, hits place that effect at the ray's hit point and releases hide
 * it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WeaponOfLaser : WeaponBase
{
    public GameObject hitEffect;
	private MemberManager manager;
    public float duration = 2;
    // Each beam's latest end: an earlier shot's wait leaves a beam that was fired again.
    Dictionary<GameObject, float> disableTimes = new Dictionary<GameObject, float>();

    // Use this for initialization
    protected override void OnBaseAwake()
    {
        // Without a bulletFather, beams are parented under this weapon.
        if (!bulletFather)
            bulletFather = this.transform;
    }

    protected override void OnBaseStart()
    {
    }

    // Update is called once per frame
    protected override void OnBaseUpdate()
    {
    }

    protected override void OnBaseFixedUpdate()
    {
    }

    protected override void OnBaseEnable()
    {
        manager = isFriend ? Player.Instance.LaserMng : MainScript.enemyBullets;
    }

    protected override void OnBaseDisable()
    {
    }

    protected override void OnBaseDestroy()
    {
    }

	#region implemented abstract members of WeaponBase

    protected override GameObject CreateBullet()
    {
		shootBullet = manager.GetKeeper(shootBulletType, shootGroupIndex + string.Empty, bulletFather);
        if(shootBullet)
        {
            // An active beam keeps its current position and rotation, so only an inactive one is
            // moved.
            if(!shootBullet.active) 
            {
                shootBullet.transform.position = shootPosition;
                shootBullet.transform.rotation = shootQuaternion;
                shootBullet.SetActiveRecursively(true);
            }
        }
        else
        {
            shootBullet = manager.CreateKeeper(shootBulletType, shootGroupIndex.ToString(), bulletFather);
            shootBullet.transform.position = shootPosition;
            shootBullet.transform.rotation = shootQuaternion;

            // Handlers are attached only when a beam is created, so reused beams are not
            // subscribed twice.
            if (hitEffect) {
                Laser laser = shootBullet.GetComponent<Laser>();
                laser.OnHit += OnHitTarget;
                laser.OnRelease += OnMissTarget;
            }
        }

        if (duration > 0)
            StartCoroutine(WaitToDisable(duration, shootBullet));

        return shootBullet;
    }

    IEnumerator WaitToDisable(float waitTime, GameObject go)
    {
        // For example, a shot at time 10 with duration 2 records 12, and a shot at 11 records 13.
        // The first coroutine then sees 13 at time 12 and leaves the beam on.
        float disableTime = disableTimes[go] = Time.time + waitTime;
        yield return new WaitForSeconds(waitTime);
        if (disableTimes[go] == disableTime)
            go.SetActiveRecursively(false);
    }


	private void OnHitTarget(Laser laser)
	{
		// The hit effect is kept per group index under this weapon and moved to the laser's hit
		// point.
		var shootHitEffect = MainScript.effects.AddKeeper(hitEffect, shootGroupIndex.ToString(), this.transform);
		shootHitEffect.transform.position = laser.Rayhit.point;
	}

	private void OnMissTarget(Laser laser)
	{
		if(!hitEffect) return;
		// Hides the kept hit effect named after hitEffect, if it is active, when a beam releases.
		var shootHitEffect = MainScript.effects.GetKeeper(hitEffect.name, this.transform);
		if(shootHitEffect && shootHitEffect.active) 
			shootHitEffect.SetActiveRecursively(false);
	}

	#endregion
}
