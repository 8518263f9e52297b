/*
 * Runs a play scene: Awake stores this object in the static `me`, takes the camera's default
 * position from its own transform and finds the boss parent, and Start sets up the chosen rank
 * when the scene is in play state. Update sends first-touch input to the player. FixedUpdate
 * spawns enemies, adds up game time, advances the rank-end timer and clears pooled enemies and
 * bullets about every 15 seconds. Enemies are created through CreateTeam into MemberManager pools
 * or under bossFather, and the lookup helpers search those places for targetable objects. Rank
 * holds per-level run counters and saves unlock flags and best scores in PlayerPrefs under
 * "Rank|<id>|" keys.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 游戏场景总管.
/// </summary>
public class MainScript : GameContraler
{
	/// <summary>
	/// Bounds the loops in GetUnlockPlane and GetLockPlane, and matches the three entries of
	/// planeUnlock and planePrices.
	/// </summary>
	public const byte PLANEMAX = 3;
	public const byte WINGMAX = 5;
	/// <summary>
	/// Speed levels for SetGameSpeed, which maps them to Time.timeScale: slow 0.25, normal 1, fast
	/// 1.5, pause 0, medium 0.5. The numbers are not in speed order, because GS_MEDIUM is 4.
	/// </summary>
	public const byte GS_SLOW = 0;
	public const byte GS_NORMAL = 1;
	public const byte GS_FAST = 2;
	public const byte GS_PAUSE = 3;
	public const byte GS_MEDIUM = 4;
	/// <summary>
	/// CreateEnemy and IsStone compare these strings with GameObject.tag, so they must match tags
	/// defined in the Unity project.
	/// </summary>
	public const string TAG_PLAYER = "Player";
	public const string TAG_PLAYERBULLET = "PlayerBullet";
	public const string TAG_PLAYERLASER = "PlayerLaser";
	public const string TAG_BOSS = "Boss";
	public const string TAG_BOSSCHAIN = "BossChain";
	public const string TAG_ELITE = "Elite";
	public const string TAG_ENEMY = "Enemy";
	public const string TAG_ENEMYBULLET = "EnemyBullet";
	public const string TAG_STONE = "Stone";
	public const string TAG_TRAIL = "Trail";
	public const string TAG_SHIELD = "Shield";
	/// <summary>
	/// Set in Awake. Static methods such as CreateEnemy and CheckRankEnd reach instance members
	/// through it, so they need Awake to have run first.
	/// </summary>
	public static MainScript me;

	#region Component
	/// <summary>
	/// SetBossWar sets this flag. CheckBossWar clears it once no active, living child is left under
	/// bossFather.
	/// </summary>
	public bool isBossWar;
	public Player role;
	/// <summary>
	/// CreateEnemy moves boss objects under this parent. Every enemy lookup scans its children
	/// after the pooled branches.
	/// </summary>
	public static GameObject bossFather;
	/// <summary>
	/// InitEffectFather creates effects and enemys. The Puzzles and enemyBullets properties create
	/// the puzzle and bullet managers lazily.
	/// </summary>
	public static MemberManager effects;
	public static MemberManager enemys;
	public static MemberManager puzzles;
	private static MemberManager mEnemyBullets;
	#endregion

	#region Property
	/// <summary>
	/// The Combo setter raises comboMax. Free resets combo and comboMax, but it leaves comboPower
	/// alone.
	/// </summary>
	private static int combo;
	private static int comboMax;
	private static int comboPower;
	#endregion

	#region Field
	public static int testDrive;
	/// <summary>
	/// These callbacks are invoked through OnEvent, which skips a null one. Free clears the two
	/// combo callbacks.
	/// </summary>
	public static System.Action onMoney;
	public static System.Action onComboUpdate;
	public static System.Action onComboPowerUpdate;
	/// <summary>
	/// Stays null while a rank is running. RankEnd sets it to a 0-to-4 Index, and RunRankEnd
	/// advances it. While it is non-null, CheckRankEnd will not end the rank a second time.
	/// </summary>
	private Index rankEnd;

	/// <summary>
	/// AjustCamera adds this offset along the x axis to defaultPosition.
	/// </summary>
	public static float translateX;
	public static float translateMaxX;
	#endregion

	private void Awake ()
	{
		me = this;
		// Replaces the field's initial (0,45,0) with this object's position, so AjustCamera
		// offsets from wherever the scene object sits.
		defaultPosition = transform.position;
		// If nothing carries this tag, bossFather is null and the enemy lookups return null early.
		bossFather = GameObject.FindWithTag ("BossFather");
		InitEffectFather ();
	}

	/// <summary>
	/// FixedUpdate counts this down. When it drops below zero, both the enemy and bullet pools drop
	/// their branches and the timer resets to destoryDelay, so clearing happens about every 15
	/// seconds of scaled time.
	/// </summary>
	private float destoryTime = 15;
	private float destoryDelay = 15;
	/// <summary>
	/// Fixed spot where warm-up instances are placed before they are destroyed.
	/// </summary>
	private Vector3 preheatPoint = new Vector3 (100, 20, 100);

	/// <summary>
	/// Effect.isFast chooses between a plain manager and one built with Effect.keys and
	/// Effect.names. Each call also replaces the enemys manager with a new one.
	/// </summary>
	public static void InitEffectFather ()
	{
		if (Effect.isFast) {
			effects = new MemberManager ("Effect", "Prefabs/Effect/");
		} else {
			effects = new MemberManager ("Effect", "Prefabs/Effect/", Effect.keys, Effect.names);
		}
		enemys = new MemberManager ("Enemys", "Prefabs/Enemy/");
	}

	private void Start ()
	{
		// Only ST_PLAY sets up the rank and camera. Other states skip setup.
		switch (Scene.state) {
		case Scene.ST_PLAY:
			InitRank ();
			InitCamera ();
			break;
		}
	}

	private void Update ()
	{
		// Input is handled in both the ready and play states. ST_321GO ignores touches.
		switch (Scene.state) {
		case Scene.ST_PLAY:
		case Scene.ST_READY:
			ContralGame ();
			break;
		case Scene.ST_321GO:
			break;
		}
	}

	/// <summary>
	/// CreateEnemy appends every boss it spawns to this list.
	/// </summary>
	internal List<Enemy> boss = new List<Enemy> ();

	private void FixedUpdate ()
	{
		// Only spawning is limited to ST_PLAY. Game time, the rank-end timer and pool clearing run
		// in every state.
		if (Scene.IsState (Scene.ST_PLAY)) {
			UpdateEnemy ();
		}
		gameTime += Time.deltaTime;
		RunRankEnd ();
		if (destoryTime < 0) {
			enemys.DestoryBranchs (false);
			enemyBullets.DestoryBranchs (false);
			destoryTime = destoryDelay;
		} else {
			destoryTime -= Time.deltaTime;
		}
	}

	private void ContralGame ()
	{
		OnTouch ();
	}

	/// <summary>
	/// Index into ranks. ThisRank, Score and AddGold all read ranks[gameRank], so it must stay
	/// within the array.
	/// </summary>
	public static int gameRank = 0;
	public static float gameTime = 0;

	public static Rank ThisRank {
		get { return ranks [gameRank]; }
	}

	/// <summary>
	/// The setter writes to the current rank and pushes the value to the UI. The getter reads the
	/// rank only.
	/// </summary>
	public static int Score {
		get { return ThisRank.Score; }
		set {
			ThisRank.Score = value;
			UI.UpdatePlayScore (value);
		}
	}

	public static int FreeLottery {
		get { return freeLottery; }
		set { freeLottery = value; }
	}

	public static int comboPowerMax = 100;
	public static int isFlashGift = 0;
	public static bool enableFlashGift = false;
	public static bool playerWizardPlane = false;
	public static bool playerWizardPlaneToggle = false;
	public static bool playerWizardWing = false;
	public static bool playerWizardWingToggle = false;
	public static int freeLottery = 0;
	public static int bigGiftWizard = -1;
	public static int lastDead = 0;
	public static bool isTestDriving = false;

	/// <summary>
	/// Rank setup order: the mode and difficulty come first, then the spawner and music, then the
	/// map, and then warm-up of enemies, items and effects.
	/// </summary>
	private void InitRank ()
	{
		// These three rank indices are played in challenge mode, every other rank in story mode.
		if (gameRank == 2 || gameRank == 8 || gameRank == 14) {
			Game.GameMode = Game.GameModeEnum.ChallengeMode;
		} else {
			Game.GameMode = Game.GameModeEnum.StoryMode;
		}
		// Integer division groups ranks in fives. For example, gameRank 7 gives 7/5 = 1, an offset
		// of 0.05 and a difficulty of 0.65. gameRank 14 gives 2, so the difficulty is 0.70.
		float offset = (gameRank / 5) * 0.05f;
		gameDifficulty = 0.6f + offset;

		if (Game.IsChallengeMode) {
			ChallengeEngine.StartChallengeMode ();
		}

		// One team list feeds both the spawner and PreheatEnemy.
		List<Team> list = Data.GetEnemyTeam (gameRank);
		EnemyRunner.SetRunners (list);

		// SetGameSpeed returns early if the level is already normal, so Time.timeScale is left as
		// it is in that case.
		SetGameSpeed (GS_NORMAL);

		Sound.PlayMusic ("scene");
		isBossWar = false;
		CreateMap (ThisRank);
		// The gift count goes back to its default at the start of every rank.
		Player.giftNum = Player.defGiftNum;
		PreheatEnemy (list);
		PreheatItem ();
		PreheatEffect ();
	}

	private static float actionr = 0;
	public static float ActionR {
		get { return actionr; }
		set { actionr = value; }
	}
	public static float gameDifficulty = 1;
	private void CreateMap (Rank rank)
	{
		string[] mapNameArry = new string[] {
			"Tunnel",
			"Tunnel 1"
		};
		// The integer Random.Range excludes its upper bound, so rnd is 0 or 1 and picks one of the
		// two tunnel prefabs.
		int rnd = UnityEngine.Random.Range (0, 2);
		// Boss ranks load a tunnel and remove "Map". Other ranks keep or load "Map", remove the
		// tunnel, and then let Map.me build the layout for gameRank.
		if (rank.RankType == Rank.RankTypeEnum.Boss) {
			CreateAndDestroyMap (mapNameArry [rnd], "Map");
		} else {
			CreateAndDestroyMap ("Map", mapNameArry [rnd]);
			Map.me.CreateMap (gameRank);
		}
	}

	/// <summary>
	/// Works on children of "GroundLayer" by name. It destroys the child named destroy if one
	/// exists. It then loads create from Resources/Prefabs/Map only when no child of that name is
	/// found, so a map already present is reused.
	/// </summary>
	private void CreateAndDestroyMap (string create, string destroy)
	{
		Transform trans = GameObject.Find ("GroundLayer").transform;
		Transform t = trans.FindChild (destroy);
		if (t) {
			Destroy (t.gameObject);
		}

		t = trans.FindChild (create);
		if (!t) {
			Object obj = Resources.Load ("Prefabs/Map/" + create);
			GameObject go = Instantiate (obj) as GameObject;
			t = go.transform;
			t.transform.parent = trans;
		}
	}

	private static int mmoney;
	/// <summary>
	/// The setter fires onMoney on every assignment, even when the value does not change, unlike
	/// Combo.
	/// </summary>
	public static int money {
		get { return mmoney; }
		set {
			mmoney = value;
			OnEvent (onMoney);
		}
	}

	/// <summary>
	/// Creates one keeper for each non-puzzle team type at preheatPoint, so each enemy prefab is
	/// made once before play. It then destroys the branches with the true flag.
	/// </summary>
	private void PreheatEnemy (List<Team> list)
	{
		foreach (Team t in list) {
			if (t.category != Team.CategoryType.Puzzle) {
				enemys.AddKeeper (t.type + string.Empty, string.Empty, "Preheat", preheatPoint);
			}
		}
		enemys.DestoryBranchs (true);
	}

	public static int makings = 0;
	/// <summary>
	/// A nonzero entry means the plane is unlocked, and plane 0 starts unlocked. GetPlanePrice
	/// indexes planePrices with no bounds check.
	/// </summary>
	public static int[] planeUnlock = new int[] {
		1,
		0,
		0
	};
	public static int[] planePrices = new int[] {
		0,
		40656,
		163180
	};

	public static Rank[] ranks {
		get { return Data.Ranks; }
	}

	public static int unlockRank = 1;
	public static int passRank = -1;

	private void PreheatItem ()
	{
		// Adds an upgrader item at preheatPoint and destroys it at once.
		Destroy (Item.AddItem (Item.UPGRADER, preheatPoint));
	}

	private void PreheatEffect ()
	{
		// Adds each effect key once. The coroutine destroys the branches 3 seconds later.
		foreach (byte e in Effect.keys)
			effects.AddMember (e, "Preheat", preheatPoint);
		StartCoroutine (effects.WaitAndDestoryBranchs (3f, true));
	}

	private void InitCamera ()
	{
		translateMaxX = 0;
	}

	public static Vector3 defaultPosition = new Vector3 (0, 45, 0);

	public static int GetPlanePrice (int planeId)
	{
		return planePrices [planeId];
	}

	public static bool HasMoney (int price)
	{
		return money >= price;
	}
	
	/// <summary>
	/// priceOffset is worked out before buying, so a positive value is the shortfall. With price
	/// 500 and money 300 it is 200 and the method returns false. With money 800 it is -300, money
	/// drops to 300, the wing is unlocked and the record is saved.
	/// </summary>
	public static bool BuyWing (int wingId, out int priceOffset)
	{
		int price = Data.WingDatas [wingId].Price;
		priceOffset = price - money;
		if (HasMoney (price)) {
			money -= price;
			Data.WingDatas [wingId].Unlock = true;
			Record.Save ();
			return true;
		}
		return false;
	}

	private bool CanUpdateEnemyRunner ()
	{
		return !role.IsStage ();
	}

	public void UpdateEnemy ()
	{
		EnemyRunner.Run ();
	}

	/// <summary>
	/// Returns at the first active child whose life is not dead. Only when every child is inactive
	/// or dead does it clear isBossWar. It does not change the music.
	/// </summary>
	public void CheckBossWar ()
	{
		foreach (Transform t in bossFather.transform) {
			if (t.gameObject.active && !t.GetComponent<Enemy> ().life.IsDead ())
				return;
		}
		isBossWar = false;
	}

	/// <summary>
	/// 设置BOSS战
	/// </summary>
	/// <param name="isWar">If set to <c>true</c> is war.</param>
	public void SetBossWar (bool isWar)
	{
		// Entering and leaving a boss fight both switch the music and clear pooled enemies and
		// enemy bullets.
		isBossWar = isWar;
		if (isBossWar) {
			Sound.PlayMusic ("boss");
		} else {
			Sound.PlayMusic ("scene" + gameRank);
		}
		enemys.DestoryBranchs (false);
		enemyBullets.DestoryBranchs (false);
	}

	/// <summary>
	/// 创建敌机
	/// </summary>
	public static void CreateTeam (Team runner)
	{
		// The thousands part of the id chooses the kind: 15 / 1000 = 0 is an enemy and 2015 / 1000
		// = 2 is a puzzle. Any other id is printed and skipped, but CreateIndex still goes up.
		switch (runner.id / 1000) {
		case 0:
			CreateEnemy (runner);
			break;
		case 2:
			CreatePuzzle (runner);
			break;
		default:
			print ("Unkown team!");
			break;
		}
		runner.CreateIndex ++;
	}
	
	private static void CreateEnemy (Team runner)
	{
		// Pooled by type string and placed at the first point of the team's first path.
		GameObject go = enemys.AddMember (runner.type + string.Empty,
		                                  runner.type + string.Empty,
		                                  runner.paths [0].point [0]);
		Enemy t = go.GetComponent<Enemy> ();

		t.team = runner;
		t.Bring ();
		// Read before CreateTeam increments CreateIndex, so the enemy keeps the index it was
		// spawned at.
		t.createIndex = runner.CreateIndex;

		switch (go.tag) {
		case TAG_BOSS:
		case TAG_BOSSCHAIN:
			if (runner.type == 35) {
				Map.me.Pause ();
			}
			me.SetBossWar (true);
			// The next boss of a chain ends the change (UI.InitChangeBoss) and gives the player control back.
			if (UI.me.IsChangeBoss) {
				UI.me.IsChangeBoss = false;
				Player.CanControl = true;
			}
			me.boss.Add (t);
			// Moving the boss under bossFather makes it visible to CheckBossWar and to the boss
			// loops in the lookup helpers.
			go.transform.parent = bossFather.transform;
			float waitTime = 5;
			t.SetChangeTime (3, 5);
			t.Wait (waitTime);
			break;

		case TAG_STONE:
			// A stone speeds up the map, shrinks the item collider to 0.2, sets attack on and
			// hides the player's effect-13 keeper.
			Map.me.SetFastMove (-1, 1f, 1);
			Player.Instance.SetItemColliderSize (Vector3.one * 0.2f);
			Player.SetAttack (true);
			GameObject sprint = effects.GetKeeper (13, string.Empty, Player.Instance.transform);
			if (sprint) {
				sprint.SetActiveRecursively (false);
			}
			// Restores the 6-unit collider, the effect, the speed and the attack flag only when a
			// puzzle is still active and no other stone is active. The closure keeps the sprint
			// object it captured.
			t.OnHide += () => {
				if (Puzzles.HasActiveMember () && !GetActiveEnemy (IsStone)) {
					Player.Instance.SetItemColliderSize (Vector3.one * 6);
					if (sprint) {
						sprint.SetActiveRecursively (true);
					}
					Map.me.SetFastMove (-1, 1f, 5);
					Player.SetAttack (false);
				}
			};
			break;
		}
	}

	private static bool IsStone (GameObject temp)
	{
		return temp.tag == TAG_STONE;
	}

	/// <summary>
	/// The puzzle is always added. If a stone is active, the method returns at once and the stone's
	/// settings stay. Otherwise it boosts speed only when SpeedScale is 1, adds the effect-13
	/// keeper and enlarges the item collider. When the last puzzle is destroyed, the collider goes
	/// back to LastItemColliderSize.
	/// </summary>
	private static void CreatePuzzle (Team runner)
	{
		GameObject puzzle = Puzzles.AddMember (runner.type + string.Empty,
		                                      "Puzzle|" + runner.type);
		if (GetActiveEnemy (IsStone))
			return;
		Player.Instance.Attack (true);
		if (Map.me.SpeedScale == 1) {
			Map.me.SetFastMove (-1, 1f, 8);
		}
		Player.SetAttack (false);
		effects.AddKeeper (13, string.Empty, Player.Instance.transform);
		Player.Instance.SetItemColliderSize (Vector3.one * 6);
		PuzzleEngine t = puzzle.GetComponent<PuzzleEngine> ();
		t.onDestroy += () => {
			if (!Puzzles.HasActiveMember ()) {
				if (Player.Instance)
					Player.Instance.SetItemColliderSize (Player.Instance.LastItemColliderSize);
			}
		};
	}
	public static void AjustCamera ()
	{
		Camera.main.transform.position = defaultPosition + translateX * Vector3.right;
	}

	/// <summary>
	/// Each touch handler forwards only touch index 0 to the player, so a second finger is ignored.
	/// </summary>
	public override void OnTouchBegan (GameTouch touch, int touchIndex, float x, float y)
	{
		if (touchIndex != 0)
			return;
		role.OnTouchBegan (touch, x, y);
	}

	public override void OnTouchMoved (GameTouch touch, int touchIndex, float x, float y)
	{
		if (touchIndex != 0)
			return;
		role.OnTouchMoved (touch, x, y);
	}

	public override void OnTouchEnded (GameTouch touch, int touchIndex, float x, float y)
	{
		if (touchIndex != 0)
			return;
		role.OnTouchEnded (touch, x, y);
	}

	public static void SetCameraTranslateX (float scale)
	{		
		translateX = 0;
	}

	public static float GetDistance (Vector3 position)
	{
		return Vector3.Distance (Camera.main.transform.position, position);
	}

	public static Vector3 GetScreenPoint (Vector3 position)
	{
		return Camera.main.WorldToScreenPoint (position);
	}

	public static Vector3 GetWorldPoint (Vector3 position)
	{
		return Camera.main.ScreenToWorldPoint (position);
	}

	public static byte speedLevel = GS_NORMAL;
	public static byte lastSpeedLevel = GS_NORMAL;

	/// <summary>
	/// lastSpeedLevel is written only when the level really changes, so calling again with the same
	/// level keeps the earlier value. An unknown level leaves the time scale at 1.
	/// </summary>
	public static void SetGameSpeed (byte speedLevel)
	{
		if (MainScript.speedLevel == speedLevel) {
			return;
		}
		lastSpeedLevel = MainScript.speedLevel;
		MainScript.speedLevel = speedLevel;
		
		float timeScale = 1;
		switch (speedLevel) {
		case GS_PAUSE:
			timeScale = 0;
			break;
		case GS_SLOW:
			timeScale = 0.25f;
			break;
		case GS_NORMAL:
			break;
		case GS_FAST:
			timeScale = 1.5f;
			break;
		case GS_MEDIUM:
			timeScale = 0.5f;
			break;
		}
		Time.timeScale = timeScale;
	}

	/// <summary>
	/// Does nothing while the player is dead. The rank ends only when no enemy is active and no
	/// rank end is pending. Rank 0 also hides bullets.
	/// </summary>
	public static void CheckRankEnd ()
	{
		if (Player.Instance.IsDead ())
			return;
		if (!me.HasActiveEnemy () && me.rankEnd == null)
		{
			if (gameRank == 0)
				Enemy.HideBullet ();
			me.RankEnd ();
		}
	}

	/// <summary>
	/// Counts any active child in a pool branch or under bossFather. It checks neither colliders
	/// nor life.
	/// </summary>
	public bool HasActiveEnemy ()
	{
		foreach (Transform p in enemys.branchs.Values)
			for (int i = 0; i < p.childCount; i++) {
				if (p.GetChild (i).gameObject.active) {
					return true;
				}
			}
		for (int i = 0; i < bossFather.transform.childCount; i++) {
			if (bossFather.transform.GetChild (i).gameObject.active) {
				return true;
			}
		}
		return false;
	}

	public static void AddGold (int gold)
	{
		ThisRank.GoldCount += gold;
	}

	/// <summary>
	/// The object returned is what can be hit: the child itself when it has a collider, or else the
	/// Enemy's enabled limb when that limb has one. Callers pass the same variable in and out.
	/// </summary>
	private static bool TryActiveEnemy (GameObject child, out GameObject go)
	{
		if (!child.active) {
			go = null;
			return false;
		}
		if (child.collider) {
			go = child;
			return true;
		}
		
		Enemy t = child.GetComponent<Enemy> ();
		if (!t) {
			go = null;
			return false;
		}
		
		go = t.GetEnabledLimb ();
		if (!go || !go.collider) {
			go = null;
			return false;
		}
		return true;
	}

	/// <summary>
	/// Works like TryActiveEnemy but also requires Enemy.IsVisible. The enemy out value may be set
	/// even when the method returns false.
	/// </summary>
	private static bool TryVisibleEnemy (GameObject child, out GameObject go, out Enemy enemy)
	{
		if (!child.active) {
			go = null;
			enemy = null;
			return false;
		}
		
		enemy = child.GetComponent<Enemy> ();
		if (!enemy) {
			go = null;
			return false;
		}
		if (!enemy.IsVisible) {
			go = null;
			return false;
		}
		
		if (enemy.collider) {
			go = child;
			return true;
		}
		
		go = enemy.GetEnabledLimb ();
		if (!go || !go.collider) {
			go = null;
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// The predicate sees the resolved collider object, which may be a limb rather than the root.
	/// IsStone therefore tests that object's tag.
	/// </summary>
	public static GameObject GetActiveEnemy (System.Func<GameObject, bool> func)
	{
		if (enemys == null || !bossFather)
			return null;
		GameObject go;
		foreach (Transform pair in enemys.branchs.Values) {
			for (int i = 0; i < pair.childCount; i++) {
				go = pair.GetChild (i).gameObject;
				if (TryActiveEnemy (go, out go)) {
					if (func (go)) {
						return go;
					}
				}
			}
		}
		for (int i = 0; i < bossFather.transform.childCount; i++) {
			go = bossFather.transform.GetChild (i).gameObject;
			if (TryActiveEnemy (go, out go)) {
				if (func (go)) {
					return go;
				}
			}
		}
		return null;
	}
	
	public static GameObject GetVisibleEnemy (System.Func<GameObject, bool> func)
	{
		if (enemys == null || !bossFather)
			return null;
		GameObject go;
		Enemy e;
		foreach (Transform pair in enemys.branchs.Values) {
			for (int i = 0; i < pair.childCount; i++) {
				go = pair.GetChild (i).gameObject;
				if (TryVisibleEnemy (go, out go, out e)) {
					if (func (go)) {
						return go;
					}
				}
			}
		}
		for (int i = 0; i < bossFather.transform.childCount; i++) {
			go = bossFather.transform.GetChild (i).gameObject;
			if (TryVisibleEnemy (go, out go, out e)) {
				if (func (go)) {
					return go;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Pooled children need their own collider, while boss children only need to be active. With
	/// order false the scan runs backward; for example, with childCount 4 the indices are 3, 2, 1,
	/// 0.
	/// </summary>
	public static GameObject GetActiveEnemyButLimb (bool order)
	{
		if (enemys == null || !bossFather)
			return null;
		foreach (Transform pair in enemys.branchs.Values) {
			if (!pair) {
				continue;
			}
			for (int i = 0; i < pair.childCount; i++) {
				GameObject temp = pair.GetChild (order ? i : pair.childCount - i - 1).gameObject;
				if (temp.active && temp.collider) {
					return temp;
				}
			}
		}
		for (int i = 0; i < bossFather.transform.childCount; i++) {
			GameObject temp = bossFather.transform.GetChild (order ? i : bossFather.transform.childCount - i - 1).gameObject;
			if (temp.active) {
				return temp;
			}
		}
		return null;
	}
	/// <summary>
	/// 按顺序获取一个敌人.
	/// </summary>
	/// <returns>The enemy.</returns>
	public static GameObject GetActiveEnemy (bool order)
	{
		// Pooled limbs must also have an enabled collider. Boss children always resolve through
		// GetEnabledLimb, even when the root has a collider.
		if (enemys == null || !bossFather)
			return null;
		Enemy e;
		GameObject go;
		foreach (Transform pair in enemys.branchs.Values) {
			if (!pair)
				continue;
			for (int i = 0; i < pair.childCount; i++) {
				go = pair.GetChild (order ? i : pair.childCount - i - 1).gameObject;
				if (go.active) {
					if (go.collider) {
						return go;
					} else { 
						e = go.GetComponent<Enemy> ();
						if (!e) {
							continue;
						}
						go = e.GetEnabledLimb ();
						if (!go || !go.collider || !go.collider.enabled) {
							continue;
						}
						return go;
					}
				}
			}
		}
		for (int i = 0; i < bossFather.transform.childCount; i++) {
			go = bossFather.transform.GetChild (order ? i : bossFather.transform.childCount - i - 1).gameObject;
			if (go.active) {
				e = go.GetComponent<Enemy> ();
				if (!e) {
					continue;
				}
				go = e.GetEnabledLimb ();
				if (!go || !go.collider) {
					continue;
				}
				return go;
			}
		}
		return null;
	}

	/// <summary>
	/// Fills up to num slots and repeats the found targets when too few exist. With num 5 and only
	/// A and B found, the array becomes A, B, A, B, A. With no targets it holds only nulls.
	/// </summary>
	public static GameObject[] GetActiveEnemy (int num)
	{
		GameObject[] temp = new GameObject[num];
		if (num == 0 || enemys == null || !bossFather) {
			return temp;
		}
		int index = 0;
		GameObject go;
		foreach (Transform pair in enemys.branchs.Values) {
			for (int i = 0; i < pair.childCount; i++) {
				go = pair.GetChild (i).gameObject;
				if (TryActiveEnemy (go, out go)) {
					temp [index] = go;
					index++;
					if (index >= num) {
						return temp;
					}
				}
			}
		}
		for (int i = 0; i < bossFather.transform.childCount; i++) {
			go = bossFather.transform.GetChild (i).gameObject;
			if (TryActiveEnemy (go, out go)) {
				temp [index] = go;
				index++;
				if (index >= num) {
					return temp;
				}
			}
		}
		if (index > 0) {
			for (int i = index; i < num; i++) {
				temp [i] = temp [(i - index) % index];
			}
		}
		return temp;
	}

	private void RankEnd ()
	{
		// Four units of the Index, advanced by deltaTime, set the delay before the player leaves.
		rankEnd = new Index (0f, 4f);
		rankEnd.SetLastDirection (true);
		ThisRank.IsFinished = true;
		// Portal ranks slide a portal from z 30 to z 9 over 3 seconds, turn the security camera
		// toward "Player/Portal Camera" and fade the ground mask.
		if (ThisRank.IsPortal) {
			GameObject portal = Instantiate (Resources.Load ("Prefabs/Map/Portal")) as GameObject;
			TweenPosition tween = NGUITools.AddMissingComponent<TweenPosition> (portal);
			tween.from = new Vector3 (0, 20, 30);
			tween.to = new Vector3 (0, 20, 9);
			tween.duration = 3;
			tween.animationCurve = Tools.CreateAnimCurve (Tools.AnimCurveName.In0Out0);
			GameObject portalCamera = GameObject.Find ("Player/Portal Camera");
			SecurityCamera.currentScript.TransfromTowards (SecurityCamera.currentScript.transform, portalCamera.transform, 2f);
			GameObject mask = GameObject.Find ("GroundLayer/Mask");
			Material material = mask.renderer.material;
			TweenTime fade = NGUITools.AddMissingComponent<TweenTime> (mask);
			fade.duration = 3;
			fade.onUpdate = (float time, bool isFinished) => {
				// Scales every channel of Color.gray, alpha included, by the tween's time value.
				material.SetColor ("_Color", time * Color.gray);
			};
		}
	}
	
	private void RunRankEnd ()
	{
		if (rankEnd == null) {
			return;
		}
		// In a test drive the overlay is shown once and rankEnd is kept, so IsRankEnd stays true.
		// Otherwise the player leaves the stage and the timer is cleared.
		if (rankEnd.IsEnd () && Scene.IsState (Scene.ST_PLAY)) {
			if (isTestDriving) {
				if (!UI.me.isShowTestDriveOver) {
					UI.me.isShowTestDriveOver = true;
					UI.SetTestDriveOver ();
				}
			} else {
				role.LeaveStage ();
				rankEnd = null;
			}
		} else {
			rankEnd.ToMax (Time.deltaTime);
		}
	}

	public bool IsRankEnd ()
	{
		if (rankEnd == null)
			return false;
		return rankEnd.IsEnd () && Scene.IsState (Scene.ST_PLAY);
	}

	public bool IsWaitingForRankEnd ()
	{
		return rankEnd != null;
	}

	public static void PassRank ()
	{
		// Nothing is unlocked after the last rank.
		if (gameRank + 1 >= ranks.Length)
			return;
		ranks [gameRank + 1].Unlock = true;
	}

	public static bool IsUnlockPlane (int planeId)
	{
		return planeUnlock [planeId] != 0;
	}

	/// <summary>
	/// Charges the price from Player.PlaneDat, marks planeId unlocked and saves the record. When
	/// money is short it changes nothing and returns false.
	/// </summary>
	public static bool UnlockPlane (int planeId)
	{
		int price = Player.PlaneDat.Price;
		if (HasMoney (price)) {
			planeUnlock [planeId] = 1;
			money -= Player.PlaneDat.Price;
			Record.Save ();
			return true;
		}
		return false;
	}

	public static int GetUnlockPlane ()
	{
		// Returns the highest unlocked plane id, or 0 if none is unlocked. GetLockPlane returns
		// the lowest locked id, or -1 when all are unlocked.
		for (int i = PLANEMAX - 1; i >= 0; i--) {
			if (IsUnlockPlane (i)) {
				return i;
			}
		}
		return 0;
	}

	public static int GetLockPlane ()
	{
		for (int i = 0; i < PLANEMAX; i++) {
			if (!IsUnlockPlane (i)) {
				return i;
			}
		}
		return -1;
	}

	public void Free (bool loadScene)
	{
		// Without a scene load, this also removes boss children, the map and bullets by hand. Both
		// paths free the pools, reset rank counters and combo, clear the callbacks and take
		// control away from the player.
		if (!loadScene) {
			Tools.DestoryChirldrens (bossFather);
			Map.Free ();
			Enemy.DestoryAllBullet ();
		}
		MainScript.effects.Free (loadScene);
		MainScript.enemys.Free (loadScene);
		if (puzzles != null) {
			puzzles.Free (loadScene);
		}
		if (mEnemyBullets != null) {
			mEnemyBullets.Free (loadScene);
		}
		ThisRank.Restart ();
		Rank.Free ();
		Item.Free ();
		role.Free ();
		EnemyRunner.Free ();
		gameTime = 0;
		combo = 0;
		comboMax = 0;
		onComboUpdate = null;
		onComboPowerUpdate = null;
		Player.CanControl = false;
		Player.IsControl = false;
		Resources.UnloadUnusedAssets ();
	}

	public void Restart ()
	{
		Free (true);
	}

	private void OnDestroy ()
	{
		Sound.Free ();
	}

	public static void OnEvent (System.Action action)
	{
		if (action != null) {
			action.Invoke ();
		}
	}

	/// <summary>
	/// Adds up the stored best score of every rank at each read, unlike Rank.AllScore, which is a
	/// saved running total.
	/// </summary>
	public static int AllScore {
		get {
			int allScore = 0;
			foreach (var item in ranks) {
				allScore += item.ScoreMax;
			}
			return allScore;
		}
	}

	#region Combo
	public static int Combo {
		get { return combo; }
		// Only a real change updates combo, raises comboMax to the new peak and fires
		// onComboUpdate.
		set {
			if (value != combo) {
				combo = value;
				if (combo > comboMax) {
					comboMax = combo;
				}
				OnEvent (onComboUpdate);
			}
		}
	}

	public static int ComboMax {
		get { return comboMax; }
	}

	public static int ComboPower {
		get { return comboPower; }
		set {
			if (value != comboPower) {
				comboPower = value;
				OnEvent (onComboPowerUpdate);
			}
		}
	}
	#endregion

	public static MemberManager enemyBullets {
		get {
			if (mEnemyBullets == null) {
				mEnemyBullets = new MemberManager ("EnemyBullets", "Prefabs/Bullet/Enemy/");
			}
			// When the manager reports itself not Valid, it gets a new root GameObject as its kind
			// before being returned.
			if (!mEnemyBullets.Valid) {
				mEnemyBullets.kind = new GameObject ("EnemyBullets").transform;
			}
			return mEnemyBullets;
		}
	}

	public static MemberManager Puzzles {
		get {
			if (puzzles == null) {
				puzzles = new MemberManager ("Puzzles", "Prefabs/Puzzle/");
			}
			if (!puzzles.Valid) {
				puzzles.kind = new GameObject ("Puzzles").transform;
			}
			return puzzles;
		}
	}
}

/// <summary>
/// One rank's data. Unlock, UnlockAnmt, IsPlayed and ScoreMax are saved under "Rank|&lt;id&gt;|",
/// while score, gold and kills last only for the current run.
/// </summary>
public class Rank
{
	public const byte RANKMAX = 25;
	public static byte STORY_RANKMAX = 23;
	public const byte TEACH_RANK = 23;
	public const string key = "Rank";
	public static int deathCount = 0;

	private RankTypeEnum type;
	private bool isPortal;
	private short rate;
	private int id;
	private bool unlock;
	private bool unlockAnmt;
	private bool isDamage;
	private bool isFinished;
	private int killCount;
	private int gold;
	private int score;
	private int scoreMax;
	private int rankType;
	private int baseScore;
	private short scoreRatio;

	private Rank ()
	{
	}

	public Rank (int id)
	{
		this.id = id;
		// Reads the flag as text. The default is false turned into a string, and Convert.ToBoolean
		// parses it back.
		this.unlock = System.Convert.ToBoolean (PlayerPrefs.GetString ("Rank|" + id + "|Unlock", false + string.Empty));
		ReadRecord ();
	}

	/// <summary>
	/// Uses the unlock value given to it and does not read PlayerPrefs for it.
	/// </summary>
	public Rank (int id, bool unlock)
	{
		this.id = id;
		this.unlock = unlock;
		ReadRecord ();
	}

	/// <summary>
	/// For example, id 3 reads "Rank|3|UnlockAnmt" and "Rank|3|ScoreMax".
	/// </summary>
	private void ReadRecord ()
	{
		unlockAnmt = System.Convert.ToBoolean (PlayerPrefs.GetString (Key + "UnlockAnmt", false + string.Empty));
		scoreMax = PlayerPrefs.GetInt (Key + "ScoreMax", 0);
	}

	/// <summary>
	/// Loaded once when the class is first used. RecordScore keeps it up to date.
	/// </summary>
	private static int allScore = PlayerPrefs.GetInt ("Rank|AllScore", 0);

	public static int AllScore {
		get { return allScore; }
	}

	private static bool testDriver = System.Convert.ToBoolean (PlayerPrefs.GetString ("Rank|TestDriver", "false"));

	public static bool TestDriver {
		get { return testDriver; }
		set {
			if (testDriver != value) {
				testDriver = value;
				PlayerPrefs.SetString ("Rank|TestDriver", value.ToString ());
			}
		}
	}

	public string Key {
		get { return "Rank|" + id + "|"; }
	}

	public int Id {
		get { return id; }
		set { id = value; }
	}

	public RankTypeEnum RankType {
		get { return type; }
		set { type = value; }
	}

	public short Rate {
		get { return rate; }
		set { rate = value; }
	}

	/// <summary>
	/// Every assignment writes the flag to PlayerPrefs, even when the value is unchanged.
	/// </summary>
	public bool Unlock {
		get { return unlock; }
		set {
			unlock = value;
			PlayerPrefs.SetString (Key + "Unlock", unlock + string.Empty);
		}
	}

	public bool UnlockAnmt {
		get { return unlockAnmt; }
		set {
			unlockAnmt = value;
			PlayerPrefs.SetString (Key + "UnlockAnmt", unlockAnmt + string.Empty);
		}
	}

	/// <summary>
	/// Has no backing field. Each get and set goes straight to PlayerPrefs.
	/// </summary>
	public bool IsPlayed {
		get {
			return System.Convert.ToBoolean (PlayerPrefs.GetString (Key + "IsPlayed", false + string.Empty));
		}
		set {
			PlayerPrefs.SetString (Key + "IsPlayed", value + string.Empty);
		}
	}

	public int Score {
		get { return score; }
		set { score = value; }
	}

	public int BaseScore {
		get { return baseScore; }
		set { baseScore = value; }
	}

	public short ScoreRatio {
		get { return scoreRatio; }
		set { scoreRatio = value; }
	}

	public int ScoreMax {
		get { return scoreMax; }
	}

	public bool IsFinished {
		get { return isFinished; }
		set { isFinished = value; }
	}

	public bool IsDamage {
		get { return isDamage; }
		set { isDamage = value; }
	}

	public bool IsPortal {
		get { return isPortal; }
		set { isPortal = value; }
	}

	public int KillCount {
		get { return killCount; }
		set { killCount = value; }
	}

	public int GoldCount {
		get { return gold; }
		set { gold = value; }
	}

	/// <summary>
	/// Clears only the per-run counters. scoreMax and the unlock flags stay.
	/// </summary>
	public void Restart ()
	{
		score = 0;
		gold = 0;
		killCount = 0;
		isDamage = false;
		isFinished = false;
	}

	public static void Free ()
	{
		Rank.deathCount = 0;
	}
	
	/// <summary>
	/// With scoreMax 1200 and score 1500, allScore grows by 300, scoreMax becomes 1500, both are
	/// saved and the method returns true. An equal or lower score returns false.
	/// </summary>
	public bool RecordScore ()
	{
		if (score > scoreMax) {
			allScore += score - scoreMax;
			scoreMax = score;
			PlayerPrefs.SetInt (Key + "ScoreMax", scoreMax);
			PlayerPrefs.SetInt ("Rank|AllScore", allScore);
			return true;
		}
		return false;
	}

	public enum RankTypeEnum
	{
		Normal,
		Gold,
		Elite,
		Boss
	}
}
