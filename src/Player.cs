/*
 * Runs the player's plane as a single MonoBehaviour whose instance and much of whose state live in
 * static fields, so other code reaches it through Instance and the static properties. Start builds
 * the body, the weapon group, the wings, the weapons and the life. FixedUpdate then, on each
 * physics step, counts down the skill clock, handles the refresh and death states, fires according
 * to weaponType, and updates anger, assist-weapon targets, the hurt timer, the tilt and the combo.
 * Touch input flows from OnTouchBegan to MoveStart and from OnTouchMoved through Moving to Move,
 * which raycasts the screen point onto the sky plane. Damage enters through the trigger callbacks
 * into Hurt and ChangeHp, which either drop a life phase and start a refresh that flies the plane
 * back in, or call SetDead.
 */
using UnityEngine;
using System;

public partial class Player : MonoBehaviour
{
	#region constant
	/// <summary>
	/// Clip names looked up on bodyAnimation. ANMT_ANGER is played forward when anger begins and
	/// rewound when it ends.
	/// </summary>
	const string ANMT_ANGER = "anger";
	const string ANMT_STAY_ANGER = "stayanger";
	const string ANMT_SKILL = "skill";

	public const int PRICE_SKILL = 10000;
	public const int PRICE_SHIELD = 8000;
	#endregion

	#region static
	/// <summary>
	/// The single instance. Awake sets it, Instance falls back to FindObjectOfType, and the static
	/// Anger and IsAttack members act through it.
	/// </summary>
	static Player player;
	/// <summary>
	/// Indexes Data.PlaneDatas and is the suffix of the body, weapon and assist-weapon prefab
	/// paths. ChangeBody keeps it within 0..2.
	/// </summary>
	public static int planeType;
	/// <summary>
	/// Indexes Data.WingDatas and forms the wing formation id "Wing_" + wingType in ChangeWings.
	/// </summary>
	public static int wingType;
	#endregion


	internal GameObject body;
	GameObject bodyTrail;
	static PlaneData planeData;
	PlaneData.Weapon planeWeapon;

	public Life life;

	/// <summary>
	/// Static so that the static DestoryBullets can reach it. It is created in Awake.
	/// </summary>
	static MemberManager bulletMng;
	/// <summary>
	/// Created with this transform as its third argument and holds the "Laser", "Curve" and
	/// "RockCurve" branches that beams and curves are kept under.
	/// </summary>
	MemberManager laserMng;
	static MemberManager wingMng;

	Transform bulletBranch;

	/// <summary>
	/// Picks the weapon from the plane's set: 0..2 through the button cycle, and WP_INDEX_ANGER (3)
	/// while anger lasts.
	/// </summary>
	[NonSerialized]
	public byte weaponIndex = 0;
	int weaponType;

	/// <summary>
	/// Level-ups earned this round, clamped to 0..WP_LEVEL_MAX-1 by WeaponLevelUp. WeaponLevel adds
	/// the plane's permanent upgrade to it.
	/// </summary>
	int weaponLevel;
	int mainWeaponLevel;
	int assistWeaponLevel;
	int wingLevel;
	/// <summary>
	/// This index makes UpdateWeapon pick the weapon group "Id_S" instead of a level-keyed one.
	/// </summary>
	public const byte WP_INDEX_ANGER = 0x3;
	public const byte WP_INDEX_MAX = 4;
	public const int WP_LEVEL_MAX = 4;
	/// <summary>
	/// Assist-weapon level forced by SetAnger.
	/// </summary>
	public const byte WS_LEVEL_ANGER = 3;
	public const byte WS_LEVEL_MAX = 4;
	const string BRANCH_LASER = "Laser";
	const string BRANCH_CURVE = "Curve";
	const string BRANCH_CURVE_ROCK = "RockCurve";
	/// <summary>
	/// Weapon group ids are built as "Id_" + weaponIndex + "|Lev_" + mainWeaponLevel; index 1 at
	/// main level 2 gives "Id_1|Lev_2".
	/// </summary>
	const string WPK_WT = "Id_";
	const string WPK_LEVEL = "|Lev_";

	/// <summary>
	/// Seconds until the next volley. The shot methods count it down each step and reset it to the
	/// weapon's Delay.
	/// </summary>
	float shootGap;

	int[] weaponActive;
	Vector3 bulletScale;

	/// <summary>
	/// Instance of the plane's weapon prefab. Its members are weapon groups, each group's children
	/// are branches, and each branch's children are fire points.
	/// </summary>
	MemberPositioner weaponsPositioner;
	static MemberPositioner wingsPositioner;
	Transform weaponGroupsFather;
	/// <summary>
	/// Total fire points across the branches of the current group. GetAtk divides attack by it, and
	/// the lock-on arrays are sized by it.
	/// </summary>
	int weaponCount;

	GameObject assistWeapon;
	/// <summary>
	/// AI components under the assist weapon. UpdateAWTarget gives each one an enemy on every step.
	/// </summary>
	AI[] awAIs;

	[NonSerialized]
	public WingPlane[] wingPlanes;
	/// <summary>
	/// Formation member from WingsPositioner. Its children set the number, prefab names and
	/// starting poses of the wing planes.
	/// </summary>
	static Transform wingTransform;

	int[] wingActive, wingHide;

	/// <summary>
	/// Indexed by the combined WeaponLevel (round level plus plane upgrade). With six entries per
	/// table, the combined level must stay within 0..5; combined 3 gives main 2, assist 1 and wing
	/// 1.
	/// </summary>
	int[] mainWeaponLevelArray = new int[]
	{
		0, 1, 2, 2,
		3, 3
	};

	/// <summary>
	/// A value of -1 loads the assist prefab "Plane&lt;type&gt;Level-1". If that resource is
	/// missing, UpdateAssistWeapon leaves no assist weapon.
	/// </summary>
	int[] assistWeaponLevelArray = new int[]
	{ 
		-1, 0, 0, 1,
		1, 2
	};

	int[] wingLevelArray = new int[]
	{
		0, 0, 0, 1,
		1, 1
	};

	public static Vector3 defaultPosition = new Vector3(0f, 20f, 0f);
	/// <summary>
	/// Entry flight path. PlaneStage overwrites its first point with the current position so the
	/// move starts where the plane is. Being static, it is shared across instances.
	/// </summary>
	public static Vector3[] comeStagePath = new Vector3[] 
	{
		new Vector3(0, 8.6f, -50), 
		new Vector3(0, 10f, -10f), 
		new Vector3(0, 30, 3), 
	};

	/// <summary>
	/// Consumable counts. ConsumeSkill lowers skillNum, the shield methods lower shieldNum,
	/// SupplySkill raises giftNum to at least 2, and Restart resets giftNum to defGiftNum.
	/// </summary>
	public static int skillNum = 2, defGiftNum = 0, shieldNum = 2, healthNum = 0;
	public static int giftNum = defGiftNum;

	/// <summary>
	/// Second leg of the entry flight. Its first point is likewise replaced with the current
	/// position.
	/// </summary>
	Vector3[] comeStagePath2 = new Vector3[] { Vector3.zero, new Vector3(0, 20, -5) };
	/// <summary>
	/// SetRefresh parks the plane at the first point, and DeathInStage flies it along the whole
	/// path after a lost phase.
	/// </summary>
	Vector3[] deathStagePath = new Vector3[]
	{
		new Vector3(0, 20, -20),
		new Vector3(0, 20, -3),
		new Vector3(0, 20, -8)
	};
	/// <summary>
	/// Exit flight used by LeaveStage.
	/// </summary>
	Vector3[] leaveStagePath = new Vector3[]
	{
		new Vector3(0, 20, 0),
		new Vector3(0, 20, 35),
	};

	/// <summary>
	/// Raw control flag. CanControl also requires no stage, no refresh, no skill, no teaching and
	/// no pending send.
	/// </summary>
	static bool canControl = false;
	float rockWaitMax = 0.1f;
	CurveRocker.Hand handRocker = new CurveRocker.Hand(0.3f, 1);
	/// <summary>
	/// Seconds accumulated by checkCombo while the combo is above zero.
	/// </summary>
	public static float timeCombo = 0f;

	public static Vector3 phoneSize;

	public static bool isSlow;

	/// <summary>
	/// isControl means the player is steering, isAttack means firing, and canAttack is the
	/// permission that CanAttack combines with CanControl.
	/// </summary>
	static bool isControl, isAttack, canAttack;

	/// <summary>
	/// Tilt states ST_STOP, ST_LEFT and ST_RIGHT. nextState is applied by UpdateState after a
	/// delay.
	/// </summary>
	public static byte state;
	public static byte nextState;

	public Animation bodyAnimation;

	/// <summary>
	/// Kept within 0..AngerMax by the Anger setter.
	/// </summary>
	int anger;

	/// <summary>
	/// Touch coordinates: s is the start, m the offset from the start, e the end and l the last
	/// position. ox and oy are the change since the previous Moving call and are read by the curve
	/// rockers.
	/// </summary>
	float sx, sy, mx, my, ex, ey, lx, ly;
	internal float ox, oy;

	FlatSpace staySpace;

	public delegate void OnAnger(int newAnger);
	/// <summary>
	/// Invoked by the Anger setter with the clamped value.
	/// </summary>
	public static OnAnger onAngerChanged;

	public Action OnAttackBegin;
	public Action OnAttackFinish;
	public Action OnAngerBegin;
	public Action OnAngerFinish;
	public Action onHit;

	void OnEvent(System.Action action)
	{
		if (action != null)
		{
			action.Invoke();
		}
	}

	/// <summary>
	/// Reads the current plane's config on every access, so changing planeType switches it at once.
	/// </summary>
	public static PlaneData PlaneDat
	{
		get
		{
			return Data.PlaneDatas[planeType];
		}
	}

	public static WingData WingDat
	{
		get
		{
			return Data.WingDatas[wingType];
		}
	}

	BoxCollider itemCollider;
	/// <summary>
	/// Looked up once on first use from the "ItemCollider" child and then cached.
	/// </summary>
	BoxCollider ItemCollider
	{
		get
		{
			if (!itemCollider)
			{
				itemCollider = transform.FindChild("ItemCollider").GetComponent<BoxCollider>();
			}

			return itemCollider;
		}
	}

	Vector3 lastItemColliderSize;
	public Vector3 LastItemColliderSize 
	{
		get
		{
			return lastItemColliderSize;
		}
	}

	/// <summary>
	/// Reads 0 when there is no instance. The setter clamps before notifying; setting 130 stores
	/// 100. onAngerChanged is invoked directly, so it must be assigned before anger is set.
	/// </summary>
	public static int Anger
	{
		get
		{
			return player ? player.anger : 0;
		}

		set
		{
			if (!player) return;

			value = Mathf.Clamp(value, 0, AngerMax);
			onAngerChanged(value);
			player.anger = value;
		}
	}

	public static int AngerMax
	{
		get
		{
			return 100;
		}
	}

	/// <summary>
	/// Reads as true in the choose-plane, choose-wing and upgrade scenes whatever the flag. Turning
	/// control off also turns IsAttack off, which hides the fire effect and lasers.
	/// </summary>
	public static bool IsControl
	{
		get
		{
			return isControl || Scene.IsState(Scene.ST_CHOOSEPLANE) || Scene.IsState(Scene.ST_CHOOSEWING) || Scene.IsState(Scene.ST_UPGRADE);
		}

		set
		{
			if (isControl == value) return;

			if ((isControl = value) == false)
			{
				IsAttack = false;
			}
		}
	}

	/// <summary>
	/// Acts only on a real change, and raises events only when an instance exists. Going false
	/// hides the fire effect and lasers before OnAttackFinish runs.
	/// </summary>
	public static bool IsAttack
	{
		get
		{
			return isAttack;
		}

		set
		{
			if (isAttack == value) return;

			isAttack = value;
			if (!Instance) return;

			if (isAttack)
			{
				player.OnEvent(player.OnAttackBegin);
			}
			else
			{
				player.HideFireEffect();
				player.HideLaser();
				player.OnEvent(player.OnAttackFinish);
			}
		}
	}

