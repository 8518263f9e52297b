// Stands in for NGUI's UIEventListener (how a click reaches the game), UIPlayAnimation, AnimationOrTween.Trigger
// and UISpriteAnimation. A click is delivered as NGUI's camera does it: the "OnClick" message to the button
// (SendMessage("OnClick")) or a direct onClick(go) call.
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);

	public VoidDelegate onClick;

	void OnClick()
	{
		if (onClick != null) onClick(gameObject);
	}

	public static UIEventListener Get(GameObject go)
	{
		return go.AddMissingComponent<UIEventListener>();
	}
}

namespace AnimationOrTween
{
	public enum Trigger { OnClick, OnPress }
}

// State only: presses are not delivered, so the button clip is never played from here.
public class UIPlayAnimation : MonoBehaviour
{
	public AnimationOrTween.Trigger trigger = AnimationOrTween.Trigger.OnClick;
	public bool resetOnPlay;
}

// State only: atlases carry no sprite lists here, so there are no frames to step through.
public class UISpriteAnimation : MonoBehaviour
{
	public string namePrefix = "";
	public int framesPerSecond = 30;
	public bool loop = true;

	public void Reset() { }
}
