/*
 * Runs one enemy: each physics step it advances a fly/attack state, follows the team's paths,
 * fades a hit flash and counts down phase-change timers. Bring must run first. It rebuilds Life
 * (collecting limbs and phase-tagged weapons for non-weak enemies), resets state and path index,
 * calls Ready and wires the team and boss delegates. Movement is a loop: Ready sets a wait, Move
 * waits it out and calls SetMove, and SetMove starts an iTween whose completion calls Ready again.
 * Damage from triggers or HurtEnemy lowers Life. When hp is used up the enemy either enters its
 * next phase, re-enabling limbs and weapons for that phase, or dies through SetDead, which hides
 * it, spawns an explosion and drops gold and items.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/**
* this script is on every Enemy children.
* It manager movement(low level) as path setting and some suppline action like become visible and etc..
*/
[Serializable]
public class Enemy : MonoBehaviour {
    /// <summary>
    /// Holds a current value and a pending nextState. SetState with a delay only stages nextState;
    /// UpdateState counts the delay down and then ApplyState copies it in. Both SetState overloads
    /// return false when the state is already current or pending, so callers can skip replaying an
    /// animation.
    /// </summary>
    private class State {
        public const byte FLY = 0;
        public const byte ATTACK = 1;

        byte value;
        byte nextState;
        public float delay;

        /// <summary>
        /// value and nextState start at 0, which equals FLY, so this SetState returns false and
        /// changes nothing; the state is FLY anyway.
        /// </summary>
        public State() { SetState(State.FLY); }

        public State(byte state) {
            value = state;
            nextState = state;
            delay = 0;
        }
        
        public bool IsState(byte state) {
            return value == state;
        }
        public bool SetState(byte state) {
            if (value == state || nextState == state) {
                return false;
            }

            value = state;
            nextState = state;
            return true;
        }
        /// <summary>
        /// value is left as it is here; CanAttack stays false until UpdateState has used up the
        /// delay and applied nextState.
        /// </summary>
        public bool SetState(byte state, float delay) {
            if (nextState == state || value == state) {
                return false;
            }

            nextState = state;
            this.delay = delay;
            return true;
        }
        public void ApplyState() {
            value = nextState;
        }
        /// <summary>
        /// Resets to FLY with no delay, dropping any attack still pending.
        /// </summary>
        public void Bring() {
            value = State.FLY;
            nextState = State.FLY;
            delay = 0;
        }
    }

	/// <summary>
	/// Chooses the explosion effect in SetDead. CargoShip also skips the stop rotation in Move and
	/// gets MoveCargoShip on limb loss.
	/// </summary>
	public enum EnemyType: int { Other, Weak, Normal, Elite, Boss, CargoShip };
    public EnemyType enemyType;
    /// <summary>
    /// Key passed to Data.GetLife when Life is rebuilt.
    /// </summary>
    public int lifeId;
    /// <summary>
    /// Selects GroundSpace over SkySpace in AtSapce, turns on off-screen culling in FixedUpdate,
    /// ignores player contact, and places the explosion at the box collider centre.
    /// </summary>
    public bool isGround;
    /// <summary>
    /// When set, Move returns at once, so no path is started and waitTime is never counted down.
    /// </summary>
    public bool noEngine;
    /// <summary>
    /// Supplies paths, speeds, waits and type; when null, Ready does nothing and no HP bar is
    /// drawn.
    /// </summary>
    public Team team = null;

    const int SHOW = 1, HIDE = 2;

    MovePath path = null;
    /// <summary>
    /// Index into team.paths of the path SetMove starts next; SetMove advances it unless that path
    /// loops.
    /// </summary>
    int pathId = 0;
    /// <summary>
    /// Set by Ready and cleared by Move, so each Ready call starts at most one path.
    /// </summary>
    bool ready;

    float waitTime = 0;         // 停止時間

    float hurtTime = 0;         // hurtする間隔
    /// <summary>
    /// Seconds the HP bar stays up: Hurt sets 3, DrawHpBar counts it down and stops drawing once it
    /// is negative.
    /// </summary>
    internal float showHpTime = 0;
    
    internal Life life;
    /// <summary>
    /// DropItem compares it with team.num - 1, so only the last-created member of a team can drop
    /// the item.
    /// </summary>
    internal int createIndex;           // Senario created index
    
    const float colTimeMax = .025f;
    /// <summary>
    /// Original colour per renderer, at the same index as renderers; only weak enemies fill it.
    /// </summary>
    Color[] lastColors = null;      
    /// <summary>
    /// -1 means the flash is over and colours are restored; a positive value is flash time left.
    /// </summary>
    float colTime = 0;              // コリジョン色変え時間
    
    bool visible;
    /// <summary>
    /// Number of child renderers currently in view; visible goes false only when it falls below 1.
    /// </summary>
    int visibleCount;
    
    List<WeaponBase> weapons = null;
    #region Limb
    /// <summary>
    /// Filled by AwakeBoss; LossLimb removes entries, so it only holds limbs still alive.
    /// </summary>
    List<Limb> limbs = null;
    #endregion

    State state = new State();
    
