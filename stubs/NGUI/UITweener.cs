// Stands in for NGUI's UITweener, the base of every tween: plays a factor 0..1 over `duration` seconds after
// `delay`, maps it through `animationCurve` and hands it to OnUpdate. Real time (Time.unscaledDeltaTime) unless
// ignoreTimeScale is false. An enabled tween plays by itself from its next Update (it is Update-driven, no OnEnable).
// Style Once: at the end it disables itself, then runs onFinished (one-shot entries are dropped).
// Not abstract, so GetComponent<UITweener>() on a placeholder can add a blank one, which just runs out its time.
using System.Collections.Generic;
using UnityEngine;

public class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
	public Style style = Style.Once;
	public bool ignoreTimeScale = true;
	public float delay;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mFactor;
	float mDirection = 1f;
	bool mStarted;
	float mDelayLeft;

	protected void Update()
	{
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!mStarted)
		{
			mStarted = true;
			mDelayLeft = delay;
		}
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= dt;
			if (mDelayLeft > 0f) return;
			dt = -mDelayLeft;
			mDelayLeft = 0f;
		}

		// Once ends within 1e-4 of the end, so float sums do not cost an extra frame.
		mFactor += mDirection * (duration > 0f ? dt / duration : 1f);
		bool finished = false;
		if (style == Style.Loop)
		{
			mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f) { mFactor = Mathf.Clamp01(2f - mFactor); mDirection = -mDirection; }
			else if (mFactor < 0f) { mFactor = Mathf.Clamp01(-mFactor); mDirection = -mDirection; }
		}
		else if (mDirection > 0f ? mFactor > 0.9999f : mFactor < 0.0001f)
		{
			mFactor = Mathf.Clamp01(mFactor);
			finished = true;
		}

		Sample(mFactor, finished);
		if (finished)
		{
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
	}

	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		if (animationCurve != null) val = animationCurve.Evaluate(val);
		OnUpdate(val, isFinished);
	}

	protected virtual void OnUpdate(float factor, bool isFinished) { }

	public virtual void SetStartToCurrentValue() { }

	public virtual void SetEndToCurrentValue() { }

	public void PlayForward() { Play(true); }

	public void PlayReverse() { Play(false); }

	// Sets the direction and enables the tween; it goes on from its current factor.
	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	// Back to the start of the current direction (0 forward, 1 reverse); the delay applies again.
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	// Reuses the T on the object or adds one, and plays it forward from 0 over `duration`.
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.AddMissingComponent<T>();
		comp.mStarted = false;
		comp.mFactor = 0f;
		comp.mDirection = 1f;
		comp.duration = duration;
		comp.enabled = true;
		return comp;
	}

	// Every T on the object and its children starts again from the beginning, played forward.
	public static void ResetAllToBeginning<T>(GameObject go) where T : UITweener
	{
		foreach (T t in go.GetComponentsInChildren<T>(true))
		{
			t.mDirection = 1f;
			t.ResetToBeginning();
			t.PlayForward();
		}
	}
}
