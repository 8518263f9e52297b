// The start: a console program doing Unity's part for the game, no more. It registers what each level's scene
// holds of start objects (Levels) and what each prefab holds (Prefabs), loads the first level "sp", runs frames and
// reads typed commands (see README).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>What each level's scene holds of the objects that carry its start scripts and of what the game looks up on
/// them; the rest of a scene comes as blank placeholders when the game looks it up.</summary>
public static class Levels
{
	public static void Register()
	{
		// The press clip every tip button loads untyped ("NGUI/Tip/Button"): an asset a placeholder cannot stand for.
		Resources.Load<AnimationClip>("NGUI/Tip/Button");
		Prefabs.Register();
		foreach (string level in new[] { "sp", "cp", "load" })
			Application.RegisterLevel(level, () => AddUI());
		Application.RegisterLevel("choosePlane", () => {
			AddUI();
			// The plane preview: a Player the wing screen enables, with its wing formations.
			GameObject player = new GameObject("Player");
			GameObject wings = new GameObject("WingPositioner");
			wings.transform.parent = player.transform;
			for (int i = 0; i < WingPlane.TYPES; i++) new GameObject("Wing_" + i).transform.parent = wings.transform;
			wings.AddComponent<MemberPositioner>();
			player.AddComponent<Player>().enabled = false;
			// The rank map's focus and start holders, each naming the marker it holds (set in the scene).
			foreach (string holder in new[] { "Focus", "Start" })
			{
				GameObject h = GameObject.Find("UI Root (3D)/Global Panel/Choose Rank/Private/Panel/" + holder);
				h.AddComponent<UIParam>().gameObjectParam = h.transform.Find(holder + " Marker").gameObject;
			}
			// The rank screen's first-gift object, whose place the gift button takes once the first gift is received.
			GameObject.Find("UI Root (3D)/Global Panel/Choose Rank/Private/Panel/Buttons/First Gift").AddComponent<SceneObject>().keyName = "FirstGiftOfRank";
		});
		Application.RegisterLevel("play", () => {
			AddUI();
			GameObject camera = new GameObject("Main Camera");
			camera.tag = "MainCamera";
			camera.transform.position = new Vector3(0, 45, 0);
			camera.transform.rotation = Quaternion.Euler(90, 0, 0);
			// Wide enough to see the battlefield's width (MovePath.worldBounds) on the sky plane, 25 below.
			double half = MovePath.worldBounds.x / 2 / 25 / ((double)Screen.width / Screen.height);
			camera.AddComponent<Camera>().fieldOfView = (float)(2 * Math.Atan(half) * 180 / Math.PI);
			camera.AddComponent<SecurityCamera>();
			camera.AddComponent<MainScript>();
			new GameObject("Boss Father").tag = "BossFather";
			AddSpace(FlatSpace.GROUND, 0, 10).Find("Map").gameObject.AddComponent<Map>().width = 40;
			AddSpace(FlatSpace.SKY, 20, 11);
			// The boss warning the UI collects from "GUI Textures" on Awake, and the play screen's objects it finds by
			// SceneObject key.
			foreach (string key in new[] { "Play/Panel/Score", "Play/Panel/Sprite Hp", "Play/Panel/Boss Hp", "Play/Panel/Boss Hp Title", "Screen Lock" })
				GameObject.Find("UI Root (3D)/Global/" + key).AddComponent<SceneObject>();
			GameObject.Find("GUI Textures/Waring").AddComponent<GUITexture>();
			// The skill and shield buttons' cooldown halos: a sprite, and no tween until the button adds its own.
			foreach (string button in new[] { "必杀", "盾" })
				Resources.Built(GameObject.Find("UI Root (3D)/Global/Play/Panel/Button " + button + "/Halo")).AddComponent<UISprite>();
			// The statistics panel before its first showing (no TweenTime yet), with its info label's template.
			Resources.Built(GameObject.Find("UI Root (3D)/Global/Statistics"));
			GameObject.Find("UI Root (3D)/Global/Statistics/Panel/Info").AddComponent<UILabel>().text = "击落 ? 连击 ? 得分 ? 最高 ? 累计 ? 金币 ?";
			new GameObject("Launcher").AddComponent<Launcher>().transform.position = new Vector3(0, 5, -50);
			new GameObject("Item").AddComponent<Item>();
		});
	}

	static void AddUI()
	{
		new GameObject("UI").AddComponent<UI>().skin = new GUISkin[] { new GUISkin(), new GUISkin(), new GUISkin(), new GUISkin() };
	}

