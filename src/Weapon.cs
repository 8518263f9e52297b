/*
 * A concrete WeaponBase whose lifecycle hooks do nothing. Its CreateBullet spawns either a player
 * wing bullet with an optional trail or an enemy bullet whose AI time scale is scaled by aiRate.
 */
using UnityEngine;

public class Weapon : WeaponBase {
    public float aiRate = 1;

    #region implemented abstract members of WeaponBase

	protected override void OnBaseAwake()
	{

	}

	protected override void OnBaseStart()
	{

	}

	protected override void OnBaseUpdate()
	{

	}

	protected override void OnBaseFixedUpdate()
	{

	}

	protected override void OnBaseEnable()
	{

	}

	protected override void OnBaseDisable()
	{

	}

	protected override void OnBaseDestroy()
	{

	}



	protected override GameObject CreateBullet()
	{
		// Friendly bullets come from the player and get a trail. Enemy bullets come from
		// Enemy.AddBullet under bulletFather and carry this weapon's atk.
		if(isFriend) {
            shootBullet = Player.Instance.AddWingBullet(shootBulletType + string.Empty, Vector3.one, shootPosition, shootQuaternion);
			AddTrailWithPlayer(shootBullet);
		} else {
			shootBullet = Enemy.AddBullet(bulletFather, shootBulletType, atk, shootPosition, shootQuaternion);
            // An aiRate of 1 leaves the bullet AI untouched; 0.5 would halve its TimeScale, for
            // example 1 to 0.5.
            if (aiRate != 1)
            {
                var bai = shootBullet.GetComponent<AI>();
                bai.TimeScale *= aiRate;
            }
		}
		return shootBullet;
	}
    

    #endregion

	private void AddTrailWithPlayer(GameObject bullet)
	{
		var bulletScript = bullet.GetComponent<Bullet>();
		
		if(!bulletScript) return;
		
		var trailstr = bulletScript.trailName;
		
		// A bullet with an empty trailName gets no trail.
		if(trailstr == string.Empty) return;
		
		var go = Player.BulletMng.GetMemberPrefabs(trailstr);
		
		Player.Instance.AddTrail(bullet, go);
	}
}
