/*
 * Holds the hit points of one part of an enemy and turns hits into deaths. Bullet triggers and
 * direct callers both go through Hurt, which charges the part's own Life. When ChangeHp reports
 * true, Hurt chooses between the delayed boss explosion of SetBomb and RunBomb, the move-to-middle
 * sequence of a boss chain, or an immediate SetDead. The part fires enable, disable, destroy and
 * death events that LimbBinder subscribes to, and OnHurt, which LimbShip uses, reports every
 * accepted hit. InitLife has to run before Hurt, which reads life directly.
 */
using System;
using UnityEngine;


/// <summary>
/// Limb
/// 单独处理每个组合的生命值
/// </summary>
public class Limb : MonoBehaviour
{
	
	public int lifeId = 0;							// 读取数据类需要用到
	public int activePhase;
	public float limitTime;							// 相位超时，强制进入下一相位
	
	internal Life life;
	internal int destoryPhase;
	
	private bool visible = false;
	private float bombDelay = 0;
	/// <summary>
	/// -1 marks that no boss explosion is running; SetBomb and RunBomb both test for it.
	/// </summary>
	private float bombTime = -1;
	private Enemy enemy;
	private AnimationAction[] animationActions;
	
	public delegate void DeathHanlder();
	public event DeathHanlder deathHanlder;
	
	public delegate void EnableHanlder();
	public event EnableHanlder enableHanlder;
	
	public delegate void DisableHandler();
	public event DisableHandler disableHandler;
	
	public delegate void DestoryHanlder(Limb limb);
	public event DestoryHanlder destoryHanlder;

	// 程序内部使用的钩子
	public System.Action<float> OnHurt;

	public bool IsVisible
	{
		get { return visible; }
	}

	/// <summary>
	/// Invokes the action with t only when something is subscribed; Hurt uses it for OnHurt.
	/// </summary>
	public void OnEvent<T>(System.Action<T> action, T t)
	{
		if (action != null)
		{
			action(t);
		}
	}

	public Enemy GetEnemy()
	{
		return enemy;
	}
	
	internal void InitLife()
	{
		// Builds the Life from the data record for lifeId and the current game rank.
		life = new Life(Data.GetLife(lifeId), MainScript.gameRank);
	}

	void OnEnable()
	{
		animationActions = GetComponentsInChildren<AnimationAction>();
		OnEnableEvent();
	}

	void OnDisable()
	{
		OnDisableEvent();
	}
	
	void OnBecameVisible()
	{
		visible = true;
	}
	
	void OnBecameInvisible()
	{
		visible = false;
	}
	
	void Start()
	{
		// Until this runs, enemy is null and Hurt ignores hits.
		enemy = Tools.GetComponentInFathers<Enemy>(transform);
	}

	void FixedUpdate()
	{
		RunBomb();
	}


