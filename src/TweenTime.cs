/*
 * Runs a tween that changes nothing itself: each update's factor and finished flag go to the
 * onUpdate callback, and the GameObject can optionally be deactivated when the tween finishes.
 */
using System;

[UnityEngine.AddComponentMenu("NGUI/Tween/Tween Time")]
public class TweenTime : UITweener
{
    public FinishAction whenDurationFinished;

    public System.Action<float, bool> onUpdate;

    public enum FinishAction
    {
        NoThing = 0,
        Hide = 1,
    }

    //用来重置一下
    void OnEnable()
    {
        SetAction();
    }

    public void SetAction()
    {
        // This runs on every enable, so the Hide handler is set again each time. With NoThing the
        // onFinished list is left untouched.
        switch (whenDurationFinished)
        {
            case FinishAction.Hide:
                {
                    EventDelegate.Set(onFinished, new EventDelegate.Callback(
                        () =>
                        {
                            gameObject.SetActiveRecursively(false);
                        }));
                }
                break;
            default:
                break;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        if (onUpdate != null)
        {
            onUpdate(factor, isFinished);
        }
    }
}
