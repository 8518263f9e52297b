// Unity's part for prefabs: what each prefab the game loads holds of the game's own components and of what the code
// looks up on it (colliders, tags, layers, named children, settings), built on the blank asset when it is first loaded
// (Resources.RegisterPrefab). The plainest composition that works, no art; the rest stays blank placeholders.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Prefabs
{
	/// <summary>The project's layers (their numbers are not here): the player, its bullets, enemies, enemy bullets,
	/// items, puzzle boards and the shield. "Item" (puzzle tiles) is the stand-in's own layer 8.</summary>
	public const int PLAYER = 12, PLAYER_BULLET = 13, ENEMY = 14, ENEMY_BULLET = 15, ITEM = 16, PUZZLE = 17, SHIELD = 18;

	public static void Register()
	{
		SetLayers();
		var types = new SortedSet<int>();
		for (int rank = 0; rank < Rank.RANKMAX; rank++)
			foreach (Team team in Data.GetEnemyTeam(rank))
			{
				if (team.id < 2000) types.Add(team.type);
				else Resources.RegisterPrefab("Prefabs/Puzzle/" + team.type, Puzzle);
			}
		foreach (int type in types)
		{
			int t = type;
			Resources.RegisterPrefab("Prefabs/Enemy/" + t, go => Enemy(go, t));
		}
		// The sound object every level makes once: Sound names the sounds and keeps the object across levels.
		Resources.RegisterPrefab("Prefabs/Sound/Audio", audio => audio.AddComponent<Sound>());
		Resources.RegisterPrefab("Prefabs/UI/Choose/Plane Groups", PlaneGroups);
		Resources.RegisterPrefab("Prefabs/Player/Player", Player);
		for (int p = 0; p < PlaneData.MAX; p++)
		{
			int plane = p;
			Resources.RegisterPrefab("Prefabs/Player/" + p, body => body.AddComponent<Animation>());
			Resources.RegisterPrefab("Prefabs/Player/Weapon/" + p, weapons => Weapons(weapons, Data.PlaneDatas[plane].WeaponIds));
			for (int level = 0; level <= global::Player.WS_LEVEL_ANGER; level++)
				Resources.RegisterPrefab("Prefabs/Player/AssistWeapon/Plane" + p + "Level" + level, Assist);
		}
		foreach (PlaneData.Weapon w in PlaneData.weapons)
			if (w.Type == 0 || w.Type == 6) PlayerBullet("" + w.Id);
		// Wing shots (13; 14 while wing 3's second skill lasts) and the first plane's skill shot with its trail.
		foreach (string shot in new[] { "13", "14", "bullet_skill0" }) PlayerBullet(shot);
		Resources.RegisterPrefab("Prefabs/Bullet/Player/bullet_skill0_trail", trail => trail.tag = "Trail");
		Resources.RegisterPrefab("Prefabs/Bullet/Enemy/0", go => Bullet(go, "EnemyBullet", ENEMY_BULLET).speed = 15);
		for (int w = 0; w < WingPlane.TYPES; w++) Resources.RegisterPrefab("Prefabs/WingPlane/" + w, Wing);
		// A rank map's floor, 40 x 80, which the map scales to its width.
		for (int m = 0; m * 3 < Rank.RANKMAX; m++)
			Resources.RegisterPrefab("Prefabs/Map/" + m, map =>
			{
				GameObject floor = map.transform.Find("Floor").gameObject;
				floor.AddComponent<MeshFilter>().mesh.bounds = new Bounds(Vector3.zero, new Vector3(40, 0, 80));
				floor.AddComponent<MeshRenderer>();
			});
		Resources.RegisterPrefab("Prefabs/Item/money", Coin);
		Resources.RegisterPrefab("Prefabs/Item/Health", go =>
		{
			Capsule capsule = Trigger(go, "Untagged", ITEM, 1).AddComponent<Capsule>();
			capsule.spdx = capsule.spdz = 3;
		});
		Effects();
	}

	/// <summary>Layers that meet: the player with enemies, enemy bullets, items, puzzle boards and tiles; its bullets
	/// with enemies; the shield with enemy bullets. Nothing else.</summary>
	static void SetLayers()
	{
		for (int a = PLAYER; a <= SHIELD; a++)
			for (int b = 0; b < 32; b++) Physics.IgnoreLayerCollision(a, b, true);
		foreach (int other in new[] { ENEMY, ENEMY_BULLET, ITEM, PUZZLE, LayerMask.NameToLayer("Item") }) Physics.IgnoreLayerCollision(PLAYER, other, false);
		Physics.IgnoreLayerCollision(PLAYER_BULLET, ENEMY, false);
		Physics.IgnoreLayerCollision(SHIELD, ENEMY_BULLET, false);
	}

	/// <summary>The choose plane screen's planes: the axis they turn on and the three previews, found by SceneObject
	/// key, each in its box "Plane Groups|&lt;i&gt;/Pointer" and spinning with Rotate when in front.</summary>
	static void PlaneGroups(GameObject groups)
	{
		groups.transform.Find("Axis").gameObject.AddComponent<SceneObject>().keyName = "PlaneAxis";
		for (int i = 0; i < PlaneData.MAX; i++)
		{
			GameObject plane = groups.transform.Find("Axis/Groups/Plane Groups|" + i + "/Pointer/Plane").gameObject;
			plane.AddComponent<SceneObject>().keyName = "Plane" + i;
			plane.AddComponent<Rotate>().rotateSpeed = Vector3.up * 45;
		}
	}

	/// <summary>The player: trigger box, tag, and the wing formations "Wing_&lt;t&gt;" and "Wing_0_Anger" (wider and
	/// ahead), each with two slots named after the wing type.</summary>
	static void Player(GameObject player)
	{
		Trigger(player, "Player", PLAYER, 2).AddComponent<global::Player>();
		Transform wings = player.transform.Find("WingPositioner");
		wings.gameObject.AddComponent<MemberPositioner>();
		for (int t = 0; t <= MainScript.WINGMAX; t++)
		{
			bool anger = t == MainScript.WINGMAX;
			Transform formation = Part(wings, anger ? "Wing_0_Anger" : "Wing_" + t, Vector3.zero);
			for (int side = -1; side <= 1; side += 2)
				Part(formation, "" + t % MainScript.WINGMAX, anger ? new Vector3(6 * side, 0, 2) : new Vector3(3 * side, 0, -2));
		}
	}

	/// <summary>A plane's weapons: groups "Id_&lt;w&gt;|Lev_&lt;l&gt;" (weapon w, level l) with l+1 muzzles and the anger
	/// weapon's "Id_S" with four, each muzzle named after the weapon id, which names its bullet.</summary>
	static void Weapons(GameObject weapons, int[] weaponIds)
	{
		weapons.AddComponent<MemberPositioner>();
		for (int w = 0; w <= global::Player.WP_INDEX_ANGER; w++)
		{
			bool anger = w == global::Player.WP_INDEX_ANGER;
			for (int l = 0; l < (anger ? 1 : global::Player.WP_LEVEL_MAX); l++)
			{
				Transform muzzles = Part(Part(weapons.transform, anger ? "Id_S" : "Id_" + w + "|Lev_" + l, Vector3.zero), "Muzzles", Vector3.zero);
				int count = anger ? 4 : l + 1;
				for (int m = 0; m < count; m++) Part(muzzles, "" + weaponIds[w], new Vector3(m - (count - 1) / 2f, 0, 1));
			}
		}
	}

	/// <summary>An assist weapon: two turrets that aim at enemies (AI without speed).</summary>
	static void Assist(GameObject assist)
	{
		for (int side = -1; side <= 1; side += 2) Part(assist.transform, "Turret " + side, new Vector3(2 * side, 0, 0)).gameObject.AddComponent<AI>().speed = 0;
	}

	static void PlayerBullet(string name)
	{
		Resources.RegisterPrefab("Prefabs/Bullet/Player/" + name, go =>
		{
			Bullet(go, "PlayerBullet", PLAYER_BULLET);
			go.GetComponent<Bullet>().trailName = "";
		});
	}

	/// <summary>A bullet: Bullet, the AI that flies it, a trigger box; its AI.</summary>
	static AI Bullet(GameObject go, string tag, int layer)
	{
		Trigger(go, tag, layer, 0.5f).AddComponent<Bullet>();
		return go.AddComponent<AI>();
	}

	/// <summary>A wing plane: WingPlane (its skill every 10 s: wings 3 and 4 have one) and its gun, shooting bullet 13,
	/// off until the wing is in its slot.</summary>
	static void Wing(GameObject wing)
	{
		wing.AddComponent<WingPlane>().skillDelay = 10;
		Weapon gun = wing.AddComponent<Weapon>();
		gun.isFriend = true;
		gun.weaponId = 4;
		gun.bulletTypesFromUnity[0] = 13;
		gun.enabled = false;
	}

	/// <summary>An enemy of a wave type in Data: small (1-9) and paired (10-29) enemies with a gun on the root,
	/// bosses (30-39), elites (60-63) and chain bosses (64-69) with their limbs and guns, stones (40).</summary>
	static void Enemy(GameObject go, int type)
	{
		Enemy enemy = go.AddComponent<Enemy>();
		go.layer = ENEMY;
		if (type < 30 || type == 40)
		{
			Trigger(go, type == 40 ? "Stone" : "Enemy", ENEMY, 2).AddComponent<MeshRenderer>();
			enemy.lifeId = type < 10 ? 0 : 1;
			if (type == 40) return;
			enemy.enemyType = type < 10 ? global::Enemy.EnemyType.Weak : global::Enemy.EnemyType.Normal;
			go.AddComponent<Weapon>().weaponId = type < 10 ? 0 : 1;
			return;
		}
		bool chain = type >= 64, elite = type >= 60 && !chain;
		go.tag = chain ? "BossChain" : elite ? "Elite" : "Boss";
		enemy.lifeId = elite ? 2 : 3;
		enemy.enemyType = elite ? global::Enemy.EnemyType.Elite : global::Enemy.EnemyType.Boss;
		// One limb a phase, a chain boss one; each limb is up only in its phase, with its time limit in a challenge.
		for (int p = 0; p < (chain ? 1 : 2); p++)
		{
			Limb limb = Trigger(go.transform.Find("Limb " + p).gameObject, go.tag, ENEMY, 4).AddComponent<Limb>();
			limb.lifeId = 4;
			limb.activePhase = p;
			limb.limitTime = 15;
			if (type == 30 && p == 1) limb.gameObject.AddComponent<Rotate>().rotateSpeed = Vector3.up * 90;
		}
		// Guns "Gun|show|hide": a ring in the first phase, a fan from the second on.
		go.transform.Find("Gun|0|1").gameObject.AddComponent<Weapon>().weaponId = 2;
		go.transform.Find("Gun|1|0").gameObject.AddComponent<Weapon>().weaponId = 3;
	}

	/// <summary>A puzzle at sky height: PuzzleEngine (its start delay) carrying under "Puzzles" one 2 x 2 board of one
	/// picture, its tiles laid under "Coord". The board meets only the player.</summary>
	static void Puzzle(GameObject go)
	{
		go.transform.position = new Vector3(0, 20, 0);
		PuzzleEngine engine = go.AddComponent<PuzzleEngine>();
		engine.time = 0.5f;
		GameObject board = go.transform.Find("Puzzles/Board").gameObject;
		board.layer = PUZZLE;
		Puzzle puzzle = board.AddComponent<Puzzle>();
		puzzle.UpdateIndexs(2, 2);
		puzzle.textures = new Texture[] { Resources.Load<Texture>("Prefabs/Puzzle/Picture") };
		var tiles = new GameObject[puzzle.indexs.Length];
		for (int i = 0; i < tiles.Length; i++)
		{
			puzzle.indexs[i] = 0;
			tiles[i] = board.transform.Find("Coord/" + i).gameObject;
		}
		board.transform.Find("Coord").localEulerAngles = Vector3.right * 90;
		Serialized(puzzle, "puzzles", tiles);
		engine.puzzles = new Puzzle[] { puzzle };
	}

	/// <summary>The coin: Money flying a copy of its own object to what touches it.</summary>
	static void Coin(GameObject go)
	{
		Money coin = Trigger(go, "Untagged", ITEM, 1).AddComponent<Money>();
		coin.go = go;
		go.AddComponent<MeshRenderer>();
		coin.materials = new Material[] { new Material((Shader)null) };
		coin.moveDuration = 0.5f;
		coin.targetDuration = 0.6f;
	}

	/// <summary>The effects play loads with more than a blank object: the player's death (numbered frame animations,
	/// the last one's end hands the death on), the shield, the planes' skills, and the explosions, which hide
	/// themselves for the pool.</summary>
	static void Effects()
	{
		Resources.RegisterPrefab("Prefabs/Effect/Death", death =>
		{
			for (int i = 0; i < 3; i++)
			{
				GameObject part = death.transform.Find("" + i).gameObject;
				part.AddComponent<Slide>().waitTime = 0.2f * i;
				part.AddComponent<MeshRenderer>();
			}
		});
		Resources.RegisterPrefab("Prefabs/Effect/shield", shield =>
		{
			shield.tag = "Shield";
			shield.layer = SHIELD;
			SphereCollider sphere = shield.AddComponent<SphereCollider>();
			sphere.isTrigger = true;
			sphere.radius = 3;
			shield.AddComponent<SkillShield>();
		});
		// Plane 0: homing shots from the muzzles at either side; plane 1: two fireballs flying in before the area
		// damage; plane 2: three blasts along its path.
		Resources.RegisterPrefab("Prefabs/Effect/skill_trail", skill =>
		{
			skill.AddComponent<TrailSkill>();
			foreach (string side in new[] { "left", "right" })
				for (int i = 0; i < 3; i++) Part(skill.transform.Find("positions/" + side), "" + i, new Vector3(side == "left" ? -2 - i : 2 + i, 0, 0));
		});
		Resources.RegisterPrefab("Prefabs/Effect/skill_lightning", skill =>
		{
			skill.AddComponent<AuraSkill>().fireBalls = new Transform[] { skill.transform.Find("fireball 0"), skill.transform.Find("fireball 1") };
			skill.AddComponent<Effecter>();
		});
		Resources.RegisterPrefab("Prefabs/Effect/skill 3", skill =>
		{
			SKill3 blasts = skill.AddComponent<SKill3>();
			blasts.delay = 0.3f;
			blasts.path = skill.AddComponent<iTweenPath>();
			blasts.path.nodes = new List<Vector3> { new Vector3(-5, 20, 18), new Vector3(0, 20, 23), new Vector3(5, 20, 18) };
			Object blast = Resources.Load("Prefabs/Effect/Bomb");
			blasts.prefabs = new Object[] { blast, blast, blast };
		});
		foreach (string bomb in new[] { "Bomb Small", "Bomb Boss", "Bomb Bullet", "Bomb Normal", "Bomb", "ShockWave", "Upgrade" })
			Resources.RegisterPrefab("Prefabs/Effect/" + bomb, go => go.AddComponent<Effecter>());
	}

	/// <summary>Tag, layer and a trigger box of the size.</summary>
	static GameObject Trigger(GameObject go, string tag, int layer, float size)
	{
		go.tag = tag;
		go.layer = layer;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = Vector3.one * size;
		return go;
	}

	/// <summary>A new child (same-named siblings allowed), placed locally.</summary>
	static Transform Part(Transform parent, string name, Vector3 at)
	{
		Transform t = parent.Find("+");
		t.name = name;
		t.localPosition = at;
		return t;
	}

	/// <summary>A private field Unity fills from the prefab's serialized data.</summary>
	static void Serialized(object component, string field, object value)
	{
		component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);
	}
}
