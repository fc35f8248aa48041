// Stand-in for NGUI's TweenPosition, written from the calls in src/; not NGUI's code.
using UnityEngine;

/// <summary>
/// Moves the object's localPosition from from to to.
/// </summary>
public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 value
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Lerp(from, to, factor);
    }
}