	// 允许 / 禁止接受伤害（逻辑已转到显示对象）
	public void SetEnable(bool isEnable)
	{
		bool wasEnabled = enabled;
		enabled = isEnable;
		
		if (collider)
		{
			collider.enabled = isEnable;
		}
		
		if (isEnable)
		{
			if (Game.IsChallengeMode)
			{
				// In challenge mode, each newly enabled part restarts the challenge clock at its
				// own limitTime.
				ChallengeEngine.me.ChallengeClock = limitTime;
				ChallengeEngine.me.SetChallengeTime(limitTime);
			}
		}
		else if (! wasEnabled)
		{
			// Clearing enabled makes Unity call OnDisable, which fires the disable event; a limb
			// already disabled gets no OnDisable, so the event is fired directly.
			OnDisable();
		}
		
		if (animationActions == null)
			return;
		
		foreach (AnimationAction act in animationActions)
		{
			act.enabled = isEnable;
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		// Stage enemies take no bullet damage here.
		if (enemy && enemy.IsStage())
		{
			return;
		}

		Bullet bullet = other.GetComponent<Bullet>();
		if (! bullet)
		{
			return;
		}

		// 容灾处理，稳一稳
		Hurt(bullet.atk == 0? Player.Instance.GetAtk(other.name) : bullet.atk);
	}
	
	internal void Hurt(float num)
	{
		// 如果武器范围内有受击对象死了，打剩下的可能会发生 NRE。
		// Run 到这是 life.null， id == 0 ，而且BossChain.phase 既不等于 lifePhaes.count-1 ，也不等于activePhase
		// 无法重现，不好查，就加了判断确保不空

		// 激活的相位才可受击
		if (! enabled)
		{
			return;
		}

		if (! enemy)
		{
			return;
		}

		// 只要集中hurt，那针对hurt的处理只用放在一个地方
		this.OnEvent(OnHurt, num);
		
		// 血用完了则进入下一相，如果已经是最后一相则消灭BOSS
		if (life.ChangeHp(-num))
		{
			// CanChangePhase(1) false means the enemy has no phase left, so this part's depletion
			// ends the enemy.
			if (! enemy.life.CanChangePhase(1))
			{
				if (Enemy.IsBoss(enemy.tag))
				{
					SetBomb();
				}
				else if (Enemy.IsBossChain(enemy.tag))
				{
					// 未移动到中心点时，攻击有效
					if (! enemy.isMovingToMiddle)
					{
						// For a boss chain, the part vanishes and drops gold now, but its LossLimb
						// and destroy wait for OnMoveToMiddle once the enemy reaches the middle.
						ChallengeEngine.Pause();
						
						OnBindDestoryEvent();
						SetDeadBeforeMoveToMiddle();
						enemy.MoveToMiddle();
						
						enemy.moveToMiddleHandler += OnMoveToMiddle;
					}
				}
				else
				{
					SetDead(false, false);
				}
			}
			else
			{
				OnBindDestoryEvent();
				// With phases left the part dies at once; bosses and boss chains pass true, so
				// SetDead adds the shock wave and gold.
				SetDead((Enemy.IsBoss(enemy.tag) || Enemy.IsBossChain(enemy.tag)), false);
			}
			
			if (Enemy.IsBossChain(enemy.tag))
			{
				ChallengeEngine.Pause();
				
				Enemy.HideBullet();
				
				UI.me.InitChallengePhaseInfo();
			}
		}

		// BOSS显示头顶血条
		if (! Enemy.IsBoss(enemy.tag))
		{
			// Non-boss enemies show their overhead bar for 3 seconds after every hit, including
			// hits that do not deplete the part.
			enemy.showHpTime = 3.0f;
		}
	}
	
	private void DropGold(int num)
	{
		if (Game.IsChallengeMode)
		{
			int rewardBase = ChallengeEngine.me.GetRewardBase(ChallengeEngine.me.ChallengePhase);
			int rewardScore = ChallengeEngine.me.GetRewardScore(ChallengeEngine.me.ChallengeClock);
			// Worked example: rewardBase=1000, rewardScore=200, phase 2 gives rewardGold 2400.
			// GoldCount then rises by 1200+1000-500 = 1700.
			int rewardGold = (rewardBase + rewardScore) * ChallengeEngine.me.ChallengePhase;
			MainScript.ThisRank.GoldCount += rewardGold/2 + rewardBase - 500;
		}
		
		// The drop point starts at the box collider's centre in world space, or else at the part's
		// x and z with the enemy's height.
		Vector3 point;
		BoxCollider bCollider = GetComponent<BoxCollider>();
		if (bCollider)
		{
			point = bCollider.transform.TransformPoint(bCollider.center);
		}
		else
		{
			point = new Vector3(transform.position.x, enemy.transform.position.y, transform.position.z);
		}
		
		// Adding (20 - point.y) upward puts the drop at height exactly 20; a point at y 3 moves up
		// by 17.
		Item.DropGold(num, 1, point + (20 - point.y) * Vector3.up);
	}

	// 触发死亡事件
	private void OnDeathEvent()
	{
		// 通知敌机
		if (deathHanlder != null)
		{
			this.deathHanlder();
		}
	}
	
	#region ----------移动到中心点接口（仅boss用）----------
	
	private void OnMoveToMiddle()
	{
		SetDeadAfterMoveToMiddle();
	}

	#endregion
	
	// ------- Dead & Bomb -------

	public void SetDead(bool isBoss, bool lastLimb)
	{
		SetDead(isBoss, lastLimb, Sound.BOMB);
	}

	public void SetDead(bool isBoss, bool lastLimb, byte bombType)
	{
		if (ChallengeEngine.me)
		{
			// The challenge time used is the whole ChallengeTime when the clock is NaN, otherwise
			// the elapsed part; a time of 30 with a clock of 12 adds 18.
			ChallengeEngine.me.ConsumeTime += float.IsNaN(ChallengeEngine.me.ChallengeClock)?
				ChallengeEngine.me.ChallengeTime :
				ChallengeEngine.me.ChallengeTime - ChallengeEngine.me.ChallengeClock;
		}

		enemy.LossLimb(this);
		
		Sound.PlaySound(bombType);
		MainScript.effects.AddMember(Effecter.BOMB, "Bomb", transform.position + Vector3.up * 3, Quaternion.identity);
		
		if (isBoss)
		{
			MainScript.effects.AddMember(10, "ShockWave", transform.position + Vector3.up * 3, Quaternion.identity);
			// The last part of a boss drops 20 gold, and any other boss part drops 10.
			DropGold(lastLimb? 20 : 10);
		}
		
		// Unity destroys the object after the current frame, so the death event below still runs
		// on a live component.
		Destroy(gameObject);
		
		OnDeathEvent();
	}
	
	public void SetDeadBeforeMoveToMiddle()
	{
		Sound.PlaySound(Sound.BOMB);
		MainScript.effects.AddMember(Effecter.BOMB, "Bomb", transform.position + Vector3.up * 3, Quaternion.identity);
		DropGold(10);
		
		// Hiding the renderers leaves the part alive, so SetDeadAfterMoveToMiddle can finish it
		// later.
		Renderer[] rs = GetComponentsInChildren<Renderer>();
		foreach (Renderer rdr in rs)
		{
			rdr.enabled = false;
		}
	}
	
	public void SetDeadAfterMoveToMiddle()
	{
		enemy.LossLimb(this);
		Destroy(gameObject);
		
		OnDeathEvent();
	}
	
	// Destory Boss
	public void SetBomb()
	{
		// A running explosion is not restarted by a second call.
		if (bombTime > -1)
			return;
		
		// Five seconds of explosions, with one burst about every 0.8 seconds.
		bombTime = 5;
		bombDelay = 0.8f;
		Enemy.HideBullet2Gold();
		
		enemy.DisableAllWeapons();
		
		Destroy(enemy.GetComponent<iTween>());
		enemy.OnLimbsDead();
	}
	
	public void RunBomb()
	{
		if (bombTime == -1)
			return;
		
		if (bombTime > 0)
		{
			bombTime -= Time.deltaTime;
		}
		else
		{
			bombTime = -1;
			MainScript.effects.AddMember(Effecter.BOMB, "Bomb", transform.position + Vector3.up * 3, Quaternion.identity);
			// The callback handed to UI.SetBossFlash kills the part with the boss sound and lets
			// the player attack again only if waves remain.
			UI.SetBossFlash(() =>
			                {
				SetDead(true, true, Sound.BOMB_BOSS);
				
				if (EnemyRunner.HasRunner)
				{
					Player.CanAttack = true;
				}
			});
		}
		
		// A burst fires when the countdown lands within one step of a multiple of bombDelay. With
		// steps of 0.02, a bombTime of 4.01 gives 4.01 % 0.8 = 0.01 and fires. The final tick,
		// where bombTime is set to -1, gives -0.2 and fires as well.
		if (bombTime % bombDelay < Time.deltaTime)
		{
			Sound.PlaySound(Sound.BOMB);
			Vector3 v3 = Vector3.up * 3 + GMath.RandomVector3(4, 0, 5) + Vector3.back*2;
			MainScript.effects.AddMember(Effecter.BOMB, "Bomb", transform.position + v3, Quaternion.identity);
		}
	}

	// ------- Event -------

	private void OnEnableEvent()
	{
		if (enableHanlder != null)
		{
			enableHanlder();
		}
	}

	private void OnDisableEvent()
	{
		if (disableHandler != null)
		{
			disableHandler();
		}
	}

	// 为销毁事件绑定相位
	private void OnBindDestoryEvent()
	{
		if (destoryHanlder != null)
		{
			// Passes this part to each subscriber, such as LimbBinder, which destroys its bound
			// objects.
			destoryHanlder(this);
		}
	}

}
