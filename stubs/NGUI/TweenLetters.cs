// Stand-in for NGUI's TweenLetters, written from the calls in src/; not NGUI's code.

/// <summary>
/// NGUI animates each letter of a label; there are no letter meshes here, so only the factor
/// runs and the label's text stays as it is.
/// </summary>
public class TweenLetters : UITweener
{
    protected override void OnUpdate(float factor, bool isFinished)
    {
    }
}
