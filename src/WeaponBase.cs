/*
 * Drives a weapon that fires shots, each made of bullet groups described by data tables. Start
 * copies bullet types, fill style, and shoot and group type ids from the Weapon entry in
 * Data.Weapons. OnEnable resets the clocks and begins a shot. Each FixedUpdate checks that firing
 * is allowed and counts down an initial wait. It then alternates between waiting timeOfBS before a
 * shot and firing one BulletGroup per timeOfBG interval until the BulletShoot reports depletion at
 * shootIndex. For every bullet in a group it fills the protected shoot fields and calls
 * CreateBullet, which subclasses implement.
 */
using UnityEngine;

public abstract class WeaponBase : AMonoBase
{
    #region parameter set by unity
    public int weaponId;
    public float atk;

    public bool isIgnoreZ;
    
    //毁灭模式(1,2)
    public const byte FS_SINGLE = 0;
    public const byte FS_WITHROW = 1;
    public const byte FS_WITHCOL = 2;
    /// <summary>
    /// Picks which bulletTypes entry a bullet uses: FS_SINGLE always uses entry 0, FS_WITHROW uses
    /// the shot's group count shootIndex, and FS_WITHCOL uses the bullet's index within its group.
    /// </summary>
    internal byte fillStyle = FS_SINGLE;

    public bool isFriend;

	public bool isGround;
	
	public Transform bulletFather;
    public Transform startPositon;
	

    public bool isTrapShooting;    //false

	internal bool catchShootingRotation;
	
    public bool isOneShot;             //判断为瞬间发射(true)或长时间发射(false)
                                       //bool (连射与单发)
    public float waitTime;

    /// <summary>
    /// Initial delay before any firing. It is reset to waitTime on each enable, counted down in
    /// FixedUpdate by time scaled with timeScale, and overwritten by SetWait.
    /// </summary>
    internal float waitClock;


    internal int[] bulletTypes;
    public string bulletTypeSuffix;

    #endregion

    #region parameter set from ids

    internal int id;

    /// <summary>
    /// Number of groups fired so far in the current shot. It selects the group type and is passed
    /// to BulletShoot.IsDepleted to end the shot.
    /// </summary>
    protected int shootIndex = 0; //瞬间发射计数
    internal int bulletShootType;
    internal int[] bulletGroupTypes;
    internal int angle;

    #endregion


    //timeOfBS, timeOfBG: 启用此脚本时，用于等待
    private float timeOfBS = 0;
    /// <summary>
    /// timeOfBG is the delay before the next group and timeOfBS the delay before the next shot.
    /// Both are counted down with GetDeltaTime, so enemy anger shortens them.
    /// </summary>
    private float timeOfBG = 0;

    /// <summary>
    /// isShoot stays true while a shot is in progress. isGroup turns true in GroupBegin, switching
    /// UpdateShooting from waiting on timeOfBS to firing groups.
    /// </summary>
    protected bool isShoot = false;
    protected bool isGroup = false;

    private int showPhase;
    private int hidePhase;

    protected Enemy enemy;
    protected AI ai;

    bool visible;

	Quaternion tar;
	
    private void OnEvent(System.Action action)
    {
        if (action != null)
            action();
    }

    void Awake()
    {
        OnBaseAwake();
    }

	/// <summary>
	/// When this array is non-empty, bullet names are built from it plus bulletTypeSuffix instead
	/// of from the config's numeric bulletTypes. Its default length of 1 makes that the default
	/// path.
	/// </summary>
	public int[] bulletTypesFromUnity = new int[1];
    // Use this for initialization
    void Start()
    {

        // Loads the weapon's firing pattern from the Weapon entry keyed by weaponId.
        Weapon config;
        if(!Data.TryValue<Weapon>(Data.Weapons, weaponId, out config)) 
        {
            print("Data Error! No weapon id = " + weaponId);
        }
       
        bulletTypes = config.bulletTypes;
        fillStyle = config.fillStyle;
        bulletShootType = config.bulletShootType;
        bulletGroupTypes = config.bulletGroupTypes;
        if (angle != 0) transform.rotation *= Quaternion.AngleAxis(angle, Vector3.up);
        
        if (isTrapShooting || isGround)
            ai = Tools.GetComponentInFathers<AI>(transform);
		
		// Enemy weapons run their clocks scaled by MainScript.gameDifficulty; friendly weapons
		// keep a scale of 1.
		if (!isFriend)
			timeScale = MainScript.gameDifficulty;

        OnBaseStart();
    }

