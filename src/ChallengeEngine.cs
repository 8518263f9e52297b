/*
 * Runs the challenge-mode countdown as a component added to the main camera, reached through the
 * static me field. While not paused, FixedUpdate takes each frame's time off ChallengeClock, and
 * every assignment to the clock raises clockHandler. When the next step would pass zero, the clock
 * becomes NaN, which stops further counting; if enemies remain, the relive-package tip is shown.
 * The component starts paused, so Continue must follow StartChallengeMode before the clock moves.
 */
using System;
using UnityEngine;

public class ChallengeEngine : MonoBehaviour {
	public delegate void ClockHandler();  
	public event ClockHandler clockHandler;
	public static ChallengeEngine me;
	float challengeClock;
	float challengeTime;
	float consumeTime;
	int challengePhase;
	int bossIndex;
	/// <summary>
	/// Starts true, so a newly added engine ignores FixedUpdate until Continue is called.
	/// </summary>
	bool isPause = true;

    public static bool Unlock{
		// The flag is stored as the string form of the bool, and the default "false" is used when
		// no key exists yet.
		get{ return Convert.ToBoolean( PlayerPrefs.GetString(Record.Keys.Challenge_Unlock+string.Empty, "false"));}
		set{ PlayerPrefs.SetString(Record.Keys.Challenge_Unlock+string.Empty, value+string.Empty);}
	}

	public float ChallengeClock {
		get {
			return challengeClock;
		}
		set {
			// Each write raises the event, including the per-frame decrement and the switch to
			// NaN.
			challengeClock = value;
			if (clockHandler != null) {
				clockHandler ();
			}
		}
	}

	internal void SetChallengeTime(float challengeTime) {
		this.challengeTime = challengeTime;
	}

	public int BossIndex{
		get{ return bossIndex;}
		set{ bossIndex = value;}
	}

    public static void StartChallengeMode() {
        me = Camera.main.gameObject.AddComponent<ChallengeEngine>();
   }

	public static void ShowClockInfo(ClockEventArgs clockEventArgs){}

    public static void ShowBossBomb(ClockEventArgs clockEventArgs){}

	public class ClockEventArgs{
		int eventId;
		float triggerTime;
		Texture texture;
		public void OnClockEvnet(){
			// The handler unsubscribes itself once the clock reaches triggerTime, so each instance
			// reacts at most once.
			if (me.ChallengeClock <= triggerTime) {
				ShowClockInfo (this);
				me.clockHandler -= this.OnClockEvnet;
			}
		}
	}

	void FixedUpdate() {
		if (isPause) {
			return;
		}
		UpdateChallengeClock ();
	}

	public float ChallengeTime {
		get {
			return challengeTime;
		}
	}

	public float ConsumeTime {
		get {
			return consumeTime;
		}
		set {
			consumeTime = value;
		}
	}

	public int ChallengePhase {
		get {
			return challengePhase;
		}
		set {
			challengePhase = value;
		}
	}

	public bool IsEnoughPower(float playerPower) {
		int[] powers = new int[] {0,0,0,0,0,911,1042,1173,1304,
		2065,2113,2113,2386,2386,3355,3355,3700,3700,4045
		};

		// ChallengePhase is 1-based, so valid phases run 1 to 19; phase 6 reads index 5 and needs
		// 911 power, and phases 1 to 5 need none.
		return powers[ChallengePhase-1] <= playerPower;

	}

	public static void Pause() {
		me.isPause = true;
	}

	public static void Continue() {
		me.isPause = false;
	}

	private void UpdateChallengeClock() {
		// NaN marks an expired clock, which stays frozen until something assigns a new value.
		if (float.IsNaN (ChallengeClock)) {
			return;
		}
		// Example: with 0.01 left and deltaTime 0.02, the clock becomes NaN instead of going
		// negative.
		if (ChallengeClock - Time.deltaTime >= 0) {
			ChallengeClock -= Time.deltaTime;
		} else {
			ChallengeClock = float.NaN;
			if (MainScript.GetActiveEnemy (true)) { // 檢查畫面上是否還有怪物
				ChallengeFail ();
			}
		}

	}
	void ChallengeFail ()
	{
		UI.InitTip (FixedTip.TipType.BuyRelivePackage, UI.me.TouchTipOfBuyRelivePackage);
	}
    public int GetRewardBase(int phase) {
		int[] rewardBase = new int[] {500,510,520,530,540,600,650,700,750,800,
		800,850,900,950,1000,1000,1060,1120,1180,1240};
		// Out-of-range phases fall back to the first entry, 500; phase 3 gives 520.
		if (phase <= 0 || phase > rewardBase.Length) {
			return rewardBase [0];
		}
		return rewardBase [phase-1];
    }

	public int GetRewardScore(float time) {
		// Time is rounded to an int, capped at 40, then squared: 12.6 gives 169, 50 gives 1600,
		// and NaN gives 0.
		int score = (float.IsNaN(time))?(0):Convert.ToInt32 (time);
		return Mathf.Min (score, 40) * Mathf.Min (score, 40);
    }

	void OnDestroy () {
		me = null;
	}
}
