/*
 * Bundles a clip with how to start it. The static Play sets the clip state's start point and
 * signed speed from the requested direction, then calls the chosen Animation method. A false
 * direction field flips whatever direction the caller passes, so such a clip plays backward by
 * default.
 */
using UnityEngine;

[System.Serializable]
public class AnimationParam {
	public AnimationClip animationClip;

	public enum PlayMethod
	{
		Default,
		CrossFade,
		Blend,
		PlayQueued,
		CrossFadeQueued,
	}
	
	public PlayMethod playMethod;

	public AnimationBlendMode blendMode;

	public bool direction = true;
	public float speed = 1;

	public static void Play (Animation animation, AnimationParam param) {
		Play (animation, param, true);
	}

	public static void Play (Animation animation, AnimationParam param, bool dir) {

		if (!animation || param == null) {
			return;
		}

		AnimationClip clip = param.animationClip;

		if (clip == null) {
			Debug.Log ("AnimationParam>> 一个动画剪辑为空指针! 动画名称 = " + animation.gameObject.name);
			return;
		}
		
		// The indexer is null if the clip was not added to the Animation component; nothing plays then.
		AnimationState state = animation[clip.name];
		if (state == null) {
			return;
		}

		// Example: direction false with dir true gives dir false, so the clip starts at its end
		// with speed -speed.
		dir = param.direction ? dir : !dir;

		if (dir) {
			state.normalizedTime = 0f;
			state.speed = param.speed;
		} else {
			state.normalizedTime = 1f;
			state.speed = -param.speed;
		}


        // Any value outside the four named methods, Default included, falls through to Play.
        switch(param.playMethod) {
        case PlayMethod.Blend:
                animation.Blend(clip.name);
                break;
        case PlayMethod.CrossFade:
                animation.CrossFade(clip.name);
                break;
        case PlayMethod.PlayQueued:
                animation.PlayQueued(clip.name);
                break;
        case PlayMethod.CrossFadeQueued:
                animation.CrossFadeQueued(clip.name);
                break;
        default:
                animation.Play(clip.name);
                break;
        }
	}
}
