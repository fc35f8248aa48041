// Stand-in for NGUI's UIGrid, written from the calls in src/; not NGUI's code.
using UnityEngine;

/// <summary>
/// Lays out its active children in a row of cells, left to right.
/// </summary>
public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;

    /// <summary>
    /// Places each child in its cell by setting its localPosition; z is kept.
    /// </summary>
    public void Reposition()
    {
        int x = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            float z = child.localPosition.z;
            child.localPosition = new Vector3(x * cellWidth, 0f, z);
            x++;
        }
    }
}
