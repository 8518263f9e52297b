/*
 * Paces the waves of a level on a shared static clock. SetRunners installs the team list and
 * resets the clock and the category gate. Once IsRun is set, Run spawns due teams through
 * MainScript.CreateTeam and drops finished ones. The first Normal or Super team to spawn under the
 * All gate narrows it through SetThrough, and from then on IsThrough decides which teams may spawn
 * and whether the clock keeps running. When the list empties, Run asks MainScript to check for the
 * end of the rank, and Free returns everything to its idle state.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyRunner
{
	private static float runtime = 0;
    private static List<Team> allRunners = new List<Team>();
    private static bool isRun = false;
    private static ThroughType through = ThroughType.All;

    public static bool IsThroughAll
    {
        get { return through == ThroughType.All; }
    }

    // 目前只有普通怪物＆超级飞机参与过关判定
    public static ThroughType Through
    {
        get { return through; }
        set { through = value; }
    }

    public static bool IsRun
    {
        get { return isRun; }
        set { isRun = value; }
    }

    public static float Runtime
    {
        get { return runtime; }
    }

    public static bool HasRunner
    {
        get { return allRunners.Count > 0; }
    }

    public static void SetRunners(List<Team> enemyRunners)
    {
        runtime = 0;
        through = ThroughType.All;
        // The list is kept by reference, so Run removes finished teams from the caller's own list.
        allRunners = enemyRunners;
    }

    public static void Run()
    {
        if (!isRun) return;

		// The clock advances only if the gate is All or the first team not yet due passes the
		// gate.
		bool advanceClock = IsThroughAll;

		Team item;
        for (int i = 0; i < allRunners.Count; i++)
        {
            item = allRunners[i];

            // Teams after the first one not yet due are not looked at this tick, so spawning
            // follows list order.
            if (! item.IsTimeToRun(runtime))
            {
				if (! advanceClock && IsThrough(item))
				{
					advanceClock = true;
				}

                break;
            }

            if (item.IsCreateFinished())
            {
                allRunners.Remove(item);
                // Step back so the team that moved into this index is not skipped.
                i--;
            }
            else
            {
                if (item.IsTimeToNext(runtime))
                {
					if (IsThrough(item))
					{
						if (item.category == Team.CategoryType.Super)
						{
							// Every return in this branch also skips the clock advance and the end
							// check for this tick.
							if (MainScript.me.HasActiveEnemy())
								return;

							// 第一次触发超级飞机过关，打警报
							if (! item.waring)
							{
								UI.SetWarning();
								item.waring = true;
								return;
							}
							
							// 打完警报后继续过关
							if (UI.IsWarning())
								return;
						}
						else if (UI.IsWarning())
						{
							return;
						}

						SetThrough(item);
						MainScript.CreateTeam(item);
					}
                }
            }
        }

        if (advanceClock)
        {
            runtime += Time.deltaTime;
        }

		// 检查是否通关
		if (allRunners.Count <= 0)
		{
			MainScript.CheckRankEnd();
		}
    }
	
	private static bool IsThrough(Team team)
	{
		switch (through)
		{
		case ThroughType.All:
			return true;

		case ThroughType.NormalOrPuzzle:
			return team.category == Team.CategoryType.Normal || team.category == Team.CategoryType.Puzzle;

		case ThroughType.NormalOrSuper:
			return team.category == Team.CategoryType.Normal || team.category == Team.CategoryType.Super;

		// 当波出现普通怪后，忽略拼图时以普通怪为准
		case ThroughType.OnlyNormal:
			return team.category == Team.CategoryType.Normal;
		}
	
		return true;
	}

	private static void SetThrough(Team team)
	{
		// 仅在当前屏尚未限定时设置
		if (through != ThroughType.All)
			return;

		switch (team.category)
		{
		// 当前屏出现普通怪时，只放行普通怪和拼图
		case Team.CategoryType.Normal:
			through = ThroughType.NormalOrPuzzle;
            break;

		// 当前屏出现超级机时，只放行普通怪和超级机
		case Team.CategoryType.Super:
			through = ThroughType.NormalOrSuper;
            break;
		}
	}

    public static void Free()
    {
        allRunners.Clear();
        runtime = 0;
        isRun = false;
		through = ThroughType.All;
    }

    public enum ThroughType
    {
        NormalOrSuper,
		OnlyNormal,
		NormalOrPuzzle,
        All
    }
}
