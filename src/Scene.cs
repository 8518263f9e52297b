/*
 * Maps game state codes to Unity scene names and drives moves between them. A SetNext* call looks
 * up the target's scene and stores it in sceneName. If that differs from the loaded level, the
 * call parks the code in nextState and starts a utility transition through UI.InitUtilState;
 * otherwise it switches at once with SetState. LoadScene then loads sceneName, or loads the "load"
 * scene first when isLoad is set, and ApplyState commits nextState. SetState also keeps
 * linearState, a most-recent-first history in which returning to the previous state pops rather
 * than pushes.
 */
using UnityEngine;
using System.Collections.Generic;

public static class Scene{
	/// <summary>
	/// Utility codes share values with state codes (2 is both ST_UTIL_OPENEYES and ST_RANK), so the
	/// meaning of a byte depends on whether it is held in utilState or in state.
	/// </summary>
	public const byte ST_UTIL_NULL = 0;
	public const byte ST_UTIL_OPENEYES = 2;
	public const byte ST_UTIL_CLOSEEYES = 3;
	public const byte ST_UTIL_OPEN_ANIMATION = 4;
	public const byte ST_UTIL_CLOSE_ANIMATION = 5;
	public const byte ST_LOAD = 255;
	public const byte ST_SP = 254;
	public const byte ST_CP = 253;
	public const byte ST_OPEN = 252;
	
	public const byte ST_MENU = 1;
	public const byte ST_RANK = 2;
	public const byte ST_PLAY = 3;
	public const byte ST_MIDMENU = 4;
	public const byte ST_STATISTICS = 5;
	public const byte ST_SETUP = 6;
	public const byte ST_BOSSHELP = 7;
	public const byte ST_ABOUT = 8;
	public const byte ST_HELP = 9;
	public const byte ST_PAYPOINT = 10;
	public const byte ST_CHOOSEPLANE = 11;
	public const byte ST_CHOOSEWING = 12;
	public const byte ST_UPGRADE = 13;
	public const byte ST_DAILY = 14;
	public const byte ST_TREASURE = 15;
	public const byte ST_SHOP = 16;
	public const byte ST_EVEMENTTIP = 17;
	public const byte ST_321GO = 18;
	public const byte ST_WIN = 19;
	public const byte ST_READY = 20;
	public const byte ST_LOTTERY = 21;
	public const byte ST_GIFT = 22;
	public const byte ST_GIFT_FIRST = 23;
	public const byte ST_FLASHSALE = 24;
	public const byte ST_TESTDRIVE = 25;
	public const byte ST_EQUIPMENT = 26;
	public const byte ST_RECORD = 27;
	public const byte ST_RANKUP = 28;
	public const byte ST_TESTDRIVEOVER = 40;
	public const byte ST_SHOCK = 41;

	public static AsyncOperation async;

	public static byte utilState = ST_UTIL_NULL;
	public static byte state = ST_SP;
	public static byte nextState = ST_SP;
	private static bool isLoad = false;
	private static List<byte> linearState = new List<byte>();
	public static string sceneName = "choosePlane";
	public static Dictionary<byte, string> scenes = new Dictionary<byte, string>();

	/// <summary>
	/// Index 0 holds the current state, so index 1 is the state before it. With fewer than two
	/// entries, this returns ST_UTIL_NULL.
	/// </summary>
	public static byte LastState{
		get {
			if(linearState.Count > 1){
				return linearState[1];
			} else {
				return Scene.ST_UTIL_NULL;
			}
		}
	}
	
	public static void ClearLinearStates()
	{
		linearState.Clear();
	}

	/// <summary>
	/// Several codes map to the same scene, so for a shared scene this returns whichever matching
	/// key the dictionary enumerates first. If no key matches, the stored state is returned.
	/// </summary>
	public static byte GetCurrentState () {
		foreach (byte state in scenes.Keys) {
			if (scenes[state] == Application.loadedLevelName) {
				return state;
			}
		}

		return Scene.state;
	}

