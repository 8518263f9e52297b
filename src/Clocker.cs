/*
 * Runs countdown timers from one hidden, scene-persistent object that Begin creates on first use.
 * Each physics tick advances every registered timer and then calls its update callback. Once a
 * timer's clock has reached its duration, the next tick clamps the clock, fires the finish
 * callback and marks the timer idle. Finished timers are dropped after the loop through removals
 * queued on the static OnUpdate action.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Clocker : MonoBehaviour
{
	private static Clocker me;

	private static string Name = "_Clocker";

	private static List<Timer> timers = new List<Timer>();

	private static Action OnUpdate;

	public class Timer
	{
		public float duration;

		public Action<Timer> OnUpdate;

		public Action OnFinish;

		/// <summary>
		/// NaN marks an idle timer; Cooldown tests for it and GetTimer hands such timers out again.
		/// </summary>
		public float clock = float.NaN;

		/// <summary>
		/// Fraction of the duration elapsed, e.g. clock 0.5 of duration 2 gives 0.25; idle timers
		/// report 1.
		/// </summary>
		public float Lack
		{
			get
			{
				if (Cooldown)
				{
					return 1;
				}

				return clock / duration;
			}
		}

		private void OnEvent(Action action)
		{
			if (action != null)
			{
				action();
			}
		}

		private void OnEvent<T>(Action<T> action, T t)
		{
			if (action != null)
			{
				action(t);
			}
		}

		public bool Cooldown { get { return float.IsNaN(clock); } }

		public void Restart()
		{
			clock = 0;
		}

		public void Run()
		{
			UpdateClock();
			OnEvent(OnUpdate, this);
		}

		private void UpdateClock()
		{
			if (Cooldown) {
				return;
			}

			if (clock < duration)
			{
				clock += Time.deltaTime;
			}
			else
			{
				// Clamping first lets OnFinish read Lack as exactly 1, and NaN is set only after
				// the callback, so the timer is not yet idle inside it.
				clock = duration;
				OnEvent(OnFinish);
				clock =  float.NaN;
			}
		}
	}

	private void FixedUpdate()
	{
		// The loop runs over a copy, so a timer begun from a callback starts on the next tick;
		// removals are queued into OnUpdate and run after the loop.
		OnUpdate = null;

		foreach (Timer timer in timers.ToArray())
		{
			timer.Run();
		}

		if (OnUpdate != null)
		{
			OnUpdate();
		}
	}

	private static void Create()
	{
		GameObject go = new GameObject(Name);
		me = go.AddComponent<Clocker>();
		GameObject.DontDestroyOnLoad(go);
	}

	public static Timer Begin(float duration, Action<Timer> onUpdate, Action onFinish)
	{
		if (!me)
		{
			Create();
		}
		
		Timer timer = GetTimer();

		timer.duration = duration;

		timer.OnUpdate = onUpdate;

		timer.OnFinish = onFinish;

		timer.Restart();

		timer.OnFinish += () =>
		{
			OnUpdate += () =>
			{
				timers.Remove(timer);
			};
		};

		timers.Add(timer);

		return timer;
	}

	public static Timer GetTimer()
	{
		foreach (Timer timer in timers)
		{
			if (timer.Cooldown)
			{
				return timer;
			}
		}

		return new Timer();
	}
}
