using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's tables: ranks, planes, wings, enemy waves, enemy lives and enemy weapon patterns.
/// Built in code on first use, so they are ready before Record.FirstLoad reads Data.Ranks.
/// </summary>
public static class Data
{
	public static Rank[] Ranks;
	public static PlaneData[] PlaneDatas;
	public static WingData[] WingDatas;
	public static Dictionary<int, Weapon> Weapons;
	public static BulletShoot[] BulletShoots;
	public static BulletGroup[] BulletGroups;
	private static Life[] lives;

	// Rank type by rank index: N normal, G gold (puzzle), E elite, B boss (tunnel map).
	// Challenge ranks 2, 8 and 14 (MainScript.InitRank) are elite or boss fights.
	private const string RANK_TYPES = "NNEGBNNGEBNENGBNENGBNEBNB";

	static Data()
	{
		LoadAll();
	}

	/// <summary>
	/// Loads once; later calls keep the loaded objects, which hold the progress read from
	/// PlayerPrefs and are cached by PlaneData.GetInstance.
	/// </summary>
	public static void LoadAll()
	{
		if (Ranks != null)
			return;
		LoadRanks();
		LoadPlanes();
		LoadWings();
		LoadWeapons();
		// Picked by a prefab's lifeId: 0 small, 1 normal, 2 elite, 3 boss body, 4 boss limb.
		lives = new Life[]
		{
			NewLife(0, new float[] { 30 }, 5, 10, 2, 5),
			NewLife(1, new float[] { 200 }, 30, 15, 3, 20),
			NewLife(2, new float[] { 1500, 1500 }, 150, 20, 4, 100),
			NewLife(3, new float[] { 3000 }, 300, 25, 5, 300),
			NewLife(4, new float[] { 2500 }, 250, 25, 5, 50)
		};
	}

	static void LoadRanks()
	{
		Ranks = new Rank[Rank.RANKMAX];
		for (int i = 0; i < Ranks.Length; i++)
		{
			// Rank 0 is always open, as in Record.LoadRanks.
			Ranks[i] = i == 0 ? new Rank(0, true) : new Rank(i);
			Ranks[i].RankType = (Rank.RankTypeEnum)"NGEB".IndexOf(RANK_TYPES[i]);
			Ranks[i].BaseScore = 1000 + 200 * i;
			Ranks[i].ScoreRatio = (short)(100 + 5 * i);
		}
		// A portal opens at the end of the rank before a boss rank.
		for (int i = 0; i + 1 < Ranks.Length; i++)
		{
			Ranks[i].IsPortal = Ranks[i + 1].RankType == Rank.RankTypeEnum.Boss;
		}
	}

	static void LoadPlanes()
	{
		// Weapon types (PlaneData.WT_*) by weapon id; plane p has ids 4p..4p+3, the last is anger.
		int[] types = new int[]
		{
			PlaneData.WT_SHOT, PlaneData.WT_LASER, PlaneData.WT_TRAIL, PlaneData.WT_SHOT,
			PlaneData.WT_SHOT_ROTATION, PlaneData.WT_LASER_LOCK, PlaneData.WT_CURVE, PlaneData.WT_SHOT_ROTATION,
			PlaneData.WT_SHOT, PlaneData.WT_CURVE_ROCK, PlaneData.WT_LASER, PlaneData.WT_SHOT_ROTATION
		};
		PlaneData.weapons = new PlaneData.Weapon[types.Length];
		for (int i = 0; i < types.Length; i++)
		{
			PlaneData.Weapon w = new PlaneData.Weapon();
			w.Id = i;
			w.Type = types[i];
			w.AtkRatio = i % PlaneData.WEAPON_MAX == PlaneData.WEAPON_MAX - 1 ? 2f : 1f;
			// Shots wait twice the base delay, beams and trails once.
			w.Delay = (types[i] == PlaneData.WT_SHOT || types[i] == PlaneData.WT_SHOT_ROTATION ? 2 : 1) * PlaneData.Weapon.DELAY;
			PlaneData.weapons[i] = w;
		}

		// Stats at upgrade 5 reach PlaneData.ATK_MAX, DEP_MAX and HP_MAX for the last plane.
		int[] atk = { 60, 80, 90 }, dep = { 20, 30, 35 }, hp = { 300, 350, 395 };
		int[] atkGrow = { 8, 10, 10 }, depGrow = { 4, 5, 5 }, hpGrow = { 30, 35, 30 };
		PlaneDatas = new PlaneData[PlaneData.MAX];
		for (int i = 0; i < PlaneDatas.Length; i++)
		{
			PlaneData p = new PlaneData(i);
			p.Atk = atk[i];
			p.Dep = dep[i];
			p.Hp = hp[i];
			p.AtkGrow = atkGrow[i];
			p.DepGrow = depGrow[i];
			p.HpGrow = hpGrow[i];
			p.Price = MainScript.GetPlanePrice(i);
			// Score bonus in percent and upgrade price, by upgrade level 0..UPGRADE_MAX.
			p.Scores = new int[PlaneData.UPGRADE_MAX + 1];
			p.UpgradePrices = new int[PlaneData.UPGRADE_MAX + 1];
			for (int k = 0; k <= PlaneData.UPGRADE_MAX; k++)
			{
				p.Scores[k] = 100 + 10 * i + 5 * k;
				p.UpgradePrices[k] = k == 0 ? 0 : (500 << k) * (i + 1);
			}
			p.WeaponIds = new int[] { 4 * i, 4 * i + 1, 4 * i + 2, 4 * i + 3 };
			PlaneDatas[i] = p;
		}
	}