	/// <summary>
	/// Writes both fields directly, so no attack events fire and no effects are hidden.
	/// </summary>
	public static void SetAttack(bool isAttack)
	{
		canAttack = isAttack;
		Player.isAttack = isAttack;
	}

	/// <summary>
	/// Reads as true only when control is also possible. The setter stores only the raw flag.
	/// </summary>
	public static bool CanAttack
	{
		get
		{
			return canAttack && CanControl;
		}

		set
		{
			canAttack = value;
		}
	}

	/// <summary>
	/// Found once under Instance's "WingPositioner" child and cached in a static field.
	/// </summary>
	public static MemberPositioner WingsPositioner
	{
		get
		{
			if (!wingsPositioner)
			{
				wingsPositioner = Instance.transform.FindChild("WingPositioner").GetComponent<MemberPositioner>();
			}

			return wingsPositioner;
		}
	}

	/// <summary>
	/// Combined level; weaponLevel 2 with Upgrade 1 gives 3. The setter stores only the round part.
	/// </summary>
	public int WeaponLevel
	{
		get
		{
			return weaponLevel + PlaneDat.Upgrade;
		}

		set
		{
			weaponLevel = value;
		}
	}

	public static Player Instance
	{
		get
		{
			if (!player)
			{
				player = FindObjectOfType(typeof(Player)) as Player;
			}

			return player;
		}

		set
		{
			player = value;
		}
	}

	public static MemberManager BulletMng
	{
		get
		{
			return bulletMng;
		}

		set
		{
			bulletMng = value;
		}
	}
	
	public MemberManager LaserMng
	{
		get
		{
			return laserMng;
		}

		set
		{
			laserMng = value;
		}
	}

	bool IsAngerWeapon
	{
		get
		{
			return weaponIndex == WP_INDEX_ANGER;
		}
	}

	/// <summary>
	/// Makes this the instance and creates the bullet, laser and wing managers, which Start's
	/// ChangeBody and InitWeapon rely on.
	/// </summary>
	void Awake()
	{
		isControl = false;
		player = this;

		bulletMng = new MemberManager("PlayerBullet", "Prefabs/Bullet/Player/");
		laserMng = new MemberManager(BRANCH_LASER, "Prefabs/Bullet/Player/", transform);
		wingMng = new MemberManager("WingPlane", "Prefabs/WingPlane/");

		canAttack = true;
	}

	/// <summary>
	/// Rebuilds the body and weapon group for the current planeType without changing it. With
	/// destroyOld false, the old body is left in place. The anger callbacks are rebound to the new
	/// body's animations.
	/// </summary>
	public void ReloadBody(bool destroyOld)
	{
		if (body && destroyOld)
		{
			Destroy(body);
		}
		GameObject bodyPrefab = Resources.Load("Prefabs/Player/" + planeType) as GameObject;
		body = (GameObject) Instantiate(bodyPrefab);
		// The body sits half a unit below the root.
		body.transform.position = transform.position - Vector3.up * 0.5f;
		body.transform.parent = transform;
		body.name = "Flyer";

		if (weaponsPositioner)
		{
			// The old weapon group is destroyed first so that only one group sits under the
			// transform.
			Destroy(weaponsPositioner.gameObject);
		}

		UnityEngine.Object weapon = Resources.Load("Prefabs/Player/Weapon/" + planeType);
		GameObject weaponGroup = (GameObject) Instantiate(weapon,
			transform.position, transform.rotation);
		weaponsPositioner = weaponGroup.GetComponent<MemberPositioner>();
		weaponsPositioner.transform.parent = transform;

		bodyAnimation = body.GetComponentInChildren<Animation>();
		AddBodyAnimationEvents(new string[] { ANMT_ANGER, ANMT_SKILL });

		// Moves the wings into the anger formation and plays the anger clip. When it ends (timed
		// in PlayBodyAnimation), the stay-anger clip starts and the anger effect is added.
		OnAngerBegin = () =>
		{
			MoveWings("Wing_0_Anger");
			PlayBodyAnimation(ANMT_ANGER, true, () =>
			{
				PlayBodyAnimation(ANMT_STAY_ANGER, true, null);
				AddAngerEffect(null);
			});
		};

		OnAngerFinish = () =>
		{
			MoveWings("Wing_0");
			PlayBodyAnimation(ANMT_ANGER, false, null);
		};
	}

	/// <summary>
	/// The parameter shadows the static field, which is written through Player.planeType. When the
	/// type is unchanged and a body exists, the body is only reactivated and nothing is rebuilt;
	/// otherwise the old body is destroyed and everything is built anew.
	/// </summary>
	public void ChangeBody(int planeType)
	{
		planeType = Mathf.Clamp(planeType, 0, 2);
		if (Player.planeType == planeType)
		{
			if (body)
			{
				body.SetActiveRecursively(true);
				return;
			}
		}
		else if (body)
		{
			Destroy(body);
		}

		GameObject bodyPrefab = Resources.Load("Prefabs/Player/" + planeType) as GameObject;
		body = (GameObject) Instantiate(bodyPrefab);
		body.transform.position = transform.position - Vector3.up * 0.5f;
		body.transform.parent = transform;
		body.name = "Flyer";
		Player.planeType = planeType;

		if (weaponsPositioner)
		{
			Destroy(weaponsPositioner.gameObject);
		}

		UnityEngine.Object weapon = Resources.Load("Prefabs/Player/Weapon/" + planeType);
		GameObject weaponGroup = (GameObject) Instantiate(weapon,
			transform.position, transform.rotation);
		weaponsPositioner = weaponGroup.GetComponent<MemberPositioner>();
		weaponsPositioner.transform.parent = transform;

		bodyAnimation = body.GetComponentInChildren<Animation>();
		AddBodyAnimationEvents(new string[] { ANMT_ANGER, ANMT_SKILL });

		OnAngerBegin = () =>
		{
			MoveWings("Wing_0_Anger");
			PlayBodyAnimation(ANMT_ANGER, true, () =>
			{
				PlayBodyAnimation(ANMT_STAY_ANGER, true, null);
				AddAngerEffect(null);
			});
		};

		OnAngerFinish = () =>
		{
			MoveWings("Wing_0");
			PlayBodyAnimation(ANMT_ANGER, false, null);
		};
	}

	void AddBodyAnimationEvents(string[] names)
	{
	}

	/// <summary>
	/// dir true plays the clip and false rewinds it. onFinish runs from a TweenTime lasting the
	/// clip length plus 2 s that follows the time scale and removes itself after the callback. If
	/// the clip is absent, the callback never runs.
	/// </summary>
	void PlayBodyAnimation(string name, bool dir, Action onFinish)
	{
		bodyAnimation.Stop();
		if (dir)
		{
			GameAnimation.Play(bodyAnimation, name);
		}
		else
		{
			GameAnimation.Rewind(bodyAnimation, name);
		}

		if (onFinish != null && bodyAnimation[name])
		{
			var tt = gameObject.AddComponent<TweenTime>();
			tt.duration = bodyAnimation[name].length + 2;
			tt.ignoreTimeScale = false;
			tt.ResetToBeginning();
			tt.PlayForward();
			EventDelegate.Add(tt.onFinished, () =>
			{
				onFinish();
				Destroy(tt);
			}, true);
		}
	}

	/// <summary>
	/// With no wings, returns the plane's raw Atk. Otherwise it splits the first wing's current
	/// (skill or normal) attack over all wings and scales it through GetAtk(float). Attack 0.6 with
	/// 3 wings and Atk 100 gives 20, or 40 with the shield.
	/// </summary>
	public float GetWingAttack()
	{
		if (wingPlanes == null)
		{
			return PlaneDat.Atk;
		}
		var wingPlane = wingPlanes[0];
		var atk = wingPlane.IsSkill() ? wingPlane.SkillAttack : wingPlane.Attack;
		return GetAtk(atk / wingPlanes.Length);
	}

	/// <summary>
	/// Looks up the formation "Wing_&lt;type&gt;" in its "Wing_&lt;type&gt;_&lt;wingLevel&gt;"
	/// variant, so wingLevel must already be set by UpdateWeaponLevel.
	/// </summary>
	public void ChangeWings(int wingType)
	{
		Player.wingType = wingType;
		DestoryWings();
		string id = "Wing_" + wingType;
		wingTransform = WingsPositioner.GetMember(id, id + "_" + wingLevel);

		CreateWings();
	}

	/// <summary>
	/// Sends the existing wing planes to the named formation of the wing positioner (e.g.
	/// "Wing_0_Anger" while anger lasts), wing i to its child i. No wings yet: nothing to move.
	/// </summary>
	void MoveWings(string name)
	{
		if (wingPlanes == null) return;
		Transform formation = WingsPositioner.GetMember(name);
		if (!formation) return;
		for (int i = 0; i < wingPlanes.Length && i < formation.childCount; i++)
		{
			if (wingPlanes[i])
			{
				wingPlanes[i].SetMoveTarget(formation.GetChild(i));
			}
		}
	}

	/// <summary>
	/// Matches each wing's rotation to its formation slot. wingPlanes must hold at least as many
	/// entries as the formation has children.
	/// </summary>
	public void ResetWings()
	{
		if (!wingTransform) return;
		for (int i = 0; i < wingTransform.childCount; i++)
		{
			wingPlanes[i].transform.rotation = wingTransform.GetChild(i).rotation;
		}
	}

	/// <summary>
	/// Skips slots left null and clears the array, so MoveWings and FixedUpdate see no wings
	/// afterwards.
	/// </summary>
	public void DestoryWings()
	{
		if (wingPlanes == null) return;

		foreach (var wingPlane in wingPlanes)
		{
			if (!wingPlane) continue;
			Destroy(wingPlane.gameObject);
		}

		wingPlanes = null;
	}

	/// <summary>
	/// Creates one slot per formation child. A missing prefab is logged and leaves that slot null,
	/// which Disable, DestoryWings and MoveWings skip.
	/// </summary>
	void CreateWings()
	{
		var wingCount = wingTransform.childCount;
		wingPlanes = new WingPlane[wingCount];
		for (int i = 0; i < wingCount; i++)
		{
			Transform wingTransform = Player.wingTransform.GetChild(i);
			GameObject prefab;
			GameObject wingPlaneGo;
			if (wingMng.TryGetMemberPrefabs(out prefab, wingTransform.name, wingTransform.name + "_" + wingLevel))
			{
				wingPlaneGo = wingMng.AddMember(prefab,
					wingTransform.name + "_" + wingLevel, "Wing" + wingTransform.name,
					wingTransform.position, wingTransform.rotation);
			}
			else
			{
				print("No wing prefab path = " + wingMng.Path + wingTransform.name);
				continue;
			}
			wingPlanes[i] = wingPlaneGo.GetComponent<WingPlane>();
			wingPlanes[i].Init(wingTransform, i);
		}
	}

	/// <summary>
	/// The body comes first because the weapon group and the assist weapon attach to it. Wings are
	/// built only in the upgrade and choose-wing scenes. WeaponLevelUp(0) builds the assist weapon
	/// and sets the main level.
	/// </summary>
	void Start()
	{
		ChangeBody(planeType);
		if (Scene.IsState(Scene.ST_UPGRADE) || Scene.IsState(Scene.ST_CHOOSEWING))
		{
			ChangeWings(wingType);
		}
		InitWeapon();
		InitLife();
		WeaponLevelUp(0);
	}

	/// <summary>
	/// Seven phases, each holding the plane's full Hp, starting at phase 0.
	/// </summary>
	public void InitLife()
	{
		life = new Life();
		life.phase = 0;
		life.phaseMax = 7;
		life.hpMax = new float[life.phaseMax];
		for (int i = 0; i < life.hpMax.Length; i++)
		{
			life.hpMax[i] = PlaneDat.Hp;
		}
		life.hp = life.hpMax[life.phase];
	}

