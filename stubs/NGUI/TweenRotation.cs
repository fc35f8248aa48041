// Stand-in for NGUI's TweenRotation, written from the calls in src/; not NGUI's code.
using UnityEngine;

/// <summary>
/// Turns the object's localEulerAngles from from to to, angle by angle, so that 0 to 360 is a
/// whole turn.
/// </summary>
public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 value
    {
        get { return transform.localEulerAngles; }
        set { transform.localEulerAngles = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Lerp(from, to, factor);
    }
}
