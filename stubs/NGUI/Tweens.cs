// Stands in for NGUI's tween components: TweenPosition, TweenRotation, TweenScale, TweenTransform, TweenAlpha,
// TweenColor and TweenHeight. Each moves its target between from and to by the factor UITweener gives
// (not clamped, so curves that overshoot overshoot).
using UnityEngine;

// Local position.
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localPosition = from + (to - from) * factor;
	}
}

// Local Euler angles, each axis interpolated (so 0 to 360 is a full turn).
public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localRotation = Quaternion.Euler(from + (to - from) * factor);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localScale = from + (to - from) * factor;
	}
}

// World position and rotation, local scale, from one transform's pose to another's. The `from` pose is read
// once, when the tween first samples, so `from` may be the tweened transform itself.
public class TweenTransform : UITweener
{
	public Transform from;
	public Transform to;

	bool mCached;
	Vector3 mPos, mScale;
	Quaternion mRot;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (to == null) return;
		if (!mCached)
		{
			Transform f = from != null ? from : transform;
			mPos = f.position; mRot = f.rotation; mScale = f.localScale;
			mCached = true;
		}
		transform.position = mPos + (to.position - mPos) * factor;
		transform.rotation = Quaternion.Slerp(mRot, to.rotation, factor);
		transform.localScale = mScale + (to.localScale - mScale) * factor;
	}
}

// Alpha of the object's UIRect (widget or panel), else of its renderer's material colour.
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	public float value
	{
		get
		{
			UIRect rect = GetComponent<UIRect>();
			if (rect != null) return rect.alpha;
			Renderer r = GetComponent<Renderer>();
			return r != null ? r.material.color.a : 1f;
		}
		set
		{
			UIRect rect = GetComponent<UIRect>();
			if (rect != null) { rect.alpha = value; return; }
			Renderer r = GetComponent<Renderer>();
			if (r == null) return;
			Color c = r.material.color;
			c.a = value;
			r.material.color = c;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from + (to - from) * factor;
	}
}

// Colour of the object's widget, else of its renderer's material.
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	public Color value
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) return w.color;
			Renderer r = GetComponent<Renderer>();
			return r != null ? r.material.color : Color.white;
		}
		set
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) { w.color = value; return; }
			Renderer r = GetComponent<Renderer>();
			if (r != null) r.material.color = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Color.Lerp(from, to, factor);
	}
}

// Height of the object's widget.
public class TweenHeight : UITweener
{
	public int from = 100;
	public int to = 100;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.height = Mathf.RoundToInt(from + (to - from) * factor);
	}
}