	/// <summary>A fly plane: a flat box collider on a layer of its own (the project's layer numbers are not here) that
	/// touches nothing, as the project's layer matrix has it; only the rays of FlatSpace and Player look for it.</summary>
	static Transform AddSpace(string name, float height, int layer)
	{
		GameObject plane = new GameObject(name);
		plane.transform.position = new Vector3(0, height, 0);
		plane.layer = layer;
		for (int other = 0; other < 32; other++) Physics.IgnoreLayerCollision(layer, other, true);
		plane.AddComponent<BoxCollider>().size = new Vector3(200, 0.01f, 400);
		plane.AddComponent<FlatSpace>().stayLayer = 1 << plane.layer;
		return plane.transform;
	}
}

public static class Program
{
	static Vector2 finger;

	public static void Main(string[] args)
	{
		Start();
		Console.WriteLine("ready: type help");
		string line;
		while (!Application.quitRequested && (line = Console.ReadLine()) != null)
		{
			string[] w = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#")) continue;
			if (Console.IsInputRedirected) Console.WriteLine("> " + line.Trim());
			if (w[0] == "quit") break;
			if (!Run(w[0], w.Length > 1 ? w[1] : "")) Console.WriteLine("commands: frames N | click NAME | touch X Y | drag X Y | release | tap X Y | back | show | quit");
		}
	}

	/// <summary>Unity's start: the levels' scenes registered, the first level "sp" loaded in one frame.</summary>
	public static void Start()
	{
		Levels.Register();
		Application.LoadLevel("sp");
		PlayerLoop.Frame();
	}

	/// <summary>One typed command; false when it is not one.</summary>
	public static bool Run(string command, string arg)
	{
		switch (command)
		{
			case "frames":
				PlayerLoop.Run(int.Parse(arg));
				return true;
			case "click":
				Console.WriteLine(Click(arg) ? "clicked " + arg : "no active button " + arg);
				PlayerLoop.Frame();
				return true;
			case "touch": case "drag": case "tap":
				string[] p = arg.Split(' ');
				finger = new Vector2(float.Parse(p[0]), float.Parse(p[1]));
				Touch(command == "drag" ? TouchPhase.Moved : TouchPhase.Began);
				if (command == "tap") Run("release", "");
				return true;
			case "release":
				GUI.Click(new Vector2(finger.x, Screen.height - finger.y));
				Touch(TouchPhase.Ended);
				Input.SetTouches();
				return true;
			case "back":
				GameObject.Find("Android").SendMessage("OnKeyback");
				PlayerLoop.Frame();
				return true;
			case "show":
				Console.Write(Show());
				return true;
		}
		return false;
	}

	static void Touch(TouchPhase phase)
	{
		Input.SetTouches(new Touch { position = finger, phase = phase });
		PlayerLoop.Frame();
		if (phase != TouchPhase.Ended) Input.SetTouches(new Touch { position = finger, phase = TouchPhase.Stationary });
	}

	/// <summary>What NGUI's camera does on a tap: the active button gets the message OnClick, which its UIEventListener
	/// hands to the game's handler (an exception there is logged, as in Unity). A button the game
	/// never looked up is scene content that isn't here: it comes as a blank placeholder under the UI root, carrying the
	/// listener a button carries, and the UI wires it as it wires every button; made for this click, it goes after it.</summary>
	public static bool Click(string name)
	{
		GameObject root = GameObject.Find("UI Root (3D)");
		GameObject button = null, made = null;
		foreach (UIEventListener l in root.GetComponentsInChildren<UIEventListener>())
			if (l.name == name) { button = l.gameObject; break; }
		if (button == null)
		{
			foreach (Transform t in root.GetComponentsInChildren<Transform>())
				if (t.name == name) { button = t.gameObject; break; }
			if (button == null) button = made = GameObject.Find("UI Root (3D)/" + name);
			// The UI wires it as it wired every button at the last state change; the others keep their handlers.
			var handlers = new Dictionary<UIEventListener, UIEventListener.VoidDelegate>();
			foreach (UIEventListener l in root.GetComponentsInChildren<UIEventListener>()) handlers[l] = l.onClick;
			UIEventListener.Get(button);
			UI.me.SendMessage("SetButtonListener");
			foreach (var h in handlers) h.Key.onClick = h.Value;
		}
		UIEventListener listener = button.GetComponent<UIEventListener>();
		Collider[] colliders = button.GetComponents<Collider>();
		bool clickable = button.active && listener.onClick != null && (colliders.Length == 0 || colliders[0].enabled);
		if (clickable) button.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		if (made) UnityEngine.Object.Destroy(made);
		return clickable;
	}

