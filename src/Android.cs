/*
 * Links the game to the Android host activity for payments, ranking, quitting and text tips. The
 * activity reports each payment result to SendSuccess, SendFaild or SendCancel with a PAY_* id.
 * SendSuccess grants the reward and saves Record. OnPayPause sets isPay and freezes play in states
 * 3, 18 and 20. OnPayResume then sets procPayResume, so the next GameResume returns at once.
 * Otherwise GameResume restores play according to Scene.state.
 */
using UnityEngine;
using System;

public class Android : AndroidLinker
{
	/// <summary>
	/// Gold granted by the gold purchases: ids 6 through 10 add GOLDS[0] through GOLDS[4], so id 8
	/// adds 90000.
	/// </summary>
	public static int[] GOLDS = new int[5] { 22000, 44000, 90000, 140000, 250000 };
	public static int[] GRMB = new int[5] { 2, 4, 8, 12, 20 };
	public const byte PF_UNICOM = 0;
	public const byte PF_CT = 1;
	public const byte PF_CMCC_MM = 2;

	public const byte PF_MOPO = 3;

	/// <summary>
	/// Payment ids arrive as msgId in the success, failure and cancel handlers. SendSuccess
	/// switches on their numeric values, so renumbering one changes which reward is granted.
	/// </summary>
	public const int PAY_GAME = 0;
	public const int PAY_SKILL = 1;
	public const int PAY_SHIELD = 2;
	public const int PAY_RELIVE = 3;
	public const int PAY_RELIVEPACK = 4;
	public const int PAY_PACK = 5;
	public const int PAY_GOLD_25G = 6;
	public const int PAY_GOLD_60G = 7;
	public const int PAY_GOLD_120G = 8;
	public const int PAY_GOLD_200G = 9;
	public const int PAY_GOLD_350G = 10;
	public const int PAY_UPGRADE_PLANE_0 = 11;
	public const int PAY_UPGRADE_PLANE_1 = 12;
	public const int PAY_UPGRADE_PLANE_2 = 13;
	public const int PAY_UNLOCK_PLANE = 14;
	public const int PAY_UNLOCK_WING = 15;
	public const int PAY_FLASHSALE = 16;
	public const int PAY_TEST_DRIVE = 17;
	/// <summary>
	/// Log line built by the payment handlers: each handler overwrites it, then appends what was
	/// granted.
	/// </summary>
	private String messageInfo;
	/// <summary>
	/// Set by OnPayResume and consumed by the next GameResume, which then returns without touching
	/// state.
	/// </summary>
	private bool procPayResume;
	/// <summary>
	/// Only platform value 2 (PF_CMCC_MM) is forwarded to the activity's sendSDKMessage with false.
	/// Any other platform returns false.
	/// </summary>
	internal override bool SendMessageByOtherPlatform (byte platform, int msgId)
	{
		switch (platform) {
		case 2:
			activity.Call ("sendSDKMessage", msgId, false);
			return true;
		default:
			return false;
		}
	}
	/// <summary>
	/// The answer comes straight from the activity's isRepeatMessage for this payment id.
	/// </summary>
	public override bool IsRepeat (int msgId)
	{
		return activity.Call<bool> ("isRepeatMessage", new object[] {
												msgId
										});
	}