    Renderer[] renderers;
    [NonSerialized]
    public Action OnLimbsDead;
    public delegate void MoveToMiddleHandler();
    public  event MoveToMiddleHandler moveToMiddleHandler ;
    [NonSerialized]
    public Action OnMoveState, OnAttackState, OnHide;
    [NonSerialized]
    public Action<Limb> OnLossLimb;

    /// <summary>
    /// Yaw of 180°; Move turns toward it at 540°/s, so a full half turn takes about a third of a
    /// second.
    /// </summary>
    public static Quaternion stopQua = Quaternion.AngleAxis(180f, Vector3.up);

    int isGUI = 1;
    [NonSerialized]
    public bool isMovingToMiddle = false;

    public static bool IsWeak(string tag) { return tag == "Enemy"; }
    public static bool IsElite(string tag) { return tag == "Elite"; }
    public static bool IsBoss(string tag) { return tag == "Boss"; }
    public static bool IsBossChain(string tag) { return tag == "BossChain"; }
    
    public bool IsVisible { get { return visible; } }

    /// <summary>
    /// Null-safe invoke, so delegates left unset by CarryEvent are simply skipped.
    /// </summary>
    public void OnEvent(Action action) {
        if (action != null) {
            action();
        }
    }
    public void OnEvent<T>(Action<T> action, T t) {
        if (action != null) {
            action(t);
        }
    }

    /// <summary>
    /// A renderer on the root is taken alone; otherwise every child renderer gets a Became listener
    /// and visibleCount counts those in view, so it only drops to zero after each of them has gone
    /// invisible.
    /// </summary>
    void Awake() {
        state = new State();

        if (renderer) {
            // With a renderer on this object, Unity sends OnBecameVisible/OnBecameInvisible to
            // this script directly, so no Became listener is added.
            renderers = new Renderer[1];
            renderers[0] = renderer;
        } else {
            renderers = gameObject.GetComponentsInChildren<Renderer>();
            visibleCount = 0;
            foreach (Renderer r in renderers) {
                SetRendererListener(r.gameObject);
            }
        }
        // Entries for renderers whose shader is not diffuse keep the default colour; UpdateColor
        // skips those renderers when restoring.
        if (IsWeak(tag) && CanChangeColor()) {
            lastColors = new Color[renderers.Length];
            for (int i = 0; i < renderers.Length; i++) {
                if (!ShaderManager.IsDiffuse(renderers[i].material.shader)) continue;

                lastColors[i] = renderers[i].material.color;
            }
        }
    }
    /// <summary>
    /// The Became component forwards its renderer's visibility changes to the counter here.
    /// </summary>
    void SetRendererListener(GameObject go) {
        if (go) {
            Became became = go.AddComponent<Became>();
            became.OnVisible += OnBecameVisible;
            became.OnInvisible += OnBecameInvisible;
        }
    }

    /// <summary>
    /// Wires delegates once team, tag and limbs are known, so Bring calls it after InitLife. Team
    /// members hook CheckActiveEnemy on hide, cargo ships hook the model slide, bosses get a
    /// sinking sequence, and a "Body" child gets tilt tweens. The early return leaves OnMoveState
    /// and OnAttackState untouched when there is no Body.
    /// </summary>
    void CarryEvent() {
        if (team != null) { 
            if (!EnemyRunner.IsThroughAll)
                OnHide += CheckActiveEnemy;
            if (enemyType == EnemyType.CargoShip) {
                OnLossLimb += MoveCargoShip;
            }
        }
        if (IsBoss(tag)) {
			// Sinks the boss 15 units over 5 s while rocking it ±20° in a 2 s ping-pong, stops its
			// path tween and turns off player attacks.
			OnLimbsDead = delegate {

                TweenPosition moveBoss = gameObject.AddComponent<TweenPosition>();
                moveBoss.from = transform.position;
                moveBoss.to = transform.position -Vector3.up *15;
                moveBoss.duration = 5;

                TweenRotation tr = gameObject.AddComponent<TweenRotation>();
                tr.from = new Vector3(-20, 185, 10) ;
                tr.to = new Vector3(20, 175, -10);
                tr.duration = 2;
                tr.style = UITweener.Style.PingPong;
                tr.animationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
                
                Destroy(GetComponent<iTween>());

                Player.CanAttack = false;
                Player.IsAttack = false;

            };

            #region 
            // For team type 30, limbs active from phase 1 spin only while enabled; on disable the
            // spin stops and the limb is snapped back to zero rotation.
            if (team.type == 30)
            {
                foreach (Limb limb in limbs)
                {
                    if (limb.activePhase != 1) continue;
                    limb.enableHanlder += delegate
                    {
                        Rotate rotate =limb.GetComponent<Rotate>() ;
                        rotate.enabled = true;
                    };
                    limb.disableHandler += delegate
                    {
                        Rotate rotate = limb.GetComponent<Rotate>();
                        rotate.enabled = false;
                        limb.transform.localEulerAngles = Vector3.zero;
                    };
                }
            }
            #endregion
        }

        Transform body = transform.FindChild ("Body");
        if (!body) {
            return;
        }

        OnMoveState = delegate {
            TweenRotation tr = Tools.AddComponent<TweenRotation>(body.gameObject);
            tr.from = Vector3.forward * -30;
            tr.to = Vector3.forward * 30;
            tr.duration = 2;
            tr.style = UITweener.Style.Loop;
            // The curve starts at 0.5, so the 2 s loop begins at 0°, reaches -30° a quarter in and
            // +30° three quarters in, then returns to 0°, with no jump at the wrap.
            tr.animationCurve = new AnimationCurve(new Keyframe(0, .5f), new Keyframe(.25f, 0), new Keyframe(.75f, 1), new Keyframe(1, .5f));
            tr.ResetToBeginning();
        };
        OnAttackState = delegate {
            TweenRotation tr = Tools.AddComponent<TweenRotation>(body.gameObject);
            tr.from = body.localEulerAngles;
            // Picks whichever upright angle is nearer so the body turns the short way: at z = 350
            // it tweens to 360 (10°) rather than back to 0 (350°).
            tr.to = body.localEulerAngles.z < 180 ? Vector3.zero : Vector3.forward * 360;
            tr.duration = 1;
            tr.style = UITweener.Style.Once;
            tr.animationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            tr.ResetToBeginning();

            
        };
    }

