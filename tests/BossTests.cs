// Play jobs from the start (issue 9): bosses (J14), puzzles and stones (J17), challenge mode (J22); then the rules they
// rest on: limb damage and phases, the challenge clock, stones during a puzzle.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class BossTests
{
	const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

	static List<Enemy> Bosses() { return Run.Field<List<Enemy>>(MainScript.me, "boss"); }
	static List<Limb> Limbs(Enemy boss) { return Run.Field<List<Limb>>(boss, "limbs"); }
	static int Phase(Enemy boss) { return Run.Field<int>(Run.Field<object>(boss, "life"), "phase"); }
	static Vector3 PlayerBox() { return Player.Instance.GetComponent<BoxCollider>().size; }
	static bool TipShown(FixedTip.TipType type) { Tip tip; return Tip.GetTip(type.ToString(), out tip); }
	static void Hurt(Limb limb, float atk) { typeof(Limb).GetMethod("Hurt", Any).Invoke(limb, new object[] { atk }); }

	/// <summary>A boss limb's HP on a rank: the limb life's base grown by the rank.</summary>
	static float LimbHp(int rank)
	{
		Life life = Data.GetLife(4);
		return Run.Field<float[]>(life, "hpMax")[0] + Run.Field<int>(life, "hpGrow") * rank;
	}

	/// <summary>The strongest plane, fully upgraded, so a limb falls in seconds.</summary>
	static void Strong()
	{
		MainScript.planeUnlock[2] = 1;
		Player.planeType = 2;
		Data.PlaneDatas[2].Upgrade = 5;
	}

	/// <summary>Steers the player under the boss's enabled limb (else the middle), one drag a frame, until the
	/// condition holds; the first drag under control starts the firing.</summary>
	static bool Chase(Enemy boss, Func<bool> until, int max = 24 * 90)
	{
		for (int i = 0; i < max && !until(); i++)
		{
			Limb limb = boss ? Limbs(boss).Find(l => l && l.enabled) : null;
			Vector3 to = Camera.main.WorldToScreenPoint(new Vector3(limb ? limb.transform.position.x : 0, 20, -10));
			Program.Run("drag", to.x + " " + to.y);
		}
		return until();
	}

	static void Touch()
	{
		Vector3 at = Camera.main.WorldToScreenPoint(Player.Instance.transform.position);
		Program.Run("touch", at.x + " " + at.y);
	}

	[Fact]
	public void BossRankWarnsThenFightsLimbByLimbAndDiesAfterTheBombSequence()
	{
		Play.Start(4, Strong);
		GameObject waring = GameObject.Find("GUI Textures/Waring");
		Assert.True(Play.UntilControl());
		Touch();
		// The boss wave waits for the waves before it and raises the warning, which holds it 5 s.
		Team team = Data.GetEnemyTeam(4).Find(t => t.type == 30);
		Assert.True(Chase(null, UI.IsWarning));
		Assert.InRange(EnemyRunner.Runtime, team.time, team.time + 0.05f);
		float warned = Time.time;
		Assert.True(Run.Until(() => waring.active, 2));
		Assert.True(Run.Until(() => Bosses().Count == 1, 24 * 8));
		Assert.InRange(Time.time - warned, 5, 7);
		Assert.False(waring.active);
		Enemy boss = Bosses()[0];
		Assert.Same(MainScript.bossFather.transform, boss.transform.parent);
		Assert.True(MainScript.me.isBossWar);

		// Its HP is its limbs' (one a phase, the limb life grown by the rank); they are untouchable for its first 5 s.
		Limb first = Limbs(boss).Find(l => l.activePhase == 0), second = Limbs(boss).Find(l => l.activePhase == 1);
		Assert.Equal(2 * LimbHp(4), Run.Field<float[]>(Run.Field<object>(boss, "life"), "hpMax")[0]);
		Assert.Equal(LimbHp(4), Play.Hp(first));
		float came = Time.time;
		Assert.True(Run.Until(() => first.enabled, 24 * 6));
		Assert.InRange(Time.time - came, 4.9f, 5.1f);
		Assert.False(second.enabled);
		// The boss bar shows the enabled limb's share of its HP.
		UISprite bar = SceneObject.GameObjects["Boss Hp"].GetComponent<UISprite>();
		Assert.True(Chase(boss, () => Play.Hp(first) < LimbHp(4) && Math.Abs(bar.fillAmount - Play.Hp(first) / LimbHp(4)) < 1e-3f));

		// The first limb's death moves the boss to phase 1: 5 s with no limb up, then the second, turning (boss 30).
		Assert.True(Chase(boss, () => Phase(boss) == 1));
		Assert.True(first == null);
		Assert.False(second.GetComponent<Rotate>().enabled);
		came = Time.time;
		Assert.True(Run.Until(() => second.enabled, 24 * 6));
		Assert.InRange(Time.time - came, 4.9f, 5.1f);
		Assert.True(second.GetComponent<Rotate>().enabled);

		// The last limb emptied starts the bomb sequence: no more firing, the boss sinks 15 over 5 s, the flash
		// (0.7 s, 0.5 s, 3 s), then it dies, counted as a kill, and the rank ends.
		int kills = MainScript.ThisRank.KillCount;
		Assert.True(Chase(boss, () => Play.Hp(second) == 0));
		Assert.False(Player.CanAttack);
		float bombed = Time.time, y = boss.transform.position.y;
		Assert.True(Run.Until(() => Time.time - bombed >= 5));
		Assert.Equal(y - 15, boss.transform.position.y, 1);
		Assert.True(Run.Until(() => boss == null, 24 * 6));
		Assert.InRange(Time.time - bombed, 9.1f, 9.4f);
		Assert.Equal(kills + 1, MainScript.ThisRank.KillCount);
		Assert.Empty(Bosses());
		Assert.False(MainScript.me.isBossWar);
		Assert.True(Run.Until(() => MainScript.ThisRank.IsFinished, 2));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Theory]
	[InlineData("Boss", 5f, 5f)]
	[InlineData("Elite", 0f, 0.5f)]
	public void ALimbTakesDamageOnlyWhileUpAndItsDeathMovesTheBossToTheNextPhaseAndItsGuns(string tag, float arrive, float change)
	{
		int type = tag == "Boss" ? 31 : 62;
		Play.Start(4);
		Assert.True(Play.UntilControl());
		EnemyRunner.IsRun = false;
		Team team = Data.GetEnemyTeam(4).Find(t => t.type == 30);
		team.type = type;
		float created = Time.time;
		MainScript.CreateTeam(team);
		PlayerLoop.Frame();
		// An elite flies in the enemy pool, a boss under the boss father.
		Enemy boss = Play.Enemies().Find(e => e.tag == tag) ?? Bosses()[0];
		List<Limb> limbs = new List<Limb>(Limbs(boss));
		limbs.Sort((a, b) => a.activePhase.CompareTo(b.activePhase));
		Weapon gun01 = boss.transform.Find("Gun|0|1").GetComponent<Weapon>(), gun1 = boss.transform.Find("Gun|1|0").GetComponent<Weapon>();
		Assert.Equal(2 * LimbHp(4), Run.Field<float[]>(Run.Field<object>(boss, "life"), "hpMax")[0]);

		if (arrive > 0)
		{
			Hurt(limbs[0], 100);
			Assert.Equal(LimbHp(4), Play.Hp(limbs[0]));
		}
		Assert.True(Run.Until(() => limbs[0].enabled, 24 * 6));
		Assert.InRange(Time.time - created, arrive - 0.1f, arrive + 0.1f);
		PlayerLoop.Frame();
		Assert.True(gun01.enabled);
		Assert.False(gun1.enabled);
		Hurt(limbs[1], 100);
		Hurt(limbs[0], 100);
		Assert.Equal(LimbHp(4), Play.Hp(limbs[1]));
		Assert.Equal(LimbHp(4) - 100, Play.Hp(limbs[0]));
		Assert.Equal(2 * LimbHp(4) - 100, (float)typeof(Enemy).GetMethod("GetBossHpWithLimbs", Any).Invoke(boss, null));

		// More than its HP empties the limb: phase 1, every limb down for the change, then the last limb and the
		// guns of phase 1 ("Gun|0|1" stops before it, "Gun|1|0" never stops).
		Hurt(limbs[0], 1e6f);
		PlayerLoop.Frame();
		Assert.Equal(1, Phase(boss));
		Assert.True(limbs[0] == null);
		Assert.False(limbs[1].enabled);
		float changed = Time.time;
		Assert.True(Run.Until(() => limbs[1].enabled, 24 * 6));
		Assert.InRange(Time.time - changed, change - 0.1f, change + 0.1f);
		Assert.False(gun01.enabled);
		Assert.True(gun1.enabled);

		// A second hit on the emptied last limb before it goes at the frame's end kills nothing more: the elite dies
		// once, the boss starts its bomb sequence.
		PlayerLoop.Frame();
		int kills = MainScript.ThisRank.KillCount;
		Hurt(limbs[1], 1e6f);
		Hurt(limbs[1], 1);
		Assert.Equal(kills + (arrive > 0 ? 0 : 1), MainScript.ThisRank.KillCount);
	}

	[Fact]
	public void AnEnemySeenThroughItsLimbsIsNotVisibleOnceTheyAllLeaveTheView()
	{
		Play.Start(4, () => Play.Load("Prefabs/Enemy/62").transform.Find("Limb 0").gameObject.AddComponent<MeshRenderer>());
		Assert.True(Play.UntilControl());
		EnemyRunner.IsRun = false;
		Team team = Data.GetEnemyTeam(4).Find(t => t.type == 30);
		team.type = 62;
		MainScript.CreateTeam(team);
		Enemy elite = Play.Enemies().Find(e => e.tag == "Elite");
		Assert.True(Run.Until(() => elite.IsVisible, 24 * 6));
		elite.transform.Find("Limb 0").renderer.enabled = false;
		PlayerLoop.Frame();
		Assert.False(elite.IsVisible);
	}

	[Fact]
	public void GoldRankPuzzleSprintsAndCollectsItsTilesThenTheStonesComeToBeShot()
	{
		Play.Start(3);
		Assert.True(Play.UntilControl());
		// The puzzle team comes on time: the map speeds up toward 8, the player stops firing and catches with a box of 6.
		Team puzzle = Data.GetEnemyTeam(3).Find(t => t.id == 2003);
		Func<PuzzleEngine[]> engines = () => MainScript.puzzles == null ? new PuzzleEngine[0] : MainScript.Puzzles.kind.GetComponentsInChildren<PuzzleEngine>();
		Assert.True(Run.Until(() => engines().Length == 1, 24 * 60));
		Assert.InRange(EnemyRunner.Runtime, puzzle.time, puzzle.time + 0.05f);
		Assert.True(PuzzleEngine.isPuzzle);
		Assert.False(Player.CanAttack);
		Assert.Equal(Vector3.one * 6, PlayerBox());
		Assert.Equal(8, Run.Field<float>(Map.me, "fastScale"));

		// The board slides in; touching the player it lays its tiles, which the player picks up for 10 each. A second
		// after the board has passed the engine goes and the player's box is back.
		int score = MainScript.Score;
		Puzzle board = engines()[0].puzzles[0];
		Assert.True(Run.Until(() => board == null, 24 * 4));
		Assert.Equal(score + 4 * 10, MainScript.Score);
		Assert.True(Run.Until(() => engines().Length == 0, 24 * 2));
		Assert.Equal(Vector3.one * 2, PlayerBox());

		// The stones end the sprint: the map at normal speed, firing on, the small box; the player shoots them.
		Func<List<Enemy>> stones = () => Play.Enemies().FindAll(e => e.tag == "Stone");
		var seen = new List<Enemy>();
		Assert.True(Run.Until(() => stones().Count > 0, 24 * 60));
		Assert.True(Player.CanAttack);
		Assert.Equal(Vector3.one * 0.2f, PlayerBox());
		Assert.Equal(1, Run.Field<float>(Map.me, "fastScale"));
		Assert.True(Run.Until(() => { foreach (Enemy e in stones()) if (!seen.Contains(e)) seen.Add(e); return seen.Count == 3 && seen.TrueForAll(e => e == null); }, 24 * 20));
		Assert.All(seen, e => Assert.Equal(0, Play.Hp(e)));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void StonesDuringAPuzzleHoldItsSprintAndTheLastOneGoneResumesIt()
	{
		Play.Start(3, () => Play.Load("Prefabs/Puzzle/1").GetComponent<PuzzleEngine>().time = 60);
		Assert.True(Play.UntilControl());
		EnemyRunner.IsRun = false;
		List<Team> teams = Data.GetEnemyTeam(3);
		MainScript.CreateTeam(teams.Find(t => t.id == 2003));
		Assert.Equal(Vector3.one * 6, PlayerBox());
		MainScript.CreateTeam(teams.Find(t => t.type == 40));
		Assert.Equal(Vector3.one * 0.2f, PlayerBox());
		Assert.True(Player.CanAttack);
		Assert.Equal(1, Run.Field<float>(Map.me, "fastScale"));
		Enemy stone = MainScript.enemys.kind.GetComponentInChildren<Enemy>();
		Assert.True(Run.Until(() => stone == null, 24 * 10));
		Assert.Equal(Vector3.one * 6, PlayerBox());
		Assert.False(Player.CanAttack);
		Assert.Equal(5, Run.Field<float>(Map.me, "fastScale"));
	}

	[Fact]
	public void ABoardOfLargerTilesGivesEachTileACatchOfItsOwnSize()
	{
		Play.Start(3);
		Assert.True(Play.UntilControl());
		EnemyRunner.IsRun = false;
		MainScript.CreateTeam(Data.GetEnemyTeam(3).Find(t => t.id == 2003));
		Puzzle board = MainScript.Puzzles.kind.GetComponentInChildren<Puzzle>();
		board.SetSize(2, 2);
		board.UpdatePuzzles();
		BoxCollider tile = Run.Field<GameObject[]>(board, "puzzles")[0].GetComponent<BoxCollider>();
		Assert.Equal(Vector3.one * 2, Vector3.Scale(tile.size, tile.transform.lossyScale));
	}

	[Fact]
	public void AStoryRankAfterAChallengeRankIsPlayedAsAStory()
	{
		Play.Start(3, () => Game.GameMode = Game.GameModeEnum.ChallengeMode);
		Assert.False(Game.IsChallengeMode);
		Assert.Null(ChallengeEngine.me);
	}

	[Fact]
	public void ChallengeRankTimesEachLimbAndChainsItsThreeBossesToTheEnd()
	{
		Play.Start(2, Strong);
		Assert.True(Game.IsChallengeMode);
		ChallengeEngine clock = ChallengeEngine.me;
		Assert.NotNull(clock);
		Assert.True(Play.UntilControl());
		Touch();
		Assert.Equal(new[] { 64, 65, 66 }, Data.GetEnemyTeam(2).FindAll(t => t.type > 60).ConvertAll(t => t.type));
		for (int k = 0; k < 3; k++)
		{
			// Each boss comes after its warning; its limb's clock starts at the limb's limit once the limb is up, and
			// its HP bar shows (hidden when the boss before it emptied its limb).
			Assert.True(Chase(null, () => Bosses().Count == 1 && Bosses()[0] && Bosses()[0].name == "" + (64 + k)));
			Enemy boss = Bosses()[0];
			Limb limb = Limbs(boss)[0];
			Assert.True(Run.Until(() => limb.enabled, 24 * 6));
			Assert.True(Run.Until(() => GameObject.Find("UI Root (3D)/Global/BossHp"), 2));
			Assert.Equal(15, clock.ChallengeTime);
			Assert.Equal(k + 1, clock.ChallengePhase);
			PlayerLoop.Run(24);
			Assert.Equal(14, clock.ChallengeClock, 1);
			int gold = MainScript.ThisRank.GoldCount;
			Assert.True(Chase(boss, () => Play.Hp(limb) == 0));
			Assert.True(MainScript.ThisRank.GoldCount > gold);
			if (k == 2) break;
			// It flies to the middle and goes; the player is taken to the middle without control until the next boss's
			// banner.
			Assert.True(Run.Until(() => boss == null, 24 * 3));
			Assert.Equal(k + 1, clock.BossIndex);
			Assert.False(Player.CanControl);
			Assert.True(Run.Until(() => UI.IsWarning(), 24));
			PlayerLoop.Run(24 * 3);
			Assert.Equal(new Vector3(0, 20, -10), Player.Instance.transform.position);
			Assert.False(Player.CanControl);
			Assert.True(Run.Until(() => Player.CanControl, 24 * 4));
			Assert.Equal("" + (65 + k), Bosses()[0].name);
		}
		Assert.True(Run.Until(() => MainScript.ThisRank.IsFinished, 24 * 5));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void AChainBossEmptiedWhileHoveringStillFliesToTheMiddleAndGoes()
	{
		Play.Start(2);
		Assert.True(Play.UntilControl());
		EnemyRunner.IsRun = false;
		MainScript.CreateTeam(Data.GetEnemyTeam(2).Find(t => t.type == 64));
		Enemy boss = Bosses()[0];
		Limb limb = Limbs(boss)[0];
		Assert.True(Run.Until(() => limb.enabled && Run.Field<float>(boss, "waitTime") > 0, 24 * 20));
		Hurt(limb, 1e6f);
		Assert.True(Run.Until(() => boss == null, 24 * 4));
	}

	[Fact]
	public void ChallengeClockStopsWhenABossLimbIsEmptiedRewardsTheTimeLeftAndRunsOutIntoTheRelivePackageTip()
	{
		Play.Start(2, () => { foreach (int type in new[] { 64, 65 }) Play.Load("Prefabs/Enemy/" + type).GetComponentInChildren<Limb>().limitTime = 3; });
		Assert.True(Play.UntilControl());
		EnemyRunner.IsRun = false;
		List<Team> teams = Data.GetEnemyTeam(2);
		MainScript.CreateTeam(teams.Find(t => t.type == 64));
		ChallengeEngine clock = ChallengeEngine.me;
		Enemy boss = Bosses()[0];
		Limb limb = Limbs(boss)[0];
		Assert.True(Run.Until(() => limb.enabled, 24 * 6));
		Assert.InRange(clock.ChallengeClock, 2.9f, 3);
		PlayerLoop.Run(24);
		Assert.Equal(2, clock.ChallengeClock, 1);

		// Emptying the limb pays (base + whole seconds left squared) x phase / 2 + base - 500 (base 500 in phase 1)
		// and stops the clock while the boss goes.
		int gold = MainScript.ThisRank.GoldCount;
		Hurt(limb, 1e6f);
		float left = clock.ChallengeClock;
		int s = (int)Math.Round(left, MidpointRounding.ToEven);
		Assert.Equal(gold + (500 + s * s) / 2, MainScript.ThisRank.GoldCount);
		Assert.True(Run.Until(() => boss == null, 24 * 3));
		Assert.Equal(left, clock.ChallengeClock);

		// The next boss's limb up restarts it at its limit; nobody shoots, so it runs out with the boss still there.
		MainScript.CreateTeam(teams.Find(t => t.type == 65));
		Limb next = Limbs(Bosses()[0])[0];
		Assert.True(Run.Until(() => next.enabled, 24 * 6));
		Assert.InRange(clock.ChallengeClock, 2.9f, 3);
		Assert.Equal(2, clock.ChallengePhase);
		Assert.False(TipShown(FixedTip.TipType.BuyRelivePackage));
		Assert.True(Run.Until(() => float.IsNaN(clock.ChallengeClock), 24 * 4));
		Assert.True(TipShown(FixedTip.TipType.BuyRelivePackage));
	}
}
