// Play jobs from the start (issue 9): round start, steering and weapons, waves; then the rules they rest on.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PlayStartTests
{
	/// <summary>A shot's damage: the weapon's attack ratio times the plane's attack, shared by the muzzles.</summary>
	static float ShotAtk(int muzzles)
	{
		// The division spreads one volley's damage over the muzzles. For plane 1 at upgrade 3 the
		// test expects 110 / 3 ≈ 36.667 per bullet.
		return Player.PlaneDat.PlaneWeapon(0).AtkRatio * Player.PlaneDat.Atk / muzzles;
	}

	static Bullet[] ActiveBullets(MemberManager pool)
	{
		// GetComponentsInChildren skips inactive objects by default, so pooled bullets that are
		// not flying are not counted.
		return pool.kind.GetComponentsInChildren<Bullet>();
	}

	[Fact]
	public void RoundStartLaunchesEntersReadyGoAndHandsOverControl()
	{
		Play.Start(0);
		Transform player = Player.Instance.transform;
		// Before launch the player rides on the Launcher as a child, and has no control.
		Assert.Equal("Launcher", player.parent.name);
		Assert.False(Player.CanControl);

		Assert.True(Run.Until(() => Launcher.state == Launcher.StateEnum.Emit));
		Assert.Equal(new Vector3(0, 5, -24), GameObject.Find("Launcher").transform.position);
		// At Emit the player is detached from the carrier and counts as on stage.
		Assert.Null(player.parent);
		Assert.True(Player.Instance.IsStage());
		Assert.True(Run.Until(() => Launcher.state == Launcher.StateEnum.End));
		// The enemy waves start running once the launcher reaches End.
		Assert.True(EnemyRunner.IsRun);

		Assert.True(Run.Until(() => Scene.state == Scene.ST_READY));
		// At Ready the entry flight has placed the player at (0, 20, -5). The round line reports
		// this as screen point (240, 340).
		Assert.Equal(new Vector3(0, 20, -5), player.position);
		Assert.Contains("round: player at (240, 340) hp 300/300, score 0, combo 0, wing 0 at", Program.Show());
		Assert.True(Player.CanControl);
		float ready = Time.time;
		Assert.True(Run.Until(() => Scene.state == Scene.ST_PLAY));
		// Ready and GO take about four seconds together, give or take a couple of frames.
		Assert.InRange(Time.time - ready, 3.9f, 4.1f);
		Assert.True(Player.CanAttack);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void AScaledFloorIsFittedToTheMapWidthAndTheSecondPieceFollowsAtItsLength()
	{
		// The setup runs before the level loads, so the map is built from the changed prefab with
		// its floor scaled by 2 in x and z.
		Play.Start(0, () => Play.Load("Prefabs/Map/0").transform.Find("Floor").localScale = new Vector3(2, 1, 2));
		Transform original = Run.Field<GameObject>(Map.me, "originalMap").transform, clone = Run.Field<GameObject>(Map.me, "cloneMap").transform;
		Vector3 floor = original.Find("Floor").renderer.bounds.size;
		Assert.Equal(new Vector3(40, 0, 80), floor);
		Assert.Equal(floor, Map.floorSize);
		// The second piece sits one floor length (80) ahead of the first, so the two pieces tile.
		Assert.Equal(floor.z, clone.position.z - original.position.z, 3);
	}

	[Fact]
	public void DragSteersOnTheSkyPlaneAndTheUpgradedPlaneFiresItsLevelsMuzzles()
	{
		// Set before loading, so the round's player is plane 1 at upgrade 3.
		Play.Start(0, () => { MainScript.planeUnlock[1] = 1; Player.planeType = 1; Data.PlaneDatas[1].Upgrade = 3; });
		Assert.True(Play.UntilControl());
		// The player does not fire before the first drag under control.
		Assert.Empty(ActiveBullets(Player.BulletMng));

		Vector3 target = new Vector3(-6, 20, -10);
		Play.DragTo(target);
		// A drag puts the player on the target point, not just toward it.
		Assert.True(Vector3.Distance(target, Player.Instance.transform.position) < 0.01f);
		Assert.True(Player.IsAttack);

		// Plane 1 at upgrade 3 fires group "Id_0|Lev_2" (main level 2): three muzzles, bullets of its weapon id 4.
		Assert.True(Run.Until(() => ActiveBullets(Player.BulletMng).Length >= 3, 24));
		// Each bullet's x offset from the player's column is rounded into a sorted set. Three
		// muzzles give -1, 0 and 1, all ahead of the player in z.
		var offsets = new SortedSet<float>();
		foreach (Bullet b in ActiveBullets(Player.BulletMng))
		{
			Assert.StartsWith("4", b.name);
			offsets.Add((float)System.Math.Round(b.transform.position.x - target.x));
			Assert.True(b.transform.position.z > target.z);
		}
		Assert.Equal(new float[] { -1, 0, 1 }, offsets);
		Assert.Equal((80 + 3 * 10) / 3f, ShotAtk(3), 3);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void WaveSpawnsOnTimeFliesShootsAndDiesToBulletsDroppingCoinsAndCountingCombo()
	{
		// Rank 1's first wave dives down the middle column; its type is given the normal life (200 hp, grown by rank) so a hit shows
		// before the death.
		Play.Start(1, () => Play.Load("Prefabs/Enemy/2").GetComponent<Enemy>().lifeId = 1);
		Assert.True(Play.UntilControl());
		Team first = Data.GetEnemyTeam(1)[0];
		Assert.True(Run.Until(() => Play.Enemies().Count > 0));
		// The first member appears within 0.05 s of the team's time, about one frame at 24 frames
		// per second.
		Assert.InRange(EnemyRunner.Runtime, first.time, first.time + 0.05f);
		Enemy enemy = Play.Enemies()[0];
		Assert.Equal(2, enemy.team.type);

		// Waits up to six seconds for the enemy's first shot.
		Assert.True(Run.Until(() => ActiveBullets(MainScript.enemyBullets).Length > 0, 24 * 6));

		Play.DragTo(new Vector3(enemy.transform.position.x, 20, -10));
		float hp = Play.Hp(enemy);
		Assert.True(Run.Until(() => Play.Hp(enemy) < hp, 48));
		// A single-muzzle hit takes exactly one shot's damage, ShotAtk(1).
		Assert.Equal(hp - ShotAtk(1), Play.Hp(enemy), 3);
		Assert.True(Run.Until(() => !enemy.gameObject.active, 48));
		Assert.Equal(1, MainScript.Combo);
		Assert.Equal(1, MainScript.ThisRank.KillCount);
		// Every coin the kill drops sits under the "money" parent. Their count equals the gold set
		// in the enemy's life data.
		Assert.Equal(Run.Field<int>(Data.GetLife(1), "gold"), Item.fathers["money"].childCount);
	}

	static MovePath Column(float x, float speed)
	{
		// The path runs from grid point (x, -2) to (x, 4). The speed is truncated to an int.
		return new MovePath { speed = (int)speed, point = new[] { MovePath.GetPointer(x, -2), MovePath.GetPointer(x, 4) } };
	}

	static Team Wave(float time, int type, int num, Team.CategoryType category, float x)
	{
		return new Team { time = time, type = type, num = num, space = 0.5f, category = category, isLookPath = true, paths = new[] { Column(x, 5) } };
	}

	[Fact]
	public void NormalWaveHoldsTheClockAndLaterSmallWavesUntilItsEnemiesAreGone()
	{
		Play.Start(1);
		Assert.True(Play.UntilControl());
		// Replaces the rank's teams. A Normal enemy at 0 s and a Small one at 0.5 s share column
		// 6.
		EnemyRunner.SetRunners(new List<Team> { Wave(0, 2, 1, Team.CategoryType.Normal, 6), Wave(0.5f, 2, 1, Team.CategoryType.Small, 6) });
		Assert.True(Run.Until(() => Play.Enemies().Count == 1));
		Enemy normal = Play.Enemies()[0];
		Assert.Equal(EnemyRunner.ThroughType.NormalOrPuzzle, EnemyRunner.Through);
		float held = EnemyRunner.Runtime;
		PlayerLoop.Run(48);
		// While the Normal enemy is alive, the clock is held for 48 frames (2 s), so the 0.5 s
		// wave cannot come.
		Assert.Equal(held, EnemyRunner.Runtime);
		Assert.Single(Play.Enemies());

		Assert.True(Run.Until(() => !normal.gameObject.active));
		// Once the Normal enemy is gone, all teams pass again and the clock resumes from where it
		// was held.
		Assert.Equal(EnemyRunner.ThroughType.All, EnemyRunner.Through);
		Assert.True(Run.Until(() => Play.Enemies().Count == 1, 24));
		// The Small wave then appears at its 0.5 s, within about a frame.
		Assert.InRange(EnemyRunner.Runtime, 0.5f, 0.57f);
	}

	[Fact]
	public void KillsCountComboAndPowerCollectedCoinsScoreAndTheComboLapsesAfterFiveSeconds()
	{
		Play.Start(1);
		Assert.True(Play.UntilControl());
		// A later wave keeps the rank from ending.
		EnemyRunner.SetRunners(new List<Team> { Wave(0, 2, 2, Team.CategoryType.Small, 4.5f), Wave(100, 2, 1, Team.CategoryType.Small, 4.5f) });
		Play.DragTo(new Vector3(0, 20, -10));
		// Two kills in a row give combo 2 and a combo power of 10.
		Assert.True(Run.Until(() => MainScript.Combo == 2));
		Assert.Equal(10, MainScript.ComboPower);
		int coins = 2 * Run.Field<int>(Data.GetLife(0), "gold");
		// Each collected coin adds 10 to the score. The wait gives the coins up to four seconds to
		// reach the player.
		Assert.True(Run.Until(() => MainScript.Score == 10 * coins, 24 * 4));

		Assert.True(Run.Until(() => MainScript.Combo == 0, 24 * 6));
		// The combo lapses five seconds after the last kill, and its timer is reset. The best
		// combo keeps the 2.
		Assert.InRange(Player.timeCombo, 0, 0.05f);
		Assert.Equal(2, MainScript.ComboMax);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void TeamMembersSpawnAtTimePlusSpacingAndFlyThroughEveryPathEnd()
	{
		Play.Start(1);
		Assert.True(Play.UntilControl());
		Play.DragTo(new Vector3(-6, 20, -10));
		Team team = Data.GetEnemyTeam(1)[0];
		var spawns = new List<float>();
		Enemy first = null;
		var ends = new List<Vector3>();
		// The path ends are listed in order, and each is removed only when the first member
		// reaches the next one due. An empty list therefore means it passed every end in order.
		foreach (MovePath path in team.paths) ends.Add(path.point[path.point.Length - 1]);
		Assert.True(Run.Until(() =>
		{
			List<Enemy> active = Play.Enemies();
			// A runtime is recorded each frame the active count grows, up to the team's size.
			if (active.Count > spawns.Count && spawns.Count < team.num) spawns.Add(EnemyRunner.Runtime);
			if (first == null && active.Count > 0) first = active[0];
			if (first != null && ends.Count > 0 && Vector3.Distance(first.transform.position, ends[0]) < 0.01f) ends.RemoveAt(0);
			// The wait ends when the first member has finished its paths and gone inactive.
			return first != null && !first.gameObject.active;
		}));
		Assert.Empty(ends);
		Assert.Equal(team.num, spawns.Count);
		// Member k appears at time + k × space, within 0.07 s.
		for (int k = 0; k < team.num; k++) Assert.InRange(spawns[k], team.time + k * team.space, team.time + k * team.space + 0.07f);
	}
}