    /// <summary>
    /// Life is rebuilt on every enable, so a pooled weak enemy that is reactivated comes back at
    /// full hp. Enemy bullets start out attacking; everything else resets to FLY and rewinds its
    /// "bring" animation.
    /// </summary>
    void OnEnable() {
        showHpTime = 0;

        if (tag == "EnemyBullet") {
            state.SetState(State.ATTACK);
        } else {
            state.Bring();
            GameAnimation.Rewind(animation, "bring", anmtSpeed);
        }
        InitLife();
    }
    /// <summary>
    /// OnDestroy also routes here. CheckActiveEnemy sets OnHide to null on its first run, so a
    /// second call finds nothing to invoke.
    /// </summary>
    void OnDisable() {
        print("OnDisable name = " + name + ", OnHide = " + OnHide);
        OnEvent(OnHide);
    }
    void OnBecameVisible() {
        visibleCount++;
        visible = true;
    }
    void OnBecameInvisible() {
        visibleCount--;
        if (visibleCount < 1) {
            visible = false;
        }
    }
    void OnDestroy() { OnDisable(); }

    void Start() {
        // Team type 15 starts with its collider on; SetAttack and SetFlyState then toggle it with
        // the state.
        if (Is15()) {
            collider.enabled = true;
        }
    }

    /// <summary>
    /// Passes a watcher from enemy to enemy. It unsubscribes itself, then subscribes the next
    /// active non-limb enemy that has no OnHide handler. When the last one hides, no enemy is left
    /// and Through is set to All.
    /// </summary>
    void CheckActiveEnemy() {
        OnHide = null;
        GameObject go = MainScript.GetActiveEnemyButLimb(true);
        if (go) {
            Enemy enemy = go.GetComponent<Enemy>();
            if (enemy && enemy.OnHide == null) {
                enemy.OnHide += CheckActiveEnemy;
            }
        } else {
            EnemyRunner.Through = EnemyRunner.ThroughType.All;
        }
    }
    /// <summary>
    /// InitLife must come before CarryEvent, because the type-30 block walks limbs, which AwakeBoss
    /// fills. Ready then sets the first wait for path 0.
    /// </summary>
    internal void Bring() {
        InitLife();
        state = new State();
        pathId = 0;
        Ready();
        CarryEvent();
    }
    private void InitLife() {
        if (IsWeak(tag)) {
            // Weak enemies get a Life built with the current game rank; any other tag goes through
            // AwakeBoss.
            life = new Life(Data.GetLife(lifeId), MainScript.gameRank);
        } else {
            AwakeBoss ();
        }
    }
    /// <summary>
    /// Life.phaseMax is the limb count. Only weapons with '|' in their name are kept, e.g.
    /// "Gun|2|4" stays and "Gun" is removed. The i-- re-checks the element that shifted into the
    /// removed slot.
    /// </summary>
    void AwakeBoss() {
        if (IsWeak(tag)) {
            return;
        }

        limbs = Tools.GetComponentsInChildren<Limb>(transform);

        life = new Life(Data.GetLife(lifeId));
        life.phaseMax = limbs.Count;
        weapons = Tools.GetComponentsInChildren<WeaponBase>(transform);
        for (int i = 0; i < weapons.Count; i++) {
            string[] ss = weapons[i].name.Split('|');
            if (ss.Length <= 1) {
                weapons.Remove(weapons[i]);
                i--;
            }
        }
        EnabledLimbs();
        EnabledWeapons();
        InitLimbsLife();
    }

