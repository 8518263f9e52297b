// Test helper for play: enters a rank as the rank screen's "Start" does, on the prefabs the example registers.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Play
{
	/// <summary>A fresh start (Run.Start) up to the Daily screen (<paramref name="setup"/> may then change records or
	/// prefab settings before the level loads); then what the rank screen's "Start" does (rank, an unlocked plane,
	/// SetNextStateAfterLoading(ST_PLAY)) until the "play" level runs with the player made by the Launcher (state
	/// ST_PLAY, the carrier not yet moving).</summary>
	public static void Start(int rank = 0, Action setup = null, string prefs = null)
	{
		Run.Start(prefs);
		Run.Until(() => Scene.state == Scene.ST_DAILY);
		if (setup != null) setup();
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

	/// <summary>A drag where the player is: the first move under control takes control and starts firing.</summary>
	public static void TakeControl()
	{
		DragTo(Player.Instance.transform.position + Vector3.right * 0.01f);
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

	/// <summary>A prefab as the example registers it, to change a setting for a test.</summary>
	public static GameObject Load(string path)
	{
		return (GameObject)Resources.Load(path);
	}
}