	/// <summary>
	/// Selects the group for the current index and level, counts its fire points and activates its
	/// AI and Rotate objects. On a weapon change, it also loads the weapon data, type and gap and
	/// schedules bullet cleanup; otherwise it only clears the current lasers. weaponCount is
	/// computed before SetWeaponType because lock-on sizes its arrays from it.
	/// </summary>
	void UpdateWeapon(bool isChangeWeapon)
	{
		string id = 
			WPK_WT + weaponIndex +
			WPK_LEVEL + mainWeaponLevel;

		if (IsAngerWeapon)
		{
			id = "Id_S";
		}

		weaponGroupsFather = weaponsPositioner.GetMember(id);
		weaponCount = GetWeaponCount();
		ActiveAIWeapons(weaponGroupsFather);

		if (isChangeWeapon)
		{
			planeWeapon = PlaneDat.PlaneWeapon(weaponIndex);
			SetWeaponType(planeWeapon.Type);
			shootGap = GetShootGap(weaponIndex);
			DestoryBullets(this, false);
		}
		else
		{
			ClearWeapon();
		}

		// Laser branches are always cleared, and the bullet scale is recomputed for the new type
		// and level.
		laserMng.DestoryBranchs(true);
		bulletScale = GetBulletScale() * Vector3.one;
	}

	/// <summary>
	/// Deactivates the whole weapon group tree, then reactivates only the AI and Rotate objects
	/// found under the chosen group.
	/// </summary>
	void ActiveAIWeapons(Transform weaponPointer)
	{
		weaponsPositioner.gameObject.SetActiveRecursively(false);
		var aiArray = Tools.GetComponentsInChildren<AI>(weaponPointer);
		for (int i = 0; i < aiArray.Count; i++)
		{
			aiArray[i].gameObject.active = true;
		}

		var rotArray = Tools.GetComponentsInChildren<Rotate>(weaponPointer);
		for (int i = 0; i < rotArray.Count; i++)
		{
			rotArray[i].gameObject.active = true;
		}
	}

	/// <summary>
	/// Sums fire points over the branches; branches with 3 and 2 points give 5.
	/// </summary>
	int GetWeaponCount()
	{
		int weaponCount = 0;
		for (int i = 0; i < weaponGroupsFather.childCount; i++)
		{
			weaponCount += weaponGroupsFather.GetChild(i).childCount;
		}

		return weaponCount;
	}

	/// <summary>
	/// Lock-on needs one target slot and one offset per fire point.
	/// </summary>
	void SetWeaponType(int weaponType)
	{
		this.weaponType = weaponType;
		switch (weaponType)
		{
		case PlaneData.WT_LASER:
			bulletBranch = laserMng.GetBranch(BRANCH_LASER);
			break;

		case PlaneData.WT_LASER_LOCK:
			bulletBranch = laserMng.GetBranch(BRANCH_LASER);
			lockedGameObjectArray = new GameObject[weaponCount];
			lockedOffsetArray = new Vector3[weaponCount];
			break;

		case PlaneData.WT_CURVE:
			bulletBranch = laserMng.GetBranch(BRANCH_CURVE);
			break;

		case PlaneData.WT_CURVE_ROCK:
			bulletBranch = laserMng.GetBranch(BRANCH_CURVE_ROCK);
			break;
		}
	}

	/// <summary>
	/// Only plain lasers leave objects that need destroying here.
	/// </summary>
	void ClearWeapon()
	{
		switch (weaponType)
		{
		case PlaneData.WT_LASER:
			var laserBranch = laserMng.GetBranch(BRANCH_LASER);
			for (int i = 0; i < laserBranch.childCount; i++)
			{
				var keeper = laserBranch.GetChild(i);
				Destroy(keeper.gameObject);
			}
			break;
		}
	}

	/// <summary>
	/// Resets the round level, returns to weapon 0 and restarts the button cycle.
	/// </summary>
	public void InitWeapon()
	{
		UpdateWeaponLevel();
		weaponIndex = 0;
		bulletButtonIndex = 0;
		UpdateWeapon(true);
	}
	
	public void UpdateWeaponLevel()
	{
		// weaponLevel counts the round's level-ups; WeaponLevel adds the plane's upgrade.
		weaponLevel = 0;
		// Each sub-level is read from its table using the combined level.
		mainWeaponLevel = GetMainWeaponLevel(WeaponLevel);
		assistWeaponLevel = GetAssistWeaponLevel(WeaponLevel);
		wingLevel = GetWingLevel(WeaponLevel);
		print("UpdateWeaponLevel assistWeaponLevel = " + assistWeaponLevel + 
			", weaponLevel = " + WeaponLevel + 
			",  wingLevel:" + wingLevel);
	}

	/// <summary>
	/// Seconds of invulnerability. Hurt sets 0.5 and ChangePhase sets hurtTimeMax.
	/// </summary>
	float hurtTime;
	float hurtTimeMax = 5f;
	
	void UpateHurtTime()
	{
		if (hurtTime > 0f) hurtTime -= Time.deltaTime; else return;
	}

	int cntCombo;

	void resetCombo(){
		if(MainScript.Combo == 0) return;
		MainScript.Combo = 0;
		OnEvent(MainScript.onComboUpdate);
	}

	/// <summary>
	/// While the combo is above zero, it accumulates time and records the combo each step. Once
	/// more than 5 s have passed, the timer restarts and the combo is cleared if it equals the
	/// value recorded on the previous step; a combo that was 4 then and is still 4 is reset.
	/// </summary>
	void checkCombo(){
		if(timeCombo > 5f){
			timeCombo = 0f;
			if(cntCombo == MainScript.Combo) resetCombo();
		} else {
			if(MainScript.Combo > 0){
				cntCombo = MainScript.Combo;
				timeCombo += Time.deltaTime;
			}
		}
	}

	/// <summary>
	/// Time.deltaTime here gives the fixed step. A refresh or a death ends the step early. Firing
	/// happens only in the play state when attack is allowed and the first wing is not in SKILL_1.
	/// </summary>
	void FixedUpdate()
	{
		if (skillClock > 0)
			skillClock -= Time.deltaTime;
		else
			skillClock = 0;

		if (IsRefresh())
		{
			UpdateRefresh();
			return;
		}
		else if (IsDead())
		{
			resetCombo();
			return;
		}
		else if (Scene.IsState(Scene.ST_PLAY) && CanAttack)
		{
			if (wingPlanes == null || !wingPlanes[0].IsSkill(WingPlane.SKILL_1))
			{
				Attack(IsAttack);
			}
		}

		UpdateAnger();
		UpdateAWTarget();
		UpateHurtTime();
		UpdateState();

		// Rolls the body toward the tilt target at up to 100 degrees per second.
		body.transform.rotation = Quaternion.RotateTowards(body.transform.rotation, targetQuaternion, 100f * Time.deltaTime);

		checkCombo();
	}

	#region refresh
	/// <summary>
	/// NaN marks no refresh. When the timer runs out, it is reset to NaN, the plane flies the death
	/// path and the stored phase change is applied.
	/// </summary>
	void UpdateRefresh()
	{
		refreshTime -= Time.deltaTime;
		if (refreshTime <= 0f)
		{
			refreshTime = float.NaN;
			DeathInStage(deathStagePath);
			ChangePhase(phaseChangeValue);
		}
	}
	#endregion

	#region skill 2 bullet
	float skillBulletDelay;

	/// <summary>
	/// Fires a skill bullet every 0.1 s from 10 units ahead and gives it a fresh trail.
	/// </summary>
	void AddSkillBullet()
	{
		if (skillBulletDelay > 0f) skillBulletDelay -= Time.deltaTime;
		else
		{
			skillBulletDelay = 0.1f;
			var bullet = bulletMng.AddMember("bullet_skill",
				"BulletSkill", transform.position + Vector3.forward * 10,
				transform.rotation);
			var trail = BulletMng.GetMemberPrefabs("bullet_skill_trail");
			AddTrail(bullet, trail);
		}
	}
	#endregion

	#region aw target
	/// <summary>
	/// Asks for as many enemies as there are assist AIs and expects an array at least that long.
	/// </summary>
	void UpdateAWTarget()
	{
		if (awAIs == null) return;
		var count = awAIs.Length;
		GameObject[] enemies = MainScript.GetActiveEnemy(count);

		for (int i = 0; i < count; i++)
		{
			awAIs[i].target = enemies[i];
		}
	}
	#endregion

	/// <summary>
	/// isControl here is whether to fire on this step. The curve types move their curves only when
	/// Curve reports that it ran.
	/// </summary>
	public void Attack(bool isControl)
	{
		if (!weaponGroupsFather) return;
		switch (weaponType)
		{
		case PlaneData.WT_SHOT:
			Shot(weaponGroupsFather, isControl);
			break;

		case PlaneData.WT_SHOT_ROTATION:
			ShotOfRotation(weaponGroupsFather, isControl);
			break;

		case PlaneData.WT_LASER:
			Laser(weaponGroupsFather, isControl);
			break;

		case PlaneData.WT_LASER_LOCK:
			LaserLocked(weaponGroupsFather, isControl);
			break;

		case PlaneData.WT_TRAIL:
			Trail(weaponGroupsFather, isControl);
			break;

		case PlaneData.WT_CURVE:
			if (Curve(weaponGroupsFather, isControl))
			{
				UpdateCurveHandRocker();
			}
			break;

		case PlaneData.WT_CURVE_ROCK:
			if (Curve(weaponGroupsFather, isControl)) 
			{
				AutoRockCurveMottion(1f, 0.5f);
			}
			break;
		}
	}

	#region fire effect
	GameObject lastFire;

	/// <summary>
	/// Spawns the muzzle effect only if a "&lt;id&gt;_fire" prefab exists and remembers it for
	/// HideFireEffect.
	/// </summary>
	void AddFireEffect(string fireId, float scale)
	{
		if (laserMng.GetMemberPrefabs(fireId + "_fire"))
		{
			lastFire = laserMng.AddKeeper(
				fireId + "_fire", string.Empty, "Bullet" + fireId + "Fire",
				transform.position, transform.rotation);
		}
	}

	void HideFireEffect()
	{
		if (!lastFire || !lastFire.active) return;
		lastFire.SetActiveRecursively(false);
	}
	#endregion

	#region rock curve
	float rockValue;
	float rockWait;

	/// <summary>
	/// While the finger is nearly still (|ox| &lt;= 1), rockValue eases toward 0 by speed each call
	/// once rockWait has expired. While it moves, the wait restarts and the value swings within
	/// -0.3..0.3.
	/// </summary>
	void RockCurve(float speed)
	{
		if (Mathf.Abs(ox) <= 1f)
		{
			if (rockWait <= 0f)
			{
				rockValue = Mathf.MoveTowards(rockValue, 0, speed);
			}

			rockWait -= Time.deltaTime;
		}
		else
		{
			rockWait = rockWaitMax;
			rockValue = Mathf.PingPong(Time.time, 0.6f) - 0.3f;
		}

		RockCurveMottion(rockValue);
	}
	#endregion

	#region curve hand rocker
	/// <summary>
	/// Feeds the sign of the last horizontal move into the rocker. Each active curve's key 1 takes
	/// the middle value while keeping the length read from key 2, and key 2 takes the tail value.
	/// </summary>
	void UpdateCurveHandRocker()
	{
		handRocker.SetCurveRock(Math.Sign(ox), Time.deltaTime * 5f);
		handRocker.Update();

		for (int i = 0; i < bulletBranch.childCount; i++)
		{
			var cr = bulletBranch.GetChild(i).GetComponent<CurveRenderer>();
			if (!cr || !cr.gameObject.active) continue;

			var length = cr.curve.keys[2].value;
			cr.MoveCurve(1, handRocker.ValueMiddle, length, length);
			cr.MoveCurve(2, handRocker.ValueTail);
		}
	}
	#endregion

	byte lastWeaponIndex;
	internal int bulletButtonIndex;

	/// <summary>
	/// Does nothing when the weapon is already selected. It remembers the previous index for
	/// Upgrade and hides beams left by a laser-like previous weapon before rebuilding.
	/// </summary>
	internal void ChangeWeapon(int weaponIndex)
	{
		if (this.weaponIndex == weaponIndex) return;
		lastWeaponIndex = this.weaponIndex;
		this.weaponIndex = (byte) weaponIndex;
		
		if (IsLaser(PlaneDat.PlaneWeapon(lastWeaponIndex).Type))
		{
			HideLaser();
		}

		UpdateWeapon(true);
	}