    /// <summary>
    /// The boss's maximum hp is the sum of its limbs' fresh hp; for limbs at 100 and 50, hpMax[0]
    /// becomes 150.
    /// </summary>
    void InitLimbsLife() {
        float hpMax = 0;
        foreach(Limb limb in limbs) {
            limb.InitLife();
            hpMax += limb.life.hp;
        }
        life.hpMax[0] = hpMax;
    }
    /// <summary>
    /// Recomputes boss hp and max from the limbs' current values; it does nothing before AwakeBoss
    /// has filled limbs.
    /// </summary>
    void StartBoss() {
        if (limbs == null)
            return;
        float hp = 0, mhp = 0;
        foreach (Limb limb in limbs) {
            hp += limb.life.hp;
            mhp += limb.life.GetHpMax();
        }
        life.hp = hp;
        life.hpMax[0] = mhp;
    }
    /// <summary>
    /// Slides the "Modle" child 6.2 units back over 2 s from where it is now, so each lost limb
    /// pushes it further. AddMissingComponent reuses an existing tween.
    /// </summary>
    void MoveCargoShip(Limb limb) {
        Transform modle = transform.FindChild("Modle");
        TweenPosition tp = NGUITools.AddMissingComponent<TweenPosition>(modle.gameObject);
        tp.from = modle.localPosition;
        tp.to = modle.localPosition + Vector3.back * 6.2f;
        tp.duration = 2;
        tp.ResetToBeginning();
        tp.enabled = true;
    }

    /// <summary>
    /// OnGUI runs in pairs, a layout call before each event; this counter, starting at 1, skips the
    /// layout call and draws on the event's, the repaint among them.
    /// </summary>
    void OnGUI() {
        // Trace: the counter starts at 1, the first call makes it 2, resets it to 0 and returns;
        // the next call makes it 1 and draws.
        if (++isGUI > 1) {
            isGUI = 0;
            return;
        }
        if (team == null) return;
        // Bars are drawn only for team types 10 to 29 and for 4, 45, 90, 91, 98 and 99.
        if (!((team.type >= 10 && team.type < 30) || (team.type == 45 || team.type == 4 || team.type == 90 || team.type == 91 || team.type == 98 || team.type == 99))) return;

        DrawHpBar();
    }

    /// <summary>
    /// Bosses show their limbs' summed hp against hpMax[0], which is set from the limb totals in
    /// InitLimbsLife.
    /// </summary>
    void DrawHpBar() {
        if (showHpTime < 0) return;

        showHpTime -= Time.deltaTime;
        Vector3 w2s = Camera.main.WorldToScreenPoint(transform.position);
        if (IsWeak(tag)) {
            UI.me.DrawEnemyHp(w2s.x, w2s.y, life.hp, life.HpMax);
        } else {
            UI.me.DrawEnemyHp(w2s.x, w2s.y, GetBossHpWithLimbs(), life.hpMax[0]);
            
        }
    }

    /// <summary>
    /// Nothing runs before a Life exists or after it is dead. The state is updated before Move, so
    /// a SetAttack started from this frame's path sees the current state.
    /// </summary>
    void FixedUpdate() {
		if (life == null || life.IsDead()) {
            Debug.Log("dead");
			return;
		}

        UpdateState();
        Move();
        UpdateColor();
        RunChangeTime();
        if (isGround) {
            CheckOutScreen();
        }
    }
    /// <summary>
    /// Inside FixedUpdate, Time.deltaTime is the fixed step. A pending attack only becomes current
    /// once the staged animation length has passed.
    /// </summary>
    void UpdateState() {
        if (state.delay > 0) {
            state.delay -= Time.deltaTime;
        } else {
            state.ApplyState();
        }
    }

    /// <summary>
    /// colTime starts at 0, so the first step restores the stored colours and goes idle. After
    /// ChangeColor it counts down 0.025 s and then restores them.
    /// </summary>
    void UpdateColor() {
        if (!IsWeak(tag) || !CanChangeColor())
            return;

        if (colTime == -1)
            return;
        
        if (colTime <= 0) {
            for (int i = 0; i < renderers.Length; i++) {
                Renderer r = renderers[i];
                if (!ShaderManager.IsDiffuse(r.material.shader)) continue;
                r.material.SetColor("_Color", lastColors[i]);
            }
            colTime = -1;    //一度カラー変更を止める
        } else {
            colTime -= Time.deltaTime;
        }
    }

    bool CanChangeColor() {
        return renderers != null && renderers.Length > 0;
    }

    /// <summary>
    /// Flash colour is original + half white + half red: (0.2, 0.2, 0.2, 1) becomes (1.2, 0.7, 0.7,
    /// 2).
    /// </summary>
    void ChangeColor() {
        if (lastColors == null)
            return;
        
        colTime = colTimeMax;
        for (int i = 0; i < renderers.Length; i++) {
            renderers[i].material.SetColor("_Color", lastColors[i] + .5f *Color.white + .5f * Color.red);
        }
    }

    /// <summary>
    /// While a wait is running, the enemy counts it down and turns toward stopQua (except cargo
    /// ships). Only after the wait runs out does a ready flag start the next path.
    /// </summary>
    void Move() {
        if (noEngine) return;
        
        if (waitTime > 0) {
            waitTime -= Time.deltaTime;
		    if (enemyType != EnemyType.CargoShip) {
			    transform.rotation = Quaternion.RotateTowards(transform.rotation, stopQua,Time.deltaTime * 540);
		    }
            return;
        }
        if (!ready) {
            return;
        }
        ready = false;
        SetMove();
    }