	/// <summary>
	/// Only the first call fills the map, so repeated calls cause no duplicate-key exceptions from
	/// Add. Codes left out here have no scene.
	/// </summary>
	public static void SetScenes () {
		if (scenes.Count > 0) {
			return;
		}
		scenes.Add (Scene.ST_LOAD,			"load");
		scenes.Add (Scene.ST_SP,			"sp");
		scenes.Add (Scene.ST_CP,			"cp");
		scenes.Add (Scene.ST_DAILY , "choosePlane");
		scenes.Add (Scene.ST_MENU,			"choosePlane");
		scenes.Add (Scene.ST_HELP,			"choosePlane");
		scenes.Add (Scene.ST_SETUP,			"choosePlane");
		scenes.Add (Scene.ST_CHOOSEPLANE,	"choosePlane");
		scenes.Add (Scene.ST_RANK,			"choosePlane");
		scenes.Add (Scene.ST_CHOOSEWING,	"choosePlane");
		scenes.Add (Scene.ST_SHOP,		    "choosePlane");
		scenes.Add (Scene.ST_UPGRADE,		"choosePlane");
		scenes.Add (Scene.ST_PLAY,			"play");
		scenes.Add (Scene.ST_READY,			"play");
		scenes.Add (Scene.ST_MIDMENU,		"play");
		scenes.Add (Scene.ST_TREASURE,		"play");
		scenes.Add (Scene.ST_STATISTICS,	"play");
		scenes.Add (Scene.ST_BOSSHELP,		"play");
		scenes.Add (Scene.ST_EVEMENTTIP,	"play");
		scenes.Add (Scene.ST_321GO,			"play");
		scenes.Add (Scene.ST_WIN,			"play");
	}

	public static void SetNextState (byte state) {
		if (nextState == state) {
			return;
		}
		// For an unmapped code, TryGetValue sets sceneName to null, which sends the call down the
		// in-scene SetState branch.
		scenes.TryGetValue (state, out sceneName);
		if (!string.IsNullOrEmpty (sceneName) && sceneName != Application.loadedLevelName) {
			nextState = state;
			SetUtilState (Scene.ST_UTIL_CLOSEEYES);
		} else {
			Scene.SetState (state);
		}
	}

	public static void SetNextStateWithCloseEyes (byte state) {
		scenes.TryGetValue (state, out sceneName);
		nextState = state;
		SetUtilState (Scene.ST_UTIL_CLOSEEYES);
	}

	public static void SetNextStateAfterLoading (byte state) {
		scenes.TryGetValue (state, out sceneName);
		// Here a null sceneName from an unmapped code differs from the loaded name, so the call
		// takes the loading route.
		if (sceneName != Application.loadedLevelName) {
			nextState = state;
			isLoad = true;
			SetUtilState (Scene.ST_UTIL_CLOSEEYES);
		} else {
			SetState (state);
		}
	}

	public static void SetStateAfterUtil (byte state, byte util) {
		scenes.TryGetValue (state, out sceneName);
		if (sceneName != Application.loadedLevelName) {
			nextState = state;
			isLoad = true;
			SetUtilState (util);
		} else {
			SetState (state);
		}
	}

	public static bool NeedLoadScene () {
		return sceneName != Application.loadedLevelName;
	}

	/// <summary>
	/// The isLoad route loads "load" and clears the flag but keeps sceneName, so the next call
	/// loads the target scene itself.
	/// </summary>
	public static void LoadScene () {
		if (isLoad) {
			Application.LoadLevel ("load");
			isLoad = false;
		} else {
			Application.LoadLevel (sceneName);
		}
	}

	public static void LoadSceneAsync () {
		async = Application.LoadLevelAsync (sceneName);
	}
	
	public static void LoadSceneAdditive () {
		Application.LoadLevelAdditive (sceneName);
	}

	public static void ApplyState () {
		SetState (nextState, nextState);
	}

	public static void SetState (byte state) {
		SetState (state, state);
	}

	public static void SetState (byte state, byte nextState) {
		// History example: [MENU], then SetState(SHOP), gives [SHOP, MENU]. SetState(MENU) then
		// matches LastState and removes SHOP, leaving [MENU]. The load state, and any change made
		// while in ST_PAYPOINT, leave the history unchanged.
		if (state != ST_LOAD && Scene.state != ST_PAYPOINT) {
			if (LastState == state) {
				linearState.RemoveAt(0);
			} else {
				linearState.Insert(0, state);
			}
		}

		Scene.nextState = nextState;
		Scene.state = state;
		UI.me.InitState (state);
	}

	public static void SetUtilState (byte state) {
		// Inside the load scene, an open-eyes request becomes no utility state.
		if (Application.loadedLevelName == "load" && state == ST_UTIL_OPENEYES) {
			state = ST_UTIL_NULL;
		}
		utilState = state;
		UI.InitUtilState (state);
	}

	static bool IsUtilState () {
		return state == ST_LOAD || state == ST_UTIL_OPENEYES || state == ST_UTIL_CLOSEEYES;
	}

	public static bool IsState (byte state) {
		return Scene.state == state;
	}

	public static bool IsLoad () {
		return Application.loadedLevelName == "load";
	}
}
