using UnityEngine;

/// <summary>
/// Plays its animation forward while enabled and back when disabled; Limb switches it with the
/// limb. Nothing plays while param has no clip.
/// </summary>
public class AnimationAction : MonoBehaviour {

	public Animation _animation;
	public AnimationParam param;

	void OnEnable () {
		AnimationParam.Play (_animation ? _animation : animation, param, true);
	}

	void OnDisable () {
		AnimationParam.Play (_animation ? _animation : animation, param, false);
	}
}