	/// <summary>
	/// Every plane type cycles through weapons 0, 1 and 2; button index 2 wraps to 0.
	/// </summary>
	internal void ChangeWeapon()
	{
		int[] weaponCartArray;
		switch(planeType)
		{
		case 0:
		case 1:
		case 2:
		default:
			weaponCartArray = new int[] 
			{ 
				0, 1, 2
			};
			break;
		}

		bulletButtonIndex = (bulletButtonIndex + 1) % weaponCartArray.Length;
		ChangeWeapon(weaponCartArray[bulletButtonIndex]);
	}

	float GetShootGap(int weaponIndex)
	{
		return PlaneDat.PlaneWeapon(weaponIndex).Delay;
	}

	/// <summary>
	/// Keeps a screen point inside the screen rectangle and leaves z untouched.
	/// </summary>
	Vector3 ClampInScreen(Vector3 position)
	{
		var x = Mathf.Clamp(position.x, 0f, Screen.width);
		var y = Mathf.Clamp(position.y, 0f, Screen.height);
		return new Vector3(x, y, position.z);
	}

	public void OnTouchBegan(GameTouch touch, float x, float y)
	{
		if (!CanControl)
			return;
		MoveStart(x, y);
	}

	/// <summary>
	/// The tilt is chosen from the delta of the previous move before it is zeroed. Moving then
	/// computes the new delta.
	/// </summary>
	public void OnTouchMoved(GameTouch touch, float x, float y)
	{
		if (ox < 0f)
		{
			SetNextState(ST_LEFT);
		}
		else if (ox > 0f)
		{
			SetNextState(ST_RIGHT);
		}
		else
		{
			SetNextState(ST_STOP);
		}

		ox = 0f;
		oy = 0f;
		Moving(x, y, true);
	}

	public void OnTouchEnded(GameTouch touch, float x, float y)
	{
		if (!CanControl)
			return;
		MoveEnd(x, y);
		rockValue = 0f;
	}

	Vector2 offSetScreen;
	/// <summary>
	/// Records the offset between the plane's screen point and the finger, so the plane keeps its
	/// place relative to the finger instead of jumping under it.
	/// </summary>
	public void MoveStart(float x, float y)
	{
		sx = x; 
		sy = y;
		offSetScreen = new Vector2(MainScript.GetScreenPoint(transform.position).x - x,
			MainScript.GetScreenPoint(transform.position).y - y);
	}

	/// <summary>
	/// With the plane on screen at (400,300) and a touch that began at (380,250), the offset is
	/// (20,50); a finger at (500,260) targets (520,310), clamped to the screen. Without control,
	/// the start is re-based so that control later resumes without a jump.
	/// </summary>
	public void Moving(float x, float y, bool ajustCamera)
	{
		mx = x - sx;
		my = y - sy;
		ox = x - lx;
		oy = y - ly;

		if (!CanControl)
		{
			MoveStart(x, y);
			return;
		}

		if (CanAttack && !IsAttack)
			IsAttack = true;

		if (!isControl) 
			IsControl = true;

		var cloneX = Mathf.Clamp(x + offSetScreen.x, 0f, Screen.width);
		var cloneY = Mathf.Clamp(y + offSetScreen.y, 0f, Screen.height);
		SetCameraTranslate(cloneX);

		if (ajustCamera)
			MainScript.AjustCamera();

		Move(cloneX, cloneY);

		lx = x; ly = y;
	}

	public void MoveEnd(float x, float y)
	{
		ex = x; 
		ey = y;
	}

	Vector2 tempVector2 = -Vector3.one;
	/// <summary>
	/// Places the plane where the camera ray through the screen point hits the sky space's stay
	/// layer. A miss leaves it where it is.
	/// </summary>
	public void Move(float x, float y)
	{
		if (!FlatSpace.SkySpace)
		{
			return;
		}

		tempVector2.x = x;
		tempVector2.y = y;
		if (FlatSpace.RaycastByScreen(SecurityCamera.mainCamera.camera, tempVector2, FlatSpace.SkySpace.stayLayer.value))
		{
			transform.position = FlatSpace.SkySpace.Rayhit.point;
		}
	}

	/// <summary>
	/// Maps screen x to -1..1 around the centre; with a width of 1080, x 810 gives (810-540)/540 =
	/// 0.5.
	/// </summary>
	void SetCameraTranslate(float x)
	{
		var offset = (x - Screen.width / 2) / (Screen.width / 2);
		MainScript.SetCameraTranslateX(offset);
	}

	/// <summary>
	/// Works on the root BoxCollider, not ItemCollider, and remembers the previous size only when
	/// the size actually changes.
	/// </summary>
	public void SetItemColliderSize(Vector3 size)
	{
		BoxCollider collider = GetComponent<BoxCollider>();
		if (size == collider.size)
		{
			return;
		}

		lastItemColliderSize = collider.size;
		collider.size = size;
	}

	/// <summary>
	/// The scale curve rises to 1.25 at the midpoint and falls back to 0, after which the keeper is
	/// hidden.
	/// </summary>
	internal void SetMoneyGet()
	{
		Sound.PlayLooper(Sound.MONEY, false);
		GameObject temp = MainScript.effects.AddKeeper("money_get",
			string.Empty, transform, transform.position);

		TweenScale ts = Tools.AddComponent<TweenScale>(temp);
		ts.from = Vector3.zero;
		ts.to = Vector3.one;
		ts.animationCurve = new AnimationCurve(
			new Keyframe(0, 0, 0, 0),
			new Keyframe(.5f, 1.25f, 0, 0),
			new Keyframe(1, 0, 0, 0));
		EventDelegate.Add(ts.onFinished, () =>
		{
			MainScript.effects.GetKeeper("money_get", string.Empty, transform).SetActiveRecursively(false);
		});
	}

	/// <summary>
	/// Ignored while the skill shield is on. Enemy bullets are converted only when the main script
	/// exists.
	/// </summary>
	internal void SetShield(bool isConsumeShield)
	{
		if (SkillShield.IsEnable) return;

		if (isConsumeShield)
		{
			shieldNum--;
		}
		if(MainScript.me)
		{
			Enemy.HideBullet2Gold();
		}

		GameObject temp = MainScript.effects.AddMember("shield", transform, transform.position);

		UITweener.ResetAllToBeginning<TweenScale>(temp);
	}

	public void SetMoumentShield(bool isConsumeShield)
	{
		if (SkillShield.IsEnable) return;
		
		if (isConsumeShield)
		{
			shieldNum--;
		}

		GameObject temp = MainScript.effects.AddMember("shieldMoument",
			transform, transform.position);

		UITweener.ResetAllToBeginning<TweenScale>(temp);
	}

	Vector3 lastPositionBeforeSkill;
	GameObject angerEffect;
	float valueR;
	float decreaseOff;
	public float skillClock;

	/// <summary>
	/// NaN means not in anger; a number is the remaining anger time in seconds.
	/// </summary>
	public float angerClock = float.NaN;
	
	public bool IsAnger
	{
		get
		{
			return !float.IsNaN(angerClock);
		}
	}
	
	/// <summary>
	/// Anger lasts angerDuration for the plane type and switches to the anger weapon and assist
	/// level. The current ActionR is saved so UpdateAnger can drain it over that time.
	/// </summary>
	public void SetAnger()
	{
		if (IsAnger) return;

		angerClock = angerDuration[Player.planeType];
		ChangeWeapon(WP_INDEX_ANGER);
		UpdateAssistWeapon(WS_LEVEL_ANGER);

		valueR = MainScript.ActionR;
		if(Player.planeType == 0) {
			GameObject tmpObj = MainScript.effects.AddMember("anger 1", transform , transform.position , transform.rotation);
			Slide sd = tmpObj.GetComponentInChildren<Slide>();
		}
		OnEvent(OnAngerBegin);
		if (Map.me)
		{
			Map.me.SetFastMove(6, 1, 5);
		}
		UI.setUseActionR();
	}

	/// <summary>
	/// Drains valueR·dt/duration per step, so ActionR reaches about 0 at the end; valueR 1 over 10
	/// s at 0.02 s steps takes 0.002 each step. At expiry, it restores weapon 0, the normal assist
	/// level and the UI.
	/// </summary>
	void UpdateAnger()
	{
		if (float.IsNaN(angerClock)) return;
		if (angerClock > 0f)
		{
			angerClock -= Time.deltaTime;
			decreaseOff = valueR / (angerDuration[Player.planeType] / Time.deltaTime);
			if(MainScript.ActionR > 0.0f) {
				MainScript.ActionR = MainScript.ActionR - decreaseOff;
			}
			OnEvent(UI.onRUpdate);
		}
		else
		{
			angerClock = float.NaN;
			MainScript.ActionR = 0.0f;
			UI.isBoom = false;
			UI.isAngerOn = false;
			UI.killcnt = MainScript.ThisRank.KillCount;
			OnEvent(UI.onRUpdate);
			GameObject tmp = GameObject.Find("UI Root (3D)/Global/Play/Panel/Button 狂暴/Sprite");
			if(tmp) {
				tmp.SetActiveRecursively(false);
			}
			ChangeWeapon(0);
			UpdateAssistWeapon(GetAssistWeaponLevel(WeaponLevel));
			FreeAngerEffect();
			OnEvent(OnAngerFinish);
		}
	}

	/// <summary>
	/// The scale overshoots to 1.5, dips to 0.75 and settles at 1. The callback runs when the tween
	/// finishes.
	/// </summary>
	public void AddAngerEffect(EventDelegate.Callback callback)
	{
		angerEffect = MainScript.effects.AddKeeper("anger effect " +  Player.planeType,
				string.Empty, transform, transform.position,
				transform.rotation);

		if (!angerEffect)
		{
			return;
		}

		var ts = angerEffect.AddComponent<TweenScale>();
		ts.from = Vector3.zero;
		ts.to = Vector3.one;
		ts.animationCurve = new AnimationCurve(
			new Keyframe(0f, 0f),
			new Keyframe(.5f, 1.5f),
			new Keyframe(.75f, 0.75f),
			new Keyframe(1f, 1f));

		EventDelegate.Add(ts.onFinished, callback);
	}

	public void FreeAngerEffect()
	{
		Destroy(MainScript.effects.GetKeeper("anger effect " + Player.planeType,
			string.Empty, transform));
	}

	public bool IsSkill
	{
		get
		{
			return skillClock > 0;
		}
	}

	/// <summary>
	/// Blocks a skill during other skills, stage flights, loss of control, refresh or a sub-death.
	/// CanShield and CanR below use the same idea with fewer conditions.
	/// </summary>
	public bool CanSkill()
	{
		return !(AuraSkill.isSkill ||
			Skill.IsSkill () ||
			Launcher.IsStage() ||
			!Player.IsControl ||
			Player.IsRefresh() ||
			life.IsSubDead());
	}

	public bool CanShield()
	{
		return !(SkillShield.IsEnable || 
			Launcher.IsStage() ||
			!Player.IsControl ||
			Player.IsRefresh() ||
			life.IsSubDead());

	}

	public bool CanR()
	{
		return !(Launcher.IsStage() ||
			!Player.IsControl ||
			Player.IsRefresh() ||
			life.IsSubDead());
	}

	/// <summary>
	/// Ignored while the skill clock runs. Each skill lasts skillDelay seconds. The lightning
	/// spawns 5 units ahead, with z clamped between the world bound and 15.
	/// </summary>
	internal void SetSkill(bool isConsumeSkill)
	{
		if (skillClock > 0f) return;
		if (AuraSkill.isSkill ||
			Launcher.IsStage() ||
			!Player.IsControl ||
			Player.IsRefresh() ||
			life.IsSubDead())
		{
			return;
		}

		skillClock = skillDelay;
		
		lastPositionBeforeSkill = transform.position;

		if (isConsumeSkill)
		{
			ConsumeSkill();
		}

		var pos = transform.position + Vector3.forward * 5;
		pos.z = Mathf.Clamp(pos.z, MovePath.worldLeftTop.z + MovePath.worldBounds.z, 15f);

		switch (planeType)
		{
		case 0:
			MainScript.effects.AddMember("skill_trail", "Skill", transform.position);
			break;
		case 1:
			MainScript.effects.AddMember("skill_lightning", "Skill", pos);
			break;
		case 2:
			MainScript.effects.AddMember("skill 3 body", "Skill", transform.position);
			MainScript.effects.AddMember("skill 3", "Skill", Vector3.back * 8);
			break;
		}

		// Plays the skill clip forward, then rewinds it once its length plus 2 s has passed.
		PlayBodyAnimation(ANMT_SKILL, true, new Action(() =>
		{
			PlayBodyAnimation(ANMT_SKILL, false, null);
		}));
	}

