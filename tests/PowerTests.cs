// Play power-ups from the start (issue 9): the skill, shield and anger buttons and their gold purchase (J15), wing
// planes and assist weapons (J16), coin and health pick-up (J18); then the rules they rest on.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PowerTests
{
	static List<Bullet> Shots(string name)
	{
		// Active player shots whose prefab name matches, for example "13" for the wing planes'
		// bullets.
		return new List<Bullet>(Player.BulletMng.kind.GetComponentsInChildren<Bullet>()).FindAll(b => b.name == name);
	}

	/// <summary>A wave of <paramref name="num"/> enemies down a column (the middle one unless given) at once, and one
	/// at 100 s that keeps the rank from ending.</summary>
	static void Waves(int type, int num, int dropItem, float x = 4.5f, float space = 0.4f)
	{
		var column = new[] { new MovePath { speed = 5, point = new[] { MovePath.GetPointer(x, -2), MovePath.GetPointer(x, 4) } } };
		// The second team is a type-1 enemy with no drop, at 100 s.
		EnemyRunner.SetRunners(new List<Team> {
			new Team { type = type, num = num, space = space, dropItem = dropItem, isLookPath = true, paths = column },
			new Team { time = 100, type = 1, num = 1, dropItem = -1, paths = column } });
	}

	static Vector3 Slot(string formation, int i)
	{
		// The world position of slot i in the named formation of the wing positioner.
		return Player.WingsPositioner.GetMember(formation).GetChild(i).position;
	}

	[Fact]
	public void SkillIsBoughtAtItsPriceWhenNoneIsLeftAndAShieldWithTooLittleGoldGoesToAGoldPackThatIsRefused()
	{
		// Set before loading: no skills or shields, and exactly the skill price in gold.
		Play.Start(0, () => { Player.skillNum = 0; Player.shieldNum = 0; MainScript.money = Player.PRICE_SKILL; });
		Assert.True(Play.UntilControl());
		Play.TakeControl();

		Assert.True(Program.Click("Button 必杀"));
		Assert.Equal(0, MainScript.money);
		// With none left, the click buys one at its price and uses it at once, so both gold and
		// count end at 0.
		Assert.Equal(0, Player.skillNum);		// bought, then used at once
		Assert.True(Player.Instance.IsSkill);
		Assert.Contains("Button 必杀/Number/0 [0]", Program.Show());

		Assert.True(Run.Until(() => !Tip.HasActiveTip));	// the purchase's text tip
		// With 0 gold the shield cannot be bought, so the gold-pack tip opens. Confirming it
		// without payment leaves gold, shields and the shield effect as they were.
		Assert.True(Program.Click("Button 盾"));
		Assert.Contains("\"支付2元购买22000金币\"", Program.Show());
		Assert.True(Program.Click("Confirm"));
		PlayerLoop.Run(24);
		Assert.Equal(0, MainScript.money);
		Assert.Equal(0, Player.shieldNum);
		Assert.False(SkillShield.IsEnable);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	/// <summary>Plane 0: homing shots from either side; plane 1: fireballs flying in before the area damage; plane 2:
	/// blasts along its path. Each hurts every enemy up, off the line of fire too.</summary>
	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	[InlineData(2)]
	public void EachPlanesSkillHurtsEveryEnemyUp(int plane)
	{
		Play.Start(0, () => { MainScript.planeUnlock[plane] = 1; Player.planeType = plane; });
		Assert.True(Play.UntilControl());
		Play.TakeControl();
		// Three type-1 enemies at once (spacing 0) in column 1, not the middle column 4.5.
		Waves(1, 3, -1, 1, 0);
		Assert.True(Run.Until(() => Play.Enemies().Count == 3, 24));
		Assert.True(Program.Click("Button 必杀"));
		// The skill must kill all three within two seconds.
		Assert.True(Run.Until(() => Play.Enemies().Count == 0, 48));
		Assert.Equal(3, MainScript.ThisRank.KillCount);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void WingsTakeTheirSlotsAndFireAndTheAngerButtonOnAFullMeterMovesThemAndAddsAimingTurretsUntilAngerEnds()
	{
		Play.Start(0);
		Assert.True(Play.UntilControl());
		WingPlane[] wings = Player.Instance.wingPlanes;
		Assert.Equal(2, wings.Length);
		// Without anger, each wing plane sits exactly on its slot of the "Wing_0" formation.
		for (int i = 0; i < 2; i++) Assert.Equal(Slot("Wing_0", i), wings[i].transform.position);

		Waves(1, 40, -1);
		Play.TakeControl();
		Assert.True(Run.Until(() => Shots("13").Count > 0, 48));
		// A wing bullet deals the plane's attack times the wing's attack ratio, halved.
		Assert.Equal(Player.PlaneDat.Atk * Player.WingDat.AtkRatio / 2, Run.Field<float>(Shots("13")[0], "atk"), 3);

		// Each kill charges 5 (rank 0) x plane score x wing score x 0.011 = 550 of the 10000 the button needs.
		Assert.True(Run.Until(() => UI.isBoom, 24 * 20));
		// 10000 / 550 ≈ 18.2, so the nineteenth kill fills the meter. A twentieth kill may land
		// before the check.
		Assert.InRange(MainScript.ThisRank.KillCount, 19, 20);
		Assert.True(Program.Click("Button 狂暴"));
		Assert.True(Run.Until(() => Player.Instance.IsAnger, 48));
		Assert.Equal(Player.WP_INDEX_ANGER, Player.Instance.weaponIndex);
		PlayerLoop.Run(48);
		// 48 frames after anger starts, each wing plane is within 0.1 of its slot in the anger
		// formation.
		for (int i = 0; i < 2; i++) Assert.True(Vector3.Distance(Slot("Wing_0_Anger", i), wings[i].transform.position) < 0.1f);
		// Two enemies at once off the player's column: each turret aims at one of them.
		AI[] turrets = Player.Instance.transform.Find("Flyer").GetComponentsInChildren<AI>();
		// Anger adds exactly two aiming turrets, as AI components under the player's "Flyer".
		Assert.Equal(2, turrets.Length);
		Waves(1, 2, -1, 1, 0);
		Assert.True(Run.Until(() => System.Array.TrueForAll(turrets, t => t.target && t.target.active && t.target.GetComponent<Enemy>()), 24));
		Assert.NotEqual(turrets[0].target, turrets[1].target);

		float start = Time.time;
		Assert.True(Run.Until(() => !Player.Instance.IsAnger, 24 * 12));
		// The 2 adds back the two seconds run after anger began and before the start mark. The
		// total should match the first anger duration within 0.1 s.
		Assert.InRange(Time.time - start + 2, Player.angerDuration[0] - 0.1f, Player.angerDuration[0] + 0.1f);
		Assert.Equal(0, Player.Instance.weaponIndex);
		// When anger ends, the weapon index returns to 0, the turrets are removed and the wings go
		// back to their normal slots.
		Assert.Empty(Player.Instance.transform.Find("Flyer").GetComponentsInChildren<AI>());
		PlayerLoop.Run(48);
		for (int i = 0; i < 2; i++) Assert.True(Vector3.Distance(Slot("Wing_0", i), wings[i].transform.position) < 0.1f);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	/// <summary>The test drive upgrades the plane in the round (to 5: assist level 2); anger ends on that level's
	/// assist weapon.</summary>
	[Fact]
	public void AnUpgradeInTheRoundKeepsItsAssistWeaponWhenAngerEnds()
	{
		Play.Start(0);
		Assert.True(Play.UntilControl());
		Transform body = Player.Instance.transform.Find("Flyer");
		// Upgrading to 5 in the round changes which model the "Flyer" holds.
		Player.Instance.UpgradePlane(5, true, true);
		Player.Instance.SetAnger();
		PlayerLoop.Frame();
		// Assert.Single over a Transform enumerates its children. During anger the only child is
		// the level-3 model. After anger it is the level-2 model, not the model from before the
		// upgrade.
		Assert.Equal("Plane0Level3(Clone)", ((Transform)Assert.Single(body)).name);
		Assert.True(Run.Until(() => !Player.Instance.IsAnger, 24 * 12));
		PlayerLoop.Frame();
		Assert.Equal("Plane0Level2(Clone)", ((Transform)Assert.Single(body)).name);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void AKilledDropperLeavesCoinsThatFlyToThePlayerAndAHealthCapsuleThatHealsHalfTheMaximum()
	{
		Play.Start(0);
		Assert.True(Play.UntilControl());
		// One type-10 enemy with drop item 0, which leaves a health capsule as well as coins.
		Waves(10, 1, 0);
		Play.TakeControl();
		Player.Instance.Hurt(200);
		float hurt = Play.Hp(Player.Instance);

		Transform health = null;
		// TryGetValue keeps the wait from throwing while there is no "Health" entry yet.
		Assert.True(Run.Until(() => Item.fathers.TryGetValue("Health", out health) && health.childCount > 0, 24 * 8));
		int coins = Item.fathers["money"].childCount;
		Assert.Equal(Run.Field<int>(Data.GetLife(1), "gold"), coins);
		Play.DragTo(health.GetChild(0).position);
		Assert.True(Run.Until(() => health.childCount == 0, 24));
		// Collecting the capsule heals half of the maximum HP on top of the HP after the 200
		// damage.
		Assert.Equal(hurt + Player.Instance.life.HpMax / 2, Play.Hp(Player.Instance));

		Assert.True(Run.Until(() => MainScript.Score == 10 * coins, 24 * 4));
		// Once the score counts every coin, no Money component is still active.
		Assert.Empty(Item.fathers["money"].GetComponentsInChildren<Money>());
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void APaidGoldPackForAPlayPurchaseAddsItsGoldThenBuysTheItemAtItsPriceAndGivesPlayBack()
	{
		Play.Start(0, () =>
		{
			Player.shieldNum = 0;
			// One gold short of the shield price, with no shields left.
			MainScript.money = Player.PRICE_SHIELD - 1;
		});
		Assert.True(Play.UntilControl());
		Play.TakeControl();
		Assert.True(Program.Click("Button 盾"));
		// The gold-pack tip stops time and takes control away.
		Assert.Equal(0, Time.timeScale);
		Assert.False(Player.CanControl);

		// From here the Android stub answers payment requests as paid.
		AndroidJavaObject.TestAnswersPaid = true;
		Assert.True(Program.Click("Confirm"));
		Assert.True(Run.Until(() => SkillShield.IsEnable, 24));
		// (price - 1) + GOLDS[0] - price = GOLDS[0] - 1: the pack's gold is added, then the shield
		// is bought and used at once.
		Assert.Equal(Player.PRICE_SHIELD - 1 + Android.GOLDS[0] - Player.PRICE_SHIELD, MainScript.money);
		Assert.Equal(0, Player.shieldNum);
		Assert.True(Player.CanControl && Player.IsControl);
		Assert.Equal(1, Time.timeScale);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void AWiderItemColliderReachesCoinsFartherOffAndGoesBackToTheSizeBeforeItAndACollectedCoinIsReused()
	{
		Play.Start(0);
		Assert.True(Play.UntilControl());
		Vector3 beside = Player.Instance.transform.position + new Vector3(2.5f, 0, 3);
		GameObject passing = Item.AddItem(Item.MONEY, beside);
		// With the default collider, a coin 2.5 to the side and 3 ahead drifts 8 past the player
		// and stays active.
		Assert.True(Run.Until(() => passing.transform.position.z < beside.z - 8, 24 * 4));
		Assert.True(passing.active);

		Player.Instance.SetItemColliderSize(Vector3.one * 6);
		// The second call with the same size must not overwrite the size remembered from before
		// the first call.
		Player.Instance.SetItemColliderSize(Vector3.one * 6);
		GameObject taken = Item.AddItem(Item.MONEY, beside);
		Assert.True(Run.Until(() => !taken.active, 24 * 4));
		Assert.Equal(10, MainScript.Score);
		// The collected coin goes back to its pool, and the next AddItem returns the same object.
		Assert.Same(taken, Item.AddItem(Item.MONEY, beside));

		Player.Instance.SetItemColliderSize(Player.Instance.LastItemColliderSize);
		// Restoring LastItemColliderSize brings back the original size, 2 on each axis.
		Assert.Equal(Vector3.one * 2, Player.Instance.GetComponent<BoxCollider>().size);
	}
}
