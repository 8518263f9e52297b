/*
 * Drives one wing drone that follows a target transform. Init places it at an offset spot and
 * spins it in over 1.5 s, after which its weapons are enabled and it trails the target through
 * iTween. Each physics step counts down to a skill, ticks the running skill, then moves. A skill
 * lasts about 5 s: SKILL_1 hides the player's laser and disables the Weapon. SKILL_2 changes the
 * bullet type, aims at shared enemy targets and wanders between random points, and FinishSkill
 * restores both.
 */
using UnityEngine;

public class WingPlane : MonoBehaviour {

	public const int TYPES = 5;
	public const byte SPEED_CHANGE = 0;
	public const byte SPEED_FOLLOW = 1;

	public const byte SKILL_NULL = 0;
	public const byte SKILL_1 = 1;
	public const byte SKILL_2 = 2;

	public const string SKILLTARGET = "SkillTarget";

	public int id;
	WingData data;
	/// <summary>
	/// Seconds between destination changes during SKILL_2.
	/// </summary>
	float changePointWaitMax = 2;

	/// <summary>
	/// Looked up once from Data.WingDatas by id and cached.
	/// </summary>
	public WingData Property
	{
		get{
			if(data == null)
				data = Data.WingDatas[id];
			return data;
		}
	}

	/// <summary>
	/// Base follow times, indexed by SPEED_CHANGE and SPEED_FOLLOW.
	/// </summary>
	static float[] speeds = new float[]{0.35f, 0.5f};

	float time;
	float clock;
	static Vector3 offset = new Vector3(2.5f,0,0);
	internal Vector3 defaultPosition;
	Transform moveTarget;
	int sortId;
	internal Bullet laser;
	internal GameObject hit;
	internal GameObject fire;
	internal Bullet bullet;
	Rotate rotate;
	float moveTime;

	public float skillDelay;
	float skillClock;
	float skillTime;
	byte skillType = 0;
	/// <summary>
	/// Static, so shared by every wing; OnDisable of any wing clears them.
	/// </summary>
	static GameObject superLaser = null;
	static GameObject superLaserFire = null;
	float changePointWait = 0;
	Vector3 skill2Point;
	Quaternion skill2LastQuaternion;
	static GameObject[] skill2Targets;

	/// <summary>
	/// Starting the countdown at skillDelay makes the first skill fire skillDelay seconds after
	/// Awake.
	/// </summary>
	void Awake()
	{
		skillClock = skillDelay;
	}

	public float Attack{
		get{
			return Property.AtkRatio;
		}
	}
	public float SkillAttack{
		get{
			return Property.SkillAtkRatio;
		}
	}

	public float SkillClock {
		get {
			return skillClock;
		}
		set {
			skillClock = value;
		}
	}

	/// <summary>
	/// Places the wing 2.5 units outward along x by the sign of the target's x, then 15 up and 7.5
	/// back. A target at x -3 gives x -5.5, and Mathf.Sign treats 0 as positive, so a target at x 0
	/// goes right. The wing then spins in over 1.5 s.
	/// </summary>
	internal void Init(Transform moveTarget, int sortId)
	{
		this.sortId = sortId;
		this.moveTarget = moveTarget;
		defaultPosition = moveTarget.position + Mathf.Sign(moveTarget.position.x) * offset + Vector3.up*15 + Vector3.forward*-7.5f;
		transform.position = defaultPosition;
		SetMove(1.5f);
	}

	public void SetMoveTarget(Transform moveTarget)
	{
		this.moveTarget = moveTarget;
	}
	
	/// <summary>
	/// SPEED_CHANGE stores the previous time in clock, so the 0.35 follow time holds that long
	/// before Move reverts. SPEED_FOLLOW picks a value from 0.25 to 0.75.
	/// </summary>
	internal void SetSpeed(byte speed)
	{
		if(speed == SPEED_CHANGE)
		{
			clock = time;
			time = speeds[speed];
		}else{
			time = speeds[speed] * Random.Range(0.5f,1.5f);
		}
	}
	
	internal void Show()
	{
		SetSpeed(SPEED_FOLLOW);
		gameObject.SetActiveRecursively(true);
	}