    /// <summary>
    /// Runs from Bring and as the iTween "oncomplete" message. Past the last path, a looping team
    /// restarts at 0 and any other team hides. When the path has a stop, the attack animation
    /// length from SetAttack is added to it: a 2 s wait with a 1.5 s attack clip gives 3.5 s.
    /// </summary>
    void Ready() {
        if (team == null)
            return;

        if (team.IsMoveEnd(pathId)) {
            if (team.isLoop) {
                pathId = 0;
                waitTime = team.paths[pathId].waitTime;
            } else {
                MoveEnd();
                return;
            }
        }
        ready = true;
        waitTime = team.GetWaitTime(pathId);
 
        if (waitTime > 0) {
            waitTime += SetAttack();
        }
    }
    /**
     * 移動をストップする
     */
    internal void Wait(float time) {
        waitTime += time;
    }

    /// <summary>
    /// A path needs at least two points to be tweened. A looping path leaves pathId unchanged, so
    /// the same path is replayed each time Ready fires.
    /// </summary>
    void SetMove() {
        path = team.paths[pathId];

        if (team.IsAttackPath(pathId)) {
            SetAttack();
        } else {
            SetFlyState();
        }

    

        if (path.point.Length > 1) {
            iTween.MoveTo(gameObject, iTween.Hash (
                "path", path.point, 
                "speed",  team.GetSpeed(pathId), 
                "easetype", path.GetITweenMoveType(),
                "oncomplete", "Ready",
                "orienttopath", team.isLookPath
            ));
        }
        if (!path.isLoop) {
            pathId++;
        }
        
    }
    /// <summary>
    /// Flies path 0 in a fixed 2 s after cancelling the current tween. Completion raises
    /// moveToMiddleHandler instead of Ready, so the normal path sequence does not resume from this
    /// flight.
    /// </summary>
    public void MoveToMiddle() {
        isMovingToMiddle = true;
        // A path waiting to start after a stop is cancelled too, or it would replace this flight.
        ready = false;
        path = team.paths[0];

        Destroy(GetComponent<iTween>());

        if (path.point.Length > 1) {
            iTween.MoveTo(gameObject, iTween.Hash (
                "path", path.point, 
                "time", 2f,
                "easetype", path.GetITweenMoveType(),
                "oncomplete", "OnMoveToMiddleEvent",
                "orienttopath", team.isLookPath
            ));
        }
    }

    void OnMoveToMiddleEvent() { 
        if (moveToMiddleHandler != null) {
            moveToMiddleHandler();
        }
    }
    
    void MoveEnd() {
        Hide();
    }

    /// <summary>
    /// Weak enemies are only deactivated (and their tween removed) so they can be pooled; every
    /// other tag is destroyed.
    /// </summary>
    void Hide() {
        if (IsWeak(tag)) {
            gameObject.SetActiveRecursively(false);
            Destroy(GetComponent<iTween>());
        } else {
            Destroy(gameObject);
        }
    }

    /**
     * 当たり判定
     * player bul
     */
    internal void Hurt(float atk) {
        showHpTime = 3;
        ChangeColor();
        ChangeHp(-atk);
    }
    /// <summary>
    /// Throttle: during the cooldown each call only subtracts one step's delta. hurtTime starts at
    /// 0, so the first call only counts down; the first call after it goes negative applies damage
    /// and restarts the cooldown at offset.
    /// </summary>
    void Hurt(int atk, float offset) {
        if (hurtTime >= 0) {
            hurtTime -= Time.deltaTime;
            return;
        }
        hurtTime = offset;
        Hurt(atk);
    }

    /// <summary>
    /// Applies the same damage to every active enemy two levels under enemyFather, weak ones
    /// directly and others through their first enabled limb. Each boss under bossFather takes it
    /// through its first enabled limb.
    /// </summary>
    public static void HurtEnemy(Transform enemyFather, Transform bossFather, float hurtValue) {
        Enemy enemy;
        Limb limb;

        foreach (Transform group in enemyFather) {
            foreach (Transform child in group) {
                if (!child.gameObject.active) continue;

                enemy = child.GetComponent<Enemy>();

                if (IsWeak(enemy.tag)) {
                    enemy.Hurt(hurtValue);
                } else {
                    limb = enemy.GetEnabledLimbScript();
                    if (limb) {
                        limb.Hurt(hurtValue);
                    }
                }
            }
        }
        foreach (Transform boss in bossFather) {
            enemy = boss.GetComponent<Enemy>();

            if (!enemy) continue;

            limb = enemy.GetEnabledLimbScript();
            if (!limb) {
                continue;
            }
            limb.Hurt(hurtValue);                
        }
    }

    /// <summary>
    /// Removes all remaining hp, so ChangeHp decides between the next phase and death.
    /// </summary>
    void Coll() {
        ChangeHp(-life.hp);
    }

    /// <summary>
    /// When Life.ChangeHp reports true, the next phase starts if one remains; otherwise the enemy
    /// dies.
    /// </summary>
    void ChangeHp(float num) {
        if (life.ChangeHp(num)) {
            if (life.CanChangePhase(1)) {
                ChangePhase();
            } else {
                SetDead();
            }
        }
    }