	static void LoadWings()
	{
		int[] prices = { 0, 6000, 12000, 25000, 50000 };
		WingDatas = new WingData[MainScript.WINGMAX];
		for (int i = 0; i < WingDatas.Length; i++)
		{
			WingDatas[i] = new WingData(i);
			// The constructor leaves id 0, and Unlock saves under "unlock" + id.
			WingDatas[i].Id = i;
			WingDatas[i].Price = prices[i];
			WingDatas[i].Score = 100 + 5 * i;
			WingDatas[i].AtkRatio = 0.2f + 0.05f * i;
			WingDatas[i].SkillAtkRatio = 0.5f + 0.25f * i;
		}
	}

	static void LoadWeapons()
	{
		BulletShoots = new BulletShoot[]
		{
			new BulletShoot { totalCount = 1, waitTime = 2f },
			new BulletShoot { totalCount = 3, waitTime = 2.5f },
			new BulletShoot { totalCount = 2, waitTime = 3f },
			new BulletShoot { totalCount = 6, waitTime = 2f },
			new BulletShoot { totalCount = 4, waitTime = 0.6f }
		};
		BulletGroups = new BulletGroup[]
		{
			new BulletGroup { anchor = BulletGroup.BA_MIDDLE, num = 1, waitTime = 0.2f },
			new BulletGroup { anchor = BulletGroup.BA_MIDDLE, num = 3, angleSpace = 15, waitTime = 0.3f },
			new BulletGroup { anchor = BulletGroup.BA_MIDDLE, num = 12, angleSpace = 30, waitTime = 0.5f },
			new BulletGroup { anchor = BulletGroup.BA_CLOCKWISE, num = 5, angleSpace = 10, waitTime = 0.15f },
			new BulletGroup { anchor = BulletGroup.BA_UNCLOCKWISE, num = 5, angleSpace = 10, waitTime = 0.15f }
		};
		Weapons = new Dictionary<int, Weapon>();
		AddWeapon(0, 0, 0);			// aimed single shot
		AddWeapon(1, 1, 1);			// three-way spread
		AddWeapon(2, 2, 2);			// ring
		AddWeapon(3, 3, 3, 4);		// fan sweeping one way, then back
		AddWeapon(4, 4, 0);			// quick single shots
	}

	static void AddWeapon(int id, int shootType, params int[] groupTypes)
	{
		// A config only, on no GameObject: WeaponBase.Start copies these fields.
		Weapon w = new Weapon();
		w.bulletTypes = new int[] { 0 };
		w.fillStyle = WeaponBase.FS_SINGLE;
		w.bulletShootType = shootType;
		w.bulletGroupTypes = groupTypes;
		Weapons.Add(id, w);
	}

	public static bool TryValue<T>(IDictionary<int, T> table, int id, out T value)
	{
		value = default(T);
		return table != null && table.TryGetValue(id, out value);
	}

	static Life NewLife(int id, float[] hpMax, int hpGrow, int atk, int atkGrow, int gold)
	{
		return new Life { id = id, hpMax = hpMax, hpGrow = hpGrow, atk = atk, atkGrow = atkGrow, gold = gold };
	}

	/// <summary>
	/// Template for new Life(template[, level]); null for an unknown id.
	/// </summary>
	public static Life GetLife(int lifeId)
	{
		return lifeId >= 0 && lifeId < lives.Length ? lives[lifeId] : null;
	}

