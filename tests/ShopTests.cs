// Jobs J6-J9 through the game's own code as the example drives it (rank and equipment screens, shop, lottery, gifts
// and pay points), then the rules they rest on.
using UnityEngine;
using Xunit;

public class ShopTests
{
	const string RankPanel = "UI Root (3D)/Global Panel/Choose Rank/Private/Panel/";
	const string Turntable = "UI Root (3D)/Global Panel/Lottery/Panel/Circle/Turntable";

	/// <summary>A fresh start through Daily and the menu's "Start" to the rank screen. Scene content built here: the
	/// rank map's focus and start holders, whose UIParam names the marker moved onto the chosen rank.</summary>
	static void ToRank(System.Action beforeStart = null)
	{
		Run.Start();
		Assert.True(Run.Until(() => Scene.state == Scene.ST_DAILY));
		Tap("Receive");
		if (beforeStart != null) beforeStart();
		Tap("Start");
		Assert.Equal(Scene.ST_RANK, Scene.state);
	}

	/// <summary>Clicks a button by name and runs frames until the UI takes clicks again.</summary>
	static void Tap(string button)
	{
		Assert.True(Program.Click(button), button);
		Assert.True(Run.Until(() => !UI.me.clickScreen, 400), button + " keeps the click lock");
	}

	/// <summary>Clicks a pay button: pay point <paramref name="id"/> goes to the billing SDK, and its answer frees the
	/// linker and the UI again.</summary>
	static void Pay(string button, int id)
	{
		Assert.True(Program.Click(button), button);
		Assert.Equal(id, AndroidLinker.thisMsgId);
		Assert.True(AndroidLinker.me.isPay && AndroidLinker.IsSend());
		Assert.True(Run.Until(() => !AndroidLinker.me.isPay && !AndroidLinker.IsSend() && !UI.me.clickScreen, 200));
	}

	static string FocusedIcon()
	{
		return GameObject.Find(RankPanel + "Focus").GetComponent<UIParam>().gameObjectParam.transform.parent.parent.name;
	}

	[Fact]
	public void RankScreenShowsEquipmentAndStartsTheRoundOnPlay()
	{
		ToRank();
		Assert.Equal(0, MainScript.gameRank);
		Assert.Equal("Rank Icon 23", FocusedIcon());
		Tap("Box");
		Assert.Equal(Scene.ST_EQUIPMENT, Scene.state);
		string shown = Program.Show();
		Assert.Contains("Property/Atk/Label \"60/100\"", shown);
		Assert.Contains("Frame/SkillNumber/2 [2]", shown);
		Tap("X");
		Assert.Equal(Scene.ST_RANK, Scene.state);
		Assert.Empty(PlayerLoop.Exceptions);
		Assert.True(Program.Click("Start"));
		Assert.True(Run.Until(() => Application.loadedLevelName == "play"));
		Assert.Equal(Scene.ST_PLAY, Scene.state);
	}