    /// <summary>
    /// Swaps the fire effect named after the phase, e.g. "Tank_Fire_1" for "Tank_Fire_2". Elites
    /// pause 0.5 s and others 3 s before the phase animation and 5 s before limbs return. Enemy
    /// bullets are cleared.
    /// </summary>
    void ChangePhase() {
        MainScript.effects.DestoryMember(name + "_Fire_" + life.phase, transform);
        life.ChangePhase(1, false);
        if (IsElite(tag)) {
            SetChangeTime(.5f, .5f);
        } else {
            SetChangeTime(3, 5);
        }
        Enemy.ClearBullet();

        MainScript.effects.AddMember(name + "_Fire_" + life.phase, transform, transform.position, transform.rotation);
    }
    /// <summary>
    /// Disables every limb, so nothing takes damage until RunChangeTime re-enables them for the new
    /// phase. In a boss war the map speeds up, and challenge mode also clears foreground decks.
    /// </summary>
    internal void SetChangeTime(float anmtTime, float time) {
        this.anmtTime = anmtTime;
        changeTime = time;

        if (MainScript.me.isBossWar && Map.me) {
			if (Game.IsChallengeMode) {
				Map.me.SetFastMove(-1, 1, 10);
                Map.me.DestroyOther(MainScript.gameRank, Map.DeckTypes.Foreground);
			}else {
        		Map.me.SetFastMove(anmtTime, 1, 10);
			}
        }
        EnabledLimbs(false);
    }

    /// <summary>
    /// -1 means the phase animation has already been started.
    /// </summary>
    float anmtTime = 0;   // アニメーション時間
    /// <summary>
    /// -1 means no phase change is running.
    /// </summary>
    float changeTime = 0; // 次第相時間
    public float anmtSpeed = 1;
    /// <summary>
    /// Trace with (3, 5): after 3 s the "phase" animation plays and "stay"+phase is queued if it
    /// exists. After 5 s limbs and weapons are enabled for the new phase and the timer goes idle,
    /// and a BossChain advances the challenge. The initial zeros do nothing.
    /// </summary>
    void RunChangeTime() {
        if (changeTime == -1)
            return;

        if (anmtTime > 0) {
            anmtTime -= Time.deltaTime;
        }

        if (anmtTime < 0 && anmtTime != -1) {
            anmtTime = -1;
            GameAnimation.Play(animation, "phase", life.phase, anmtSpeed);
            if (animation && animation["stay" + life.phase] != null) {
                animation.PlayQueued("stay" + life.phase);
            }
        }
        if (IsChangePhase()) {
            changeTime -= Time.deltaTime;
        } else {
            if (changeTime < 0) {
                EnabledLimbs();
                EnabledWeapons();
                changeTime = -1;
                if (IsBossChain(tag)) {
                    ChallengeEngine.me.ChallengePhase++;
                    ChallengeEngine.Continue();
                }
            }
        }
    }

    internal bool IsChangePhase() {
        return changeTime > 0;
    }
    /// <summary>
    /// The active check keeps a second hit from dying again. Explosions from a Bullet component
    /// drop nothing and add no kill. Otherwise Boss uses effect 4, Normal uses 7 and the rest use
    /// 3.
    /// </summary>
    void SetDead() {
        if (!gameObject.active) {
            return;
        }
        Hide();
        MainScript.Combo++;
        Player.timeCombo = 0;
        MainScript.ComboPower += 5;
        if (IsBossChain(tag) && EnemyRunner.HasRunner) {
            {   // Change Boss UI
                UI.me.InitChangeBoss();
                MainScript.me.CheckBossWar();
                ChallengeEngine.me.BossIndex++;
                MainScript.me.boss.Remove(this);
            }
        } else {
            byte bombType;
            Vector3 position;
            
            if (isGround) {
                BoxCollider collider = GetComponent<BoxCollider>();
                position = collider ? transform.TransformPoint (collider.center) : transform.position;
            } else {
                position = transform.position + Vector3.up;
            }

            if (GetComponent<Bullet>()) {
                bombType = 6;
            } else {
                switch (enemyType) {
                    case EnemyType.Boss:
                        bombType = 4;
                        break;
                    case EnemyType.Normal:
                        bombType = 7;
                        break;
                    default:
                        bombType = 3;
                        break;
                }
				this.DropGold();

                DropItem();
                MainScript.ThisRank.KillCount++;
            }
            if (IsBoss(tag)) {
                MainScript.me.CheckBossWar();
                MainScript.me.boss.Remove(this);
            }

            Sound.PlaySound(Sound.BOMB);
            MainScript.effects.AddMember(bombType, "BombFather", position, transform.rotation);
        }
    }

