// Stand-ins for Unity's coroutine types: YieldInstruction, WaitForSeconds (scaled time), Coroutine.
// A coroutine runs to its first yield inside StartCoroutine, then once per frame after Update: null waits a frame,
// WaitForSeconds scaled seconds, a Coroutine or AsyncOperation until it is done; a yielded IEnumerator runs nested.
// It stops when its owner is destroyed or its object deactivated.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		static readonly List<Coroutine> running = new List<Coroutine>();
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		MonoBehaviour owner;
		internal bool done;
		double until;
		object waitFor;
		int frame;

		Coroutine() { }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (owner.go is null || !owner.go.activeFlag || owner.destroyed)
			{
				Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner };
			c.stack.Push(routine);
			running.Add(c);
			c.Step();
			return c;
		}

		void Step()
		{
			frame = Time.frameCount; until = -1; waitFor = null;
			while (!done)
			{
				if (stack.Count == 0) { done = true; break; }
				bool more;
				try { more = stack.Peek().MoveNext(); }
				catch (Exception e) { PlayerLoop.Report(e); done = true; break; }
				if (!more) { stack.Pop(); continue; }
				object y = stack.Peek().Current;
				if (y is IEnumerator nested) { stack.Push(nested); continue; }
				if (y is WaitForSeconds w) until = Time.t + w.seconds;
				else if (y is Coroutine || y is AsyncOperation) waitFor = y;
				break;
			}
		}
		bool Ready() => waitFor is Coroutine c ? c.done : waitFor is AsyncOperation a ? a.isDone : until < 0 || Time.t >= until - 1e-9;

		internal static void RunAll()
		{
			int n = running.Count;
			for (int i = 0; i < n; i++)
			{
				var c = running[i];
				if (c.done) continue;
				if (!c.owner) { c.done = true; continue; }
				if (c.frame != Time.frameCount && c.Ready()) c.Step();
			}
			running.RemoveAll(c => c.done);
		}
		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (var c in running) if (ReferenceEquals(c.owner, owner)) c.done = true;
		}
		internal static void Clear() => running.Clear();
	}
}