	/// <summary>The state, the level, money, in a round the round line, and the active UI objects with their label texts
	/// and sprite names.</summary>
	public static string Show()
	{
		var s = new System.Text.StringBuilder();
		s.AppendLine("state " + StateName(Scene.state) + " (" + Scene.state + "), level " + Application.loadedLevelName + ", money " + MainScript.money);
		if (Application.loadedLevelName == "play" && Player.Instance && Player.Instance.life != null) s.AppendLine(Round());
		GameObject root = GameObject.Find("UI Root (3D)");
		foreach (Transform t in root.GetComponentsInChildren<Transform>())
		{
			if (t == root.transform) continue;
			string line = Path(t, root.transform);
			// GetComponents, not GetComponent: asking a placeholder for one would give it a blank one.
			foreach (UILabel label in t.GetComponents<UILabel>()) line += " \"" + label.text + "\"";
			foreach (UISprite sprite in t.GetComponents<UISprite>()) if (!string.IsNullOrEmpty(sprite.spriteName)) line += " [" + sprite.spriteName + "]";
			if (t.GetComponents<UIEventListener>().Length > 0) line += " (button)";
			s.AppendLine("  " + line);
		}
		return s.ToString();
	}

	/// <summary>While a round runs: the player's screen point (for touch and drag), HP, dead, the skill, shield or
	/// anger when on, score and combo, the challenge clock, the wing planes (firing once in their slots), health
	/// capsules, and the screen points of the enemies up (bosses with the HP of their limbs) and of puzzle boards.</summary>
	static string Round()
	{
		string line = "round: player at " + Pixel(Player.Instance.transform) + " hp " + Hp(Player.Instance.life) + "/" + Player.Instance.life.HpMax
			+ (Player.Instance.IsDead() ? ", dead" : "") + (Player.Instance.IsSkill ? ", skill" : "") + (SkillShield.IsEnable ? ", shield" : "") + (Player.Instance.IsAnger ? ", anger" : "")
			+ ", score " + MainScript.Score + ", combo " + MainScript.Combo + (ChallengeEngine.me ? ", clock " + ChallengeEngine.me.ChallengeClock.ToString("0.0") : "");
		if (Player.Instance.wingPlanes != null)
			foreach (WingPlane wing in Player.Instance.wingPlanes)
				if (wing) line += ", wing " + wing.name + " at " + Pixel(wing.transform) + (wing.GetComponent<Weapon>().enabled ? " firing" : "");
		if (Item.fathers.TryGetValue("Health", out Transform capsules))
			foreach (Transform capsule in capsules) if (capsule.gameObject.active) line += ", health capsule at " + Pixel(capsule);
		line += ", enemies:";
		var enemies = new List<Enemy>(MainScript.enemys.kind.GetComponentsInChildren<Enemy>());
		if (MainScript.bossFather) enemies.AddRange(MainScript.bossFather.GetComponentsInChildren<Enemy>());
		foreach (Enemy e in enemies)
		{
			line += " " + e.name + " at " + Pixel(e.transform);
			foreach (Limb limb in e.GetComponentsInChildren<Limb>()) line += " " + limb.name + (limb.enabled ? " hp " : " (down) hp ") + Hp(Field(limb, "life"));
			line += ";";
		}
		if (MainScript.puzzles != null)
			foreach (Puzzle board in MainScript.puzzles.kind.GetComponentsInChildren<Puzzle>()) line += " puzzle at " + Pixel(board.transform) + ";";
		return line.EndsWith(":") ? line + " none" : line.TrimEnd(';');
	}

	static string Pixel(Transform t)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(t.position);
		return "(" + Mathf.RoundToInt(p.x) + ", " + Mathf.RoundToInt(p.y) + ")";
	}

	/// <summary>A life's HP, which the game keeps internal.</summary>
	static int Hp(object life)
	{
		return Mathf.RoundToInt((float)Field(life, "hp"));
	}

	static object Field(object o, string name)
	{
		return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
	}

	static string Path(Transform t, Transform root)
	{
		return t.parent == root || t.parent == null ? t.name : Path(t.parent, root) + "/" + t.name;
	}

	static string StateName(byte state)
	{
		foreach (FieldInfo f in typeof(Scene).GetFields())
			if (f.IsLiteral && f.Name.StartsWith("ST_") && !f.Name.StartsWith("ST_UTIL") && (byte)f.GetValue(null) == state) return f.Name;
		return "?";
	}
}
