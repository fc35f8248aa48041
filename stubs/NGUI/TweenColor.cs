// Stand-in for NGUI's TweenColor, written from the calls in src/; not NGUI's code.
using UnityEngine;

/// <summary>
/// Blends value from from to to, and gives it to the object's widget (label or sprite) when it
/// has one.
/// </summary>
public class TweenColor : UITweener
{
    public Color from = new Color(1f, 1f, 1f, 1f);
    public Color to = new Color(1f, 1f, 1f, 1f);
    public Color value = new Color(1f, 1f, 1f, 1f);

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = new Color(Lerp(from.r, to.r, factor), Lerp(from.g, to.g, factor),
            Lerp(from.b, to.b, factor), Lerp(from.a, to.a, factor));
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
        {
            widget.color = value;
        }
    }
}