	bool HasSkill()
	{
		return true;
	}

	void ConsumeSkill() {
		skillNum--;
	}

	/// <summary>
	/// Tops gifts up to at least 2 and never lowers them.
	/// </summary>
	void SupplySkill()
	{
		if (giftNum < 2)
		{
			giftNum = 2;
		}
	}
	
	/// <summary>
	/// The gap counts down even when not firing. When it expires without control, it restarts, so
	/// after a touch the first volley can wait up to one Delay.
	/// </summary>
	void Shot(Transform weaponGroupFather, bool isControl)
	{
		if (IsShootGap())
		{
			shootGap -= Time.deltaTime;
			return;
		}

		shootGap = GetShootGap(weaponIndex);

		if (!isControl) return;

		// When a Rotate sits above the group, the roll is stripped from each bullet so it does not
		// inherit the spin.
		var isFollow = Tools.GetComponentInFathers<Rotate>(weaponGroupFather);
		Sound.PlayLooper(Sound.SHOT, false);
		Transform tempPointerBranch;
		Transform tempPointer = null;

		for (int i = 0; i < weaponGroupFather.childCount; i++)
		{
			tempPointerBranch = weaponGroupFather.GetChild(i);

			for (int j = 0; j < tempPointerBranch.childCount; j++)
			{
				tempPointer = tempPointerBranch.GetChild(j);

				var bullet = AddBullet(tempPointer.name + SuperWeaponKey(), bulletScale, tempPointer.position, tempPointer.rotation);

				if (isFollow)
				{
					bullet.transform.eulerAngles = GetEulerAngles_NoZ(bullet.transform.eulerAngles);
				}
			}
		}

		// The muzzle effect is keyed by the name of the last fire point visited.
		AddFireEffect(tempPointer.name, GetBulletScale());
	}

	void ShotOfRotation(Transform weaponGroupFather, bool isControl)
	{
		if (IsShootGap())
		{
			shootGap -= Time.deltaTime;
			return;
		}

		shootGap = GetShootGap(weaponIndex);

		if (!isControl) return;

		var isFollow = Tools.GetComponentInFathers<Rotate>(weaponGroupFather);
		Sound.PlayLooper(Sound.SHOT, false);
		Transform tempPointerBranch;
		Transform tempPointer = null;

		for (int i = 0; i < weaponGroupFather.childCount; i++)
		{
			tempPointerBranch = weaponGroupFather.GetChild(i);

			for (int j = 0; j < tempPointerBranch.childCount; j++)
			{
				tempPointer = tempPointerBranch.GetChild(j);
				// Each fire point's roll is zeroed in place before spawning.
				tempPointer.eulerAngles -= Vector3.forward * tempPointer.eulerAngles.z;

				var bullet = AddBullet(tempPointer.name + SuperWeaponKey(), bulletScale, tempPointer.position, tempPointer.rotation);

				if (isFollow)
				{
					bullet.transform.eulerAngles = GetEulerAngles_NoZ(bullet.transform.eulerAngles);
				}
			}
		}

		AddFireEffect(tempPointer.name, GetBulletScale());
	}

	/// <summary>
	/// Spawns homing bullets with trails. Branches 0..2 aim at the enemy from GetActiveEnemy(true),
	/// and later branches aim at the one from GetActiveEnemy(false).
	/// </summary>
	void Trail(Transform weaponGroupFather, bool isControl)
	{
		if (IsShootGap())
		{
			shootGap -= Time.deltaTime;
			return;
		}

		shootGap = GetShootGap(weaponIndex);

		if (!isControl) return;

		GameObject target = null, lastTarget = null;

		target = MainScript.GetActiveEnemy(true);
		lastTarget = MainScript.GetActiveEnemy(false);

		Sound.PlaySound(Sound.TRAIL);
		Transform tempPointerBranch;
		Transform tempPointer = null;
		for (int i = 0; i < weaponGroupFather.childCount; i++)
		{
			tempPointerBranch = weaponGroupFather.GetChild(i);

			for (int j = 0; j < tempPointerBranch.childCount; j++)
			{
				tempPointer = tempPointerBranch.GetChild(j);

				GameObject bullet = AddBullet(tempPointer.name + SuperWeaponKey(), bulletScale, tempPointer.position, tempPointer.rotation);
				GameObject trail = bulletMng.GetMemberPrefabs(tempPointer.name + "_trail");

				AddTrail(bullet, trail);

				AI ai = bullet.GetComponent<AI>();
				ai.Init();

				ai.target = i < 3 ? target : lastTarget;
			}
		}
	}

	/// <summary>
	/// Keeps one curve per fire point, named with "L&lt;main
	/// level&gt;|G&lt;group&gt;|W&lt;point&gt;", so a level change makes new curves instead of
	/// reusing old ones. A new curve starts collapsed with its width set to the bullet scale; an
	/// existing one refreshes its hit effects.
	/// </summary>
	bool Curve(Transform weaponsFather, bool isControl)
	{
		if (!isControl) return false;

		Sound.PlayLooper(Sound.LASER, false);
		Transform tempWeaponGroup;
		Transform tempWeapon = null;
		for (int i = 0; i < weaponsFather.childCount; i++)
		{
			tempWeaponGroup = weaponsFather.GetChild(i);

			for (int j = 0; j < tempWeaponGroup.childCount; j++)
			{
				var key = "L" + mainWeaponLevel + "|G" + i + "|W" + j;
				tempWeapon = tempWeaponGroup.GetChild(j);
				GameObject curve = ShowBullet(tempWeapon.name + SuperWeaponKey() + "|" + key,
					tempWeapon.position, tempWeapon.rotation,
					bulletBranch);
				if (!curve)
				{ 
					curve = CreateBullet(tempWeapon.name + SuperWeaponKey(), key, bulletScale, tempWeapon.position, tempWeapon.rotation, bulletBranch);
					curve.GetComponent<Bullet>().id = tempWeapon.name;

					var renderer = curve.GetComponent<CurveRenderer>();
					float scaleW = GetBulletScale();
					if (renderer)
					{
						renderer.MoveCurve(0, 0f);
						renderer.MoveCurve(1, 0f);
						renderer.MoveCurve(2, 0f);
						renderer.ThisRenderer.SetWidth(scaleW, scaleW);
					}
				}
				else
				{
					var renderer = curve.GetComponent<CurveRenderer>();
					CurveHit(renderer);
				}
			}
		}

		AddFireEffect(tempWeapon.name, GetBulletScale() - 1);

		return true;
    }

    /// <summary>
    /// Uses only the first group and keeps one beam per fire point, keyed by name and index. A hit
    /// effect sits at each beam's ray hit. A beam without a Laser component ends the loop early.
    /// </summary>
    void Laser(Transform weaponGroups, bool isControl)
    {
		if (!isControl) return;

		Transform weaponGroup = weaponGroups.GetChild(0);
		Transform weapon = null;
		Sound.PlayLooper(Sound.LASER, false);
		GameObject laserKeeper;
		Laser laser;

		string weaponName, laserIndex;
		var scale = GetBulletScale();
		for (int i = 0; i < weaponGroup.childCount; i++)
		{
			weapon = weaponGroup.GetChild(i);
			weaponName = weapon.name + SuperWeaponKey();
			laserIndex = "" + i;
			laserKeeper = laserMng.ShowKeeper(weaponName + MemberManager.SEPARATOR + laserIndex, bulletBranch);
			
			if (!laserKeeper)
			{
				laserKeeper = laserMng.CreateKeeper(weaponName, laserIndex, bulletBranch);
				laser = laserKeeper.GetComponent<Laser>();
				if (!laser) return;
				laser.SetScale(scale);
			}
			else
			{
				laser = laserKeeper.GetComponent<Laser>();
			}

			laserKeeper.transform.position = weapon.position;
			laserKeeper.transform.rotation = weapon.rotation;
			if (!laser)
			{
				return;
			}

			laserMng.AddKeeper(weapon.name + "_hit", laserIndex, bulletBranch, laser.Rayhit.point, weapon.rotation);
		}
		
		AddFireEffect(weapon.name, GetBulletScale());
	}

	static RaycastHit rayhit;

	GameObject[] lockedGameObjectArray;
	Vector3[] lockedOffsetArray;

	/// <summary>
	/// Filter given to GetVisibleEnemy so that no two slots lock the same enemy.
	/// </summary>
	bool IsNotLockedGameObject(GameObject go)
	{
		foreach (var tempGo in lockedGameObjectArray)
		{
			if (go.Equals(tempGo))
			{
				return false;
			}
		}

		return true;
	}

	void ClearLockedGameObject(int id)
	{
		if (lockedGameObjectArray == null) return;
		for (int i = 0; i < lockedGameObjectArray.Length; i++)
		{
			lockedGameObjectArray[id] = null;
		}
	}

	GameObject tempObject;
	/// <summary>
	/// Keeps a still-active lock. Otherwise it asks for an unlocked visible enemy, or else borrows
	/// the lock of slot id+1, id+2 and so on, wrapping around; with 3 slots, slot 1 tries slots 2
	/// and then 0. It gives up after Length-1 tries.
	/// </summary>
	GameObject GetLockedGameObject(int id)
	{
		tempObject = lockedGameObjectArray[id];
		if (tempObject && tempObject.active)
		{
			return tempObject;
		}

		tempObject = MainScript.GetVisibleEnemy(IsNotLockedGameObject);

		// An inactive enemy loses its lock marker.
		if (tempObject && !tempObject.active)
		{
			Destroy(MainScript.effects.GetKeeper("Lock 2", tempObject.transform));
		}

		int tempIndex = 1;
		while (!tempObject || !tempObject.active)
		{
			if (tempIndex == lockedGameObjectArray.Length)
			{
				return null;
			}

			tempObject = lockedGameObjectArray[(id + tempIndex++) % lockedGameObjectArray.Length];
		}

		lockedGameObjectArray[id] = tempObject;
		lockedOffsetArray[id] = GetLockedOffset(tempObject);

		// The lock marker's tweens are restarted so that every new lock animates.
		GameObject lockedEffect = MainScript.effects.AddKeeper("Lock 2", id + string.Empty, tempObject.transform,
			GetLockedPosition(id, tempObject.transform));
		Tools.CallAllCompenent<UITweener>(lockedEffect, (tweener) =>
		{
			tweener.ResetToBeginning();
			tweener.PlayForward();
		});

		return tempObject;
	}

	/// <summary>
	/// A random point within half the collider's bounds, so each lock aims at a different spot on
	/// the target.
	/// </summary>
	Vector3 GetLockedOffset(GameObject go)
	{
		if (!go.collider)
		{
			return go.transform.position;
		}

		var tempOffset = UnityEngine.Random.insideUnitSphere;
		tempOffset = GMath.MultVector3(tempOffset, go.collider.bounds.size) * 0.5f;

		return tempOffset;
	}

	/// <summary>
	/// A target without a collider is aimed at its transform position, and the stored offset is
	/// ignored.
	/// </summary>
	Vector3 GetLockedPosition(int offsetIndex, Transform trans)
	{
		if (!trans.collider)
		{
			return trans.position;
		}

		// The offset is kept in the target's own terms and turned with its rotation, so the aim
		// point follows the target as it turns.
		var localOffset = trans.TransformDirection(lockedOffsetArray[offsetIndex]);
		return trans.collider.bounds.center + localOffset;
	}


