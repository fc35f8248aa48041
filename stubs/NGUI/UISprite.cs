// Stand-in for NGUI's UIBasicSprite, UISprite and UI2DSprite, written from the calls in src/;
// not NGUI's code.
using System;
using UnityEngine;

/// <summary>
/// Shared part of the sprite widgets: the filled share, kept between 0 and 1.
/// </summary>
public class UIBasicSprite : UIWidget
{
    private float mFillAmount = 1f;

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Math.Max(0f, Math.Min(1f, value)); }
    }
}

/// <summary>
/// A sprite taken from an atlas by name. There is no atlas here, so the name is only stored.
/// </summary>
public class UISprite : UIBasicSprite
{
    public string spriteName = "";

    /// <summary>
    /// Snaps the sprite to whole pixels: its local x and y are rounded.
    /// </summary>
    public void MakePixelPerfect()
    {
        Vector3 pos = transform.localPosition;
        transform.localPosition = new Vector3((float)Math.Round(pos.x), (float)Math.Round(pos.y), pos.z);
    }
}

/// <summary>
/// A widget that draws a Unity sprite; only its fill is used.
/// </summary>
public class UI2DSprite : UIBasicSprite
{
}