	internal void Hide()
	{
		gameObject.SetActiveRecursively(false);
		transform.position = defaultPosition;
	}
	/// <summary>
	/// Adds a Rotate spinning 720 degrees per second about z; Move removes it once moveTime runs
	/// out.
	/// </summary>
	void SetMove(float time)
	{
		rotate = gameObject.AddComponent<Rotate>();
		rotate.rotateSpeed = Vector3.forward * 720;
		moveTime = time;
	}

	/// <summary>
	/// Skills are started and ticked before Move, so a SKILL_2 begun this step already steers the
	/// move.
	/// </summary>
	void FixedUpdate()
	{
		CheckSkill();
		UpdateSkill();
		Move();
	}
	void Move()
	{
		if(IsPauseBySkill())
		{
			iTween.MoveUpdate(gameObject, skill2Point, time);
			return;
		}
		// Once clock runs out, SetSpeed(SPEED_FOLLOW) runs every step, so the follow time is
		// re-randomized each step.
		if(clock > 0){
			clock -= Time.deltaTime;
		}else{
			SetSpeed(SPEED_FOLLOW);
		}
		if(gameObject && moveTarget)
		{
			if(moveTime > 0)
			{
				// Step size is the distance divided by the remaining time, so the wing arrives as
				// moveTime ends. Example: 15 units with 1.5 s left at a 0.02 s step moves 0.2.
				float speed = Vector3.Distance(transform.position, moveTarget.transform.position) / moveTime * Time.deltaTime;
				transform.position = Vector3.MoveTowards(transform.position, moveTarget.transform.position, speed);
				moveTime -= Time.deltaTime;
			}else{
				// On the first step after the fly-in, the spinner is removed, the roll is zeroed
				// and every WeaponBase is turned on.
				if(rotate)
				{
					Destroy(rotate);
					transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 0);
					Tools.CallAllCompenent<WeaponBase>(gameObject, delegate(WeaponBase weaponBase)
					{
						weaponBase.enabled = true;
					});
				}
				iTween.MoveUpdate(gameObject, moveTarget.transform.position, time);
			}
		}
	}

	/// <summary>
	/// A skillClock of -1 disables skills, and no countdown runs while a skill is active. The
	/// GameObject's name picks the skill: "4" gives SKILL_1, "3" gives SKILL_2, and any other name
	/// only resets the clock.
	/// </summary>
	void CheckSkill()
	{

		if(skillClock == -1 || IsSkill())
			return;
		skillClock -= Time.deltaTime;
		if(skillClock > 0)
			return;
		switch(name)
		{
		case "4"	:	SetSkill(SKILL_1);	break;
		case "3"	:	SetSkill(SKILL_2);	break;
		}
		skillClock = skillDelay;
	}
	
	//Change Bullet
	internal void FillBullet(Bullet bullet)
	{
		this.bullet = bullet;
	}
	internal void SetBulletHitAndFire(GameObject hit, GameObject fire)
	{
		this.hit = Instantiate(hit, hit.transform.position, hit.transform.rotation) as GameObject;
		this.hit.transform.parent = transform;
		this.fire = Instantiate(fire, transform.position, transform.rotation) as GameObject;
		this.fire.transform.parent = transform;
	}
	internal void HideLaser()
	{
		this.bullet.gameObject.active = false;
		hit.SetActiveRecursively(false);
		fire.SetActiveRecursively(false);
	}

	internal void DestroyBullet()
	{
		Destroy(bullet.gameObject);
		Destroy(fire);
		Destroy(gameObject);
	}
	
	public bool IsSkill()
	{
		return skillType != SKILL_NULL;
	}
	public bool IsSkill(byte skillType)
	{
		return this.skillType == skillType;
	}

	bool IsPauseBySkill()
	{
		return skillType == SKILL_2;
	}
	/// <summary>
	/// SKILL_NULL re-enables the Weapon, which is how skills end. SKILL_2 switches bullet type to
	/// 14, fills the shared array with 6 targets and zeroes changePointWait so a destination is
	/// chosen at once. Requires a Weapon component.
	/// </summary>
	internal void SetSkill(byte skillType)
	{
		this.skillType = skillType;
		Weapon weapon = GetComponent<Weapon>();
		switch(skillType)
		{
		case SKILL_NULL	:	skillTime = 0;	weapon.enabled = true;	break;
		case SKILL_1	:	Player.Instance.HideLaser();																										//hide laser
							skillTime = 5;	weapon.enabled = false;	break;
		case SKILL_2	:	skillTime = 5;	weapon.bulletTypesFromUnity[0] = 14;	skill2Targets = MainScript.GetActiveEnemy(6);	skill2LastQuaternion = transform.rotation; changePointWait = 0;	break;
		}
	}

	/// <summary>
	/// Undoes what SetSkill changed for this type, then returns to SKILL_NULL and removes the aura.
	/// </summary>
	void FinishSkill(byte skillType)
	{
		switch(skillType)
		{
		case SKILL_1	:	//bullet40 recycle
			GameObject bullet40 = Player.BulletMng.GetKeeper("bullet40", string.Empty + sortId, "Bullet40");
			if(bullet40) bullet40.SetActiveRecursively(false);
			Player.Instance.ResetWings();																													//remake 
			if(superLaser) superLaser.SetActiveRecursively(false);
			if(superLaserFire) superLaserFire.SetActiveRecursively(false);
			break;
		case SKILL_2	:	Weapon weapon = GetComponent<Weapon>();weapon.bulletTypesFromUnity[0] = 13;	transform.rotation = skill2LastQuaternion;	break;
		}
		SetSkill(SKILL_NULL);
		CloseAura();
	}

	void CloseAura()
	{
		if(MainScript.effects == null)
			return;
		GameObject aura = MainScript.effects.GetKeeper("aura", sortId + string.Empty, transform);
		if(aura)
			aura.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Runs the active skill and its aura each step; with skillTime 5 it ends after about 5
	/// seconds.
	/// </summary>
	internal void UpdateSkill()
	{
		switch(skillType)
		{
		case SKILL_NULL	:	return;
		case SKILL_1	:	Skill_1();	break;
		case SKILL_2	:	Skill_2();	break;
		}
		SkillEffect();
		if(skillTime > 0)
			skillTime -= Time.deltaTime;
		else
			FinishSkill(skillType);
	}
	void SkillEffect()
	{
		if(MainScript.effects == null)
			MainScript.InitEffectFather();
		// Keyed by sortId, so each wing keeps its own aura.
		MainScript.effects.AddKeeper("aura", sortId + string.Empty, transform, transform.position);
	}
	void Skill_1()
	{

	}
	/// <summary>
	/// Indexes the shared target array by wing id, so id must be below its length. A missing or
	/// inactive target is replaced; if none is found, the wing faces 50 units ahead of the player.
	/// </summary>
	void Skill_2()
	{
		if(!skill2Targets[id] || !skill2Targets[id].active)
			skill2Targets[id] = MainScript.GetActiveEnemy(GMath.RandomBool());
		if(skill2Targets[id] && skill2Targets[id].active)
			transform.LookAt(skill2Targets[id].transform);
		else
			transform.rotation = Quaternion.LookRotation(Player.Instance.transform.position + Vector3.forward*50- transform.position);
		if(changePointWait > 0)
		{
			changePointWait -= Time.deltaTime;
			return;
		}
		// Every 2 seconds a new destination is chosen: where a random viewport ray hits
		// BulletLayer within 100 units, or else a random offset around the player.
		changePointWait = changePointWaitMax;
		Ray ray = SecurityCamera.CurrentCamera.camera.ViewportPointToRay(new Vector2(Random.value,Random.value));
		RaycastHit hitInfo;
		if(Physics.Raycast(ray, out hitInfo, 100, 1 << LayerMask.NameToLayer("BulletLayer")))
			skill2Point = hitInfo.point;
		else
		{
			skill2Point = Player.Instance.transform.position + GMath.RandomVector3(10, 0, 10);
		}
	}

	/// <summary>
	/// FinishSkill runs only when both shared laser objects exist; they are then cleared for all
	/// wings.
	/// </summary>
	void OnDisable()
	{
		if(superLaser && superLaserFire)
		{
			FinishSkill(skillType);
		}
		superLaser = null;
		superLaserFire = null;
		CloseAura();
	}
	/// <summary>
	/// Drops the player's anger and attack callbacks when the wing is destroyed, unless the player
	/// is already gone.
	/// </summary>
	void OnDestroy()
	{
		if(!Player.Instance)
			return;
		Player.Instance.OnAngerFinish = null;
		Player.Instance.OnAttackBegin = null;
		Player.Instance.OnAttackFinish = null;
	}
}