	/// <summary>
	/// A new list of the rank's waves, sorted by time. Grid points are MovePath.GetPointer
	/// (x, z) in sky cells 0..9; values outside lie off screen.
	/// </summary>
	public static List<Team> GetEnemyTeam(int rank)
	{
		List<Team> teams = new List<Team>();
		Rank.RankTypeEnum rankType = Ranks[rank].RankType;
		int waves = 4 + rank / 4;
		float time = 2;
		for (int i = 0; i < waves; i++, time += 5)
		{
			float x = 1.5f + (rank * 3 + i * 2) % 7;
			float side = i % 2 == 0 ? -3 : 12;
			float turn = i % 2 == 0 ? 3 : 6;
			switch (i % 3)
			{
			case 0:
				// A line diving down a column, strafing slowly in the middle.
				teams.Add(NewTeam(time, 1 + (rank + i) % 3, 5, 0.6f, new int[] { 1 },
					NewPath(0, 15, 0, false, x, -2, x, 2),
					NewPath(1, 4, 0.5f, false, x, 2, x, 4),
					NewPath(2, 20, 0, false, x, 4, x, 12)));
				break;
			case 1:
				// A line sweeping across the screen, firing on the way.
				teams.Add(NewTeam(time, 1 + (rank + i) % 3, 6, 0.5f, new int[] { 0 },
					NewPath(0, 12, 0, false, side, 1, turn, 3, 9 - turn, 3, 9 - side, 1)));
				break;
			default:
				// A pair of bigger enemies that stop and fire before leaving; the first pair
				// drops an item.
				Team pair = NewTeam(time, 10 + (rank + i) % 6, 2, 1.5f, new int[] { 1 },
					NewPath(0, 12, 0, false, x, -2, x, 2),
					NewPath(1, 3, 1.5f, false, x, 2, 9 - x, 2),
					NewPath(2, 15, 1, false, 9 - x, 2, 9 - x, 12));
				pair.dropItem = i == 2 ? 0 : -1;
				teams.Add(pair);
				break;
			}
		}

		switch (rankType)
		{
		case Rank.RankTypeEnum.Gold:
			// A puzzle in the middle, then the stones (prefab 40) that end its sprint.
			float puzzleTime = 2 + 5 * (waves / 2) - 2.5f;
			Team puzzle = NewTeam(puzzleTime, 1 + rank % 3, 1, 0, null);
			puzzle.id = 2000 + rank;
			teams.Add(puzzle);
			teams.Add(NewTeam(puzzleTime + 8, 40, 3, 1, null,
				NewPath(0, 10, 0, false, 4.5f, -2, 4.5f, 12)));
			break;
		case Rank.RankTypeEnum.Elite:
		case Rank.RankTypeEnum.Boss:
			// Types 30..34 are bosses and 60..63 elites; 35 is left out, it pauses Map, which
			// boss ranks replace with a tunnel.
			int type = (rankType == Rank.RankTypeEnum.Boss ? 30 : 60) + rank / 5 % 4;
			// Challenge ranks (MainScript.InitRank) fight a chain of three bosses one after
			// another, prefabs 64..69 (tagged BossChain).
			bool chain = rank == 2 || rank == 8 || rank == 14;
			for (int k = 0; k < (chain ? 3 : 1); k++)
			{
				Team boss = NewTeam(time + k, chain ? 64 + (rank / 6 + k) % 6 : type, 1, 0, new int[] { 1 },
					NewPath(0, 6, 0, false, 4.5f, -4, 4.5f, 1.5f),
					NewPath(1, 5, 2, true, 4.5f, 1.5f, 2, 2, 7, 2, 4.5f, 1.5f));
				boss.isLoop = true;
				boss.isLookPath = false;
				teams.Add(boss);
			}
			break;
		}

		teams.Sort((a, b) => a.time.CompareTo(b.time));
		foreach (Team team in teams)
		{
			team.category = Team.GetCategoryType(team);
		}
		return teams;
	}

	static Team NewTeam(float time, int type, int num, float space, int[] atkPaths, params MovePath[] paths)
	{
		Team team = new Team();
		team.time = time;
		team.type = type;
		team.num = num;
		team.space = space;
		team.atkPaths = atkPaths;
		team.paths = paths;
		team.isLookPath = true;
		team.dropItem = -1;
		return team;
	}

	static MovePath NewPath(int id, int speed, float waitTime, bool isLoop, params float[] xz)
	{
		MovePath path = new MovePath();
		path.id = id;
		path.speed = speed;
		path.waitTime = waitTime;
		path.isLoop = isLoop;
		// A hover loop eases in and out; other paths fly at a constant speed.
		path.moveType = (short)(isLoop ? 3 : 0);
		path.point = new Vector3[xz.Length / 2];
		for (int i = 0; i < path.point.Length; i++)
		{
			path.point[i] = MovePath.GetPointer(xz[2 * i], xz[2 * i + 1]);
		}
		return path;
	}
}