    /// <summary>
    /// Drops at most one health item per team: only from the last-created member while
    /// team.dropItem is 0, which is then set to -1. It lands at the enemy's x/z at the player's
    /// default height.
    /// </summary>
    private void DropItem() {
        if (team == null || !team.IsDrop()) return;
        
        if (createIndex != team.num - 1) return;

        if (team.dropItem != 0) return;

        Item.AddItem(Item.HEALTH, new Vector3(transform.position.x, Player.defaultPosition.y, transform.position.z));

        team.dropItem = -1;
    }
    /// <summary>
    /// Drops at height 20 whatever the enemy's height: (5, 3, 10) becomes (5, 20, 10).
    /// </summary>
    public void DropGold ()
    {
		Item.DropGold(life.gold, 1, transform.position + Vector3.up *(20 - transform.position.y));
    }

    static void DropGold(int num, Vector3 position) {
        Item.DropGold(num, 1, position);
    }

    public bool IsStage() {
        return UI.IsWarning();
    }

    /**
     * for Hit bullet
     * Passive hurt
     */
    void OnTriggerEnter(Collider other) {
        if (!AtSapce(0)) {
            return;
        }
        if (Player.IsPlayerBullet(other.tag)) {
            try {
                BulletBase bul = other.GetComponent<BulletBase>();
                
                
                Hurt(bul.atk == 0 ? Player.Instance.GetAtk(other.name) : bul.atk);
            } catch (Exception) {
                Debug.Log("tag name = " + other.name + ", time = " + Time.time);
                throw;
            }
            return;
        } else if (other.tag == "Player" && IsWeak(tag)) {
            if (isGround)
                return;
            
            Coll();
            return;
        }
    }
    float hurtDelay = 0;
    /// <summary>
    /// One shared delay limits damage to one hit per 0.08 s across all overlapping colliders; the
    /// call that resets it uses up the window even when the collider is not a player bullet.
    /// </summary>
    void OnTriggerStay(Collider other) {
        if (hurtDelay > 0) {
            hurtDelay -= Time.deltaTime;
            return;
        }
        hurtDelay = .08f;
        
        if (!AtSapce(0)) {
            return;
        }
        if (Player.IsPlayerBullet(other.tag)) {
            BulletBase bul = other.GetComponent<BulletBase>();
            Hurt(bul.atk == 0 ? Player.Instance.GetAtk(other.name) : bul.atk);
        }
    }

    /// <summary>
    /// Checks the ground or sky area; CheckOutScreen passes 40 for offsetZ and the triggers pass 0.
    /// </summary>
    public bool AtSapce(float offsetZ) {
        if (isGround) {
            return FlatSpace.GroundSpace.Contains(transform.position, MainScript.translateMaxX, offsetZ);
        } else {
            return  FlatSpace.SkySpace.Contains(transform.position, MainScript.translateMaxX, offsetZ);
        }
    }

    /// <summary>
    /// Returns the first limb in list order whose script and collider are both enabled;
    /// GetEnabledLimbScript only checks the script.
    /// </summary>
    internal GameObject GetEnabledLimb() {
        if (limbs == null) return null;		// for boss death performance
        
        foreach (Limb limb in limbs) {
            if (limb && limb.enabled && limb.collider && limb.collider.enabled)
                return limb.gameObject;
        }
        return null;
    }

    internal Limb GetEnabledLimbScript() {
        if (limbs == null) return null;

        foreach (Limb limb in limbs) {
            if (limb.enabled)
                return limb;
        }
        return null;
    }

    /// <summary>
    /// A lost limb either starts the next phase or forces death by setting the phase past the last
    /// one. anger rises by 1 per loss: 1, 2, 3.
    /// </summary>
    internal void LossLimb(Limb limb) {
        if (life.CanChangePhase(1)) {
            ChangePhase();
        } else {
            life.hp = 0;
            life.phase = life.hpMax.Length;
            SetDead();
        }
        OnEvent(OnLossLimb, limb);
        limbs.Remove(limb);

        anger += angerOffset;
    }

    internal float anger = 1;
    float angerOffset = 1f;

    /// <summary>
    /// Each limb is enabled for phases from activePhase up to, but not including, destoryPhase,
    /// where 0 or -1 means no end.
    /// </summary>
    void EnabledLimbs() {
        foreach (Limb limb in limbs) {
            limb.SetEnable(IsEnabledComponent(life.phase, limb.activePhase, limb.destoryPhase));
        }
    }
    void EnabledLimbs(bool isEnable) {
        foreach (Limb limb in limbs) {
            limb.SetEnable(isEnable);
        }
    }
    void EnabledWeapons() {
        foreach (WeaponBase w in weapons) {
            if (!w) continue;
            w.enabled = IsEnabledComponent(life.phase, w.name);
        }
    }
	/// <summary>
	/// Searches the children again, so it also reaches weapons that AwakeBoss dropped from the
	/// list.
	/// </summary>
	public void DisableAllWeapons()
	{
        Weapon[] ws = GetComponentsInChildren<Weapon>();
		foreach (Weapon w in ws) {
			if (!w)	continue;
			w.enabled = false;
		}

        WeaponManager[] wms = GetComponentsInChildren<WeaponManager>();
        foreach (WeaponManager wm in wms)
        {
            if (!wm) continue;
            wm.enabled = false;
        }
	}

