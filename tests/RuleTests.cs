// Rules the menu and play jobs rest on (issues 4, 5 and 10) and the engine helpers under them (issue 18), each through
// the game's own code.
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Most facts first reset the engine loop (PlayerLoop.Reset) or the whole game (Run.Start,
/// Play.Start), because the game keeps its state in statics; Run's assembly attribute turns off
/// parallel runs so that no two facts share those statics at once.
/// </summary>
public class RuleTests
{
	[Fact]
	public void GameTextFromTheShippedFileFillsPlaceholders()
	{
		// Run.Start gives every static of the game its first value and starts the program, so
		// UI.gameText here is the game's own table.
		Run.Start();
		Assert.Equal("获得护盾×3", UI.gameText["获得", "护盾", 3]);
		Assert.Equal("支付6元购买?金币", UI.gameText["购买金币", 6]);		// a missing arg leaves '?'
		Assert.Equal("积分加成10%20", UI.gameText["积分加成", 10, 20]);	// an extra arg is appended
		GameText lf = new GameText();
		// Each line is key|template, and every '?' is a placeholder; a table whose lines end in a
		// bare newline must give the same results as the shipped one.
		lf.Load(new TextAsset("获得|获得?×?\n购买金币|支付?元购买?金币"));		// saved with LF line endings
		Assert.Equal("获得护盾×3", lf["获得", "护盾", 3]);
		// Placeholders are filled in argument order: 6 goes to the first '?', 22000 to the second.
		Assert.Equal("支付6元购买22000金币", lf["购买金币", 6, 22000]);
	}

	[Fact]
	public void EveryRankGetsAFreshListOfWavesSortedByTimeWithTheirCategory()
	{
		Run.Start();
		// Every rank from 0 up to Rank.RANKMAX - 1 must have at least one wave.
		for (int rank = 0; rank < Rank.RANKMAX; rank++)
		{
			List<Team> teams = Data.GetEnemyTeam(rank);
			Assert.NotEmpty(teams);
			for (int i = 0; i < teams.Count; i++)
			{
				// The category stored on each team must match what Team.GetCategoryType works out
				// from that team.
				Assert.Equal(Team.GetCategoryType(teams[i]), teams[i].category);
				// Equal times pass; only a later wave placed before an earlier one fails.
				if (i > 0) Assert.True(teams[i - 1].time <= teams[i].time);
			}
			// A second call must hand out new Team objects, so a caller that changes its list
			// cannot alter what the next call returns.
			Assert.NotSame(teams[0], Data.GetEnemyTeam(rank)[0]);
		}
	}

	[Fact]
	public void RotateSpinsByItsSpeedPerSecondOnlyWhileEnabled()
	{
		PlayerLoop.Reset();
		Rotate rotate = new GameObject("wing").AddComponent<Rotate>();
		rotate.rotateSpeed = Vector3.forward * 90;
		// Twelve frames are half a second (the loop runs 24 frames per second), so 90 × 0.5 = 45
		// degrees about z; precision 1 compares to one decimal place.
		PlayerLoop.Run(12);
		Assert.Equal(45f, rotate.transform.eulerAngles.z, 1);
		rotate.enabled = false;
		// A disabled component gets no updates, so the angle stays at 45.
		PlayerLoop.Run(12);
		Assert.Equal(45f, rotate.transform.eulerAngles.z, 1);
	}

	[Fact]
	public void UniformPlaneWithoutABoxColliderGetsOneOfItsMeshSizeScaledToWhereTheRayHitsTheTargetLayer()
	{
		PlayerLoop.Reset();
		GameObject eye = new GameObject("camera");
		eye.tag = "MainCamera";
		eye.AddComponent<Camera>();
		GameObject ground = new GameObject("ground");
		ground.layer = 8;
		// The ground's box is 1 deep, so its near face is at z 20, twice the plane's distance of
		// 10 from the camera at the origin.
		ground.transform.position = new Vector3(0, 0, 20.5f);
		ground.AddComponent<BoxCollider>().size = new Vector3(100, 100, 1);
		GameObject plane = new GameObject("plane");
		plane.transform.position = new Vector3(0, 0, 10);
		plane.AddComponent<MeshFilter>().mesh.bounds = new Bounds(Vector3.zero, new Vector3(2, 2, 0));
		// The mask 1 << 8 matches the ground's layer 8, so the ray can only hit the ground.
		plane.AddComponent<UniformPlane>().targetLayer = 1 << 8;
		PlayerLoop.Run(2);
		// PlayerLoop.Exceptions gathers whatever was thrown during the frames; an empty list means
		// UniformPlane's setup ran through.
		Assert.Empty(PlayerLoop.Exceptions);
		BoxCollider box = plane.GetComponent<BoxCollider>();
		// The 2 × 2 mesh size is scaled by hit distance over plane distance, 20 / 10 = 2, giving 4
		// × 4.
		Assert.Equal(new Vector3(4, 4, 0), box.size);		// twice as far as the plane
		Assert.Equal(new Vector3(0, 0, 10), box.center);
	}

	[Fact]
	public void SlideRaisesWaitFinishAfterItsWaitAndFrameEndAfterItsFramesThenHides()
	{
		PlayerLoop.Reset();
		GameObject effect = new GameObject("0");
		// The object stays inactive until its fields and callbacks are set, and is switched on
		// only afterwards.
		effect.active = false;
		Slide slide = effect.AddComponent<Slide>();
		slide.waitTime = 0.5f;
		slide.frameCount = 4;
		// The test expects each of the four frames to last 0.25 s with just this one value given.
		slide.delays = new float[] { 0.25f };
		float waited = -1, ended = -1;
		slide.onWaitFinish = () => waited = Time.time;
		slide.onFrameEnd = () => ended = Time.time;
		effect.active = true;
		// 48 frames are 2 s, enough for the 1.5 s the slide needs.
		PlayerLoop.Run(48);
		// The ranges allow about one frame of lateness past each due time.
		Assert.InRange(waited, 0.5f, 0.55f);
		Assert.InRange(ended, 1.5f, 1.55f);		// four frames of 0.25 s after the wait
		// Once its last frame ends, the slide switches its object off.
		Assert.False(effect.active);
	}

	[Fact]
	public void ShieldAbsorbsEnemyBulletsUntilShieldDelayEndsIt()
	{
		Play.Start(0);
		Assert.True(Play.UntilControl());
		EnemyRunner.IsRun = false;
		Play.TakeControl();
		float start = Time.time;
		Assert.True(Program.Click("Button 盾"));
		Assert.True(SkillShield.IsEnable);

		// An enemy bullet coming down meets the shield before the player.
		Transform player = Player.Instance.transform;
		// The bullet starts 2.5 units in front of the player and faces back toward it, so it
		// arrives within one frame.
		GameObject bullet = Enemy.AddBullet(null, "0", 10, player.position + Vector3.forward * 2.5f, Quaternion.LookRotation(Vector3.back));
		PlayerLoop.Frame();
		Assert.False(bullet.active);
		// The player's hp must still be 300 after the bullet reaches it.
		Assert.Equal(300, Play.Hp(Player.Instance));
		Assert.True(Sound.audioClips.ContainsKey("shield"));	// SkillShield.me.OnHit played its sound
		Assert.Empty(PlayerLoop.Exceptions);

		// Up to 300 frames, about 12.5 s, for the shield to end on its own.
		Assert.True(Run.Until(() => !SkillShield.IsEnable, 300));
		// Measured from the click; the shield must last Player.shieldDelay, give or take 0.1 s.
		Assert.InRange(Time.time - start, Player.shieldDelay - 0.1f, Player.shieldDelay + 0.1f);
	}

	[Fact]
	public void GameAnimationPlaysFromTheStartAndRewindsFromTheEnd()
	{
		PlayerLoop.Reset();
		Animation animation = new GameObject("body").AddComponent<Animation>();
		animation.AddClip(new AnimationClip { length = 2 }, "phase1");
		AnimationState state = animation["phase1"];
		// The name and the number are joined, so "phase" and 1 play "phase1" from its start at
		// speed 2.
		GameAnimation.Play(animation, "phase", 1, 2f);
		Assert.Equal(0f, state.normalizedTime);
		Assert.Equal(2f, state.speed);
		Assert.True(animation.IsPlaying("phase1"));
		// A rewind starts at the clip's end (normalized time 1) with the speed negated, so the
		// clip plays backwards.
		GameAnimation.Rewind(animation, "phase1", 2f);
		Assert.Equal(1f, state.normalizedTime);
		Assert.Equal(-2f, state.speed);
		Assert.True(animation.IsPlaying("phase1"));
		// No Animation or no such clip (prefabs without them): nothing happens.
		GameAnimation.Play(null, "anger");
		GameAnimation.Rewind(animation, "anger");
		// An AnimationParam naming a missing clip is ignored in the same way, and "phase1" keeps
		// playing.
		AnimationParam.Play(animation, new AnimationParam { animationClip = new AnimationClip { name = "anger" } });
		Assert.True(animation.IsPlaying("phase1"));
	}

	[Fact]
	public void SevenFingersOnTheScreenAreReadAsTheFirstSix()
	{
		Run.Start();
		Touch[] fingers = new Touch[7];
		// Seven touches, 60 px apart, all beginning on the same frame.
		for (int i = 0; i < fingers.Length; i++) fingers[i] = new Touch { position = new Vector2(60 * i, 400), phase = TouchPhase.Began };
		Input.SetTouches(fingers);
		PlayerLoop.Run(2);		// UI.Update: GameTouch.OnUpdate, then OnTouch over the touches
		// The count is capped at GameTouch.TOUCH_COUNT instead of running past the game's touch
		// table.
		Assert.Equal(GameTouch.TOUCH_COUNT, GameTouch.touchCount);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	/// <summary>A pause of the music pauses the loops playing; a resume brings them back once, and not a loop stopped or
	/// paused on its own since.</summary>
	[Fact]
	public void LoopsPausedWithTheMusicResumeOnceAndNotAfterTheyStop()
	{
		Run.Start();
		Sound.Create();
		Resources.Load<AudioClip>("Prefabs/Sound/open");		// clips as the sound folder holds them
		Resources.Load<AudioClip>("Prefabs/Sound/anger 1");
		Sound.PlayMusic("open");
		Sound.PlayLooper("anger 1");
		// The AudioSource holding the looper is found by its clip name, so its playing state can
		// be read directly.
		AudioSource anger = System.Array.Find(Sound.audioObj.GetComponents<AudioSource>(), source => source.clip && source.clip.name == "anger 1");
		Sound.Pause();
		Sound.StopLooper();		// the player's end while paused
		Sound.Continue();
		// A loop stopped while the music was paused must stay stopped when the music resumes.
		Assert.False(anger.isPlaying);

		Sound.PlayLooper("anger 1");
		Sound.Pause();
		Sound.SetMusic(true);
		// Turning the music on again also resumes the loop that the pause held.
		Assert.True(anger.isPlaying);
		Sound.PauseLooper(Sound.ANGER1);
		Sound.Continue();		// a focus regained with no pause before it
		// A loop paused on its own is not restarted by a later Continue.
		Assert.False(anger.isPlaying);
	}

	[Fact]
	public void FromToAngleTakesTheShortWayRound()
	{
		// From 350 to 10 the short way is +20 across zero, not -340.
		Assert.Equal(20f, Tools.FromToAngle(350, 10));
		// The raw difference of 190 is over 180, so the short way is 190 - 360 = -170.
		Assert.Equal(-170f, Tools.FromToAngle(10, 200));
	}

	[Fact]
	public void ALoopingIndexStepsOnFromItsFocus()
	{
		Index index = new Index(2, 1, 3, 0f, 0.3f, true, true);
		index.Next(1);
		// From 2 a step of 1 reaches 3, the top of the range.
		Assert.Equal(3, index.next);
		index.Next(1);
		Assert.Equal(1, index.next);		// past focusMax back to focusMin
	}

	[Fact]
	public void AClockerTimerEndingMayBeginTheNextWhichRunsItsOwnTime()
	{
		Run.Start();
		float chained = -1;
		// The second timer is started from inside the first timer's end callback and must still
		// get its full 0.5 s, so it ends near 1 s.
		Clocker.Begin(0.5f, null, () => Clocker.Begin(0.5f, null, () => chained = Time.time));
		// 30 frames are 1.25 s, past both timers.
		PlayerLoop.Run(30);
		Assert.InRange(chained, 1f, 1.1f);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void TweenMaterialBeginFadesItsMaterialAndToolsAddComponentReplacesATweenAtOnce()
	{
		PlayerLoop.Reset();
		GameObject flash = new GameObject("flash");
		TweenMaterial tween = flash.AddComponent<TweenMaterial>();
		tween.mat = new Material(Shader.Find("Particles/Additive"));
		tween.colorName = "_TintColor";
		// The tween starts disabled, so Begin itself has to start it.
		tween.enabled = false;
		TweenMaterial.Begin(flash, 0.5f, Color.red);
		PlayerLoop.Run(13);
		// 13 frames are about 0.54 s, just past the 0.5 s fade, so green has reached red's 0.
		Assert.Equal(0f, tween.mat.GetColor("_TintColor").g, 3);

		TweenAlpha first = Tools.AddComponent<TweenAlpha>(flash);
		TweenAlpha second = Tools.AddComponent<TweenAlpha>(flash);
		Assert.Same(second, flash.GetComponent<TweenAlpha>());
		// The second AddComponent must take the first one's place at once, leaving exactly one
		// TweenAlpha, the new one.
		Assert.Single(flash.GetComponents<TweenAlpha>());
	}

	[Fact]
	public void LoadedPrefabsAndAssetsAreFreedAndAKeeperIsACopyOfTheSourceItIsGiven()
	{
		Run.Start();
		ResourceLoader loader = new ResourceLoader();
		Assert.NotNull(loader.Load<GameObject>("Prefabs/Bullet/Enemy/", "0"));
		// Freeing by path prefix must still let the same prefab load again afterwards.
		loader.Free("Prefabs/");
		Assert.NotNull(loader.Load<GameObject>("Prefabs/Bullet/Enemy/", "0"));
		Assert.NotNull(loader.Load<TextAsset>("Text/", "GameText"));
		loader.FreeAll();
		// FreeAll must empty the private cache "objects", which is read through Run.Field.
		Assert.Empty(Run.Field<Dictionary<string, Object>>(loader, "objects"));

		MemberManager effects = new MemberManager("Effects", FilePath.effect);
		GameObject source = new GameObject("made here");
		source.AddComponent<Rotate>().rotateSpeed = Vector3.up;
		GameObject keeper = effects.AddKeeper(source, "1", effects.GetBranch("made"), Vector3.right, Quaternion.identity);
		// The keeper must carry the source's Rotate speed and stand at the position it was given.
		Assert.Equal(Vector3.up, keeper.GetComponent<Rotate>().rotateSpeed);
		Assert.Equal(Vector3.right, keeper.transform.position);
	}

	[Fact]
	public void PackOpensTheCopyKeptInThePersistentFolder()
	{
		string dir = Directory.CreateTempSubdirectory().FullName, cwd = Directory.GetCurrentDirectory();
		byte[] pak = { 0, (byte)'A', 0, 1, 1, (byte)'a', 0, 0, 0, 3 };		// marker 'A', one file "a" ending at 3
		File.WriteAllBytes(Path.Combine(dir, "db.pak"), pak);
		string none = Directory.CreateTempSubdirectory().FullName;
		Directory.SetCurrentDirectory(dir);		// Application.persistentDataPath
		// The finally block restores the working folder, so later facts are unaffected even if
		// loading throws.
		try { Pack.LoadPack(); Pack.ClosePack(); Directory.SetCurrentDirectory(none); Pack.LoadPack(); }
		finally { Directory.SetCurrentDirectory(cwd); }
		Assert.Equal(new[] { "a" }, Pack.files);
		// Opening and closing the pack must leave the file byte for byte as it was.
		Assert.Equal(pak, File.ReadAllBytes(Path.Combine(dir, "db.pak")));
		Assert.False(File.Exists(Path.Combine(none, "db.pak")));		// the APK's copy is not here: no empty pack is written
	}

	[Fact]
	public void AIHomesOnItsTargetAndHoldsWhilePaused()
	{
		PlayerLoop.Reset();
		AI ai = new GameObject("bullet").AddComponent<AI>();
		ai.target = new GameObject("enemy");
		ai.target.transform.position = new Vector3(100, 0, 0);
		// Forward starts along +z, square to the target at +x, so the cosine is 0.
		Assert.Equal(0f, Vector3.Dot(ai.transform.forward, Vector3.right), 3);
		PlayerLoop.Run(6);		// cosine of the angle to the target grows as it turns
		Assert.True(Vector3.Dot(ai.transform.forward, (ai.target.transform.position - ai.transform.position).normalized) > 0.3f);

		ai.Pause();
		Vector3 held = ai.transform.position;
		PlayerLoop.Run(6);
		// While paused, six frames must not move it at all.
		Assert.Equal(held, ai.transform.position);
		ai.Continue();
		PlayerLoop.Run(6);
		// After Continue it must move again, more than 5 units in six frames.
		Assert.True(Vector3.Distance(held, ai.transform.position) > 5);
	}

	[Fact]
	public void ReusedEnemyBulletStartsFromTheDifficultyNotTheLastAiRate()
	{
		Run.Start();
		MainScript.gameDifficulty = 0.8f;
		GameObject bullet = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Bullet/Enemy/0"));		// BulletBase.Awake gives its AI the difficulty
		AI ai = bullet.GetComponent<AI>();
		// The second pass shows that a reused bullet starts again from 0.8: had it kept 0.4,
		// halving would give 0.2.
		for (int use = 0; use < 2; use++)
		{
			bullet.SetActiveRecursively(true);
			ai.TimeScale *= 0.5f;		// as Weapon.CreateBullet with aiRate 0.5
			Assert.Equal(0.4f, ai.TimeScale, 4);
			bullet.SetActiveRecursively(false);		// back to the pool
		}
		// The difficulty is a static, so it is put back to 1 for the facts that follow.
		MainScript.gameDifficulty = 1;
	}

	[Fact]
	public void AuraFireballsFlyInForOneSecondBeforeTheAreaDamage()
	{
		Run.Start();
		// The aura is made outside a play round, so the managers the play level would set up are
		// made here.
		MainScript.enemys = new MemberManager("Enemys", "Prefabs/Enemy/");
		MainScript.bossFather = new GameObject("Boss Father");
		GameObject aura = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Effect/skill_lightning"));		// plane 1's skill
		Transform ball = aura.GetComponent<AuraSkill>().fireBalls[0];
		PlayerLoop.Run(12);
		// 12 frames are 0.5 s, half the flight time; a z between 8 and 12 also rules out NaN.
		Assert.InRange(ball.localPosition.z, 8f, 12f);		// half way in, not NaN
		Assert.True(AuraSkill.isSkill);
		Assert.True(Run.Until(() => !AuraSkill.isSkill, 14));	// the damage ends the skill at 1 s
		// When the skill ends, each fireball has flown all the way in to z 0.
		Assert.Equal(0f, ball.localPosition.z, 3);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void LeavingARoundFromThePauseMenuClearsTheBestCombo()
	{
		Play.Start(0);
		Assert.True(Play.UntilControl());
		MainScript.Combo = 7;		// as seven kills in a row (Enemy.SetDead)
		// Dropping Combo back to 0 must leave ComboMax at the highest value reached, 7.
		MainScript.Combo = 0;
		Assert.Equal(7, MainScript.ComboMax);
		Program.Run("back", "");
		Assert.Equal(Scene.ST_MIDMENU, Scene.state);
		// 24 frames are 1 s.
		PlayerLoop.Run(24);		// the play panel fades out, then the UI takes clicks again
		Assert.True(Program.Click("3"));		// back to the rank screen: MainScript.Free
		// The best combo is cleared within 2 s of leaving.
		Assert.True(Run.Until(() => MainScript.ComboMax == 0, 48));
		Assert.Equal(Scene.ST_RANK, Scene.nextState);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void FirstWingsSkillOneEndsAfterFiveSecondsAndTurnsItsGunBackOn()
	{
		// The wing type is set in the callback Play.Start runs before the round begins.
		Play.Start(0, () => Player.wingType = 4);
		Assert.True(Run.Until(() => Player.Instance.wingPlanes != null, 300));
		WingPlane wing = Player.Instance.wingPlanes[0];
		Weapon weapon = wing.GetComponent<Weapon>();
		// Up to 11 s for the wings to begin skill one.
		Assert.True(Run.Until(() => wing.IsSkill(WingPlane.SKILL_1), 24 * 11));
		Assert.False(weapon.enabled);
		float start = Time.time;
		Assert.True(Run.Until(() => !wing.IsSkill(), 24 * 6));
		// The skill must last 5 s, give or take 0.1 s.
		Assert.InRange(Time.time - start, 4.9f, 5.1f);
		Assert.True(weapon.enabled);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	/// <summary>Groups on one manager's object, each shown for 0.5 s, the next after a 0.25 s wait: two of one id both
	/// take their turns, and a lone group comes back after its wait.</summary>
	[Theory]
	[InlineData(new[] { 1, 1 })]
	[InlineData(new[] { 0 })]
	public void WeaponGroupsTakeTurnsAndALoneOneComesBack(int[] ids)
	{
		PlayerLoop.Reset();
		GameObject owner = new GameObject("weapons");
		// The owner stays inactive until every group is added, so the manager sees all of them
		// when it is switched on.
		owner.active = false;
		WeaponManager manager = owner.AddComponent<WeaponManager>();
		var guns = new List<GameObject>();
		foreach (int id in ids)
		{
			WeaponGroup group = owner.AddComponent<WeaponGroup>();
			group.groupId = id;
			group.time = 0.5f;
			group.waitTime = 0.25f;
			guns.Add(new GameObject("gun"));
			group.weapons = new Component[] { guns[guns.Count - 1].transform };
		}
		owner.active = true;
		Assert.Equal(ids.Length, manager.WeaponGroups.Count);
		// The first second, 24 frames, passes before anything is watched.
		PlayerLoop.Run(24);
		var shown = new HashSet<GameObject>();
		// 36 frames are 1.5 s, two rounds of 0.5 s shown plus 0.25 s waiting; every gun must be
		// active on at least one of those frames.
		for (int i = 0; i < 36; i++, PlayerLoop.Frame())		// from 1 s to 2.5 s
			shown.UnionWith(guns.FindAll(gun => gun.active));
		Assert.Equal(guns.Count, shown.Count);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void ALaserThroughAllTargetsKeepsItsFullLengthOnAHit()
	{
		PlayerLoop.Reset();
		GameObject target = new GameObject("enemy");
		target.layer = Prefabs.ENEMY;
		target.AddComponent<BoxCollider>().size = new Vector3(4, 4, 4);
		target.transform.position = new Vector3(0, 0, 5);
		GameObject beam = new GameObject("beam");
		beam.transform.parent = new GameObject("bullets").transform;
		// The parent is scaled by 2, so the beam's own scale is checked apart from the parent's.
		beam.transform.parent.localScale = new Vector3(2, 2, 2);
		beam.AddComponent<MeshFilter>().mesh.bounds = new Bounds(Vector3.zero, Vector3.one);
		Laser laser = beam.AddComponent<Laser>();
		laser.distance = 10;
		// With castAll the beam does not stop at the target at z 5, so its length stays at the
		// full distance of 10.
		laser.castAll = laser.autoScale = true;
		laser.targetLayer = 1 << Prefabs.ENEMY;
		PlayerLoop.Run(2);
		Assert.Equal(10f, beam.transform.localScale.z);
		Assert.Equal(1f, beam.transform.localScale.x);		// SetScale(1): its own scale, under a scaled parent too
	}

	/// <summary>Weapon 4 fires four shots 0.2 s apart, the next four after 0.6 s; on one reused beam of 1 s each.</summary>
	[Fact]
	public void ALaserBeamFiredAgainLastsUntilItsLastShotsDuration()
	{
		Run.Start();
		Assert.True(Run.Until(() => Scene.state == Scene.ST_DAILY));		// the menu level, which stays
		WeaponOfLaser weapon = new GameObject("gun").AddComponent<WeaponOfLaser>();
		weapon.weaponId = 4;
		weapon.bulletTypeSuffix = " beam";		// an enemy bullet without a prefab: a blank that stays put
		weapon.duration = 1;
		Assert.True(Run.Until(() => weapon.transform.childCount > 0, 24));
		GameObject beam = weapon.transform.GetChild(0).gameObject;
		// On each of 60 frames, 2.5 s, the same beam must stay active while later shots reuse it.
		for (int i = 0; i < 60; i++, PlayerLoop.Frame())
			Assert.True(beam.active, "frame " + i);
		// Exactly one beam exists: no later shot made a second one.
		Assert.Equal(1, weapon.transform.childCount);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void CurveBeamIsMadeOnceAndReusedSoItsHitsShow()
	{
		Play.Start(0, () =>
		{
			// Changed in the callback, before the round starts, so the player's weapon is built
			// from it.
			PlaneData.weapons[0].Type = 3;		// plane 0's main weapon as a curve beam (weapon type 3)
			GameObject beam = (GameObject)Resources.Load("Prefabs/Bullet/Player/0");
			beam.GetComponent<AI>().enabled = false;		// a beam hits by rays: no mover, no trigger
			beam.GetComponent<BoxCollider>().enabled = false;
			beam.AddComponent<CurveRenderer>().targetLayer = 1 << Prefabs.ENEMY;
		});
		Assert.True(Play.UntilControl());
		GameObject target = new GameObject("target");
		target.layer = Prefabs.ENEMY;
		target.AddComponent<BoxCollider>().size = new Vector3(4, 4, 4);
		target.transform.position = Player.Instance.transform.position + new Vector3(0, 0, 15);
		Vector3 at = Camera.main.WorldToScreenPoint(Player.Instance.transform.position);
		// A touch on the player, then a one-pixel drag, starts the player attacking.
		Program.Run("touch", at.x + " " + at.y);
		Program.Run("drag", at.x + " " + (at.y + 1));
		Assert.True(Player.IsAttack);
		PlayerLoop.Run(24);
		CurveRenderer[] beams = Player.Instance.GetComponentsInChildren<CurveRenderer>();
		// A second of firing must leave a single curve beam, reused by each shot instead of made
		// again.
		Assert.Single(beams);
		Assert.True(beams[0].transform.childCount > 0);		// CurveHit's hit effect at the target
	}

	[Fact]
	public void ATipOfARepeatedNameLeavesTheListAloneWhenDestroyed()
	{
		Run.Start();
		Assert.True(Run.Until(() => Scene.state == Scene.ST_DAILY));
		FixedTip first = FixedTip.AddTempletTip("Same", FixedTip.TipStyle.TextTip);
		// A second tip with the same name is destroyed at once; the list must still find the first
		// one under that name.
		FixedTip.AddTempletTip("Same", FixedTip.TipStyle.TextTip).Destory();
		Assert.Same(first, Tip.GetTip("Same"));
		first.Destory();
		// Once the first is destroyed, no tip is left active.
		Assert.False(Tip.HasActiveTip);
	}

	[Fact]
	public void ANumberLaysItsDigitsOutSideBySideAroundTheMiddle()
	{
		PlayerLoop.Reset();
		GameObject number = new GameObject("Number");
		// Three digits, each 20 wide.
		UI.AddNumber(123, 20, 30, number, null, "n");
		// Centred on the middle digit, the digits stand at x = -20, 0 and 20.
		for (int i = 0; i < 3; i++) Assert.Equal((i - 1) * 20f, number.transform.GetChild(i).localPosition.x);
	}
}