	/// <summary>
	/// For every id, including unlisted ones, this sets Record.GiftChance, saves the record and
	/// calls UI.me.msg after the switch. The grants are therefore written by that single save.
	/// </summary>
	internal override void SendSuccess (int msgId)
	{
		messageInfo = "Galtavia-SendSuccess >> ID = " + msgId;
		switch (msgId) {
		case 0:
			// Id 0 also moves the scene on, depending on where the purchase was made. From state 2
			// it goes to state 3; from state 1 it enters challenge mode with state 11. Both
			// branches add 10000 gold.
			if (Scene.LastState == 2) {
				UI.me.FreeChooseRank ();
				Scene.SetNextState (3);
			} else if (Scene.LastState == 1) {
				Record.Load ();
				UI.me.guiTxs ["Title"].gameObject.active = false;
				Game.GameMode = Game.GameModeEnum.ChallengeMode;
				Scene.SetNextState (PAY_UPGRADE_PLANE_0);
				UI.me.FreeMenu ();
			}

			messageInfo += "|ActiveGame|Gold+10000";
			MainScript.money += 10000;
			break;
		case 3:
			UI.me.reLive ();
			break;
		// The revive pack adds 2 skills and 2 shields, sets game speed 1 and calls role.Bring. In
		// challenge mode it also refills the clock to the full ChallengeTime.
		case 4:
			Player.skillNum += 2;
			Player.shieldNum += 2;
			MainScript.SetGameSpeed (1);
			MainScript.me.role.Bring ();
			messageInfo += "|RelivePack|skillNum+2|shieldNum+2|Bring";
			if (Game.IsChallengeMode) {
				ChallengeEngine.me.ChallengeClock = ChallengeEngine.me.ChallengeTime;
			}
			break;
		case 1:
			Player.skillNum += 4;
			break;
		case 2:
			Player.shieldNum += 4;
			break;
		// Besides 20000 gold, this unlocks plane slot 2 and wing 3 and hides the second gift
		// offer.
		case 5:
			MainScript.money += 20000;
			MainScript.planeUnlock [2] = 1;
			Data.WingDatas [3].Unlock = true;
			Record.Gift2Visible = false;
			messageInfo += "|BuySuperPack|Gold+20000|SkillNum+4|ShieldNum+4";
			break;
		case 6:
			MainScript.money += GOLDS [0];
			messageInfo += "|BuyGold|Gold+" + GOLDS [0];
			break;
		case 7:
			MainScript.money += GOLDS [1];
			messageInfo += "|BuyGold|Gold+" + GOLDS [1];
			break;
		case 8:
			MainScript.money += GOLDS [2];
			messageInfo += "|BuyGold|Gold+" + GOLDS [2];
			break;
		case 9:
			MainScript.money += GOLDS [3];
			messageInfo += "|BuyGold|Gold+" + GOLDS [3];
			break;
		case 10:
			MainScript.money += GOLDS [4];
			messageInfo += "|BuyGold|Gold+" + GOLDS [4];
			break;
		// The flash sale unlocks wing 4, equips it and clears the sale window by passing default
		// DateTime values for both ends.
		case 16:
			Data.WingDatas [4].Unlock = true;
			Player.wingType = 4;
			UI.me.SetFlashsale (default(DateTime), default(DateTime));
			UI.me.UpdateCountdownMini ();
			messageInfo += "|Flashsale|UnlockWing 5";
			break;
		// Ids 14 and 17 share one grant: plane slot 2 is unlocked and the second gift is hidden.
		case 14:
		case 17:
			MainScript.planeUnlock [2] = 1;
			Record.Gift2Visible = false;
			messageInfo += "|PAY_UNLOCK_PLANE|UnlockPlane 3";
			break;
		case 15:
			Data.WingDatas [4].Unlock = true;
			messageInfo += "|PAY_UNLOCK_WING|UnlockWing 5";
			break;
		}
		Debug.Log (messageInfo);
		Record.GiftChance = true;
		Record.Save ();
		UI.me.msg ();
	}

	/// <summary>
	/// Only id 0 has a fallback. From state 5 on rank 1, or in challenge mode, it calls
	/// StatisticsToOther(1); from state 1 it rebuilds the menu. Other ids only log.
	/// </summary>
	internal override void SendFaild (int msgId)
	{
		messageInfo = "Zoeten计费-发送失败了>> 计费ID = " + msgId;
		
		switch (msgId) {
		case 0:
			if (Scene.LastState == 5 && MainScript.gameRank == 1) {
				UI.me.StatisticsToOther (1);
			} else if (Game.IsChallengeMode) {
				UI.me.StatisticsToOther (1);
			} else if (Scene.LastState == 1) {
				UI.me.InitMenu ();
			}
			break;
		case 3:
			break;
		}
		Debug.Log (messageInfo);
		UI.me.msg ();
		
	}
	/// <summary>
	/// A cancelled payment goes through the failure handler, so UI.me.msg runs twice.
	/// </summary>
	internal override void SendCancel (int msgId)
	{
		SendFaild (msgId);
		UI.me.msg ();
	}

	/// <summary>
	/// Does nothing while a payment is in progress, and skips one call after OnPayResume, which
	/// already restored play. Otherwise state 18 returns to the middle menu in state 4, state 3
	/// unfreezes unless a tip is showing, and state 20 gives control back.
	/// </summary>
	internal override void GameResume ()
	{
		if (isPay)
			return;
		
		if (procPayResume) {
			procPayResume = false;
			return;
		}
		switch (Scene.state) {
		case 18:
			UI.me.Free321Go2Midmenu ();
			UI.me.resetLock ();
			Scene.SetState ((byte)4);
			break;
		case 3:
			if (!Tip.HasActiveTip) {
				// At stage phase 3 the play panel fades out and the scene moves to state 4 instead
				// of resuming.
				if (Player.stagePhase == 3) {
					UI.UIEffect (GameObject.Find ("UI Root (3D)/Global/Play"), UI.PanelEffectType.FadeOut, false);
					Scene.SetState ((byte)4);
				} else {
					MainScript.SetGameSpeed (1);
					Sound.Continue ();
				}
				UI.me.resetLock ();
			}
			break;
		case 20:
			Player.IsControl = true;
			Player.CanControl = true;
			MainScript.SetGameSpeed (1);
			break;
		case 21:
			break;
		case 4:
			break;
		default:
			Sound.Continue ();
			break;
		}
		UI.me.msg ();
	}

