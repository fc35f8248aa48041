// Stand-in for NGUI's UITweener, written from the calls in src/; not NGUI's code.
using System;
using UnityEngine;

/// <summary>
/// Base of the tweens. factor runs from 0 (from) to 1 (to) over duration seconds of scaled
/// time while the component is enabled, and the tween disables itself at its end.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    private enum Direction
    {
        Reverse = -1,
        Forward = 1
    }

    public float duration = 1f;

    private float mFactor;
    private Direction mDirection = Direction.Forward;

    /// <summary>True while the tween is enabled, that is until it has reached its end.</summary>
    public bool isPlaying
    {
        get { return enabled; }
    }

    /// <summary>
    /// Runs forward from the current factor.
    /// </summary>
    public void PlayForward()
    {
        Play(Direction.Forward);
    }

    /// <summary>
    /// Runs back towards the start from the current factor.
    /// </summary>
    public void PlayReverse()
    {
        Play(Direction.Reverse);
    }

    private void Play(Direction dir)
    {
        mDirection = dir;
        enabled = true;
    }

    /// <summary>
    /// Puts the tween back at the start of its current direction (0 forward, 1 reverse) and
    /// applies that value.
    /// </summary>
    public void ResetToBeginning()
    {
        mFactor = mDirection == Direction.Reverse ? 1f : 0f;
        Sample(mFactor, false);
    }

    private float amountPerDelta
    {
        get { return duration > 0f ? 1f / duration : 1000f; }
    }

    /// <summary>
    /// Advances the factor by the frame's scaled time. Protected, not private, so that a lookup
    /// of Update on a subclass finds it.
    /// </summary>
    protected void Update()
    {
        if (!enabled)
        {
            return;
        }
        float step = duration > 0f ? Time.deltaTime * amountPerDelta : 1f;
        mFactor += step * (int)mDirection;

        if (mFactor >= 1f && mDirection == Direction.Forward || mFactor <= 0f && mDirection == Direction.Reverse)
        {
            mFactor = Math.Max(0f, Math.Min(1f, mFactor));
            Sample(mFactor, true);
            enabled = false;
            return;
        }
        Sample(mFactor, false);
    }

    /// <summary>
    /// Applies the value at the given factor.
    /// </summary>
    private void Sample(float factor, bool isFinished)
    {
        OnUpdate(Math.Max(0f, Math.Min(1f, factor)), isFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    protected static float Lerp(float from, float to, float t)
    {
        return from + (to - from) * t;
    }

    protected static Vector3 Lerp(Vector3 from, Vector3 to, float t)
    {
        return new Vector3(Lerp(from.x, to.x, t), Lerp(from.y, to.y, t), Lerp(from.z, to.z, t));
    }
}
