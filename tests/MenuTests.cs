// Menu jobs from the start, through the game's code as the example joins it: daily reward, main menu, choose plane,
// choose wing and records kept across a restart; then the rules they rest on.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests
{
	/// <summary>A prefs file holding the given int records, as an earlier run would have left it.</summary>
	static string Prefs(params (string key, int value)[] records)
	{
		string file = Path.GetTempFileName();
		// UseFile must come before the SetInt calls so the records go into this file. A later
		// Run.Start(file) then reads them as saved data, and a SetString made after Prefs returns
		// also lands here.
		PlayerPrefs.UseFile(file);
		foreach (var r in records) PlayerPrefs.SetInt(r.key, r.value);
		return file;
	}

	/// <summary>Clicks the button as the example's "click" does, then lets its tweens finish (2.5 s).</summary>
	static void Click(string name)
	{
		// Program.Click returns false when no clickable button has that name. Passing the name as
		// the message shows which click failed.
		Assert.True(Program.Click(name), name);
		// 60 frames are 2.5 s at the 24 frames per second that the tests count in.
		PlayerLoop.Run(60);
	}

	/// <summary>A fresh start up to the main menu, claiming today's reward when the Daily screen comes.</summary>
	static void ToMenu(string prefs = null)
	{
		Run.Start(prefs);
		// Both states are accepted because the Daily screen only comes when today's reward is
		// still unclaimed. After a claim on the same prefs file, a restart goes straight to the
		// menu.
		Assert.True(Run.Until(() => Scene.state == Scene.ST_DAILY || Scene.state == Scene.ST_MENU));
		if (Scene.state == Scene.ST_DAILY) Click("Receive");
		Assert.Equal(Scene.ST_MENU, Scene.state);
	}

	/// <summary>Menu "Start" leads to the rank screen; its "Plane Up" or "Wing Unlock" to the choose screens.</summary>
	static void ToChoose(string button, string prefs = null)
	{
		ToMenu(prefs);
		Click("Start");
		Assert.Equal(Scene.ST_RANK, Scene.state);
		Click(button);
	}

	/// <summary>
	/// Runs the action with Console output redirected, and returns what was written. This is how
	/// calls to the Android activity, which appear only as console lines, are checked.
	/// </summary>
	static string Logged(Action action)
	{
		TextWriter stdout = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		// The finally restores the real Console.Out even if the action throws, so later output is
		// not swallowed into this log.
		try { action(); } finally { Console.SetOut(stdout); }
		return log.ToString();
	}

	[Fact]
	public void DailyClaimAddsTodaysGoldAndKeepsTheStreak()
	{
		string prefs = Prefs();
		ToMenu(prefs);
		// 1000 starting gold plus the day-one reward of 500.
		Assert.Equal(1000 + 500, MainScript.money);
		// The gold total is saved under the key "1000", so this reads the saved money, not a
		// constant.
		Assert.Equal(1500, PlayerPrefs.GetInt("1000"));
		Assert.Equal(1, PlayerPrefs.GetInt("Daily|ComboDay"));
		// The claim is keyed by DateTime.Today's text, so a record for another day does not count
		// as today's.
		Assert.Equal("Received", PlayerPrefs.GetString("Daily|" + DateTime.Today));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void MainMenuButtonsToggleMusicShowAboutAndQuitThroughTheAndroidLink()
	{
		ToMenu();
		string log = Logged(() => { Click("Charts"); Click("More"); });
		Assert.Contains("activity.showRank()", log);
		Assert.Contains("activity.moreGame()", log);
		// One Music click turns both music and sound off, and a second turns both back on.
		Click("Music");
		Assert.False(Sound.openMusic);
		Assert.False(Sound.openSound);
		Click("Music");
		Assert.True(Sound.openMusic && Sound.openSound);
		Click("About");
		Assert.Equal(Scene.ST_ABOUT, Scene.state);
		// Back from About returns to the menu. Back on the menu only asks the activity to quit, so
		// the run stays on the menu and Start still works.
		Assert.True(Program.Run("back", ""));
		Assert.Equal(Scene.ST_MENU, Scene.state);
		Assert.Contains("activity.appQuit()", Logged(() => Program.Run("back", "")));
		Click("Start");
		Assert.Equal(Scene.ST_RANK, Scene.state);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void ChoosePlaneUnlocksWithGoldAndUpgradesOneLevelThenToTheTop()
	{
		// 110000 saved gold plus the 500 daily reward gives the 110500 used below.
		ToChoose("Plane Up", Prefs(("1000", 110000)));
		Assert.Equal(Scene.ST_CHOOSEPLANE, Scene.state);
		Click("Right");
		Assert.Equal(1, Player.planeType);
		Click("Unlock");
		Click("Confirm");
		// The record under key "121" becomes 1 once plane 1 is unlocked.
		Assert.Equal(1, PlayerPrefs.GetInt("121"));
		Assert.Equal(110500 - 40656, MainScript.money);
		// Upgrading plane 1 from level 0 to 1 costs 2000. "Full" then buys levels 2 to 5 at 4000,
		// 8000, 16000 and 32000, so the final gold is 110500 - 40656 - 2000 - 60000 = 7844.
		Click("Upgrade");
		Assert.Equal(1, PlaneData.GetInstance(1).Upgrade);
		Assert.Equal(110500 - 40656 - 2000, MainScript.money);
		Click("Full");
		Click("Confirm");
		Assert.Equal(5, PlayerPrefs.GetInt("Plane|1|Upgrade"));
		// Reading the saved key checks that the spend was written to prefs, not only to
		// MainScript.money.
		Assert.Equal(110500 - 40656 - 2000 - (4000 + 8000 + 16000 + 32000), PlayerPrefs.GetInt("1000"));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void ChoosePlaneTurnsToTheNextPlaneWithItsPriceAndBack()
	{
		ToChoose("Plane Up");
		Click("Right");
		Assert.Equal(1, Player.planeType);
		// Only the plane in front has its Rotate component enabled. Turning away disables the
		// previous plane's Rotate.
		Assert.True(SceneObject.GameObjects["Plane1"].GetComponent<Rotate>().enabled);
		Assert.False(SceneObject.GameObjects["Plane0"].GetComponent<Rotate>().enabled);
		Assert.Contains("Gold Number/4 [4]", Program.Show());		// 40656 to unlock
		Click("Left");
		Assert.Equal(0, Player.planeType);
		Assert.True(SceneObject.GameObjects["Plane0"].GetComponent<Rotate>().enabled);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void ChooseWingUnlocksWithGoldAndEquipsOnLeaving()
	{
		// 20000 saved plus the 500 daily reward gives 20500. Wing 2 costs 12000, leaving 8500.
		ToChoose("Wing Unlock", Prefs(("1000", 20000)));
		Assert.Equal(Scene.ST_CHOOSEWING, Scene.state);
		Click("Frame 2");
		Assert.Equal(2, Player.wingType);
		Click("Unlock");
		Click("Confirm");
		Assert.True(Data.WingDatas[2].Unlock);
		Assert.Equal(20500 - 12000, MainScript.money);
		// Leaving with X equips the chosen wing by saving its index under "Son".
		Click("X");
		Assert.Equal(Scene.ST_RANK, Scene.state);
		Assert.Equal(2, PlayerPrefs.GetInt("Son"));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void OnceTheFirstGiftIsReceivedTheRankScreenHidesItsObjectAndStillOpens()
	{
		string prefs = Prefs();
		// Set before the start, so the rank screen is built with the gift already received.
		Record.GiftReceive = true;
		ToMenu(prefs);
		Click("Start");
		Assert.Equal(Scene.ST_RANK, Scene.state);
		Assert.False(SceneObject.GameObjects["FirstGiftOfRank"].active);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void AButtonMadeForAClickGoesAfterItSoTheUnpaidFirstGiftPanelGrantsNothing()
	{
		ToMenu();
		// The daily "Receive" button is gone once it has been clicked.
		Assert.DoesNotContain("Receive", Program.Show());
		Click("Start");
		Click("First Gift");
		Assert.Equal(Scene.ST_GIFT_FIRST, Scene.state);
		// The first-gift panel's "Button" is not clickable without payment, so the money stays at
		// the 1500 from the first start and the gift stays unreceived.
		Assert.False(Program.Click("Button"));
		Assert.Equal(1500, MainScript.money);
		Assert.False(Record.GiftReceive);
	}

	[Fact]
	public void RecordsSurviveARestart()
	{
		string prefs = Prefs();
		ToChoose("Plane Up", prefs);
		Click("Upgrade");
		// The skill count is kept now so that the value after the restart can be compared with it.
		int skills = Player.skillNum;
		// PassRank unlocks only the next rank: ranks[1] opens while ranks[2] stays locked.
		MainScript.PassRank();
		Data.WingDatas[1].Unlock = true;
		MainScript.bigGiftWizard = 2;
		Record.SaveGiftWizard();
		// The restart uses the same prefs file, so everything saved above must be read back from
		// it.
		Run.Start(prefs);
		bool daily = false;
		// The |= keeps daily true once the Daily screen has been seen in any frame, even if a
		// later frame moves on to the menu.
		Assert.True(Run.Until(() => (daily |= Scene.state == Scene.ST_DAILY) || Scene.state == Scene.ST_MENU));
		Assert.False(daily);
		// Plane 0's first upgrade costs 1000, taken from the 1500.
		Assert.Equal(1500 - 1000, MainScript.money);
		Assert.Equal(1, PlaneData.GetInstance(0).Upgrade);
		Assert.Equal(skills, Player.skillNum);
		Assert.True(MainScript.ranks[1].Unlock);
		Assert.False(MainScript.ranks[2].Unlock);
		Assert.True(Data.WingDatas[1].Unlock);
		Assert.False(Data.WingDatas[2].Unlock);
		Assert.Equal(2, MainScript.bigGiftWizard);
		Assert.Equal(1, PlayerPrefs.GetInt("Daily|ComboDay"));
	}

	[Fact]
	public void DailyStreakCarriesOnFromYesterdayWrapsAfterDaySevenAndRestartsAfterAMissedDay()
	{
		string prefs = Prefs(("Daily|ComboDay", 6));
		// Written after Prefs, so it goes into the same file. A claim yesterday makes today the
		// seventh day of the streak.
		PlayerPrefs.SetString("Daily|" + DateTime.Today.AddDays(-1), "Received");
		ToMenu(prefs);
		// Day seven: gold, skills and shields, then the streak wraps to the first day.
		Assert.Equal(1000 + 2000, MainScript.money);
		// Two starting skills and two starting shields, plus two of each from the day-seven
		// reward.
		Assert.Equal(2 + 2, PlayerPrefs.GetInt("SkillNum"));
		Assert.Equal(2 + 2, PlayerPrefs.GetInt("ShieldNum"));
		Assert.Equal(0, PlayerPrefs.GetInt("Daily|ComboDay"));

		// A new prefs file, so the gold starts again from 1000. A claim two days ago breaks the
		// streak, and today pays the day-one 500.
		prefs = Prefs(("Daily|ComboDay", 3));
		PlayerPrefs.SetString("Daily|" + DateTime.Today.AddDays(-2), "Received");
		ToMenu(prefs);
		Assert.Equal(1000 + 500, MainScript.money);
		Assert.Equal(1, PlayerPrefs.GetInt("Daily|ComboDay"));
	}

	[Fact]
	public void UpgradeStopsAtLevelFive()
	{
		// The plane is already at level 5. With 100500 gold, neither Upgrade nor Full spends
		// anything or opens a tip.
		ToChoose("Plane Up", Prefs(("Plane|0|Upgrade", 5), ("1000", 100000)));
		Click("Upgrade");
		Click("Full");
		Assert.Equal(100500, MainScript.money);
		Assert.Equal(5, PlaneData.GetInstance(0).Upgrade);
		Assert.False(FixedTip.HasActiveTip);
	}

	[Fact]
	public void ShortGoldOpensTheGoldTipForTheShortfallAndAnUnpaidPackGrantsNothing()
	{
		ToChoose("Plane Up");
		Click("Right");
		Click("Unlock");
		Click("Confirm");
		// 40656 - 1500 gold short: the smallest pack that covers it.
		Assert.Equal("44000", FixedTip.GetTip(FixedTip.TipType.BuyGold).Number);
		// Confirming the gold pack makes a pay request. Unanswered, it leaves no pending payment
		// and no click lock, and grants no gold or plane.
		Click("Confirm");
		Assert.False(AndroidLinker.me.isPay);
		Assert.False(UI.me.clickScreen);
		Assert.Equal(1500, MainScript.money);
		Assert.False(MainScript.IsUnlockPlane(1));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void LeavingWithALockedPlaneOrWingInFrontKeepsTheLastChosenOne()
	{
		ToChoose("Plane Up");
		Click("Right");
		Click("Next");
		Assert.Equal(Scene.ST_RANK, Scene.state);
		// The -1 default shows that "Parent" was written, and written as the last unlocked plane 0
		// rather than the locked plane 1 in front.
		Assert.Equal(0, PlayerPrefs.GetInt("Parent", -1));

		ToChoose("Wing Unlock");
		Click("Frame 3");
		Click("X");
		Assert.Equal(Scene.ST_RANK, Scene.state);
		// Wing 3 is locked, so the saved wing stays 0.
		Assert.Equal(0, PlayerPrefs.GetInt("Son", -1));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void ClickLockHoldsUntilTheUpgradeAnimationEnds()
	{
		// 10000 saved plus the 500 daily reward gives 10500. One upgrade of plane 0 costs 1000.
		ToChoose("Plane Up", Prefs(("1000", 10000)));
		Assert.True(Program.Click("Upgrade"));
		PlayerLoop.Frame();
		// After one frame the upgrade animation holds the click lock.
		Assert.True(UI.me.clickScreen);
		// Any other tap is swallowed until the level bar has moved: a second upgrade, or leaving.
		Assert.True(Program.Click("Upgrade"));
		Assert.True(Program.Click("Next"));
		PlayerLoop.Frame();
		Assert.Equal(Scene.ST_CHOOSEPLANE, Scene.state);
		// 60 frames let the level bar finish, which releases the lock.
		PlayerLoop.Run(60);
		Assert.False(UI.me.clickScreen);
		Assert.Equal(10500 - 1000, MainScript.money);
		Assert.Equal(1, PlaneData.GetInstance(0).Upgrade);
		Click("Next");
		Assert.Equal(Scene.ST_RANK, Scene.state);
	}
}
