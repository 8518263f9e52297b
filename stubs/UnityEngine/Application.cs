// Stand-in for UnityEngine.Application and AsyncOperation. Levels are what the host registers (RegisterLevel):
// a level's build makes the objects its scene would hold. Loads take effect at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress => isDone ? 1f : 0f;
	}

	public static class Application
	{
		static readonly Dictionary<string, Action> levels = new Dictionary<string, Action>();
		static readonly List<AsyncOperation> ops = new List<AsyncOperation>();
		static string pendingLevel;
		static bool pendingAdditive;

		/// <summary>Set by Quit(); the host decides what to do.</summary>
		public static bool quitRequested;

		public static void RegisterLevel(string name, Action build) => levels[name] = build;

		public static string loadedLevelName { get; private set; } = "";
		public static bool isPlaying => true;
		public static int targetFrameRate { get; set; } = -1;
		public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
		public static string persistentDataPath => System.IO.Directory.GetCurrentDirectory();

		public static void LoadLevel(string name) { pendingLevel = name; pendingAdditive = false; }
		public static AsyncOperation LoadLevelAsync(string name) { LoadLevel(name); var op = new AsyncOperation(); ops.Add(op); return op; }
		public static void LoadLevelAdditive(string name) { pendingLevel = name; pendingAdditive = true; }
		public static void Quit() { quitRequested = true; Debug.Log("Application.Quit"); }

		/// <summary>The pending load: loadedLevelName is the new name before the new level's Awake runs.</summary>
		internal static void EndOfFrame()
		{
			if (pendingLevel == null) return;
			string name = pendingLevel;
			pendingLevel = null;
			if (!levels.TryGetValue(name, out var build)) { Debug.LogError("Level '" + name + "' couldn't be loaded: not registered."); return; }
			if (!pendingAdditive) loadedLevelName = name;
			PlayerLoop.LoadLevel(build, pendingAdditive);
			foreach (var op in ops) op.isDone = true;
			ops.Clear();
		}
		internal static void Reset() { pendingLevel = null; loadedLevelName = ""; quitRequested = false; ops.Clear(); targetFrameRate = -1; }
	}
}