	void OnEnable()
    {
        // Every enable restarts firing: a 0.3 group delay, no shot delay, the full initial wait,
        // and a new shot at index 0.
        timeOfBG = 0.3f;
        timeOfBS = 0;
        waitClock = waitTime;
        ShootBegin();

        isGroup = false;
		if(!enemy) enemy = Tools.GetComponentInFathers<Enemy>(transform);
		
		InitAtk();
        OnEvent(onEnable);
        OnBaseEnable();
    }


    void OnDisable()
    {
        OnEvent(onDisable);
        OnBaseDisable();
    }

    void OnDestroy()
    {
        OnBaseDestroy();
    }

    void OnLimbEnable(Limb limb)
    {
        enabled = true;
    }
    void OnLimbDisplay(Limb limb)
    {
        enabled = false;
    }

	void InitAtk()
	{
		// A nonzero atk set in the inspector or by SetAtk is kept; only zero is replaced.
		if(atk != 0) return;
		atk = GetAtkFromFather();
	}

    string GetBulletName(int id)
    {
        return bulletTypesFromUnity[id] + bulletTypeSuffix;
    }

    /// <summary>
    /// Checks are made in order. No enemy or no life gives 0. A weak enemy tag uses the enemy's own
    /// attack. Otherwise an enabled limb with a life supplies its attack, and the enemy's attack is
    /// the fallback.
    /// </summary>
    int GetAtkFromFather()
    {
        if(!enemy || enemy.life == null) return 0;
        if(Enemy.IsWeak(enemy.tag)) return enemy.life.GetAtk();
        var limb = enemy.GetEnabledLimb();
              
        if(limb) {
			var l = limb.GetComponent<Limb>();
			if(l && l.life != null)
			return l.life.GetAtk();
		}
		return enemy.life.GetAtk();
	}
	
	public void SetWait(float time)
	{
		print("SetWait time = " + time + ", time * timeScale = " + time * timeScale);
		// The wait is scaled here and counted down by scaled time in FixedUpdate, so it lasts the
		// given seconds. For example, time 2 at scale 1.5 stores 3, which drains at 1.5 per
		// second.
		waitClock = time * timeScale;
	}
	
	public void IgnoreBGDelay()
	{
		// Drops any pending group delay so the next group can fire on the next tick that reaches
		// shooting.
		timeOfBG = 0;
	}
	
    // Update is called once per frame
    void Update()
    {
        OnBaseUpdate();
    }

	float deltaTime;

    #region interface
	/// <summary>
	/// Raised through OnEvent, which skips null callbacks. onAttackBeginPerShoot fires in
	/// GroupBegin, onAttackBeginPerGroup before each group, and onAttackFinishPerShoot when a shot
	/// ends.
	/// </summary>
	public System.Action onEnable, onAttackBegin, onAttackBeginPerShoot, onAttackBeginPerGroup,
		onDisable, onAttackFinish, onAttackFinishPerShoot, onAttackFinishPerGroup;
	#endregion

    protected Vector3 shootPosition;
    protected Quaternion shootQuaternion;
    protected GameObject shootBullet;
    protected int shootGroupIndex;
    protected string shootBulletType;
	private float timeScale = 1;

    protected abstract GameObject CreateBullet();

