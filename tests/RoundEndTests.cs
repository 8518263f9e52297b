// Round end jobs from the start (issue 9): the pause menu (J19); hurt, death and the relive and test-drive offers
// (J20); the win with statistics, the next rank and the record screen (J21); then the rules they rest on.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class RoundEndTests
{
	/// <summary>A wave of small enemies diving one a second onto the player's spot and staying there (a last path of
	/// one point starts no flight): each rams the player (100 damage) and dies on it.</summary>
	static void Ram(int num)
	{
		Vector3 spot = new Vector3(0, 20, -5);
		EnemyRunner.SetRunners(new List<Team> { new Team { type = 2, num = num, space = 1, paths = new[] {
			new MovePath { speed = 10, point = new[] { spot + Vector3.forward * 20, spot } }, new MovePath { point = new[] { spot } } } } });
	}

	static void Click(string button, Func<bool> until)
	{
		Assert.True(Program.Click(button), button);
		Assert.True(Run.Until(until, 3000), button);
	}

	/// <summary>Plays the rank until rams kill the player, then declines the relive: the statistics of a lost round.</summary>
	static void Lose(int rank)
	{
		Play.Start(rank);
		Assert.True(Play.UntilControl());
		Ram(3);
		Assert.True(Run.Until(() => Tip.HasActiveTip));
		Click("X", () => Scene.state == Scene.ST_STATISTICS);
	}

	[Fact]
	public void BackKeyPausesMusicAndSoundGoOffResumeCountsDownRestartReplaysAndMenuLeavesForTheRanks()
	{
		Play.Start(1);
		Assert.True(Play.UntilControl());
		Assert.True(Run.Until(() => Play.Hp(Player.Instance) < 300));

		// Paused within the hit's slow-down.
		Program.Run("back", "");
		Assert.Equal(Scene.ST_MIDMENU, Scene.state);
		Assert.Equal(0, Time.timeScale);
		float runtime = EnemyRunner.Runtime;
		PlayerLoop.Run(24);
		Assert.Equal(runtime, EnemyRunner.Runtime);
		Program.Click("0");
		Program.Click("1");
		Assert.False(Sound.openMusic || Sound.openSound);
		Assert.Contains("Midmenu/Panel/BG/Left/0 [2]", Program.Show());
		Click("4", () => Scene.state == Scene.ST_321GO);
		Assert.True(Run.Until(() => Scene.state == Scene.ST_PLAY && Player.CanControl, 24 * 4));
		Assert.Equal(1, Time.timeScale);
		Assert.True(Run.Until(() => EnemyRunner.Runtime > runtime, 2));

		Program.Run("back", "");
		PlayerLoop.Run(24);
		Click("2", () => Scene.state == Scene.ST_READY);
		Assert.True(Play.UntilControl());
		Assert.Equal(300, Play.Hp(Player.Instance));
		Assert.True(EnemyRunner.Runtime < runtime);

		Program.Run("back", "");
		PlayerLoop.Run(24);
		Click("3", () => Scene.state == Scene.ST_RANK);
		Assert.Equal("choosePlane", Application.loadedLevelName);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void RamsHurtAndKillTheDeathEffectOffersReliveUnpaidItStaysAndDecliningEndsTheRoundUnfinished()
	{
		Play.Start(1);
		Assert.True(Play.UntilControl());
		Ram(3);
		UISprite hpBar = SceneObject.GameObjects["Sprite Hp"].GetComponent<UISprite>();
		Assert.True(Run.Until(() => Play.Hp(Player.Instance) < 300));
		Assert.Equal(200, Play.Hp(Player.Instance));
		Assert.NotNull(Run.Field<Index[]>(typeof(UI), "indexs")[9]);
		Assert.True(Run.Until(() => Math.Abs(hpBar.fillAmount - 2 / 3f) < 1e-4f, 24 * 2));
		Assert.True(Run.Until(() => Player.Instance.IsDead()));
		Assert.False(Player.CanControl);
		Assert.False(Tip.HasActiveTip);

		Assert.True(Run.Until(() => Tip.HasActiveTip, 24 * 5));
		Assert.Equal(0, Time.timeScale);
		Assert.Contains("Tip/BuyRelive/Panel/Info \"支付2元立即复活\"", Program.Show());
		Click("Confirm", () => AndroidLinker.me.isPay);
		Assert.Equal(Android.PAY_RELIVE, AndroidLinker.thisMsgId);
		Assert.True(Run.Until(() => !AndroidLinker.me.isPay, 30));
		PlayerLoop.Run(24);
		Assert.True(Tip.HasActiveTip && Player.Instance.IsDead());

		int money = MainScript.money, collected = MainScript.Score;
		Click("X", () => Scene.state == Scene.ST_STATISTICS);
		Assert.False(MainScript.ThisRank.IsFinished);
		Assert.Contains("Statistics/Panel/Title [1]", Program.Show());
		Assert.False(MainScript.ranks[2].Unlock);
		Assert.Equal(money + Score(MainScript.ThisRank, collected) / 12, MainScript.money);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void DyingAgainOnARankPastFiveOffersTheTestDriveWhoseUnpaidEndGivesThePlaneBackAndWins()
	{
		Lose(6);
		Assert.Equal(6, MainScript.lastDead);
		Click("Restart", () => Scene.state == Scene.ST_READY);
		Assert.True(Play.UntilControl());
		Ram(3);
		Assert.True(Run.Until(() => Scene.state == Scene.ST_TESTDRIVE));
		Assert.False(Tip.HasActiveTip);
		Assert.Equal(0, MainScript.lastDead);

		Click("Button", () => Scene.state == Scene.ST_PLAY);
		Assert.True(MainScript.isTestDriving);
		Assert.Equal(2, Player.planeType);
		Assert.Equal(5, Data.PlaneDatas[2].Upgrade);
		Assert.Contains("Play/Panel/Icon [5-3]", Program.Show());
		Assert.True(Run.Until(() => Scene.state == Scene.ST_TESTDRIVEOVER));
		Click("Button", () => Scene.state == Scene.ST_PLAY);
		Assert.Equal(0, Player.planeType);
		Assert.False(MainScript.IsUnlockPlane(2));
		Assert.Equal(0, Data.PlaneDatas[2].Upgrade);
		Assert.True(Run.Until(() => Scene.state == Scene.ST_STATISTICS));
		Assert.True(MainScript.ThisRank.IsFinished);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void AfterRankFourTheWingGuideTakesOnlyTheRankButton()
	{
		Lose(4);
		Assert.True(MainScript.playerWizardWingToggle);
		PlayerLoop.Run(24 * 3);		// the counters have run and the screen takes touches
		Assert.True(Program.Click("Plane"));
		Assert.False(Run.Until(() => Scene.state != Scene.ST_STATISTICS, 24 * 3));
		Click("Rank", () => Scene.state == Scene.ST_RANK);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	/// <summary>The statistics score: base (if finished) plus collected score, times the rank, plane and wing
	/// ratios, then times (60 + best combo) %.</summary>
	static int Score(Rank rank, int collected)
	{
		int sb = (int)(((rank.IsFinished ? rank.BaseScore : 0) + collected) * (rank.ScoreRatio / 100f * Player.PlaneDat.Score / 100f * Player.WingDat.Score / 100f));
		return (int)((60 + MainScript.ComboMax) / 100f * sb);
	}

	/// <summary>Plays the rank firing from the middle until the win screen; the collected score.</summary>
	static int Win()
	{
		Assert.True(Play.UntilControl());
		Play.DragTo(new Vector3(0, 20, -10));
		Assert.True(Run.Until(() => Scene.state == Scene.ST_WIN, 24 * 120));
		Assert.True(MainScript.ThisRank.IsFinished);
		return MainScript.Score;
	}

	[Fact]
	public void WinCountsScoreAndGoldUnlocksTheNextRankShowsTheRecordAndAllIsKeptOverARestart()
	{
		string prefs = System.IO.Path.GetTempFileName();
		Play.Start(1, null, prefs);
		int money = MainScript.money;
		Rank rank = MainScript.ThisRank;
		int score = Score(rank, Win()), gold = score / 12;
		UILabel info = GameObject.Find("UI Root (3D)/Global/Statistics/Panel/Info").GetComponent<UILabel>();
		Assert.True(MainScript.ComboMax > 1);
		Assert.True(Run.Until(() => Scene.state == Scene.ST_STATISTICS, 24 * 5));
		Assert.Equal(money + gold, MainScript.money);
		Assert.True(MainScript.ranks[2].Unlock);

		Assert.True(Run.Until(() => Scene.state == Scene.ST_RECORD, 24 * 3));
		Assert.Equal("击落 " + rank.KillCount + " 连击 " + MainScript.ComboMax + " 得分 " + score + " 最高 " + score + " 累计 " + score + " 金币 " + gold, info.text);
		Assert.Equal(score, rank.ScoreMax);
		Click("Cancel", () => Scene.state == Scene.ST_STATISTICS);
		PlayerLoop.Run(24);
		Assert.Equal(money + gold, MainScript.money);
		Click("Button Forward", () => Scene.state == Scene.ST_RANK);
		Assert.Empty(PlayerLoop.Exceptions);

		Run.Start(prefs);
		Assert.True(MainScript.ranks[2].Unlock);
		Assert.False(MainScript.ranks[3].Unlock);
		Assert.Equal(score, MainScript.ranks[1].ScoreMax);
		Assert.Equal(money + gold, MainScript.money);
	}

	[Fact]
	public void StatisticsGiftDoesNotPayAgainAndARestartedRoundScoresWithItsOwnBestCombo()
	{
		Play.Start(1);
		Win();
		Assert.True(Run.Until(() => Scene.state == Scene.ST_RECORD, 24 * 10));
		Click("Cancel", () => Scene.state == Scene.ST_STATISTICS);
		PlayerLoop.Run(24);
		int money = MainScript.money;
		Click("Super Gift", () => Scene.state == Scene.ST_GIFT);
		PlayerLoop.Run(24);
		Click("X", () => Scene.state == Scene.ST_STATISTICS);
		PlayerLoop.Run(24);
		Assert.Equal(money, MainScript.money);

		// The restarted round scores with a best combo of its own, not the 50 in a row before it.
		MainScript.Combo = 50;
		MainScript.Combo = 0;
		Click("Restart", () => Scene.state == Scene.ST_READY);
		int collected = Win();
		Assert.InRange(MainScript.ComboMax, 1, 49);
		Assert.True(Run.Until(() => Scene.state == Scene.ST_STATISTICS, 24 * 5));
		Assert.Equal(Score(MainScript.ThisRank, collected), MainScript.Score);
		Assert.Empty(PlayerLoop.Exceptions);
	}
}