	/// <summary>
	/// Fire point i uses lock slot i. Without a target, its beam and hit are hidden; with one, the
	/// point is turned toward the lock position before its beam is shown.
	/// </summary>
	void LaserLocked(Transform weaponGroups, bool isControl)
	{
		if (!isControl) return;

		Transform weaponGroup = weaponGroups.GetChild(0);
		Transform weapon = null;

		GameObject target;
		GameObject laserKeeper;
		Laser laser;
		string weaponName, laserIndex;
		var scale = GetBulletScale();

		int count = 0;
		GameObject hitKeeper;

		for (int i = 0; i < weaponGroup.childCount; i++)
		{
			weapon = weaponGroup.GetChild(i);
			target = GetLockedGameObject(i);
			weaponName = weapon.name + SuperWeaponKey();
			laserIndex = "" + i;

			if (!target)
			{
				laserKeeper = laserMng.GetKeeper(weaponName, laserIndex, bulletBranch);
				if (laserKeeper)
				{
					laserKeeper.SetActiveRecursively(false);
				}

				hitKeeper = laserMng.GetKeeper(weaponName + "_hit", laserIndex, bulletBranch);
				if (hitKeeper)
				{
					hitKeeper.SetActiveRecursively(false);
				}
			}
			else
			{
				count++;
				weapon.rotation =
					Quaternion.LookRotation(GetLockedPosition(i, target.transform) - weapon.position);

				laserKeeper = laserMng.ShowKeeper(weaponName + MemberManager.SEPARATOR + laserIndex, bulletBranch);

				if (!laserKeeper)
				{
					laserKeeper = laserMng.CreateKeeper(weaponName, laserIndex, bulletBranch);
					laser = laserKeeper.GetComponent<Laser>();
					if (!laser) return;
					laser.SetScale(scale);
				}
				else
				{
					laser = laserKeeper.GetComponent<Laser>();
				}

				laserKeeper.transform.position = weapon.position;
				laserKeeper.transform.rotation = weapon.rotation;
				if (!laser)
				{
					return;
				}

				laserMng.AddKeeper(weaponName + "_hit", laserIndex, bulletBranch, laser.Rayhit.point, weapon.rotation);
			}
		}

		// The laser loop sound pauses while nothing is locked.
		if (count == 0)
		{
			Sound.PauseLooper(Sound.LASER);
		}
		else
		{
			Sound.PlayLooper(Sound.LASER, false);
			AddFireEffect(weapon.name, GetBulletScale());
		}
	}

	/// <summary>
	/// Only laser and curve weapons keep objects here; any other type returns at once.
	/// </summary>
	internal void HideLaser()
	{
		Transform weaponGroup;

		switch (weaponType)
		{
		case PlaneData.WT_LASER:
		case PlaneData.WT_LASER_LOCK:
			weaponGroup = laserMng.GetBranch(BRANCH_LASER);
			break;

		case PlaneData.WT_CURVE:
			weaponGroup = laserMng.GetBranch(BRANCH_CURVE);
			break;

		case PlaneData.WT_CURVE_ROCK:
			weaponGroup = laserMng.GetBranch(BRANCH_CURVE_ROCK);
			break;

		default:
			return;
		}

		Transform weapon;
		for (int i = 0; i < weaponGroup.childCount; i++)
		{
			weapon = weaponGroup.GetChild(i);
			weapon.gameObject.SetActiveRecursively(false);
		}
	}

	/// <summary>
	/// Width is 10 times scaleW and height is zero.
	/// </summary>
	static void ShowLaser(GameObject bullet, float scaleW, float scaleZ)
	{
		bullet.transform.localScale = new Vector3(10 * scaleW, 0, scaleZ);
		bullet.SetActiveRecursively(true);
	}

	static void ShowLaserHit(GameObject bulletHit, Vector3 position)
	{
		bulletHit.transform.position = position + Vector3.up * 0.2f;
		bulletHit.SetActiveRecursively(true);
	}

	bool IsShootGap()
	{
		return shootGap > 0f;
	}

	/// <summary>
	/// (10,20,30) becomes (10,20,0).
	/// </summary>
	public static Vector3 GetEulerAngles_NoZ(Vector3 eulerAngles)
	{
		return eulerAngles - Vector3.forward * eulerAngles.z;
	}

	#region Bullet

	GameObject tempSouce, tempBullet;
	/// <summary>
	/// Copies aiObjs from the prefab's AI to the spawned bullet. tempSouce and tempBullet are
	/// shared scratch fields that each call overwrites.
	/// </summary>
	public GameObject AddBullet(string bulletName, Vector3 bulletScale, Vector3 position, Quaternion rotation)
	{
		tempSouce = bulletMng.GetMemberPrefabs(bulletName);
		tempBullet = bulletMng.AddMember(tempSouce, bulletName, "Bullet" + bulletName, position, rotation);
		AI ai = tempBullet.GetComponent<AI>();
		if(ai){
			ai.aiObjs = tempSouce.GetComponent<AI>().aiObjs;	
		}
		return tempBullet;
	}

	/// <summary>
	/// Gives the bullet the wing's attack from GetWingAttack.
	/// </summary>
	public GameObject AddWingBullet(string bulletName, Vector3 bulletScale, Vector3 position, Quaternion rotation)
	{
		tempBullet = AddBullet(bulletName, bulletScale, position, rotation);
		Bullet bullet = tempBullet.GetComponent<Bullet>();
		bullet.SetAtk(GetWingAttack());
		return tempBullet;
	}

	/// <summary>
	/// Multiplies the prefab's local scale by bulletScale axis by axis.
	/// </summary>
	public GameObject CreateBullet(string bulletName, Vector3 bulletScale, Vector3 position, Quaternion rotation, Transform branch)
	{
		tempSouce = bulletMng.GetMemberPrefabs(bulletName);
		tempBullet = bulletMng.AddMember(tempSouce, bulletName, branch, position, rotation);
		tempBullet.transform.localScale = GMath.MultVector3(tempSouce.transform.localScale, bulletScale);
		return tempBullet;
	}

	/// <summary>
	/// Also renames the bullet to "&lt;prefab&gt;|&lt;key&gt;" so that ShowBullet can find it
	/// again.
	/// </summary>
	public GameObject CreateBullet(string bulletName, string key, Vector3 bulletScale, Vector3 position, Quaternion rotation, Transform branch)
	{
		tempSouce = bulletMng.GetMemberPrefabs(bulletName);
		tempBullet = bulletMng.AddMember(tempSouce, bulletName, branch, position, rotation);
		tempBullet.transform.localScale = GMath.MultVector3(tempSouce.transform.localScale, bulletScale);
		tempBullet.name = tempSouce.name + "|" + key;
		return tempBullet;
	}

	/// <summary>
	/// Reactivates and returns the first child whose name matches exactly, or returns null.
	/// </summary>
	public GameObject ShowBullet(string bulletName, Vector3 position, Quaternion rotation, Transform branch)
	{
		foreach (Transform child in branch)
		{
			if (!child.name.Equals(bulletName)) continue;
			child.gameObject.SetActiveRecursively(true);
			return child.gameObject;
		}

		return null;
	}

	/// <summary>
	/// Compares only the part before the first '|'.
	/// </summary>
	bool IsSame(string source, string clone)
	{
		string[] tempStrings = clone.Split('|');
		return tempStrings[0] == source;
	}

	/// <summary>
	/// Lasers grow by 0.2 per main level (level 3 gives 1.6), and curves start at 2 and grow by 0.3
	/// (level 3 gives 2.9).
	/// </summary>
	float GetBulletScale()
	{
		switch (weaponType)
		{
		case PlaneData.WT_SUPER:
			return 1.3f;
		case PlaneData.WT_LASER:
			return 1 + 0.2f * mainWeaponLevel;
		case PlaneData.WT_CURVE:
		case PlaneData.WT_CURVE_ROCK:
			return 2 + 0.3f * mainWeaponLevel;
		default:
			return 1;
		}
	}

	#endregion

	#region Destrory bullet

	/// <summary>
	/// Runs the manager's delayed cleanup as a coroutine on the given script, with 3 as its first
	/// argument.
	/// </summary>
	public static void DestoryBullets(MonoBehaviour script, bool destoryAll)
    {
		if (script && bulletMng != null)
		{
			script.StartCoroutine(bulletMng.WaitAndDestoryBranchs(3, destoryAll));
		}
	}

	/// <summary>
	/// Removes any child tagged "Trail", then parents a new trail instance at the bullet's pose.
	/// </summary>
	public void AddTrail(GameObject bullet, GameObject trail)
	{
		for (int i = 0; i < bullet.transform.childCount; i++)
		{
			Transform tempTrans = bullet.transform.GetChild(i);
			if (tempTrans.tag == "Trail")
			{
				Destroy(tempTrans.gameObject);
			}
		}

		GameObject effect = (GameObject)Instantiate(trail, bullet.transform.position, bullet.transform.rotation);
		effect.transform.parent = bullet.transform;
	}

	#endregion

	/// <summary>
	/// True once the combined level reaches WP_LEVEL_MAX.
	/// </summary>
	bool IsSuperWeapon()
	{
		return weaponLevel + PlaneDat.Upgrade >= WP_LEVEL_MAX;
	}
	/// <summary>
	/// Returns empty, so names built with it are unchanged.
	/// </summary>
	string SuperWeaponKey()
	{
		return string.Empty;
	}

    /// <summary>
    /// Plain table reads with no bounds check; the level must lie within 0..5.
    /// </summary>
    int GetMainWeaponLevel(int level)
    {
        return mainWeaponLevelArray[level];
    }

    int GetAssistWeaponLevel(int level)
    {
        return assistWeaponLevelArray[level];
    }

    int GetWingLevel(int level)
    {
        return wingLevelArray[level];
    }

	/// <summary>
	/// Charges money, refreshes the levels and weapon, and saves only when the upgrade succeeds.
	/// </summary>
	public void UpgradePlane()
	{
		if (PlaneDat.UpgradePlane())
		{
			MainScript.money -= PlaneDat.UpgradePrice;
			UpdateWeaponLevel();
			UpdateWeapon(true);
			Record.Save();
		}
	}

	public void UpgradePlane(int level, bool updateWeapon)
	{
		UpgradePlane(level, updateWeapon, false);
	}

	public void UpgradePlane(int level, bool updateWeapon, bool isFree)
	{
		// Captured before upgrading, so the price covers the step from the old level to the new
		// one.
		var weaponLevel = PlaneDat.Upgrade;
		if (PlaneDat.UpgradePlane(level))
		{
			if (!isFree)
			{
				MainScript.money -= PlaneDat.GetUpgradePrice(weaponLevel, level);
			}
			UpdateWeaponLevel();
			if (updateWeapon)
			{
				UpdateWeapon(true);
			}
			
			Record.Save();
		}
	}

	/// <summary>
	/// Clamps to 0..3 and shows the upgrade effect only when the level rises and the main script
	/// exists. Round level 2 with upgrade 1 gives combined 3, which means main 2 and assist 1. At
	/// combined level 0, the assist weapon is rebuilt again after UpdateWeapon.
	/// </summary>
	public void WeaponLevelUp(int level)
	{
        level = Mathf.Clamp(level, 0, WP_LEVEL_MAX - 1);
        
		if (MainScript.me && level > weaponLevel)
		{
			MainScript.effects.AddMember(Effecter.UPGRADE, 
				transform, 
				transform.position, 
				transform.rotation);
		}
		weaponLevel = level;
		level += PlaneDat.Upgrade;

        var mainWeaponLevel = GetMainWeaponLevel(level);
        var assistWeaponLevel = GetAssistWeaponLevel(level);
		AssistWeaponLevelUp(assistWeaponLevel);
		this.mainWeaponLevel = Mathf.Clamp(mainWeaponLevel, 0, WP_LEVEL_MAX - 1);
		UpdateWeapon(false);
		
		if (level == 0)
		{
			AssistWeaponLevelUp(assistWeaponLevel);
		}
	}

	void AssistWeaponLevelUp(int level)
	{
        // The range is -1..3, and -1 is the level-0 entry of the assist table.
        assistWeaponLevel = Mathf.Clamp(level, -1, WS_LEVEL_MAX - 1);
		UpdateAssistWeapon(assistWeaponLevel);
	}

