// Stand-in for NGUI's UIGrid, written from the calls in src/; not NGUI's code.
using UnityEngine;

/// <summary>
/// Lays out its children in rows of cells: left to right, then downwards.
/// </summary>
public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    /// <summary>Cells per row; 0 puts every child in one row.</summary>
    public int maxPerLine = 0;
    /// <summary>When true, inactive children take no cell.</summary>
    public bool hideInactive = true;

    /// <summary>
    /// Places each child in its cell by setting its localPosition; z is kept.
    /// </summary>
    public void Reposition()
    {
        int x = 0;
        int y = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (hideInactive && !child.gameObject.activeSelf)
            {
                continue;
            }
            float z = child.localPosition.z;
            child.localPosition = new Vector3(x * cellWidth, -y * cellHeight, z);
            x++;
            if (maxPerLine > 0 && x >= maxPerLine)
            {
                x = 0;
                y++;
            }
        }
    }
}