	internal override void GamePause ()
	{

	}

	/// <summary>
	/// Marks the payment as in progress and, in states 3, 18 and 20, takes input away and sets game
	/// speed 3. OnPayResume undoes this.
	/// </summary>
	internal override void OnPayPause ()
	{
		isPay = true;
		print (">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>> OnPayPause");
		Sound.Pause ();
		if (Scene.IsState (3) || Scene.IsState (18) || Scene.IsState (20)) {
			Player.IsControl = false;
			Player.CanControl = false;
			MainScript.SetGameSpeed (3);
		}
		
	}

	/// <summary>
	/// procPayResume is set first so the GameResume that follows is skipped. In state 3, isPay
	/// stays true.
	/// </summary>
	internal override void OnPayResume ()
	{
		print ("@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@ OnPayResume");

		procPayResume = true;
		if (!Scene.IsState (3))
			isPay = false;
		switch (Scene.state) {
		case 3:
			bool tip = Tip.HasActiveTip;
			if (tip) {
				Sound.Continue ();
				break;
			}
			MainScript.SetGameSpeed (1);
			// Control comes back only to a living player; a dead player keeps input locked.
			if (!Player.Instance.IsDead ()) {
				Player.CanControl = true;
				Player.IsControl = true;
				UI.me.resetLock ();
			}
			Sound.Continue ();
			break;
		default:
			Sound.Continue ();
			break;
		}
	}

	public static void ShowRank ()
	{
		activity.Call<bool> ("showRank", new object[] { });
	}
	//直接退出游戏
	public static void doQuit ()
	{
		activity.Call ("appQuit", new object[] { });
	}
	/// <summary>
	/// Returns true only when curPos is greater than prePos; for example, prePos 5 and curPos 8
	/// gives true. If checkRankPos reports false, both outputs are -1.
	/// </summary>
	public static bool CheckRank (int score, out int pre, out int cur)
	{
		if (activity.Call<bool> ("checkRankPos", new object[] { score })) {
			pre = activity.Get<int> ("prePos");
			cur = activity.Get<int> ("curPos");
			return cur > pre;
		}
		pre = -1;
		cur = -1;
		return false;
	}

	#region callback
	/// <summary>
	/// Expects at least one '#': the parts before and after it go to showRecordRise, so "12#7"
	/// passes "12" and "7". A null or empty string reports an upload failure.
	/// </summary>
	public void CRBack (string arg)
	{
		print ("@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@  CRBack:" + arg);
		if (!String.IsNullOrEmpty (arg) && arg.Length > 0) {
			string[] split = arg.Split (new Char[] { '#' });
			UI.me.showRecordRise (split [0], split [1]);
		} else {
			UI.me.UploadFail ();
		}
	}

	public void appQuit ()
	{
		Application.Quit ();
	}
	#endregion
	/// <summary>
	/// Makes the same activity call as the other overload but ignores the result and the positions.
	/// </summary>
	public static void CheckRank (int score)
	{
		activity.Call<bool> ("checkRankPos", new object[] { score });
	}
	/// <summary>
	/// Adds a parsed, non-negative coin count and saves, so "500" adds 500 and zero is accepted.
	/// Negative, non-numeric or out-of-range text is ignored without saving.
	/// </summary>
	public void RewardCoins (string coins)
	{
		if (!String.IsNullOrEmpty (coins) && coins.Length > 0) {
			int n = 0;
			if (Int32.TryParse (coins, out n) && n > -1) {
				MainScript.money += n;
				Record.Save ();
			}
		}
	}//领取资金
	public void finishTip ()
	{
		UI.me.resetLock ();
	}


	public static void showTextTip (string msg)
	{
		print (" >>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>> call activity");
		activity.Call<bool> ("showTextTip", new object[] { msg });
	}


	/// <summary>
	/// Refreshes the message UI first, then passes the back press to the UI.
	/// </summary>
	public void OnKeyback ()
	{
		UI.me.msg ();
		UI.me.keyBackPressed ();
	}
}