	/// <summary>
	/// Destroys the old assist weapon first. The new one is parented to the body so it moves and
	/// tilts with it.
	/// </summary>
	void UpdateAssistWeapon(int level)
	{
		if (assistWeapon)
		{
			Destroy(assistWeapon);
		}
		var weaponPrefab = Resources.Load("Prefabs/Player/AssistWeapon/Plane" + planeType + "Level" + level) as GameObject;
		if (!weaponPrefab)
		{
			return;
		}

		assistWeapon = (GameObject)Instantiate(weaponPrefab, transform.position, Quaternion.identity);
		assistWeapon.transform.parent = body.transform;

		awAIs = assistWeapon.GetComponentsInChildren<AI>();
	}

	/// <summary>
	/// True for plain lasers and both curve types.
	/// </summary>
	bool IsLaser(int weaponType)
	{
		return weaponType == PlaneData.WT_LASER || weaponType == PlaneData.WT_CURVE || weaponType == PlaneData.WT_CURVE_ROCK;
	}

	#region Teach
	public static bool CanControl
	{
		get
		{
			return canControl && !isStage && !AndroidLinker.IsSend() && !Skill.IsSkill() &&
				!IsRefresh() && !Teach.IsTeaching;
		}

		// Setting it false also drops IsControl, and through that IsAttack.
		set
		{
			canControl = value;
			if (!canControl)
			{
				IsControl = value;
			}
		}
	}
	#endregion

	/// <summary>
	/// Splits the weapon's attack over its fire points; AtkRatio 1.5, Atk 100 and 5 points give 30
	/// per bullet, or 60 with the shield on.
	/// </summary>
	internal float GetAtk()
	{
		return planeWeapon.AtkRatio * PlaneDat.Atk / weaponCount * (SkillShield.IsEnable ? 2 : 1);
	}

	internal float GetAtk(string bulletName)
	{
		return GetAtk();
	}

	internal float GetAtk(float ratio)
	{
		return PlaneDat.Atk * ratio * (SkillShield.IsEnable ? 2 : 1);
	}

	internal float GetAtkSpace()
	{
		switch (weaponType)
		{
		case PlaneData.WT_LASER:
			return .2f;
		}

		return 0f;
	}

	internal static bool IsPlayerBullet(string tag)
	{
		return tag == "PlayerBullet" || tag == "PlayerLaser";
	}

	Enemy triggerEnemy;

