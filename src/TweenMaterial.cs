/*
 * Animates a color on a Material by lerping from `from` to `to` on each tweener update and writing
 * the result through the value property. The value property reads or writes the material's main
 * color when colorName is empty, and the named color property otherwise. Begin seeds `from` with
 * the material's current color, so the tween starts from what is already shown.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Tween Material")]
public class TweenMaterial : UITweener
{
    public Material mat;
    public string colorName;

    public Color from = Color.white;
    public Color to = Color.white;

    bool mCached = false;

    void Cache()
    {
        mCached = true;
    }

    public Color value
    {
        get
        {
            if (!mCached) Cache();
            if (mat != null)
            {
                if (string.IsNullOrEmpty(colorName)) return mat.color;
                return mat.GetColor(colorName);
            }
            // Without a material the getter reports black, and the setter does nothing.
            return Color.black;
        }
        set
        {
            if (!mCached) Cache();
            if (mat != null)
            {
                if (string.IsNullOrEmpty(colorName))
                {
                    mat.color = value;
                }
                else
                {
                    mat.SetColor(colorName, value);
                }
            }
        }
    }

    /// <summary>
    /// Color.Lerp clamps factor to 0..1, so easing curves that overshoot stop at the end colors.
    /// </summary>
    protected override void OnUpdate(float factor, bool isFinished) { value = Color.Lerp(from, to, factor); }

    static public TweenMaterial Begin(GameObject go, float duration, Color color)
    {
        TweenMaterial comp = UITweener.Begin<TweenMaterial>(go, duration);
        comp.from = comp.value;
        comp.to = color;

        // A zero or negative duration jumps straight to the target color and disables the
        // component, so no tween runs.
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }

    [ContextMenu("Set 'From' to current value")]
    public override void SetStartToCurrentValue() { from = value; }
    [ContextMenu("Set 'To' to current value")]
    public override void SetEndToCurrentValue() { to = value; }
    [ContextMenu("Assume value of 'From'")]
    void SetCurrentValueToStart() { value = from; }
    [ContextMenu("Assume value of 'To'")]
    void SetCurrentValueToEnd() { value = to; }
}