	public void EnabledWeapons(bool enabled)
	{
		foreach (WeaponBase w in weapons) {
			if (!w)	continue;
			w.enabled = enabled;
		}
	}
    /// <summary>
    /// Name format "x|show|hide": "Cannon|2|4" is enabled in phases 2 and 3, "Cannon|2" from phase
    /// 2 on, and a name without '|' always. A non-numeric part makes Convert.ToInt32 throw.
    /// </summary>
    bool IsEnabledComponent(int phase, string name) {
        string[] ss = name.Split('|');
        if (ss.Length <= 1)
            return true;

        int showPhase = Convert.ToInt32(ss[1]);
        int hidePhase = ss.Length > 2 ? Convert.ToInt32(ss[2]) : -1;

        return IsEnabledComponent(phase, showPhase, hidePhase);
    }
    bool IsEnabledComponent(int phase, int showPhase, int hidePhase) {
        return (phase >= showPhase && (hidePhase == -1 || hidePhase == 0 || phase < hidePhase));
    }

    internal float GetBossHpWithLimbs() {
        float hp = 0;
        foreach(Limb limb in limbs) {
            hp += limb.life.hp;
        }
        return hp;
    }
    internal float GetBossHpMaxWithLimbs() {
        float hp = 0;
        foreach(Limb limb in limbs) {
            hp += limb.life.hpMax[0];
        }
        return hp;
    }

    // プレハブから弾を出す
    public static GameObject AddBullet(Transform bulletBranch, string bulletType, float bulletAtk, Vector3 position, Quaternion rotation) {
        // Without a branch transform, the bullet is pooled under the branch named "Bullet>" plus
        // its type.
        GameObject bullet;
		if (bulletBranch)
        	bullet = MainScript.enemyBullets.AddMember(bulletType, bulletBranch, position, rotation);
		else 
			bullet = MainScript.enemyBullets.AddMember(bulletType, "Bullet>" + bulletType, position, rotation);
        
        Bullet bul = bullet.GetComponent<Bullet>();
        if (bul) {
            bul.SetAtk(bulletAtk);
        }
        return bullet;
    }

    internal static void HideBullet() {
        MainScript.enemyBullets.HideBranchs();
    }

    /// <summary>
    /// Turns active enemy bullets into gold coins. The budget of 30 is only checked between
    /// branches, so a branch may run past it: 25 then 10 bullets convert all 35 and stop before the
    /// third branch.
    /// </summary>
    internal static void HideBullet2Gold() {
        int num = 30;
        foreach(Transform branch in MainScript.enemyBullets.branchs.Values) {
            if (num < 0) return;
            if (!branch) return;
            for(int i = 0; i < branch.childCount; i++) {
                Transform member = branch.GetChild(i);
                if (!member.gameObject.active) continue;
                
                member.gameObject.SetActiveRecursively(false);
                DropGold(1, member.position);
                num--;
            }
        }
    }

    internal static void ClearBullet() {
        MainScript.enemyBullets.DestoryBranchs(false);
    }

    public static void DestoryAllBullet() {
        MainScript.enemyBullets.DestoryBranchs(true);
    }

    void CheckOutScreen() {
        // Ground enemies are deactivated once outside the area widened by 40.
        if (!AtSapce(40)) {
            gameObject.SetActiveRecursively(false);
        }
    }

    #region State
    public bool CanAttack() {
        return state.IsState(State.ATTACK);
    }
 
    /// <summary>
    /// Returns the attack clip length when this call switches to attack, so Ready can add it to the
    /// wait, and 0 when attack is already current or pending.
    /// </summary>
    float SetAttack() {
        if (Is15()) {
            MainScript.effects.AddMember("WarterSpray", "WarterSpray", transform.position);
            collider.enabled = true;
        }
        OnEvent(OnAttackState);
        return PlayAnimationBeforeState(State.ATTACK, "attack");
    }
    /// <summary>
    /// Switches to FLY at once and rewinds the "attack" clip only if the state changed.
    /// </summary>
    void SetFlyState() {
        if (Is15()) {
            collider.enabled = false;
        }
        OnEvent(OnMoveState);
        RewindAnimation (State.FLY, "attack");
    }
    void RewindAnimation(byte stateValue, string anmName) {
        if (state.SetState(stateValue)) {
            GameAnimation.Rewind(animation, anmName, anmtSpeed);
        }
    }
    void PlayAnimation(byte stateValue, string anmName) {
        if (state.SetState(stateValue)) {
            GameAnimation.Play(animation, anmName, anmtSpeed);
        }
    }
    /// <summary>
    /// The clip starts now but the state flips only after its length: with a 1.2 s attack clip,
    /// CanAttack stays false for 1.2 s.
    /// </summary>
    float PlayAnimationBeforeState(byte stateValue, string anmName) {
        float delay = 0;
        if (animation) {
            AnimationState anmState = animation[anmName];
            if (anmState != null) {
                delay = anmState.length;
            }
        }

        if (state.SetState(stateValue, delay)) {
            GameAnimation.Play(animation, anmName, anmtSpeed);
            return delay;
        }
        return 0;
    }
    #endregion

    bool Is15() {
        if (team == null)
            return false;

        return team.type == 15;
    }
}

public class EnemyGroup {
}
