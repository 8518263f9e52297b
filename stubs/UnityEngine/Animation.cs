// Stand-ins for UnityEngine.Animation, AnimationState, AnimationClip, AnimationBlendMode, AnimationEvent and
// TrackedReference. No pose is sampled: an Animation holds one state per added clip, and a playing state's time
// runs on scaled game time at its speed (read when asked) until it reaches its end (0 when playing backwards).
// A clip nobody gave curves (every clip here) has length 0, so it ends at once. A missing clip's state is null.
// Queued and cross-faded plays start at once (no blending).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public abstract class TrackedReference
	{
		public static implicit operator bool(TrackedReference r) => !ReferenceEquals(r, null);
	}

	[Serializable]
	public class AnimationState : TrackedReference
	{
		float t0, stamp, sp = 1f;
		bool on;
		internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; }

		public string name { get; set; }
		public AnimationClip clip { get; }
		public float length => clip ? clip.length : 0f;
		public float time
		{
			get => Mathf.Clamp(on ? t0 + (Time.time - stamp) * sp : t0, 0f, length);
			set { t0 = value; stamp = Time.time; }
		}
		public float normalizedTime { get => length > 0f ? time / length : 0f; set => time = value * length; }
		public float speed { get => sp; set { time = time; sp = value; } }
		public bool enabled { get => on; set { time = time; on = value; } }
		internal bool Running => on && (sp >= 0f ? time < length : time > 0f);
	}

	public class AnimationClip : Object
	{
		public float length { get; set; }
	}

	public enum AnimationBlendMode { Blend, Additive }

	public class AnimationEvent { }

	public class Animation : Behaviour
	{
		List<AnimationState> states = new List<AnimationState>();
		public AnimationClip clip;
		public bool playAutomatically = true;

		void Start() { if (playAutomatically && clip) Play(); }

		public AnimationState this[string name] { get { foreach (var s in states) if (s.name == name) return s; return null; } }
		public void AddClip(AnimationClip clip, string newName)
		{
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState(clip, newName));
		}
		public bool isPlaying => states.Exists(s => s.Running);
		public bool IsPlaying(string name) { var s = this[name]; return s != null && s.Running; }

		/// <summary>The default clip.</summary>
		public bool Play()
		{
			if (!clip) return false;
			if (this[clip.name] == null) AddClip(clip, clip.name);
			return Play(clip.name);
		}
		/// <summary>Stops (rewinds) the other states; a finished state starts again from its beginning.</summary>
		public bool Play(string animation)
		{
			var s = this[animation];
			if (s == null) return false;
			foreach (var o in states) if (o != s) { o.enabled = false; o.time = 0f; }
			Begin(s);
			return true;
		}
		public void CrossFade(string animation) => Play(animation);
		public void Blend(string animation) { var s = this[animation]; if (s != null) Begin(s); }
		public AnimationState PlayQueued(string animation)
		{
			if (!isPlaying) Play(animation); else Blend(animation);
			return this[animation];
		}
		public AnimationState CrossFadeQueued(string animation) => PlayQueued(animation);
		public void Stop() { foreach (var s in states) { s.enabled = false; s.time = 0f; } }

		static void Begin(AnimationState s)
		{
			if (s.speed >= 0f ? s.time >= s.length : s.time <= 0f) s.time = s.speed >= 0f ? 0f : s.length;
			s.enabled = true;
		}
	}
}
