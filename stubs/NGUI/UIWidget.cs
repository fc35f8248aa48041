// Stand-in for NGUI's UIWidget, written from the calls in src/; not NGUI's code.
using UnityEngine;

/// <summary>
/// Base of the drawn NGUI elements. Only the tint is kept; TweenAlpha and TweenColor write it.
/// </summary>
public class UIWidget : MonoBehaviour
{
    public Color color = new Color(1f, 1f, 1f, 1f);
}
