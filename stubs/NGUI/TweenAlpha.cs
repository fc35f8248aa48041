// Stand-in for NGUI's TweenAlpha, written from the calls in src/; not NGUI's code.
using UnityEngine;

/// <summary>
/// Fades value from from to to, and sets the alpha of the object's widget (label or sprite)
/// when it has one.
/// </summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;
    public float value = 1f;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Lerp(from, to, factor);
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
        {
            Color c = widget.color;
            widget.color = new Color(c.r, c.g, c.b, value);
        }
    }
}