	[Fact]
	public void ShopSellsASkillForGoldAndRefusesAShieldWithoutEnough()
	{
		ToRank();
		Tap("Shop");
		Assert.Equal(Scene.ST_SHOP, Scene.state);
		MainScript.money = 11500;
		Tap("BuySkill");
		Assert.Equal(1500, MainScript.money);
		Assert.Equal(3, Player.skillNum);
		Assert.Contains("Form Top/Number/3 [3]", Program.Show());
		Tap("BuyShield");
		Assert.Equal(1500, MainScript.money);
		Assert.Equal(2, Player.shieldNum);
		Assert.Equal(1500, PlayerPrefs.GetInt("1000"));
		Assert.Equal(3, PlayerPrefs.GetInt("SkillNum"));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	/// <summary>Money, skills and shields each of the wheel's six sectors gives.</summary>
	static readonly int[,] Prizes = { { 0, 0, 1 }, { 10000, 0, 0 }, { 3000, 0, 0 }, { 0, 1, 1 }, { 0, 1, 0 }, { 1000, 0, 0 } };

	/// <summary>Spins (what <paramref name="spin"/> clicks); the prize granted must be the sector the wheel stops at.</summary>
	static void Spin(int cost, System.Action spin)
	{
		int money = MainScript.money, skills = Player.skillNum, shields = Player.shieldNum;
		spin();
		float z = GameObject.Find(Turntable).GetComponent<TweenRotation>().to.z;
		int prize = (6 - (int)(z % 360 / 60)) % 6;
		Assert.Equal(money - cost + Prizes[prize, 0], MainScript.money);
		Assert.Equal(skills + Prizes[prize, 1], Player.skillNum);
		Assert.Equal(shields + Prizes[prize, 2], Player.shieldNum);
	}

	[Fact]
	public void LotteryGivesTheFreeSpinThenAGoldSpinTheWheelsPrize()
	{
		ToRank();
		MainScript.FreeLottery = 1;
		Tap("Treasure");
		Assert.Equal(Scene.ST_LOTTERY, Scene.state);
		Spin(0, () => Tap("Free Lottery"));
		Assert.Equal(0, MainScript.FreeLottery);
		Assert.False(Program.Click("Free Lottery"));
		MainScript.money = 4500;
		Spin(3000, () => Tap("Gold Lottery"));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void EveryMenuPayPointIsAnsweredUnpaidAndGrantsNothing()
	{
		// A sale armed as a clear of rank 5 leaves it; the rank screen starts it.
		ToRank(() => Record.Write(Record.Keys.EnableFlashGift, true));
		Tap("Plane Up");
		Tap("Full");
		Pay("Confirm", 11);
		Tap("Shop");
		Pay("Gold2", 8);
		Tap("Gift Right");
		Assert.Equal(Scene.ST_GIFT, Scene.state);
		Pay("Button", 5);
		Assert.Equal(Scene.ST_SHOP, Scene.state);
		Tap("Lottery");
		Tap("Gold Lottery");
		Assert.Contains("BuyGold/Panel/Info \"支付2元购买22000金币\"", Program.Show());
		Pay("Confirm", 6);
		Assert.DoesNotContain("BuyGold", Program.Show());
		Assert.Empty(GameObject.Find(Turntable).GetComponents<TweenRotation>());
		Tap("Flash Sale");
		Assert.Equal(Scene.ST_FLASHSALE, Scene.state);
		Pay("Button", 16);
		Assert.Equal(1500, MainScript.money);
		Assert.Equal(0, PlaneData.GetInstance(0).Upgrade);
		Assert.False(MainScript.IsUnlockPlane(2) || Data.WingDatas[3].Unlock || Data.WingDatas[4].Unlock || Record.GiftChance);
		foreach (int id in new[] { 5, 6, 8, 11, 16 }) Assert.Equal(0, PlayerPrefs.GetInt("paypoint" + id));
		// No failed request leaves a handler behind for the next paid one (a full upgrade's success, say).
		Assert.True(AndroidLinker.me.onSuccess == null && AndroidLinker.me.onFail == null && AndroidLinker.me.onCancel == null);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void RankFocusGoesToTheHighestUnlockedRankAndFollowsTapsOnUnlockedOnes()
	{
		ToRank(() => { for (int i = 1; i <= 3; i++) MainScript.ranks[i].Unlock = true; });
		Assert.Equal(3, MainScript.gameRank);
		Assert.Equal("Rank Icon 20", FocusedIcon());
		Tap("Rank Icon 22");
		Assert.Equal(1, MainScript.gameRank);
		Assert.Equal("Rank Icon 22", FocusedIcon());
		Tap("Rank Icon 10");
		Assert.Equal(1, MainScript.gameRank);
		Assert.Equal("Rank Icon 22", FocusedIcon());
		// A locked plane cannot start a round: the first unlocked one flies.
		Player.planeType = 2;
		Assert.True(Program.Click("Start"));
		Assert.True(Run.Until(() => Application.loadedLevelName == "play"));
		Assert.Equal(0, Player.planeType);
		Assert.Equal(1, MainScript.gameRank);
	}

	[Fact]
	public void EachNewlyUnlockedRankShowsItsOwnIdAfterItsUnlockAnimation()
	{
		Run.Start();
		Assert.True(Run.Until(() => Scene.state == Scene.ST_DAILY));
		Tap("Receive");
		MainScript.ranks[0].UnlockAnmt = true;
		MainScript.ranks[1].Unlock = MainScript.ranks[2].Unlock = true;
		Assert.True(Program.Click("Start"));
		GameObject[] ids = new GameObject[3];
		for (int r = 0; r < 3; r++)
		{
			ids[r] = GameObject.Find(RankPanel + "Scroll View/UIGrid/Rank Icon " + (Rank.STORY_RANKMAX - r) + "/Bottom/RankId");
			ids[r].active = false;
		}
		PlayerLoop.Run(48);
		Assert.False(ids[0].active);		// its animation played before
		Assert.True(ids[1].active && ids[2].active);
		Assert.True(MainScript.ranks[1].UnlockAnmt && MainScript.ranks[2].UnlockAnmt);
	}

	[Fact]
	public void LinkerTakesOneRequestAtATimeAndCountsOnlyPaidOnes()
	{
		Run.Start();
		Assert.True(Run.Until(() => Scene.state == Scene.ST_DAILY));
		int fails = 0;
		AndroidLinker.me.onFail += () => fails++;
		AndroidLinker.me.SendMessage(16);
		Assert.False(AndroidLinker.CanSendMessage(5));
		AndroidLinker.me.SendMessage(15);
		Assert.Equal(16, AndroidLinker.thisMsgId);
		// The answer comes a second later; off the play screens the game takes it 0.5 s after that.
		PlayerLoop.Run(26);
		Assert.True(AndroidLinker.IsSend());
		Assert.True(Run.Until(() => !AndroidLinker.IsSend(), 15));
		Assert.Equal(1, fails);
		Assert.False(AndroidLinker.me.isPay);
		Assert.True(AndroidLinker.CanSendMessage(16));
		AndroidJavaObject.TestAnswersPaid = true;
		AndroidLinker.me.SendMessage(16);
		Assert.True(Run.Until(() => !AndroidLinker.IsSend(), 40));
		Assert.True(Data.WingDatas[4].Unlock && Record.GiftChance);
		Assert.Equal(1, PlayerPrefs.GetInt("paypoint16"));
		Assert.False(AndroidLinker.CanSendMessage(16));
		Assert.Equal(1, fails);
	}

	[Fact]
	public void GoldShortfallOffersTheSmallestCoveringPackAndAPaidOneRetriesTheSpin()
	{
		ToRank();
		Tap("Treasure");
		foreach (var (need, id, offer) in new[] { (22001, 7, "支付4元购买44000金币"), (250001, 10, "支付20元购买250000金币") })
		{
			UI.InitGoldTip(need, null);
			Assert.Contains(offer, Program.Show());
			Pay("Confirm", id);
			Assert.True(Run.Until(() => !Program.Show().Contains("BuyGold")));
		}
		AndroidJavaObject.TestAnswersPaid = true;
		Spin(3000 - 22000, () => { Tap("Gold Lottery"); Assert.Contains("支付2元购买22000金币", Program.Show()); Pay("Confirm", 6); });
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void APaidPackOpensTheFirstGiftWhichGivesOnce()
	{
		ToRank();
		Tap("Shop");
		Assert.False(Program.Click("Gift Left"));
		AndroidJavaObject.TestAnswersPaid = true;
		Pay("Gold0", 6);
		Assert.Equal(23500, MainScript.money);
		Tap("Gift Left");
		Assert.Equal(Scene.ST_GIFT_FIRST, Scene.state);
		Tap("Button");
		Assert.Equal(Scene.ST_SHOP, Scene.state);
		Assert.Equal(33500, MainScript.money);
		Assert.Equal(4, Player.skillNum);
		Assert.Equal(4, Player.shieldNum);
		Assert.False(Program.Click("Gift Left"));
		Assert.Empty(PlayerLoop.Exceptions);
	}
}