	/// <summary>
	/// Enemy bullets deal their atk. Contact with an enemy that is not on the ground deals 100. A
	/// puzzle adds 10 points and is destroyed.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		switch (other.tag)
		{
			case "EnemyBullet":
				Hurt (other.gameObject.GetComponent<Bullet>().atk);
			break;

			case "Enemy":
			case "Elite":
			case "Boss":
			case "BossChain":
			case "Stone":
				triggerEnemy = other.gameObject.GetComponent<Enemy>();
				if(triggerEnemy && triggerEnemy.isGround){
				}else{				
					Hurt(100);
				}
				break;
			case "Puzzle":
				Sound.PlayLooper(Sound.MONEY, false);
				MainScript.Score += 10;
				Destroy(other.gameObject);
				break;
		}
	}

	/// <summary>
	/// Deals 1000 on each physics step while overlapping an enemy that is not on the ground.
	/// hurtTime limits how often this actually lands.
	/// </summary>
	void OnTriggerStay(Collider other)
	{
		if (other.tag == "Enemy" || Enemy.IsBoss(other.tag) || Enemy.IsBossChain(other.tag)) {
			triggerEnemy = other.gameObject.GetComponent<Enemy>();
			if(triggerEnemy && triggerEnemy.isGround){
			}else{				
				Hurt(1000);
			}
		}
	}

	public float HurtTime
	{
		set
		{
			hurtTime = value;
		}
	}

	/// <summary>
	/// During the first teaching, damage becomes 0 but still passes through ChangeHp and updates
	/// the UI. Invulnerability, stage flights, refresh and death block it.
	/// </summary>
	public void Hurt(float atk)
	{
		if (Teach.IsFirstTeaching())
		{
			atk = 0;
		}

		if (hurtTime > 0f || IsStage() || IsRefresh() || IsDead())
		{
			return;
		}
		if (atk > 0)
		{
			// Each real hit gives 0.5 s of invulnerability and a brief hit-stop of 0.3 s scaled by
			// the current time scale, then the speed from before the hit comes back (not level 0).
			hurtTime = 0.5f;

			MainScript.SetGameSpeed(MainScript.GS_SLOW);
			byte speedLevel = MainScript.lastSpeedLevel;
			Clocker.Begin(0.3f * Time.timeScale, null, () =>
			{
				if (speedLevel != MainScript.GS_SLOW)
				{
					MainScript.SetGameSpeed(speedLevel);
				}
			});
		}

		ChangeHp(-atk);
		UI.me.InitPlayerHurt();
		UI.me.SetPlayerHp(life);
	}
	
	/// <summary>
	/// Test driving ignores all damage. When life.ChangeHp returns true, the plane drops a phase if
	/// it can and otherwise dies; a false result shows the moment shield without consuming any.
	/// </summary>
	void ChangeHp(float num)
	{
		if (MainScript.isTestDriving)
		{
			return;
		}

		if (life.ChangeHp(num))
		{
			if (life.CanChangePhase(-1))
			{
				ChangePhase(-1, 2f);
				if (IsLaser(weaponType))
				{
					HideLaser();
				}
			}
			else
			{
				SetDead();
			}
		}
		else
		{
			SetMoumentShield(false);
		}
	}

	/// <summary>
	/// A phase change of 0 with a 2 s refresh.
	/// </summary>
	public void Bring()
	{
		ChangePhase(0 , 2f);
	}

	/// <summary>
	/// Stored so that UpdateRefresh can apply it when the refresh ends.
	/// </summary>
	int phaseChangeValue;

	/// <summary>
	/// Grants hurtTimeMax of invulnerability, clears enemy bullets and tops up gifts.
	/// </summary>
	void ChangePhase(int changeValue)
	{
		hurtTime = hurtTimeMax;
		life.ChangePhase(changeValue);
		Enemy.HideBullet();
		SupplySkill();
		UI.me.SetPlayerHp(life);
	}

	static bool IsRefresh()
	{
		return !float.IsNaN(refreshTime);
	}

	/// <summary>
	/// Takes control away. A negative change plays the bomb and death effects before the refresh
	/// begins; any other value refreshes at once. The rank is marked as damaged either way.
	/// </summary>
	private void ChangePhase(int changeValue, float refreshTime)
	{
		CanControl = false;
		IsControl = false;
		phaseChangeValue = changeValue;

		if (changeValue < 0)
		{	// hurt
			AddDeathBomb(0.02f, new Action(() =>
			{
				AddDeathEffect(new Action(() =>
				{
					SetRefresh(refreshTime);
				}));
				Sound.PlaySound(Sound.TWO_PHASE_GO);
			}));
		}
		else
		{
			SetRefresh(refreshTime);
		}

		MainScript.ranks[MainScript.gameRank].IsDamage = true;
	}

	/// <summary>
	/// Switches weapon unless it is already current, or unless it is 8 and was also the previous
	/// one. The level then rises by one, capped at 3.
	/// </summary>
	internal void Upgrade(int weaponIndex)
	{
		if (weaponIndex == this.weaponIndex ||
	    	(weaponIndex == 8 && lastWeaponIndex == weaponIndex))
		{
		}
		else
		{
			ChangeWeapon(weaponIndex);
		}

		WeaponLevelUp(weaponLevel + 1);
	}

	public bool IsDead()
	{
		return life.hp <= 0f;
	}

	/// <summary>
	/// For a locked plane 2 past rank 5, it records the rank of a first death and, on the next
	/// death, flags a test drive if that death is on the same rank. It then counts set bits 6..22
	/// of testDrive, stopping at 3. It returns true only with the flag or two deaths, fewer than 3
	/// bits set and the current rank's bit clear, and sets that bit. With bits 7 and 9 set and rank
	/// 10, bit 10 gets set.
	/// </summary>
	private bool isTestDrive()
	{
		int idx = 6;
		int iidx = 23;
		int testDrivedLevelCount = 0;
		bool testDrived = false;
		if(!MainScript.IsUnlockPlane(2) && MainScript.gameRank > 5 && !MainScript.ThisRank.IsFinished) {
			if(MainScript.lastDead > 0) {
				if(MainScript.lastDead == MainScript.gameRank) {
					testDrived = true;
				}
				Record.Write(Record.Keys.DeadStage , 0);
				MainScript.lastDead = 0;
			} else {
				MainScript.lastDead = MainScript.gameRank;
				Record.Write(Record.Keys.DeadStage , MainScript.lastDead);
			}
		}
		if(MainScript.ThisRank.IsFinished) {
			Record.Write(Record.Keys.DeadStage , 0);
			MainScript.lastDead = 0;
		}
		for(; idx < iidx && testDrivedLevelCount < 3 ; idx ++) {
			if((MainScript.testDrive & (1 << idx)) > 0) {
				testDrivedLevelCount ++;
			}
		}
		if(testDrived || Rank.deathCount == 2) {
			if(testDrivedLevelCount > 2) {
				return false;
			} else {
				if((MainScript.testDrive & (1 << MainScript.gameRank)) == 0) {
					MainScript.testDrive = MainScript.testDrive ^ (1 << (MainScript.gameRank & 0x1F));
				} else {
					return false;
				}
			}
		} else {
			return false;
		}
		Record.Write(Record.Keys.TestDrive , MainScript.testDrive);
		return true;

	}
	
	/// <summary>
	/// Ignored when the body is already inactive. The pause and the tip run after the death
	/// effects, so isTestDrive sees the incremented deathCount.
	/// </summary>
	private void SetDead()
	{
		if(!body.active) {
			return;
		}
		life.hp = -1f;

		Sound.PlaySound(Sound.DEATH);

		CanControl =
		IsControl = false;

		body.transform.eulerAngles = Vector3.zero;
		AddDeathBomb(0.02f, new Action(() =>
		{
			AddDeathEffect(new System.Action(() =>
			{
				MainScript.SetGameSpeed(MainScript.GS_PAUSE);
				bool tespan = isTestDrive();
				if(!MainScript.IsUnlockPlane(2) && MainScript.gameRank > 5 && !MainScript.ThisRank.IsFinished && tespan) {
					UI.SetTestdrive();
				} else {
					FixedTip tip = UI.InitTipRelive(FixedTip.TipType.BuyRelive, new System.Action<GameObject>(UI.me.TouchTipOfBuyRelive));
					tip.Info = UI.gameText["立即复活", 2];
					tip.Icon = "icon" + (1 + Player.planeType);
				}
				
			}));
			Sound.PlaySound(Sound.TWO_PHASE_GO);
		}));
		Disable(false, true, true);

		HideFireEffect();
		if (IsLaser(weaponType))
		{
			HideLaser();
		}

		Rank.deathCount++;
	}
	
	/// <summary>
	/// Sets the bomb's first frame delay and runs the action when its frames end.
	/// </summary>
	void AddDeathBomb(float frameDelay, System.Action action)
	{
		GameObject bomb = MainScript.effects.AddMember(Effecter.PLANE_DEATH_BOMB,
			"Death", transform.position);
		Slide slide = bomb.GetComponent<Slide>();
		slide.delays[0] = frameDelay;
		slide.onFrameEnd = action;
	}

	/// <summary>
	/// The numbered children "0".."n-1" start hidden through a zero texture scale and reappear
	/// after their wait. The last one chains a sound, a bomb and a second death bomb, then the
	/// callback, then destroys the effect root.
	/// </summary>
	void AddDeathEffect(System.Action onEffectEnd)
	{
		Transform temp = MainScript.effects.AddMember(Effecter.PLAYER_DEATH, "Death", transform.position).transform;

		for (int i = 0; i < temp.childCount; i++)
		{
			Transform plane = temp.FindChild("" + i);
			Slide slide = plane.GetComponent<Slide>();

			slide.onFirstUpdate = () =>
			{
				slide.renderer.material.mainTextureScale = Vector2.zero;
				slide.onFirstUpdate = null;
			};

			slide.onWaitFinish = () =>
			{
				slide.InitTextureScale();
			};

			if (i == temp.childCount - 1)
			{
				slide.onFrameEnd = new Action(() =>
				{
					Sound.PlaySound(Sound.DEATH);
					MainScript.effects.AddMember(Effecter.BOMB, "Bomb", transform.position, transform.rotation);
					AddDeathBomb(0.1f, new Action(() =>
					{
						if (onEffectEnd != null) onEffectEnd();
							Destroy(slide.transform.parent.gameObject);
					}));
					Disable(false, false, true);
				});
			}
		}
	}

	/// <summary>
	/// Starts the refresh countdown, parks the plane at the start of the death path and hides the
	/// wings and body.
	/// </summary>
	public void SetRefresh(float refreshTime)
	{
		Player.refreshTime = refreshTime;

		transform.position = deathStagePath[0];
		Disable(false, false, true);
	}

	public bool IsLife()
	{
		return life.hp > 0;
	}

	/// <summary>
	/// Also ends any running anger through resetActionR.
	/// </summary>
	internal void Disable(bool showWings, bool showBody, bool showObject)
	{
		if (wingPlanes != null)
		{
			foreach (var wing in wingPlanes)
			{
				if (!wing) continue;
				if (showWings)
				{
					wing.Show();
				}
				else
				{
					wing.Hide();
				}
			}
		}

		body.SetActiveRecursively(showBody);
		gameObject.active = showObject;

		resetActionR();
	}

	/// <summary>
	/// Runs the same ending as UpdateAnger's expiry and also updates the R button UI.
	/// </summary>
	private void resetActionR() {
		if (!float.IsNaN(angerClock))
		{
			angerClock = float.NaN;
			MainScript.ActionR = 0.0f;
			UI.isBoom = false;
			UI.isAngerOn = false;
			UI.killcnt = MainScript.ThisRank.KillCount;
			OnEvent(UI.onRUpdate);
			GameObject tmp = GameObject.Find("UI Root (3D)/Global/Play/Panel/Button 狂暴/Sprite");
			if(tmp) {
				tmp.SetActiveRecursively(false);
			}
			ChangeWeapon(0);
			UpdateAssistWeapon(GetAssistWeaponLevel(WeaponLevel));
			FreeAngerEffect();
			OnEvent(OnAngerFinish);
			UI.setUseActionR();
			UI.me.disRingHalo();
			
		}
	}

	/// <summary>
	/// Free resets the statics before life and weapons are rebuilt, and IsControl ends false.
	/// </summary>
	internal void Restart()
	{
		Free();
		InitLife();
		Disable(true, true, true);
		HideLaser();
		InitWeapon();
		ChangeWeapon(0);
		IsControl = false;
		giftNum = defGiftNum;
	}

	/// <summary>
	/// Clearing Instance makes the next access search the scene again.
	/// </summary>
	internal void Free()
	{
		canControl = true;
		Instance = null;
		refreshTime = float.NaN;
		isStage = false;
		offSetScreen = Vector2.zero;
		IsControl = false;
	}

	#region Stage
	private static bool isStage;
	public static int stagePhase;

	/// <summary>
	/// Anger length in seconds, indexed by plane type.
	/// </summary>
	public static float[] angerDuration = new float[] { 10.63f, 10.39f, 13.44f };
	public static float skillDelay = 4f;
	public static float shieldDelay = 8f;

	/// <summary>
	/// NaN means no refresh is running.
	/// </summary>
	static float refreshTime = float.NaN;

	public bool IsStage()
	{
		return isStage || Launcher.IsStage();
	}

	/// <summary>
	/// Called by name through iTween's oncomplete at the end of DeathInStage's flight.
	/// </summary>
	private void ComeStageEnd()
	{
		CanControl = true;
		isStage = false;
		Disable(true, true, true);
	}

	public void ComeInStage()
	{
		isStage = true;
		IsControl = false;
		stagePhase = 0;
		PlaneStage();
	}

	/// <summary>
	/// Step machine advanced by iTween calling "PlaneStage" on completion. Step 0 flies
	/// comeStagePath for 2 s and spins the body three turns in its last second, step 1 flies the
	/// second leg, and step 2 ends the stage and sets the ready state.
	/// </summary>
	public void PlaneStage()
	{
		switch (stagePhase)
		{
		case 0:
			comeStagePath[0] = transform.position;
			iTween.MoveTo(gameObject, iTween.Hash(
				"path", comeStagePath,
				"easetype", iTween.EaseType.easeInOutQuad,
				"time", 2f,
				"oncomplete", "PlaneStage"));
			iTween.RotateTo(body.gameObject, iTween.Hash(
				"rotation", Vector3.forward * 360 * 3,
				"delay", 1f,
				"easetype", iTween.EaseType.linear,
				"time", 1f));
			bodyTrail = MainScript.effects.AddMember("aways_trail", "Aways_trail", body.transform.position);
			bodyTrail.transform.parent = body.transform;
			break;
			
		case 1:
			comeStagePath2[0] = transform.position;
			iTween.MoveTo(gameObject, iTween.Hash(
				"path", comeStagePath2,
				"easetype", iTween.EaseType.linear,
				"time", 2f,
				"oncomplete", "PlaneStage"));
			break;

		case 2:
			Destroy(bodyTrail);
			Scene.SetNextState(Scene.ST_READY);
			isStage = false;
			break;
		}

		stagePhase++;
	}

	/// <summary>
	/// Marks a stage flight so that Hurt and skills are blocked until ComeStageEnd.
	/// </summary>
	private void DeathInStage(Vector3[] path)
	{
		isStage = true;
		IsControl = false;

		transform.position = path[0];
		iTween.MoveTo(gameObject, iTween.Hash(
			"path", path,
			"easetype", iTween.EaseType.easeInOutQuad,
			"time", 2f,
			"oncomplete", "ComeStageEnd"));

		AddReliveEffect();
		Disable(false, true, true);
	}

	internal void AddReliveEffect()
	{
		var effect = MainScript.effects.AddMember("relive", transform, transform.position).GetComponent<Effecter>();
	}

	/// <summary>
	/// Runs once per stage flight: sets the win state, saves, then flies out along leaveStagePath.
	/// </summary>
	internal void LeaveStage()
	{
		if (isStage)
		{
			return;
		}
		
		Scene.SetNextState(Scene.ST_WIN);
		Record.Save();

		isStage = true;
		IsControl = false;
		iTween.MoveTo(gameObject, iTween.Hash(
			"path", leaveStagePath,
			"easetype", iTween.EaseType.easeInQuad,
			"time", 3f,
			"oncomplete", "LeaveStageEnd"));
	}

	public void MoveToMiddle()
	{		
		// Flies from the current position to (0,20,-10) over 3 s.
		Vector3[] middlePath = new Vector3[] { transform.position, new Vector3(0, 20, -10) };
		iTween.MoveTo(gameObject, iTween.Hash(
			"path", middlePath,
			"easetype", iTween.EaseType.easeInOutQuad,
			"time", 3f));
	}
	#endregion

	#region Tile Pane
	// 1 Left
	// 0 Stop
	// 2 Right
	internal const byte ST_STOP = 0;
	internal const byte ST_LEFT = 1;
	internal const byte ST_RIGHT = 2;

	float nextStateTime;

	void SetState(byte state)
	{
		if (Player.state == state) return;

		Player.state = state;
		FlyMottion();
	}

	/// <summary>
	/// Stopping waits 0.2 s so that brief pauses do not flatten the tilt. Left and right apply on
	/// the next step.
	/// </summary>
	void SetNextState(byte state)
	{
		if (Player.state == state || nextState == state) return;

		if (state == ST_STOP)
		{
			nextStateTime = .2f;
		}
		else
		{
			nextStateTime = 0f;
		}

		nextState = state;
	}

	void UpdateState()
	{
		if (nextStateTime > 0)
		{
			nextStateTime -= Time.deltaTime;
		}
		else
		{
			SetState(nextState);
		}
	}
	#endregion

	#region Player Transform
	Quaternion targetQuaternion = Quaternion.identity;

	/// <summary>
	/// Rolls 30 degrees for left and -30 for right.
	/// </summary>
	void FlyMottion()
	{
		switch (state)
		{
		case ST_LEFT:
			targetQuaternion = Quaternion.AngleAxis(30f, Vector3.forward);
			break;
		case ST_RIGHT:
			targetQuaternion = Quaternion.AngleAxis(-30f, Vector3.forward);
			break;
		default:
			targetQuaternion = Quaternion.identity;
			break;
		}
	}
	#endregion

	#region Curve Transform
	/// <summary>
	/// Odd-numbered active curves bend with rockValue and even ones against it (Mathf.Sign(0) is
	/// 1). Key 2 heads toward twice the value at 0.6 of the key-1 rate, and tangents are smoothed
	/// afterwards.
	/// </summary>
	void RockCurveMottion(float rockValue)
	{
		var deltaTime = Time.deltaTime * 2f;
		int order = 0;

		for (int i = 0; i < bulletBranch.childCount; i++)
		{
			CurveRenderer curve = bulletBranch.GetChild(i).GetComponent<CurveRenderer>();
			if (!curve || !curve.gameObject.active) continue;

			float curveRock;
			float value, lastValue;
			order++;
			curveRock = rockValue;
			value = curveRock * Mathf.Sign(order % 2 - 1);

			lastValue = Mathf.MoveTowards(curve.curve.keys[1].value, value, deltaTime);
			curve.MoveCurve(1, lastValue);

			lastValue = Mathf.MoveTowards(curve.curve.keys[2].value, value * 2, deltaTime * 0.6f);
			curve.MoveCurve(2, lastValue);
			curve.curve.SmoothTangents(1, 10);
		}
	}

	/// <summary>
	/// The swing ping-pongs across rockOff, centred on zero and scaled; (1, 0.5) gives -0.25..0.25.
	/// Key 2 heads toward half the value.
	/// </summary>
	void AutoRockCurveMottion(float rockOff, float rockScale)
	{
		var deltaTime = Time.deltaTime;
		var autoRockOffset = (Mathf.PingPong(Time.time, rockOff) - rockOff / 2) * rockScale;
		int order = 0;

		for (int i = 0; i < bulletBranch.childCount; i++)
		{
			CurveRenderer curve = bulletBranch.GetChild(i).GetComponent<CurveRenderer>();
			if (!curve || !curve.gameObject.active) continue;

			float curveRock;
			float value, lastValue;
			order++;
			curveRock = autoRockOffset;
			value = curveRock * Mathf.Sign(order % 2 - 1) + .0001f;

			lastValue = Mathf.MoveTowards(curve.curve.keys[1].value, value, deltaTime);
			curve.MoveCurve(1, lastValue);

			lastValue = Mathf.MoveTowards(curve.curve.keys[2].value, value / 2, deltaTime);
			curve.MoveCurve(2, lastValue);
		}
	}
	#endregion

	#region Curve Hit
	/// <summary>
	/// Hides the curve's children, then places a hit keeper at each ray hit, scaled like the
	/// "bullet&lt;id&gt;_hit" prefab.
	/// </summary>
	void CurveHit(CurveRenderer curveRenderer)
	{
		if (!curveRenderer) return;

		MemberManager.HideBranch(curveRenderer.transform);
		RaycastHit hit;
		var key = "bullet" + curveRenderer.GetComponent<Bullet>().id;
		GameObject curveHit = laserMng.GetMemberPrefabs(key + "_hit");

		for (int i = 0; i < curveRenderer.Hits.Count; i++)
		{
			hit = curveRenderer.Hits[i];
			var tempCurveHit = laserMng.AddKeeper(key + "_hit", i + string.Empty,
				curveRenderer.transform, hit.point);
			tempCurveHit.transform.localScale = curveHit.transform.localScale;
		}
	}
	#endregion

	/// <summary>
	/// Resets the static instance, refresh and stage state so that a later instance starts fresh,
	/// and stops the looping sounds.
	/// </summary>
	void OnDestroy()
	{
		Instance = null;
		refreshTime = float.NaN;
		isStage = false;
		OnDisable();
	}

	void OnDisable()
	{
		Sound.StopLooper();
	}
}