    //启用时，根据武器的类型来发射子弹
    void FixedUpdate()
    {
        // Checks run in order: a paused game, the attack permission of the player or the owning
        // enemy, holding fire, the initial wait, a finished one-shot, then shot end, before any
        // bullet fires.
        if (Time.timeScale == 0) return;

        if (isFriend)
        {
            if (!Player.IsAttack) return;
        }
        else if(enemy && !enemy.CanAttack()) return;

        if(IsHoldingFire()) return;

        deltaTime = Time.deltaTime * timeScale;
        if (waitClock > 0)
        {
            waitClock -= deltaTime;
            return;
        }
        
        // A one-shot weapon stops after its first shot, because ShootEnd(true) does not call
        // ShootBegin again; only OnEnable restarts it.
        if (isOneShot && !isShoot) return;
        
        if (IsShootEnd())
        {
            ShootEnd(isOneShot);
            return;
        }
            
        UpdateShooting();

        // Subclasses' fixed-update hook runs only on ticks that reach shooting.
        OnBaseFixedUpdate();
    }
	
	protected void UpdateShooting()
	{
        if (isGroup)
            RunBulletGroup();
        else
            RunBulletShoot();
	}
	
	protected bool IsHoldingFire()
	{
		// Only enemy weapons hold fire: when the enemy is not AtSapce(40), when a Boss-tagged
		// enemy sees a UI warning, or while the enemy changes phase.
		if(!enemy) return false;

        return IsStage() || IsChangePhase();
	}
	
    bool IsStage()
    {
        return !enemy.AtSapce(40) || (enemy.tag == "Boss" && UI.IsWarning());
    }

    bool IsChangePhase()
    {
        return enemy.IsChangePhase();
    }

    /// <summary>
    /// Waits out the gap between shots, then GroupBegin sets isGroup so groups start firing on the
    /// next tick.
    /// </summary>
    private void RunBulletShoot()
    {
        if (timeOfBS > 0)
        {
            timeOfBS -= GetDeltaTime();
            return;
        }
        
        GroupBegin();
    }

    /// <summary>
    /// Waits out the gap between groups, then fires the group chosen by the current shootIndex.
    /// </summary>
    private void RunBulletGroup()
    {
        if (timeOfBG > 0)
        {
            timeOfBG -= GetDeltaTime();
            return;
        }
		
		OnEvent(onAttackBeginPerGroup);
		
        ShootGroup(GetBulletShoot(), GetBulletGroup());
    }

    protected float GetDeltaTime()
    {
        // Enemy anger speeds up the shot and group delays; for example, anger 2 makes a 0.5 delay
        // end after 0.25 of scaled time.
        if(enemy) return enemy.anger * deltaTime;
        return deltaTime;
    }

	internal void SetAtk(float atk)
	{
		this.atk = atk;
	}
	
    /// <summary>
    /// After a group fires, shootIndex advances and the group's own waitTime becomes the delay
    /// before the next one.
    /// </summary>
    private void ShootGroup(BulletShoot sg, BulletGroup bg)
    {
        IterateGroup(sg, bg);

        shootIndex++;
        timeOfBG = bg.waitTime;
    }

    private void IterateGroup(BulletShoot sg, BulletGroup bg)
    {
        var start = bg.GetStartPoint(bg.anchor);
		
		// Ground weapons cast from the main camera through the weapon's position into SkySpace, up
		// to 100 units, and spawn bullets at the hit point.
		if(isGround) {
			Vector3 origin = Camera.main.transform.position;
			Vector3 dest = transform.position;
			shootPosition = FlatSpace.SkySpace.RaycastByPoint(origin, dest, 100).point;
		} else {
			shootPosition = transform.position;
		}
			
        // The loop variable shares the field's name, so the field is copied each pass for
        // CreateBullet and the laser handlers to read.
        for (int shootGroupIndex = 0; shootGroupIndex < bg.num; shootGroupIndex ++)
        {
            this.shootGroupIndex = shootGroupIndex;
			shootBulletType = bulletTypesFromUnity.Length == 0 ? GetBulletType(shootIndex, shootGroupIndex) + string.Empty 
					: GetBulletTypeFromUnity(shootIndex, shootGroupIndex);
            // Combines the weapon's rotation with the shot pattern's rotation and the group's
            // rotation at ratio start + index.
            shootQuaternion = transform.rotation * GetBulletQuaternion(sg, bg, start + shootGroupIndex);
			// Removes the roll around z from the bullet's rotation.
			if(isIgnoreZ) shootQuaternion.eulerAngles -= Vector3.forward * shootQuaternion.eulerAngles.z;
			
            shootBullet = CreateBullet();
			// The new bullet's AI first travels to startPositon before running its normal
			// behavior.
			if(startPositon) {
				shootBullet.GetComponent<AI>().StartAIAfterToPosition(startPositon.position);
				
			}
			// Applies the target rotation captured in GroupBegin to each bullet of the group.
			if(catchShootingRotation) shootBullet.GetComponent<AI>().SetTarRotation(tar);
        }
    }

