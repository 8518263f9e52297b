using UnityEngine;

/// <summary>
/// Plays a clip of an Animation forward or backward, as AnimationParam.Play does. A missing
/// Animation or clip is skipped.
/// </summary>
public static class GameAnimation {

	public static void Play (Animation animation, string name) {
		Play (animation, name, 1f);
	}

	public static void Rewind (Animation animation, string name) {
		Rewind (animation, name, 1f);
	}

	public static void Play (Animation animation, string name, float speed) {
		PlayDirection (animation, name, speed, true);
	}

	public static void Rewind (Animation animation, string name, float speed) {
		PlayDirection (animation, name, speed, false);
	}

	/// <summary>
	/// Plays the clip of a phase, named prefix + phase (e.g. "phase1").
	/// </summary>
	public static void Play (Animation animation, string prefix, int phase, float speed) {
		Play (animation, prefix + phase, speed);
	}

	static void PlayDirection (Animation animation, string name, float speed, bool dir) {
		if (!animation) {
			return;
		}
		AnimationState state = animation[name];
		if (state == null) {
			return;
		}
		if (dir) {
			state.normalizedTime = 0f;
			state.speed = speed;
		} else {
			// Backward: from the end with negative speed.
			state.normalizedTime = 1f;
			state.speed = -speed;
		}
		animation.Play (name);
	}
}
