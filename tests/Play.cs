// Test helper for play: enters a rank as the rank screen's "Start" does, with the prefabs play needs built from the
// game's own classes on the placeholder assets (what the prefabs would hold; their art is not here).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Play
{
	/// <summary>A fresh start (Run.Start) up to the Daily screen; builds the player, weapon, bullet, map, coin and
	/// enemy prefabs (every weak wave type of the rank; <paramref name="prefabs"/> may add or change any before the
	/// level loads); then what the rank screen's "Start" does (rank, an unlocked plane, SetNextStateAfterLoading
	/// (ST_PLAY)) until the
	/// "play" level runs with the player made by the Launcher (state ST_PLAY, the carrier not yet moving).</summary>
	public static void Start(int rank = 0, Action prefabs = null, string prefs = null)
	{
		Run.Start(prefs);
		Run.Until(() => Scene.state == Scene.ST_DAILY);
		BuildPlayer();
		foreach (Team team in Data.GetEnemyTeam(rank))
			if (team.id < 2000 && team.type < 30) Enemy(team.type, team.type < 10 ? 0 : 1);
		if (prefabs != null) prefabs();
		MainScript.gameRank = rank;
		if (!MainScript.IsUnlockPlane(Player.planeType)) Player.planeType = MainScript.GetUnlockPlane();
		Scene.SetNextStateAfterLoading(Scene.ST_PLAY);
		Run.Until(() => Player.Instance && Player.Instance.life != null);
	}

	/// <summary>Runs the round start (carrier, entry flight, Ready, GO) until the player has control.</summary>
	public static bool UntilControl(int max = 600)
	{
		return Run.Until(() => Launcher.state == Launcher.StateEnum.End && Scene.state == Scene.ST_PLAY && Player.CanControl, max);
	}

	/// <summary>Touches the player where it is on screen and drags to the screen point of a sky point (the first move
	/// under control takes control and starts firing).</summary>
	public static void DragTo(Vector3 sky)
	{
		Vector3 from = Camera.main.WorldToScreenPoint(Player.Instance.transform.position), to = Camera.main.WorldToScreenPoint(sky);
		Program.Run("touch", from.x + " " + from.y);
		Program.Run("drag", to.x + " " + to.y);
	}

	/// <summary>The HP of an enemy, limb or the player (its internal life).</summary>
	public static float Hp(object owner)
	{
		return Run.Field<float>(Run.Field<object>(owner, "life"), "hp");
	}

	/// <summary>The enemies flying in the enemy pool.</summary>
	public static List<Enemy> Enemies()
	{
		return new List<Enemy>(MainScript.enemys.kind.GetComponentsInChildren<Enemy>());
	}

	/// <summary>An enemy prefab "Prefabs/Enemy/&lt;type&gt;": Enemy with its life table id, a trigger box, the tag, and a
	/// Weapon (Data weapon <paramref name="weaponId"/>) shooting enemy bullet "0" (AI, trigger box, "EnemyBullet"). The
	/// weapon sits on the root: a placeholder child would be given a blank Enemy when the weapon looks for its own.</summary>
	public static GameObject Enemy(int type, int lifeId, string tag = "Enemy", int weaponId = 0)
	{
		GameObject go = Asset("Prefabs/Enemy/" + type, tag, 2f);
		One<Enemy>(go).lifeId = lifeId;
		One<Weapon>(go).weaponId = weaponId;
		One<MeshRenderer>(go);
		Bullet("Prefabs/Bullet/Enemy/0", "EnemyBullet").speed = 15;
		return Built(go);
	}

	/// <summary>The player (Player, trigger box, tag; the wing formations "Wing_&lt;t&gt;" and "Wing_0_Anger" with
	/// two slots), bodies 0..2 with Animation, and for each plane the weapon prefab: a MemberPositioner holding
	/// groups "Id_&lt;w&gt;|Lev_&lt;l&gt;" (w 0..2, l 0..3) with l+1 muzzles and "Id_S" with 4, each muzzle named
	/// after the plane's weapon id, which is also its bullet prefab (Bullet, AI, trigger box, "PlayerBullet").
	/// The rank maps' "Floor" with a 40 x 80 mesh; the coin "money" (Money, trigger box).</summary>
	static void BuildPlayer()
	{
		SetLayers();
		GameObject player = Asset("Prefabs/Player/Player", "Player", 2f);
		player.AddComponent<Player>();
		Transform wings = player.transform.Find("WingPositioner");
		wings.gameObject.AddComponent<MemberPositioner>();
		for (int t = 0; t <= MainScript.WINGMAX; t++)
		{
			Transform formation = Part(wings, t < MainScript.WINGMAX ? "Wing_" + t : "Wing_0_Anger", Vector3.zero);
			for (int side = -1; side <= 1; side += 2) Part(formation, "" + t % MainScript.WINGMAX, new Vector3(3 * side, 0, -2));
		}
		for (int p = 0; p < PlaneData.MAX; p++)
		{
			Load("Prefabs/Player/" + p).GetComponent<Animation>();
			GameObject weapons = Load("Prefabs/Player/Weapon/" + p);
			Built(weapons).AddComponent<MemberPositioner>();
			for (int w = 0; w <= 3; w++)
				for (int l = 0; l < (w < 3 ? 4 : 1); l++)
				{
					Transform branch = Part(Part(weapons.transform, w < 3 ? "Id_" + w + "|Lev_" + l : "Id_S", Vector3.zero), "Muzzles", Vector3.zero);
					string bullet = "" + Data.PlaneDatas[p].WeaponIds[w];
					for (int m = 0; m < (w < 3 ? l + 1 : 4); m++) Part(branch, bullet, new Vector3(m - l / 2f, 0, 1));
					Bullet("Prefabs/Bullet/Player/" + bullet, "PlayerBullet");
				}
			Built(weapons);
		}
		Built(player);
		for (int m = 0; m < Rank.RANKMAX / 3; m++)
			Load("Prefabs/Map/" + m).transform.Find("Floor").gameObject.AddComponent<MeshFilter>().mesh.bounds = new Bounds(Vector3.zero, new Vector3(40, 0, 80));
		Money coin = Asset("Prefabs/Item/money", "Untagged", 1f).AddComponent<Money>();
		coin.go = Built(coin.gameObject);
		coin.gameObject.AddComponent<MeshRenderer>();
		coin.materials = new Material[] { new Material((Shader)null) };
		coin.moveDuration = 0.5f;
		coin.targetDuration = 0.6f;
	}

	/// <summary>Marks a prefab built from the game's classes (with its children) as no longer a blank placeholder, so
	/// a component the code asks of it that it does not carry is absent, as on the real prefab (the game tells enemy
	/// bullets from enemies, lasers from shots, by GetComponent).</summary>
	public static GameObject Built(GameObject go)
	{
		typeof(GameObject).GetField("isPlaceholder", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(go, false);
		foreach (Transform child in go.transform) Built(child.gameObject);
		return go;
	}

	static T One<T>(GameObject go) where T : Component
	{
		T[] l = go.GetComponents<T>();
		return l.Length > 0 ? l[0] : go.AddComponent<T>();
	}

	public static GameObject Load(string path)
	{
		return (GameObject)Resources.Load(path);
	}

	/// <summary>The project's layers are not here: these stand for them, with a collision matrix where only the player
	/// meets enemies, enemy bullets and items, and player bullets meet enemies.</summary>
	static readonly string[] layers = { "Player", "PlayerBullet", "Enemy", "EnemyBullet", "Untagged" };

	static void SetLayers()
	{
		for (int a = 0; a < layers.Length; a++)
			for (int b = 0; b < 32; b++) Physics.IgnoreLayerCollision(12 + a, b, true);
		foreach (int other in new[] { 14, 15, 16 }) Physics.IgnoreLayerCollision(12, other, false);
		Physics.IgnoreLayerCollision(13, 14, false);
	}

	/// <summary>An asset with the tag, the layer standing for it ("Untagged": items 16; an enemy tag: 14) and a trigger box.</summary>
	public static GameObject Asset(string path, string tag, float size)
	{
		GameObject go = Load(path);
		go.tag = tag;
		int layer = Array.IndexOf(layers, tag);
		go.layer = 12 + (layer < 0 ? 2 : layer);
		BoxCollider box = go.GetComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = Vector3.one * size;
		return go;
	}

	/// <summary>A bullet prefab (Asset with a Bullet and an AI, built); its AI.</summary>
	public static AI Bullet(string path, string tag)
	{
		GameObject go = Asset(path, tag, 0.5f);
		One<Bullet>(go);
		return One<AI>(Built(go));
	}

	/// <summary>A new child of an asset (same-named siblings allowed), placed locally.</summary>
	static Transform Part(Transform parent, string name, Vector3 at)
	{
		Transform t = parent.Find("+");
		t.name = name;
		t.localPosition = at;
		return t;
	}
}