    /// <summary>
    /// Returns 0 when no types are loaded or the style is unknown. For example, FS_WITHCOL with
    /// bulletTypes {5,7} and group index 1 returns 7.
    /// </summary>
    int GetBulletType(int shootIndex, int groupIndex)
    {
        if (bulletTypes == null) return 0;
        switch (fillStyle)
        {
            case FS_SINGLE:
                return bulletTypes[0];
            case FS_WITHROW:
                return bulletTypes[shootIndex];
            case FS_WITHCOL:
                return bulletTypes[groupIndex];
            default:
                return 0;
        }
    }

	string GetBulletTypeFromUnity(int shootIndex, int groupIndex)
    {
		// Makes the same choice as GetBulletType but returns names, with "0" for a null array or
		// an unknown style.
		if (bulletTypesFromUnity == null) return "0";
        switch (fillStyle)
        {
            case FS_SINGLE:
                return this.GetBulletName(0);
            case FS_WITHROW:
                return this.GetBulletName(shootIndex);
            case FS_WITHCOL:
                return this.GetBulletName(groupIndex);
            default:
                return "0";
        }
    }



    Quaternion GetBulletQuaternion(BulletShoot sg, BulletGroup bg, float ratio)
    {
        return sg.GetQuaternion(transform.up) * bg.GetQuaternion(ratio, transform.up);
    }
	
    protected void GroupBegin()
    {
        isGroup = true;
        // Trap weapons pause the parent AI for the whole shot; ShootEnd resumes it.
        if (isTrapShooting) ai.Pause();
		
		if(catchShootingRotation) {
			tar = GetComponent<AI>().GetTarRotation();
		}
		OnEvent(onAttackBeginPerShoot);
    }
	
    protected bool IsShootEnd()
    {
        return GetBulletShoot().IsDepleted(shootIndex);
    }

    protected void ShootBegin()
    {
        shootIndex = 0;
        isShoot = true;
    }

    protected void ShootEnd(bool isOneShot)
    {
        // The finish callback fires only once per shot, even if ShootEnd runs again.
        if (isShoot) {
			isShoot = false;
			OnEvent(onAttackFinishPerShoot);
		}
        isGroup = false;
        // Continuous weapons wait the BulletShoot's waitTime and restart at index 0. One-shot
        // weapons keep isShoot false and stay idle.
        if (!isOneShot) {
			timeOfBS = GetBulletShoot().waitTime;
			ShootBegin();
		}
        if (isTrapShooting) ai.Continue();
    }

    BulletShoot GetBulletShoot()
    {
        return Data.BulletShoots[bulletShootType];
    }

    BulletGroup GetBulletGroup()
    {
        return Data.BulletGroups[GetBulletGroupType(shootIndex)];
    }

    int GetBulletGroupType(int shootIndex)
    {
        // Group types cycle through the array; for example, {3,4} at shootIndex 5 gives 5 % 2 = 1,
        // so type 4.
        return bulletGroupTypes[shootIndex % bulletGroupTypes.Length];
    }

    internal void Print()
    {
		// Debug dump of the ids and each loaded bullet type.
		print("*Weapon id = " + id + ", fillStyle = " + fillStyle + ", bulletShootType = " + bulletShootType);

		if(bulletTypes == null) return;
		for(int bulletTypeIndex = 0; bulletTypeIndex < bulletTypes.Length; bulletTypeIndex ++)
		{
			print("bulletTypes[" + bulletTypeIndex + "] = " + bulletTypes[bulletTypeIndex]);
		}
    }
}
