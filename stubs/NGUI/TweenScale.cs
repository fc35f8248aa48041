// Stand-in for NGUI's TweenScale, written from the calls in src/; not NGUI's code.
using UnityEngine;

/// <summary>
/// Scales the object's localScale from from to to.
/// </summary>
public class TweenScale : UITweener
{
    public Vector3 from = new Vector3(1f, 1f, 1f);
    public Vector3 to = new Vector3(1f, 1f, 1f);

    public Vector3 value
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Lerp(from, to, factor);
    }
}
