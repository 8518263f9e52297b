/*
 * Describes one wave: its paths, start time, spacing and member count, plus the category used by
 * EnemyRunner's gate. createIndex counts the members created so far; IsTimeToNext and
 * IsCreateFinished read it, and it is set through CreateIndex. Static tables mark the wave numbers
 * that drop an upgrader or a health capsule.
 */
using UnityEngine;

public class Team
{

    public int id;
    public MovePath[] paths;            // 轨迹
    public int[] atkPaths;              // 该波出现在攻击区的轨迹
    public float space;                 // 间隔
    public bool isLoop;                 // 循环
    public bool isLookPath;

    public bool isRotation;
    public int firstPathRate;

    public float time; 					// 每波最先出现的时间，time代表定时出现
	public int type;
	public CategoryType category;		// type程序转化为
	public int num;                     // 数目
	public int dropItem;                // 该波掉落的固定物品（Eg:机械手）
    public bool waring;                 // 刷超级机前屏警告，已打警告则为 true


    private int createIndex;            // 计数器

    private static int[] dropUpgrader = new int[] { 5, 20, 35, 50, 65, 80 }; //6
    private static int[] dropCapsule = new int[] { 30, 65 };
	
	public int CreateIndex
	{
		get { return createIndex; }
		set { createIndex = value; }
	}
	
    #region ----------点击怪物占位----------
    public bool IsWaitingAttack()
    {
        // A null atkPaths means the wave has no attack paths, so IsAttackPath is false for every
        // path.
        return atkPaths == null;
    }

    public bool IsAttackPath(int pathId)
    {
        if (IsWaitingAttack())
            return false;

        int id = paths[pathId].id;
        foreach (int path in atkPaths)
        {
            if (path == id)
                return true;
        }

        return false;
    }
    #endregion

    #region ---------- Path相关 ----------
	public float GetWaitTime(int pathId)
	{
		return paths[pathId].waitTime;
	}
	
	public int GetSpeed(int pathId)
	{
		// firstPathRate scales the first path's speed as a percentage with integer division: speed
		// 25 at rate 50 gives 12.
		if (firstPathRate > 0 && pathId == 0)
		{
			return paths[pathId].speed * firstPathRate / 100;
		}
		return paths[pathId].speed;
	}
	
	public bool IsCreateFinished()
	{
		return createIndex >= num;
	}
	
	public bool IsTimeToRun(float gameTime)
	{
		return gameTime >= time;
	}

	public bool IsTimeToNext(float gameTime)
	{ 
		// Member n is due at time + n * space; a time of 2, space of 0.5 and createIndex of 3 give
		// 3.5.
		return gameTime >= time + createIndex * space; 
	}
	
	public bool IsBossWave()
	{
		return (type >= 30 && type < 40) || type == 60 || type == 600;
	}
	
	public bool IsMoveEnd(int pathId)
	{
		if (paths == null)
		{
			return true;
		}
		
		// IsMoveEnd is true at any index past the end, while IsLastPath below is true only at
		// exactly paths.Length; both are true when paths is null.
		if (pathId >= paths.Length)
		{
			return true;
		}
		
		return false;
	}
	
	public bool IsLastPath(int pathId)
	{
		if (paths == null)
		{
			return true;
		}
		
		return pathId == paths.Length;
	}
    #endregion

	internal byte GetDropType(int wave)
	{
		// The upgrader table is checked first; 255 means nothing drops.
		if (IsDrop(dropUpgrader, wave))
		{
			return Item.UPGRADER;
		}
		
		if (IsDrop(dropCapsule, wave))
		{
			return Item.HEALTH;
		}
		
		return 255;
	}
	
	internal bool IsDrop(int[] dropWave, float wave)
	{
		foreach (var dropWav in dropWave)
		{
			if (wave == dropWav)
				return true;
		}
		return false;
	}
	
    internal bool IsDrop()
    {
        return dropItem != -1;
    }

    #region ---------- 任务状态 ----------
    /// <summary>
    /// 敌人的作用类型（若要修改，请直接修改获取队伍时的代码）
    /// </summary>
    public enum What
    {
        Enemy,
        Puzzle
    }

    // 战胜该队怪物而通关的条件类型
    // 程序内部使用，不同于LevelType
    public enum CategoryType
    {
        Small,
        Normal,
        Large,
        Super,
        Puzzle
    }
	
	public Team()
	{
	}

	/// <summary>
	/// The arrays are shared with the source, not copied. Fields not set here, such as category,
	/// dropItem, firstPathRate and waring, keep their defaults.
	/// </summary>
	public Team(Team enemyTeam)
	{
		this.id				= enemyTeam.id;
		this.type			= enemyTeam.type;
		this.paths			= enemyTeam.paths;
		this.atkPaths		= enemyTeam.atkPaths;
		this.space			= enemyTeam.space;
		this.num			= enemyTeam.num;
		this.isLoop			= enemyTeam.isLoop;
		this.isLookPath		= enemyTeam.isLookPath;
		this.isRotation		= enemyTeam.isRotation;
		this.time			= enemyTeam.time;
		
		this.createIndex	= 0;
	}

	/// <summary>
	/// An id of 2000 or above is Puzzle whatever the type. Otherwise, types 10–29, 4, 50 and 95–97
	/// are Normal, 30–39 and 60–69 are Super, and the rest are Small, so type 35 is Super and type
	/// 5 is Small.
	/// </summary>
	public static CategoryType GetCategoryType(Team team)
	{
		// 迁移自LevelLoad、Team
		// 优先拼图类型怪物
		if (team.id >= 2000)
		{
			return CategoryType.Puzzle;
		}
		// 小怪不算入普通怪，普通怪有小怪时不能通关
		else if ((team.type >= 10 && team.type < 30)
			|| team.type == 4 || team.type == 50 || (team.type >= 95 && team.type <= 97))
		{
			return CategoryType.Normal;
		}
		else if ((team.type >= 30 && team.type < 40)
			|| (team.type >= 60 && team.type < 70))
		{
			return CategoryType.Super;
		}

		return CategoryType.Small;
	}

    #endregion

}
